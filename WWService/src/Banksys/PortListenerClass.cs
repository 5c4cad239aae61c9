/*
 * Each instance serves one listened port: the constructor creates an AtosBCClass for the port and
 * starts a thread that keeps calling its ListenService until ServiceStop clears Running. The
 * public methods are what WWService's dispatcher and WCF calls use to query the terminal on that
 * port and push sales to it. Several of them lock the Banksys object, so those calls run one at a
 * time against it.
 */
using System;
using System.Threading;

namespace WWService.Banksys
{
    public class PortListenerClass
    {
        Thread Listener;
        private int _Port;

        public int Port
        {
            get { return _Port; }
        }
        public string Description { get; internal set; }

        AtosBCClass Banksys;
        bool Running;

        /// <summary>
        /// Running is set before Start so that Process enters its loop. Listening begins as soon as
        /// the object is built, before the caller has added it to TerminalList.
        /// </summary>
        public PortListenerClass(int pPort, string pDescription)
        {
            this.Description = pDescription;
            this._Port = pPort;
            this.Running = true;
            Banksys = new AtosBCClass(this.Port);
            Listener = new Thread(new ThreadStart(this.Process));
            Listener.Start();
        }

        public string GetTerminalIdentifier()
        {
            lock (Banksys)
            {
                return Banksys.Terminal?.identifier();
            }
        }

        /// <summary>
        /// True when the terminal holds no current transaction, which is the condition Processing
        /// requires before it sends a new one.
        /// </summary>
        public bool TerminalWaitingTransaction()
        {
            if (Banksys == null) return false;
            
            else
            {
                lock (Banksys)
                {
                    return (Banksys.GetActualTransaction() == null) ? true : false;
                }
                    
            }
            
        }

        public bool TerminalConnected()
        {
            if (Banksys == null) return false;
            return ((Banksys.ServiceStatus == ServiceStatusEnum.Connected) && (Banksys.TerminalConnected));
        }

        public void SendTransactionToTerminal(TransacClass pTransaction)
        {
            {
                lock (Banksys) { Banksys.SendSaleTransaction(pTransaction); }
            }
        }

        public TransacClass GetActualTransaction()
        {
            return Banksys.GetActualTransaction();
        }

        /// <summary>
        /// Asks Banksys for the last transaction, then polls LastTransaction every 250 ms for up to
        /// 60 seconds, about 240 checks. If it is still null, this throws with the terminal
        /// identifier; otherwise it returns a new TransacClass built from it. The calling thread is
        /// blocked for the whole wait.
        /// </summary>
        public TransacClass GetLastTransaction()
        {
            Banksys.GetLastTransaction();
            System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
            sw.Start();
            while (Banksys.LastTransaction == null && sw.Elapsed.TotalSeconds < 60)
            {
                Thread.Sleep(250);
            }
            if (Banksys.LastTransaction == null) throw new Exception("Time out to get last transaction on the terminal " + GetTerminalIdentifier());
            return new TransacClass(Banksys.LastTransaction);

        }


        public string GetStatus()
        {
            lock (Banksys)
            {
                return Banksys.ServiceStatusLib;
            }
        }

        public void ServiceStop()
        {

            Banksys.ServiceStop();

            Running = false;
        }

        /// <summary>
        /// Runs on the listener thread: ListenService, then a one-second pause. Once ServiceStop
        /// has cleared Running the loop ends, and ServiceStop is called on Banksys again from this
        /// thread.
        /// </summary>
        void Process()
        {

            while (this.Running)
            {
                this.Banksys.ListenService();
                Thread.Sleep(1000);
            }
            this.Banksys.ServiceStop();

        }


        /// <summary>
        /// A port with no connected terminal gives Terminal "" and State "Port Listened". A
        /// connected idle terminal gives its identifier and "Wait Transaction". A busy one gives
        /// the transaction's status name and its Message.
        /// </summary>
        public WWTransac.TerminalInfoClass GetTerminalInfo()
        {
            WWTransac.TerminalInfoClass inf = new WWTransac.TerminalInfoClass();
            inf.Port = this.Port;
            inf.Description = this.Description;
            if (TerminalConnected())
            {
                inf.Terminal = GetTerminalIdentifier();
                TransacClass TR = Banksys.GetActualTransaction();
                if (TR == null)
                {
                    inf.State = "Wait Transaction";
                    inf.Info = "";
                }
                else
                {
                    inf.State = TR.GetStatus().ToString();
                    inf.Info = TR.Message;
                }
            }
            else
            {
                inf.Terminal = "";
                inf.State = "Port Listened";
                inf.Info = "";
            }

            return inf;
        }
    }



}
