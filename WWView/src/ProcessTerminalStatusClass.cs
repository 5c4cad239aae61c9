/*
 * Background poller that reloads the shared transaction table every second on its own thread and
 * raises TransacDataChange after each pass. Start and Stop manage a Run flag and the thread, and
 * Stop also empties both shared tables. A failed pass replaces Program.WcfClient with a new
 * client. The static TerminalDataRefresh merges listened ports into the terminal table, adding
 * rows for new ports and overwriting the status fields of existing ones.
 */
using System;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace WWView
{
    class ProcessTerminalStatusClass
    {
        public delegate void DataChangeHandler(object S, EventArgs e);
        /// <summary>
        /// Raised with null sender and arguments after each pass and by Stop; both paths invoke it
        /// directly, so a handler must be attached before Start or Stop.
        /// </summary>
        public event DataChangeHandler TransacDataChange;

        private Thread Thread;
        /// <summary>
        /// Loop condition for Process; Start sets it and Stop clears it.
        /// </summary>
        private bool Run;

        private bool IsRunning => Thread.IsAlive;

        /// <summary>
        /// Empties the terminal table; the thread created here is replaced by Start.
        /// </summary>
        public ProcessTerminalStatusClass()
        {
            Program.TerminalData.Rows.Clear();
            Thread = new Thread(Process);
        }
        /// <summary>
        /// Run is set before starting so the new loop does not exit at once; a live older thread is
        /// aborted first, so only one poller runs.
        /// </summary>
        public void Start()
        {
            Run = true;
            if (Thread.IsAlive)
                Thread.Abort();
            Thread = new Thread(Process);
            Thread.Start();
        }
        /// <summary>
        /// Clears the flag, aborts the loop, empties both tables and notifies subscribers so bound
        /// views show empty.
        /// </summary>
        public void Stop()
        {

            Run = false;
            Thread.Abort();
            Program.TerminalData.Rows.Clear();
            Program.TransacData.Rows.Clear();
            TransacDataChange(null, null);
        }

        void Process()
        {
            while (Run)
            {
                try
                {
                    TransacDataRefresh();
                }
                catch (Exception) { Program.WcfClient = new WWClient.WWComClass("http://127.0.0.1:6127/"); }
                Thread.Sleep(1000);
            }
        }
        private void TransacDataRefresh()
        {
            
                DataRow row;
                DataRow[] LId;
                string[] transactions = Program.WcfClient.GetTransactionList();
                foreach (string Id in transactions)
                {

                    // Single quotes are doubled so an Id such as ab'c stays one literal in the
                    // filter; a null Id is searched as empty.
                    LId = Program.TransacData.Select("Id = '" + (Id ?? "").Replace("'", "''") + "'");
                    if (LId.Length == 0)
                    {
                        row = Program.TransacData.NewRow();
                        row[0] = Id;
                        Program.TransacData.Rows.Add(row);
                    }
                    else
                        row = LId[0];

                    // Expects at least five fields: received time, status, amount, terminal,
                    // client; a parse failure propagates to Process.
                    string[] t_info = Program.WcfClient.GetTransactionInfo(Id);
                    row["Client"] = t_info[4];
                    row["Receive"] = DateTime.Parse(t_info[0]);
                    row["Status"] = t_info[1];
                    row["Amount"] = double.Parse(t_info[2]);
                    row["Terminal"] = t_info[3];
            }
            TransacDataChange(null, null);
        }

        /// <summary>
        /// Each entry is "port*description", for example "5001*Front" gives port 5001 and
        /// description "Front". A row is added for a port not yet in the table, and every listed
        /// port's status fields are overwritten. Rows for ports no longer listed are kept.
        /// </summary>
        public static void TerminalDataRefresh()
        {
            DataRow row;
            DataRow[] LId;
            string[] terminals = Program.WcfClient.GetPortListened();
            foreach (string TS in terminals)
            {
                string[] _PD = TS.Split('*');
                int Id = int.Parse(_PD[0]);
                string Description;
                if (_PD.Length > 1)
                    Description = _PD[1];
                else
                    Description = "";

                LId = Program.TerminalData.Select("port = " + Id);
                if (LId.Length == 0)
                {
                    row = Program.TerminalData.NewRow();
                    row[0] = Id;
                    row[1] = Description;
                    Program.TerminalData.Rows.Add(row);
                }
                else
                    row = LId[0];

                string[] PortStatus = Program.WcfClient.GetPortStatus(Id);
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
