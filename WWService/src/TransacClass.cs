/*
 * Holds one payment request and its outcome: who asked, the amount, the terminal's sale result,
 * and timestamps for receipt and completion. A request starts as Waiting and the terminal code
 * moves it through statuses; GetTransactionReponse then turns the final state into a response
 * object. A second constructor rebuilds a finished transaction from a last-transaction result read
 * from the terminal. GetIncidentLib turns a terminal error's incident code into a readable label.
 */
using CTEPDotNetLib.Transactions.Retail;
using System;
using WWTransac;

namespace WWService
{
    public class TransacClass
    {
        private readonly Guid id;
        public Guid Id => id;
        public String Client { get; }
        public double Amount { get; }
        public String Message { get; set; }
        public String Terminal { get; }
        public DateTime? TransacReceived { get; private set; }
        public DateTime? TransacTerminate { get; private set; }
        public CTEPDotNetLib.Transactions.Retail.SaleResult TerminalResultInfo { get; internal set; }

        public CTEPDotNetLib.Transactions.Retail.SaleSystemActionIdentifier ActionIdentifier { get; internal set; }
        public CTEPDotNetLib.Transactions.Retail.SaleTransaction SaleTransaction { get; internal set; }

        public String TicketMessage { get; internal set; }

        /// <summary>
        /// A public field, so it can also be changed without SetStatus, which skips both the log
        /// and the end time.
        /// </summary>
        public TransacStatus Status = TransacStatus.Initialize;

        public TransacClass(
            String pClient, 
            double pAmount,
            String pTerminal,
            String pTicketMessage)
        {            
            id = Guid.NewGuid();
            Client = pClient;
            Amount = pAmount;
            Status = TransacStatus.Waiting;
            TicketMessage = pTicketMessage;
            Message = "";
            Terminal = pTerminal;
            TransacReceived = DateTime.Now;
        }

        /// <summary>
        /// Id is the default Guid here, not a new one, so every transaction built this way shares
        /// one Id. The amount goes through its string form into a double. A non-zero error code
        /// gives Error with the error text; otherwise the status is Ok with the client ticket as
        /// the message.
        /// </summary>
        public TransacClass(CTEPDotNetLib.Transactions.Retail.LastTransactionResult LastTransac)
        {
            id = new Guid();
            Client = "";
            Amount = double.Parse(LastTransac.authorizedAmount().ToString());
            Terminal = LastTransac.terminalIdentifier();
            TransacReceived = LastTransac.timeStamp();
            if (LastTransac.error() != null && LastTransac.error().code() != 0)
            {
                Status = TransacStatus.Error;
                Message = LastTransac.error().description();
            }
            else
            {                
                Status = TransacStatus.Ok;
                Message = LastTransac.clientTicket();
            }
            TerminalResultInfo = LastTransac;
        }


        public TransacStatus GetStatus()
        {
            return Status;
        }
        /// <summary>
        /// Every change is logged; Ok, OkMsg and Error stamp TransacTerminate with the local time
        /// each time they are set.
        /// </summary>
        public void SetStatus(TransacStatus pNewStatus)
        {
            Status = pNewStatus;
            WWService.WriteInfoLog(Id.ToString() + " Change Status to " + pNewStatus.ToString(), 10);
            if (pNewStatus == TransacStatus.Ok || pNewStatus == TransacStatus.OkMsg || pNewStatus == TransacStatus.Error)
                TransacTerminate = DateTime.Now;
        }

        /// <summary>
        /// Stores the sale result and derives Status from its error code, with no error or code 0
        /// meaning Ok; it neither logs nor stamps the end time.
        /// </summary>
        internal void SetBanksysTransaction(SaleResult pSaleResult)
        {
            TerminalResultInfo = pSaleResult;
            if (TerminalResultInfo.error() != null && TerminalResultInfo.error().code() != 0)
            {
                Status = TransacStatus.Error;
                Message = TerminalResultInfo.error().description();
            }
            else
            {
                Status = TransacStatus.Ok;
            }
        }

        /// <summary>
        /// Error gives empty card and ticket fields along with the error message. Ok and OkMsg copy
        /// card, authorization and ticket data from TerminalResultInfo, which must be set. Any
        /// other status fills only the two timestamps.
        /// </summary>
        public TransactionReponseClass GetTransactionReponse()
        {
            TransactionReponseClass TTerminalResult = new TransactionReponseClass();
            TTerminalResult.TransacReceived = TransacReceived;
            TTerminalResult.TransacTerminate = TransacTerminate;


            if (Status == TransacStatus.Error)
            {
                TTerminalResult.State = "Error";
                TTerminalResult.Message = Message;
                TTerminalResult.CardIdentifier = "";
                TTerminalResult.CardName = "";
                TTerminalResult.CustomerTicket = "";
            }
            else
            {
                if (Status == TransacStatus.Ok || Status == TransacStatus.OkMsg)
                {
                    TTerminalResult.State = Status.ToString();
                    TTerminalResult.Message = Message;
                    TTerminalResult.CardIdentifier = TerminalResultInfo.cardBrandIdentifier();
                    TTerminalResult.CardName = TerminalResultInfo.cardBrandName();
                    TTerminalResult.AcquiredId = TerminalResultInfo.acquirerId();
                    TTerminalResult.AuthorizationCode = TerminalResultInfo.authorizationCode();
                    // The authorized amount is converted through its string form to a double.
                    TTerminalResult.AuthorizedAmount = double.Parse(TerminalResultInfo.authorizedAmount().ToString());
                    TTerminalResult.CustomerTicket = TerminalResultInfo.clientTicket();
                    TTerminalResult.MerchantTicket = TerminalResultInfo.merchantTicket();
                    TTerminalResult.ClippedPAN = TerminalResultInfo.clippedPAN();
                    TTerminalResult.SignatureRequired = TerminalResultInfo.signatureRequired();
                }
            }
            return TTerminalResult;
        }



        /// <summary>
        /// Looks up the incident code as a four-character string; for example, "1803" gives
        /// "Timeout expiration - " followed by the description. Unknown codes fall back to the
        /// error's own ToString and its description.
        /// </summary>
        public static string GetIncidentLib(CTEPDotNetLib.CTEPError ErrorCode)
        {
            string incidentCode = ErrorCode.incidentCode();
            switch (incidentCode)
            {
                //Functional incidence
                case "0000":
                    return "Positive message - " + ErrorCode.description();
                case "0001":
                    return "Partial approval - " + ErrorCode.description();
                //System incidence
                case "1802":
                    return "Unexpected message - " + ErrorCode.description();
                case "1803":
                    return "Timeout expiration - " + ErrorCode.description();
                case "1811":
                    return "Technical problem - " + ErrorCode.description();
                case "1822":
                    return "Connection failure - " + ErrorCode.description();
                case "1823":
                    return "Resereved - " + ErrorCode.description();
                //Error in transaction
                case "2000":
                    return "Unknown acquirer identifier - " + ErrorCode.description();
                case "2100":
                    return "Unsupported balance action code - " + ErrorCode.description();
                case "2625":
                    return "Corrupted message - " + ErrorCode.description();
                case "2628":
                    return "External Equipment Cancellation - " + ErrorCode.description();
                case "2629":
                    return "User Cancellation - " + ErrorCode.description();
                case "2630":
                    return "Device cancellation - " + ErrorCode.description();
                case "2631":
                    return "Host cancellation - " + ErrorCode.description();
                case "2632":
                    return "Host error - " + ErrorCode.description();
                default:
                    return "Error code " + ErrorCode.ToString() + " " + ErrorCode.description();
            }
        }

    }
}
