namespace AdaptorMYOBAccountRight2016
{
    partial class AdaptorSettingsForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AdaptorSettingsForm));
            this.tabSettings = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage5 = new System.Windows.Forms.TabPage();
            this.label105 = new System.Windows.Forms.Label();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.label98 = new System.Windows.Forms.Label();
            this.label97 = new System.Windows.Forms.Label();
            this.txtCloudAuthenticationURI = new System.Windows.Forms.TextBox();
            this.btnMYOBCloudAccessUtility = new System.Windows.Forms.Button();
            this.label103 = new System.Windows.Forms.Label();
            this.txtCloudOAuthRefreshToken = new System.Windows.Forms.TextBox();
            this.label104 = new System.Windows.Forms.Label();
            this.label99 = new System.Windows.Forms.Label();
            this.label101 = new System.Windows.Forms.Label();
            this.txtMYOBDeveloperPass = new System.Windows.Forms.TextBox();
            this.label100 = new System.Windows.Forms.Label();
            this.label102 = new System.Windows.Forms.Label();
            this.txtCloudAppRedirectURL = new System.Windows.Forms.TextBox();
            this.txtAccountRightAPIURI = new System.Windows.Forms.TextBox();
            this.label17 = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.label96 = new System.Windows.Forms.Label();
            this.label20 = new System.Windows.Forms.Label();
            this.label21 = new System.Windows.Forms.Label();
            this.cmbAccountRightEnvironment = new System.Windows.Forms.ComboBox();
            this.txtAccountRightCompanyFileGUID = new System.Windows.Forms.TextBox();
            this.label19 = new System.Windows.Forms.Label();
            this.txtAccountRightUserName = new System.Windows.Forms.TextBox();
            this.label18 = new System.Windows.Forms.Label();
            this.txtAccountRightUserPassword = new System.Windows.Forms.TextBox();
            this.txtMYOBDeveloperKey = new System.Windows.Forms.TextBox();
            this.label13 = new System.Windows.Forms.Label();
            this.label16 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.label15 = new System.Windows.Forms.Label();
            this.label28 = new System.Windows.Forms.Label();
            this.btnTestConnection = new System.Windows.Forms.Button();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.label94 = new System.Windows.Forms.Label();
            this.txtTaxcodeTaxFreeUID = new System.Windows.Forms.TextBox();
            this.label95 = new System.Windows.Forms.Label();
            this.label92 = new System.Windows.Forms.Label();
            this.label86 = new System.Windows.Forms.Label();
            this.txtOrderLineTextProductUID = new System.Windows.Forms.TextBox();
            this.label93 = new System.Windows.Forms.Label();
            this.label87 = new System.Windows.Forms.Label();
            this.txtSalesOrderFreightSurchargeCode = new System.Windows.Forms.TextBox();
            this.label84 = new System.Windows.Forms.Label();
            this.label80 = new System.Windows.Forms.Label();
            this.cmbSalesOrderImportSaleStatus = new System.Windows.Forms.ComboBox();
            this.label79 = new System.Windows.Forms.Label();
            this.label78 = new System.Windows.Forms.Label();
            this.label77 = new System.Windows.Forms.Label();
            this.label76 = new System.Windows.Forms.Label();
            this.label75 = new System.Windows.Forms.Label();
            this.label74 = new System.Windows.Forms.Label();
            this.label73 = new System.Windows.Forms.Label();
            this.label72 = new System.Windows.Forms.Label();
            this.label71 = new System.Windows.Forms.Label();
            this.txtSalesOrderEcommerceUserPrefix = new System.Windows.Forms.TextBox();
            this.chkSalesOrderEcommerceUserCommentShow = new System.Windows.Forms.CheckBox();
            this.txtSalesOrderSalesRepPrefix = new System.Windows.Forms.TextBox();
            this.chkSalesOrderSalesRepCommentShow = new System.Windows.Forms.CheckBox();
            this.label54 = new System.Windows.Forms.Label();
            this.txtOrderCommentPrefix = new System.Windows.Forms.TextBox();
            this.label47 = new System.Windows.Forms.Label();
            this.label22 = new System.Windows.Forms.Label();
            this.label23 = new System.Windows.Forms.Label();
            this.label24 = new System.Windows.Forms.Label();
            this.cmbOrderDeliveryStatus = new System.Windows.Forms.ComboBox();
            this.txtOrderCategory = new System.Windows.Forms.TextBox();
            this.chkUseWebOrderProdDesc = new System.Windows.Forms.CheckBox();
            this.label27 = new System.Windows.Forms.Label();
            this.label29 = new System.Windows.Forms.Label();
            this.label32 = new System.Windows.Forms.Label();
            this.tabPage4 = new System.Windows.Forms.TabPage();
            this.label36 = new System.Windows.Forms.Label();
            this.txtOrderGLAccount = new System.Windows.Forms.TextBox();
            this.label37 = new System.Windows.Forms.Label();
            this.label65 = new System.Windows.Forms.Label();
            this.label53 = new System.Windows.Forms.Label();
            this.txtPaymentPercentageLate = new System.Windows.Forms.TextBox();
            this.label46 = new System.Windows.Forms.Label();
            this.label52 = new System.Windows.Forms.Label();
            this.label51 = new System.Windows.Forms.Label();
            this.label38 = new System.Windows.Forms.Label();
            this.label39 = new System.Windows.Forms.Label();
            this.label48 = new System.Windows.Forms.Label();
            this.txtPaymentEarlyDiscount = new System.Windows.Forms.TextBox();
            this.txtPaymentBalanceDueDays = new System.Windows.Forms.TextBox();
            this.txtPaymentDiscountDays = new System.Windows.Forms.TextBox();
            this.cmbPaymentDueRule = new System.Windows.Forms.ComboBox();
            this.label40 = new System.Windows.Forms.Label();
            this.label44 = new System.Windows.Forms.Label();
            this.label43 = new System.Windows.Forms.Label();
            this.label41 = new System.Windows.Forms.Label();
            this.chkSetPaymentTerms = new System.Windows.Forms.CheckBox();
            this.label42 = new System.Windows.Forms.Label();
            this.label55 = new System.Windows.Forms.Label();
            this.label66 = new System.Windows.Forms.Label();
            this.chkOrdersDisplayTaxInc = new System.Windows.Forms.CheckBox();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.label90 = new System.Windows.Forms.Label();
            this.label91 = new System.Windows.Forms.Label();
            this.chkPODisplayTaxInclusive = new System.Windows.Forms.CheckBox();
            this.label88 = new System.Windows.Forms.Label();
            this.label89 = new System.Windows.Forms.Label();
            this.txtPOFreightSurchargeCode = new System.Windows.Forms.TextBox();
            this.label85 = new System.Windows.Forms.Label();
            this.label31 = new System.Windows.Forms.Label();
            this.cmbPOImportPurchaseStatus = new System.Windows.Forms.ComboBox();
            this.label45 = new System.Windows.Forms.Label();
            this.label56 = new System.Windows.Forms.Label();
            this.label57 = new System.Windows.Forms.Label();
            this.label58 = new System.Windows.Forms.Label();
            this.label59 = new System.Windows.Forms.Label();
            this.label60 = new System.Windows.Forms.Label();
            this.label61 = new System.Windows.Forms.Label();
            this.label62 = new System.Windows.Forms.Label();
            this.label63 = new System.Windows.Forms.Label();
            this.txtPOEcommerceUserPrefix = new System.Windows.Forms.TextBox();
            this.chkPOEcommerceUserCommentShow = new System.Windows.Forms.CheckBox();
            this.txtPOPurchaserPrefix = new System.Windows.Forms.TextBox();
            this.chkPOPurchaserCommentShow = new System.Windows.Forms.CheckBox();
            this.label64 = new System.Windows.Forms.Label();
            this.txtPODescriptionPrefix = new System.Windows.Forms.TextBox();
            this.label67 = new System.Windows.Forms.Label();
            this.label68 = new System.Windows.Forms.Label();
            this.label69 = new System.Windows.Forms.Label();
            this.label70 = new System.Windows.Forms.Label();
            this.cmbPODeliveryStatus = new System.Windows.Forms.ComboBox();
            this.txtPOCategory = new System.Windows.Forms.TextBox();
            this.chkPOUseOrderProductDesc = new System.Windows.Forms.CheckBox();
            this.label81 = new System.Windows.Forms.Label();
            this.label82 = new System.Windows.Forms.Label();
            this.label83 = new System.Windows.Forms.Label();
            this.btnUpdateGeneralSettings = new System.Windows.Forms.Button();
            this.tabExports = new System.Windows.Forms.TabPage();
            this.tbcExports = new System.Windows.Forms.TabControl();
            this.tabPage13 = new System.Windows.Forms.TabPage();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.label49 = new System.Windows.Forms.Label();
            this.txtDataExportSourceURILocation = new System.Windows.Forms.TextBox();
            this.label50 = new System.Windows.Forms.Label();
            this.rtbDBTableJoins = new System.Windows.Forms.RichTextBox();
            this.label30 = new System.Windows.Forms.Label();
            this.btnUpdateExportSettings = new System.Windows.Forms.Button();
            this.rtbDBConditions = new System.Windows.Forms.RichTextBox();
            this.label26 = new System.Windows.Forms.Label();
            this.txtExportDBTable = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.tabPage14 = new System.Windows.Forms.TabPage();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.btnExportTestQuery = new System.Windows.Forms.Button();
            this.btnReloadDBFields = new System.Windows.Forms.Button();
            this.chkExportShowTechDataFields = new System.Windows.Forms.CheckBox();
            this.label12 = new System.Windows.Forms.Label();
            this.dgvExportDataFields = new System.Windows.Forms.DataGridView();
            this.ConnectorExportField_id = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column7 = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column6 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column5 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column3 = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.Column4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tabPage15 = new System.Windows.Forms.TabPage();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label35 = new System.Windows.Forms.Label();
            this.label34 = new System.Windows.Forms.Label();
            this.label33 = new System.Windows.Forms.Label();
            this.btnDBExportInterval = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.txtExportIntervalSize = new System.Windows.Forms.TextBox();
            this.cmbExportIntervalDataType = new System.Windows.Forms.ComboBox();
            this.txtExportIntervalDataField = new System.Windows.Forms.TextBox();
            this.txtExportIntervalDataTable = new System.Windows.Forms.TextBox();
            this.chkExportUseDataIntervals = new System.Windows.Forms.CheckBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label25 = new System.Windows.Forms.Label();
            this.cmbExportType = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.cmbPaymentGLAccountDespositType = new System.Windows.Forms.ComboBox();
            this.label106 = new System.Windows.Forms.Label();
            this.label107 = new System.Windows.Forms.Label();
            this.tabSettings.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPage5.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.tabPage4.SuspendLayout();
            this.tabPage3.SuspendLayout();
            this.tabExports.SuspendLayout();
            this.tbcExports.SuspendLayout();
            this.tabPage13.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.tabPage14.SuspendLayout();
            this.groupBox3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvExportDataFields)).BeginInit();
            this.tabPage15.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabSettings
            // 
            this.tabSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.tabSettings.Controls.Add(this.tabPage1);
            this.tabSettings.Controls.Add(this.tabExports);
            this.tabSettings.Location = new System.Drawing.Point(12, 13);
            this.tabSettings.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.tabSettings.Name = "tabSettings";
            this.tabSettings.SelectedIndex = 0;
            this.tabSettings.Size = new System.Drawing.Size(841, 693);
            this.tabSettings.TabIndex = 5;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.tabControl1);
            this.tabPage1.Controls.Add(this.btnUpdateGeneralSettings);
            this.tabPage1.Location = new System.Drawing.Point(4, 25);
            this.tabPage1.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.tabPage1.Size = new System.Drawing.Size(833, 664);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "General";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage5);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Controls.Add(this.tabPage4);
            this.tabControl1.Controls.Add(this.tabPage3);
            this.tabControl1.Location = new System.Drawing.Point(6, 7);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(821, 450);
            this.tabControl1.TabIndex = 61;
            // 
            // tabPage5
            // 
            this.tabPage5.Controls.Add(this.label105);
            this.tabPage5.Controls.Add(this.groupBox4);
            this.tabPage5.Controls.Add(this.txtAccountRightAPIURI);
            this.tabPage5.Controls.Add(this.label17);
            this.tabPage5.Controls.Add(this.label14);
            this.tabPage5.Controls.Add(this.label10);
            this.tabPage5.Controls.Add(this.label96);
            this.tabPage5.Controls.Add(this.label20);
            this.tabPage5.Controls.Add(this.label21);
            this.tabPage5.Controls.Add(this.cmbAccountRightEnvironment);
            this.tabPage5.Controls.Add(this.txtAccountRightCompanyFileGUID);
            this.tabPage5.Controls.Add(this.label19);
            this.tabPage5.Controls.Add(this.txtAccountRightUserName);
            this.tabPage5.Controls.Add(this.label18);
            this.tabPage5.Controls.Add(this.txtAccountRightUserPassword);
            this.tabPage5.Controls.Add(this.txtMYOBDeveloperKey);
            this.tabPage5.Controls.Add(this.label13);
            this.tabPage5.Controls.Add(this.label16);
            this.tabPage5.Controls.Add(this.label9);
            this.tabPage5.Controls.Add(this.label15);
            this.tabPage5.Controls.Add(this.label28);
            this.tabPage5.Controls.Add(this.btnTestConnection);
            this.tabPage5.Location = new System.Drawing.Point(4, 25);
            this.tabPage5.Name = "tabPage5";
            this.tabPage5.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage5.Size = new System.Drawing.Size(813, 421);
            this.tabPage5.TabIndex = 4;
            this.tabPage5.Text = "Account Right Data Source Settings";
            this.tabPage5.UseVisualStyleBackColor = true;
            // 
            // label105
            // 
            this.label105.AutoSize = true;
            this.label105.Location = new System.Drawing.Point(446, 181);
            this.label105.Name = "label105";
            this.label105.Size = new System.Drawing.Size(361, 16);
            this.label105.TabIndex = 79;
            this.label105.Text = "Set if company file is hosted in your own network or in the MYOB Cloud";
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.label98);
            this.groupBox4.Controls.Add(this.label97);
            this.groupBox4.Controls.Add(this.txtCloudAuthenticationURI);
            this.groupBox4.Controls.Add(this.btnMYOBCloudAccessUtility);
            this.groupBox4.Controls.Add(this.label103);
            this.groupBox4.Controls.Add(this.txtCloudOAuthRefreshToken);
            this.groupBox4.Controls.Add(this.label104);
            this.groupBox4.Controls.Add(this.label99);
            this.groupBox4.Controls.Add(this.label101);
            this.groupBox4.Controls.Add(this.txtMYOBDeveloperPass);
            this.groupBox4.Controls.Add(this.label100);
            this.groupBox4.Controls.Add(this.label102);
            this.groupBox4.Controls.Add(this.txtCloudAppRedirectURL);
            this.groupBox4.Location = new System.Drawing.Point(6, 207);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(801, 174);
            this.groupBox4.TabIndex = 78;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "MYOB Cloud Settings";
            // 
            // label98
            // 
            this.label98.AutoSize = true;
            this.label98.Location = new System.Drawing.Point(440, 24);
            this.label98.Name = "label98";
            this.label98.Size = new System.Drawing.Size(364, 16);
            this.label98.TabIndex = 83;
            this.label98.Text = "URL to call the MYOB cloud API to authenticate and obtain access to it.";
            // 
            // label97
            // 
            this.label97.AutoSize = true;
            this.label97.Location = new System.Drawing.Point(-5, 24);
            this.label97.Name = "label97";
            this.label97.Size = new System.Drawing.Size(170, 16);
            this.label97.TabIndex = 82;
            this.label97.Text = "MYOB Cloud Authentication URL:";
            // 
            // txtCloudAuthenticationURI
            // 
            this.txtCloudAuthenticationURI.Location = new System.Drawing.Point(168, 20);
            this.txtCloudAuthenticationURI.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.txtCloudAuthenticationURI.Name = "txtCloudAuthenticationURI";
            this.txtCloudAuthenticationURI.Size = new System.Drawing.Size(266, 20);
            this.txtCloudAuthenticationURI.TabIndex = 81;
            // 
            // btnMYOBCloudAccessUtility
            // 
            this.btnMYOBCloudAccessUtility.Location = new System.Drawing.Point(588, 145);
            this.btnMYOBCloudAccessUtility.Name = "btnMYOBCloudAccessUtility";
            this.btnMYOBCloudAccessUtility.Size = new System.Drawing.Size(207, 23);
            this.btnMYOBCloudAccessUtility.TabIndex = 79;
            this.btnMYOBCloudAccessUtility.Text = "MYOB Cloud Access Utility";
            this.btnMYOBCloudAccessUtility.UseVisualStyleBackColor = true;
            this.btnMYOBCloudAccessUtility.Click += new System.EventHandler(this.btnMYOBCloudAccessUtility_Click);
            // 
            // label103
            // 
            this.label103.AutoSize = true;
            this.label103.Location = new System.Drawing.Point(440, 107);
            this.label103.Name = "label103";
            this.label103.Size = new System.Drawing.Size(340, 16);
            this.label103.TabIndex = 80;
            this.label103.Text = "Refresh Token is used to login to MYOB Cloud on an ongoing access";
            // 
            // txtCloudOAuthRefreshToken
            // 
            this.txtCloudOAuthRefreshToken.Location = new System.Drawing.Point(168, 104);
            this.txtCloudOAuthRefreshToken.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.txtCloudOAuthRefreshToken.Name = "txtCloudOAuthRefreshToken";
            this.txtCloudOAuthRefreshToken.Size = new System.Drawing.Size(266, 20);
            this.txtCloudOAuthRefreshToken.TabIndex = 79;
            // 
            // label104
            // 
            this.label104.AutoSize = true;
            this.label104.Location = new System.Drawing.Point(22, 107);
            this.label104.Name = "label104";
            this.label104.Size = new System.Drawing.Size(144, 16);
            this.label104.TabIndex = 78;
            this.label104.Text = "MYOB Cloud Refresh Token:";
            // 
            // label99
            // 
            this.label99.AutoSize = true;
            this.label99.Location = new System.Drawing.Point(440, 79);
            this.label99.Name = "label99";
            this.label99.Size = new System.Drawing.Size(303, 16);
            this.label99.TabIndex = 74;
            this.label99.Text = "Developer password set for MYOB to allow access to its API";
            // 
            // label101
            // 
            this.label101.AutoSize = true;
            this.label101.Location = new System.Drawing.Point(440, 51);
            this.label101.Name = "label101";
            this.label101.Size = new System.Drawing.Size(295, 16);
            this.label101.TabIndex = 77;
            this.label101.Text = "URL of the developer application that MYOB redirects to.";
            // 
            // txtMYOBDeveloperPass
            // 
            this.txtMYOBDeveloperPass.Location = new System.Drawing.Point(168, 76);
            this.txtMYOBDeveloperPass.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.txtMYOBDeveloperPass.Name = "txtMYOBDeveloperPass";
            this.txtMYOBDeveloperPass.PasswordChar = '*';
            this.txtMYOBDeveloperPass.Size = new System.Drawing.Size(266, 20);
            this.txtMYOBDeveloperPass.TabIndex = 73;
            // 
            // label100
            // 
            this.label100.AutoSize = true;
            this.label100.Location = new System.Drawing.Point(22, 79);
            this.label100.Name = "label100";
            this.label100.Size = new System.Drawing.Size(143, 16);
            this.label100.TabIndex = 72;
            this.label100.Text = "MYOB Developer Password:";
            // 
            // label102
            // 
            this.label102.AutoSize = true;
            this.label102.Location = new System.Drawing.Point(3, 51);
            this.label102.Name = "label102";
            this.label102.Size = new System.Drawing.Size(162, 16);
            this.label102.TabIndex = 76;
            this.label102.Text = "MYOB Developer Redirect URL:";
            // 
            // txtCloudAppRedirectURL
            // 
            this.txtCloudAppRedirectURL.Location = new System.Drawing.Point(168, 48);
            this.txtCloudAppRedirectURL.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.txtCloudAppRedirectURL.Name = "txtCloudAppRedirectURL";
            this.txtCloudAppRedirectURL.Size = new System.Drawing.Size(266, 20);
            this.txtCloudAppRedirectURL.TabIndex = 75;
            // 
            // txtAccountRightAPIURI
            // 
            this.txtAccountRightAPIURI.Location = new System.Drawing.Point(174, 38);
            this.txtAccountRightAPIURI.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.txtAccountRightAPIURI.Name = "txtAccountRightAPIURI";
            this.txtAccountRightAPIURI.Size = new System.Drawing.Size(266, 20);
            this.txtAccountRightAPIURI.TabIndex = 21;
            // 
            // label17
            // 
            this.label17.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.label17.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(120)))), ((int)(((byte)(192)))), ((int)(((byte)(241)))));
            this.label17.Font = new System.Drawing.Font("Trebuchet MS", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label17.ForeColor = System.Drawing.Color.White;
            this.label17.Location = new System.Drawing.Point(3, 3);
            this.label17.Name = "label17";
            this.label17.Padding = new System.Windows.Forms.Padding(5, 6, 5, 6);
            this.label17.Size = new System.Drawing.Size(804, 31);
            this.label17.TabIndex = 16;
            this.label17.Text = "Enter the settings used to connect to the MYOB AccountRight Datasource Settings data source for reading and writing data.";
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(11, 41);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(160, 16);
            this.label14.TabIndex = 17;
            this.label14.Text = "AccountRight API URL Address:";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(66, 69);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(105, 16);
            this.label10.TabIndex = 18;
            this.label10.Text = "Company File GUID:";
            // 
            // label96
            // 
            this.label96.AutoSize = true;
            this.label96.Location = new System.Drawing.Point(23, 181);
            this.label96.Name = "label96";
            this.label96.Size = new System.Drawing.Size(145, 16);
            this.label96.TabIndex = 68;
            this.label96.Text = "AccountRight Environment:";
            // 
            // label20
            // 
            this.label20.AutoSize = true;
            this.label20.Location = new System.Drawing.Point(36, 97);
            this.label20.Name = "label20";
            this.label20.Size = new System.Drawing.Size(135, 16);
            this.label20.TabIndex = 19;
            this.label20.Text = "AccountRight User Name:";
            // 
            // label21
            // 
            this.label21.AutoSize = true;
            this.label21.Location = new System.Drawing.Point(17, 125);
            this.label21.Name = "label21";
            this.label21.Size = new System.Drawing.Size(154, 16);
            this.label21.TabIndex = 20;
            this.label21.Text = "AccountRight User Password:";
            // 
            // cmbAccountRightEnvironment
            // 
            this.cmbAccountRightEnvironment.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbAccountRightEnvironment.FormattingEnabled = true;
            this.cmbAccountRightEnvironment.Items.AddRange(new object[] {
            "Self Hosted - Stored And Accessed On Self Hosted Computer",
            "Cloud - Stored and Accessed From MYOB Cloud"});
            this.cmbAccountRightEnvironment.Location = new System.Drawing.Point(174, 177);
            this.cmbAccountRightEnvironment.Name = "cmbAccountRightEnvironment";
            this.cmbAccountRightEnvironment.Size = new System.Drawing.Size(266, 24);
            this.cmbAccountRightEnvironment.TabIndex = 67;
            // 
            // txtAccountRightCompanyFileGUID
            // 
            this.txtAccountRightCompanyFileGUID.Location = new System.Drawing.Point(174, 66);
            this.txtAccountRightCompanyFileGUID.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.txtAccountRightCompanyFileGUID.Name = "txtAccountRightCompanyFileGUID";
            this.txtAccountRightCompanyFileGUID.Size = new System.Drawing.Size(266, 20);
            this.txtAccountRightCompanyFileGUID.TabIndex = 22;
            // 
            // label19
            // 
            this.label19.AutoSize = true;
            this.label19.Location = new System.Drawing.Point(446, 153);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(286, 16);
            this.label19.TabIndex = 66;
            this.label19.Text = "Developer key issued by MYOB to allow access to its API";
            // 
            // txtAccountRightUserName
            // 
            this.txtAccountRightUserName.Location = new System.Drawing.Point(174, 94);
            this.txtAccountRightUserName.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.txtAccountRightUserName.Name = "txtAccountRightUserName";
            this.txtAccountRightUserName.Size = new System.Drawing.Size(266, 20);
            this.txtAccountRightUserName.TabIndex = 23;
            // 
            // label18
            // 
            this.label18.AutoSize = true;
            this.label18.Location = new System.Drawing.Point(446, 153);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(0, 16);
            this.label18.TabIndex = 65;
            // 
            // txtAccountRightUserPassword
            // 
            this.txtAccountRightUserPassword.Location = new System.Drawing.Point(174, 122);
            this.txtAccountRightUserPassword.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.txtAccountRightUserPassword.Name = "txtAccountRightUserPassword";
            this.txtAccountRightUserPassword.PasswordChar = '*';
            this.txtAccountRightUserPassword.Size = new System.Drawing.Size(266, 20);
            this.txtAccountRightUserPassword.TabIndex = 24;
            // 
            // txtMYOBDeveloperKey
            // 
            this.txtMYOBDeveloperKey.Location = new System.Drawing.Point(174, 150);
            this.txtMYOBDeveloperKey.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.txtMYOBDeveloperKey.Name = "txtMYOBDeveloperKey";
            this.txtMYOBDeveloperKey.PasswordChar = '*';
            this.txtMYOBDeveloperKey.Size = new System.Drawing.Size(266, 20);
            this.txtMYOBDeveloperKey.TabIndex = 64;
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(446, 41);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(273, 16);
            this.label13.TabIndex = 26;
            this.label13.Text = "URL Address used to connect to the AccountRight API";
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(56, 153);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(115, 16);
            this.label16.TabIndex = 63;
            this.label16.Text = "MYOB Developer Key:";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(446, 69);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(293, 16);
            this.label9.TabIndex = 27;
            this.label9.Text = "Unique identifier of the company file within AccountRight";
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(446, 125);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(350, 16);
            this.label15.TabIndex = 62;
            this.label15.Text = "Password of the user within AccountRight to connect to the API with";
            // 
            // label28
            // 
            this.label28.AutoSize = true;
            this.label28.Location = new System.Drawing.Point(446, 97);
            this.label28.Name = "label28";
            this.label28.Size = new System.Drawing.Size(269, 16);
            this.label28.TabIndex = 28;
            this.label28.Text = "User within AccountRight to connect to the API with";
            // 
            // btnTestConnection
            // 
            this.btnTestConnection.Location = new System.Drawing.Point(594, 392);
            this.btnTestConnection.Name = "btnTestConnection";
            this.btnTestConnection.Size = new System.Drawing.Size(207, 23);
            this.btnTestConnection.TabIndex = 43;
            this.btnTestConnection.Text = "Test Connection";
            this.btnTestConnection.UseVisualStyleBackColor = true;
            this.btnTestConnection.Click += new System.EventHandler(this.btnTestConnection_Click);
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.label94);
            this.tabPage2.Controls.Add(this.txtTaxcodeTaxFreeUID);
            this.tabPage2.Controls.Add(this.label95);
            this.tabPage2.Controls.Add(this.label92);
            this.tabPage2.Controls.Add(this.label86);
            this.tabPage2.Controls.Add(this.txtOrderLineTextProductUID);
            this.tabPage2.Controls.Add(this.label93);
            this.tabPage2.Controls.Add(this.label87);
            this.tabPage2.Controls.Add(this.txtSalesOrderFreightSurchargeCode);
            this.tabPage2.Controls.Add(this.label84);
            this.tabPage2.Controls.Add(this.label80);
            this.tabPage2.Controls.Add(this.cmbSalesOrderImportSaleStatus);
            this.tabPage2.Controls.Add(this.label79);
            this.tabPage2.Controls.Add(this.label78);
            this.tabPage2.Controls.Add(this.label77);
            this.tabPage2.Controls.Add(this.label76);
            this.tabPage2.Controls.Add(this.label75);
            this.tabPage2.Controls.Add(this.label74);
            this.tabPage2.Controls.Add(this.label73);
            this.tabPage2.Controls.Add(this.label72);
            this.tabPage2.Controls.Add(this.label71);
            this.tabPage2.Controls.Add(this.txtSalesOrderEcommerceUserPrefix);
            this.tabPage2.Controls.Add(this.chkSalesOrderEcommerceUserCommentShow);
            this.tabPage2.Controls.Add(this.txtSalesOrderSalesRepPrefix);
            this.tabPage2.Controls.Add(this.chkSalesOrderSalesRepCommentShow);
            this.tabPage2.Controls.Add(this.label54);
            this.tabPage2.Controls.Add(this.txtOrderCommentPrefix);
            this.tabPage2.Controls.Add(this.label47);
            this.tabPage2.Controls.Add(this.label22);
            this.tabPage2.Controls.Add(this.label23);
            this.tabPage2.Controls.Add(this.label24);
            this.tabPage2.Controls.Add(this.cmbOrderDeliveryStatus);
            this.tabPage2.Controls.Add(this.txtOrderCategory);
            this.tabPage2.Controls.Add(this.chkUseWebOrderProdDesc);
            this.tabPage2.Controls.Add(this.label27);
            this.tabPage2.Controls.Add(this.label29);
            this.tabPage2.Controls.Add(this.label32);
            this.tabPage2.Location = new System.Drawing.Point(4, 25);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(813, 421);
            this.tabPage2.TabIndex = 0;
            this.tabPage2.Text = "Sales Order Import Settings";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // label94
            // 
            this.label94.AutoSize = true;
            this.label94.Location = new System.Drawing.Point(453, 314);
            this.label94.Name = "label94";
            this.label94.Size = new System.Drawing.Size(230, 16);
            this.label94.TabIndex = 141;
            this.label94.Text = "Internal UID of the taxcode that is tax free.";
            // 
            // txtTaxcodeTaxFreeUID
            // 
            this.txtTaxcodeTaxFreeUID.Location = new System.Drawing.Point(223, 311);
            this.txtTaxcodeTaxFreeUID.Name = "txtTaxcodeTaxFreeUID";
            this.txtTaxcodeTaxFreeUID.Size = new System.Drawing.Size(224, 20);
            this.txtTaxcodeTaxFreeUID.TabIndex = 140;
            // 
            // label95
            // 
            this.label95.AutoSize = true;
            this.label95.Location = new System.Drawing.Point(100, 314);
            this.label95.Name = "label95";
            this.label95.Size = new System.Drawing.Size(120, 16);
            this.label95.TabIndex = 139;
            this.label95.Text = "Tax Free Taxcode UID:";
            // 
            // label92
            // 
            this.label92.AutoSize = true;
            this.label92.Location = new System.Drawing.Point(453, 288);
            this.label92.Name = "label92";
            this.label92.Size = new System.Drawing.Size(346, 16);
            this.label92.TabIndex = 69;
            this.label92.Text = "For sales/purchase orders sets the product UID used for text lines.";
            // 
            // label86
            // 
            this.label86.AutoSize = true;
            this.label86.Location = new System.Drawing.Point(454, 262);
            this.label86.Name = "label86";
            this.label86.Size = new System.Drawing.Size(326, 16);
            this.label86.TabIndex = 138;
            this.label86.Text = "Set the code that matches order surcharges related to freight.";
            // 
            // txtOrderLineTextProductUID
            // 
            this.txtOrderLineTextProductUID.Location = new System.Drawing.Point(223, 285);
            this.txtOrderLineTextProductUID.Name = "txtOrderLineTextProductUID";
            this.txtOrderLineTextProductUID.Size = new System.Drawing.Size(224, 20);
            this.txtOrderLineTextProductUID.TabIndex = 68;
            // 
            // label93
            // 
            this.label93.AutoSize = true;
            this.label93.Location = new System.Drawing.Point(67, 288);
            this.label93.Name = "label93";
            this.label93.Size = new System.Drawing.Size(154, 16);
            this.label93.TabIndex = 67;
            this.label93.Text = "Order Text Line Product UID:";
            // 
            // label87
            // 
            this.label87.AutoSize = true;
            this.label87.Location = new System.Drawing.Point(29, 262);
            this.label87.Name = "label87";
            this.label87.Size = new System.Drawing.Size(191, 16);
            this.label87.TabIndex = 137;
            this.label87.Text = "Sales Order Freight Surcharge Code:";
            // 
            // txtSalesOrderFreightSurchargeCode
            // 
            this.txtSalesOrderFreightSurchargeCode.Location = new System.Drawing.Point(223, 259);
            this.txtSalesOrderFreightSurchargeCode.Name = "txtSalesOrderFreightSurchargeCode";
            this.txtSalesOrderFreightSurchargeCode.Size = new System.Drawing.Size(224, 20);
            this.txtSalesOrderFreightSurchargeCode.TabIndex = 136;
            // 
            // label84
            // 
            this.label84.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.label84.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(120)))), ((int)(((byte)(192)))), ((int)(((byte)(241)))));
            this.label84.Font = new System.Drawing.Font("Trebuchet MS", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label84.ForeColor = System.Drawing.Color.White;
            this.label84.Location = new System.Drawing.Point(4, 3);
            this.label84.Name = "label84";
            this.label84.Padding = new System.Windows.Forms.Padding(5, 6, 5, 6);
            this.label84.Size = new System.Drawing.Size(803, 31);
            this.label84.TabIndex = 135;
            this.label84.Text = "Configure the settings used to import sales orders into AccountRight.";
            // 
            // label80
            // 
            this.label80.AutoSize = true;
            this.label80.Location = new System.Drawing.Point(454, 232);
            this.label80.Name = "label80";
            this.label80.Size = new System.Drawing.Size(325, 16);
            this.label80.TabIndex = 134;
            this.label80.Text = "Set how sales orders are imported into AccountRight Premier as";
            // 
            // cmbSalesOrderImportSaleStatus
            // 
            this.cmbSalesOrderImportSaleStatus.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbSalesOrderImportSaleStatus.FormattingEnabled = true;
            this.cmbSalesOrderImportSaleStatus.Items.AddRange(new object[] {
            "Sales Order",
            "Invoice"});
            this.cmbSalesOrderImportSaleStatus.Location = new System.Drawing.Point(223, 229);
            this.cmbSalesOrderImportSaleStatus.Name = "cmbSalesOrderImportSaleStatus";
            this.cmbSalesOrderImportSaleStatus.Size = new System.Drawing.Size(224, 24);
            this.cmbSalesOrderImportSaleStatus.TabIndex = 133;
            // 
            // label79
            // 
            this.label79.AutoSize = true;
            this.label79.Location = new System.Drawing.Point(101, 232);
            this.label79.Name = "label79";
            this.label79.Size = new System.Drawing.Size(119, 16);
            this.label79.TabIndex = 132;
            this.label79.Text = "Import Sales Order As:";
            // 
            // label78
            // 
            this.label78.AutoSize = true;
            this.label78.Location = new System.Drawing.Point(454, 206);
            this.label78.Name = "label78";
            this.label78.Size = new System.Drawing.Size(286, 16);
            this.label78.TabIndex = 131;
            this.label78.Text = "Set text to prefix before the use rname in the comment";
            // 
            // label77
            // 
            this.label77.AutoSize = true;
            this.label77.Location = new System.Drawing.Point(453, 160);
            this.label77.Name = "label77";
            this.label77.Size = new System.Drawing.Size(347, 16);
            this.label77.TabIndex = 130;
            this.label77.Text = "Set text to prefix before sales representative name in the comment";
            // 
            // label76
            // 
            this.label76.AutoSize = true;
            this.label76.Location = new System.Drawing.Point(453, 183);
            this.label76.Name = "label76";
            this.label76.Size = new System.Drawing.Size(247, 16);
            this.label76.TabIndex = 129;
            this.label76.Text = "Tick to set the user name in the order comment";
            // 
            // label75
            // 
            this.label75.AutoSize = true;
            this.label75.Location = new System.Drawing.Point(453, 138);
            this.label75.Name = "label75";
            this.label75.Size = new System.Drawing.Size(328, 16);
            this.label75.TabIndex = 128;
            this.label75.Text = "Tick to set the sales representative name in the order comment";
            // 
            // label74
            // 
            this.label74.AutoSize = true;
            this.label74.Location = new System.Drawing.Point(49, 206);
            this.label74.Name = "label74";
            this.label74.Size = new System.Drawing.Size(171, 16);
            this.label74.TabIndex = 127;
            this.label74.Text = "User Name Comment Prefix Text:";
            // 
            // label73
            // 
            this.label73.AutoSize = true;
            this.label73.Location = new System.Drawing.Point(65, 184);
            this.label73.Name = "label73";
            this.label73.Size = new System.Drawing.Size(155, 16);
            this.label73.TabIndex = 126;
            this.label73.Text = "Show User Name In Comment:";
            // 
            // label72
            // 
            this.label72.AutoSize = true;
            this.label72.Location = new System.Drawing.Point(53, 160);
            this.label72.Name = "label72";
            this.label72.Size = new System.Drawing.Size(167, 16);
            this.label72.TabIndex = 125;
            this.label72.Text = "Sales Rep. Comment Prefix Text:";
            // 
            // label71
            // 
            this.label71.AutoSize = true;
            this.label71.Location = new System.Drawing.Point(69, 138);
            this.label71.Name = "label71";
            this.label71.Size = new System.Drawing.Size(151, 16);
            this.label71.TabIndex = 124;
            this.label71.Text = "Show Sales Rep. In Comment:";
            // 
            // txtSalesOrderEcommerceUserPrefix
            // 
            this.txtSalesOrderEcommerceUserPrefix.Location = new System.Drawing.Point(223, 203);
            this.txtSalesOrderEcommerceUserPrefix.Name = "txtSalesOrderEcommerceUserPrefix";
            this.txtSalesOrderEcommerceUserPrefix.Size = new System.Drawing.Size(224, 20);
            this.txtSalesOrderEcommerceUserPrefix.TabIndex = 123;
            // 
            // chkSalesOrderEcommerceUserCommentShow
            // 
            this.chkSalesOrderEcommerceUserCommentShow.AutoSize = true;
            this.chkSalesOrderEcommerceUserCommentShow.Location = new System.Drawing.Point(223, 183);
            this.chkSalesOrderEcommerceUserCommentShow.Name = "chkSalesOrderEcommerceUserCommentShow";
            this.chkSalesOrderEcommerceUserCommentShow.Size = new System.Drawing.Size(15, 14);
            this.chkSalesOrderEcommerceUserCommentShow.TabIndex = 122;
            this.chkSalesOrderEcommerceUserCommentShow.UseVisualStyleBackColor = true;
            // 
            // txtSalesOrderSalesRepPrefix
            // 
            this.txtSalesOrderSalesRepPrefix.Location = new System.Drawing.Point(223, 157);
            this.txtSalesOrderSalesRepPrefix.Name = "txtSalesOrderSalesRepPrefix";
            this.txtSalesOrderSalesRepPrefix.Size = new System.Drawing.Size(224, 20);
            this.txtSalesOrderSalesRepPrefix.TabIndex = 121;
            // 
            // chkSalesOrderSalesRepCommentShow
            // 
            this.chkSalesOrderSalesRepCommentShow.AutoSize = true;
            this.chkSalesOrderSalesRepCommentShow.Location = new System.Drawing.Point(223, 137);
            this.chkSalesOrderSalesRepCommentShow.Name = "chkSalesOrderSalesRepCommentShow";
            this.chkSalesOrderSalesRepCommentShow.Size = new System.Drawing.Size(15, 14);
            this.chkSalesOrderSalesRepCommentShow.TabIndex = 120;
            this.chkSalesOrderSalesRepCommentShow.UseVisualStyleBackColor = true;
            // 
            // label54
            // 
            this.label54.AutoSize = true;
            this.label54.Location = new System.Drawing.Point(453, 114);
            this.label54.Name = "label54";
            this.label54.Size = new System.Drawing.Size(223, 16);
            this.label54.TabIndex = 119;
            this.label54.Text = "Set text to prefix the order comment field.";
            // 
            // txtOrderCommentPrefix
            // 
            this.txtOrderCommentPrefix.Location = new System.Drawing.Point(223, 111);
            this.txtOrderCommentPrefix.Name = "txtOrderCommentPrefix";
            this.txtOrderCommentPrefix.Size = new System.Drawing.Size(224, 20);
            this.txtOrderCommentPrefix.TabIndex = 118;
            // 
            // label47
            // 
            this.label47.AutoSize = true;
            this.label47.Location = new System.Drawing.Point(72, 114);
            this.label47.Name = "label47";
            this.label47.Size = new System.Drawing.Size(148, 16);
            this.label47.TabIndex = 117;
            this.label47.Text = "Order Comment Prefix Text:";
            // 
            // label22
            // 
            this.label22.AutoSize = true;
            this.label22.Location = new System.Drawing.Point(99, 66);
            this.label22.Name = "label22";
            this.label22.Size = new System.Drawing.Size(121, 16);
            this.label22.TabIndex = 109;
            this.label22.Text = "Order Delivery Status:";
            // 
            // label23
            // 
            this.label23.AutoSize = true;
            this.label23.Location = new System.Drawing.Point(5, 92);
            this.label23.Name = "label23";
            this.label23.Size = new System.Drawing.Size(216, 16);
            this.label23.TabIndex = 110;
            this.label23.Text = "Use Order Product Description in Orders:";
            // 
            // label24
            // 
            this.label24.AutoSize = true;
            this.label24.Location = new System.Drawing.Point(128, 40);
            this.label24.Name = "label24";
            this.label24.Size = new System.Drawing.Size(92, 16);
            this.label24.TabIndex = 108;
            this.label24.Text = "Order Category:";
            // 
            // cmbOrderDeliveryStatus
            // 
            this.cmbOrderDeliveryStatus.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbOrderDeliveryStatus.FormattingEnabled = true;
            this.cmbOrderDeliveryStatus.Items.AddRange(new object[] {
            "To be printed",
            "To be emailed",
            "To be printed and emailed",
            "Already printed or sent"});
            this.cmbOrderDeliveryStatus.Location = new System.Drawing.Point(223, 63);
            this.cmbOrderDeliveryStatus.Name = "cmbOrderDeliveryStatus";
            this.cmbOrderDeliveryStatus.Size = new System.Drawing.Size(224, 24);
            this.cmbOrderDeliveryStatus.TabIndex = 111;
            // 
            // txtOrderCategory
            // 
            this.txtOrderCategory.Location = new System.Drawing.Point(223, 37);
            this.txtOrderCategory.Name = "txtOrderCategory";
            this.txtOrderCategory.Size = new System.Drawing.Size(224, 20);
            this.txtOrderCategory.TabIndex = 112;
            // 
            // chkUseWebOrderProdDesc
            // 
            this.chkUseWebOrderProdDesc.AutoSize = true;
            this.chkUseWebOrderProdDesc.Location = new System.Drawing.Point(223, 91);
            this.chkUseWebOrderProdDesc.Name = "chkUseWebOrderProdDesc";
            this.chkUseWebOrderProdDesc.Size = new System.Drawing.Size(15, 14);
            this.chkUseWebOrderProdDesc.TabIndex = 113;
            this.chkUseWebOrderProdDesc.UseVisualStyleBackColor = true;
            // 
            // label27
            // 
            this.label27.AutoSize = true;
            this.label27.Location = new System.Drawing.Point(453, 40);
            this.label27.Name = "label27";
            this.label27.Size = new System.Drawing.Size(312, 16);
            this.label27.TabIndex = 114;
            this.label27.Text = "GUID of the category to mark against imported sales orders.";
            // 
            // label29
            // 
            this.label29.AutoSize = true;
            this.label29.Location = new System.Drawing.Point(453, 90);
            this.label29.Name = "label29";
            this.label29.Size = new System.Drawing.Size(299, 16);
            this.label29.TabIndex = 115;
            this.label29.Text = "Use the product description field set against the product.";
            // 
            // label32
            // 
            this.label32.AutoSize = true;
            this.label32.Location = new System.Drawing.Point(453, 66);
            this.label32.Name = "label32";
            this.label32.Size = new System.Drawing.Size(203, 16);
            this.label32.TabIndex = 116;
            this.label32.Text = "Delivery Status marked for each order.";
            // 
            // tabPage4
            // 
            this.tabPage4.Controls.Add(this.label107);
            this.tabPage4.Controls.Add(this.label106);
            this.tabPage4.Controls.Add(this.cmbPaymentGLAccountDespositType);
            this.tabPage4.Controls.Add(this.label36);
            this.tabPage4.Controls.Add(this.txtOrderGLAccount);
            this.tabPage4.Controls.Add(this.label37);
            this.tabPage4.Controls.Add(this.label65);
            this.tabPage4.Controls.Add(this.label53);
            this.tabPage4.Controls.Add(this.txtPaymentPercentageLate);
            this.tabPage4.Controls.Add(this.label46);
            this.tabPage4.Controls.Add(this.label52);
            this.tabPage4.Controls.Add(this.label51);
            this.tabPage4.Controls.Add(this.label38);
            this.tabPage4.Controls.Add(this.label39);
            this.tabPage4.Controls.Add(this.label48);
            this.tabPage4.Controls.Add(this.txtPaymentEarlyDiscount);
            this.tabPage4.Controls.Add(this.txtPaymentBalanceDueDays);
            this.tabPage4.Controls.Add(this.txtPaymentDiscountDays);
            this.tabPage4.Controls.Add(this.cmbPaymentDueRule);
            this.tabPage4.Controls.Add(this.label40);
            this.tabPage4.Controls.Add(this.label44);
            this.tabPage4.Controls.Add(this.label43);
            this.tabPage4.Controls.Add(this.label41);
            this.tabPage4.Controls.Add(this.chkSetPaymentTerms);
            this.tabPage4.Controls.Add(this.label42);
            this.tabPage4.Controls.Add(this.label55);
            this.tabPage4.Controls.Add(this.label66);
            this.tabPage4.Controls.Add(this.chkOrdersDisplayTaxInc);
            this.tabPage4.Location = new System.Drawing.Point(4, 25);
            this.tabPage4.Name = "tabPage4";
            this.tabPage4.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage4.Size = new System.Drawing.Size(813, 421);
            this.tabPage4.TabIndex = 2;
            this.tabPage4.Text = "Sales Order Import Payment Settings";
            this.tabPage4.UseVisualStyleBackColor = true;
            // 
            // label36
            // 
            this.label36.AutoSize = true;
            this.label36.Location = new System.Drawing.Point(8, 50);
            this.label36.Name = "label36";
            this.label36.Size = new System.Drawing.Size(187, 16);
            this.label36.TabIndex = 113;
            this.label36.Text = "Order Payment Deposit GL Account:";
            // 
            // txtOrderGLAccount
            // 
            this.txtOrderGLAccount.Location = new System.Drawing.Point(197, 47);
            this.txtOrderGLAccount.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.txtOrderGLAccount.Name = "txtOrderGLAccount";
            this.txtOrderGLAccount.Size = new System.Drawing.Size(244, 20);
            this.txtOrderGLAccount.TabIndex = 114;
            // 
            // label37
            // 
            this.label37.AutoSize = true;
            this.label37.Location = new System.Drawing.Point(447, 50);
            this.label37.Name = "label37";
            this.label37.Size = new System.Drawing.Size(309, 16);
            this.label37.TabIndex = 115;
            this.label37.Text = "GUID of the GL account an payments will be marked against.";
            // 
            // label65
            // 
            this.label65.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.label65.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(120)))), ((int)(((byte)(192)))), ((int)(((byte)(241)))));
            this.label65.Font = new System.Drawing.Font("Trebuchet MS", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label65.ForeColor = System.Drawing.Color.White;
            this.label65.Location = new System.Drawing.Point(4, 3);
            this.label65.Name = "label65";
            this.label65.Padding = new System.Windows.Forms.Padding(5, 6, 5, 6);
            this.label65.Size = new System.Drawing.Size(803, 31);
            this.label65.TabIndex = 112;
            this.label65.Text = "Enter the payment settings set with each imported sales order in the MYOB Account Right";
            // 
            // label53
            // 
            this.label53.AutoSize = true;
            this.label53.Location = new System.Drawing.Point(447, 256);
            this.label53.Name = "label53";
            this.label53.Size = new System.Drawing.Size(331, 16);
            this.label53.TabIndex = 111;
            this.label53.Text = "Set the percentage charge added to the order for late payment.";
            // 
            // txtPaymentPercentageLate
            // 
            this.txtPaymentPercentageLate.Location = new System.Drawing.Point(197, 253);
            this.txtPaymentPercentageLate.Name = "txtPaymentPercentageLate";
            this.txtPaymentPercentageLate.Size = new System.Drawing.Size(75, 20);
            this.txtPaymentPercentageLate.TabIndex = 110;
            // 
            // label46
            // 
            this.label46.AutoSize = true;
            this.label46.Location = new System.Drawing.Point(3, 256);
            this.label46.Name = "label46";
            this.label46.Size = new System.Drawing.Size(192, 16);
            this.label46.TabIndex = 109;
            this.label46.Text = "% Monthly Change For Late Payment:";
            // 
            // label52
            // 
            this.label52.AutoSize = true;
            this.label52.Location = new System.Drawing.Point(447, 229);
            this.label52.Name = "label52";
            this.label52.Size = new System.Drawing.Size(316, 16);
            this.label52.TabIndex = 108;
            this.label52.Text = "Set the percentage taken off when an early payment is made.";
            // 
            // label51
            // 
            this.label51.AutoSize = true;
            this.label51.Location = new System.Drawing.Point(447, 203);
            this.label51.Name = "label51";
            this.label51.Size = new System.Drawing.Size(250, 16);
            this.label51.TabIndex = 107;
            this.label51.Text = "Set the number of days until the payment is due.";
            // 
            // label38
            // 
            this.label38.AutoSize = true;
            this.label38.Location = new System.Drawing.Point(447, 177);
            this.label38.Name = "label38";
            this.label38.Size = new System.Drawing.Size(320, 16);
            this.label38.TabIndex = 106;
            this.label38.Text = "Set the number of days that a payment discount can apply for.";
            // 
            // label39
            // 
            this.label39.AutoSize = true;
            this.label39.Location = new System.Drawing.Point(447, 150);
            this.label39.Name = "label39";
            this.label39.Size = new System.Drawing.Size(280, 16);
            this.label39.TabIndex = 105;
            this.label39.Text = "Set the rule that determines the due date of payment.";
            // 
            // label48
            // 
            this.label48.AutoSize = true;
            this.label48.Location = new System.Drawing.Point(447, 127);
            this.label48.Name = "label48";
            this.label48.Size = new System.Drawing.Size(350, 16);
            this.label48.TabIndex = 104;
            this.label48.Text = "Set if order payment terms are based off the account or fields below";
            // 
            // txtPaymentEarlyDiscount
            // 
            this.txtPaymentEarlyDiscount.Location = new System.Drawing.Point(197, 226);
            this.txtPaymentEarlyDiscount.Name = "txtPaymentEarlyDiscount";
            this.txtPaymentEarlyDiscount.Size = new System.Drawing.Size(75, 20);
            this.txtPaymentEarlyDiscount.TabIndex = 103;
            // 
            // txtPaymentBalanceDueDays
            // 
            this.txtPaymentBalanceDueDays.Location = new System.Drawing.Point(197, 200);
            this.txtPaymentBalanceDueDays.Name = "txtPaymentBalanceDueDays";
            this.txtPaymentBalanceDueDays.Size = new System.Drawing.Size(75, 20);
            this.txtPaymentBalanceDueDays.TabIndex = 102;
            // 
            // txtPaymentDiscountDays
            // 
            this.txtPaymentDiscountDays.Location = new System.Drawing.Point(197, 174);
            this.txtPaymentDiscountDays.Name = "txtPaymentDiscountDays";
            this.txtPaymentDiscountDays.Size = new System.Drawing.Size(75, 20);
            this.txtPaymentDiscountDays.TabIndex = 101;
            // 
            // cmbPaymentDueRule
            // 
            this.cmbPaymentDueRule.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbPaymentDueRule.FormattingEnabled = true;
            this.cmbPaymentDueRule.Items.AddRange(new object[] {
            "Cash On Delivery (COD)",
            "Prepaid",
            "In A Given # Of Days",
            "On A Day Of The Month",
            "# Of Days After End Of Month",
            "Day Of Month After End Of Month"});
            this.cmbPaymentDueRule.Location = new System.Drawing.Point(197, 147);
            this.cmbPaymentDueRule.Name = "cmbPaymentDueRule";
            this.cmbPaymentDueRule.Size = new System.Drawing.Size(244, 24);
            this.cmbPaymentDueRule.TabIndex = 100;
            // 
            // label40
            // 
            this.label40.AutoSize = true;
            this.label40.Location = new System.Drawing.Point(31, 229);
            this.label40.Name = "label40";
            this.label40.Size = new System.Drawing.Size(164, 16);
            this.label40.TabIndex = 99;
            this.label40.Text = "% Discount For Early Payments:";
            // 
            // label44
            // 
            this.label44.AutoSize = true;
            this.label44.Location = new System.Drawing.Point(65, 203);
            this.label44.Name = "label44";
            this.label44.Size = new System.Drawing.Size(129, 16);
            this.label44.TabIndex = 98;
            this.label44.Text = "Balance Due Days/Date:";
            // 
            // label43
            // 
            this.label43.AutoSize = true;
            this.label43.Location = new System.Drawing.Point(111, 177);
            this.label43.Name = "label43";
            this.label43.Size = new System.Drawing.Size(83, 16);
            this.label43.TabIndex = 97;
            this.label43.Text = "Discount Days:";
            // 
            // label41
            // 
            this.label41.AutoSize = true;
            this.label41.Location = new System.Drawing.Point(106, 150);
            this.label41.Name = "label41";
            this.label41.Size = new System.Drawing.Size(88, 16);
            this.label41.TabIndex = 96;
            this.label41.Text = "Payment Is Due:";
            // 
            // chkSetPaymentTerms
            // 
            this.chkSetPaymentTerms.AutoSize = true;
            this.chkSetPaymentTerms.Location = new System.Drawing.Point(197, 127);
            this.chkSetPaymentTerms.Name = "chkSetPaymentTerms";
            this.chkSetPaymentTerms.Size = new System.Drawing.Size(15, 14);
            this.chkSetPaymentTerms.TabIndex = 95;
            this.chkSetPaymentTerms.UseVisualStyleBackColor = true;
            // 
            // label42
            // 
            this.label42.AutoSize = true;
            this.label42.Location = new System.Drawing.Point(10, 127);
            this.label42.Name = "label42";
            this.label42.Size = new System.Drawing.Size(185, 16);
            this.label42.TabIndex = 94;
            this.label42.Text = "Set Payment Terms For Each Order:";
            // 
            // label55
            // 
            this.label55.AutoSize = true;
            this.label55.Location = new System.Drawing.Point(11, 104);
            this.label55.Name = "label55";
            this.label55.Size = new System.Drawing.Size(183, 16);
            this.label55.TabIndex = 91;
            this.label55.Text = "Import Order Pricing Tax Inclusive:";
            // 
            // label66
            // 
            this.label66.AutoSize = true;
            this.label66.Location = new System.Drawing.Point(447, 104);
            this.label66.Name = "label66";
            this.label66.Size = new System.Drawing.Size(246, 16);
            this.label66.TabIndex = 93;
            this.label66.Text = "Set if order pricing is imported as tax inclusive.";
            // 
            // chkOrdersDisplayTaxInc
            // 
            this.chkOrdersDisplayTaxInc.AutoSize = true;
            this.chkOrdersDisplayTaxInc.Location = new System.Drawing.Point(197, 104);
            this.chkOrdersDisplayTaxInc.Name = "chkOrdersDisplayTaxInc";
            this.chkOrdersDisplayTaxInc.Size = new System.Drawing.Size(15, 14);
            this.chkOrdersDisplayTaxInc.TabIndex = 92;
            this.chkOrdersDisplayTaxInc.UseVisualStyleBackColor = true;
            // 
            // tabPage3
            // 
            this.tabPage3.Controls.Add(this.label90);
            this.tabPage3.Controls.Add(this.label91);
            this.tabPage3.Controls.Add(this.chkPODisplayTaxInclusive);
            this.tabPage3.Controls.Add(this.label88);
            this.tabPage3.Controls.Add(this.label89);
            this.tabPage3.Controls.Add(this.txtPOFreightSurchargeCode);
            this.tabPage3.Controls.Add(this.label85);
            this.tabPage3.Controls.Add(this.label31);
            this.tabPage3.Controls.Add(this.cmbPOImportPurchaseStatus);
            this.tabPage3.Controls.Add(this.label45);
            this.tabPage3.Controls.Add(this.label56);
            this.tabPage3.Controls.Add(this.label57);
            this.tabPage3.Controls.Add(this.label58);
            this.tabPage3.Controls.Add(this.label59);
            this.tabPage3.Controls.Add(this.label60);
            this.tabPage3.Controls.Add(this.label61);
            this.tabPage3.Controls.Add(this.label62);
            this.tabPage3.Controls.Add(this.label63);
            this.tabPage3.Controls.Add(this.txtPOEcommerceUserPrefix);
            this.tabPage3.Controls.Add(this.chkPOEcommerceUserCommentShow);
            this.tabPage3.Controls.Add(this.txtPOPurchaserPrefix);
            this.tabPage3.Controls.Add(this.chkPOPurchaserCommentShow);
            this.tabPage3.Controls.Add(this.label64);
            this.tabPage3.Controls.Add(this.txtPODescriptionPrefix);
            this.tabPage3.Controls.Add(this.label67);
            this.tabPage3.Controls.Add(this.label68);
            this.tabPage3.Controls.Add(this.label69);
            this.tabPage3.Controls.Add(this.label70);
            this.tabPage3.Controls.Add(this.cmbPODeliveryStatus);
            this.tabPage3.Controls.Add(this.txtPOCategory);
            this.tabPage3.Controls.Add(this.chkPOUseOrderProductDesc);
            this.tabPage3.Controls.Add(this.label81);
            this.tabPage3.Controls.Add(this.label82);
            this.tabPage3.Controls.Add(this.label83);
            this.tabPage3.Location = new System.Drawing.Point(4, 25);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage3.Size = new System.Drawing.Size(813, 421);
            this.tabPage3.TabIndex = 3;
            this.tabPage3.Text = "Purchase Order Import Settings";
            this.tabPage3.UseVisualStyleBackColor = true;
            // 
            // label90
            // 
            this.label90.AutoSize = true;
            this.label90.Location = new System.Drawing.Point(35, 286);
            this.label90.Name = "label90";
            this.label90.Size = new System.Drawing.Size(183, 16);
            this.label90.TabIndex = 166;
            this.label90.Text = "Import Order Pricing Tax Inclusive:";
            // 
            // label91
            // 
            this.label91.AutoSize = true;
            this.label91.Location = new System.Drawing.Point(453, 286);
            this.label91.Name = "label91";
            this.label91.Size = new System.Drawing.Size(246, 16);
            this.label91.TabIndex = 168;
            this.label91.Text = "Set if order pricing is imported as tax inclusive.";
            // 
            // chkPODisplayTaxInclusive
            // 
            this.chkPODisplayTaxInclusive.AutoSize = true;
            this.chkPODisplayTaxInclusive.Location = new System.Drawing.Point(221, 286);
            this.chkPODisplayTaxInclusive.Name = "chkPODisplayTaxInclusive";
            this.chkPODisplayTaxInclusive.Size = new System.Drawing.Size(15, 14);
            this.chkPODisplayTaxInclusive.TabIndex = 167;
            this.chkPODisplayTaxInclusive.UseVisualStyleBackColor = true;
            // 
            // label88
            // 
            this.label88.AutoSize = true;
            this.label88.Location = new System.Drawing.Point(452, 263);
            this.label88.Name = "label88";
            this.label88.Size = new System.Drawing.Size(326, 16);
            this.label88.TabIndex = 165;
            this.label88.Text = "Set the code that matches order surcharges related to freight.";
            // 
            // label89
            // 
            this.label89.AutoSize = true;
            this.label89.Location = new System.Drawing.Point(5, 263);
            this.label89.Name = "label89";
            this.label89.Size = new System.Drawing.Size(213, 16);
            this.label89.TabIndex = 164;
            this.label89.Text = "Purchase Order Freight Surcharge Code:";
            // 
            // txtPOFreightSurchargeCode
            // 
            this.txtPOFreightSurchargeCode.Location = new System.Drawing.Point(221, 260);
            this.txtPOFreightSurchargeCode.Name = "txtPOFreightSurchargeCode";
            this.txtPOFreightSurchargeCode.Size = new System.Drawing.Size(224, 20);
            this.txtPOFreightSurchargeCode.TabIndex = 163;
            // 
            // label85
            // 
            this.label85.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.label85.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(120)))), ((int)(((byte)(192)))), ((int)(((byte)(241)))));
            this.label85.Font = new System.Drawing.Font("Trebuchet MS", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label85.ForeColor = System.Drawing.Color.White;
            this.label85.Location = new System.Drawing.Point(4, 3);
            this.label85.Name = "label85";
            this.label85.Padding = new System.Windows.Forms.Padding(5, 6, 5, 6);
            this.label85.Size = new System.Drawing.Size(803, 31);
            this.label85.TabIndex = 162;
            this.label85.Text = "Configure the settings used to import purchase orders into AccountRight.";
            // 
            // label31
            // 
            this.label31.AutoSize = true;
            this.label31.Location = new System.Drawing.Point(452, 233);
            this.label31.Name = "label31";
            this.label31.Size = new System.Drawing.Size(347, 16);
            this.label31.TabIndex = 161;
            this.label31.Text = "Set how purchase orders are imported into AccountRight Premier as";
            // 
            // cmbPOImportPurchaseStatus
            // 
            this.cmbPOImportPurchaseStatus.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbPOImportPurchaseStatus.FormattingEnabled = true;
            this.cmbPOImportPurchaseStatus.Items.AddRange(new object[] {
            "Purchase Order",
            "Bill"});
            this.cmbPOImportPurchaseStatus.Location = new System.Drawing.Point(221, 230);
            this.cmbPOImportPurchaseStatus.Name = "cmbPOImportPurchaseStatus";
            this.cmbPOImportPurchaseStatus.Size = new System.Drawing.Size(224, 24);
            this.cmbPOImportPurchaseStatus.TabIndex = 160;
            // 
            // label45
            // 
            this.label45.AutoSize = true;
            this.label45.Location = new System.Drawing.Point(77, 233);
            this.label45.Name = "label45";
            this.label45.Size = new System.Drawing.Size(141, 16);
            this.label45.TabIndex = 159;
            this.label45.Text = "Import Purchase Order As:";
            // 
            // label56
            // 
            this.label56.AutoSize = true;
            this.label56.Location = new System.Drawing.Point(452, 207);
            this.label56.Name = "label56";
            this.label56.Size = new System.Drawing.Size(286, 16);
            this.label56.TabIndex = 158;
            this.label56.Text = "Set text to prefix before the use rname in the comment";
            // 
            // label57
            // 
            this.label57.AutoSize = true;
            this.label57.Location = new System.Drawing.Point(451, 161);
            this.label57.Name = "label57";
            this.label57.Size = new System.Drawing.Size(295, 16);
            this.label57.TabIndex = 157;
            this.label57.Text = "Set text to prefix before purchaser name in the comment";
            // 
            // label58
            // 
            this.label58.AutoSize = true;
            this.label58.Location = new System.Drawing.Point(451, 184);
            this.label58.Name = "label58";
            this.label58.Size = new System.Drawing.Size(247, 16);
            this.label58.TabIndex = 156;
            this.label58.Text = "Tick to set the user name in the order comment";
            // 
            // label59
            // 
            this.label59.AutoSize = true;
            this.label59.Location = new System.Drawing.Point(451, 139);
            this.label59.Name = "label59";
            this.label59.Size = new System.Drawing.Size(276, 16);
            this.label59.TabIndex = 155;
            this.label59.Text = "Tick to set the purchaser name in the order comment";
            // 
            // label60
            // 
            this.label60.AutoSize = true;
            this.label60.Location = new System.Drawing.Point(47, 207);
            this.label60.Name = "label60";
            this.label60.Size = new System.Drawing.Size(171, 16);
            this.label60.TabIndex = 154;
            this.label60.Text = "User Name Comment Prefix Text:";
            // 
            // label61
            // 
            this.label61.AutoSize = true;
            this.label61.Location = new System.Drawing.Point(63, 185);
            this.label61.Name = "label61";
            this.label61.Size = new System.Drawing.Size(155, 16);
            this.label61.TabIndex = 153;
            this.label61.Text = "Show User Name In Comment:";
            // 
            // label62
            // 
            this.label62.AutoSize = true;
            this.label62.Location = new System.Drawing.Point(49, 161);
            this.label62.Name = "label62";
            this.label62.Size = new System.Drawing.Size(169, 16);
            this.label62.TabIndex = 152;
            this.label62.Text = "Purchaser Comment Prefix Text:";
            // 
            // label63
            // 
            this.label63.AutoSize = true;
            this.label63.Location = new System.Drawing.Point(67, 139);
            this.label63.Name = "label63";
            this.label63.Size = new System.Drawing.Size(153, 16);
            this.label63.TabIndex = 151;
            this.label63.Text = "Show Purchaser In Comment:";
            // 
            // txtPOEcommerceUserPrefix
            // 
            this.txtPOEcommerceUserPrefix.Location = new System.Drawing.Point(221, 204);
            this.txtPOEcommerceUserPrefix.Name = "txtPOEcommerceUserPrefix";
            this.txtPOEcommerceUserPrefix.Size = new System.Drawing.Size(224, 20);
            this.txtPOEcommerceUserPrefix.TabIndex = 150;
            // 
            // chkPOEcommerceUserCommentShow
            // 
            this.chkPOEcommerceUserCommentShow.AutoSize = true;
            this.chkPOEcommerceUserCommentShow.Location = new System.Drawing.Point(221, 184);
            this.chkPOEcommerceUserCommentShow.Name = "chkPOEcommerceUserCommentShow";
            this.chkPOEcommerceUserCommentShow.Size = new System.Drawing.Size(15, 14);
            this.chkPOEcommerceUserCommentShow.TabIndex = 149;
            this.chkPOEcommerceUserCommentShow.UseVisualStyleBackColor = true;
            // 
            // txtPOPurchaserPrefix
            // 
            this.txtPOPurchaserPrefix.Location = new System.Drawing.Point(221, 158);
            this.txtPOPurchaserPrefix.Name = "txtPOPurchaserPrefix";
            this.txtPOPurchaserPrefix.Size = new System.Drawing.Size(224, 20);
            this.txtPOPurchaserPrefix.TabIndex = 148;
            // 
            // chkPOPurchaserCommentShow
            // 
            this.chkPOPurchaserCommentShow.AutoSize = true;
            this.chkPOPurchaserCommentShow.Location = new System.Drawing.Point(221, 138);
            this.chkPOPurchaserCommentShow.Name = "chkPOPurchaserCommentShow";
            this.chkPOPurchaserCommentShow.Size = new System.Drawing.Size(15, 14);
            this.chkPOPurchaserCommentShow.TabIndex = 147;
            this.chkPOPurchaserCommentShow.UseVisualStyleBackColor = true;
            // 
            // label64
            // 
            this.label64.AutoSize = true;
            this.label64.Location = new System.Drawing.Point(451, 115);
            this.label64.Name = "label64";
            this.label64.Size = new System.Drawing.Size(223, 16);
            this.label64.TabIndex = 146;
            this.label64.Text = "Set text to prefix the order comment field.";
            // 
            // txtPODescriptionPrefix
            // 
            this.txtPODescriptionPrefix.Location = new System.Drawing.Point(221, 112);
            this.txtPODescriptionPrefix.Name = "txtPODescriptionPrefix";
            this.txtPODescriptionPrefix.Size = new System.Drawing.Size(224, 20);
            this.txtPODescriptionPrefix.TabIndex = 145;
            // 
            // label67
            // 
            this.label67.AutoSize = true;
            this.label67.Location = new System.Drawing.Point(70, 115);
            this.label67.Name = "label67";
            this.label67.Size = new System.Drawing.Size(148, 16);
            this.label67.TabIndex = 144;
            this.label67.Text = "Order Comment Prefix Text:";
            // 
            // label68
            // 
            this.label68.AutoSize = true;
            this.label68.Location = new System.Drawing.Point(97, 67);
            this.label68.Name = "label68";
            this.label68.Size = new System.Drawing.Size(121, 16);
            this.label68.TabIndex = 136;
            this.label68.Text = "Order Delivery Status:";
            // 
            // label69
            // 
            this.label69.AutoSize = true;
            this.label69.Location = new System.Drawing.Point(3, 93);
            this.label69.Name = "label69";
            this.label69.Size = new System.Drawing.Size(216, 16);
            this.label69.TabIndex = 137;
            this.label69.Text = "Use Order Product Description in Orders:";
            // 
            // label70
            // 
            this.label70.AutoSize = true;
            this.label70.Location = new System.Drawing.Point(126, 41);
            this.label70.Name = "label70";
            this.label70.Size = new System.Drawing.Size(92, 16);
            this.label70.TabIndex = 135;
            this.label70.Text = "Order Category:";
            // 
            // cmbPODeliveryStatus
            // 
            this.cmbPODeliveryStatus.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbPODeliveryStatus.FormattingEnabled = true;
            this.cmbPODeliveryStatus.Items.AddRange(new object[] {
            "To be printed",
            "To be emailed",
            "To be printed and emailed",
            "Already printed or sent"});
            this.cmbPODeliveryStatus.Location = new System.Drawing.Point(221, 64);
            this.cmbPODeliveryStatus.Name = "cmbPODeliveryStatus";
            this.cmbPODeliveryStatus.Size = new System.Drawing.Size(224, 24);
            this.cmbPODeliveryStatus.TabIndex = 138;
            // 
            // txtPOCategory
            // 
            this.txtPOCategory.Location = new System.Drawing.Point(221, 38);
            this.txtPOCategory.Name = "txtPOCategory";
            this.txtPOCategory.Size = new System.Drawing.Size(224, 20);
            this.txtPOCategory.TabIndex = 139;
            // 
            // chkPOUseOrderProductDesc
            // 
            this.chkPOUseOrderProductDesc.AutoSize = true;
            this.chkPOUseOrderProductDesc.Location = new System.Drawing.Point(221, 92);
            this.chkPOUseOrderProductDesc.Name = "chkPOUseOrderProductDesc";
            this.chkPOUseOrderProductDesc.Size = new System.Drawing.Size(15, 14);
            this.chkPOUseOrderProductDesc.TabIndex = 140;
            this.chkPOUseOrderProductDesc.UseVisualStyleBackColor = true;
            // 
            // label81
            // 
            this.label81.AutoSize = true;
            this.label81.Location = new System.Drawing.Point(451, 41);
            this.label81.Name = "label81";
            this.label81.Size = new System.Drawing.Size(334, 16);
            this.label81.TabIndex = 141;
            this.label81.Text = "GUID of the category to mark against imported purchase orders.";
            // 
            // label82
            // 
            this.label82.AutoSize = true;
            this.label82.Location = new System.Drawing.Point(451, 91);
            this.label82.Name = "label82";
            this.label82.Size = new System.Drawing.Size(299, 16);
            this.label82.TabIndex = 142;
            this.label82.Text = "Use the product description field set against the product.";
            // 
            // label83
            // 
            this.label83.AutoSize = true;
            this.label83.Location = new System.Drawing.Point(451, 67);
            this.label83.Name = "label83";
            this.label83.Size = new System.Drawing.Size(203, 16);
            this.label83.TabIndex = 143;
            this.label83.Text = "Delivery Status marked for each order.";
            // 
            // btnUpdateGeneralSettings
            // 
            this.btnUpdateGeneralSettings.Location = new System.Drawing.Point(335, 464);
            this.btnUpdateGeneralSettings.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.btnUpdateGeneralSettings.Name = "btnUpdateGeneralSettings";
            this.btnUpdateGeneralSettings.Size = new System.Drawing.Size(115, 23);
            this.btnUpdateGeneralSettings.TabIndex = 13;
            this.btnUpdateGeneralSettings.Text = "Update";
            this.btnUpdateGeneralSettings.UseVisualStyleBackColor = true;
            this.btnUpdateGeneralSettings.Click += new System.EventHandler(this.btnUpdateGeneralSettings_Click);
            // 
            // tabExports
            // 
            this.tabExports.Controls.Add(this.tbcExports);
            this.tabExports.Controls.Add(this.label25);
            this.tabExports.Controls.Add(this.cmbExportType);
            this.tabExports.Controls.Add(this.label2);
            this.tabExports.Location = new System.Drawing.Point(4, 25);
            this.tabExports.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.tabExports.Name = "tabExports";
            this.tabExports.Size = new System.Drawing.Size(833, 664);
            this.tabExports.TabIndex = 2;
            this.tabExports.Text = "Data Exports";
            this.tabExports.UseVisualStyleBackColor = true;
            this.tabExports.Enter += new System.EventHandler(this.tabExports_Enter);
            // 
            // tbcExports
            // 
            this.tbcExports.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.tbcExports.Controls.Add(this.tabPage13);
            this.tbcExports.Controls.Add(this.tabPage14);
            this.tbcExports.Controls.Add(this.tabPage15);
            this.tbcExports.Location = new System.Drawing.Point(12, 106);
            this.tbcExports.Name = "tbcExports";
            this.tbcExports.SelectedIndex = 0;
            this.tbcExports.Size = new System.Drawing.Size(809, 555);
            this.tbcExports.TabIndex = 14;
            // 
            // tabPage13
            // 
            this.tabPage13.Controls.Add(this.groupBox2);
            this.tabPage13.Location = new System.Drawing.Point(4, 25);
            this.tabPage13.Name = "tabPage13";
            this.tabPage13.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage13.Size = new System.Drawing.Size(801, 526);
            this.tabPage13.TabIndex = 0;
            this.tabPage13.Text = "Settings";
            this.tabPage13.UseVisualStyleBackColor = true;
            // 
            // groupBox2
            // 
            this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox2.Controls.Add(this.label49);
            this.groupBox2.Controls.Add(this.txtDataExportSourceURILocation);
            this.groupBox2.Controls.Add(this.label50);
            this.groupBox2.Controls.Add(this.rtbDBTableJoins);
            this.groupBox2.Controls.Add(this.label30);
            this.groupBox2.Controls.Add(this.btnUpdateExportSettings);
            this.groupBox2.Controls.Add(this.rtbDBConditions);
            this.groupBox2.Controls.Add(this.label26);
            this.groupBox2.Controls.Add(this.txtExportDBTable);
            this.groupBox2.Controls.Add(this.label8);
            this.groupBox2.Controls.Add(this.label7);
            this.groupBox2.Location = new System.Drawing.Point(6, 7);
            this.groupBox2.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Padding = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.groupBox2.Size = new System.Drawing.Size(786, 515);
            this.groupBox2.TabIndex = 11;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Export Settings";
            // 
            // label49
            // 
            this.label49.AutoSize = true;
            this.label49.Location = new System.Drawing.Point(132, 89);
            this.label49.Name = "label49";
            this.label49.Size = new System.Drawing.Size(380, 16);
            this.label49.TabIndex = 26;
            this.label49.Text = "Set the URL that is used in the HTTP request to obtain the data to export.";
            // 
            // txtDataExportSourceURILocation
            // 
            this.txtDataExportSourceURILocation.Location = new System.Drawing.Point(135, 65);
            this.txtDataExportSourceURILocation.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.txtDataExportSourceURILocation.Name = "txtDataExportSourceURILocation";
            this.txtDataExportSourceURILocation.Size = new System.Drawing.Size(645, 20);
            this.txtDataExportSourceURILocation.TabIndex = 24;
            // 
            // label50
            // 
            this.label50.AutoSize = true;
            this.label50.Location = new System.Drawing.Point(37, 68);
            this.label50.Name = "label50";
            this.label50.Size = new System.Drawing.Size(95, 16);
            this.label50.TabIndex = 23;
            this.label50.Text = "Data Export URL:";
            // 
            // rtbDBTableJoins
            // 
            this.rtbDBTableJoins.Location = new System.Drawing.Point(135, 199);
            this.rtbDBTableJoins.Name = "rtbDBTableJoins";
            this.rtbDBTableJoins.Size = new System.Drawing.Size(634, 124);
            this.rtbDBTableJoins.TabIndex = 21;
            this.rtbDBTableJoins.Text = "";
            this.rtbDBTableJoins.Visible = false;
            // 
            // label30
            // 
            this.label30.AutoSize = true;
            this.label30.Location = new System.Drawing.Point(15, 207);
            this.label30.Name = "label30";
            this.label30.Size = new System.Drawing.Size(115, 16);
            this.label30.TabIndex = 20;
            this.label30.Text = "Database Table Joins:";
            this.label30.Visible = false;
            // 
            // btnUpdateExportSettings
            // 
            this.btnUpdateExportSettings.Location = new System.Drawing.Point(135, 136);
            this.btnUpdateExportSettings.Name = "btnUpdateExportSettings";
            this.btnUpdateExportSettings.Size = new System.Drawing.Size(83, 23);
            this.btnUpdateExportSettings.TabIndex = 19;
            this.btnUpdateExportSettings.Text = "Save Settings";
            this.btnUpdateExportSettings.UseVisualStyleBackColor = true;
            this.btnUpdateExportSettings.Click += new System.EventHandler(this.btnUpdateExportSettings_Click);
            // 
            // rtbDBConditions
            // 
            this.rtbDBConditions.Location = new System.Drawing.Point(135, 329);
            this.rtbDBConditions.Name = "rtbDBConditions";
            this.rtbDBConditions.Size = new System.Drawing.Size(634, 132);
            this.rtbDBConditions.TabIndex = 18;
            this.rtbDBConditions.Text = "";
            this.rtbDBConditions.Visible = false;
            // 
            // label26
            // 
            this.label26.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.label26.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(120)))), ((int)(((byte)(192)))), ((int)(((byte)(241)))));
            this.label26.Font = new System.Drawing.Font("Trebuchet MS", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label26.ForeColor = System.Drawing.Color.White;
            this.label26.Location = new System.Drawing.Point(6, 17);
            this.label26.Name = "label26";
            this.label26.Padding = new System.Windows.Forms.Padding(5, 6, 5, 6);
            this.label26.Size = new System.Drawing.Size(774, 27);
            this.label26.TabIndex = 16;
            this.label26.Text = "Configure settings for the selected export. Set the data table to export from and conditions on getting the data.";
            // 
            // txtExportDBTable
            // 
            this.txtExportDBTable.Location = new System.Drawing.Point(135, 109);
            this.txtExportDBTable.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.txtExportDBTable.Name = "txtExportDBTable";
            this.txtExportDBTable.Size = new System.Drawing.Size(645, 20);
            this.txtExportDBTable.TabIndex = 13;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(24, 329);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(105, 16);
            this.label8.TabIndex = 9;
            this.label8.Text = "Custom Conditions:";
            this.label8.Visible = false;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(13, 112);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(119, 16);
            this.label7.TabIndex = 7;
            this.label7.Text = "JSON Record Set Path:";
            // 
            // tabPage14
            // 
            this.tabPage14.Controls.Add(this.groupBox3);
            this.tabPage14.Location = new System.Drawing.Point(4, 25);
            this.tabPage14.Name = "tabPage14";
            this.tabPage14.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage14.Size = new System.Drawing.Size(801, 526);
            this.tabPage14.TabIndex = 1;
            this.tabPage14.Text = "Data Fields";
            this.tabPage14.UseVisualStyleBackColor = true;
            // 
            // groupBox3
            // 
            this.groupBox3.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox3.Controls.Add(this.btnExportTestQuery);
            this.groupBox3.Controls.Add(this.btnReloadDBFields);
            this.groupBox3.Controls.Add(this.chkExportShowTechDataFields);
            this.groupBox3.Controls.Add(this.label12);
            this.groupBox3.Controls.Add(this.dgvExportDataFields);
            this.groupBox3.Location = new System.Drawing.Point(6, 7);
            this.groupBox3.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Padding = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.groupBox3.Size = new System.Drawing.Size(789, 515);
            this.groupBox3.TabIndex = 12;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Export Data Fields:";
            // 
            // btnExportTestQuery
            // 
            this.btnExportTestQuery.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnExportTestQuery.Location = new System.Drawing.Point(549, 485);
            this.btnExportTestQuery.Name = "btnExportTestQuery";
            this.btnExportTestQuery.Size = new System.Drawing.Size(117, 23);
            this.btnExportTestQuery.TabIndex = 17;
            this.btnExportTestQuery.Text = "Test Export Query";
            this.btnExportTestQuery.UseVisualStyleBackColor = true;
            this.btnExportTestQuery.Click += new System.EventHandler(this.btnExportTestQuery_Click);
            // 
            // btnReloadDBFields
            // 
            this.btnReloadDBFields.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnReloadDBFields.Location = new System.Drawing.Point(672, 485);
            this.btnReloadDBFields.Name = "btnReloadDBFields";
            this.btnReloadDBFields.Size = new System.Drawing.Size(111, 23);
            this.btnReloadDBFields.TabIndex = 16;
            this.btnReloadDBFields.Text = "Reload Data Fields";
            this.btnReloadDBFields.UseVisualStyleBackColor = true;
            this.btnReloadDBFields.Click += new System.EventHandler(this.btnReloadDBFields_Click);
            // 
            // chkExportShowTechDataFields
            // 
            this.chkExportShowTechDataFields.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.chkExportShowTechDataFields.AutoSize = true;
            this.chkExportShowTechDataFields.BackColor = System.Drawing.Color.Transparent;
            this.chkExportShowTechDataFields.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.chkExportShowTechDataFields.Location = new System.Drawing.Point(6, 487);
            this.chkExportShowTechDataFields.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.chkExportShowTechDataFields.Name = "chkExportShowTechDataFields";
            this.chkExportShowTechDataFields.Size = new System.Drawing.Size(144, 20);
            this.chkExportShowTechDataFields.TabIndex = 1;
            this.chkExportShowTechDataFields.Text = "Display technical fields:";
            this.chkExportShowTechDataFields.UseVisualStyleBackColor = false;
            this.chkExportShowTechDataFields.CheckedChanged += new System.EventHandler(this.chkExportShowTechDataFields_CheckedChanged);
            // 
            // label12
            // 
            this.label12.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.label12.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(120)))), ((int)(((byte)(192)))), ((int)(((byte)(241)))));
            this.label12.Font = new System.Drawing.Font("Trebuchet MS", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label12.ForeColor = System.Drawing.Color.White;
            this.label12.Location = new System.Drawing.Point(6, 17);
            this.label12.Name = "label12";
            this.label12.Padding = new System.Windows.Forms.Padding(5, 6, 5, 6);
            this.label12.Size = new System.Drawing.Size(777, 28);
            this.label12.TabIndex = 15;
            this.label12.Text = "Map the data fields in Welbedex's WMS to data fields in the Ecommerce system.";
            // 
            // dgvExportDataFields
            // 
            this.dgvExportDataFields.AllowUserToAddRows = false;
            this.dgvExportDataFields.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.dgvExportDataFields.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dgvExportDataFields.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvExportDataFields.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ConnectorExportField_id,
            this.Column7,
            this.Column2,
            this.Column6,
            this.Column1,
            this.Column5,
            this.Column3,
            this.Column4});
            this.dgvExportDataFields.Location = new System.Drawing.Point(6, 61);
            this.dgvExportDataFields.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.dgvExportDataFields.Name = "dgvExportDataFields";
            this.dgvExportDataFields.Size = new System.Drawing.Size(777, 417);
            this.dgvExportDataFields.TabIndex = 0;
            this.dgvExportDataFields.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvExportDataFields_CellContentClick);
            this.dgvExportDataFields.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvExportDataFields_CellValueChanged);
            this.dgvExportDataFields.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dgvExportDataFields_KeyDown);
            // 
            // ConnectorExportField_id
            // 
            this.ConnectorExportField_id.HeaderText = "ConnectorExportField_id";
            this.ConnectorExportField_id.Name = "ConnectorExportField_id";
            this.ConnectorExportField_id.ReadOnly = true;
            this.ConnectorExportField_id.Visible = false;
            // 
            // Column7
            // 
            this.Column7.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.Column7.FillWeight = 35F;
            this.Column7.HeaderText = "Active";
            this.Column7.Name = "Column7";
            this.Column7.Width = 60;
            // 
            // Column2
            // 
            this.Column2.FillWeight = 87.05584F;
            this.Column2.HeaderText = "ESD Field Label";
            this.Column2.Name = "Column2";
            this.Column2.ReadOnly = true;
            // 
            // Column6
            // 
            this.Column6.FillWeight = 87.05584F;
            this.Column6.HeaderText = "ESD Field";
            this.Column6.Name = "Column6";
            this.Column6.Visible = false;
            // 
            // Column1
            // 
            this.Column1.FillWeight = 87.05584F;
            this.Column1.HeaderText = "AccountRight Field Label";
            this.Column1.Name = "Column1";
            this.Column1.ReadOnly = true;
            // 
            // Column5
            // 
            this.Column5.FillWeight = 87.05584F;
            this.Column5.HeaderText = "AccountRight Field";
            this.Column5.Name = "Column5";
            this.Column5.Visible = false;
            // 
            // Column3
            // 
            this.Column3.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.Column3.FillWeight = 70F;
            this.Column3.HeaderText = "Set Custom Field";
            this.Column3.Name = "Column3";
            this.Column3.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.Column3.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.Column3.Width = 120;
            // 
            // Column4
            // 
            this.Column4.FillWeight = 87.05584F;
            this.Column4.HeaderText = "Custom Data Field Definition";
            this.Column4.Name = "Column4";
            this.Column4.Visible = false;
            // 
            // tabPage15
            // 
            this.tabPage15.Controls.Add(this.groupBox1);
            this.tabPage15.Location = new System.Drawing.Point(4, 25);
            this.tabPage15.Name = "tabPage15";
            this.tabPage15.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage15.Size = new System.Drawing.Size(801, 526);
            this.tabPage15.TabIndex = 2;
            this.tabPage15.Text = "Intervals";
            this.tabPage15.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.label35);
            this.groupBox1.Controls.Add(this.label34);
            this.groupBox1.Controls.Add(this.label33);
            this.groupBox1.Controls.Add(this.btnDBExportInterval);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.label11);
            this.groupBox1.Controls.Add(this.txtExportIntervalSize);
            this.groupBox1.Controls.Add(this.cmbExportIntervalDataType);
            this.groupBox1.Controls.Add(this.txtExportIntervalDataField);
            this.groupBox1.Controls.Add(this.txtExportIntervalDataTable);
            this.groupBox1.Controls.Add(this.chkExportUseDataIntervals);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.label6);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Location = new System.Drawing.Point(6, 7);
            this.groupBox1.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.groupBox1.Size = new System.Drawing.Size(789, 515);
            this.groupBox1.TabIndex = 8;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Data Interval Settings:";
            // 
            // label35
            // 
            this.label35.AutoSize = true;
            this.label35.Location = new System.Drawing.Point(377, 162);
            this.label35.Name = "label35";
            this.label35.Size = new System.Drawing.Size(216, 16);
            this.label35.TabIndex = 18;
            this.label35.Text = "The data type stored in the interval field.";
            // 
            // label34
            // 
            this.label34.AutoSize = true;
            this.label34.Location = new System.Drawing.Point(377, 134);
            this.label34.Name = "label34";
            this.label34.Size = new System.Drawing.Size(368, 16);
            this.label34.TabIndex = 17;
            this.label34.Text = "Database table field to split up intervals by. It should hold unique values.";
            // 
            // label33
            // 
            this.label33.AutoSize = true;
            this.label33.Location = new System.Drawing.Point(377, 106);
            this.label33.Name = "label33";
            this.label33.Size = new System.Drawing.Size(292, 16);
            this.label33.TabIndex = 16;
            this.label33.Text = "Typically the same interval as the source database table.";
            // 
            // btnDBExportInterval
            // 
            this.btnDBExportInterval.Location = new System.Drawing.Point(146, 218);
            this.btnDBExportInterval.Name = "btnDBExportInterval";
            this.btnDBExportInterval.Size = new System.Drawing.Size(75, 23);
            this.btnDBExportInterval.TabIndex = 15;
            this.btnDBExportInterval.Text = "Update";
            this.btnDBExportInterval.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(120)))), ((int)(((byte)(192)))), ((int)(((byte)(241)))));
            this.label1.Font = new System.Drawing.Font("Trebuchet MS", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = System.Drawing.Color.White;
            this.label1.Location = new System.Drawing.Point(6, 17);
            this.label1.Name = "label1";
            this.label1.Padding = new System.Windows.Forms.Padding(5, 6, 5, 6);
            this.label1.Size = new System.Drawing.Size(777, 29);
            this.label1.TabIndex = 14;
            this.label1.Text = "Exports can be broken up into intervals to ensure that the data can be copied across in smaller chunks. This is useful for systems with large data.";
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(269, 191);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(354, 16);
            this.label11.TabIndex = 12;
            this.label11.Text = "Records per interval. The amount of records retrived in one interval.";
            // 
            // txtExportIntervalSize
            // 
            this.txtExportIntervalSize.Location = new System.Drawing.Point(146, 191);
            this.txtExportIntervalSize.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.txtExportIntervalSize.Name = "txtExportIntervalSize";
            this.txtExportIntervalSize.Size = new System.Drawing.Size(117, 20);
            this.txtExportIntervalSize.TabIndex = 11;
            // 
            // cmbExportIntervalDataType
            // 
            this.cmbExportIntervalDataType.FormattingEnabled = true;
            this.cmbExportIntervalDataType.Location = new System.Drawing.Point(146, 159);
            this.cmbExportIntervalDataType.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.cmbExportIntervalDataType.Name = "cmbExportIntervalDataType";
            this.cmbExportIntervalDataType.Size = new System.Drawing.Size(225, 24);
            this.cmbExportIntervalDataType.TabIndex = 10;
            // 
            // txtExportIntervalDataField
            // 
            this.txtExportIntervalDataField.Location = new System.Drawing.Point(146, 131);
            this.txtExportIntervalDataField.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.txtExportIntervalDataField.Name = "txtExportIntervalDataField";
            this.txtExportIntervalDataField.Size = new System.Drawing.Size(225, 20);
            this.txtExportIntervalDataField.TabIndex = 9;
            // 
            // txtExportIntervalDataTable
            // 
            this.txtExportIntervalDataTable.Location = new System.Drawing.Point(146, 103);
            this.txtExportIntervalDataTable.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.txtExportIntervalDataTable.Name = "txtExportIntervalDataTable";
            this.txtExportIntervalDataTable.Size = new System.Drawing.Size(225, 20);
            this.txtExportIntervalDataTable.TabIndex = 8;
            // 
            // chkExportUseDataIntervals
            // 
            this.chkExportUseDataIntervals.AutoSize = true;
            this.chkExportUseDataIntervals.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.chkExportUseDataIntervals.Location = new System.Drawing.Point(41, 78);
            this.chkExportUseDataIntervals.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.chkExportUseDataIntervals.Name = "chkExportUseDataIntervals";
            this.chkExportUseDataIntervals.Size = new System.Drawing.Size(124, 20);
            this.chkExportUseDataIntervals.TabIndex = 7;
            this.chkExportUseDataIntervals.Text = "Use Data Intervals:";
            this.chkExportUseDataIntervals.UseVisualStyleBackColor = true;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(14, 134);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(130, 16);
            this.label3.TabIndex = 3;
            this.label3.Text = "Interval Datatable Field:";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(14, 106);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(130, 16);
            this.label6.TabIndex = 6;
            this.label6.Text = "Interval Database Table:";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(69, 191);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(75, 16);
            this.label5.TabIndex = 5;
            this.label5.Text = "Interval Size:";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(38, 162);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(105, 16);
            this.label4.TabIndex = 4;
            this.label4.Text = "Interval Data Type:";
            // 
            // label25
            // 
            this.label25.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.label25.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(120)))), ((int)(((byte)(192)))), ((int)(((byte)(241)))));
            this.label25.Font = new System.Drawing.Font("Trebuchet MS", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label25.ForeColor = System.Drawing.Color.White;
            this.label25.Location = new System.Drawing.Point(9, 9);
            this.label25.Name = "label25";
            this.label25.Padding = new System.Windows.Forms.Padding(5, 6, 5, 6);
            this.label25.Size = new System.Drawing.Size(812, 46);
            this.label25.TabIndex = 13;
            this.label25.Text = "Configure the exports that obtain data from MYOB AccountRight and import it into an Ecommerce system.\r\nThe exports are run by making connections to the AccountRight API webservice.\r\n";
            // 
            // cmbExportType
            // 
            this.cmbExportType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbExportType.FormattingEnabled = true;
            this.cmbExportType.Location = new System.Drawing.Point(168, 75);
            this.cmbExportType.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.cmbExportType.Name = "cmbExportType";
            this.cmbExportType.Size = new System.Drawing.Size(343, 24);
            this.cmbExportType.TabIndex = 2;
            this.cmbExportType.SelectedValueChanged += new System.EventHandler(this.cmbExportType_SelectedValueChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Trebuchet MS", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(60, 75);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(105, 22);
            this.label2.TabIndex = 1;
            this.label2.Text = "Export Type:";
            // 
            // cmbPaymentGLAccountDespositType
            // 
            this.cmbPaymentGLAccountDespositType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbPaymentGLAccountDespositType.FormattingEnabled = true;
            this.cmbPaymentGLAccountDespositType.Items.AddRange(new object[] {
            "Account",
            "UndepositedFunds"});
            this.cmbPaymentGLAccountDespositType.Location = new System.Drawing.Point(197, 74);
            this.cmbPaymentGLAccountDespositType.Name = "cmbPaymentGLAccountDespositType";
            this.cmbPaymentGLAccountDespositType.Size = new System.Drawing.Size(244, 24);
            this.cmbPaymentGLAccountDespositType.TabIndex = 116;
            // 
            // label106
            // 
            this.label106.AutoSize = true;
            this.label106.Location = new System.Drawing.Point(15, 77);
            this.label106.Name = "label106";
            this.label106.Size = new System.Drawing.Size(180, 16);
            this.label106.TabIndex = 117;
            this.label106.Text = "Payment Deposit GL Account Type:";
            // 
            // label107
            // 
            this.label107.AutoSize = true;
            this.label107.Location = new System.Drawing.Point(447, 77);
            this.label107.Name = "label107";
            this.label107.Size = new System.Drawing.Size(357, 16);
            this.label107.TabIndex = 118;
            this.label107.Text = "Set type of of GL Account that payments are being deposited against.";
            // 
            // AdaptorSettingsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(865, 719);
            this.Controls.Add(this.tabSettings);
            this.Font = new System.Drawing.Font("Trebuchet MS", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.Name = "AdaptorSettingsForm";
            this.Text = "MYOB AccountRight Settings";
            this.tabSettings.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.tabPage5.ResumeLayout(false);
            this.tabPage5.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.tabPage2.ResumeLayout(false);
            this.tabPage2.PerformLayout();
            this.tabPage4.ResumeLayout(false);
            this.tabPage4.PerformLayout();
            this.tabPage3.ResumeLayout(false);
            this.tabPage3.PerformLayout();
            this.tabExports.ResumeLayout(false);
            this.tabExports.PerformLayout();
            this.tbcExports.ResumeLayout(false);
            this.tabPage13.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.tabPage14.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvExportDataFields)).EndInit();
            this.tabPage15.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TabControl tabSettings;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.Button btnTestConnection;
        private System.Windows.Forms.Label label28;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.TextBox txtAccountRightUserPassword;
        private System.Windows.Forms.TextBox txtAccountRightUserName;
        private System.Windows.Forms.TextBox txtAccountRightCompanyFileGUID;
        private System.Windows.Forms.TextBox txtAccountRightAPIURI;
        private System.Windows.Forms.Label label21;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.Button btnUpdateGeneralSettings;
        private System.Windows.Forms.TabPage tabExports;
        private System.Windows.Forms.TabControl tbcExports;
        private System.Windows.Forms.TabPage tabPage13;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.RichTextBox rtbDBTableJoins;
        private System.Windows.Forms.Label label30;
        private System.Windows.Forms.Button btnUpdateExportSettings;
        private System.Windows.Forms.RichTextBox rtbDBConditions;
        private System.Windows.Forms.Label label26;
        private System.Windows.Forms.TextBox txtExportDBTable;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TabPage tabPage14;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.Button btnExportTestQuery;
        private System.Windows.Forms.Button btnReloadDBFields;
        private System.Windows.Forms.CheckBox chkExportShowTechDataFields;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.DataGridView dgvExportDataFields;
        private System.Windows.Forms.TabPage tabPage15;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label35;
        private System.Windows.Forms.Label label34;
        private System.Windows.Forms.Label label33;
        private System.Windows.Forms.Button btnDBExportInterval;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.TextBox txtExportIntervalSize;
        private System.Windows.Forms.ComboBox cmbExportIntervalDataType;
        private System.Windows.Forms.TextBox txtExportIntervalDataField;
        private System.Windows.Forms.TextBox txtExportIntervalDataTable;
        private System.Windows.Forms.CheckBox chkExportUseDataIntervals;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label25;
        private System.Windows.Forms.ComboBox cmbExportType;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label49;
        private System.Windows.Forms.TextBox txtDataExportSourceURILocation;
        private System.Windows.Forms.Label label50;
        private System.Windows.Forms.DataGridViewTextBoxColumn ConnectorExportField_id;
        private System.Windows.Forms.DataGridViewCheckBoxColumn Column7;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column2;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column6;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column5;
        private System.Windows.Forms.DataGridViewCheckBoxColumn Column3;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column4;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.TextBox txtMYOBDeveloperKey;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.Label label80;
        private System.Windows.Forms.ComboBox cmbSalesOrderImportSaleStatus;
        private System.Windows.Forms.Label label79;
        private System.Windows.Forms.Label label78;
        private System.Windows.Forms.Label label77;
        private System.Windows.Forms.Label label76;
        private System.Windows.Forms.Label label75;
        private System.Windows.Forms.Label label74;
        private System.Windows.Forms.Label label73;
        private System.Windows.Forms.Label label72;
        private System.Windows.Forms.Label label71;
        private System.Windows.Forms.TextBox txtSalesOrderEcommerceUserPrefix;
        private System.Windows.Forms.CheckBox chkSalesOrderEcommerceUserCommentShow;
        private System.Windows.Forms.TextBox txtSalesOrderSalesRepPrefix;
        private System.Windows.Forms.CheckBox chkSalesOrderSalesRepCommentShow;
        private System.Windows.Forms.Label label54;
        private System.Windows.Forms.TextBox txtOrderCommentPrefix;
        private System.Windows.Forms.Label label47;
        private System.Windows.Forms.Label label22;
        private System.Windows.Forms.Label label23;
        private System.Windows.Forms.Label label24;
        private System.Windows.Forms.ComboBox cmbOrderDeliveryStatus;
        private System.Windows.Forms.TextBox txtOrderCategory;
        private System.Windows.Forms.CheckBox chkUseWebOrderProdDesc;
        private System.Windows.Forms.Label label27;
        private System.Windows.Forms.Label label29;
        private System.Windows.Forms.Label label32;
        private System.Windows.Forms.TabPage tabPage4;
        private System.Windows.Forms.Label label36;
        private System.Windows.Forms.TextBox txtOrderGLAccount;
        private System.Windows.Forms.Label label37;
        private System.Windows.Forms.Label label65;
        private System.Windows.Forms.Label label53;
        private System.Windows.Forms.TextBox txtPaymentPercentageLate;
        private System.Windows.Forms.Label label46;
        private System.Windows.Forms.Label label52;
        private System.Windows.Forms.Label label51;
        private System.Windows.Forms.Label label38;
        private System.Windows.Forms.Label label39;
        private System.Windows.Forms.Label label48;
        private System.Windows.Forms.TextBox txtPaymentEarlyDiscount;
        private System.Windows.Forms.TextBox txtPaymentBalanceDueDays;
        private System.Windows.Forms.TextBox txtPaymentDiscountDays;
        private System.Windows.Forms.ComboBox cmbPaymentDueRule;
        private System.Windows.Forms.Label label40;
        private System.Windows.Forms.Label label44;
        private System.Windows.Forms.Label label43;
        private System.Windows.Forms.Label label41;
        private System.Windows.Forms.CheckBox chkSetPaymentTerms;
        private System.Windows.Forms.Label label42;
        private System.Windows.Forms.Label label55;
        private System.Windows.Forms.Label label66;
        private System.Windows.Forms.CheckBox chkOrdersDisplayTaxInc;
        private System.Windows.Forms.TabPage tabPage3;
        private System.Windows.Forms.Label label84;
        private System.Windows.Forms.Label label85;
        private System.Windows.Forms.Label label31;
        private System.Windows.Forms.ComboBox cmbPOImportPurchaseStatus;
        private System.Windows.Forms.Label label45;
        private System.Windows.Forms.Label label56;
        private System.Windows.Forms.Label label57;
        private System.Windows.Forms.Label label58;
        private System.Windows.Forms.Label label59;
        private System.Windows.Forms.Label label60;
        private System.Windows.Forms.Label label61;
        private System.Windows.Forms.Label label62;
        private System.Windows.Forms.Label label63;
        private System.Windows.Forms.TextBox txtPOEcommerceUserPrefix;
        private System.Windows.Forms.CheckBox chkPOEcommerceUserCommentShow;
        private System.Windows.Forms.TextBox txtPOPurchaserPrefix;
        private System.Windows.Forms.CheckBox chkPOPurchaserCommentShow;
        private System.Windows.Forms.Label label64;
        private System.Windows.Forms.TextBox txtPODescriptionPrefix;
        private System.Windows.Forms.Label label67;
        private System.Windows.Forms.Label label68;
        private System.Windows.Forms.Label label69;
        private System.Windows.Forms.Label label70;
        private System.Windows.Forms.ComboBox cmbPODeliveryStatus;
        private System.Windows.Forms.TextBox txtPOCategory;
        private System.Windows.Forms.CheckBox chkPOUseOrderProductDesc;
        private System.Windows.Forms.Label label81;
        private System.Windows.Forms.Label label82;
        private System.Windows.Forms.Label label83;
        private System.Windows.Forms.Label label86;
        private System.Windows.Forms.Label label87;
        private System.Windows.Forms.TextBox txtSalesOrderFreightSurchargeCode;
        private System.Windows.Forms.Label label88;
        private System.Windows.Forms.Label label89;
        private System.Windows.Forms.TextBox txtPOFreightSurchargeCode;
        private System.Windows.Forms.Label label90;
        private System.Windows.Forms.Label label91;
        private System.Windows.Forms.CheckBox chkPODisplayTaxInclusive;
        private System.Windows.Forms.Label label92;
        private System.Windows.Forms.TextBox txtOrderLineTextProductUID;
        private System.Windows.Forms.Label label93;
        private System.Windows.Forms.Label label94;
        private System.Windows.Forms.TextBox txtTaxcodeTaxFreeUID;
        private System.Windows.Forms.Label label95;
        private System.Windows.Forms.Label label96;
        private System.Windows.Forms.ComboBox cmbAccountRightEnvironment;
        private System.Windows.Forms.TabPage tabPage5;
        private System.Windows.Forms.Label label99;
        private System.Windows.Forms.TextBox txtMYOBDeveloperPass;
        private System.Windows.Forms.Label label100;
        private System.Windows.Forms.Label label101;
        private System.Windows.Forms.Label label102;
        private System.Windows.Forms.TextBox txtCloudAppRedirectURL;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.Label label103;
        private System.Windows.Forms.TextBox txtCloudOAuthRefreshToken;
        private System.Windows.Forms.Label label104;
        private System.Windows.Forms.Button btnMYOBCloudAccessUtility;
        private System.Windows.Forms.Label label98;
        private System.Windows.Forms.Label label97;
        private System.Windows.Forms.TextBox txtCloudAuthenticationURI;
        private System.Windows.Forms.Label label105;
        private System.Windows.Forms.ComboBox cmbPaymentGLAccountDespositType;
        private System.Windows.Forms.Label label106;
        private System.Windows.Forms.Label label107;
    }
}
