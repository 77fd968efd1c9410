using System.ComponentModel;

namespace LandaTro.WinUI
{
    partial class frmDownload
    {
        /// <summary>
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.Button btnDownloadAndInstall;
        private System.Windows.Forms.Label lblVersionUpdate;
        private System.Windows.Forms.Label lblProgress;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.Label lblCloseOutlook;

        public frmDownload()
        {
            InitializeComponent();
            this.Text = Properties.strings.DownloadAndInstall;

            lblVersionUpdate.Text = Properties.strings.VersionUpdate;
            lblCloseOutlook.Text = Properties.strings.CloseOutlook;
            btnDownloadAndInstall.Text = Properties.strings.DownloadAndInstall;

            btnClose.Text = Properties.strings.Close;
        }

        private void btnDownloadAndInstall_Click(object sender, System.EventArgs e)
        {
            btnDownloadAndInstall.Enabled = false;
            lblProgress.Visible = true;
            lblCloseOutlook.Visible = true;

            System.Net.WebClient client = new System.Net.WebClient();
            client.DownloadProgressChanged += client_DownloadProgressChanged;
            client.DownloadFileCompleted += Client_DownloadFileCompleted;
            client.DownloadFileAsync(new System.Uri(helpers.Utils.UpdateDownloadUrl), helpers.Utils.UpdateDownloadPath);
        }

        /// <summary>
        /// DownloadFileCompleted
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Client_DownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            lblProgress.Visible = false;
            if (e.Error != null || e.Cancelled)
            {
                if (e.Error != null)
                {
                    ErrorHandler.HandleNetworkError(e.Error, "frmDownload.Client_DownloadFileCompleted");
                }
                try { System.IO.File.Delete(helpers.Utils.UpdateDownloadPath); } catch { }
                lblCloseOutlook.Visible = false;
                btnDownloadAndInstall.Enabled = true;
                return;
            }
            System.Threading.Thread.Sleep(2000);
            DialogResult = System.Windows.Forms.DialogResult.OK;
            Close();
        }

        /// <summary>
        /// DownloadProgressChanged
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void client_DownloadProgressChanged(object sender, System.Net.DownloadProgressChangedEventArgs e)
        {
            Invoke(new System.Action(() =>
            {
                progressBar.Value = e.ProgressPercentage;
                lblProgress.Text = $"{progressBar.Value}/100%";
            }));
        }

        private void frmDownload_Load(object sender, System.EventArgs e)
        {
            lblProgress.Visible = false;
            lblVersionUpdate.Text += helpers.Utils.NewVersion.ToString();
        }

        /// <summary>
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Windows Form-Designer generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            progressBar = new System.Windows.Forms.ProgressBar();
            btnDownloadAndInstall = new System.Windows.Forms.Button();
            lblVersionUpdate = new System.Windows.Forms.Label();
            lblProgress = new System.Windows.Forms.Label();
            btnClose = new System.Windows.Forms.Button();
            lblCloseOutlook = new System.Windows.Forms.Label();
            SuspendLayout();
            // 
            // progressBar
            // 
            progressBar.Location = new System.Drawing.Point(29, 53);
            progressBar.Margin = new System.Windows.Forms.Padding(2);
            progressBar.Name = "progressBar";
            progressBar.Size = new System.Drawing.Size(406, 22);
            progressBar.TabIndex = 4;
            // 
            // btnDownloadAndInstall
            // 
            btnDownloadAndInstall.AutoSize = true;
            btnDownloadAndInstall.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            btnDownloadAndInstall.Location = new System.Drawing.Point(155, 91);
            btnDownloadAndInstall.Margin = new System.Windows.Forms.Padding(2);
            btnDownloadAndInstall.Name = "btnDownloadAndInstall";
            btnDownloadAndInstall.Size = new System.Drawing.Size(148, 29);
            btnDownloadAndInstall.TabIndex = 5;
            btnDownloadAndInstall.Text = "Download and Install";
            btnDownloadAndInstall.UseVisualStyleBackColor = true;
            btnDownloadAndInstall.Click += btnDownloadAndInstall_Click;
            // 
            // lblVersionUpdate
            // 
            lblVersionUpdate.AutoSize = true;
            lblVersionUpdate.Location = new System.Drawing.Point(27, 33);
            lblVersionUpdate.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            lblVersionUpdate.Name = "lblVersionUpdate";
            lblVersionUpdate.Size = new System.Drawing.Size(86, 13);
            lblVersionUpdate.TabIndex = 6;
            lblVersionUpdate.Text = "Version Update: ";
            // 
            // lblProgress
            // 
            lblProgress.AutoSize = true;
            lblProgress.Location = new System.Drawing.Point(27, 77);
            lblProgress.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            lblProgress.Name = "lblProgress";
            lblProgress.Size = new System.Drawing.Size(44, 13);
            lblProgress.TabIndex = 7;
            lblProgress.Text = "0/100%";
            lblProgress.Visible = false;
            // 
            // btnClose
            // 
            btnClose.AutoSize = true;
            btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            btnClose.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            btnClose.Location = new System.Drawing.Point(381, 148);
            btnClose.Margin = new System.Windows.Forms.Padding(2);
            btnClose.Name = "btnClose";
            btnClose.Size = new System.Drawing.Size(69, 29);
            btnClose.TabIndex = 9;
            btnClose.Text = "Close";
            btnClose.UseVisualStyleBackColor = true;
            // 
            // lblCloseOutlook
            // 
            lblCloseOutlook.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            lblCloseOutlook.Location = new System.Drawing.Point(3, 128);
            lblCloseOutlook.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            lblCloseOutlook.Name = "lblCloseOutlook";
            lblCloseOutlook.Size = new System.Drawing.Size(453, 20);
            lblCloseOutlook.TabIndex = 10;
            lblCloseOutlook.Text = "Please close the Outlook before installation...";
            lblCloseOutlook.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            lblCloseOutlook.Visible = false;
            // 
            // frmDownload
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            AutoSize = true;
            CancelButton = btnClose;
            ClientSize = new System.Drawing.Size(461, 188);
            Controls.Add(lblCloseOutlook);
            Controls.Add(btnClose);
            Controls.Add(lblProgress);
            Controls.Add(lblVersionUpdate);
            Controls.Add(btnDownloadAndInstall);
            Controls.Add(progressBar);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            Margin = new System.Windows.Forms.Padding(2);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "frmDownload";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            Text = "Download";
            Load += frmDownload_Load;
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion
    }
}
