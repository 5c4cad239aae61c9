/*
 * Bridges one listening port to one payment terminal through the terminal library's Service, which
 * calls back into this class when the service starts or stops and when a terminal connects,
 * disconnects or raises an event. ServiceStart starts the service and waits for OnTerminalConnect
 * to set the connected flag. SendSaleTransaction then hands one TransacClass at a time to the
 * terminal and holds it in ActualTransac until OnSaleResult, VerifyLastTransaction or a send
 * failure clears it. A stopwatch, restarted after connections and sales, keeps sales at least ten
 * seconds apart and decides whether a reconnecting terminal's pending transaction is reset.
 * Results arrive through callbacks, so ActualTransac and the status fields are written both by the
 * public methods and by those callbacks.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using CTEPDotNetLib;
using Transactions = CTEPDotNetLib.Transactions;
using System.IO;
using System.Diagnostics;
using WWTransac;

namespace WWService
{
    /// <summary>
    /// Passed to Service as both listener interfaces, so every service and terminal callback below
    /// lands on this one instance.
    /// </summary>
    class AtosBCClass : IServiceListener, IServiceNotificationsListener
    {
        private int ListenPort;
        /// <summary>
        /// The sale currently on the terminal; while it is non-null SendSaleTransaction starts
        /// nothing new, and it is cleared when a result or an error ends the sale.
        /// </summary>
        private TransacClass ActualTransac;
        /// <summary>
        /// Filled by OnLastTransactionStatusResult; GetLastTransaction sets it to null first, so a
        /// non-null value is a fresh reply.
        /// </summary>
        internal Transactions.Retail.LastTransactionResult LastTransaction;
        internal ServiceStatusEnum ServiceStatus;
        /// <summary>
        /// Not started in the constructor: it first runs when OnTerminalConnect restarts it with no
        /// sale pending, and it is restarted after each sale is sent and after each sale result.
        /// </summary>
        private Stopwatch TimePassLastTransaction;

        public string DllVersion
        {
            get
            {
                return CTEPDotNetLib.Version.getLibraryVersion();
            }
        }
        /// <summary>
        /// Set only by OnTerminalConnect and cleared by OnTerminalDisconnect and OnServiceStop;
        /// ServiceStart polls it.
        /// </summary>
        public bool TerminalConnected { get; private set; }
        private bool IsConnected
        {
            get
            {
                return TerminalConnected;
            }
        }

        public int Port
        {
            get
            {
                return ListenPort;
            }
        }
        public string ServiceStatusLib
        {
            get
            {
                return ServiceStatus.ToString();
            }
        }

        public Terminal Terminal
        {
            get { return oTerminal; }
        }
        

        private Service service = null;
        private string cGetMerchantRef = "";
        /// <summary>
        /// Last byte of the next sale action identifier; getNextSaleSystemActionIdentifier returns
        /// it and then increments it.
        /// </summary>
        private byte saleSystemActionIdentifierNextLastByte = 0;


        /// <summary>
        /// Set by OnTerminalConnect and cleared by OnTerminalDisconnect; ListenService restarts the
        /// service only while it is null.
        /// </summary>
        private Terminal oTerminal = null;



        public AtosBCClass(int pPort)
        {            
            TerminalConnected = false;
            ServiceStatus = ServiceStatusEnum.Initialize;
            ListenPort = pPort;
            // This instance serves as both the service listener and the notifications listener.
            service = new Service(ListenPort, this,this);
            // Certification mode is turned on only when a file with this name exists in the common
            // documents folder.
            if ( File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + "\\certification.txt"))
            {
                service.enableCertificationMode(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + "\\", "selfcertification.txt");
                service.setCurrencyCode("EUR");
                service.setCardRecognitionTimeout(45);
                service.setCardInfoTrailingRequestTimeout(20);
                Log("CertificationMode " + pPort + " DLL Version " + DllVersion);
            }
            TimePassLastTransaction = new Stopwatch();
        }


        
        public TransacClass GetActualTransaction()        
        {
            return ActualTransac;
        }


        /// <summary>
        /// Returns at once; the reply arrives later in OnLastTransactionStatusResult, and
        /// LastTransaction stays null until then.
        /// </summary>
        public void GetLastTransaction()
        {
            LastTransaction = null;
            Transactions.Retail.LastTransactionStatusTransaction.send(Terminal, OnLastTransactionStatusResult);
        }

        /// <summary>
        /// Does nothing while a terminal object is held; otherwise it blocks in ServiceStart until
        /// a terminal connects or every attempt times out.
        /// </summary>
        public void ListenService()
        {
            if (oTerminal == null)
            {
                ServiceStatus = ServiceStatusEnum.Listen;                
                ServiceStart();
            }
        }

        /// <summary>
        /// Makes up to three attempts, each starting the service and polling every 100 ms for up to
        /// 90 s for OnTerminalConnect to set TerminalConnected. The counter grows only on a
        /// timeout, so with no terminal this blocks about 270 s and returns false, while a
        /// connection ends the loop at once and returns true.
        /// </summary>
        public bool ServiceStart()
        {
            int n = 0;
            while (n < 3 & !IsConnected)
            {
                service.startService();                
                ServiceStatus = ServiceStatusEnum.Listen;
                Stopwatch sw = new Stopwatch();
                sw.Start();
                while (!IsConnected && (sw.Elapsed.TotalSeconds <= 90))
                {
                    Thread.Sleep(100);
                }
                if (IsConnected)
                {
                    ServiceStatus = ServiceStatusEnum.Connected;
                    // Terminal is non-null here because OnTerminalConnect stores it before setting
                    // the flag.
                    Log("Terminal " + Terminal.identifier() + " is connected\n" +
                                    "Model :  " + Terminal.model().ToString() + "\n" +
                                    "Serial : " + Terminal.serialNumber().ToString() + "\n" +
                                    "Soft Version : " + Terminal.softwareVersion().ToString() + "\n" +
                                    "EMVKernel Version : " + Terminal.EMVKernelVersion().ToString());
                    
                }
                else
                {
                    ServiceStatus = ServiceStatusEnum.Disconnected;
                    LogWarning("timeout to connect terminal on the port : " + Port + "(try : " + n + ")");
                    n++;
                }
            }
            return IsConnected;
        }

        public void ServiceStop()
        {
            service.stopService();
            ServiceStatus = ServiceStatusEnum.Stopped;            
        }

        public void OnServiceError()
        {
            ServiceStatus = ServiceStatusEnum.OnError;
            LogError("Service port " + Port + " On Error");
        }

        public void OnServiceStart()
        {
            Log("Listen Service on the port  " + Port + " as been started ");
        }

        public void OnServiceStop()
        {
            ServiceStatus = ServiceStatusEnum.Stopped;
            Log("Listen Service on the port  " + Port + " as been stopped ");
            // Only the flag is cleared here; the terminal object is kept until
            // OnTerminalDisconnect.
            TerminalConnected = false;
        }
        
        private string GetMerchantRef()
        {
            return cGetMerchantRef;
        }

        /// <summary>
        /// Notifications are enabled before the terminal is stored. With a sale still pending, the
        /// terminal is asked for its last transaction and VerifyLastTransaction settles that sale;
        /// with none pending, the stopwatch is restarted, so the first sale waits ten seconds after
        /// connection.
        /// </summary>
        public void OnTerminalConnect(Terminal terminal)
        {
            terminal.enableNotifications(true);
            oTerminal = terminal;            
            Log("Terminal Connected");
            TerminalConnected = true;
            // ServiceStart sets Connected only while it waits, and a terminal back within a second of
            // its disconnection comes before ListenService runs it again.
            ServiceStatus = ServiceStatusEnum.Connected;
            if (ActualTransac != null )
            {
                ActualTransac.SetStatus(TransacStatus.TerminalReconnected);
                // Whole seconds by integer division: 100999 ms gives 100 and no reset, while
                // 101000 ms gives 101 and resets the terminal's transaction before its status is
                // read.
                if ((TimePassLastTransaction.ElapsedMilliseconds / 1000) > 100) Terminal.resetTransaction();
                Transactions.Retail.LastTransactionStatusTransaction.send(Terminal, VerifyLastTransaction);
            }
            else
                TimePassLastTransaction.Restart();
        }

        /// <summary>
        /// Settles the sale left pending across a reconnection. A non-zero error code marks it
        /// Error. Otherwise the reported action identifier is compared as text with the one sent, a
        /// null one counting as the empty string, and a match goes through OnSaleResult as if the
        /// sale had answered normally. Either way ActualTransac ends up null, also when any step
        /// throws.
        /// </summary>
        public void VerifyLastTransaction(Transactions.Retail.LastTransactionResult result)
        {
            try
            {
                if (result.error() != null && result.error().code() != 0)
                {
                    ActualTransac.SetStatus(TransacStatus.Error);
                    ActualTransac.Message = result.error().description();
                    Log(ActualTransac.Id + " | " + ActualTransac.ActionIdentifier.ToString() + " " + TransacStatus.Error.ToString() + " : " + ActualTransac.Message);
                }
                else
                {
                    if (((result.saleSystemActionIdentifier() == null) ? "" : result.saleSystemActionIdentifier().ToString()) == ActualTransac.ActionIdentifier.ToString())
                    {
                        ActualTransac.TerminalResultInfo = result;
                        OnSaleResult(result);
                    }
                    else
                    {
                        ActualTransac.SetStatus(TransacStatus.Error);
                        ActualTransac.Message = "Unsuccessful transaction";
                        Log(ActualTransac.Id + " | " + ActualTransac.ActionIdentifier.ToString() + " " + TransacStatus.Error.ToString() + " : " + ActualTransac.Message);
                    }
                }
                ActualTransac = null;
            }
            catch (Exception ex )
            {
                Log( (ActualTransac != null ?  ActualTransac.Id.ToString(): "Not ActualTransac Found on Service : ") + ex.Message);
                ActualTransac = null;
            }
        }

        /// <summary>
        /// The pending sale is kept and only marked, so OnTerminalConnect can verify it when the
        /// terminal comes back.
        /// </summary>
        public void OnTerminalDisconnect(Terminal terminal)
        {
            Log("Terminal Disconnected");
            TerminalConnected = false;
            ServiceStatus = ServiceStatusEnum.Disconnected;
            oTerminal = null;
            if (ActualTransac != null)
            {
                lock (ActualTransac)
                {
                    ActualTransac.SetStatus(TransacStatus.TerminalDisconnected);
                    ActualTransac.Message = "Terminal disconnected";
                }
            }
        }

        public void OnLastTransactionStatusResult(Transactions.Retail.LastTransactionResult result)
        {
            LastTransaction = result;
        }

        public void OnTerminalEvent(TerminalEvent terminalEvent)
        {
            Log(terminalEvent.description());
        }

        /// <summary>
        /// Every log line starts with the port, plus @ and the terminal identifier while a terminal
        /// is held, and goes to the log for that port.
        /// </summary>
        private void Log(string pcMessage)
        {
            WWService.WriteInfoLog(Port + (Terminal != null ? "@" + Terminal.identifier() : "") + " : " + pcMessage, Port);
        }

        private void LogError(string pcMessage)
        {
            WWService.WriteErrorLog(Port + (Terminal != null ? "@" + Terminal.identifier() : "") + " : " + pcMessage, Port);
        }

        private void LogWarning(string pcMessage)
        {
            WWService.WriteWarningLog(Port + (Terminal != null ? "@" + Terminal.identifier() : "") + " : " + pcMessage, Port);
        }

        /// <summary>
        /// Starts a sale only when none is pending; otherwise the call returns without touching
        /// pTransac. It blocks, sleeping a second at a time, until ten seconds have passed on the
        /// stopwatch, so a sale requested 3 s after connection or after the previous sale is sent
        /// about 7 s later.
        /// </summary>
        public void SendSaleTransaction(TransacClass pTransac)
        {
            if (ActualTransac == null)
            {
                ActualTransac = pTransac;
                ActualTransac.SetStatus(TransacStatus.OnTerminal);
                while (TimePassLastTransaction.Elapsed.TotalSeconds < 10.0)
                {
                    System.Threading.Thread.Sleep(1000);
                }

                // Stored on the transaction so VerifyLastTransaction can match it against what the
                // terminal reports after a reconnection.
                pTransac.ActionIdentifier = getNextSaleSystemActionIdentifier();

                if (string.IsNullOrEmpty( pTransac.TicketMessage))
                    pTransac.TicketMessage = pTransac.Id.ToString();
                else
                {
                    // Placeholders are replaced by the transaction id and the client; for example,
                    // "Order @client" with client 42 becomes "Order 42".
                    pTransac.TicketMessage = pTransac.TicketMessage.Replace("@transacid", pTransac.Id.ToString()).Replace("@client", pTransac.Client.ToString());
                }

                try
                {
                    Transactions.Retail.SaleTransaction oSaleTransac = new Transactions.Retail.SaleTransaction()
                                                               .setMerchantText(pTransac.TicketMessage)
                                                               .set(pTransac.ActionIdentifier)
                                                               .set(OnSaleResult);
                    String cTypeTransac;
                    // Compares the exact runtime type name, so only TransacVoucherClass itself,
                    // not a subclass of it, gets discretionary data.
                    if (pTransac.GetType().FullName == "WWService.TransacVoucherClass")
                    {
                        oSaleTransac.setAcquirerDiscretionaryData(((TransacVoucherClass)pTransac).DiscretionaryData);
                        cTypeTransac = " (" + ((TransacVoucherClass)pTransac).VoucherType + ")";                        
                    } else cTypeTransac = "";

                    //Required to activate cardinfo tlv transmission
                    oSaleTransac.setProprietaryData(new List<byte>(new byte[3] { 0xAA, 0xBB, 0xCC }));
                    Log("New Transaction " + pTransac.Id + " | " + pTransac.ActionIdentifier.ToString() + " Amount " + pTransac.Amount + cTypeTransac + " send to terminal");
                    // The reply comes back through OnSaleResult, which was set on the sale above.
                    oSaleTransac.send(oTerminal, Transactions.Retail.SaleAction.CHECK_THEN_PAY, pTransac.Amount);
                } catch (Exception ex)
                {
                    // A failed send marks the transaction Error and frees ActualTransac so the
                    // next sale can start.
                    LogError("Transaction failed " + ex.Message + " trace : " + ex.StackTrace);
                    pTransac.SetStatus(TransacStatus.Error);
                    pTransac.Message = "Transaction failed " + ex.Message;
                    ActualTransac = null;
                }

                // Restarted even after a failed send, so the next sale still waits ten seconds.
                TimePassLastTransaction.Restart();
            }
        }






        /// <summary>
        /// Only the last byte varies; being a byte, it goes from 255 back to 0 in an unchecked
        /// context, so identifiers repeat every 256 sales.
        /// </summary>
        private Transactions.Retail.SaleSystemActionIdentifier getNextSaleSystemActionIdentifier()
        {
            Transactions.Retail.SaleSystemActionIdentifier ActionId = new Transactions.Retail.SaleSystemActionIdentifier(1, 2, 3, saleSystemActionIdentifierNextLastByte);
            saleSystemActionIdentifierNextLastByte ++;
            return ActionId;
        }

        /// <summary>
        /// Called for the normal sale reply and from VerifyLastTransaction; ActualTransac must be
        /// set when it runs.
        /// </summary>
        public void OnSaleResult(Transactions.Retail.SaleResult result)
        {
            // SetBanksysTransaction assigns Status directly without SetStatus, so the success
            // branch calls SetStatus(Ok) to log the change and stamp the end time.
            ActualTransac.SetBanksysTransaction(result);
            if (ActualTransac.GetStatus() == TransacStatus.Error)
            {
                Log("Sale transaction failed: " + TransacClass.GetIncidentLib(result.error()) + "\r\n");                
            }
            else
            {
                ActualTransac.SetStatus(TransacStatus.Ok);
                String cLog = "Sale transaction " + result.merchantText() + " succeed: {\r\n";
                cLog += string.Format("\t{0}\r\n", result.timeStamp());
                cLog += string.Format("\tBackup mode: {0}\r\n", result.isBackupMode());
                cLog += string.Format("\tauthorized amount: {0}\r\n", result.authorizedAmount());
                cLog += "\tauthorization code: " + result.authorizationCode() + "\r\n";
                if (result.saleSystemActionIdentifier() != null)
                {
                    cLog += string.Format("\tsale system action identifier: {0}\r\n", result.saleSystemActionIdentifier());
                }
                if (result.proprietaryData() != null)
                {
                    cLog += string.Format("\tproprietary data: {0}\r\n", result.proprietaryData());
                }
                cLog += "}\r\n";
                Log(cLog);

            }
            // Clearing ActualTransac frees the terminal for the next SendSaleTransaction, which
            // still waits ten seconds from this restart.
            TimePassLastTransaction.Restart();
            ActualTransac = null;
        }
        

        /// <summary>
        /// Asks the terminal for card information with a timeout of 30; OnCardInfoResult only logs
        /// the reply and does not touch ActualTransac.
        /// </summary>
        public  void executeCardInfoTransaction(bool withSale)
        {
            Log("Send Card Info transaction");
            Transactions.Retail.CardInfoOption option = withSale ? CTEPDotNetLib.Transactions.Retail.CardInfoOption.WITH_SALE : CTEPDotNetLib.Transactions.Retail.CardInfoOption.WITHOUT_SALE;
            int timeout = 30;
            CTEPDotNetLib.Transactions.Retail.RequestCardInfoTransaction
                .send(oTerminal, option, timeout, OnCardInfoResult);
        }

        public  void OnCardInfoResult(Transactions.Retail.RequestCardInfoResult result)
        {
            if (result.error() != null && result.error().code() != 0)
            {
                Log("Card Info transaction failed: " + result.error().description() + "\r\n");
            }
            else
            {
                Log(string.Format("Card Info transaction succeed: {{\r\n\t{0}\r\n\tclipped PAN: {1}\r\n\ttoken: {2}\r\n}}\r\n",
                    result.timeStamp(),
                    result.clippedPAN(),
                    result.token()));
            }
        }
    }
}
