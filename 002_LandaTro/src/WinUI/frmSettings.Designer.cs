namespace LandaTro.WinUI
{
    partial class frmSettings
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.btnSetURL = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.txtUrl = new System.Windows.Forms.TextBox();
            this.SetUrlLabel = new System.Windows.Forms.Label();
            this.btnlogs = new System.Windows.Forms.Button();
            this.cbdebugmode = new System.Windows.Forms.CheckBox();
            this.btnReset = new System.Windows.Forms.Button();
            this.cblogging = new System.Windows.Forms.CheckBox();
            this.cbdiagnostics = new System.Windows.Forms.CheckBox();
            this.lblversion = new System.Windows.Forms.Label();
            this.gbstores = new System.Windows.Forms.GroupBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.lblStoreInfo = new System.Windows.Forms.Label();
            this.cblinkoutlooksend = new System.Windows.Forms.CheckBox();
            this.gbtagarea = new System.Windows.Forms.GroupBox();
            this.rbBody = new System.Windows.Forms.RadioButton();
            this.rbSubject = new System.Windows.Forms.RadioButton();
            this.lblWebViewVersion = new System.Windows.Forms.Label();
            this.cblinkopentaskpane = new System.Windows.Forms.CheckBox();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.taboptions = new System.Windows.Forms.TabPage();
            this.lblGraphicCards = new System.Windows.Forms.Label();
            this.lblWindowsVersion = new System.Windows.Forms.Label();
            this.lblOutlookVersion = new System.Windows.Forms.Label();
            this.lblInstallLocation = new System.Windows.Forms.Label();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.tabpreferences = new System.Windows.Forms.TabPage();
            this.btnprocessqueue = new System.Windows.Forms.Button();
            this.btncheckforupdate = new System.Windows.Forms.Button();
            this.btnopenqueue = new System.Windows.Forms.Button();
            this.btnclearqueue = new System.Windows.Forms.Button();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.cbhidesendandsave = new System.Windows.Forms.CheckBox();
            this.cblinkenablephonenumberparse = new System.Windows.Forms.CheckBox();
            this.cblinkenablecalendarlink = new System.Windows.Forms.CheckBox();
            this.cblinknewversion = new System.Windows.Forms.CheckBox();
            this.lblsentqueue = new System.Windows.Forms.Label();
            this.btnhelp = new System.Windows.Forms.Button();
            this.lblEdgeVersion = new System.Windows.Forms.Label();
            this.gbstores.SuspendLayout();
            this.panel1.SuspendLayout();
            this.gbtagarea.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.taboptions.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.tabpreferences.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnSetURL
            // 
            this.btnSetURL.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.btnSetURL.AutoSize = true;
            this.btnSetURL.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnSetURL.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnSetURL.Location = new System.Drawing.Point(80, 2);
            this.btnSetURL.Margin = new System.Windows.Forms.Padding(2);
            this.btnSetURL.Name = "btnSetURL";
            this.btnSetURL.Size = new System.Drawing.Size(103, 29);
            this.btnSetURL.TabIndex = 0;
            this.btnSetURL.Text = "btnseturl";
            this.btnSetURL.UseVisualStyleBackColor = true;
            this.btnSetURL.Click += new System.EventHandler(this.btnSetURL_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.AutoSize = true;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnCancel.Location = new System.Drawing.Point(711, 442);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(2);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(80, 31);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "Close";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // txtUrl
            // 
            this.txtUrl.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtUrl.Location = new System.Drawing.Point(18, 37);
            this.txtUrl.Margin = new System.Windows.Forms.Padding(2);
            this.txtUrl.MaxLength = 3000;
            this.txtUrl.Name = "txtUrl";
            this.txtUrl.Size = new System.Drawing.Size(640, 25);
            this.txtUrl.TabIndex = 4;
            this.txtUrl.Text = "https://crm.example/#/";
            // 
            // SetUrlLabel
            // 
            this.SetUrlLabel.AutoSize = true;
            this.SetUrlLabel.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.SetUrlLabel.Location = new System.Drawing.Point(15, 16);
            this.SetUrlLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.SetUrlLabel.Name = "SetUrlLabel";
            this.SetUrlLabel.Size = new System.Drawing.Size(78, 19);
            this.SetUrlLabel.TabIndex = 3;
            this.SetUrlLabel.Text = "SetUrlLabel";
            // 
            // btnlogs
            // 
            this.btnlogs.AutoSize = true;
            this.btnlogs.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnlogs.Location = new System.Drawing.Point(15, 442);
            this.btnlogs.Margin = new System.Windows.Forms.Padding(2);
            this.btnlogs.Name = "btnlogs";
            this.btnlogs.Size = new System.Drawing.Size(80, 31);
            this.btnlogs.TabIndex = 5;
            this.btnlogs.Text = "btnlogs";
            this.btnlogs.UseVisualStyleBackColor = true;
            this.btnlogs.Click += new System.EventHandler(this.btnlogs_Click);
            // 
            // cbdebugmode
            // 
            this.cbdebugmode.AutoSize = true;
            this.cbdebugmode.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cbdebugmode.Location = new System.Drawing.Point(538, 251);
            this.cbdebugmode.Margin = new System.Windows.Forms.Padding(2);
            this.cbdebugmode.Name = "cbdebugmode";
            this.cbdebugmode.Size = new System.Drawing.Size(116, 23);
            this.cbdebugmode.TabIndex = 7;
            this.cbdebugmode.Text = "cbdebugmode";
            this.cbdebugmode.UseVisualStyleBackColor = true;
            this.cbdebugmode.Click += new System.EventHandler(this.cbdebugmode_Click);
            // 
            // btnReset
            // 
            this.btnReset.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.btnReset.AutoSize = true;
            this.btnReset.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnReset.Location = new System.Drawing.Point(187, 2);
            this.btnReset.Margin = new System.Windows.Forms.Padding(2);
            this.btnReset.Name = "btnReset";
            this.btnReset.Size = new System.Drawing.Size(100, 29);
            this.btnReset.TabIndex = 8;
            this.btnReset.Text = "btnreset";
            this.btnReset.UseVisualStyleBackColor = true;
            this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
            // 
            // cblogging
            // 
            this.cblogging.AutoSize = true;
            this.cblogging.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cblogging.Location = new System.Drawing.Point(406, 250);
            this.cblogging.Margin = new System.Windows.Forms.Padding(2);
            this.cblogging.Name = "cblogging";
            this.cblogging.Size = new System.Drawing.Size(88, 23);
            this.cblogging.TabIndex = 9;
            this.cblogging.Text = "cblogging";
            this.cblogging.UseVisualStyleBackColor = true;
            this.cblogging.Click += new System.EventHandler(this.cblogging_Click);
            // 
            // cbdiagnostics
            // 
            this.cbdiagnostics.AutoSize = true;
            this.cbdiagnostics.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cbdiagnostics.Location = new System.Drawing.Point(383, 195);
            this.cbdiagnostics.Margin = new System.Windows.Forms.Padding(2);
            this.cbdiagnostics.Name = "cbdiagnostics";
            this.cbdiagnostics.Size = new System.Drawing.Size(140, 23);
            this.cbdiagnostics.TabIndex = 23;
            this.cbdiagnostics.Text = "cbdiagnostics";
            this.cbdiagnostics.UseVisualStyleBackColor = true;
            this.cbdiagnostics.Click += new System.EventHandler(this.cbdiagnostics_Click);
            // 
            // lblversion
            // 
            this.lblversion.AutoSize = true;
            this.lblversion.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblversion.Location = new System.Drawing.Point(19, 250);
            this.lblversion.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblversion.Name = "lblversion";
            this.lblversion.Size = new System.Drawing.Size(67, 19);
            this.lblversion.TabIndex = 6;
            this.lblversion.Text = "Version: ?";
            // 
            // gbstores
            // 
            this.gbstores.Controls.Add(this.panel1);
            this.gbstores.Location = new System.Drawing.Point(16, 96);
            this.gbstores.Margin = new System.Windows.Forms.Padding(2);
            this.gbstores.Name = "gbstores";
            this.gbstores.Padding = new System.Windows.Forms.Padding(2);
            this.gbstores.Size = new System.Drawing.Size(642, 152);
            this.gbstores.TabIndex = 11;
            this.gbstores.TabStop = false;
            this.gbstores.Text = "gbstores";
            // 
            // panel1
            // 
            this.panel1.AutoScroll = true;
            this.panel1.Controls.Add(this.lblStoreInfo);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(2, 15);
            this.panel1.Margin = new System.Windows.Forms.Padding(2);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(638, 135);
            this.panel1.TabIndex = 0;
            // 
            // lblStoreInfo
            // 
            this.lblStoreInfo.AutoSize = true;
            this.lblStoreInfo.Font = new System.Drawing.Font("Segoe UI", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblStoreInfo.Location = new System.Drawing.Point(11, 7);
            this.lblStoreInfo.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblStoreInfo.Name = "lblStoreInfo";
            this.lblStoreInfo.Size = new System.Drawing.Size(68, 13);
            this.lblStoreInfo.TabIndex = 12;
            this.lblStoreInfo.Text = "lblStoreInfo";
            // 
            // cblinkoutlooksend
            // 
            this.cblinkoutlooksend.AutoSize = true;
            this.cblinkoutlooksend.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cblinkoutlooksend.Location = new System.Drawing.Point(2, 2);
            this.cblinkoutlooksend.Margin = new System.Windows.Forms.Padding(2);
            this.cblinkoutlooksend.Name = "cblinkoutlooksend";
            this.cblinkoutlooksend.Size = new System.Drawing.Size(139, 23);
            this.cblinkoutlooksend.TabIndex = 12;
            this.cblinkoutlooksend.Text = "cblinkoutlooksend";
            this.cblinkoutlooksend.UseVisualStyleBackColor = true;
            this.cblinkoutlooksend.Click += new System.EventHandler(this.cblinkoutlooksend_Click);
            // 
            // gbtagarea
            // 
            this.gbtagarea.Controls.Add(this.rbBody);
            this.gbtagarea.Controls.Add(this.rbSubject);
            this.gbtagarea.Location = new System.Drawing.Point(3, 30);
            this.gbtagarea.Name = "gbtagarea";
            this.gbtagarea.Size = new System.Drawing.Size(153, 49);
            this.gbtagarea.TabIndex = 13;
            this.gbtagarea.TabStop = false;
            this.gbtagarea.Text = "gbtagarea";
            // 
            // rbBody
            // 
            this.rbBody.AutoSize = true;
            this.rbBody.Checked = true;
            this.rbBody.Location = new System.Drawing.Point(90, 19);
            this.rbBody.Name = "rbBody";
            this.rbBody.Size = new System.Drawing.Size(49, 17);
            this.rbBody.TabIndex = 1;
            this.rbBody.TabStop = true;
            this.rbBody.Text = "Body";
            this.rbBody.UseVisualStyleBackColor = true;
            // 
            // rbSubject
            // 
            this.rbSubject.AutoSize = true;
            this.rbSubject.Location = new System.Drawing.Point(23, 19);
            this.rbSubject.Name = "rbSubject";
            this.rbSubject.Size = new System.Drawing.Size(61, 17);
            this.rbSubject.TabIndex = 0;
            this.rbSubject.TabStop = true;
            this.rbSubject.Text = "Subject";
            this.rbSubject.UseVisualStyleBackColor = true;
            this.rbSubject.CheckedChanged += new System.EventHandler(this.rbSubject_CheckedChanged);
            // 
            // lblWebViewVersion
            // 
            this.lblWebViewVersion.AutoSize = true;
            this.lblWebViewVersion.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblWebViewVersion.Location = new System.Drawing.Point(19, 270);
            this.lblWebViewVersion.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblWebViewVersion.Name = "lblWebViewVersion";
            this.lblWebViewVersion.Size = new System.Drawing.Size(67, 19);
            this.lblWebViewVersion.TabIndex = 14;
            this.lblWebViewVersion.Text = "Version: ?";
            // 
            // cblinkopentaskpane
            // 
            this.cblinkopentaskpane.AutoSize = true;
            this.cblinkopentaskpane.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cblinkopentaskpane.Location = new System.Drawing.Point(2, 84);
            this.cblinkopentaskpane.Margin = new System.Windows.Forms.Padding(2);
            this.cblinkopentaskpane.Name = "cblinkopentaskpane";
            this.cblinkopentaskpane.Size = new System.Drawing.Size(149, 23);
            this.cblinkopentaskpane.TabIndex = 15;
            this.cblinkopentaskpane.Text = "cblinkopentaskpane";
            this.cblinkopentaskpane.UseVisualStyleBackColor = true;
            this.cblinkopentaskpane.Click += new System.EventHandler(this.cblinkopentaskpane_Click);
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.taboptions);
            this.tabControl1.Controls.Add(this.tabpreferences);
            this.tabControl1.Location = new System.Drawing.Point(10, 12);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(811, 425);
            this.tabControl1.TabIndex = 16;
            // 
            // taboptions
            // 
            this.taboptions.Controls.Add(this.lblEdgeVersion);
            this.taboptions.Controls.Add(this.lblGraphicCards);
            this.taboptions.Controls.Add(this.lblWindowsVersion);
            this.taboptions.Controls.Add(this.lblOutlookVersion);
            this.taboptions.Controls.Add(this.lblInstallLocation);
            this.taboptions.Controls.Add(this.tableLayoutPanel2);
            this.taboptions.Controls.Add(this.txtUrl);
            this.taboptions.Controls.Add(this.lblWebViewVersion);
            this.taboptions.Controls.Add(this.gbstores);
            this.taboptions.Controls.Add(this.SetUrlLabel);
            this.taboptions.Controls.Add(this.cblogging);
            this.taboptions.Controls.Add(this.lblversion);
            this.taboptions.Controls.Add(this.cbdebugmode);
            this.taboptions.Location = new System.Drawing.Point(4, 22);
            this.taboptions.Name = "taboptions";
            this.taboptions.Padding = new System.Windows.Forms.Padding(3);
            this.taboptions.Size = new System.Drawing.Size(803, 399);
            this.taboptions.TabIndex = 1;
            this.taboptions.Text = "taboptions";
            this.taboptions.UseVisualStyleBackColor = true;
            // 
            // lblGraphicCards
            // 
            this.lblGraphicCards.AutoSize = true;
            this.lblGraphicCards.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblGraphicCards.Location = new System.Drawing.Point(19, 370);
            this.lblGraphicCards.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblGraphicCards.Name = "lblGraphicCards";
            this.lblGraphicCards.Size = new System.Drawing.Size(104, 19);
            this.lblGraphicCards.TabIndex = 19;
            this.lblGraphicCards.Text = "GraphicCards: ?";
            // 
            // lblWindowsVersion
            // 
            this.lblWindowsVersion.AutoSize = true;
            this.lblWindowsVersion.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblWindowsVersion.Location = new System.Drawing.Point(19, 350);
            this.lblWindowsVersion.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblWindowsVersion.Name = "lblWindowsVersion";
            this.lblWindowsVersion.Size = new System.Drawing.Size(123, 19);
            this.lblWindowsVersion.TabIndex = 18;
            this.lblWindowsVersion.Text = "WindowsVersion: ?";
            // 
            // lblOutlookVersion
            // 
            this.lblOutlookVersion.AutoSize = true;
            this.lblOutlookVersion.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblOutlookVersion.Location = new System.Drawing.Point(19, 330);
            this.lblOutlookVersion.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblOutlookVersion.Name = "lblOutlookVersion";
            this.lblOutlookVersion.Size = new System.Drawing.Size(117, 19);
            this.lblOutlookVersion.TabIndex = 17;
            this.lblOutlookVersion.Text = "OutlookVersion: ?";
            // 
            // lblInstallLocation
            // 
            this.lblInstallLocation.AutoSize = true;
            this.lblInstallLocation.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblInstallLocation.Location = new System.Drawing.Point(19, 310);
            this.lblInstallLocation.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblInstallLocation.Name = "lblInstallLocation";
            this.lblInstallLocation.Size = new System.Drawing.Size(74, 19);
            this.lblInstallLocation.TabIndex = 16;
            this.lblInstallLocation.Text = "Location: ?";
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 2;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.Controls.Add(this.btnReset, 1, 0);
            this.tableLayoutPanel2.Controls.Add(this.btnSetURL, 0, 0);
            this.tableLayoutPanel2.Location = new System.Drawing.Point(372, 65);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(289, 34);
            this.tableLayoutPanel2.TabIndex = 15;
            // 
            // tabpreferences
            // 
            this.tabpreferences.Controls.Add(this.btnprocessqueue);
            this.tabpreferences.Controls.Add(this.btncheckforupdate);
            this.tabpreferences.Controls.Add(this.btnopenqueue);
            this.tabpreferences.Controls.Add(this.btnclearqueue);
            this.tabpreferences.Controls.Add(this.tableLayoutPanel1);
            this.tabpreferences.Controls.Add(this.btnhelp);
            this.tabpreferences.Location = new System.Drawing.Point(4, 22);
            this.tabpreferences.Name = "tabpreferences";
            this.tabpreferences.Padding = new System.Windows.Forms.Padding(3);
            this.tabpreferences.Size = new System.Drawing.Size(803, 385);
            this.tabpreferences.TabIndex = 0;
            this.tabpreferences.Text = "tabpreferences";
            this.tabpreferences.UseVisualStyleBackColor = true;
            // 
            // btnprocessqueue
            // 
            this.btnprocessqueue.Location = new System.Drawing.Point(356, 282);
            this.btnprocessqueue.Name = "btnprocessqueue";
            this.btnprocessqueue.Size = new System.Drawing.Size(161, 31);
            this.btnprocessqueue.TabIndex = 22;
            this.btnprocessqueue.Text = "btnprocessqueue";
            this.btnprocessqueue.UseVisualStyleBackColor = true;
            this.btnprocessqueue.Click += new System.EventHandler(this.btnprocessqueue_Click);
            // 
            // btncheckforupdate
            // 
            this.btncheckforupdate.Location = new System.Drawing.Point(524, 282);
            this.btncheckforupdate.Name = "btncheckforupdate";
            this.btncheckforupdate.Size = new System.Drawing.Size(161, 31);
            this.btncheckforupdate.TabIndex = 21;
            this.btncheckforupdate.Text = "btncheckforupdate";
            this.btncheckforupdate.UseVisualStyleBackColor = true;
            this.btncheckforupdate.Click += new System.EventHandler(this.btncheckforupdate_Click);
            // 
            // btnopenqueue
            // 
            this.btnopenqueue.Location = new System.Drawing.Point(20, 282);
            this.btnopenqueue.Name = "btnopenqueue";
            this.btnopenqueue.Size = new System.Drawing.Size(161, 31);
            this.btnopenqueue.TabIndex = 20;
            this.btnopenqueue.Text = "btnopenqueue";
            this.btnopenqueue.UseVisualStyleBackColor = true;
            this.btnopenqueue.Click += new System.EventHandler(this.btnopenqueue_Click);
            // 
            // btnclearqueue
            // 
            this.btnclearqueue.Location = new System.Drawing.Point(188, 282);
            this.btnclearqueue.Name = "btnclearqueue";
            this.btnclearqueue.Size = new System.Drawing.Size(161, 31);
            this.btnclearqueue.TabIndex = 19;
            this.btnclearqueue.Text = "btnclearqueue";
            this.btnclearqueue.UseVisualStyleBackColor = true;
            this.btnclearqueue.Click += new System.EventHandler(this.btnclearqueue_Click);
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.Controls.Add(this.cbhidesendandsave, 1, 5);
            this.tableLayoutPanel1.Controls.Add(this.cblinkenablephonenumberparse, 0, 5);
            this.tableLayoutPanel1.Controls.Add(this.cblinkenablecalendarlink, 0, 4);
            this.tableLayoutPanel1.Controls.Add(this.cblinkoutlooksend, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.cblinknewversion, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.gbtagarea, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.cblinkopentaskpane, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.lblsentqueue, 0, 6);
            this.tableLayoutPanel1.Controls.Add(this.cbdiagnostics, 1, 6);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(20, 20);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 7;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(762, 255);
            this.tableLayoutPanel1.TabIndex = 18;
            // 
            // cbhidesendandsave
            // 
            this.cbhidesendandsave.AutoSize = true;
            this.cbhidesendandsave.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cbhidesendandsave.Location = new System.Drawing.Point(383, 165);
            this.cbhidesendandsave.Margin = new System.Windows.Forms.Padding(2);
            this.cbhidesendandsave.Name = "cbhidesendandsave";
            this.cbhidesendandsave.Size = new System.Drawing.Size(149, 23);
            this.cbhidesendandsave.TabIndex = 20;
            this.cbhidesendandsave.Text = "Hide Send and Save";
            this.cbhidesendandsave.UseVisualStyleBackColor = true;
            this.cbhidesendandsave.CheckedChanged += new System.EventHandler(this.cbhidesendandsave_CheckedChanged);
            // 
            // cblinkenablephonenumberparse
            // 
            this.cblinkenablephonenumberparse.AutoSize = true;
            this.cblinkenablephonenumberparse.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cblinkenablephonenumberparse.Location = new System.Drawing.Point(2, 165);
            this.cblinkenablephonenumberparse.Margin = new System.Windows.Forms.Padding(2);
            this.cblinkenablephonenumberparse.Name = "cblinkenablephonenumberparse";
            this.cblinkenablephonenumberparse.Size = new System.Drawing.Size(223, 23);
            this.cblinkenablephonenumberparse.TabIndex = 20;
            this.cblinkenablephonenumberparse.Text = "cblinkenablephonenumberparse";
            this.cblinkenablephonenumberparse.UseVisualStyleBackColor = true;
            this.cblinkenablephonenumberparse.CheckedChanged += new System.EventHandler(this.cblinkenablephonenumberparse_CheckedChanged);
            // 
            // cblinkenablecalendarlink
            // 
            this.cblinkenablecalendarlink.AutoSize = true;
            this.cblinkenablecalendarlink.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cblinkenablecalendarlink.Location = new System.Drawing.Point(2, 138);
            this.cblinkenablecalendarlink.Margin = new System.Windows.Forms.Padding(2);
            this.cblinkenablecalendarlink.Name = "cblinkenablecalendarlink";
            this.cblinkenablecalendarlink.Size = new System.Drawing.Size(175, 23);
            this.cblinkenablecalendarlink.TabIndex = 19;
            this.cblinkenablecalendarlink.Text = "cblinkenablecalendarlink";
            this.cblinkenablecalendarlink.UseVisualStyleBackColor = true;
            this.cblinkenablecalendarlink.CheckedChanged += new System.EventHandler(this.cblinkenablecalendarlink_CheckedChanged);
            // 
            // cblinknewversion
            // 
            this.cblinknewversion.AutoSize = true;
            this.cblinknewversion.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cblinknewversion.Location = new System.Drawing.Point(2, 111);
            this.cblinknewversion.Margin = new System.Windows.Forms.Padding(2);
            this.cblinknewversion.Name = "cblinknewversion";
            this.cblinknewversion.Size = new System.Drawing.Size(132, 23);
            this.cblinknewversion.TabIndex = 17;
            this.cblinknewversion.Text = "cblinknewversion";
            this.cblinknewversion.UseVisualStyleBackColor = true;
            this.cblinknewversion.Visible = false;
            this.cblinknewversion.CheckedChanged += new System.EventHandler(this.cblinknewversion_CheckedChanged);
            // 
            // lblsentqueue
            // 
            this.lblsentqueue.AutoSize = true;
            this.lblsentqueue.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tableLayoutPanel1.SetColumnSpan(this.lblsentqueue, 2);
            this.lblsentqueue.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblsentqueue.Location = new System.Drawing.Point(5, 200);
            this.lblsentqueue.Margin = new System.Windows.Forms.Padding(5, 10, 5, 5);
            this.lblsentqueue.Name = "lblsentqueue";
            this.lblsentqueue.Size = new System.Drawing.Size(752, 50);
            this.lblsentqueue.TabIndex = 18;
            this.lblsentqueue.Text = "lblsentqueue";
            // 
            // btnhelp
            // 
            this.btnhelp.AutoSize = true;
            this.btnhelp.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnhelp.Location = new System.Drawing.Point(697, 282);
            this.btnhelp.Margin = new System.Windows.Forms.Padding(2);
            this.btnhelp.Name = "btnhelp";
            this.btnhelp.Size = new System.Drawing.Size(80, 31);
            this.btnhelp.TabIndex = 16;
            this.btnhelp.Text = "btnhelp";
            this.btnhelp.UseVisualStyleBackColor = true;
            this.btnhelp.Click += new System.EventHandler(this.btnhelp_Click);
            // 
            // lblEdgeVersion
            // 
            this.lblEdgeVersion.AutoSize = true;
            this.lblEdgeVersion.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblEdgeVersion.Location = new System.Drawing.Point(19, 290);
            this.lblEdgeVersion.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lblEdgeVersion.Name = "lblEdgeVersion";
            this.lblEdgeVersion.Size = new System.Drawing.Size(67, 19);
            this.lblEdgeVersion.TabIndex = 20;
            this.lblEdgeVersion.Text = "Version: ?";
            // 
            // frmSettings
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoSize = true;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(843, 483);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.btnlogs);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Margin = new System.Windows.Forms.Padding(2);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmSettings";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "frmSettings";
            this.gbstores.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.gbtagarea.ResumeLayout(false);
            this.gbtagarea.PerformLayout();
            this.tabControl1.ResumeLayout(false);
            this.taboptions.ResumeLayout(false);
            this.taboptions.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.tabpreferences.ResumeLayout(false);
            this.tabpreferences.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button btnSetURL;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.TextBox txtUrl;
        private System.Windows.Forms.Label SetUrlLabel;
        private System.Windows.Forms.Button btnlogs;
        private System.Windows.Forms.CheckBox cbdebugmode;
        private System.Windows.Forms.Button btnReset;
        private System.Windows.Forms.CheckBox cblogging;
        private System.Windows.Forms.CheckBox cbdiagnostics;
        private System.Windows.Forms.Label lblversion;
        private System.Windows.Forms.GroupBox gbstores;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label lblStoreInfo;
        private System.Windows.Forms.CheckBox cblinkoutlooksend;
        private System.Windows.Forms.GroupBox gbtagarea;
        private System.Windows.Forms.RadioButton rbBody;
        private System.Windows.Forms.RadioButton rbSubject;
        private System.Windows.Forms.Label lblWebViewVersion;
        private System.Windows.Forms.CheckBox cblinkopentaskpane;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabpreferences;
        private System.Windows.Forms.TabPage taboptions;
        private System.Windows.Forms.Button btnhelp;
        private System.Windows.Forms.CheckBox cblinknewversion;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.Label lblsentqueue;
        private System.Windows.Forms.CheckBox cblinkenablecalendarlink;
        private System.Windows.Forms.Label lblInstallLocation;
        private System.Windows.Forms.Button btnopenqueue;
        private System.Windows.Forms.Button btnclearqueue;
        private System.Windows.Forms.CheckBox cblinkenablephonenumberparse;
        private System.Windows.Forms.Button btncheckforupdate;
        private System.Windows.Forms.Label lblGraphicCards;
        private System.Windows.Forms.Label lblWindowsVersion;
        private System.Windows.Forms.Label lblOutlookVersion;
        private System.Windows.Forms.CheckBox cbhidesendandsave;
        private System.Windows.Forms.Button btnprocessqueue;
        private System.Windows.Forms.Label lblEdgeVersion;
    }
}
