/*
 * Runs the WWView window by calling its assembly's Main on an STA thread of its own, against the
 * service and terminal of the shared ServiceFixture. ViewFixture is a class fixture, so one window
 * serves every ViewTests test. Every read or change of a control goes through OnUi, which uses
 * Form.Invoke to run it on the window's thread. Tests press buttons with PerformClick and check
 * both the window and the service's client.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using WWView;
using Xunit;

namespace WWTests
{
    /// <summary>WWView started by its own Main on a thread of its own, against the collection's service.</summary>
    public class ViewFixture : IDisposable
    {
        private readonly Thread UiThread;
        internal readonly MainForm Form;

        public ViewFixture()
        {
            // Main gets an empty argument array; the thread stays busy for as long as Main runs.
            UiThread = new Thread(() => typeof(MainForm).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] }));
            // Windows Forms needs a single-threaded apartment on the thread that owns its windows.
            UiThread.SetApartmentState(ApartmentState.STA);
            UiThread.Start();
            // Invoke needs a window handle, so the wait also requires IsHandleCreated.
            Form = Wait.Until(() => Application.OpenForms.OfType<MainForm>().FirstOrDefault(), f => f != null && f.IsHandleCreated);
        }

        internal T OnUi<T>(Func<T> pRead)
        {
            // Invoke runs the delegate on the window's thread and hands back its result as an
            // object, hence the cast.
            return (T)Form.Invoke(pRead);
        }

        internal T Find<T>(Control pParent, string pName) where T : Control
        {
            // The search covers all nested controls; if no control has that name, indexing the
            // empty result throws.
            return (T)pParent.Controls.Find(pName, true)[0];
        }

        public void Dispose()
        {
            Form.Invoke(new Action(Form.Close));
            // The join is bounded to 10 s, so a window that does not close cannot hang the test
            // run.
            UiThread.Join(10000);
        }
    }

    [Collection("service")]
    public class ViewTests : IClassFixture<ViewFixture>
    {
        private readonly ServiceFixture Service;
        private readonly ViewFixture View;

        public ViewTests(ServiceFixture pService, ViewFixture pView)
        {
            Service = pService;
            View = pView;
        }

        private DataGridViewRow GridRow(int pPort)
        {
            // pPort.Equals matches only a boxed int in the cell, so a text "6101" would not match;
            // the result is null when no row matches.
            return View.OnUi(() => View.Find<DataGridView>(View.Form, "Grid_Terminal").Rows.Cast<DataGridViewRow>()
                .FirstOrDefault(r => pPort.Equals(r.Cells["Port"].Value)));
        }

        [Fact]
        public void Window_ShowsServiceStatusAndColouredTerminalRows()
        {
            Wait.Until(() => View.OnUi(() => View.Find<TextBox>(View.Form, "tb_ServiceStatus").Text), t => t.EndsWith(") Running"));
            Wait.Until(() => GridRow(6101), r => r != null && "T6101".Equals(r.Cells["Terminal"].Value));
            // Polls until the row colour is set, since the row can show before its colour; a
            // connected terminal's row must be LightGreen.
            Assert.Equal(Color.LightGreen, Wait.Until(() => View.OnUi(() => GridRow(6101).DefaultCellStyle.BackColor), c => c != Color.Empty));
        }

        [Fact]
        public void TestTerminal_RunsItsSale_ThatTheTransactionGridShows()
        {
            TestTerminal dialog = View.OnUi(() =>
            {
                TestTerminal t = new TestTerminal("T6101");
                t.Show(View.Form);
                // ToString uses the current culture, the same culture the dialog parses the amount
                // in.
                View.Find<TextBox>(t, "tb_Amount").Text = (2.25).ToString();
                View.Find<Button>(t, "b_Send").PerformClick();
                return t;
            });
            // Called from the test thread after the click sent the sale, while the window keeps
            // running.
            Service.Terminal.AnswerNextSale("y");
            Wait.Until(() => View.OnUi(() => View.Find<Label>(dialog, "lb_Status").Text), s => s.StartsWith("Ok"), 60);
            string id = Service.Service.Client.GetTransactionList().Last();
            // The select runs under a lock on the table. The row must show Ok and a double amount,
            // since 2.25.Equals matches no other type.
            Wait.Until(() => { lock (Program.TransacData) return Program.TransacData.Select("Id = '" + id + "'"); },
                rows => rows.Length == 1 && "Ok".Equals(rows[0]["Status"]) && 2.25.Equals(rows[0]["Amount"]));

            string refused = View.OnUi(() =>
            {
                View.Find<TextBox>(dialog, "tb_Amount").Text = "0";
                View.Find<Button>(dialog, "b_Send").PerformClick();
                // The label is read in the same UI call right after the click, so the refusal must
                // already be shown by then.
                string text = View.Find<Label>(dialog, "lb_Status").Text;
                dialog.Close();
                return text;
            });
            Assert.Equal("Error : Invalid Amount", refused);
        }

        [Fact]
        public void AddTerminalForm_AddsPort_AndShowsRefusal()
        {
            // Each call opens a new form on the window's thread, fills it and presses OK, then
            // returns the form for checking.
            Func<string, Form> add = port => View.OnUi(() =>
            {
                AddTerminalForm f = new AddTerminalForm();
                f.Show(View.Form);
                View.Find<TextBox>(f, "tb_Port").Text = port;
                View.Find<TextBox>(f, "tb_Description").Text = "Window";
                View.Find<Button>(f, "b_OK").PerformClick();
                return f;
            });
            // DialogResult OK marks a port the service accepted.
            Assert.Equal(DialogResult.OK, add("6105").DialogResult);
            Assert.Contains("6105*Window", Service.Service.Client.GetPortListened());

            Form again = add("6105");
            Assert.Equal("Port 6105 already exist for listen banksys terminal", View.OnUi(() => View.Find<Label>(again, "lb_Answer").Text));
            Form notNumber = add("abc");
            Assert.Equal("The port must be a number", View.OnUi(() => View.Find<Label>(notNumber, "lb_Answer").Text));
            // OnUi needs a result type, so the closing call returns 0.
            View.OnUi(() => { again.Close(); notNumber.Close(); return 0; });
        }

        [Fact]
        public void RemoveButton_RemovesTheSelectedPort()
        {
            Service.Service.Client.AddTerminal(6106, "ToRemove");
            // The row must show Listen before it is selected, or the remove button would act on
            // the wrong state.
            Wait.Until(() => GridRow(6106), r => r != null && "Listen".Equals(r.Cells["Terminal"].Value));
            View.OnUi(() =>
            {
                // Setting CurrentCell selects the row that the remove button works on.
                View.Find<DataGridView>(View.Form, "Grid_Terminal").CurrentCell = GridRow(6106).Cells["Port"];
                View.Find<Button>(View.Form, "b_TerminalRemove").PerformClick();
                return 0;
            });
            Assert.DoesNotContain("6106*ToRemove", Service.Service.Client.GetPortListened());
            // The grid row must be gone once the click returns.
            Assert.Null(GridRow(6106));
        }

        [Fact]
        public void EventLogButton_ShowsTheServicesLog()
        {
            string dir = Path.Combine(Path.GetTempPath(), "wwtests-eventvwr-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string output = Path.Combine(dir, "out.txt");
            string viewer = Path.GetFullPath(Path.Combine(ServiceRun.Dir, "../../stubs/eventvwr/eventvwr"));
            // The script execs the viewer from stubs/eventvwr with the button's arguments and
            // writes its output to out.txt.
            File.WriteAllText(Path.Combine(dir, "eventvwr"), "#!/bin/sh\nexec '" + viewer + "' \"$@\" > '" + output + "'\n");
            Process.Start("chmod", "+x " + Path.Combine(dir, "eventvwr")).WaitForExit();
            // Putting the folder first in PATH makes the button start this script under the name
            // eventvwr.
            Environment.SetEnvironmentVariable("PATH", dir + ":" + Environment.GetEnvironmentVariable("PATH"));

            View.OnUi(() => { View.Find<Button>(View.Form, "button_EventLog").PerformClick(); return 0; });
            Wait.Until(() => File.ReadAllText(output), text => text.Contains("Host open"));
        }

        /// <summary>
        /// Stop saves port.list and closes the host; Start brings the service back, also to a window
        /// whose client was made while the service was stopped.
        /// </summary>
        [Fact]
        public void ServiceButton_StopsAndStartsTheService()
        {
            Func<string> status = () => View.OnUi(() => View.Find<TextBox>(View.Form, "tb_ServiceStatus").Text);
            Wait.Until(status, t => t.EndsWith(") Running"));
            string portList = Path.Combine(ServiceRun.Dir, "port.list");
            // Emptying port.list first means the lines found after the stop must have been written
            // by the stop.
            File.WriteAllText(portList, "");

            View.OnUi(() => { View.Find<Button>(View.Form, "bServiceAction").PerformClick(); return 0; });
            Wait.Until(status, t => t.EndsWith(" Stopped"), 60);
            Assert.Contains("6101*Desk", File.ReadAllLines(portList));
            Assert.Contains("Service Closed", Service.Service.EventLog());
            // With the service stopped, any call on the old client throws.
            Assert.ThrowsAny<Exception>(() => Service.Service.Client.ServiceVersion());
            // The process, and its listeners, end only after OnStop has finished, so the test
            // waits before the restart.
            Thread.Sleep(1500); // the stand-in ends the process, and its listeners, once OnStop is done
            // Start must also work with a client made while the service was stopped.
            Program.WcfClient = new WWClient.WWComClass("http://127.0.0.1:6127/"); // as Main leaves it, opened on a stopped service

            View.OnUi(() => { View.Find<Button>(View.Form, "bServiceAction").PerformClick(); return 0; });
            Wait.Until(status, t => t.EndsWith(") Running"), 60);
            // The terminal process ended with its connection, so a new one is connected for later
            // tests.
            Service.ConnectTerminal();
        }
    }
}
