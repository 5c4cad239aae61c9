/*
 * Drives one test sale per press of Send. The id returned by NewTransac is polled through
 * GetTransacStatus by a one-second timer until the status leaves the in-progress values. Send
 * stays disabled while a sale is followed, so TransacId is not replaced mid-poll, and the timer is
 * stopped when the form closes.
 */
using System;
using System.Windows.Forms;
using WWTransac;

namespace WWView
{
    /// <summary>
    /// Sends a test sale of the amount typed in to one terminal, then shows the transaction's
    /// status once a second until it ends, or the service's reason when it refuses the sale.
    /// </summary>
    public class TestTerminal : Form
    {
        /// <summary>
        /// Fixed at construction and sent with every sale from this dialog.
        /// </summary>
        private readonly string Terminal;
        /// <summary>
        /// Set only when the service accepts a sale, and read by every timer tick.
        /// </summary>
        private string TransacId;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox tb_Amount;
        private System.Windows.Forms.Button b_Send;
        private System.Windows.Forms.Label lb_Status;
        private System.Windows.Forms.Button b_Close;
        private System.Windows.Forms.Timer StatusTimer;

        public TestTerminal(string pTerminal)
        {
            Terminal = pTerminal;
            InitializeComponent();
            Text = "Test terminal " + pTerminal;
        }

        private void b_Send_Click(object sender, EventArgs e)
        {
            double amount;
            // double.TryParse uses the current culture and allows group separators, so under en-US
            // "12,50" parses as 1250, not 12.5.
            if (!double.TryParse(tb_Amount.Text, out amount))
            {
                lb_Status.Text = "The amount must be a number";
                return;
            }
            try
            {
                StatusReponseClass res = Program.WcfClient.NewTransac(amount, Terminal, "WWView test @transacid");
                // Only StatusCode 1 counts as accepted. In that case Description carries the new
                // transaction id.
                if (res.StatusCode != 1)
                {
                    lb_Status.Text = res.Status + " : " + res.Description;
                    return;
                }
                TransacId = res.Description;
                lb_Status.Text = "Sent " + TransacId;
                b_Send.Enabled = false;
                StatusTimer.Start();
            }
            catch (Exception ex) { lb_Status.Text = ex.Message; }
        }

        private void StatusTimer_Tick(object sender, EventArgs e)
        {
            // A failing call leaves the timer running, so the status is asked again one second
            // later.
            try
            {
                StatusReponseClass res = Program.WcfClient.GetTransacStatus(TransacId);
                lb_Status.Text = res.Status + " " + res.Description;
                // Waiting, OnTerminal and TerminalReconnected mean the sale is still in progress.
                // Any other status ends polling and re-enables Send.
                if (res.Status != "Waiting" && res.Status != "OnTerminal" && res.Status != "TerminalReconnected")
                {
                    StatusTimer.Stop();
                    b_Send.Enabled = true;
                }
            }
            catch (Exception ex) { lb_Status.Text = ex.Message; }
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // This keeps any later tick from calling the service after the dialog has closed.
            StatusTimer.Stop();
            base.OnFormClosed(e);
        }

        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.tb_Amount = new System.Windows.Forms.TextBox();
            this.b_Send = new System.Windows.Forms.Button();
            this.lb_Status = new System.Windows.Forms.Label();
            this.StatusTimer = new System.Windows.Forms.Timer();
            this.b_Close = new System.Windows.Forms.Button();
            this.SuspendLayout();
            this.label1.Location = new System.Drawing.Point(12, 15);
            this.label1.Size = new System.Drawing.Size(80, 20);
            this.label1.Text = "Amount";
            this.tb_Amount.Location = new System.Drawing.Point(98, 12);
            this.tb_Amount.Name = "tb_Amount";
            this.tb_Amount.Size = new System.Drawing.Size(80, 20);
            this.b_Send.Location = new System.Drawing.Point(184, 10);
            this.b_Send.Name = "b_Send";
            this.b_Send.Size = new System.Drawing.Size(75, 23);
            this.b_Send.Text = "Send";
            this.b_Send.Click += new System.EventHandler(this.b_Send_Click);
            this.lb_Status.Location = new System.Drawing.Point(12, 41);
            this.lb_Status.Name = "lb_Status";
            this.lb_Status.Size = new System.Drawing.Size(340, 40);
            this.b_Close.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.b_Close.Location = new System.Drawing.Point(277, 84);
            this.b_Close.Name = "b_Close";
            this.b_Close.Size = new System.Drawing.Size(75, 23);
            this.b_Close.Text = "Close";
            this.CancelButton = this.b_Close;
            this.StatusTimer.Interval = 1000;
            this.StatusTimer.Tick += new System.EventHandler(this.StatusTimer_Tick);
            this.AcceptButton = this.b_Send;
            this.ClientSize = new System.Drawing.Size(364, 119);
            this.Controls.AddRange(new System.Windows.Forms.Control[] { this.label1, this.tb_Amount, this.b_Send, this.lb_Status, this.b_Close });
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "TestTerminal";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
