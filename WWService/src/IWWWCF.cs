/*
 * WCF contract, in the "WWService" namespace, for the operations clients call on the service.
 * WWWCF implements it over the shared terminal and transaction lists. Most operations return a
 * serialized response object or plain text rather than throwing, so callers must inspect the
 * returned string to tell success from error.
 */
using System.ServiceModel;

namespace WWService
{
    [ServiceContract(Namespace = "WWService")]
    public interface IWWWCF
    {

        [OperationContract]
        string ServiceVersion();
        
        [OperationContract]
        string NewTransac(double pValue, string pTerminal, string TicketText);

        [OperationContract]
        string NewVoucherTransac(string pType, double pValue, string pTerminal, string TicketText);

        [OperationContract]
        string GetTransacStatus(string pID);

        [OperationContract]
        string GetLastTransaction(string pTerminal);

        [OperationContract]
        string RemoveTransac(string pID);

        [OperationContract]
        string[] GetAllTerminalInfo();

        [OperationContract]
        string GetTerminalList();

        /// <summary>
        /// The implementation returns the text "OK" on success, or a sentence explaining why the
        /// port was refused.
        /// </summary>
        [OperationContract]
        string AddTerminal(int pPort, string pDescription);

        [OperationContract]
        void RemoveTerminal(int pPort);

        [OperationContract]
        string[] GetTransactionList();

        [OperationContract]
        string GetTransactionReponse(string pID);

        [OperationContract]
        string[] GetTransactionInfo(string pID);

        [OperationContract]
        string[] GetPortListened();

        [OperationContract]
        string[] GetPortStatus(int pPort);
    }

}
