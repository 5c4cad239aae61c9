/*
 * Main window that shows the state of a Windows service and two grids, terminals and transactions,
 * refreshed once per second. A System.Timers.Timer fires on a pool thread. RefreshTimer_Elapsed
 * reads the service status and, when the service runs and the client opens, reloads Program's
 * shared tables, then repaints the grids on the UI thread through Invoke. In this form,
 * StatusService_StatusChange is the only code that sets IsServiceRunning and the status text. The
 * timer, MainForm_Load and the ProcessStatusServiceClass event all call it. Buttons start or stop
 * the service, remove a listened port, open Event Viewer or open add and test dialogs.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.ServiceProcess;
using System.Timers;
using System.Windows.Forms;
using System.Diagnostics;
using System.Security.Principal;
using System.Threading;

namespace WWView
{
    public class MainForm : Form
    {
        internal static EventLog WinLog = new EventLog();
        /// <summary>
        /// True for Running and for every pending or paused state, false only for Stopped; it picks
        /// the Start/Stop label and whether a tick queries the client.
        /// </summary>
        internal bool IsServiceRunning;
        private System.Timers.Timer RefreshTimer;
        /// <summary>
        /// Set while a tick is being handled, so a tick that fires before the previous one finishes
        /// returns at once instead of running a second refresh.
        /// </summary>
        private bool IsOnRefreshTimer_Elapsed = false;
        private BindingSource TerminalSource = new BindingSource();
        /// <summary>
        /// Created in MainForm_Load rather than the constructor and stopped in MainForm_FormClosed;
        /// its StatusChange event feeds StatusService_StatusChange.
        /// </summary>
        private ProcessStatusServiceClass StatusService;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TabControl PanelContainer;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel2;
        private System.Windows.Forms.Button b_TerminalAdd;
        private System.Windows.Forms.Button b_TerminalRemove;
        private System.Windows.Forms.DataGridView Grid_Terminal;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.DataGridView Grid_Transac;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button bServiceAction;
        private System.Windows.Forms.TextBox tb_ServiceStatus;
        private System.Windows.Forms.Button button_EventLog;
        private System.Windows.Forms.Button bTestTerminal;

        public MainForm()
        {
            InitializeComponent();

            RefreshTimer = new System.Timers.Timer(1000);

            TerminalSource.DataSource = Program.TerminalData;

            Grid_Terminal.ReadOnly = true;
            Grid_Terminal.AllowUserToAddRows = false;
            Grid_Terminal.MultiSelect = false;

            // The grid binds straight to the shared table; OnRefreshTerminalGrid binds it again on
            // each tick.
            Grid_Terminal.DataSource = Program.TerminalData;

            Grid_Transac.ReadOnly = true;
            Grid_Transac.AllowUserToAddRows = false;
            Grid_Transac.MultiSelect = false;



            // Elapsed runs on a thread-pool thread, not the UI thread, so the handler reaches
            // controls only through Invoke; AutoReset keeps it firing every second until Close.
            RefreshTimer.Elapsed += RefreshTimer_Elapsed;
            RefreshTimer.AutoReset = true;
            RefreshTimer.Interval = 1000;


            // Starting or stopping a service needs administrator rights, so for a non-elevated
            // user the button is hidden.
            if (!Program.IsElevated)
                bServiceAction.Visible = false;

            // The test dialog is only offered when the program was started with the DebugMode
            // argument.
            bTestTerminal.Visible = Program.debugMode;
            
        }

        /// <summary>
        /// Refreshes the status first so IsServiceRunning is current. It then either reloads both
        /// tables and repaints, or, with the service stopped, only repaints the grids from what the
        /// tables already hold. Any exception ends the tick silently and the next tick tries again.
        /// </summary>
        private void RefreshTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (IsOnRefreshTimer_Elapsed)
                return;

            IsOnRefreshTimer_Elapsed = true;


            try
            {
                StatusService_StatusChange(Program.WWService, null);
                if (IsServiceRunning)
                {
                    // When OpenClient returns false the tick does nothing more and the grids keep
                    // their last content.
                    if (Program.WcfClient.OpenClient())
                    {
                        Program.TerminalDataRefresh();
                        // Invoke is synchronous, so the terminal grid is repainted before the
                        // transaction list is fetched.
                        this.Invoke(new RefreshGrid(OnRefreshTerminalGrid));


                        Program.TransacDataRefresh();
                        this.Invoke(new RefreshGrid(OnRefreshTransacGrid));
                    }
                }
                else
                {
                    this.Invoke(new RefreshGrid(OnRefreshTerminalGrid));
                    this.Invoke(new RefreshGrid(OnRefreshTransacGrid));
                }
            }
            catch (Exception) { }

            // Cleared after the try/catch so a failed tick cannot leave the guard set and block
            // every later tick.
            IsOnRefreshTimer_Elapsed = false;
        }

        /// <summary>
        /// Parameterless delegate used to run the grid repaints on the UI thread through Invoke.
        /// </summary>
        private delegate void RefreshGrid();
        /// <summary>
        /// Binds the grid again and colors each row by the text in its Terminal column. For
        /// example, "Connected" gives LightGreen and "OnError" gives Red, and any text not listed
        /// also gives LightGreen. It must run on the UI thread.
        /// </summary>
        public void OnRefreshTerminalGrid()
        {
            try
            {
                Grid_Terminal.DataSource = Program.TerminalData;
                Color R;
                foreach (DataGridViewRow row in Grid_Terminal.Rows)
                {
                    // A null cell throws here; the catch then skips the remaining rows, but the
                    // Refresh below still runs.
                    switch (row.Cells["Terminal"].Value.ToString())
                    {
                        case "No listened":
                            R = Color.OrangeRed;
                            break;
                        case "Terminal no Connected":
                            R = Color.LightPink;
                            break;
                        case "Initialize":
                            R = Color.Silver;
                            break;
                        case "Listen":
                            R = Color.SeaShell;
                            break;
                        case "Connected":
                            R = Color.LightGreen;
                            break;
                        case "Stopped":
                            R = Color.PaleVioletRed;
                            break;
                        case "Disconnected":
                            R = Color.LightPink;
                            break;
                        case "OnError":
                            R = Color.Red;
                            break;
                        case "Working":
                            R = Color.LightBlue;
                            break;
                        default:
                            R = Color.LightGreen;
                            break;
                    }
                    row.DefaultCellStyle.BackColor = R;
                }
            }
            catch (Exception) { }
            Grid_Terminal.Refresh();
        }
        /// <summary>
        /// Binding to the current shared table makes the grid show rows that
        /// Program.TransacDataRefresh added; any error is dropped.
        /// </summary>
        public void OnRefreshTransacGrid()
        {
            try
            { Grid_Transac.DataSource = Program.TransacData; }
            catch (Exception) { }
        }


        /// <summary>
        /// Starts the timer and shows the status once right away, since the first tick only comes a
        /// second later; the event-driven watcher is subscribed last.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            RefreshTimer.Start();
            StatusService_StatusChange(Program.WWService, null);
            StatusService = new ProcessStatusServiceClass();
            StatusService.StatusChange += StatusService_StatusChange;
        }
        private delegate void ChangeStatusServiceText(string pText, Color pColor);


        /// <summary>
        /// Runs on the UI thread. The label follows IsServiceRunning, which the caller has already
        /// set, so a pending state shows Stop.
        /// </summary>
        public void ServiceStatus(string pText, Color pColor)
        {
            tb_ServiceStatus.Text = pText;
            tb_ServiceStatus.BackColor = pColor;
            if (IsServiceRunning)
            {
                bServiceAction.Text = "Stop";
            }
            else
            {
                bServiceAction.Text = "Start";
            }
        }


        /// <summary>
        /// Maps the controller's status to the flag, text and color. Running shows the version
        /// fetched through the client, in green. Stopped shows red. Every other state shows yellow
        /// and counts as running.
        /// </summary>
        private void StatusService_StatusChange(System.ServiceProcess.ServiceController S, EventArgs e)
        {
            string StatusText;
            Color colorText;
            switch (S.Status.ToString())
            {
                case "Running":
                    IsServiceRunning = true;
                    // A client made while the service was stopped never became active: make it again.
                    if (!Program.WcfClient.IsActive)
                        Program.WcfClient = new WWClient.WWComClass("http://127.0.0.1:6127/");
                    StatusText = S.DisplayName + " (" + Program.WcfClient.ServiceVersion() + ") " + S.Status.ToString();
                    colorText = Color.FromKnownColor(KnownColor.GreenYellow);
                    break;
                case "Stopped":
                    IsServiceRunning = false;
                    StatusText = S.DisplayName + " " + S.Status.ToString();
                    colorText = Color.FromKnownColor(KnownColor.IndianRed);
                    break;
                default:
                    // Pending and paused states count as running, so the timer keeps querying and
                    // the button reads Stop.
                    IsServiceRunning = true; 
                    StatusText = S.DisplayName + " " + S.Status.ToString();
                    colorText = Color.FromKnownColor(KnownColor.LightYellow);
                    break;
            }
            // If Invoke throws, for example when the form has no window handle, ServiceStatus is
            // called on the current thread instead.
            try
            { this.Invoke(new ChangeStatusServiceText(ServiceStatus), StatusText, colorText); }
            catch (Exception) { ServiceStatus(StatusText, colorText); }
        }


        /// <summary>
        /// Goes by the cached flag, then checks the live status before acting. While starting, a
        /// pending state shows a wait message. Stop and Start return without waiting, and a later
        /// status change updates the label. Controller errors such as access denied land in the
        /// catch's message box.
        /// </summary>
        private void bServiceAction_Click(object sender, EventArgs e)
        {

            try
            {

                if (IsServiceRunning)
                {
                    if (Program.WWService.Status.ToString() == "Running")
                    {
                        Program.WWService.Stop();
                    }
                }
                else
                {
                    if (Program.WWService.Status.ToString() == "Stopped")
                        Program.WWService.Start();
                    else
                        MessageBox.Show("Please wait to the service has been stopped to try to start it");
                }

            }
            catch (Exception ) { MessageBox.Show("Error to access the service do you have many right ? you can try lauch again this executable with adminsitrator right"); }

        }

        private void MainForm_FormClosed(object sender, FormClosedEventArgs e)
        {

            // Closing the timer stops further ticks before the status watcher is stopped.
            RefreshTimer.Close();
            StatusService.Stop();
        }

        private void b_TerminalAdd_Click(object sender, EventArgs e)
        {
            // Modal; this handler adds no row itself, and TerminalDataRefresh picks up a port once
            // the service lists it.
            AddTerminalForm F = new AddTerminalForm();
            F.ShowDialog();
        }

        /// <summary>
        /// Asks the service to drop the selected row's port, then reads the listened ports back.
        /// The row leaves the grid only if its port is no longer listed, comparing the text before
        /// '*' (for example "5001*Front" gives "5001"). TerminalDataRefresh never deletes rows.
        /// With nothing selected the handler does nothing.
        /// </summary>
        private void b_TerminalRemove_Click(object sender, EventArgs e)
        {
            if (Grid_Terminal.SelectedCells.Count > 0)
            {
                int Rowindex = Grid_Terminal.SelectedCells[0].RowIndex;
                string port = Grid_Terminal.Rows[Rowindex].Cells["Port"].Value.ToString();
                Program.WcfClient.RemoveTerminal(int.Parse(port));

                // Gives the service half a second to act before the list is read back.
                Thread.Sleep(500);

                var port_list = Program.WcfClient.GetPortListened();
                bool isremoved = false;
                foreach (var p in port_list)
                {
                    if (port == p.Split('*')[0])
                        isremoved = true;
                }
                if (!isremoved)
                    Grid_Terminal.Rows.RemoveAt(Rowindex);
            }
        }

        private void button_EventLog_Click(object sender, EventArgs e)
        {

            // Opens Windows Event Viewer, using its /c switch to name the log to show.
            Process.Start("eventvwr", "/c:\"Obdalin Worldline Service\"");

        }

        /// <summary>
        /// Handles DataError for both grids and does nothing, so a bad cell value does not raise
        /// the grid's default error dialog.
        /// </summary>
        private void Grid_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
        }

        protected override void Dispose(bool disposing)
        {
            // Closes the timer and the client before disposing components; the timer was already
            // closed once in MainForm_FormClosed.
            RefreshTimer.Close();
            Program.WcfClient.CloseClient();
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Passes the selected row's Terminal text to the test dialog, ignoring empty text and
        /// "OnError". With no selection, SelectedCells[0] throws and the catch shows the message.
        /// </summary>
        private void bTestTerminal_Click(object sender, EventArgs e)
        {
            try
            {
                int Rowindex = Grid_Terminal.SelectedCells[0].RowIndex;
                string status = Grid_Terminal.Rows[Rowindex].Cells["Terminal"].Value.ToString();
                if (!String.IsNullOrEmpty(status) && status != "OnError")
                {

                    TestTerminal T = new TestTerminal(status);
                    T.ShowDialog();
                }
            }
            catch (Exception Ex)
            {
                MessageBox.Show(Ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }


        /// <summary>
        /// Lays out the Service group box above a tab control with a Terminal tab and a Transaction
        /// tab; both grids send DataError to Grid_DataError.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.PanelContainer = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.flowLayoutPanel2 = new System.Windows.Forms.FlowLayoutPanel();
            this.b_TerminalAdd = new System.Windows.Forms.Button();
            this.b_TerminalRemove = new System.Windows.Forms.Button();
            this.bTestTerminal = new System.Windows.Forms.Button();
            this.Grid_Terminal = new System.Windows.Forms.DataGridView();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.Grid_Transac = new System.Windows.Forms.DataGridView();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.button_EventLog = new System.Windows.Forms.Button();
            this.bServiceAction = new System.Windows.Forms.Button();
            this.tb_ServiceStatus = new System.Windows.Forms.TextBox();
            this.PanelContainer.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.flowLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.Grid_Terminal)).BeginInit();
            this.tabPage2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.Grid_Transac)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // PanelContainer
            // 
            this.PanelContainer.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.PanelContainer.Controls.Add(this.tabPage1);
            this.PanelContainer.Controls.Add(this.tabPage2);
            this.PanelContainer.Location = new System.Drawing.Point(0, 59);
            this.PanelContainer.Name = "PanelContainer";
            this.PanelContainer.SelectedIndex = 0;
            this.PanelContainer.Size = new System.Drawing.Size(462, 421);
            this.PanelContainer.TabIndex = 3;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.flowLayoutPanel2);
            this.tabPage1.Controls.Add(this.Grid_Terminal);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(454, 395);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Terminal";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // flowLayoutPanel2
            // 
            this.flowLayoutPanel2.Controls.Add(this.b_TerminalAdd);
            this.flowLayoutPanel2.Controls.Add(this.b_TerminalRemove);
            this.flowLayoutPanel2.Controls.Add(this.bTestTerminal);
            this.flowLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.flowLayoutPanel2.Location = new System.Drawing.Point(3, 3);
            this.flowLayoutPanel2.Name = "flowLayoutPanel2";
            this.flowLayoutPanel2.Size = new System.Drawing.Size(448, 30);
            this.flowLayoutPanel2.TabIndex = 2;
            // 
            // b_TerminalAdd
            // 
            this.b_TerminalAdd.Location = new System.Drawing.Point(3, 3);
            this.b_TerminalAdd.Name = "b_TerminalAdd";
            this.b_TerminalAdd.Size = new System.Drawing.Size(75, 23);
            this.b_TerminalAdd.TabIndex = 0;
            this.b_TerminalAdd.Text = "Add";
            this.b_TerminalAdd.UseVisualStyleBackColor = true;
            this.b_TerminalAdd.Click += new System.EventHandler(this.b_TerminalAdd_Click);
            // 
            // b_TerminalRemove
            // 
            this.b_TerminalRemove.Location = new System.Drawing.Point(84, 3);
            this.b_TerminalRemove.Name = "b_TerminalRemove";
            this.b_TerminalRemove.Size = new System.Drawing.Size(75, 23);
            this.b_TerminalRemove.TabIndex = 1;
            this.b_TerminalRemove.Text = "Remove";
            this.b_TerminalRemove.UseVisualStyleBackColor = true;
            this.b_TerminalRemove.Click += new System.EventHandler(this.b_TerminalRemove_Click);
            // 
            // bTestTerminal
            // 
            this.bTestTerminal.Location = new System.Drawing.Point(165, 3);
            this.bTestTerminal.Name = "bTestTerminal";
            this.bTestTerminal.Size = new System.Drawing.Size(97, 23);
            this.bTestTerminal.TabIndex = 2;
            this.bTestTerminal.Text = "Test Terminal";
            this.bTestTerminal.UseVisualStyleBackColor = true;
            this.bTestTerminal.Click += new System.EventHandler(this.bTestTerminal_Click);
            // 
            // Grid_Terminal
            // 
            this.Grid_Terminal.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.Grid_Terminal.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.Grid_Terminal.Location = new System.Drawing.Point(3, 35);
            this.Grid_Terminal.MultiSelect = false;
            this.Grid_Terminal.Name = "Grid_Terminal";
            this.Grid_Terminal.Size = new System.Drawing.Size(448, 357);
            this.Grid_Terminal.TabIndex = 1;
            this.Grid_Terminal.TabStop = false;
            this.Grid_Terminal.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.Grid_DataError);
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.Grid_Transac);
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(454, 395);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Transaction";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // Grid_Transac
            // 
            this.Grid_Transac.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.Grid_Transac.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.Grid_Transac.Location = new System.Drawing.Point(3, 3);
            this.Grid_Transac.MultiSelect = false;
            this.Grid_Transac.Name = "Grid_Transac";
            this.Grid_Transac.ReadOnly = true;
            this.Grid_Transac.Size = new System.Drawing.Size(449, 389);
            this.Grid_Transac.TabIndex = 2;
            this.Grid_Transac.TabStop = false;
            this.Grid_Transac.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.Grid_DataError);
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.button_EventLog);
            this.groupBox1.Controls.Add(this.bServiceAction);
            this.groupBox1.Controls.Add(this.tb_ServiceStatus);
            this.groupBox1.Location = new System.Drawing.Point(4, 3);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(454, 50);
            this.groupBox1.TabIndex = 4;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Service";
            // 
            // button_EventLog
            // 
            this.button_EventLog.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.button_EventLog.Location = new System.Drawing.Point(364, 17);
            this.button_EventLog.Name = "button_EventLog";
            this.button_EventLog.Size = new System.Drawing.Size(84, 23);
            this.button_EventLog.TabIndex = 2;
            this.button_EventLog.Text = "Event Log";
            this.button_EventLog.UseVisualStyleBackColor = true;
            this.button_EventLog.Click += new System.EventHandler(this.button_EventLog_Click);
            // 
            // bServiceAction
            // 
            this.bServiceAction.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.bServiceAction.Location = new System.Drawing.Point(306, 17);
            this.bServiceAction.Name = "bServiceAction";
            this.bServiceAction.Size = new System.Drawing.Size(52, 23);
            this.bServiceAction.TabIndex = 1;
            this.bServiceAction.Text = "Start";
            this.bServiceAction.UseVisualStyleBackColor = true;
            this.bServiceAction.Click += new System.EventHandler(this.bServiceAction_Click);
            // 
            // tb_ServiceStatus
            // 
            this.tb_ServiceStatus.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tb_ServiceStatus.Location = new System.Drawing.Point(6, 19);
            this.tb_ServiceStatus.Name = "tb_ServiceStatus";
            this.tb_ServiceStatus.ReadOnly = true;
            this.tb_ServiceStatus.Size = new System.Drawing.Size(294, 20);
            this.tb_ServiceStatus.TabIndex = 0;
            this.tb_ServiceStatus.TabStop = false;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(463, 481);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.PanelContainer);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "MainForm";
            this.Text = "Obdalin Worldline View";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.MainForm_FormClosed);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.PanelContainer.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.flowLayoutPanel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.Grid_Terminal)).EndInit();
            this.tabPage2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.Grid_Transac)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}
