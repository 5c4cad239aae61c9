/*
 * Polls Program.WWService once a second on a background thread and raises StatusChange whenever
 * its status text changes; Stop ends the polling.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.Security;
using System.Security.Permissions;


namespace WWView
{
    public class ProcessStatusServiceClass
    {
        public delegate void StatusChangeHandler(System.ServiceProcess.ServiceController S, EventArgs e);
        public event StatusChangeHandler StatusChange;
        public string Status;
        private System.Threading.Thread Thread;
        private bool Run;

        public ProcessStatusServiceClass()
        {
            // Seeded before the thread starts, so a change is reported only against this initial
            // value.
            Status = Program.WWService.Status.ToString();
            Thread = new System.Threading.Thread(Process);
            Run = true;
            Thread.Start();
        }

        private void Process()
        {
            string NewState = "";

            while (Run)
            {
                Program.WWService.Refresh();
                NewState = Program.WWService.Status.ToString();
                if (Status != NewState)
                {
                    Status = NewState;
                    // Handlers run on the polling thread, not the UI thread.
                    StatusChange(Program.WWService, null);
                }
                System.Threading.Thread.Sleep(1000);
            }
        }

        internal void Stop()
        {
            // The loop exits at its next check, up to one second later.
            Run = false;
        }
    }
}
