/*
 * A dialog that checks the port locally, then passes it and the description to
 * Program.WcfClient.AddTerminal, and closes with DialogResult.OK only on an exact "OK".
 */
using System;
using System.Windows.Forms;

namespace WWView
{
    /// <summary>
    /// Asks the service to listen for a terminal on a new port. The dialog stays open and shows the
    /// service's answer when it is not "OK".
    /// </summary>
    public class AddTerminalForm : Form
    {
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox tb_Port;
        private System.Windows.Forms.TextBox tb_Description;
        private System.Windows.Forms.Label lb_Answer;
        private System.Windows.Forms.Button b_OK;
        private System.Windows.Forms.Button b_Cancel;

        public AddTerminalForm()
        {
            InitializeComponent();
        }

        private void b_OK_Click(object sender, EventArgs e)
        {
            int port;
            // A non-numeric port never reaches the service. int.TryParse accepts signs, so "-5"
            // passes this check and any range check is left to the service.
            if (!int.TryParse(tb_Port.Text, out port))
            {
                lb_Answer.Text = "The port must be a number";
                return;
            }
            // A failing call, such as an unreachable service, shows the exception's message and
            // leaves the dialog open for another try.
            try
            {
                string answer = Program.WcfClient.AddTerminal(port, tb_Description.Text);
                // The comparison is exact, so "ok" or "OK " is shown as a reason rather than
                // closing the dialog.
                if (answer == "OK")
                {
                    DialogResult = DialogResult.OK;
                    Close();
                }
                else
                    lb_Answer.Text = answer;
            }
            catch (Exception ex) { lb_Answer.Text = ex.Message; }
        }

        /// <summary>
        /// The Cancel button carries DialogResult.Cancel and so closes the dialog without calling
        /// the service. AcceptButton makes Enter run b_OK_Click.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.tb_Port = new System.Windows.Forms.TextBox();
            this.tb_Description = new System.Windows.Forms.TextBox();
            this.lb_Answer = new System.Windows.Forms.Label();
            this.b_OK = new System.Windows.Forms.Button();
            this.b_Cancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            this.label1.Location = new System.Drawing.Point(12, 15);
            this.label1.Size = new System.Drawing.Size(80, 20);
            this.label1.Text = "Port";
            this.tb_Port.Location = new System.Drawing.Point(98, 12);
            this.tb_Port.Name = "tb_Port";
            this.tb_Port.Size = new System.Drawing.Size(80, 20);
            this.label2.Location = new System.Drawing.Point(12, 41);
            this.label2.Size = new System.Drawing.Size(80, 20);
            this.label2.Text = "Description";
            this.tb_Description.Location = new System.Drawing.Point(98, 38);
            this.tb_Description.Name = "tb_Description";
            this.tb_Description.Size = new System.Drawing.Size(210, 20);
            this.lb_Answer.Location = new System.Drawing.Point(12, 67);
            this.lb_Answer.Name = "lb_Answer";
            this.lb_Answer.Size = new System.Drawing.Size(296, 36);
            this.b_OK.Location = new System.Drawing.Point(152, 106);
            this.b_OK.Name = "b_OK";
            this.b_OK.Size = new System.Drawing.Size(75, 23);
            this.b_OK.Text = "OK";
            this.b_OK.Click += new System.EventHandler(this.b_OK_Click);
            this.b_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.b_Cancel.Location = new System.Drawing.Point(233, 106);
            this.b_Cancel.Name = "b_Cancel";
            this.b_Cancel.Size = new System.Drawing.Size(75, 23);
            this.b_Cancel.Text = "Cancel";
            this.AcceptButton = this.b_OK;
            this.CancelButton = this.b_Cancel;
            this.ClientSize = new System.Drawing.Size(320, 141);
            this.Controls.AddRange(new System.Windows.Forms.Control[] { this.label1, this.tb_Port, this.label2, this.tb_Description, this.lb_Answer, this.b_OK, this.b_Cancel });
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "AddTerminalForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Add terminal";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
