namespace WWClient.WWService {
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
