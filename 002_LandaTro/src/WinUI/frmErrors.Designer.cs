using System;
using LandaTro.helpers;

namespace LandaTro.WinUI
{
    partial class frmErrors
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TextBox txtErrors;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanelButtons;
        private System.Windows.Forms.Button btnClear;
        private System.Windows.Forms.Button btnClose;

        /// <summary>
        /// Shows the errors logged this session (MainRibbonHandler.LogError) followed by the
        /// webhook errors (LogErrorWebhook); both ribbon buttons open this same dialog.
        /// </summary>
        public frmErrors()
        {
            InitializeComponent();
            this.Text = Properties.strings.Errors;
            btnClear.Text = Properties.strings.ClearErrorLogs;
            btnClose.Text = Properties.strings.Close;

            txtErrors.Text = AppConstants.ErrorsDetail;
            if (!string.IsNullOrEmpty(AppConstants.WebhookErrorsDetail))
            {
                txtErrors.AppendText(Properties.strings.WebhookErrors + ":" + Environment.NewLine + AppConstants.WebhookErrorsDetail);
            }
        }

        /// <summary>
        /// Empties both logs and resets their flags, so the next error starts a new log and the
        /// Errors buttons hide when the ribbon refreshes them (the caller does on OK).
        /// </summary>
        private void btnClear_Click(object sender, EventArgs e)
        {
            AppConstants.ErrorsDetail = AppConstants.Empty;
            AppConstants.IsErrorExist = false;
            AppConstants.WebhookErrorsDetail = AppConstants.Empty;
            AppConstants.IsWebhookErrorExist = false;
            txtErrors.Clear();
            DialogResult = System.Windows.Forms.DialogResult.OK;
            Close();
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
            txtErrors = new System.Windows.Forms.TextBox();
            flowLayoutPanelButtons = new System.Windows.Forms.FlowLayoutPanel();
            btnClose = new System.Windows.Forms.Button();
            btnClear = new System.Windows.Forms.Button();
            flowLayoutPanelButtons.SuspendLayout();
            SuspendLayout();
            // 
            // txtErrors
            // 
            txtErrors.Dock = System.Windows.Forms.DockStyle.Fill;
            txtErrors.Font = new System.Drawing.Font("Segoe UI", 9F);
            txtErrors.Multiline = true;
            txtErrors.Name = "txtErrors";
            txtErrors.ReadOnly = true;
            txtErrors.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            txtErrors.TabIndex = 0;
            txtErrors.WordWrap = false;
            // 
            // flowLayoutPanelButtons
            // 
            flowLayoutPanelButtons.AutoSize = true;
            flowLayoutPanelButtons.Controls.Add(btnClose);
            flowLayoutPanelButtons.Controls.Add(btnClear);
            flowLayoutPanelButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            flowLayoutPanelButtons.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
            flowLayoutPanelButtons.Name = "flowLayoutPanelButtons";
            flowLayoutPanelButtons.Padding = new System.Windows.Forms.Padding(6);
            flowLayoutPanelButtons.TabIndex = 1;
            // 
            // btnClose
            // 
            btnClose.AutoSize = true;
            btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            btnClose.Font = new System.Drawing.Font("Segoe UI", 10F);
            btnClose.Name = "btnClose";
            btnClose.Size = new System.Drawing.Size(90, 29);
            btnClose.TabIndex = 2;
            btnClose.Text = "Close";
            btnClose.UseVisualStyleBackColor = true;
            // 
            // btnClear
            // 
            btnClear.AutoSize = true;
            btnClear.Font = new System.Drawing.Font("Segoe UI", 10F);
            btnClear.Name = "btnClear";
            btnClear.Size = new System.Drawing.Size(90, 29);
            btnClear.TabIndex = 1;
            btnClear.Text = "Clear";
            btnClear.UseVisualStyleBackColor = true;
            btnClear.Click += btnClear_Click;
            // 
            // frmErrors
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            CancelButton = btnClose;
            ClientSize = new System.Drawing.Size(640, 400);
            Controls.Add(txtErrors);
            Controls.Add(flowLayoutPanelButtons);
            MinimizeBox = false;
            Name = "frmErrors";
            ShowInTaskbar = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            Text = "Errors";
            flowLayoutPanelButtons.ResumeLayout(false);
            flowLayoutPanelButtons.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion
    }
}
