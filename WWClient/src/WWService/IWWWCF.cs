namespace WWClient.WWService
{
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="WWService", ConfigurationName="WWService.IWWWCF")]
    public interface IWWWCF
    {
        
        [System.ServiceModel.OperationContractAttribute(Action="WWService/IWWWCF/ServiceVersion", ReplyAction="WWService/IWWWCF/ServiceVersionResponse")]
        string ServiceVersion();
        [System.ServiceModel.OperationContractAttribute(Action="WWService/IWWWCF/NewTransac", ReplyAction="WWService/IWWWCF/NewTransacResponse")]
        string NewTransac(double pValue, string pTerminal, string TicketText);
        [System.ServiceModel.OperationContractAttribute(Action="WWService/IWWWCF/NewVoucherTransac", ReplyAction="WWService/IWWWCF/NewVoucherTransacResponse")]
        string NewVoucherTransac(string pType, double pValue, string pTerminal, string TicketText);
        [System.ServiceModel.OperationContractAttribute(Action="WWService/IWWWCF/GetTransacStatus", ReplyAction="WWService/IWWWCF/GetTransacStatusResponse")]
        string GetTransacStatus(string pID);
        [System.ServiceModel.OperationContractAttribute(Action="WWService/IWWWCF/GetLastTransaction", ReplyAction="WWService/IWWWCF/GetLastTransactionResponse")]
        string GetLastTransaction(string pTerminal);
        [System.ServiceModel.OperationContractAttribute(Action="WWService/IWWWCF/RemoveTransac", ReplyAction="WWService/IWWWCF/RemoveTransacResponse")]
        string RemoveTransac(string pID);
        [System.ServiceModel.OperationContractAttribute(Action="WWService/IWWWCF/GetAllTerminalInfo", ReplyAction="WWService/IWWWCF/GetAllTerminalInfoResponse")]
        string[] GetAllTerminalInfo();
        [System.ServiceModel.OperationContractAttribute(Action="WWService/IWWWCF/GetTerminalList", ReplyAction="WWService/IWWWCF/GetTerminalListResponse")]
        string GetTerminalList();
        [System.ServiceModel.OperationContractAttribute(Action="WWService/IWWWCF/AddTerminal", ReplyAction="WWService/IWWWCF/AddTerminalResponse")]
        string AddTerminal(int pPort, string pDescription);
        [System.ServiceModel.OperationContractAttribute(Action="WWService/IWWWCF/RemoveTerminal", ReplyAction="WWService/IWWWCF/RemoveTerminalResponse")]
        void RemoveTerminal(int pPort);
        [System.ServiceModel.OperationContractAttribute(Action="WWService/IWWWCF/GetTransactionList", ReplyAction="WWService/IWWWCF/GetTransactionListResponse")]
        string[] GetTransactionList();
        [System.ServiceModel.OperationContractAttribute(Action="WWService/IWWWCF/GetTransactionReponse", ReplyAction="WWService/IWWWCF/GetTransactionReponseResponse")]
        string GetTransactionReponse(string pID);
        [System.ServiceModel.OperationContractAttribute(Action="WWService/IWWWCF/GetTransactionInfo", ReplyAction="WWService/IWWWCF/GetTransactionInfoResponse")]
        string[] GetTransactionInfo(string pID);
        [System.ServiceModel.OperationContractAttribute(Action="WWService/IWWWCF/GetPortListened", ReplyAction="WWService/IWWWCF/GetPortListenedResponse")]
        string[] GetPortListened();
        [System.ServiceModel.OperationContractAttribute(Action="WWService/IWWWCF/GetPortStatus", ReplyAction="WWService/IWWWCF/GetPortStatusResponse")]
        string[] GetPortStatus(int pPort);
    }
}
