/*
 * Runs as a Windows service that hosts the IWWWCF operations over HTTP on port 6127 and drives
 * payment terminals on configured ports. OnStart opens the WCF host, then a TerminalInit thread
 * reads port.list, creates one PortListenerClass per port and starts the Processing thread.
 * Processing hands each Waiting transaction to its terminal once that terminal is connected and
 * idle, while WWWCF methods add and query transactions and add or remove listeners. The code here
 * locks the static TransacList and TerminalList around each access and uses the Running flag to
 * end Processing. OnStop clears Running, closes the host and rewrites port.list from TerminalList.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using System.Text;
using System.Threading;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Xml.Serialization;
using System.IO;
using System.Xml.Schema;
using WWService.Banksys;
using WWService;

namespace WWService
{
    public class WWService : ServiceBase
    {
        /// <summary>
        /// Shared by every thread through WriteInfoLog, WriteErrorLog and WriteWarningLog; its
        /// source is bound in the constructor.
        /// </summary>
        internal static EventLog WinLog = new EventLog(); //Event log
        /// <summary>
        /// Filled by NewTransac and NewVoucherTransac and searched by the Id string that clients
        /// send back. Every use here locks the list object itself.
        /// </summary>
        internal static List<TransacClass> TransacList = new List<TransacClass>();
        /// <summary>
        /// Holds one listener per port. Readers take a ToArray snapshot under the lock and then
        /// call the listeners outside it, so slow terminal calls do not hold up AddTerminal or
        /// RemoveTerminal.
        /// </summary>
        internal static List<PortListenerClass> TerminalList = new List<PortListenerClass>();

        /// <summary>
        /// Holds the thread that runs Processing; it is assigned by TerminalInit after port.list
        /// has been read.
        /// </summary>
        internal static Thread ThreadProcess;
        /// <summary>
        /// True only while the host is open; the Processing loop exits on its next pass once this
        /// turns false.
        /// </summary>
        internal static Boolean Running = false;

        /// <summary>
        /// Either the named WSHttpBinding from the config file or the BasicHttpBinding fallback; it
        /// is logged after OnStart picks one.
        /// </summary>
        private Binding Binding = null;

        /// <summary>
        /// Registers the event source on first run, then binds WinLog to it. Log is left empty, so
        /// entries go to the log that the source is registered under.
        /// </summary>
        public WWService()
        {
            ((ISupportInitialize)(WinLog)).BeginInit();
            InitializeComponent();
            if (!EventLog.SourceExists("Obdalin WorldLine Service")) EventLog.CreateEventSource("Obdalin WorldLine Service", "Obdalin WorldLine Service");
            WinLog.Source = "Obdalin WorldLine Service";
            WinLog.Log = "";
            ((ISupportInitialize)(WinLog)).EndInit();
        }

        protected override void OnStart(string[] args)
        {
            try
            {
                WriteInfoLog("OnStart Service", 1);
                // The root address is used as the host base address, and the application endpoint
                // sits under /WWService/ on the same port. Both use the machine name rather than
                // localhost.
                Uri RootAddress = new Uri(string.Format("http://{0}:6127/", Environment.MachineName));
                Uri baseAddress = new Uri(string.Format("http://{0}:6127/WWService/", Environment.MachineName));
                serviceHost = new ServiceHost(typeof(WWWCF), RootAddress);
                try
                {
                    // The configured binding is used only when the executable's .config file
                    // exists. Otherwise the throw sends control to the fallback below, which is
                    // also reached if the named binding cannot be built.
                    if (File.Exists(Process.GetCurrentProcess().MainModule.FileName + ".config"))
                    {
                        Binding = new WSHttpBinding("WWServiceBinding");
                        serviceHost.AddServiceEndpoint(typeof(IWWWCF), Binding, baseAddress);
                    }
                    else throw new Exception("not found " + Process.GetCurrentProcess().MainModule.FileName + ".config");
                }

                catch (Exception ex)
                {
                    // The fallback uses BasicHttpBinding with text encoding. It enables metadata
                    // over HTTP GET and adds a mex endpoint at the root address plus "mex", so
                    // clients can still generate proxies without the config file.
                    WriteInfoLog("WWServiceBinding invalid : " + ex.Message + "\n\n WWService try use BasicHttpBinding", 1);
                    Binding = new BasicHttpBinding();
                    ((BasicHttpBinding)Binding).MessageEncoding = WSMessageEncoding.Text;

                    // A metadata behaviour may already come from configuration; it is reused and
                    // only added when absent, so it is never added twice.
                    ServiceMetadataBehavior smd = serviceHost.Description.Behaviors.Find<ServiceMetadataBehavior>();

                    // If not, add one
                    if (smd == null)
                        smd = new ServiceMetadataBehavior();

                    smd.HttpGetEnabled = true;

                    if (!serviceHost.Description.Behaviors.Contains(smd))
                        serviceHost.Description.Behaviors.Add(smd);

                    // Add MEX endpoint
                    serviceHost.AddServiceEndpoint(
                      ServiceMetadataBehavior.MexContractName,
                      MetadataExchangeBindings.CreateMexHttpBinding(),
                      "mex"
                    );

                    // Add application endpoint
                    serviceHost.AddServiceEndpoint(typeof(IWWWCF), Binding, baseAddress);
                }

                WriteInfoLog("Service : " + ServiceName + " " + Assembly.GetEntryAssembly().GetName().Version.ToString()+ 
                    "\nService location : " + Program.InstallDir + 
                    "\nService App : " + Program.AppRootDir + 
                    "\nBinding Information : " + Binding.ToString() , 1);

                // The handlers are attached before Open so that the Opened event is logged too.
                serviceHost.UnknownMessageReceived += ServiceHost_UnknownMessageReceived;
                serviceHost.Faulted += ServiceHost_Faulted;
                serviceHost.Opened += ServiceHost_Opened;
                serviceHost.Closed += ServiceHost_Closed;

                // Open the serviceHost to start listening for messages.
                serviceHost.Open();
                // This must be set before TerminalInit starts Processing below; otherwise the
                // Processing loop would end at once.
                Running = true;

                // Joins the base addresses with newlines for one log entry. With the single root
                // address this is just that URI.
                string ss = "";
                for (int i = 0; i < serviceHost.BaseAddresses.Count; i++)
                {
                    ss += (string.IsNullOrEmpty(ss) ? "" : "\n") + serviceHost.BaseAddresses[i].ToString();
                }
                WriteInfoLog("Service listen Adress : " + ss, 1);



                // Terminal loading runs on its own thread so that OnStart returns to the service
                // control manager without waiting for the listeners to be created.
                Thread ThreadInit = new Thread(new ThreadStart(TerminalInit));

                ThreadInit.Start();

            }
            catch (Exception ex)
            {
                // On any startup failure this logs, runs OnStop to close whatever was opened, and
                // rethrows so that the start is reported as failed. OnStop skips rewriting
                // port.list while ThreadProcess is null.
                Running = false;
                WriteErrorLog(ex.Message + "\n\n" + ex.StackTrace + "\n\n" + ex.Data, 666);
                OnStop();
                throw;
            }
        }

        private void TerminalInit()
        {
            // Load Terminal
            WriteInfoLog("Load port Terminal", 2);
            // Starting empty means a missing file simply yields no listeners.
            string[] PortList = new string[] { };
            string fileList = Program.InstallDir + "port.list";
            WriteInfoLog("Load port Terminal in file " + fileList, 2);


            if (File.Exists(fileList))
                PortList = File.ReadAllLines(fileList);
            else
            {
                WriteInfoLog("file " + fileList + " not found", 2);
            }

            try
            {
                string Des;
                // Each line is "port*description" or just "port". "6001*Front" gives port 6001
                // with description "Front", and "6002" gives description "". In "6001*a*b" only
                // "a" is kept. A line whose port part is not an integer, including a blank line,
                // is skipped without a log entry.
                foreach (string portline in PortList)
                {
                    string[] fields;
                    string Listen;
                    if (portline.Contains("*"))
                    {
                        fields = portline.Split(new char[] { '*' });
                        Listen = fields[0];
                        Des = fields[1];
                    }
                    else
                    {
                        Listen = portline;
                        Des = "";
                    }

                    int ListenPort;
                    if (int.TryParse(Listen, out ListenPort))
                    {
                        WriteInfoLog("Add Listen " + ListenPort + " : " + Des, ListenPort);
                        // Building the listener starts its thread immediately, so the port is
                        // being listened before the next line is read.
                        lock (TerminalList) TerminalList.Add(new PortListenerClass(ListenPort, Des));
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception here abandons the remaining lines, but listeners already added stay
                // in TerminalList and keep running.
                WriteErrorLog("Error to load port by file" + fileList + " : " + ex.Message + "\n\n" + ex.StackTrace, 60);
            }

            // thread processing
            try
            {
                // Processing is started even when loading failed, so transactions can still be
                // dispatched to terminals added later through AddTerminal.
                ThreadProcess = new Thread(new ThreadStart(Processing));
                ThreadProcess.Start();
            }
            catch (Exception ex)
            {
                WriteErrorLog("Start processing thread error : " + ex.Message, 61);
            }
        }

        /// <summary>
        /// Each second this takes a snapshot of the listeners. For every one that is both idle and
        /// connected, it sends the first Waiting transaction whose Terminal equals that listener's
        /// identifier, so each terminal gets at most one transaction per pass. Cancelled
        /// transactions are no longer Waiting and are never picked. On an exception it logs, pauses
        /// ten seconds and carries on.
        /// </summary>
        static void Processing()
        {
            WriteInfoLog("Thread for attribute new transaction to terminal is launch", 3);

            while (Running)
            {
                try
                {
                    PortListenerClass[] Terminals;
                    lock (TerminalList) Terminals = TerminalList.ToArray();
                    foreach (var Terminal in Terminals)
                    {
                        if (Terminal.TerminalWaitingTransaction() && Terminal.TerminalConnected())
                        {
                            //we get one transaction waitng
                            TransacClass TR;
                            // List.Find returns the earliest matching entry, so transactions for a
                            // terminal go out in the order they were added.
                            lock (TransacList) TR = TransacList.Find(x => x.GetStatus() == TransacStatus.Waiting && x.Terminal == Terminal.GetTerminalIdentifier());
                            // The send happens after the TransacList lock is released, so a slow
                            // terminal call does not hold up NewTransac or the status queries.
                            if (TR != null) Terminal.SendTransactionToTerminal(TR);

                        }
                    }
                    Thread.Sleep(1000);
                }
                catch (Exception ex)
                {
                    WriteErrorLog("Processing Thread Error : " + ex.Message + "\n\n" + ex.StackTrace + "\n\n",66);
                    Thread.Sleep(10000);
                }
            }
        }

        private void ServiceHost_Closed(object sender, EventArgs e)
        {

            WriteInfoLog("Host close", 200);
        }

        private void ServiceHost_Opened(object sender, EventArgs e)
        {
            WriteInfoLog("Host open", 100);
        }

        private void ServiceHost_Faulted(object sender, EventArgs e)
        {
            WriteErrorLog(e.ToString(), 600);

        }

        private void ServiceHost_UnknownMessageReceived(object sender, UnknownMessageReceivedEventArgs e)
        {
            WriteErrorLog(e.Message.ToString(), 601);
        }

        /// <summary>
        /// Clears Running, then waits three seconds, which covers the one-second pause of a normal
        /// Processing pass. A thread still alive after that, for instance one in its ten-second
        /// error pause, is aborted. The host is closed before port.list is written, so no
        /// AddTerminal or RemoveTerminal call can change TerminalList during the save.
        /// </summary>
        protected override void OnStop()
        {
            // Close the ServiceHost to shutdow the service.
            WriteInfoLog("Stop processing trasanction thread", 4);
            Running = false;
            Thread.Sleep(3000);

            if (ThreadProcess != null && ThreadProcess.ThreadState != System.Threading.ThreadState.Stopped)
            {
                WriteWarningLog("Service cannot stop processing trasanction thread, this thread is now aborded",4);
                ThreadProcess.Abort();
            }

            if (serviceHost != null)
                serviceHost.Close();

            // ThreadProcess is set once TerminalInit has loaded port.list: before that, the list
            // would be saved empty or partial.
            if (ThreadProcess != null)
                CreatePortFile();


            WriteInfoLog("Service Closed", 1);
        }

        /// <summary>
        /// Code is the event ID, which EventLog requires to be between 0 and 65535. Some callers
        /// pass a port number as the code; every port AddTerminal accepts fits that range.
        /// </summary>
        public static void WriteInfoLog(string Message, int Code)
        {
            WinLog.WriteEntry(Message, EventLogEntryType.Information, Code);
        }
        public static void WriteErrorLog(string Message, int Code)
        {
            WinLog.WriteEntry(Message, EventLogEntryType.Error, Code);
        }

        public static void WriteWarningLog(string Message, int Code)
        {
            WinLog.WriteEntry(Message, EventLogEntryType.Warning, Code);
        }

        /// <summary>
        /// Rewrites port.list completely from TerminalList in the format TerminalInit reads back.
        /// For listeners 6001 "Front" and 6002 "" the file holds the lines "6001*Front" and
        /// "6002*". On reload "6002*" splits into "6002" and "", so the description stays empty. A
        /// description containing '*' comes back only up to its first '*'. Returns false after
        /// logging if the write fails.
        /// </summary>
        public static bool CreatePortFile()
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                string fileList = Program.InstallDir + "port.list";
                lock (TerminalList)
                    foreach (PortListenerClass lPort in TerminalList)
                    {
                        sb.AppendLine(lPort.Port + "*" + lPort.Description);
                    }
                System.IO.File.WriteAllText(fileList, sb.ToString());
                WWService.WriteInfoLog("Port Save in " + fileList + "\n\n" + sb.ToString(),1);
                return true;
            }
            catch (Exception ex)
            {
                WWService.WriteErrorLog("Cannot save port.list : " + ex.Message, 69);
                return false;
            }
        }

        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Assigned in OnStart and closed in OnStop; it stays null if OnStart fails before creating
        /// it.
        /// </summary>
        public ServiceHost serviceHost = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.ServiceName = "Obdalin Worldline Service";
        }
    }

    internal static class Program
    {
        /// <summary>
        /// Recomputed on each access from the executing assembly's CodeBase URI; LocalPath turns it
        /// into a file path. It always ends in a backslash, so callers append file names directly,
        /// as with port.list.
        /// </summary>
        internal static string InstallDir
        {
            get
            {
                return System.IO.Path.GetDirectoryName(new System.Uri(System.Reflection.Assembly.GetExecutingAssembly().CodeBase).LocalPath) + "\\";
            }
        }

        /// <summary>
        /// The service account's local application data folder with a trailing backslash. Main
        /// creates it if needed, and it is only logged here.
        /// </summary>
        internal static readonly string AppRootDir = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\";

        /// <summary>
        /// Makes sure AppRootDir exists, then hands the service to ServiceBase.Run, which blocks
        /// until the service control manager stops it.
        /// </summary>
        private static void Main(string[] args)

        {
            if (!Directory.Exists(AppRootDir)) Directory.CreateDirectory(AppRootDir);

            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[]
            {
                new WWService()
                
            };
            ServiceBase.Run(ServicesToRun);

        }
    }


    /// <summary>
    /// Each operation works on the static lists of WWService, so every instance of this class sees
    /// the same terminals and transactions.
    /// </summary>
    internal class WWWCF : IWWWCF
    {

        /// <summary>
        /// Callers from other machines are ignored without any reply text. A listener is stopped
        /// and removed only when its status text is "Listen" or "OnError", so a port with a
        /// connected terminal stays. port.list reflects the removal once OnStop or a later
        /// AddTerminal rewrites it.
        /// </summary>
        public void RemoveTerminal(int pPort)

        {
            if (!CalledFromThisComputer()) return;
            PortListenerClass Terminal;
            lock (WWService.TerminalList) Terminal = WWService.TerminalList.Find(x => x.Port == pPort);
            if (Terminal != null && (Terminal.GetStatus() == "Listen" || Terminal.GetStatus()=="OnError"))
            {
                Terminal.ServiceStop();
                lock (WWService.TerminalList) WWService.TerminalList.Remove(Terminal);
                WWService.WriteInfoLog(pPort +" is removed", pPort);
            }
        }

        /// <summary>
        /// Accepts ports 0 to 65535; 70000, for example, returns "Port is out of range". The
        /// duplicate check and the Add run under the same lock, so two concurrent calls for one
        /// port cannot both add it. The file is then rewritten, and "OK" is returned even if that
        /// write failed.
        /// </summary>
        public string AddTerminal(int pPort, string pDescription)
        {
            if (!CalledFromThisComputer()) return "Terminals can be added from this computer only";
            if (pPort < 0 || pPort > 65535) return "Port is out of range";
            lock (WWService.TerminalList)
            {
                PortListenerClass Terminal = WWService.TerminalList.Find(x => x.Port == pPort);
                if (Terminal != null) return "Port " + pPort + " already exist for listen banksys terminal";

                WWService.TerminalList.Add(new PortListenerClass(pPort, pDescription));
            }
            WWService.CreatePortFile();
            return "OK";
        }

        /// <summary>
        /// Lists only connected terminals, one "identifier*description" line each, and returns an
        /// empty string when none is connected.
        /// </summary>
        public string GetTerminalList()
        {
            PortListenerClass[] TerminalArray;
            lock (WWService.TerminalList) TerminalArray = WWService.TerminalList.ToArray();

            StringBuilder sb = new StringBuilder();

            foreach (PortListenerClass Terminal in TerminalArray)
            {
                if (Terminal.TerminalConnected()) sb.AppendLine(Terminal.GetTerminalIdentifier()+"*"+Terminal.Description);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Returns one serialized TerminalInfoClass per listener, connected or not, in TerminalList
        /// order.
        /// </summary>
        public string[] GetAllTerminalInfo()
        {
            PortListenerClass[] TerminalArray;
            lock (WWService.TerminalList) TerminalArray = WWService.TerminalList.ToArray();
            List<string> obj = new List<string>();
            for (int i = 0; i < TerminalArray.Length; i++)
            {
                obj.Add(WWTransac.Serializing.SerializeObject(TerminalArray[i].GetTerminalInfo()));
            }

            return obj.ToArray();

        }

        public string ServiceVersion()
        {
            return Assembly.GetEntryAssembly().GetName().Version.ToString();
        }

        /// <summary>
        /// Follows the same steps as NewTransac but builds a TransacVoucherClass carrying pType,
        /// and it has no busy-terminal check.
        /// </summary>
        public string NewVoucherTransac(string pType, double pValue, string pTerminal, string pTicketText)
        {
            WWTransac.StatusReponseClass res = new WWTransac.StatusReponseClass();


            OperationContext context = OperationContext.Current;
            MessageProperties prop = context.IncomingMessageProperties;
            // The caller's address is logged and stored in the transaction as its client.
            RemoteEndpointMessageProperty endpoint = prop[RemoteEndpointMessageProperty.Name] as RemoteEndpointMessageProperty;
            String ClientAddress = endpoint.Address;
            WWService.WriteInfoLog("NewVoucherTransac receive by " + ClientAddress + " for terminal '" + pTerminal + "' Voucher Type = '" + pType + "' Amount " + pValue + " Ticket Expression '" + pTicketText + "'", 6127);
            PortListenerClass Terminal;
            // Terminals are matched by identifier, so only a listener whose terminal has
            // identified itself can take a transaction. The terminal check comes before the amount
            // check: an unknown terminal with amount -5 gets code -1 "Terminal Error", not
            // "Invalid Amount".
            lock (WWService.TerminalList) Terminal = WWService.TerminalList.Find(x => x.GetTerminalIdentifier() == pTerminal);
            if (Terminal == null)
            {
                res.StatusCode = -1;
                res.Status = "Error";
                res.Description = "Terminal Error";
                return WWTransac.Serializing.SerializeObject(res);
            }

            if (pValue <= 0)
            {
                res.StatusCode = 0;
                res.Status = "Error";
                res.Description = "Invalid Amount";
                return WWTransac.Serializing.SerializeObject(res);
            }

            //Add transaction;
            TransacVoucherClass tr;
            tr = new TransacVoucherClass(ClientAddress, pValue, pTerminal, pTicketText,pType);
            lock (WWService.TransacList) WWService.TransacList.Add(tr);

            res.StatusCode = 1;
            res.Status = "OK";
            // The Description carries the new Id. Clients pass that Id back to GetTransacStatus,
            // RemoveTransac and the other lookups, which compare it with Id.ToString().
            res.Description = tr.Id.ToString();
            return WWTransac.Serializing.SerializeObject(res);

        }
        
        public string NewTransac(double pValue, string pTerminal, string pTicketText)
        {
            WWTransac.StatusReponseClass res = new WWTransac.StatusReponseClass();


            OperationContext context = OperationContext.Current;
            MessageProperties prop = context.IncomingMessageProperties;
            RemoteEndpointMessageProperty endpoint = prop[RemoteEndpointMessageProperty.Name] as RemoteEndpointMessageProperty;
            String ClientAddress = endpoint.Address;
            WWService.WriteInfoLog("NewTransac receive by " + ClientAddress +" for terminal '"+ pTerminal +"' Amount " + pValue + " Ticket Expression '" + pTicketText + "'", 6127);
            PortListenerClass Terminal;
            lock (WWService.TerminalList) Terminal = WWService.TerminalList.Find(x => x.GetTerminalIdentifier() == pTerminal);
            if (Terminal == null)
            {
                res.StatusCode = -1;
                res.Status = "Error";
                res.Description = "Terminal Error";
                return WWTransac.Serializing.SerializeObject(res);
            }

            if (pValue <= 0)
            {
                res.StatusCode = 0;
                res.Status = "Error";
                res.Description = "Invalid Amount";
                return WWTransac.Serializing.SerializeObject(res);
            }

            // A terminal that already holds a current transaction rejects the request with code -7
            // before anything is added to TransacList.
            if(Terminal.GetActualTransaction() != null)
            {
                res.StatusCode = -7;
                res.Status = "Error";
                res.Description = "Rejected, Transaction already running on Terminal";
                return WWTransac.Serializing.SerializeObject(res);
            }

            //Add transaction;
            TransacClass tr;
            tr = new TransacClass(ClientAddress, pValue, pTerminal, pTicketText);
            lock (WWService.TransacList) WWService.TransacList.Add(tr);
  
            res.StatusCode = 1;
            res.Status = "OK";
            res.Description = tr.Id.ToString();
            return WWTransac.Serializing.SerializeObject(res);

        }

        // Appel d'annulation de transaction

        // Rtn : Retourne une erreur ou la transaction a bien ete annulée.

        public string RemoveTransac(string pID)
        {
            // Only a Waiting transaction can be cancelled. The status is checked and set inside
            // lock(tr), as one step against other code that locks the same transaction. Codes
            // returned: -2 for an unknown Id, 1 when cancelled, -1 with the current status name
            // otherwise.
            WWTransac.StatusReponseClass res = new WWTransac.StatusReponseClass();
            TransacClass tr;
            lock (WWService.TransacList) tr = WWService.TransacList.Find(x => x.Id.ToString() == pID);
            if (tr == null)
            {
                res.StatusCode = -2;
                res.Status = "Unknow";
                res.Description = "Invalid Transac ID, may be this ID is ended ?";
                return WWTransac.Serializing.SerializeObject(res);
            }
            else
            {
                lock (tr)
                {
                    if (tr.GetStatus() == TransacStatus.Waiting)
                    {
                        tr.SetStatus(TransacStatus.Cancelled);
                        res.StatusCode = 1;
                        res.Status = "Cancelled";
                        res.Description = "Transaction " + pID + " Cancelled at " + DateTime.Now;
                    }
                    else
                    {
                        res.StatusCode = -1;
                        res.Status = tr.GetStatus().ToString();
                        res.Description = "Transaction " + pID + " cannot be cancelled";
                    }
                }
                return WWTransac.Serializing.SerializeObject(res);
            }

        }

        // Appel recup etat d'une transaction

        // Retourne Status de la transaction

        public string GetTransacStatus(string pID)
        {
            // Waiting, OnTerminal, Ok and Cancelled report their enum values 0, 1, 2 and 5. OkMsg,
            // Error, TerminalDisconnected and TerminalReconnected report the fixed codes 3, 4, 6
            // and 7, which differ from their enum positions, so clients must match these numbers.
            // Initialize has no case and reaches default with -1.
            WWTransac.StatusReponseClass res = new WWTransac.StatusReponseClass();
            TransacClass tr;
            lock (WWService.TransacList) tr = WWService.TransacList.Find(x => x.Id.ToString() == pID);
            if (tr == null)
            {
                res.StatusCode = -2;
                res.Status = "Unknow";
                res.Description = "Invalid Transac ID, may be this ID is ended ?";
                return WWTransac.Serializing.SerializeObject(res);
            }

            switch (tr.GetStatus())
            {
                case TransacStatus.Waiting:
                    res.StatusCode = (int)TransacStatus.Waiting;
                    res.Status = TransacStatus.Waiting.ToString();
                    res.Description = "";
                    break;
                case TransacStatus.OnTerminal:
                    res.StatusCode = (int)TransacStatus.OnTerminal;
                    res.Status = TransacStatus.OnTerminal.ToString();
                    res.Description = tr.Terminal;
                    break;
                case TransacStatus.Ok:
                    res.StatusCode = (int)TransacStatus.Ok;
                    res.Status = TransacStatus.Ok.ToString();
                    res.Description = "";
                    break;
                case TransacStatus.OkMsg:
                    res.StatusCode = 3;
                    res.Status = TransacStatus.OkMsg.ToString();
                    res.Description = tr.Message;
                    break;
                case TransacStatus.Error:
                    res.StatusCode = 4;
                    res.Status = TransacStatus.Error.ToString();
                    res.Description = tr.Message;
                    break;
                case TransacStatus.Cancelled:
                    res.StatusCode = (int)TransacStatus.Cancelled;
                    res.Status = TransacStatus.Cancelled.ToString();
                    res.Description = tr.Message;
                    break;
                case TransacStatus.TerminalDisconnected:
                    res.StatusCode = 6;
                    res.Status = TransacStatus.TerminalDisconnected.ToString();
                    res.Description = "";
                    break;
                case TransacStatus.TerminalReconnected:
                    res.StatusCode = 7;
                    res.Status = TransacStatus.TerminalReconnected.ToString();
                    res.Description = "";
                    break;
                default:
                    res.StatusCode = -1;
                    res.Status = tr.GetStatus().ToString();
                    res.Description = "";
                    break;

            }

            return WWTransac.Serializing.SerializeObject(res);


        }

        /// <summary>
        /// Can block for up to 60 seconds in PortListenerClass.GetLastTransaction. Any exception,
        /// including that timeout, comes back as plain "Error : ..." text rather than a serialized
        /// object, so clients must check for that prefix.
        /// </summary>
        public string GetLastTransaction(string pTerminal)
        {
            PortListenerClass Terminal;
            lock (WWService.TerminalList) Terminal = WWService.TerminalList.Find(x => x.GetTerminalIdentifier() == pTerminal);
            if (Terminal != null)
            {
                try
                {
                    TransacClass TRan = Terminal.GetLastTransaction();

                    WWTransac.TransactionReponseClass ser = new WWTransac.TransactionReponseClass();
                    ser.AcquiredId = TRan.TerminalResultInfo.acquirerId();
                    ser.CardName = TRan.TerminalResultInfo.cardBrandName();
                    ser.CardIdentifier = TRan.TerminalResultInfo.cardBrandIdentifier();
                    ser.AuthorizationCode = TRan.TerminalResultInfo.authorizationCode();
                    ser.AuthorizedAmount = TRan.Amount;
                    ser.ClippedPAN = TRan.TerminalResultInfo.clippedPAN();
                    ser.CustomerTicket = TRan.TerminalResultInfo.clientTicket();
                    ser.MerchantTicket = TRan.TerminalResultInfo.merchantTicket();
                    ser.Message = TRan.Message;
                    ser.SignatureRequired = TRan.TerminalResultInfo.signatureRequired();
                    ser.State = TRan.GetStatus().ToString();
                    ser.TransacReceived = TRan.TransacReceived;
                    ser.TransacTerminate = TRan.TransacTerminate;
                    return WWTransac.Serializing.SerializeObject(ser);
                }
                catch (Exception ex)
                {
                   return "Error : " + ex.Message;
                }
            }
            else return "Error : Terminal " + pTerminal + " is not found";

        }

        /// <summary>
        /// Each entry uses the same "port*description" form as a port.list line.
        /// </summary>
        public string[] GetPortListened()
        {
            List<string> Raw = new List<string>();
            PortListenerClass[] lists;
            lock (WWService.TerminalList) lists = WWService.TerminalList.ToArray();

            foreach (PortListenerClass lPort in lists)
            {
                Raw.Add(lPort.Port.ToString() + "*" + lPort.Description);
            }

            return Raw.ToArray();
        }

        /// <summary>
        /// An unknown port gives ["No listened"]. A port with no identified terminal gives
        /// [status]. An idle terminal gives [identifier, "Waiting Transaction"], and a busy one
        /// gives [identifier, "On Transaction", transaction Id].
        /// </summary>
        public string[] GetPortStatus(int pPort)
        {
            PortListenerClass res = null;
            List<string> info = new List<string>();
            lock (WWService.TerminalList) res = WWService.TerminalList.Find(x => x.Port == pPort);
            if (res == null)
            {
                info.Add("No listened");
            }
            else
            {
                if (res.GetTerminalIdentifier() == null) info.Add(res.GetStatus());
                else
                {
                    info.Add(res.GetTerminalIdentifier());
                    TransacClass TR = res.GetActualTransaction();
                    if (TR == null) info.Add("Waiting Transaction");
                    else
                    {
                        lock (TR)
                        {
                            info.Add("On Transaction");
                            info.Add(TR.Id.ToString());
                        }
                    }
                }
            }

            

            return info.ToArray();
        }

        /// <summary>
        /// The lock is held for the whole loop because foreach walks the live list; the Ids come
        /// back in the order they were added.
        /// </summary>
        public string[] GetTransactionList()
        {
            List<string> list = new List<string>();
            lock (WWService.TransacList)
            foreach (TransacClass Tr in WWService.TransacList)
            {
                list.Add(Tr.Id.ToString());
            }
            return list.ToArray();
        }

        /// <summary>
        /// Returns an empty string rather than an error object when the Id is unknown.
        /// </summary>
        public string GetTransactionReponse(string pID)
        {
            TransacClass Tr;
            lock (WWService.TransacList) Tr = WWService.TransacList.Find(x => x.Id.ToString() == pID);
            if (Tr != null)
            {
                return WWTransac.Serializing.SerializeObject(Tr.GetTransactionReponse());
            }
            else return "";
        }

        /// <summary>
        /// Returns five fields in a fixed order: received time, status name, amount, terminal and
        /// client. An unknown Id gives an empty array.
        /// </summary>
        public string[] GetTransactionInfo(string pID)
        {

            TransacClass Tr;
            lock (WWService.TransacList) Tr = WWService.TransacList.Find(x => x.Id.ToString() == pID);
            if (Tr != null)
            {
                return new string[] { Tr.TransacReceived.ToString(), Tr.GetStatus().ToString(), Tr.Amount.ToString(), Tr.Terminal.ToString(),  Tr.Client };
            }
            else return new string[] { };
        }

        // Terminals are added and removed from this computer only, as WWView does on 127.0.0.1.
        private static bool CalledFromThisComputer()
        {
            // IPAddress.IsLoopback accepts any 127.x.x.x address and ::1, so only calls made on
            // this machine pass.
            RemoteEndpointMessageProperty endpoint = OperationContext.Current.IncomingMessageProperties[RemoteEndpointMessageProperty.Name] as RemoteEndpointMessageProperty;
            return System.Net.IPAddress.IsLoopback(System.Net.IPAddress.Parse(endpoint.Address));
        }
    }
}
