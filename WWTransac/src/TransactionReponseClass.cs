/*
 * Plain data for one transaction's outcome: state and message, card and authorization details, the
 * authorized amount, both tickets, whether a signature is required, and the nullable times it was
 * received and ended, which may be left unset.
 */
using System;

namespace WWTransac
{
    public class TransactionReponseClass
    {
        public string State { get; set; }
        public string Message { get; set; }
        public string CardIdentifier { get; set; }
        public string CardName { get; set; }
        public string AcquiredId { get; set; }
        public string AuthorizationCode { get; set; }
        public double AuthorizedAmount { get; set; }
        public string CustomerTicket { get; set; }
        public string MerchantTicket { get; set; }
        public string ClippedPAN { get; set; }
        public bool SignatureRequired { get; set; }
        public DateTime? TransacReceived { get; set; }
        public DateTime? TransacTerminate { get; set; }
    }
}
