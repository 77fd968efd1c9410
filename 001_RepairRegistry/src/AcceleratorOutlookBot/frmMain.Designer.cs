using AcceleratorOutlookBot.Properties;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace AcceleratorOutlookBot
{
    partial class frmMain
    {
        private void InitializeComponent()
        {
            this.txtOutput = new TextBox { Name = "txtOutput", Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, TabStop = false, ScrollBars = ScrollBars.Both, WordWrap = false, Font = new Font(FontFamily.GenericMonospace, 9F) };
            this.lblDiagnostics = new Label { Name = "lblDiagnostics", Dock = DockStyle.Top, Height = 22, Text = strings.Diagnostics, Font = new Font(this.Font, FontStyle.Bold) };
            this.lblLastRun = new Label { Name = "lblLastRun", Dock = DockStyle.Bottom, Height = 22 };
            this.lblVSTO = new Label { Name = "lblVSTO", Dock = DockStyle.Bottom, Height = 22 };
            this.pnlButtons = new FlowLayoutPanel { Name = "pnlButtons", Dock = DockStyle.Left, Width = 214, FlowDirection = FlowDirection.TopDown, WrapContents = false, Padding = new Padding(6) };
            AddButton("btnRunDiagnostics", strings.RunDiagnostics, this.btnRunDiagnostics_Click);
            AddButton("btnRepair", strings.Repair, this.btnRepair_Click);
            AddButton("btnClearLogs", strings.ClearLogs, this.btnClearLogs_Click);
            AddButton("btnViewLogs", strings.ViewLogs, this.btnViewLogs_Click);
            AddButton("btnInstallVSTO", strings.InstallVSTORuntime, this.btnInstallVSTO_Click);
            AddButton("btnDownloadVSTO", strings.DownloadVSTORuntime, this.btnDownloadVSTO_Click);
            AddButton("btnCheckManifest", "Check and Fix Manifest", this.btnCheckManifest_Click);
            AddButton("btnClearClickOnce", "Clear ClickOnce Cache", this.btnClearClickOnce_Click);
            AddButton("btnDotNetVersions", "Check .NET Versions", this.btnDotNetVersions_Click);
            this.chkAutoStart = new CheckBox { Name = "chkAutoStart", Text = strings.AutoStart, Width = 196 };
            this.chkAutoFix = new CheckBox { Name = "chkAutoFix", Text = strings.AutoFix, Width = 196 };
            this.pnlButtons.Controls.Add(this.chkAutoStart);
            this.pnlButtons.Controls.Add(this.chkAutoFix);
            AddButton("btnClose", strings.Close, this.btnClose_Click);
            // Docked controls are laid out from the last added, so the fill box goes first.
            this.Controls.Add(this.txtOutput);
            this.Controls.Add(this.lblDiagnostics);
            this.Controls.Add(this.lblLastRun);
            this.Controls.Add(this.lblVSTO);
            this.Controls.Add(this.pnlButtons);
            this.ClientSize = new Size(900, 540);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Name = "frmMain";
            this.Load += new EventHandler(this.frmMain_Load);
        }

        private void AddButton(string name, string text, EventHandler click)
        {
            Button button = new Button { Name = name, Text = text, Width = 196, Height = 30 };
            button.Click += click;
            this.pnlButtons.Controls.Add(button);
        }

        private TextBox txtOutput;
        private Label lblDiagnostics;
        private Label lblLastRun;
        private Label lblVSTO;
        private FlowLayoutPanel pnlButtons;
        private CheckBox chkAutoStart;
        private CheckBox chkAutoFix;
    }
}
