/*
 * Drives the running service through its WWComClass client, with the terminal process T6101
 * connected on 6101 and 6102 left listening, all from the collection's single ServiceFixture.
 * Because every test class shares that fixture, a test that stops the service or drops the
 * terminal restores both in a finally block, so later tests find the same start state. A sale is
 * completed by TerminalRun.AnswerNextSale, which writes y or n to the terminal's standard input.
 * WaitEnd then polls the status until the transaction leaves the terminal.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceProcess;
using System.Text.RegularExpressions;
using WWClient;
using WWTransac;
using Xunit;

namespace WWTests
{
    /// <summary>
    /// WWService as mono-service runs it, called through WWComClass, with the terminal stand-in
    /// T6101 on port 6101. Each sale waits 10 s after the terminal's last event, as AtosBCClass does.
    /// </summary>
    [Collection("service")]
    public class ServiceTests
    {
        private readonly ServiceFixture Fixture;
        /// <summary>
        /// Read through the fixture on each use, so every test shares one client.
        /// </summary>
        private WWComClass Client { get { return Fixture.Service.Client; } }

        public ServiceTests(ServiceFixture pFixture)
        {
            Fixture = pFixture;
        }

        /// <summary>Waits for the transaction to leave the terminal; returns its last status.</summary>
        private StatusReponseClass WaitEnd(string pId)
        {
            // Waiting and OnTerminal are the states before an outcome; any other status (Ok,
            // Error, Cancelled) ends the poll. Sixty seconds covers the 10 s pause before a sale
            // plus the answer.
            return Wait.Until(() => Client.GetTransacStatus(pId), s => s.Status != "Waiting" && s.Status != "OnTerminal", 60);
        }

        [Fact]
        public void Start_ListensOnPortListAndLogs()
        {
            Assert.Contains("6101*Desk", Client.GetPortListened());
            Assert.Contains("6102*Spare", Client.GetPortListened());
            // The entry comes from the event log folder that ServiceRun points the service at.
            Assert.Contains("Host open", Fixture.Service.EventLog());
        }

        /// <summary>A host that cannot open fails the start, and port.list stays as it was.</summary>
        [Fact]
        public void Start_WithItsWcfPortTaken_Fails_AndKeepsPortList()
        {
            ServiceRun service = Fixture.Service;
            service.Stop();
            string portList = Path.Combine(ServiceRun.Dir, "port.list");
            string saved = File.ReadAllText(portList);
            // Entries from earlier stops are counted first, so the next wait passes only on a new
            // Service Closed from this failed start.
            int closed = Regex.Matches(service.EventLog(), "Service Closed").Count;
            // Holding 6127 keeps the service's WCF host from opening.
            TcpListener taken = new TcpListener(IPAddress.Any, 6127);
            taken.Start();
            try
            {
                service.Controller.Start();
                Wait.Until(() => Regex.Matches(service.EventLog(), "Service Closed").Count, n => n > closed);
                Wait.Until(() => { service.Controller.Refresh(); return service.Controller.Status; }, s => s == ServiceControllerStatus.Stopped);
                // The failed start must not rewrite port.list.
                Assert.Equal(saved, File.ReadAllText(portList));
            }
            finally
            {
                taken.Stop();
                // Dispose stops the service only if its status is not already Stopped.
                service.Dispose(); // stops it, if the failed start left it running
                File.WriteAllText(portList, saved);
                service.Controller.Start();
                // Polls until 6101 accepts a connection, showing the listeners are back before the
                // terminal reconnects.
                Wait.Until(() => { using (new TcpClient("127.0.0.1", 6101)) return true; }, ok => ok);
                // The old terminal process ended with its connection, so a new one is started and
                // waited for in the terminal list.
                Fixture.ConnectTerminal();
            }
        }

        [Fact]
        public void TerminalConnect_PortGoesFromListenToTerminalId()
        {
            // No terminal has connected on 6102, so its status is the single word Listen.
            Assert.Equal(new[] { "Listen" }, Client.GetPortStatus(6102));
            using (new TerminalRun(6102, "T6102"))
            {
                // The port reports the terminal's identifier once it connects; the using block
                // kills that process at the end.
                string[] status = Wait.Until(() => Client.GetPortStatus(6102), s => s[0] == "T6102");
                Assert.Equal(new[] { "T6102", "Waiting Transaction" }, status);
            }
        }

        [Fact]
        public void AddTerminal_ListensAndSavesPortList()
        {
            Assert.Equal("OK", Client.AddTerminal(6103, "Added"));
            Assert.Contains("6103*Added", Client.GetPortListened());
            Assert.Contains("6103*Added", File.ReadAllLines(Path.Combine(ServiceRun.Dir, "port.list")));
            // The listener may open after AddTerminal returns, so the test polls until 6103
            // accepts.
            Wait.Until(() => { using (new TcpClient("127.0.0.1", 6103)) return true; }, ok => ok);

            // 70000 is above 65535, the highest TCP port.
            Assert.Equal("Port is out of range", Client.AddTerminal(70000, "x"));
            Assert.Equal("Port 6101 already exist for listen banksys terminal", Client.AddTerminal(6101, "x"));
        }

        [Fact]
        public void RemoveTerminal_OnlyFromListen()
        {
            Assert.Equal("OK", Client.AddTerminal(6104, "Removed"));
            // Removal applies only to a port in Listen, so the test waits for that state first.
            Wait.Until(() => Client.GetPortStatus(6104)[0], s => s == "Listen");
            Client.RemoveTerminal(6104);
            Assert.DoesNotContain("6104*Removed", Client.GetPortListened());

            // RemoveTerminal returns nothing to check here; the refusal shows in the port still
            // being listed.
            Client.RemoveTerminal(6101); // connected: refused
            Assert.Contains("6101*Desk", Client.GetPortListened());
        }

        [Fact]
        public void TerminalQueries_ShowConnectedTerminal()
        {
            Assert.Contains("T6101*Desk", Client.GetTerminalList());
            TerminalInfoClass info = Client.GetTerminalInfo().Single(x => x.Port == 6101);
            Assert.Equal("T6101", info.Terminal);
            Assert.Equal("Wait Transaction", info.State);
            // 6199 is not in port.list.
            Assert.Equal(new[] { "No listened" }, Client.GetPortStatus(6199));
        }

        [Fact]
        public void CardSale_ApprovedOnTerminal_AndQueried()
        {
            // StatusCode 1 means accepted, and Description then holds the new transaction id.
            StatusReponseClass res = Client.NewTransac(12.5, "T6101", "Sale @transacid");
            Assert.Equal(1, res.StatusCode);
            string id = res.Description;
            Assert.Contains("Sale 12.5 EUR", Fixture.Terminal.AnswerNextSale("y"));
            Assert.Equal("Ok", WaitEnd(id).Status);

            Assert.Contains(id, Client.GetTransactionList());
            // Skip(1) drops the first field; the rest are status, amount, terminal and client
            // address.
            Assert.Equal(new[] { "Ok", "12.5", "T6101", "127.0.0.1" }, Client.GetTransactionInfo(id).Skip(1));
            TransactionReponseClass result = Client.GetTransactionReponse(id);
            Assert.Equal("Ok", result.State);
            Assert.Equal(12.5, result.AuthorizedAmount);
            // The customer ticket must hold the id in the place of @transacid in the sale
            // description.
            Assert.Contains("Sale " + id, result.CustomerTicket);
            Assert.NotNull(result.TransacTerminate);
        }

        /// <summary>
        /// The terminal leaves while its sale waits to be sent: the sale ends in Error. A terminal
        /// back at once (ConnectTerminal) is connected again.
        /// </summary>
        [Fact]
        public void CardSale_TerminalGoneBeforeSend_EndsInError()
        {
            // Reconnecting first gives the sale its 10 s pause, leaving time to kill the terminal
            // while the sale is OnTerminal but not yet sent.
            Fixture.ConnectTerminal(); // a new connection: the next sale waits 10 s before it is sent
            string id = Client.NewTransac(4, "T6101", "").Description;
            Wait.Until(() => Client.GetTransacStatus(id).Status, s => s == "OnTerminal");
            Fixture.Terminal.Dispose();
            try
            {
                StatusReponseClass end = Wait.Until(() => Client.GetTransacStatus(id), s => s.Status == "Error");
                Assert.StartsWith("Transaction failed", end.Description);
            }
            finally { Fixture.ConnectTerminal(); }
        }

        [Fact]
        public void NewTransac_RefusesUnknownTerminalAndAmount()
        {
            StatusReponseClass res = Client.NewTransac(5, "NOPE", "");
            // An unknown terminal gives -1; a zero amount gives 0 on a known terminal.
            Assert.Equal(-1, res.StatusCode);
            Assert.Equal("Terminal Error", res.Description);
            res = Client.NewTransac(0, "T6101", "");
            Assert.Equal(0, res.StatusCode);
            Assert.Equal("Invalid Amount", res.Description);
        }

        [Fact]
        public void VoucherSale_SendsTheTypesDiscretionaryData()
        {
            StatusReponseClass res = Client.NewVoucher("Lunch", 8, "T6101", "Voucher");
            Assert.Equal(1, res.StatusCode);
            // The terminal's sale line must carry the discretionary data for the Lunch voucher
            // type.
            Assert.Contains("acquirer data '200001#'", Fixture.Terminal.AnswerNextSale("y"));
            Assert.Equal("Ok", WaitEnd(res.Description).Status);
        }

        /// <summary>
        /// While a sale is on the terminal: another sale is refused, a voucher sale waits and can be
        /// cancelled, the running sale cannot; then the terminal declines it.
        /// </summary>
        [Fact]
        public void SaleOnTerminal_RefusesSale_CancelsWaitingVoucher_IsDeclined()
        {
            string id = Client.NewTransac(5, "T6101", "").Description;
            // The callback runs while the sale is shown. AnswerNextSale writes "n" in a finally,
            // so the terminal is never left waiting even when an assert inside fails.
            Fixture.Terminal.AnswerNextSale("n", () =>
            {
                // A second sale on a busy terminal is refused with -7, while a voucher sale is
                // queued.
                Assert.Equal(-7, Client.NewTransac(6, "T6101", "").StatusCode);
                string voucher = Client.NewVoucher("Eco", 4, "T6101", "").Description;
                StatusReponseClass cancel = Client.RemoveTransaction(voucher);
                Assert.Equal(new object[] { 1, "Cancelled" }, new object[] { cancel.StatusCode, cancel.Status });
                Assert.Equal("Cancelled", Client.GetTransacStatus(voucher).Status);
                // The sale already on the terminal cannot be removed and gives -1.
                Assert.Equal(-1, Client.RemoveTransaction(id).StatusCode);
            });
            // An unknown id gives -2 from RemoveTransaction and the status Unknow from
            // GetTransacStatus.
            Assert.Equal(-2, Client.RemoveTransaction(Guid.NewGuid().ToString()).StatusCode);
            Assert.Equal("Unknow", Client.GetTransacStatus(Guid.NewGuid().ToString()).Status);

            StatusReponseClass end = WaitEnd(id);
            Assert.Equal("Error", end.Status);
            // The "n" answer makes the terminal decline, so the sale ends in Error.
            Assert.Contains("declined", end.Description);
            Assert.Equal("Error", Client.GetTransactionReponse(id).State);
        }

        [Fact]
        public void GetLastTransaction_IsAskedOfTheTerminal()
        {
            string id = Client.NewTransac(3.75, "T6101", "").Description;
            Fixture.Terminal.AnswerNextSale("y");
            WaitEnd(id);
            // Answered by the terminal itself, so it must match the 3.75 sale just approved.
            TransactionReponseClass last = Client.GetLastTransaction("T6101");
            Assert.Equal("Ok", last.State);
            Assert.Equal(3.75, last.AuthorizedAmount);

            // The service's error reaches the client as an exception carrying this exact message.
            Exception ex = Assert.ThrowsAny<Exception>(() => Client.GetLastTransaction("NOPE"));
            Assert.Equal("Error : Terminal NOPE is not found", ex.Message);
        }

        [Fact]
        public void ClientOnTheWindowsAddress_ReachesTheService()
        {
            WWComClass client = new WWComClass("http://127.0.0.1:6127/");
            // A fresh client must report the version of the WWService assembly that the tests
            // reference.
            Assert.Equal(typeof(WWService.WWService).Assembly.GetName().Version.ToString(), client.ServiceVersion());
        }
    }
}
