/*
 * Entry point and shared state for the viewer. Main makes the client, defines the columns of the
 * terminal and transaction tables, finds the service and runs MainForm. If the client cannot be
 * made or the service is missing, it shows a message and exits. The two refresh methods, called
 * from MainForm's timer thread, merge data fetched through the client into those tables. They add
 * rows for new keys and overwrite fields of existing ones, and neither deletes rows.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.ServiceProcess;
using System.Security.Principal;

namespace WWView
{
    static class Program
    {

        /// <summary>
        /// Null when the service is not installed, in which case Main never opens the form.
        /// </summary>
        internal static ServiceController WWService;
        /// <summary>
        /// Replaced in Main by a table with its columns; views bind to whichever instance is
        /// current when they bind.
        /// </summary>
        internal static DataTable TerminalData = new DataTable();
        internal static DataTable TransacData = new DataTable();
        /// <summary>
        /// Reassigned by MainForm and ProcessTerminalStatusClass to a new client when it is
        /// inactive or a call fails, so read it each time rather than keeping a copy.
        /// </summary>
        internal static WWClient.WWComClass WcfClient;
        /// <summary>
        /// Set by the DebugMode command-line argument; it makes the Test Terminal button visible.
        /// </summary>
        public static bool debugMode = false;

        /// <summary>
        /// Checked again on each read against the current Windows identity. Under UAC, an
        /// unelevated administrator token is not in the Administrators role.
        /// </summary>
        internal static bool IsElevated
        {
            get
            {
                return (new WindowsPrincipal(WindowsIdentity.GetCurrent())).IsInRole(WindowsBuiltInRole.Administrator);
            }
        }


        [STAThread]
        static void Main(string[] args)
        {
            if (args.Contains("DebugMode"))
                debugMode = true;
            // Under Mono, HttpWebRequest resumes its awaits on the captured context: with the
            // WinForms one installed, a WCF call made on the UI thread waits on itself forever.
            WindowsFormsSynchronizationContext.AutoInstall = false;

            try
            { WcfClient = new WWClient.WWComClass("http://127.0.0.1:6127/"); }
            catch (Exception E)
            {
                MessageBox.Show("WWView cannot be connect to WWService\n\n Exception : " + E.Message, "WWService Connexion Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                WcfClient = null;
            }
            if (WcfClient == null)
                return;

            // Columns are added by position in the order the refresh methods rely on: row[0] is
            // Port or Id and row[1] is Description.
            TerminalData = new DataTable();
            TerminalData.Columns.Add(new DataColumn("Port", typeof(int)));
            TerminalData.Columns.Add(new DataColumn("Description", typeof(string)));
            TerminalData.Columns.Add(new DataColumn("Terminal", typeof(string)));
            TerminalData.Columns.Add(new DataColumn("Status", typeof(string)));
            TerminalData.Columns.Add(new DataColumn("Information", typeof(string)));

            TransacData = new DataTable();
            TransacData.Columns.Add(new DataColumn("Id", typeof(string)));
            TransacData.Columns.Add(new DataColumn("Status", typeof(string)));
            TransacData.Columns.Add(new DataColumn("Receive", typeof(DateTime)));
            TransacData.Columns.Add(new DataColumn("Amount", typeof(double)));
            TransacData.Columns.Add(new DataColumn("Terminal", typeof(string)));
            TransacData.Columns.Add(new DataColumn("Client", typeof(string)));

            // Matched on the service's key name, not its display name.
            WWService = ServiceController.GetServices().Where(x => x.ServiceName == "WWService").FirstOrDefault();
            if (WWService == null)
                MessageBox.Show("The Obdalin Worldline Service is not found in this computer, please verify if the service has been installed");
            else
            {
                // These must run before any window is created.
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                MainForm M = new MainForm();
                Application.Run(M);
            }
        }

        /// <summary>
        /// Values run 128, 129, 130; Windows reserves control codes below 128, so custom service
        /// commands start at 128.
        /// </summary>
        public enum SimpleServiceCustomCommands { StopWorker = 128, RestartWorker, CheckWorker };


        /// <summary>
        /// The list is fetched before locking. The merge then holds the table's lock, so two calls
        /// of this method cannot interleave, and holds each row's lock while its fields are
        /// overwritten. Info fields are 0 received time, 1 status, 2 amount, 3 terminal, 4 client.
        /// Fewer than five fields, or a date or number that does not parse, throws to the caller.
        /// </summary>
        public static void TransacDataRefresh()
        {
            DataRow row;
            DataRow[] LId;
            string[] transactions = WcfClient.GetTransactionList();
            lock (TransacData)
            {
                foreach (string Id in transactions)
                {

                    LId = TransacData.Select("Id = '" + (Id ?? "").Replace("'", "''") + "'");
                    if (LId.Length == 0)
                    {
                        row = TransacData.NewRow();
                        row[0] = Id;
                        TransacData.Rows.Add(row);
                    }
                    else
                        row = LId[0];

                    lock (row)
                    {
                        string[] t_info = WcfClient.GetTransactionInfo(Id);
                        row["Client"] = t_info[4];
                        row["Receive"] = DateTime.Parse(t_info[0]);
                        row["Status"] = t_info[1];
                        row["Amount"] = double.Parse(t_info[2]);
                        row["Terminal"] = t_info[3];
                    }

                }
            }
        }

        /// <summary>
        /// Runs without locks. The port text goes as is into the filter and the int Port column,
        /// for example "5001*Front" filters on port = 5001 and stores 5001. Port text that is not a
        /// number makes the filter or int.Parse throw to the caller.
        /// </summary>
        public static void TerminalDataRefresh()
        {
            DataRow row;
            DataRow[] LId;
            string[] terminals = WcfClient.GetPortListened();
            foreach (string TS in terminals)
            {
                string[] _PD = TS.Split('*');
                string Id = _PD[0];
                string Description;
                if (_PD.Length > 1)
                    Description = _PD[1];
                else
                    Description = "";

                LId = TerminalData.Select("port = " + Id);
                if (LId.Length == 0)
                {
                    row = TerminalData.NewRow();
                    row[0] = Id;
                    row[1] = Description;
                    TerminalData.Rows.Add(row);
                }
                else
                    row = LId[0];

                // Status fields are 0 the terminal state MainForm colors rows by, 1 status, 2
                // information; missing trailing fields are stored as empty strings.
                string[] PortStatus = WcfClient.GetPortStatus(int.Parse(Id));
                row["Terminal"] = PortStatus[0];
                if (PortStatus.Length > 1)
                    row["Status"] = PortStatus[1];
                else
                    row["Status"] = "";
                if (PortStatus.Length > 2)
                    row["Information"] = PortStatus[2];
                else
                    row["Information"] = "";

            }
        }
    }
}
