/*
 * A sale for a named voucher type, carrying the acquirer discretionary data that
 * SendSaleTransaction attaches to the terminal sale.
 */
using System;

namespace WWService
{
    public class TransacVoucherClass : TransacClass
    {
        public string VoucherType { get; internal set; }
        public string DiscretionaryData { get; internal set; }
        public TransacVoucherClass(
            string pClient,
            double pAmount,
            string pTerminal,
            string pTicketMessage,
            string pType
            ) : base (pClient, pAmount,  pTerminal, pTicketMessage)
        {
            // Kept when pType matches none of the names below.
            DiscretionaryData = "df300732303030303223";

            // -- lunch checks or food vouchers (1) --//
            if (pType.Equals("Lunch") || pType.Equals("eLunch-payment"))
            {
                DiscretionaryData = "200001#";
            }
            else if (pType.Equals("Eco") || pType.Equals("eEco-payment")) {
                DiscretionaryData = "200002#";
            }
            // --  gift vouchers (3) --//
            else if (pType.Equals("Cadeau") || pType.Equals("eCadeau-payment") || pType.Equals("Gift") ) {
                DiscretionaryData = "200003#";
            }
            else if (pType.Equals("Sport") || pType.Equals("eSport-payment") ) {
                DiscretionaryData = "200004#";
            }
            else if (pType.Equals("Book") || pType.Equals("eBook-payment")) {
                DiscretionaryData = "200005#";
            }
            else if (pType.Equals("Transport") || pType.Equals("eTransport-payment") ) {
                DiscretionaryData = "200006#";
            }
            else if (pType.Equals("Consumption") || pType.Equals("eConsumption-payment") ) {
                DiscretionaryData = "200007#";
            }            
            // The raw type name is kept and appears in the sale's log line.
            VoucherType = pType;
        }
    }

}
