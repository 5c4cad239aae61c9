/*
 * Keeps a registry of service clients under string keys and wraps each WCF client so callers can
 * run terminal and transaction operations on a remote service. Clients for the same host are
 * shared: a new key reuses the existing client whose endpoint host matches. When a WWComClass is
 * built, it probes the endpoint over HTTP and then picks a binding in order: the named
 * WSHttpBinding from the process config file, then BasicHttpBinding on a "/WWService" path, then a
 * default WSHttpBinding. Every operation first calls OpenClient to repair or reopen the channel,
 * then turns the service's string replies into WWTransac objects with
 * Serializing.LoadSerializedObject. When the static DebugMode flag is set, diagnostics are
 * appended to a text file beside the assembly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ServiceModel;
using WWTransac;

namespace WWClient
{
    /// <summary>
    /// Maps a caller-chosen key to a WWComClass; several keys can point at the same instance when
    /// their endpoints share a host.
    /// </summary>
    public class WWClientListClass
    {
        /// <summary>
        /// Keys use the default string comparer, so lookups are ordinal and case-sensitive.
        /// </summary>
        Dictionary<string, WWComClass> ClientList;
        public WWClientListClass()
        {
            ClientList = new Dictionary<string, WWComClass>();
        }

        public bool Add(string Jnl, string ServiceEndpoint,ref string ErrorMessage)
        {
            Uri uri = new Uri(ServiceEndpoint);
            ErrorMessage = "";
            if (ClientList.ContainsKey(Jnl))
            {
                ErrorMessage = Jnl + " is already exist";
                return false;
            }
            
            WWComClass Client = GetByHost (ServiceEndpoint);
            if (Client == null)
            {
                Client = new WWComClass(ServiceEndpoint);
                if (!Client.IsActive)
                {
                    ErrorMessage=Jnl+" : "+Client.ErrInfo;
                    return false;
                }
            }
            ClientList.Add(Jnl, Client);
            return true;
        }

        /// <summary>
        /// Only drops the key; the client is not closed, since other keys may share it.
        /// </summary>
        public bool Remove(string Jnl)
        {
            if (ClientList.ContainsKey(Jnl))
                return ClientList.Remove(Jnl);
            else
                return false;
        }

        public WWComClass Get(string Jnl)
        {
            if (ClientList.ContainsKey(Jnl))
                return ClientList[Jnl];
            else
                return null;
        }

        /// <summary>
        /// Returns the first stored client whose endpoint host equals this one's, ignoring scheme,
        /// port and path. Stored endpoints may hold the rewritten "/WWService" address, but the
        /// host is unchanged.
        /// </summary>
        public WWComClass GetByHost(string ServiceEndpoint)
        {
            Uri uri = new Uri(ServiceEndpoint);
            foreach (KeyValuePair<string, WWComClass> Client in ClientList)
            {
                if (Client.Value.Endpoint.Uri.Host == uri.Host)
                    return Client.Value;
            }
            return null;
        }
    }

    /// <summary>
    /// Owns one WCF client plus the binding and address needed to rebuild it after a fault;
    /// IsActive is false when the HTTP probe in InitWWClient failed.
    /// </summary>
    public class WWComClass
    {
        /// <summary>
        /// Static, so the two-argument constructor switches logging and OpenClient's throw
        /// behaviour for every instance in the process.
        /// </summary>
        public static bool DebugMode = false;
        WWService.WWWCFClient WWService;
        System.ServiceModel.Channels.Binding Binding;
        /// <summary>
        /// Holds the exception that made the config-file binding unusable; it stays null when that
        /// binding was loaded.
        /// </summary>
        public Exception LoadBindingException = null;
        public bool BindingFile = false;

        /// <summary>
        /// May be replaced by the fallback path in InitWWClient; OpenClient reuses it when it
        /// recreates the client.
        /// </summary>
        internal EndpointAddress Endpoint;
        
        internal static string AppDir
        {
            get
            {
                // The assembly's CodeBase is a file URI; LocalPath turns it into a path, and a
                // trailing backslash is added so file names can be appended directly.
                return System.IO.Path.GetDirectoryName((new Uri(System.Reflection.Assembly.GetExecutingAssembly().CodeBase)).LocalPath) + "\\";
            }
        }     

        public bool IsActive
        {
            get;
            private set;
        }

        public string ErrInfo
        {
            get;
            private set;
        }

        /// <summary>
        /// A failed append (for example, the file is held by another process) is retried up to 50
        /// times with a 50 ms pause, about 2.5 s at most, before the message is dropped. The
        /// process id in each line keeps output from several processes apart.
        /// </summary>
        public static void Log(string msg)
        {
            if (DebugMode)
            {
                bool done = false;
                int cpt = 0;
                while (!done & cpt < 50)
                {
                    try
                    {
                        File.AppendAllText(AppDir + "WWClientDebug.txt", DateTime.Now.ToString() + "(" + System.Diagnostics.Process.GetCurrentProcess().Id.ToString() + ") : " + msg + "\n");
                        done = true;
                    }
                    catch (Exception) { System.Threading.Thread.Sleep(50); cpt++; }
                }
            }
        }

        public static void LogWsHttpBindingConfig(System.ServiceModel.WSHttpBinding pWs)
        {
            Log("binding SecurityMode : " + pWs.Security.Mode.ToString());
            Log("binding Message ClientCredentialType : " + pWs.Security.Message.ClientCredentialType);
            Log("binding Message EstablishSecurityContext : " + pWs.Security.Message.EstablishSecurityContext.ToString());
            Log("binding Message NegotiateServiceCredential : " + pWs.Security.Message.NegotiateServiceCredential.ToString());
            Log("binding Transport ClientCredentialType : " + pWs.Security.Transport.ClientCredentialType);
            Log("binding Transport ExtendedProtectionPolicy : " + pWs.Security.Transport.ExtendedProtectionPolicy);
            Log("binding Transport ProxyCredentialType : " + pWs.Security.Transport.ProxyCredentialType);
        }

        public WWComClass(string pEndpoint,bool pDebug)
        {
            DebugMode = pDebug;
            InitWWClient(pEndpoint);
        }

        public WWComClass(string pEndpoint)
        {
            InitWWClient(pEndpoint);
        }

        /// <summary>
        /// IsActive is set first and cleared by any probe exception. GetResponse also throws on
        /// HTTP error statuses, so a 404 marks the client inactive, and the method returns before
        /// any WCF client is built.
        /// </summary>
        public void InitWWClient(string pEndpoint)
        {
            Endpoint = new EndpointAddress(new System.Uri(pEndpoint));
            IsActive = true;
            try
            {
                System.Net.HttpWebRequest request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(pEndpoint);
                request.Timeout = 5000;
                System.Net.WebResponse response = request.GetResponse();
                response.Close();
            }
            catch (Exception ex)
            {
                ErrInfo = ex.Message;
                IsActive = false;
            }
            if (!IsActive)
                return;
           
            try
            {
                // Asking for the binding by name throws when the config file lacks that section,
                // which leads to the same fallback as a missing file.
                if (File.Exists(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName + ".config"))
                {
                    Log("Try to use WSHttpBinding_IWWWCF in "+ System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName + ".config");
                    Binding = new WSHttpBinding("WSHttpBinding_IWWWCF");
                    WWService = new WWService.WWWCFClient(Binding, Endpoint);
                    BindingFile = true;
                    Log("WSHttpBinding_IWWWCF is used");
                    LogWsHttpBindingConfig((System.ServiceModel.WSHttpBinding)Binding);
                }
                else
                    throw(new Exception(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName + ".config not found"));
            }
            catch (Exception ex)
            {
                Log("Error to use WSHttpBinding_IWWWCF : "+ex.Message);
               string NewEndpoint = pEndpoint;
                if (!NewEndpoint.Contains("/WWService"))
                {
                    if (NewEndpoint.Contains("?wsdl"))
                        NewEndpoint = NewEndpoint.Replace("?wsdl", "WWService/?wsdl");
                    else
                        NewEndpoint = NewEndpoint.TrimEnd('/') + "/WWService/";
                }
                Log("Try to use BasicHttpBinding on "+ NewEndpoint);
                LoadBindingException = ex;

                Binding = new BasicHttpBinding();
                ((BasicHttpBinding)Binding).MessageEncoding = WSMessageEncoding.Text;
                Endpoint = new EndpointAddress(new System.Uri(NewEndpoint));
                WWService = new WWService.WWWCFClient(Binding, Endpoint);

                //Check if BaicHttpbinding / WSHttpBinding with standard security rules is activate
                try
                {
                    // A real call decides whether BasicHttpBinding works; building the client
                    // alone sends nothing.
                    WWService.ServiceVersion();
                    Log("BasicHttpBinding is used");
                }
                catch (Exception ex2)
                {
                    Log("fail to use BasicHttpBinding : "+ex2.Message);

                    Binding = new WSHttpBinding();
                    ((WSHttpBinding)Binding).Security.Transport.ClientCredentialType = HttpClientCredentialType.None;
                    // The default WSHttpBinding uses the address as given, not the rewritten one.
                    Endpoint = new EndpointAddress(new System.Uri(pEndpoint));

                    WWService = new WWService.WWWCFClient(Binding, Endpoint);
                    Log("Standard rules of WSHttpBinding is used");
                    LogWsHttpBindingConfig((System.ServiceModel.WSHttpBinding)Binding);
                }
            }
            Log("Endpoint : " + WWService.Endpoint.Address.Uri.ToString());
        }


        public string GetServiceStatus()
        {
            // Returns the text "Opened" as a constant and does not read the client's state.
            return CommunicationState.Opened.ToString();
        }

        /// <summary>
        /// Returns true only when the channel ends up Opened. An inactive client throws ErrInfo in
        /// debug mode and otherwise returns false. The probe call also opens a Created channel, so
        /// after a successful probe the later steps do nothing.
        /// </summary>
        public bool OpenClient()
        {
            if (!IsActive && DebugMode)
                throw (new Exception(ErrInfo));
            if (!IsActive)
                return false;

            try
            {
                WWService.ServiceVersion(); //test if client is available
            }
            catch (Exception ex)
            {
                Log(ex.Message); //if fails client is unavailable then WWService.State=Faulted at the next test
            }

            // A faulted channel cannot be reused or closed gracefully; Abort moves it to Closed so
            // the next check replaces it.
            if (WWService.State == CommunicationState.Faulted)
                WWService.Abort();
            if (WWService.State == CommunicationState.Closed || WWService.State == CommunicationState.Closing
                || WWService.State == CommunicationState.Faulted)
            {
                WWService = new WWService.WWWCFClient(Binding, Endpoint);
            }
            if (WWService.State == CommunicationState.Created)
                WWService.Open();
            // Waits once for 2.5 s while the channel is still opening; if it has not reached
            // Opened by then, false is returned.
            if (WWService.State == CommunicationState.Opening)
                System.Threading.Thread.Sleep(2500);
            return WWService.State == CommunicationState.Opened;
        }

        /// <summary>
        /// Like every operation below, it tries OpenClient twice and throws "WWService connection
        /// faulted" if both attempts fail.
        /// </summary>
        public void RemoveTerminal(int pPort)
        {
            if (!OpenClient())
                if (!OpenClient())
                    throw(new Exception("WWService connection faulted"));

            WWService.RemoveTerminal(pPort);
        }

        public string AddTerminal(int pPort, string pDescription)
        {
            if (!OpenClient())
                if (!OpenClient())
                    throw (new Exception("WWService connection faulted"));
            return WWService.AddTerminal(pPort, pDescription);
        }


        /// <summary>
        /// The service returns the status as serialized text, which is loaded into a new
        /// StatusReponseClass.
        /// </summary>
        public StatusReponseClass NewTransac(double pAmount, string pTerminal, string pTicketText)
        {
            if (!OpenClient())
                if (!OpenClient())
                    throw (new Exception("WWService connection faulted"));
            return Serializing.LoadSerializedObject<StatusReponseClass>(new StatusReponseClass(), WWService.NewTransac(pAmount, pTerminal, pTicketText));
        }

        public StatusReponseClass NewVoucher(string pVoucherType, double pAmount, string pTerminal, string pTicketText)
        {
            if (!OpenClient())
                if (!OpenClient())
                    throw (new Exception("WWService connection faulted"));
            return Serializing.LoadSerializedObject<StatusReponseClass>(new StatusReponseClass(), WWService.NewVoucherTransac(pVoucherType, pAmount, pTerminal, pTicketText));
        }

        public StatusReponseClass GetTransacStatus(string pID)
        {
            if (!OpenClient())
                if (!OpenClient())
                    throw (new Exception("WWService connection faulted"));
            return Serializing.LoadSerializedObject<StatusReponseClass>(new StatusReponseClass(), WWService.GetTransacStatus(pID));
        }

        /// <summary>
        /// Each string from the service holds one serialized terminal and is loaded separately; an
        /// empty reply gives an empty array.
        /// </summary>
        public WWTransac.TerminalInfoClass[]  GetTerminalInfo()
        {
            if (!OpenClient())
                if (!OpenClient())
                    throw (new Exception("WWService connection faulted"));

            string[] info = WWService.GetAllTerminalInfo();
            List<WWTransac.TerminalInfoClass> l = new List<WWTransac.TerminalInfoClass>();
            for (int i = 0; i < info.Length; i++)
            {
                l.Add(Serializing.LoadSerializedObject<WWTransac.TerminalInfoClass>(new WWTransac.TerminalInfoClass(), info[i]));
            }
            return l.ToArray();
        }

        public WWTransac.TransactionReponseClass GetTransactionReponse(string pID)
        {
            if (!OpenClient())
                if (!OpenClient())
                    throw (new Exception("WWService connection faulted"));
            string str = WWService.GetTransactionReponse(pID);
            return Serializing.LoadSerializedObject<WWTransac.TransactionReponseClass>(new WWTransac.TransactionReponseClass(), str);
        }


            /// <summary>
            /// OpenClient already calls ServiceVersion as its probe, so this method reaches the
            /// service at least twice.
            /// </summary>
            public string ServiceVersion()
        {
            if (!OpenClient())
                if (!OpenClient())
                    throw (new Exception("WWService connection faulted"));
            return WWService.ServiceVersion();
        }

        public string GetTerminalList()
        {
            if (!OpenClient())
                if (!OpenClient())
                    throw (new Exception("WWService connection faulted"));
            return WWService.GetTerminalList();
        }

        public string[] GetPortStatus(int pPort)
        {
            if (!OpenClient())
                if (!OpenClient())
                    throw (new Exception("WWService connection faulted"));
            return WWService.GetPortStatus(pPort);
        }

        public string[] GetPortListened()
        {
            if (!OpenClient())
                if (!OpenClient())
                    throw (new Exception("WWService connection faulted"));
            return WWService.GetPortListened();
        }

        public string[] GetTransactionList()
        {
            if (!OpenClient())
                if (!OpenClient())
                    throw (new Exception("WWService connection faulted"));
            return WWService.GetTransactionList();
        }

        public  string[] GetTransactionInfo(string pID)
        {
            if (!OpenClient())
                if (!OpenClient())
                    throw (new Exception("WWService connection faulted"));
            return WWService.GetTransactionInfo(pID);
        }

        public StatusReponseClass RemoveTransaction(string pID)
        {
            if (!OpenClient())
                if (!OpenClient())
                    throw (new Exception("WWService connection faulted"));

            return Serializing.LoadSerializedObject<StatusReponseClass>(new StatusReponseClass() ,WWService.RemoveTransac(pID));
        }

        public TransactionReponseClass GetLastTransaction(string TerminalID)
        {
            if (!OpenClient())
                if (!OpenClient())
                    throw (new Exception("WWService connection faulted"));
            string s=WWService.GetLastTransaction(TerminalID);
            // A reply starting with "Error : " (8 characters) is raised as an exception carrying
            // the full text. The check reads the first 8 characters, so the reply must be at least
            // that long.
            if(s.Substring(0, 8).Contains("Error : "))
                throw(new Exception(s));

            return Serializing.LoadSerializedObject<TransactionReponseClass>(new TransactionReponseClass(), s);
        }
        /// <summary>
        /// Any exception from Close is swallowed, including the one raised when no WCF client was
        /// ever built for an inactive endpoint.
        /// </summary>
        public void CloseClient()
        {
            try
            {
                WWService.Close();
            }
            catch (Exception) { }
        }

    }
}
