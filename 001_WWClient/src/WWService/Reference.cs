namespace WWClient.WWService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="WWService.IWWWCF")]
    public interface IWWWCF {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IWWWCF/ServiceVersion", ReplyAction="http://tempuri.org/IWWWCF/ServiceVersionResponse")]
        string ServiceVersion();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IWWWCF/NewTransac", ReplyAction="http://tempuri.org/IWWWCF/NewTransacResponse")]
        string NewTransac(double pValue, string pTerminal, string TicketText);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IWWWCF/NewVoucherTransac", ReplyAction="http://tempuri.org/IWWWCF/NewVoucherTransacResponse")]
        string NewVoucherTransac(string pType, double pValue, string pTerminal, string TicketText);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IWWWCF/GetTransacStatus", ReplyAction="http://tempuri.org/IWWWCF/GetTransacStatusResponse")]
        string GetTransacStatus(string pID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IWWWCF/GetLastTransaction", ReplyAction="http://tempuri.org/IWWWCF/GetLastTransactionResponse")]
        string GetLastTransaction(string pTerminal);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IWWWCF/RemoveTransac", ReplyAction="http://tempuri.org/IWWWCF/RemoveTransacResponse")]
        string RemoveTransac(string pID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IWWWCF/GetAllTerminalInfo", ReplyAction="http://tempuri.org/IWWWCF/GetAllTerminalInfoResponse")]
        string[] GetAllTerminalInfo();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IWWWCF/GetTerminalList", ReplyAction="http://tempuri.org/IWWWCF/GetTerminalListResponse")]
        string GetTerminalList();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IWWWCF/AddTerminal", ReplyAction="http://tempuri.org/IWWWCF/AddTerminalResponse")]
        string AddTerminal(int pPort, string pDescription);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IWWWCF/RemoveTerminal", ReplyAction="http://tempuri.org/IWWWCF/RemoveTerminalResponse")]
        void RemoveTerminal(int pPort);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IWWWCF/GetTransactionList", ReplyAction="http://tempuri.org/IWWWCF/GetTransactionListResponse")]
        string[] GetTransactionList();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IWWWCF/GetTransactionReponse", ReplyAction="http://tempuri.org/IWWWCF/GetTransactionReponseResponse")]
        string GetTransactionReponse(string pID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IWWWCF/GetTransactionInfo", ReplyAction="http://tempuri.org/IWWWCF/GetTransactionInfoResponse")]
        string[] GetTransactionInfo(string pID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IWWWCF/GetPortListened", ReplyAction="http://tempuri.org/IWWWCF/GetPortListenedResponse")]
        string[] GetPortListened();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IWWWCF/GetPortStatus", ReplyAction="http://tempuri.org/IWWWCF/GetPortStatusResponse")]
        string[] GetPortStatus(int pPort);
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class WWWCFClient : System.ServiceModel.ClientBase<WWClient.WWService.IWWWCF>, WWClient.WWService.IWWWCF {
        
        public WWWCFClient() {
        }
        
        public WWWCFClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public WWWCFClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public WWWCFClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public WWWCFClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public string ServiceVersion() {
            return base.Channel.ServiceVersion();
        }
        
        public string NewTransac(double pValue, string pTerminal, string TicketText) {
            return base.Channel.NewTransac(pValue, pTerminal, TicketText);
        }
        
        public string NewVoucherTransac(string pType, double pValue, string pTerminal, string TicketText) {
            return base.Channel.NewVoucherTransac(pType, pValue, pTerminal, TicketText);
        }
        
        public string GetTransacStatus(string pID) {
            return base.Channel.GetTransacStatus(pID);
        }
        
        public string GetLastTransaction(string pTerminal) {
            return base.Channel.GetLastTransaction(pTerminal);
        }
        
        public string RemoveTransac(string pID) {
            return base.Channel.RemoveTransac(pID);
        }
        
        public string[] GetAllTerminalInfo() {
            return base.Channel.GetAllTerminalInfo();
        }
        
        public string GetTerminalList() {
            return base.Channel.GetTerminalList();
        }
        
        public string AddTerminal(int pPort, string pDescription) {
            return base.Channel.AddTerminal(pPort, pDescription);
        }
        
        public void RemoveTerminal(int pPort) {
            base.Channel.RemoveTerminal(pPort);
        }
        
        public string[] GetTransactionList() {
            return base.Channel.GetTransactionList();
        }
        
        public string GetTransactionReponse(string pID) {
            return base.Channel.GetTransactionReponse(pID);
        }
        
        public string[] GetTransactionInfo(string pID) {
            return base.Channel.GetTransactionInfo(pID);
        }
        
        public string[] GetPortListened() {
            return base.Channel.GetPortListened();
        }
        
        public string[] GetPortStatus(int pPort) {
            return base.Channel.GetPortStatus(pPort);
        }
    }
}
