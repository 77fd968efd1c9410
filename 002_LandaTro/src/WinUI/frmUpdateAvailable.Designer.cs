using System;
using System.ComponentModel;
using System.Windows.Forms;
using LandaTro.helpers;

namespace LandaTro.WinUI
{
    partial class frmUpdateAvailable
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label lblMessage;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanelButtons;
        private System.Windows.Forms.Button btnDownloadAndInstall;
        private System.Windows.Forms.Button btnWhatsNew;
        private System.Windows.Forms.Button btnRemindLater;

        public frmUpdateAvailable(bool canInstall, Action onClosed)
        {
            _canInstall = canInstall;
            _onClosed = onClosed;

            InitializeComponent();
        }

        private void frmUpdateAvailable_Load(object sender, System.EventArgs e)
        {
            this.Text = Utils.GetTitle();
            lblMessage.Text = string.Format(Properties.strings.UpdateAvailableMessage, Utils.IsUpdateNotificationTestMode ? Utils.CurrentVersion : Utils.NewVersion);

            btnDownloadAndInstall.Text = Properties.strings.DownloadAndInstall;
            btnWhatsNew.Text = Properties.strings.ViewNewReleases;
            btnRemindLater.Text = Properties.strings.RemindMeLater;
            btnDownloadAndInstall.Visible = _canInstall;  
        }

        private void btnRemindLater_Click(object sender, System.EventArgs e)
        {
            Utils.SnoozeUpdateNotification(System.TimeSpan.FromDays(7));
            DialogResult = DialogResult.Ignore;
            Close();
        }

        private void btnWhatsNew_Click(object sender, System.EventArgs e)
        {
            System.Diagnostics.Process.Start("https://releases.example/index.php?title=New_Releases");
        }

        private void btnDownloadAndInstall_Click(object sender, System.EventArgs e)
        {
            using (frmDownload frm = new frmDownload())
            {
                if (frm.ShowDialog(this) == DialogResult.OK && System.IO.File.Exists(Utils.UpdateDownloadPath))
                {
                    System.Diagnostics.Process.Start(Utils.UpdateDownloadPath);
                    Close();
                }
            }
        }

        private void frmUpdateAvailable_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Closing other than by Remind me later marks this version as notified, so the notice
            // stays hidden until a newer one is out; test mode shows it regardless.
            if (DialogResult != DialogResult.Ignore && !Utils.IsUpdateNotificationTestMode)
                RegistryHelper.SetRegistryValueToSystem(AppConstants.UpdateNotificationLastVersion, Utils.NewVersion.ToString());
            _onClosed?.Invoke();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            lblMessage = new System.Windows.Forms.Label();
            tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            flowLayoutPanelButtons = new System.Windows.Forms.FlowLayoutPanel();
            btnDownloadAndInstall = new System.Windows.Forms.Button();
            btnWhatsNew = new System.Windows.Forms.Button();
            btnRemindLater = new System.Windows.Forms.Button();
            tableLayoutPanel1.SuspendLayout();
            flowLayoutPanelButtons.SuspendLayout();
            SuspendLayout();
            // 
            // lblMessage
            // 
            lblMessage.AutoSize = false;
            lblMessage.Dock = System.Windows.Forms.DockStyle.Fill;
            lblMessage.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            lblMessage.Location = new System.Drawing.Point(18, 16);
            lblMessage.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            lblMessage.Name = "lblMessage";
            lblMessage.Padding = new System.Windows.Forms.Padding(0, 4, 0, 4);
            lblMessage.Size = new System.Drawing.Size(484, 72);
            lblMessage.TabIndex = 0;
            lblMessage.Text = "lblMessage";
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.ColumnCount = 1;
            tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanel1.Controls.Add(lblMessage, 0, 0);
            tableLayoutPanel1.Controls.Add(flowLayoutPanelButtons, 0, 1);
            tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(2);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.Padding = new System.Windows.Forms.Padding(16, 12, 16, 12);
            tableLayoutPanel1.RowCount = 2;
            tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            tableLayoutPanel1.Size = new System.Drawing.Size(520, 168);
            tableLayoutPanel1.TabIndex = 1;
            // 
            // flowLayoutPanelButtons
            // 
            flowLayoutPanelButtons.AutoSize = true;
            flowLayoutPanelButtons.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            flowLayoutPanelButtons.Controls.Add(btnRemindLater);
            flowLayoutPanelButtons.Controls.Add(btnWhatsNew);
            flowLayoutPanelButtons.Controls.Add(btnDownloadAndInstall);
            flowLayoutPanelButtons.Dock = System.Windows.Forms.DockStyle.Fill;
            flowLayoutPanelButtons.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
            flowLayoutPanelButtons.Location = new System.Drawing.Point(18, 100);
            flowLayoutPanelButtons.Margin = new System.Windows.Forms.Padding(0, 8, 0, 0);
            flowLayoutPanelButtons.Name = "flowLayoutPanelButtons";
            flowLayoutPanelButtons.Size = new System.Drawing.Size(484, 44);
            flowLayoutPanelButtons.TabIndex = 1;
            flowLayoutPanelButtons.WrapContents = false;
            // 
            // btnDownloadAndInstall
            // 
            btnDownloadAndInstall.AutoSize = true;
            btnDownloadAndInstall.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            btnDownloadAndInstall.Location = new System.Drawing.Point(2, 2);
            btnDownloadAndInstall.Margin = new System.Windows.Forms.Padding(2);
            btnDownloadAndInstall.MinimumSize = new System.Drawing.Size(0, 31);
            btnDownloadAndInstall.Name = "btnDownloadAndInstall";
            btnDownloadAndInstall.Size = new System.Drawing.Size(148, 31);
            btnDownloadAndInstall.TabIndex = 2;
            btnDownloadAndInstall.Text = "Download and Install";
            btnDownloadAndInstall.UseVisualStyleBackColor = true;
            btnDownloadAndInstall.Click += btnDownloadAndInstall_Click;
            // 
            // btnWhatsNew
            // 
            btnWhatsNew.AutoSize = true;
            btnWhatsNew.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            btnWhatsNew.Location = new System.Drawing.Point(154, 2);
            btnWhatsNew.Margin = new System.Windows.Forms.Padding(2);
            btnWhatsNew.MinimumSize = new System.Drawing.Size(0, 31);
            btnWhatsNew.Name = "btnWhatsNew";
            btnWhatsNew.Size = new System.Drawing.Size(90, 31);
            btnWhatsNew.TabIndex = 1;
            btnWhatsNew.Text = "What's new";
            btnWhatsNew.UseVisualStyleBackColor = true;
            btnWhatsNew.Click += btnWhatsNew_Click;
            // 
            // btnRemindLater
            // 
            btnRemindLater.AutoSize = true;
            btnRemindLater.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            btnRemindLater.Location = new System.Drawing.Point(248, 2);
            btnRemindLater.Margin = new System.Windows.Forms.Padding(2);
            btnRemindLater.MinimumSize = new System.Drawing.Size(0, 31);
            btnRemindLater.Name = "btnRemindLater";
            btnRemindLater.Size = new System.Drawing.Size(234, 31);
            btnRemindLater.TabIndex = 0;
            btnRemindLater.Text = "Remind me later";
            btnRemindLater.UseVisualStyleBackColor = true;
            btnRemindLater.Click += btnRemindLater_Click;
            // 
            // frmUpdateAvailable
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            ClientSize = new System.Drawing.Size(520, 168);
            Controls.Add(tableLayoutPanel1);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            Margin = new System.Windows.Forms.Padding(2);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "frmUpdateAvailable";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            Text = "frmUpdateAvailable";
            FormClosed += frmUpdateAvailable_FormClosed;
            Load += frmUpdateAvailable_Load;
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            flowLayoutPanelButtons.ResumeLayout(false);
            flowLayoutPanelButtons.PerformLayout();
            ResumeLayout(false);
        }

        #endregion
    }
}
