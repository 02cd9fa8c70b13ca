namespace AdaptorEllanor29
{
	public partial class AccountingSettingsForm
	{
		#region Windows Form Designer generated code

		/// <summary>
		/// Creates the form's controls and lays them out: the General tab (Ellanor connection, DataConnect orders and
		/// xCBL3.0 documents), Pricing, Products and Enquiries, Data Exports (query, fields and intervals of each data
		/// export) and Routines (data fields and properties of each routine).
		/// </summary>
		private void InitializeComponent()
		{
			this.tabSettings = new System.Windows.Forms.TabControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.tabPage7 = new System.Windows.Forms.TabPage();
			this.tabPage5 = new System.Windows.Forms.TabPage();
			this.tabExports = new System.Windows.Forms.TabPage();
			this.tabRoutines = new System.Windows.Forms.TabPage();
			this.groupBox5 = new System.Windows.Forms.GroupBox();
			this.label19 = new System.Windows.Forms.Label();
			this.txtDataSourceName = new System.Windows.Forms.TextBox();
			this.label42 = new System.Windows.Forms.Label();
			this.txtDataSourceUser = new System.Windows.Forms.TextBox();
			this.label41 = new System.Windows.Forms.Label();
			this.txtDataSourcePass = new System.Windows.Forms.TextBox();
			this.btnTextAccountingConnection = new System.Windows.Forms.Button();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPage2 = new System.Windows.Forms.TabPage();
			this.tabPage3 = new System.Windows.Forms.TabPage();
			this.label24 = new System.Windows.Forms.Label();
			this.txtOrderDataConnectFolder = new System.Windows.Forms.TextBox();
			this.btnDataConnectFolder = new System.Windows.Forms.Button();
			this.label27 = new System.Windows.Forms.Label();
			this.cmbDataConnectFileType = new System.Windows.Forms.ComboBox();
			this.label38 = new System.Windows.Forms.Label();
			this.cmbOrderMode = new System.Windows.Forms.ComboBox();
			this.label28 = new System.Windows.Forms.Label();
			this.cmbOrderBackorder = new System.Windows.Forms.ComboBox();
			this.label29 = new System.Windows.Forms.Label();
			this.cmbOrderWarehousing = new System.Windows.Forms.ComboBox();
			this.label31 = new System.Windows.Forms.Label();
			this.txtOrderDataConnectReceipt = new System.Windows.Forms.TextBox();
			this.label32 = new System.Windows.Forms.Label();
			this.cmbOrderSetPricing = new System.Windows.Forms.ComboBox();
			this.label36 = new System.Windows.Forms.Label();
			this.cmbOrderPricingIncTax = new System.Windows.Forms.ComboBox();
			this.label88 = new System.Windows.Forms.Label();
			this.cmbOrderSalePaymentCommentLineShow = new System.Windows.Forms.ComboBox();
			this.label89 = new System.Windows.Forms.Label();
			this.cmbOrderSaleSurchargeLinesShow = new System.Windows.Forms.ComboBox();
			this.label90 = new System.Windows.Forms.Label();
			this.cmbOrderSaleRoundingRecalculate = new System.Windows.Forms.ComboBox();
			this.label91 = new System.Windows.Forms.Label();
			this.cmbOrderSaleRoundingDecimalPlaces = new System.Windows.Forms.ComboBox();
			this.label9 = new System.Windows.Forms.Label();
			this.txtDocumentFolderLocationXCBL3PO = new System.Windows.Forms.TextBox();
			this.btnFolderLocationXCBML3PO = new System.Windows.Forms.Button();
			this.label10 = new System.Windows.Forms.Label();
			this.txtDocumentFolderLocationXCBL3Invoice = new System.Windows.Forms.TextBox();
			this.btnFolderLocationXCBML3Invoice = new System.Windows.Forms.Button();
			this.label13 = new System.Windows.Forms.Label();
			this.txtDocumentXCBL3InvoicePostURL = new System.Windows.Forms.TextBox();
			this.label14 = new System.Windows.Forms.Label();
			this.txtDocumentXCBL3InvoicePostUser = new System.Windows.Forms.TextBox();
			this.label15 = new System.Windows.Forms.Label();
			this.txtDocumentXCBL3InvoicePostPass = new System.Windows.Forms.TextBox();
			this.label16 = new System.Windows.Forms.Label();
			this.txtDocumentXCBL3InvoiceTaxCategoryCode = new System.Windows.Forms.TextBox();
			this.label17 = new System.Windows.Forms.Label();
			this.txtDocumentXCBL3InvoiceTaxCode = new System.Windows.Forms.TextBox();
			this.label18 = new System.Windows.Forms.Label();
			this.txtDocumentXCBL3InvoiceTaxRate = new System.Windows.Forms.TextBox();
			this.label20 = new System.Windows.Forms.Label();
			this.txtCompanyName = new System.Windows.Forms.TextBox();
			this.label21 = new System.Windows.Forms.Label();
			this.txtCompanyBusinessNumber = new System.Windows.Forms.TextBox();
			this.label22 = new System.Windows.Forms.Label();
			this.txtEllanorCompanyNumber = new System.Windows.Forms.TextBox();
			this.label23 = new System.Windows.Forms.Label();
			this.txtEllanorCurrencyCode = new System.Windows.Forms.TextBox();
			this.btnUpdateGeneralSettings = new System.Windows.Forms.Button();
			this.label72 = new System.Windows.Forms.Label();
			this.cmbProductPricingStoredFor = new System.Windows.Forms.ComboBox();
			this.label73 = new System.Windows.Forms.Label();
			this.cmbExportContractProductPricing = new System.Windows.Forms.ComboBox();
			this.label74 = new System.Windows.Forms.Label();
			this.cmbExportCategoryDiscountMatrixProductPricing = new System.Windows.Forms.ComboBox();
			this.label101 = new System.Windows.Forms.Label();
			this.cmbGroupContractCategoryDiscountPricing = new System.Windows.Forms.ComboBox();
			this.label75 = new System.Windows.Forms.Label();
			this.chkSettingProductGetPOArrivalDates = new System.Windows.Forms.CheckBox();
			this.label78 = new System.Windows.Forms.Label();
			this.txtProductPOArrivalFromDateTime = new System.Windows.Forms.TextBox();
			this.label79 = new System.Windows.Forms.Label();
			this.txtProductPOArrivalDateFormat = new System.Windows.Forms.TextBox();
			this.label80 = new System.Windows.Forms.Label();
			this.cmbProductPOArrivalWebField = new System.Windows.Forms.ComboBox();
			this.label95 = new System.Windows.Forms.Label();
			this.txtAccountEnquiryInvoiceLineReferenceLineCodeField = new System.Windows.Forms.TextBox();
			this.label96 = new System.Windows.Forms.Label();
			this.cmbAccountEnquiryRecordLineIsUnitPriceIncTax = new System.Windows.Forms.ComboBox();
			this.label25 = new System.Windows.Forms.Label();
			this.cmbExportType = new System.Windows.Forms.ComboBox();
			this.btnExportTestQuery = new System.Windows.Forms.Button();
			this.tbcExports = new System.Windows.Forms.TabControl();
			this.tabPage13 = new System.Windows.Forms.TabPage();
			this.tabPage14 = new System.Windows.Forms.TabPage();
			this.tabPage15 = new System.Windows.Forms.TabPage();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.label7 = new System.Windows.Forms.Label();
			this.txtExportDBTable = new System.Windows.Forms.TextBox();
			this.label30 = new System.Windows.Forms.Label();
			this.rtbDBTableJoins = new System.Windows.Forms.RichTextBox();
			this.label26 = new System.Windows.Forms.Label();
			this.rtbDBConditions = new System.Windows.Forms.RichTextBox();
			this.btnUpdateExportSettings = new System.Windows.Forms.Button();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.dgvExportDataFields = new System.Windows.Forms.DataGridView();
			this.ConnectorExportField_id = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column7 = new System.Windows.Forms.DataGridViewCheckBoxColumn();
			this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column6 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column5 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Column3 = new System.Windows.Forms.DataGridViewCheckBoxColumn();
			this.Column4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.chkExportShowTechDataFields = new System.Windows.Forms.CheckBox();
			this.label12 = new System.Windows.Forms.Label();
			this.btnReloadDBFields = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.chkExportUseDataIntervals = new System.Windows.Forms.CheckBox();
			this.label3 = new System.Windows.Forms.Label();
			this.txtExportIntervalDataTable = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.txtExportIntervalDataField = new System.Windows.Forms.TextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.cmbExportIntervalDataType = new System.Windows.Forms.ComboBox();
			this.label6 = new System.Windows.Forms.Label();
			this.txtExportIntervalSize = new System.Windows.Forms.TextBox();
			this.btnDBExportInterval = new System.Windows.Forms.Button();
			this.label66 = new System.Windows.Forms.Label();
			this.cmbAdaptorRoutineTypes = new System.Windows.Forms.ComboBox();
			this.btnCreateAdaptorRoutine = new System.Windows.Forms.Button();
			this.label67 = new System.Windows.Forms.Label();
			this.cmbAdaptorRoutines = new System.Windows.Forms.ComboBox();
			this.btnDeleteAdaptorRoutine = new System.Windows.Forms.Button();
			this.label68 = new System.Windows.Forms.Label();
			this.txtAdaptorRoutineLabel = new System.Windows.Forms.TextBox();
			this.btnAdaptorRoutineSave = new System.Windows.Forms.Button();
			this.tabControl2 = new System.Windows.Forms.TabControl();
			this.tabPage4 = new System.Windows.Forms.TabPage();
			this.tabPage6 = new System.Windows.Forms.TabPage();
			this.dgvAdaptorRoutineFields = new System.Windows.Forms.DataGridView();
			this.ConnectorImportField_id = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.IsActive = new System.Windows.Forms.DataGridViewCheckBoxColumn();
			this.SourceFieldLabel = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.SourceField = new System.Windows.Forms.DataGridViewComboBoxColumn();
			this.DestinationField = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.DestinationFieldLabel = new System.Windows.Forms.DataGridViewComboBoxColumn();
			this.DataType = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.DestinationDataLength = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.btnRoutineDataFieldAdd = new System.Windows.Forms.Button();
			this.dgvAdaptorRoutineProperties = new System.Windows.Forms.DataGridView();
			this.AdaptorRoutinePropertyID = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.PropertyLabel = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.PropertyValue = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.PropertyDescription = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.ValidationRegex = new System.Windows.Forms.DataGridViewTextBoxColumn();
			((System.ComponentModel.ISupportInitialize)(this.dgvExportDataFields)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.dgvAdaptorRoutineFields)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.dgvAdaptorRoutineProperties)).BeginInit();
			this.tabSettings.SuspendLayout();
			this.tabPage1.SuspendLayout();
			this.tabPage7.SuspendLayout();
			this.tabPage5.SuspendLayout();
			this.tabExports.SuspendLayout();
			this.tabRoutines.SuspendLayout();
			this.groupBox5.SuspendLayout();
			this.tabControl1.SuspendLayout();
			this.tabPage2.SuspendLayout();
			this.tabPage3.SuspendLayout();
			this.tbcExports.SuspendLayout();
			this.tabPage13.SuspendLayout();
			this.tabPage14.SuspendLayout();
			this.tabPage15.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.tabControl2.SuspendLayout();
			this.tabPage4.SuspendLayout();
			this.tabPage6.SuspendLayout();
			this.SuspendLayout();
			//
			// tabSettings
			//
			this.tabSettings.Controls.Add(this.tabPage1);
			this.tabSettings.Controls.Add(this.tabPage7);
			this.tabSettings.Controls.Add(this.tabPage5);
			this.tabSettings.Controls.Add(this.tabExports);
			this.tabSettings.Controls.Add(this.tabRoutines);
			this.tabSettings.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabSettings.Location = new System.Drawing.Point(0, 0);
			this.tabSettings.Name = "tabSettings";
			this.tabSettings.Size = new System.Drawing.Size(800, 620);
			//
			// tabPage1
			//
			this.tabPage1.Controls.Add(this.groupBox5);
			this.tabPage1.Controls.Add(this.tabControl1);
			this.tabPage1.Controls.Add(this.btnUpdateGeneralSettings);
			this.tabPage1.Location = new System.Drawing.Point(4, 22);
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.Size = new System.Drawing.Size(792, 594);
			this.tabPage1.Text = "General";
			this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
			this.tabPage1.UseVisualStyleBackColor = true;
			//
			// tabPage7
			//
			this.tabPage7.Controls.Add(this.label72);
			this.tabPage7.Controls.Add(this.cmbProductPricingStoredFor);
			this.tabPage7.Controls.Add(this.label73);
			this.tabPage7.Controls.Add(this.cmbExportContractProductPricing);
			this.tabPage7.Controls.Add(this.label74);
			this.tabPage7.Controls.Add(this.cmbExportCategoryDiscountMatrixProductPricing);
			this.tabPage7.Controls.Add(this.label101);
			this.tabPage7.Controls.Add(this.cmbGroupContractCategoryDiscountPricing);
			this.tabPage7.Controls.Add(this.label75);
			this.tabPage7.Location = new System.Drawing.Point(4, 22);
			this.tabPage7.Name = "tabPage7";
			this.tabPage7.Size = new System.Drawing.Size(792, 594);
			this.tabPage7.Text = "Pricing";
			this.tabPage7.Padding = new System.Windows.Forms.Padding(3);
			this.tabPage7.UseVisualStyleBackColor = true;
			//
			// tabPage5
			//
			this.tabPage5.Controls.Add(this.chkSettingProductGetPOArrivalDates);
			this.tabPage5.Controls.Add(this.label78);
			this.tabPage5.Controls.Add(this.txtProductPOArrivalFromDateTime);
			this.tabPage5.Controls.Add(this.label79);
			this.tabPage5.Controls.Add(this.txtProductPOArrivalDateFormat);
			this.tabPage5.Controls.Add(this.label80);
			this.tabPage5.Controls.Add(this.cmbProductPOArrivalWebField);
			this.tabPage5.Controls.Add(this.label95);
			this.tabPage5.Controls.Add(this.txtAccountEnquiryInvoiceLineReferenceLineCodeField);
			this.tabPage5.Controls.Add(this.label96);
			this.tabPage5.Controls.Add(this.cmbAccountEnquiryRecordLineIsUnitPriceIncTax);
			this.tabPage5.Location = new System.Drawing.Point(4, 22);
			this.tabPage5.Name = "tabPage5";
			this.tabPage5.Size = new System.Drawing.Size(792, 594);
			this.tabPage5.Text = "Products and Enquiries";
			this.tabPage5.Padding = new System.Windows.Forms.Padding(3);
			this.tabPage5.UseVisualStyleBackColor = true;
			//
			// tabExports
			//
			this.tabExports.Controls.Add(this.label25);
			this.tabExports.Controls.Add(this.cmbExportType);
			this.tabExports.Controls.Add(this.btnExportTestQuery);
			this.tabExports.Controls.Add(this.tbcExports);
			this.tabExports.Location = new System.Drawing.Point(4, 22);
			this.tabExports.Name = "tabExports";
			this.tabExports.Size = new System.Drawing.Size(792, 594);
			this.tabExports.Text = "Data Exports";
			this.tabExports.Padding = new System.Windows.Forms.Padding(3);
			this.tabExports.UseVisualStyleBackColor = true;
			this.tabExports.Enter += new System.EventHandler(this.tabExports_Enter);
			//
			// tabRoutines
			//
			this.tabRoutines.Controls.Add(this.label66);
			this.tabRoutines.Controls.Add(this.cmbAdaptorRoutineTypes);
			this.tabRoutines.Controls.Add(this.btnCreateAdaptorRoutine);
			this.tabRoutines.Controls.Add(this.label67);
			this.tabRoutines.Controls.Add(this.cmbAdaptorRoutines);
			this.tabRoutines.Controls.Add(this.btnDeleteAdaptorRoutine);
			this.tabRoutines.Controls.Add(this.label68);
			this.tabRoutines.Controls.Add(this.txtAdaptorRoutineLabel);
			this.tabRoutines.Controls.Add(this.btnAdaptorRoutineSave);
			this.tabRoutines.Controls.Add(this.tabControl2);
			this.tabRoutines.Location = new System.Drawing.Point(4, 22);
			this.tabRoutines.Name = "tabRoutines";
			this.tabRoutines.Size = new System.Drawing.Size(792, 594);
			this.tabRoutines.Text = "Routines";
			this.tabRoutines.Padding = new System.Windows.Forms.Padding(3);
			this.tabRoutines.UseVisualStyleBackColor = true;
			this.tabRoutines.Enter += new System.EventHandler(this.tabRoutines_Enter);
			//
			// groupBox5
			//
			this.groupBox5.Controls.Add(this.label19);
			this.groupBox5.Controls.Add(this.txtDataSourceName);
			this.groupBox5.Controls.Add(this.label42);
			this.groupBox5.Controls.Add(this.txtDataSourceUser);
			this.groupBox5.Controls.Add(this.label41);
			this.groupBox5.Controls.Add(this.txtDataSourcePass);
			this.groupBox5.Controls.Add(this.btnTextAccountingConnection);
			this.groupBox5.Location = new System.Drawing.Point(8, 8);
			this.groupBox5.Name = "groupBox5";
			this.groupBox5.Size = new System.Drawing.Size(760, 112);
			this.groupBox5.Text = "Ellanor Connection";
			//
			// label19
			//
			this.label19.Location = new System.Drawing.Point(10, 23);
			this.label19.Name = "label19";
			this.label19.Size = new System.Drawing.Size(230, 20);
			this.label19.Text = "ODBC Data Source Name (DSN):";
			//
			// txtDataSourceName
			//
			this.txtDataSourceName.Location = new System.Drawing.Point(245, 20);
			this.txtDataSourceName.Name = "txtDataSourceName";
			this.txtDataSourceName.Size = new System.Drawing.Size(300, 20);
			//
			// label42
			//
			this.label42.Location = new System.Drawing.Point(10, 51);
			this.label42.Name = "label42";
			this.label42.Size = new System.Drawing.Size(230, 20);
			this.label42.Text = "Data Source User:";
			//
			// txtDataSourceUser
			//
			this.txtDataSourceUser.Location = new System.Drawing.Point(245, 48);
			this.txtDataSourceUser.Name = "txtDataSourceUser";
			this.txtDataSourceUser.Size = new System.Drawing.Size(300, 20);
			//
			// label41
			//
			this.label41.Location = new System.Drawing.Point(10, 79);
			this.label41.Name = "label41";
			this.label41.Size = new System.Drawing.Size(230, 20);
			this.label41.Text = "Data Source Password:";
			//
			// txtDataSourcePass
			//
			this.txtDataSourcePass.Location = new System.Drawing.Point(245, 76);
			this.txtDataSourcePass.Name = "txtDataSourcePass";
			this.txtDataSourcePass.Size = new System.Drawing.Size(300, 20);
			this.txtDataSourcePass.UseSystemPasswordChar = true;
			//
			// btnTextAccountingConnection
			//
			this.btnTextAccountingConnection.Location = new System.Drawing.Point(560, 18);
			this.btnTextAccountingConnection.Name = "btnTextAccountingConnection";
			this.btnTextAccountingConnection.Size = new System.Drawing.Size(140, 25);
			this.btnTextAccountingConnection.Text = "Test Connection";
			this.btnTextAccountingConnection.Click += new System.EventHandler(this.btnTextAccountingConnection_Click);
			//
			// tabControl1
			//
			this.tabControl1.Controls.Add(this.tabPage2);
			this.tabControl1.Controls.Add(this.tabPage3);
			this.tabControl1.Location = new System.Drawing.Point(8, 126);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.Size = new System.Drawing.Size(760, 400);
			this.tabControl1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			//
			// tabPage2
			//
			this.tabPage2.Controls.Add(this.label24);
			this.tabPage2.Controls.Add(this.txtOrderDataConnectFolder);
			this.tabPage2.Controls.Add(this.btnDataConnectFolder);
			this.tabPage2.Controls.Add(this.label27);
			this.tabPage2.Controls.Add(this.cmbDataConnectFileType);
			this.tabPage2.Controls.Add(this.label38);
			this.tabPage2.Controls.Add(this.cmbOrderMode);
			this.tabPage2.Controls.Add(this.label28);
			this.tabPage2.Controls.Add(this.cmbOrderBackorder);
			this.tabPage2.Controls.Add(this.label29);
			this.tabPage2.Controls.Add(this.cmbOrderWarehousing);
			this.tabPage2.Controls.Add(this.label31);
			this.tabPage2.Controls.Add(this.txtOrderDataConnectReceipt);
			this.tabPage2.Controls.Add(this.label32);
			this.tabPage2.Controls.Add(this.cmbOrderSetPricing);
			this.tabPage2.Controls.Add(this.label36);
			this.tabPage2.Controls.Add(this.cmbOrderPricingIncTax);
			this.tabPage2.Controls.Add(this.label88);
			this.tabPage2.Controls.Add(this.cmbOrderSalePaymentCommentLineShow);
			this.tabPage2.Controls.Add(this.label89);
			this.tabPage2.Controls.Add(this.cmbOrderSaleSurchargeLinesShow);
			this.tabPage2.Controls.Add(this.label90);
			this.tabPage2.Controls.Add(this.cmbOrderSaleRoundingRecalculate);
			this.tabPage2.Controls.Add(this.label91);
			this.tabPage2.Controls.Add(this.cmbOrderSaleRoundingDecimalPlaces);
			this.tabPage2.Location = new System.Drawing.Point(4, 22);
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.Size = new System.Drawing.Size(752, 374);
			this.tabPage2.Text = "DataConnect Orders";
			this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
			this.tabPage2.UseVisualStyleBackColor = true;
			//
			// tabPage3
			//
			this.tabPage3.Controls.Add(this.label9);
			this.tabPage3.Controls.Add(this.txtDocumentFolderLocationXCBL3PO);
			this.tabPage3.Controls.Add(this.btnFolderLocationXCBML3PO);
			this.tabPage3.Controls.Add(this.label10);
			this.tabPage3.Controls.Add(this.txtDocumentFolderLocationXCBL3Invoice);
			this.tabPage3.Controls.Add(this.btnFolderLocationXCBML3Invoice);
			this.tabPage3.Controls.Add(this.label13);
			this.tabPage3.Controls.Add(this.txtDocumentXCBL3InvoicePostURL);
			this.tabPage3.Controls.Add(this.label14);
			this.tabPage3.Controls.Add(this.txtDocumentXCBL3InvoicePostUser);
			this.tabPage3.Controls.Add(this.label15);
			this.tabPage3.Controls.Add(this.txtDocumentXCBL3InvoicePostPass);
			this.tabPage3.Controls.Add(this.label16);
			this.tabPage3.Controls.Add(this.txtDocumentXCBL3InvoiceTaxCategoryCode);
			this.tabPage3.Controls.Add(this.label17);
			this.tabPage3.Controls.Add(this.txtDocumentXCBL3InvoiceTaxCode);
			this.tabPage3.Controls.Add(this.label18);
			this.tabPage3.Controls.Add(this.txtDocumentXCBL3InvoiceTaxRate);
			this.tabPage3.Controls.Add(this.label20);
			this.tabPage3.Controls.Add(this.txtCompanyName);
			this.tabPage3.Controls.Add(this.label21);
			this.tabPage3.Controls.Add(this.txtCompanyBusinessNumber);
			this.tabPage3.Controls.Add(this.label22);
			this.tabPage3.Controls.Add(this.txtEllanorCompanyNumber);
			this.tabPage3.Controls.Add(this.label23);
			this.tabPage3.Controls.Add(this.txtEllanorCurrencyCode);
			this.tabPage3.Location = new System.Drawing.Point(4, 22);
			this.tabPage3.Name = "tabPage3";
			this.tabPage3.Size = new System.Drawing.Size(752, 374);
			this.tabPage3.Text = "xCBL3.0 Documents";
			this.tabPage3.Padding = new System.Windows.Forms.Padding(3);
			this.tabPage3.UseVisualStyleBackColor = true;
			//
			// label24
			//
			this.label24.Location = new System.Drawing.Point(10, 15);
			this.label24.Name = "label24";
			this.label24.Size = new System.Drawing.Size(230, 20);
			this.label24.Text = "DataConnect Order File Folder:";
			//
			// txtOrderDataConnectFolder
			//
			this.txtOrderDataConnectFolder.Location = new System.Drawing.Point(245, 12);
			this.txtOrderDataConnectFolder.Name = "txtOrderDataConnectFolder";
			this.txtOrderDataConnectFolder.Size = new System.Drawing.Size(300, 20);
			//
			// btnDataConnectFolder
			//
			this.btnDataConnectFolder.Location = new System.Drawing.Point(550, 10);
			this.btnDataConnectFolder.Name = "btnDataConnectFolder";
			this.btnDataConnectFolder.Size = new System.Drawing.Size(80, 25);
			this.btnDataConnectFolder.Text = "Browse...";
			this.btnDataConnectFolder.Click += new System.EventHandler(this.btnDataConnectFolder_Click);
			//
			// label27
			//
			this.label27.Location = new System.Drawing.Point(10, 43);
			this.label27.Name = "label27";
			this.label27.Size = new System.Drawing.Size(230, 20);
			this.label27.Text = "DataConnect File Type:";
			//
			// cmbDataConnectFileType
			//
			this.cmbDataConnectFileType.Location = new System.Drawing.Point(245, 40);
			this.cmbDataConnectFileType.Name = "cmbDataConnectFileType";
			this.cmbDataConnectFileType.Size = new System.Drawing.Size(300, 21);
			this.cmbDataConnectFileType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbDataConnectFileType.Items.AddRange(new object[] { "Type 3", "Type 4", "V,B,1", "CSV" });
			this.cmbDataConnectFileType.SelectedIndexChanged += new System.EventHandler(this.cmbDataConnectFileType_SelectedIndexChanged);
			//
			// label38
			//
			this.label38.Location = new System.Drawing.Point(10, 71);
			this.label38.Name = "label38";
			this.label38.Size = new System.Drawing.Size(230, 20);
			this.label38.Text = "Order Mode:";
			//
			// cmbOrderMode
			//
			this.cmbOrderMode.Location = new System.Drawing.Point(245, 68);
			this.cmbOrderMode.Name = "cmbOrderMode";
			this.cmbOrderMode.Size = new System.Drawing.Size(300, 21);
			this.cmbOrderMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbOrderMode.Items.AddRange(new object[] { "P", "H", "S" });
			//
			// label28
			//
			this.label28.Location = new System.Drawing.Point(10, 99);
			this.label28.Name = "label28";
			this.label28.Size = new System.Drawing.Size(230, 20);
			this.label28.Text = "Allow Backorders:";
			//
			// cmbOrderBackorder
			//
			this.cmbOrderBackorder.Location = new System.Drawing.Point(245, 96);
			this.cmbOrderBackorder.Name = "cmbOrderBackorder";
			this.cmbOrderBackorder.Size = new System.Drawing.Size(300, 21);
			this.cmbOrderBackorder.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbOrderBackorder.Items.AddRange(new object[] { "Yes", "No" });
			//
			// label29
			//
			this.label29.Location = new System.Drawing.Point(10, 127);
			this.label29.Name = "label29";
			this.label29.Size = new System.Drawing.Size(230, 20);
			this.label29.Text = "Multi-Warehousing:";
			//
			// cmbOrderWarehousing
			//
			this.cmbOrderWarehousing.Location = new System.Drawing.Point(245, 124);
			this.cmbOrderWarehousing.Name = "cmbOrderWarehousing";
			this.cmbOrderWarehousing.Size = new System.Drawing.Size(300, 21);
			this.cmbOrderWarehousing.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbOrderWarehousing.Items.AddRange(new object[] { "Off", "On" });
			//
			// label31
			//
			this.label31.Location = new System.Drawing.Point(10, 155);
			this.label31.Name = "label31";
			this.label31.Size = new System.Drawing.Size(230, 20);
			this.label31.Text = "DataConnect Receipt:";
			//
			// txtOrderDataConnectReceipt
			//
			this.txtOrderDataConnectReceipt.Location = new System.Drawing.Point(245, 152);
			this.txtOrderDataConnectReceipt.Name = "txtOrderDataConnectReceipt";
			this.txtOrderDataConnectReceipt.Size = new System.Drawing.Size(300, 20);
			//
			// label32
			//
			this.label32.Location = new System.Drawing.Point(10, 183);
			this.label32.Name = "label32";
			this.label32.Size = new System.Drawing.Size(230, 20);
			this.label32.Text = "Add Line Prices:";
			//
			// cmbOrderSetPricing
			//
			this.cmbOrderSetPricing.Location = new System.Drawing.Point(245, 180);
			this.cmbOrderSetPricing.Name = "cmbOrderSetPricing";
			this.cmbOrderSetPricing.Size = new System.Drawing.Size(300, 21);
			this.cmbOrderSetPricing.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbOrderSetPricing.Items.AddRange(new object[] { "Yes", "No" });
			//
			// label36
			//
			this.label36.Location = new System.Drawing.Point(10, 211);
			this.label36.Name = "label36";
			this.label36.Size = new System.Drawing.Size(230, 20);
			this.label36.Text = "Line Prices Are:";
			//
			// cmbOrderPricingIncTax
			//
			this.cmbOrderPricingIncTax.Location = new System.Drawing.Point(245, 208);
			this.cmbOrderPricingIncTax.Name = "cmbOrderPricingIncTax";
			this.cmbOrderPricingIncTax.Size = new System.Drawing.Size(300, 21);
			this.cmbOrderPricingIncTax.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbOrderPricingIncTax.Items.AddRange(new object[] { "Ex Tax", "Inc Tax" });
			//
			// label88
			//
			this.label88.Location = new System.Drawing.Point(10, 239);
			this.label88.Name = "label88";
			this.label88.Size = new System.Drawing.Size(230, 20);
			this.label88.Text = "Payment Comment Line:";
			//
			// cmbOrderSalePaymentCommentLineShow
			//
			this.cmbOrderSalePaymentCommentLineShow.Location = new System.Drawing.Point(245, 236);
			this.cmbOrderSalePaymentCommentLineShow.Name = "cmbOrderSalePaymentCommentLineShow";
			this.cmbOrderSalePaymentCommentLineShow.Size = new System.Drawing.Size(300, 21);
			this.cmbOrderSalePaymentCommentLineShow.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbOrderSalePaymentCommentLineShow.Items.AddRange(new object[] { "Show", "Hide" });
			//
			// label89
			//
			this.label89.Location = new System.Drawing.Point(10, 267);
			this.label89.Name = "label89";
			this.label89.Size = new System.Drawing.Size(230, 20);
			this.label89.Text = "Surcharge Lines:";
			//
			// cmbOrderSaleSurchargeLinesShow
			//
			this.cmbOrderSaleSurchargeLinesShow.Location = new System.Drawing.Point(245, 264);
			this.cmbOrderSaleSurchargeLinesShow.Name = "cmbOrderSaleSurchargeLinesShow";
			this.cmbOrderSaleSurchargeLinesShow.Size = new System.Drawing.Size(300, 21);
			this.cmbOrderSaleSurchargeLinesShow.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbOrderSaleSurchargeLinesShow.Items.AddRange(new object[] { "Show", "Hide" });
			//
			// label90
			//
			this.label90.Location = new System.Drawing.Point(10, 295);
			this.label90.Name = "label90";
			this.label90.Size = new System.Drawing.Size(230, 20);
			this.label90.Text = "Recalculate Rounding:";
			//
			// cmbOrderSaleRoundingRecalculate
			//
			this.cmbOrderSaleRoundingRecalculate.Location = new System.Drawing.Point(245, 292);
			this.cmbOrderSaleRoundingRecalculate.Name = "cmbOrderSaleRoundingRecalculate";
			this.cmbOrderSaleRoundingRecalculate.Size = new System.Drawing.Size(300, 21);
			this.cmbOrderSaleRoundingRecalculate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbOrderSaleRoundingRecalculate.Items.AddRange(new object[] { "No", "Yes" });
			//
			// label91
			//
			this.label91.Location = new System.Drawing.Point(10, 323);
			this.label91.Name = "label91";
			this.label91.Size = new System.Drawing.Size(230, 20);
			this.label91.Text = "Rounding Decimal Places:";
			//
			// cmbOrderSaleRoundingDecimalPlaces
			//
			this.cmbOrderSaleRoundingDecimalPlaces.Location = new System.Drawing.Point(245, 320);
			this.cmbOrderSaleRoundingDecimalPlaces.Name = "cmbOrderSaleRoundingDecimalPlaces";
			this.cmbOrderSaleRoundingDecimalPlaces.Size = new System.Drawing.Size(300, 21);
			this.cmbOrderSaleRoundingDecimalPlaces.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbOrderSaleRoundingDecimalPlaces.Items.AddRange(new object[] { "0", "1", "2", "3", "4" });
			//
			// label9
			//
			this.label9.Location = new System.Drawing.Point(10, 15);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(230, 20);
			this.label9.Text = "xCBL3.0 Purchase Order Folder:";
			//
			// txtDocumentFolderLocationXCBL3PO
			//
			this.txtDocumentFolderLocationXCBL3PO.Location = new System.Drawing.Point(245, 12);
			this.txtDocumentFolderLocationXCBL3PO.Name = "txtDocumentFolderLocationXCBL3PO";
			this.txtDocumentFolderLocationXCBL3PO.Size = new System.Drawing.Size(300, 20);
			//
			// btnFolderLocationXCBML3PO
			//
			this.btnFolderLocationXCBML3PO.Location = new System.Drawing.Point(550, 10);
			this.btnFolderLocationXCBML3PO.Name = "btnFolderLocationXCBML3PO";
			this.btnFolderLocationXCBML3PO.Size = new System.Drawing.Size(80, 25);
			this.btnFolderLocationXCBML3PO.Text = "Browse...";
			this.btnFolderLocationXCBML3PO.Click += new System.EventHandler(this.btnFolderLocationXCBML3PO_Click);
			//
			// label10
			//
			this.label10.Location = new System.Drawing.Point(10, 43);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(230, 20);
			this.label10.Text = "xCBL3.0 Invoice Folder:";
			//
			// txtDocumentFolderLocationXCBL3Invoice
			//
			this.txtDocumentFolderLocationXCBL3Invoice.Location = new System.Drawing.Point(245, 40);
			this.txtDocumentFolderLocationXCBL3Invoice.Name = "txtDocumentFolderLocationXCBL3Invoice";
			this.txtDocumentFolderLocationXCBL3Invoice.Size = new System.Drawing.Size(300, 20);
			//
			// btnFolderLocationXCBML3Invoice
			//
			this.btnFolderLocationXCBML3Invoice.Location = new System.Drawing.Point(550, 38);
			this.btnFolderLocationXCBML3Invoice.Name = "btnFolderLocationXCBML3Invoice";
			this.btnFolderLocationXCBML3Invoice.Size = new System.Drawing.Size(80, 25);
			this.btnFolderLocationXCBML3Invoice.Text = "Browse...";
			this.btnFolderLocationXCBML3Invoice.Click += new System.EventHandler(this.btnFolderLocationXCBML3Invoice_Click);
			//
			// label13
			//
			this.label13.Location = new System.Drawing.Point(10, 71);
			this.label13.Name = "label13";
			this.label13.Size = new System.Drawing.Size(230, 20);
			this.label13.Text = "xCBL3.0 Invoice Post URL:";
			//
			// txtDocumentXCBL3InvoicePostURL
			//
			this.txtDocumentXCBL3InvoicePostURL.Location = new System.Drawing.Point(245, 68);
			this.txtDocumentXCBL3InvoicePostURL.Name = "txtDocumentXCBL3InvoicePostURL";
			this.txtDocumentXCBL3InvoicePostURL.Size = new System.Drawing.Size(300, 20);
			//
			// label14
			//
			this.label14.Location = new System.Drawing.Point(10, 99);
			this.label14.Name = "label14";
			this.label14.Size = new System.Drawing.Size(230, 20);
			this.label14.Text = "xCBL3.0 Invoice Post User:";
			//
			// txtDocumentXCBL3InvoicePostUser
			//
			this.txtDocumentXCBL3InvoicePostUser.Location = new System.Drawing.Point(245, 96);
			this.txtDocumentXCBL3InvoicePostUser.Name = "txtDocumentXCBL3InvoicePostUser";
			this.txtDocumentXCBL3InvoicePostUser.Size = new System.Drawing.Size(300, 20);
			//
			// label15
			//
			this.label15.Location = new System.Drawing.Point(10, 127);
			this.label15.Name = "label15";
			this.label15.Size = new System.Drawing.Size(230, 20);
			this.label15.Text = "xCBL3.0 Invoice Post Password:";
			//
			// txtDocumentXCBL3InvoicePostPass
			//
			this.txtDocumentXCBL3InvoicePostPass.Location = new System.Drawing.Point(245, 124);
			this.txtDocumentXCBL3InvoicePostPass.Name = "txtDocumentXCBL3InvoicePostPass";
			this.txtDocumentXCBL3InvoicePostPass.Size = new System.Drawing.Size(300, 20);
			this.txtDocumentXCBL3InvoicePostPass.UseSystemPasswordChar = true;
			//
			// label16
			//
			this.label16.Location = new System.Drawing.Point(10, 155);
			this.label16.Name = "label16";
			this.label16.Size = new System.Drawing.Size(230, 20);
			this.label16.Text = "xCBL3.0 Invoice Tax Category Code:";
			//
			// txtDocumentXCBL3InvoiceTaxCategoryCode
			//
			this.txtDocumentXCBL3InvoiceTaxCategoryCode.Location = new System.Drawing.Point(245, 152);
			this.txtDocumentXCBL3InvoiceTaxCategoryCode.Name = "txtDocumentXCBL3InvoiceTaxCategoryCode";
			this.txtDocumentXCBL3InvoiceTaxCategoryCode.Size = new System.Drawing.Size(300, 20);
			//
			// label17
			//
			this.label17.Location = new System.Drawing.Point(10, 183);
			this.label17.Name = "label17";
			this.label17.Size = new System.Drawing.Size(230, 20);
			this.label17.Text = "xCBL3.0 Invoice Tax Code:";
			//
			// txtDocumentXCBL3InvoiceTaxCode
			//
			this.txtDocumentXCBL3InvoiceTaxCode.Location = new System.Drawing.Point(245, 180);
			this.txtDocumentXCBL3InvoiceTaxCode.Name = "txtDocumentXCBL3InvoiceTaxCode";
			this.txtDocumentXCBL3InvoiceTaxCode.Size = new System.Drawing.Size(300, 20);
			//
			// label18
			//
			this.label18.Location = new System.Drawing.Point(10, 211);
			this.label18.Name = "label18";
			this.label18.Size = new System.Drawing.Size(230, 20);
			this.label18.Text = "xCBL3.0 Invoice Tax Rate:";
			//
			// txtDocumentXCBL3InvoiceTaxRate
			//
			this.txtDocumentXCBL3InvoiceTaxRate.Location = new System.Drawing.Point(245, 208);
			this.txtDocumentXCBL3InvoiceTaxRate.Name = "txtDocumentXCBL3InvoiceTaxRate";
			this.txtDocumentXCBL3InvoiceTaxRate.Size = new System.Drawing.Size(300, 20);
			//
			// label20
			//
			this.label20.Location = new System.Drawing.Point(10, 239);
			this.label20.Name = "label20";
			this.label20.Size = new System.Drawing.Size(230, 20);
			this.label20.Text = "Company Name:";
			//
			// txtCompanyName
			//
			this.txtCompanyName.Location = new System.Drawing.Point(245, 236);
			this.txtCompanyName.Name = "txtCompanyName";
			this.txtCompanyName.Size = new System.Drawing.Size(300, 20);
			//
			// label21
			//
			this.label21.Location = new System.Drawing.Point(10, 267);
			this.label21.Name = "label21";
			this.label21.Size = new System.Drawing.Size(230, 20);
			this.label21.Text = "Company Business Number:";
			//
			// txtCompanyBusinessNumber
			//
			this.txtCompanyBusinessNumber.Location = new System.Drawing.Point(245, 264);
			this.txtCompanyBusinessNumber.Name = "txtCompanyBusinessNumber";
			this.txtCompanyBusinessNumber.Size = new System.Drawing.Size(300, 20);
			//
			// label22
			//
			this.label22.Location = new System.Drawing.Point(10, 295);
			this.label22.Name = "label22";
			this.label22.Size = new System.Drawing.Size(230, 20);
			this.label22.Text = "Ellanor Company Number:";
			//
			// txtEllanorCompanyNumber
			//
			this.txtEllanorCompanyNumber.Location = new System.Drawing.Point(245, 292);
			this.txtEllanorCompanyNumber.Name = "txtEllanorCompanyNumber";
			this.txtEllanorCompanyNumber.Size = new System.Drawing.Size(300, 20);
			//
			// label23
			//
			this.label23.Location = new System.Drawing.Point(10, 323);
			this.label23.Name = "label23";
			this.label23.Size = new System.Drawing.Size(230, 20);
			this.label23.Text = "Company Currency Code:";
			//
			// txtEllanorCurrencyCode
			//
			this.txtEllanorCurrencyCode.Location = new System.Drawing.Point(245, 320);
			this.txtEllanorCurrencyCode.Name = "txtEllanorCurrencyCode";
			this.txtEllanorCurrencyCode.Size = new System.Drawing.Size(300, 20);
			//
			// btnUpdateGeneralSettings
			//
			this.btnUpdateGeneralSettings.Location = new System.Drawing.Point(648, 534);
			this.btnUpdateGeneralSettings.Name = "btnUpdateGeneralSettings";
			this.btnUpdateGeneralSettings.Size = new System.Drawing.Size(120, 28);
			this.btnUpdateGeneralSettings.Text = "Save Settings";
			this.btnUpdateGeneralSettings.Click += new System.EventHandler(this.btnUpdateGeneralSettings_Click);
			this.btnUpdateGeneralSettings.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			//
			// label72
			//
			this.label72.Location = new System.Drawing.Point(10, 17);
			this.label72.Name = "label72";
			this.label72.Size = new System.Drawing.Size(260, 20);
			this.label72.Text = "Product Prices Are Stored For:";
			//
			// cmbProductPricingStoredFor
			//
			this.cmbProductPricingStoredFor.Location = new System.Drawing.Point(275, 14);
			this.cmbProductPricingStoredFor.Name = "cmbProductPricingStoredFor";
			this.cmbProductPricingStoredFor.Size = new System.Drawing.Size(300, 21);
			this.cmbProductPricingStoredFor.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbProductPricingStoredFor.Items.AddRange(new object[] { "Unit", "Pack" });
			//
			// label73
			//
			this.label73.Location = new System.Drawing.Point(10, 47);
			this.label73.Name = "label73";
			this.label73.Size = new System.Drawing.Size(260, 20);
			this.label73.Text = "Export Contract Pricing:";
			//
			// cmbExportContractProductPricing
			//
			this.cmbExportContractProductPricing.Location = new System.Drawing.Point(275, 44);
			this.cmbExportContractProductPricing.Name = "cmbExportContractProductPricing";
			this.cmbExportContractProductPricing.Size = new System.Drawing.Size(300, 21);
			this.cmbExportContractProductPricing.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbExportContractProductPricing.Items.AddRange(new object[] { "Yes", "No" });
			//
			// label74
			//
			this.label74.Location = new System.Drawing.Point(10, 77);
			this.label74.Name = "label74";
			this.label74.Size = new System.Drawing.Size(260, 20);
			this.label74.Text = "Export Category Discount Matrix Pricing:";
			//
			// cmbExportCategoryDiscountMatrixProductPricing
			//
			this.cmbExportCategoryDiscountMatrixProductPricing.Location = new System.Drawing.Point(275, 74);
			this.cmbExportCategoryDiscountMatrixProductPricing.Name = "cmbExportCategoryDiscountMatrixProductPricing";
			this.cmbExportCategoryDiscountMatrixProductPricing.Size = new System.Drawing.Size(300, 21);
			this.cmbExportCategoryDiscountMatrixProductPricing.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbExportCategoryDiscountMatrixProductPricing.Items.AddRange(new object[] { "Yes", "Group Pricing By Discount Category", "No" });
			//
			// label101
			//
			this.label101.Location = new System.Drawing.Point(10, 107);
			this.label101.Name = "label101";
			this.label101.Size = new System.Drawing.Size(260, 20);
			this.label101.Text = "Group Contract Category Discount Pricing:";
			//
			// cmbGroupContractCategoryDiscountPricing
			//
			this.cmbGroupContractCategoryDiscountPricing.Location = new System.Drawing.Point(275, 104);
			this.cmbGroupContractCategoryDiscountPricing.Name = "cmbGroupContractCategoryDiscountPricing";
			this.cmbGroupContractCategoryDiscountPricing.Size = new System.Drawing.Size(300, 21);
			this.cmbGroupContractCategoryDiscountPricing.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbGroupContractCategoryDiscountPricing.Items.AddRange(new object[] { "Yes", "No" });
			//
			// label75
			//
			this.label75.Location = new System.Drawing.Point(10, 143);
			this.label75.Name = "label75";
			this.label75.Size = new System.Drawing.Size(700, 20);
			this.label75.Text = "Prices and contracts are read when account product pricing is exported; save them on the General tab.";
			//
			// chkSettingProductGetPOArrivalDates
			//
			this.chkSettingProductGetPOArrivalDates.Location = new System.Drawing.Point(10, 12);
			this.chkSettingProductGetPOArrivalDates.Name = "chkSettingProductGetPOArrivalDates";
			this.chkSettingProductGetPOArrivalDates.Size = new System.Drawing.Size(500, 20);
			this.chkSettingProductGetPOArrivalDates.Text = "Get the next stock arrival date of products from open purchase orders";
			this.chkSettingProductGetPOArrivalDates.CheckedChanged += new System.EventHandler(this.chkSettingProductGetPOArrivalDates_CheckedChanged);
			//
			// label78
			//
			this.label78.Location = new System.Drawing.Point(10, 45);
			this.label78.Name = "label78";
			this.label78.Size = new System.Drawing.Size(260, 20);
			this.label78.Text = "Look At Purchase Orders From (months):";
			//
			// txtProductPOArrivalFromDateTime
			//
			this.txtProductPOArrivalFromDateTime.Location = new System.Drawing.Point(275, 42);
			this.txtProductPOArrivalFromDateTime.Name = "txtProductPOArrivalFromDateTime";
			this.txtProductPOArrivalFromDateTime.Size = new System.Drawing.Size(100, 20);
			//
			// label79
			//
			this.label79.Location = new System.Drawing.Point(10, 75);
			this.label79.Name = "label79";
			this.label79.Size = new System.Drawing.Size(260, 20);
			this.label79.Text = "Arrival Date Format:";
			//
			// txtProductPOArrivalDateFormat
			//
			this.txtProductPOArrivalDateFormat.Location = new System.Drawing.Point(275, 72);
			this.txtProductPOArrivalDateFormat.Name = "txtProductPOArrivalDateFormat";
			this.txtProductPOArrivalDateFormat.Size = new System.Drawing.Size(200, 20);
			//
			// label80
			//
			this.label80.Location = new System.Drawing.Point(10, 105);
			this.label80.Name = "label80";
			this.label80.Size = new System.Drawing.Size(260, 20);
			this.label80.Text = "Product Field Holding The Date:";
			//
			// cmbProductPOArrivalWebField
			//
			this.cmbProductPOArrivalWebField.Location = new System.Drawing.Point(275, 102);
			this.cmbProductPOArrivalWebField.Name = "cmbProductPOArrivalWebField";
			this.cmbProductPOArrivalWebField.Size = new System.Drawing.Size(200, 21);
			this.cmbProductPOArrivalWebField.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbProductPOArrivalWebField.Items.AddRange(new object[] { "description1", "description2", "description3", "description4" });
			//
			// label95
			//
			this.label95.Location = new System.Drawing.Point(10, 135);
			this.label95.Name = "label95";
			this.label95.Size = new System.Drawing.Size(260, 20);
			this.label95.Text = "Invoice Line Reference Line Code Field:";
			//
			// txtAccountEnquiryInvoiceLineReferenceLineCodeField
			//
			this.txtAccountEnquiryInvoiceLineReferenceLineCodeField.Location = new System.Drawing.Point(275, 132);
			this.txtAccountEnquiryInvoiceLineReferenceLineCodeField.Name = "txtAccountEnquiryInvoiceLineReferenceLineCodeField";
			this.txtAccountEnquiryInvoiceLineReferenceLineCodeField.Size = new System.Drawing.Size(200, 20);
			//
			// label96
			//
			this.label96.Location = new System.Drawing.Point(10, 165);
			this.label96.Name = "label96";
			this.label96.Size = new System.Drawing.Size(260, 20);
			this.label96.Text = "Record Line Unit Price Includes Tax:";
			//
			// cmbAccountEnquiryRecordLineIsUnitPriceIncTax
			//
			this.cmbAccountEnquiryRecordLineIsUnitPriceIncTax.Location = new System.Drawing.Point(275, 162);
			this.cmbAccountEnquiryRecordLineIsUnitPriceIncTax.Name = "cmbAccountEnquiryRecordLineIsUnitPriceIncTax";
			this.cmbAccountEnquiryRecordLineIsUnitPriceIncTax.Size = new System.Drawing.Size(200, 21);
			this.cmbAccountEnquiryRecordLineIsUnitPriceIncTax.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbAccountEnquiryRecordLineIsUnitPriceIncTax.Items.AddRange(new object[] { "Yes", "No" });
			//
			// label25
			//
			this.label25.Location = new System.Drawing.Point(10, 13);
			this.label25.Name = "label25";
			this.label25.Size = new System.Drawing.Size(100, 20);
			this.label25.Text = "Data Export:";
			//
			// cmbExportType
			//
			this.cmbExportType.Location = new System.Drawing.Point(115, 10);
			this.cmbExportType.Name = "cmbExportType";
			this.cmbExportType.Size = new System.Drawing.Size(360, 21);
			this.cmbExportType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbExportType.SelectedValueChanged += new System.EventHandler(this.cmbExportType_SelectedValueChanged);
			//
			// btnExportTestQuery
			//
			this.btnExportTestQuery.Location = new System.Drawing.Point(490, 8);
			this.btnExportTestQuery.Name = "btnExportTestQuery";
			this.btnExportTestQuery.Size = new System.Drawing.Size(120, 25);
			this.btnExportTestQuery.Text = "Test Query";
			this.btnExportTestQuery.Click += new System.EventHandler(this.btnExportTestQuery_Click);
			//
			// tbcExports
			//
			this.tbcExports.Controls.Add(this.tabPage13);
			this.tbcExports.Controls.Add(this.tabPage14);
			this.tbcExports.Controls.Add(this.tabPage15);
			this.tbcExports.Location = new System.Drawing.Point(8, 42);
			this.tbcExports.Name = "tbcExports";
			this.tbcExports.Size = new System.Drawing.Size(760, 490);
			this.tbcExports.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			//
			// tabPage13
			//
			this.tabPage13.Controls.Add(this.groupBox2);
			this.tabPage13.Location = new System.Drawing.Point(4, 22);
			this.tabPage13.Name = "tabPage13";
			this.tabPage13.Size = new System.Drawing.Size(752, 464);
			this.tabPage13.Text = "Query";
			this.tabPage13.Padding = new System.Windows.Forms.Padding(3);
			this.tabPage13.UseVisualStyleBackColor = true;
			//
			// tabPage14
			//
			this.tabPage14.Controls.Add(this.groupBox3);
			this.tabPage14.Location = new System.Drawing.Point(4, 22);
			this.tabPage14.Name = "tabPage14";
			this.tabPage14.Size = new System.Drawing.Size(752, 464);
			this.tabPage14.Text = "Fields";
			this.tabPage14.Padding = new System.Windows.Forms.Padding(3);
			this.tabPage14.UseVisualStyleBackColor = true;
			//
			// tabPage15
			//
			this.tabPage15.Controls.Add(this.groupBox1);
			this.tabPage15.Location = new System.Drawing.Point(4, 22);
			this.tabPage15.Name = "tabPage15";
			this.tabPage15.Size = new System.Drawing.Size(752, 464);
			this.tabPage15.Text = "Data Intervals";
			this.tabPage15.Padding = new System.Windows.Forms.Padding(3);
			this.tabPage15.UseVisualStyleBackColor = true;
			//
			// groupBox2
			//
			this.groupBox2.Controls.Add(this.label7);
			this.groupBox2.Controls.Add(this.txtExportDBTable);
			this.groupBox2.Controls.Add(this.label30);
			this.groupBox2.Controls.Add(this.rtbDBTableJoins);
			this.groupBox2.Controls.Add(this.label26);
			this.groupBox2.Controls.Add(this.rtbDBConditions);
			this.groupBox2.Controls.Add(this.btnUpdateExportSettings);
			this.groupBox2.Location = new System.Drawing.Point(6, 6);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(740, 440);
			this.groupBox2.Text = "Source Of The Data";
			this.groupBox2.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			//
			// label7
			//
			this.label7.Location = new System.Drawing.Point(10, 25);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(120, 20);
			this.label7.Text = "Table:";
			//
			// txtExportDBTable
			//
			this.txtExportDBTable.Location = new System.Drawing.Point(135, 22);
			this.txtExportDBTable.Name = "txtExportDBTable";
			this.txtExportDBTable.Size = new System.Drawing.Size(590, 20);
			//
			// label30
			//
			this.label30.Location = new System.Drawing.Point(10, 55);
			this.label30.Name = "label30";
			this.label30.Size = new System.Drawing.Size(120, 20);
			this.label30.Text = "Table Joins:";
			//
			// rtbDBTableJoins
			//
			this.rtbDBTableJoins.Location = new System.Drawing.Point(135, 52);
			this.rtbDBTableJoins.Name = "rtbDBTableJoins";
			this.rtbDBTableJoins.Size = new System.Drawing.Size(590, 150);
			//
			// label26
			//
			this.label26.Location = new System.Drawing.Point(10, 213);
			this.label26.Name = "label26";
			this.label26.Size = new System.Drawing.Size(120, 20);
			this.label26.Text = "Conditions:";
			//
			// rtbDBConditions
			//
			this.rtbDBConditions.Location = new System.Drawing.Point(135, 210);
			this.rtbDBConditions.Name = "rtbDBConditions";
			this.rtbDBConditions.Size = new System.Drawing.Size(590, 150);
			//
			// btnUpdateExportSettings
			//
			this.btnUpdateExportSettings.Location = new System.Drawing.Point(605, 400);
			this.btnUpdateExportSettings.Name = "btnUpdateExportSettings";
			this.btnUpdateExportSettings.Size = new System.Drawing.Size(120, 28);
			this.btnUpdateExportSettings.Text = "Save Query";
			this.btnUpdateExportSettings.Click += new System.EventHandler(this.btnUpdateExportSettings_Click);
			//
			// groupBox3
			//
			this.groupBox3.Controls.Add(this.dgvExportDataFields);
			this.groupBox3.Controls.Add(this.chkExportShowTechDataFields);
			this.groupBox3.Controls.Add(this.label12);
			this.groupBox3.Controls.Add(this.btnReloadDBFields);
			this.groupBox3.Location = new System.Drawing.Point(6, 6);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(740, 440);
			this.groupBox3.Text = "Fields Of The Data Export";
			this.groupBox3.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			//
			// dgvExportDataFields
			//
			this.dgvExportDataFields.Location = new System.Drawing.Point(10, 20);
			this.dgvExportDataFields.Name = "dgvExportDataFields";
			this.dgvExportDataFields.Size = new System.Drawing.Size(720, 370);
			this.dgvExportDataFields.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.dgvExportDataFields.AllowUserToAddRows = false;
			this.dgvExportDataFields.AllowUserToDeleteRows = false;
			this.dgvExportDataFields.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dgvExportDataFields.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] { this.ConnectorExportField_id, this.Column7, this.Column2, this.Column6, this.Column1, this.Column5, this.Column3, this.Column4 });
			this.dgvExportDataFields.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvExportDataFields_CellValueChanged);
			this.dgvExportDataFields.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvExportDataFields_CellContentClick);
			this.dgvExportDataFields.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dgvExportDataFields_KeyDown);
			//
			// ConnectorExportField_id
			//
			this.ConnectorExportField_id.HeaderText = "ID";
			this.ConnectorExportField_id.Name = "ConnectorExportField_id";
			this.ConnectorExportField_id.Visible = false;
			this.ConnectorExportField_id.ReadOnly = true;
			//
			// Column7
			//
			this.Column7.HeaderText = "Active";
			this.Column7.Name = "Column7";
			//
			// Column2
			//
			this.Column2.HeaderText = "Field";
			this.Column2.Name = "Column2";
			this.Column2.ReadOnly = true;
			//
			// Column6
			//
			this.Column6.HeaderText = "Field Name";
			this.Column6.Name = "Column6";
			this.Column6.Visible = false;
			this.Column6.ReadOnly = true;
			//
			// Column1
			//
			this.Column1.HeaderText = "Source Field Label";
			this.Column1.Name = "Column1";
			this.Column1.ReadOnly = true;
			//
			// Column5
			//
			this.Column5.HeaderText = "Source Field";
			this.Column5.Name = "Column5";
			this.Column5.Visible = false;
			//
			// Column3
			//
			this.Column3.HeaderText = "Custom Source";
			this.Column3.Name = "Column3";
			//
			// Column4
			//
			this.Column4.HeaderText = "Custom Source Field";
			this.Column4.Name = "Column4";
			this.Column4.Visible = false;
			//
			// chkExportShowTechDataFields
			//
			this.chkExportShowTechDataFields.Location = new System.Drawing.Point(10, 400);
			this.chkExportShowTechDataFields.Name = "chkExportShowTechDataFields";
			this.chkExportShowTechDataFields.Size = new System.Drawing.Size(200, 20);
			this.chkExportShowTechDataFields.Text = "Show technical fields";
			this.chkExportShowTechDataFields.CheckedChanged += new System.EventHandler(this.chkExportShowTechDataFields_CheckedChanged);
			this.chkExportShowTechDataFields.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			//
			// label12
			//
			this.label12.Location = new System.Drawing.Point(220, 403);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(360, 20);
			this.label12.Text = "Click a check box to change it; fields are saved as they change.";
			this.label12.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			//
			// btnReloadDBFields
			//
			this.btnReloadDBFields.Location = new System.Drawing.Point(605, 398);
			this.btnReloadDBFields.Name = "btnReloadDBFields";
			this.btnReloadDBFields.Size = new System.Drawing.Size(120, 28);
			this.btnReloadDBFields.Text = "Reload Fields";
			this.btnReloadDBFields.Click += new System.EventHandler(this.btnReloadDBFields_Click);
			this.btnReloadDBFields.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			//
			// groupBox1
			//
			this.groupBox1.Controls.Add(this.chkExportUseDataIntervals);
			this.groupBox1.Controls.Add(this.label3);
			this.groupBox1.Controls.Add(this.txtExportIntervalDataTable);
			this.groupBox1.Controls.Add(this.label4);
			this.groupBox1.Controls.Add(this.txtExportIntervalDataField);
			this.groupBox1.Controls.Add(this.label5);
			this.groupBox1.Controls.Add(this.cmbExportIntervalDataType);
			this.groupBox1.Controls.Add(this.label6);
			this.groupBox1.Controls.Add(this.txtExportIntervalSize);
			this.groupBox1.Controls.Add(this.btnDBExportInterval);
			this.groupBox1.Location = new System.Drawing.Point(6, 6);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(740, 440);
			this.groupBox1.Text = "Export The Data In Intervals";
			this.groupBox1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			//
			// chkExportUseDataIntervals
			//
			this.chkExportUseDataIntervals.Location = new System.Drawing.Point(10, 22);
			this.chkExportUseDataIntervals.Name = "chkExportUseDataIntervals";
			this.chkExportUseDataIntervals.Size = new System.Drawing.Size(300, 20);
			this.chkExportUseDataIntervals.Text = "Export the data in intervals";
			//
			// label3
			//
			this.label3.Location = new System.Drawing.Point(10, 55);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(200, 20);
			this.label3.Text = "Interval Table:";
			//
			// txtExportIntervalDataTable
			//
			this.txtExportIntervalDataTable.Location = new System.Drawing.Point(215, 52);
			this.txtExportIntervalDataTable.Name = "txtExportIntervalDataTable";
			this.txtExportIntervalDataTable.Size = new System.Drawing.Size(300, 20);
			//
			// label4
			//
			this.label4.Location = new System.Drawing.Point(10, 83);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(200, 20);
			this.label4.Text = "Interval Field:";
			//
			// txtExportIntervalDataField
			//
			this.txtExportIntervalDataField.Location = new System.Drawing.Point(215, 80);
			this.txtExportIntervalDataField.Name = "txtExportIntervalDataField";
			this.txtExportIntervalDataField.Size = new System.Drawing.Size(300, 20);
			//
			// label5
			//
			this.label5.Location = new System.Drawing.Point(10, 111);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(200, 20);
			this.label5.Text = "Interval Data Type:";
			//
			// cmbExportIntervalDataType
			//
			this.cmbExportIntervalDataType.Location = new System.Drawing.Point(215, 108);
			this.cmbExportIntervalDataType.Name = "cmbExportIntervalDataType";
			this.cmbExportIntervalDataType.Size = new System.Drawing.Size(300, 21);
			this.cmbExportIntervalDataType.Items.AddRange(new object[] { "DATE", "INTEGER" });
			//
			// label6
			//
			this.label6.Location = new System.Drawing.Point(10, 139);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(200, 20);
			this.label6.Text = "Interval Size:";
			//
			// txtExportIntervalSize
			//
			this.txtExportIntervalSize.Location = new System.Drawing.Point(215, 136);
			this.txtExportIntervalSize.Name = "txtExportIntervalSize";
			this.txtExportIntervalSize.Size = new System.Drawing.Size(100, 20);
			//
			// btnDBExportInterval
			//
			this.btnDBExportInterval.Location = new System.Drawing.Point(605, 400);
			this.btnDBExportInterval.Name = "btnDBExportInterval";
			this.btnDBExportInterval.Size = new System.Drawing.Size(120, 28);
			this.btnDBExportInterval.Text = "Save Intervals";
			this.btnDBExportInterval.Click += new System.EventHandler(this.btnDBExportInterval_Click);
			//
			// label66
			//
			this.label66.Location = new System.Drawing.Point(10, 13);
			this.label66.Name = "label66";
			this.label66.Size = new System.Drawing.Size(110, 20);
			this.label66.Text = "Routine Type:";
			//
			// cmbAdaptorRoutineTypes
			//
			this.cmbAdaptorRoutineTypes.Location = new System.Drawing.Point(125, 10);
			this.cmbAdaptorRoutineTypes.Name = "cmbAdaptorRoutineTypes";
			this.cmbAdaptorRoutineTypes.Size = new System.Drawing.Size(360, 21);
			this.cmbAdaptorRoutineTypes.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbAdaptorRoutineTypes.SelectedValueChanged += new System.EventHandler(this.cmbAdaptorRoutineTypes_SelectedValueChanged);
			//
			// btnCreateAdaptorRoutine
			//
			this.btnCreateAdaptorRoutine.Location = new System.Drawing.Point(500, 8);
			this.btnCreateAdaptorRoutine.Name = "btnCreateAdaptorRoutine";
			this.btnCreateAdaptorRoutine.Size = new System.Drawing.Size(130, 25);
			this.btnCreateAdaptorRoutine.Text = "Create Routine";
			this.btnCreateAdaptorRoutine.Click += new System.EventHandler(this.btnCreateAdaptorRoutine_Click);
			//
			// label67
			//
			this.label67.Location = new System.Drawing.Point(10, 43);
			this.label67.Name = "label67";
			this.label67.Size = new System.Drawing.Size(110, 20);
			this.label67.Text = "Routine:";
			//
			// cmbAdaptorRoutines
			//
			this.cmbAdaptorRoutines.Location = new System.Drawing.Point(125, 40);
			this.cmbAdaptorRoutines.Name = "cmbAdaptorRoutines";
			this.cmbAdaptorRoutines.Size = new System.Drawing.Size(360, 21);
			this.cmbAdaptorRoutines.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbAdaptorRoutines.SelectedValueChanged += new System.EventHandler(this.cmbAdaptorRoutines_SelectedValueChanged);
			//
			// btnDeleteAdaptorRoutine
			//
			this.btnDeleteAdaptorRoutine.Location = new System.Drawing.Point(500, 38);
			this.btnDeleteAdaptorRoutine.Name = "btnDeleteAdaptorRoutine";
			this.btnDeleteAdaptorRoutine.Size = new System.Drawing.Size(130, 25);
			this.btnDeleteAdaptorRoutine.Text = "Delete Routine";
			this.btnDeleteAdaptorRoutine.Click += new System.EventHandler(this.btnDeleteAdaptorRoutine_Click);
			//
			// label68
			//
			this.label68.Location = new System.Drawing.Point(10, 73);
			this.label68.Name = "label68";
			this.label68.Size = new System.Drawing.Size(110, 20);
			this.label68.Text = "Routine Label:";
			//
			// txtAdaptorRoutineLabel
			//
			this.txtAdaptorRoutineLabel.Location = new System.Drawing.Point(125, 70);
			this.txtAdaptorRoutineLabel.Name = "txtAdaptorRoutineLabel";
			this.txtAdaptorRoutineLabel.Size = new System.Drawing.Size(360, 20);
			//
			// btnAdaptorRoutineSave
			//
			this.btnAdaptorRoutineSave.Location = new System.Drawing.Point(500, 68);
			this.btnAdaptorRoutineSave.Name = "btnAdaptorRoutineSave";
			this.btnAdaptorRoutineSave.Size = new System.Drawing.Size(130, 25);
			this.btnAdaptorRoutineSave.Text = "Save Label";
			this.btnAdaptorRoutineSave.Click += new System.EventHandler(this.btnAdaptorRoutineSave_Click);
			//
			// tabControl2
			//
			this.tabControl2.Controls.Add(this.tabPage4);
			this.tabControl2.Controls.Add(this.tabPage6);
			this.tabControl2.Location = new System.Drawing.Point(8, 102);
			this.tabControl2.Name = "tabControl2";
			this.tabControl2.Size = new System.Drawing.Size(760, 430);
			this.tabControl2.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			//
			// tabPage4
			//
			this.tabPage4.Controls.Add(this.dgvAdaptorRoutineFields);
			this.tabPage4.Controls.Add(this.btnRoutineDataFieldAdd);
			this.tabPage4.Location = new System.Drawing.Point(4, 22);
			this.tabPage4.Name = "tabPage4";
			this.tabPage4.Size = new System.Drawing.Size(752, 404);
			this.tabPage4.Text = "Data Fields";
			this.tabPage4.Padding = new System.Windows.Forms.Padding(3);
			this.tabPage4.UseVisualStyleBackColor = true;
			//
			// tabPage6
			//
			this.tabPage6.Controls.Add(this.dgvAdaptorRoutineProperties);
			this.tabPage6.Location = new System.Drawing.Point(4, 22);
			this.tabPage6.Name = "tabPage6";
			this.tabPage6.Size = new System.Drawing.Size(752, 404);
			this.tabPage6.Text = "Properties";
			this.tabPage6.Padding = new System.Windows.Forms.Padding(3);
			this.tabPage6.UseVisualStyleBackColor = true;
			//
			// dgvAdaptorRoutineFields
			//
			this.dgvAdaptorRoutineFields.Location = new System.Drawing.Point(6, 6);
			this.dgvAdaptorRoutineFields.Name = "dgvAdaptorRoutineFields";
			this.dgvAdaptorRoutineFields.Size = new System.Drawing.Size(740, 352);
			this.dgvAdaptorRoutineFields.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.dgvAdaptorRoutineFields.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dgvAdaptorRoutineFields.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] { this.ConnectorImportField_id, this.IsActive, this.SourceFieldLabel, this.SourceField, this.DestinationField, this.DestinationFieldLabel, this.DataType, this.DestinationDataLength });
			this.dgvAdaptorRoutineFields.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(this.dgvAdaptorRoutineFields_EditingControlShowing);
			this.dgvAdaptorRoutineFields.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.dgvAdaptorRoutineFields_CellBeginEdit);
			this.dgvAdaptorRoutineFields.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.dgvAdaptorRoutineFields_CellValidating);
			this.dgvAdaptorRoutineFields.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvAdaptorRoutineFields_CellEndEdit);
			this.dgvAdaptorRoutineFields.DefaultValuesNeeded += new System.Windows.Forms.DataGridViewRowEventHandler(this.dgvAdaptorRoutineFields_DefaultValuesNeeded);
			this.dgvAdaptorRoutineFields.UserDeletingRow += new System.Windows.Forms.DataGridViewRowCancelEventHandler(this.dgvAdaptorRoutineFields_UserDeletingRow);
			this.dgvAdaptorRoutineFields.UserAddedRow += new System.Windows.Forms.DataGridViewRowEventHandler(this.dgvAdaptorRoutineFields_UserAddedRow);
			//
			// ConnectorImportField_id
			//
			this.ConnectorImportField_id.HeaderText = "ID";
			this.ConnectorImportField_id.Name = "ConnectorImportField_id";
			this.ConnectorImportField_id.Visible = false;
			this.ConnectorImportField_id.ReadOnly = true;
			//
			// IsActive
			//
			this.IsActive.HeaderText = "Active";
			this.IsActive.Name = "IsActive";
			//
			// SourceFieldLabel
			//
			this.SourceFieldLabel.HeaderText = "Source Field Label";
			this.SourceFieldLabel.Name = "SourceFieldLabel";
			//
			// SourceField
			//
			this.SourceField.HeaderText = "Source Field";
			this.SourceField.Name = "SourceField";
			//
			// DestinationField
			//
			this.DestinationField.HeaderText = "Destination Field Label";
			this.DestinationField.Name = "DestinationField";
			//
			// DestinationFieldLabel
			//
			this.DestinationFieldLabel.HeaderText = "Destination Field";
			this.DestinationFieldLabel.Name = "DestinationFieldLabel";
			//
			// DataType
			//
			this.DataType.HeaderText = "Data Type";
			this.DataType.Name = "DataType";
			//
			// DestinationDataLength
			//
			this.DestinationDataLength.HeaderText = "Length / Format";
			this.DestinationDataLength.Name = "DestinationDataLength";
			//
			// btnRoutineDataFieldAdd
			//
			this.btnRoutineDataFieldAdd.Location = new System.Drawing.Point(626, 366);
			this.btnRoutineDataFieldAdd.Name = "btnRoutineDataFieldAdd";
			this.btnRoutineDataFieldAdd.Size = new System.Drawing.Size(120, 28);
			this.btnRoutineDataFieldAdd.Text = "Add Field";
			this.btnRoutineDataFieldAdd.Click += new System.EventHandler(this.btnRoutineDataFieldAdd_Click);
			this.btnRoutineDataFieldAdd.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			//
			// dgvAdaptorRoutineProperties
			//
			this.dgvAdaptorRoutineProperties.Location = new System.Drawing.Point(6, 6);
			this.dgvAdaptorRoutineProperties.Name = "dgvAdaptorRoutineProperties";
			this.dgvAdaptorRoutineProperties.Size = new System.Drawing.Size(740, 388);
			this.dgvAdaptorRoutineProperties.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.dgvAdaptorRoutineProperties.AllowUserToAddRows = false;
			this.dgvAdaptorRoutineProperties.AllowUserToDeleteRows = false;
			this.dgvAdaptorRoutineProperties.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dgvAdaptorRoutineProperties.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] { this.AdaptorRoutinePropertyID, this.PropertyLabel, this.PropertyValue, this.PropertyDescription, this.ValidationRegex });
			this.dgvAdaptorRoutineProperties.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.dgvAdaptorRoutineProperties_CellValidating);
			this.dgvAdaptorRoutineProperties.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvAdaptorRoutineProperties_CellValueChanged);
			//
			// AdaptorRoutinePropertyID
			//
			this.AdaptorRoutinePropertyID.HeaderText = "ID";
			this.AdaptorRoutinePropertyID.Name = "AdaptorRoutinePropertyID";
			this.AdaptorRoutinePropertyID.Visible = false;
			this.AdaptorRoutinePropertyID.ReadOnly = true;
			//
			// PropertyLabel
			//
			this.PropertyLabel.HeaderText = "Setting";
			this.PropertyLabel.Name = "PropertyLabel";
			this.PropertyLabel.ReadOnly = true;
			//
			// PropertyValue
			//
			this.PropertyValue.HeaderText = "Value";
			this.PropertyValue.Name = "PropertyValue";
			this.PropertyValue.Width = 250;
			//
			// PropertyDescription
			//
			this.PropertyDescription.HeaderText = "Description";
			this.PropertyDescription.Name = "PropertyDescription";
			this.PropertyDescription.ReadOnly = true;
			this.PropertyDescription.Width = 300;
			//
			// ValidationRegex
			//
			this.ValidationRegex.HeaderText = "Value Type";
			this.ValidationRegex.Name = "ValidationRegex";
			this.ValidationRegex.Visible = false;
			this.ValidationRegex.ReadOnly = true;
			//
			// AccountingSettingsForm
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(800, 620);
			this.MinimumSize = new System.Drawing.Size(816, 659);
			this.Controls.Add(this.tabSettings);
			this.Name = "AccountingSettingsForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Ellanor Adaptor Settings";
			((System.ComponentModel.ISupportInitialize)(this.dgvExportDataFields)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dgvAdaptorRoutineFields)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dgvAdaptorRoutineProperties)).EndInit();
			this.tabPage6.ResumeLayout(false);
			this.tabPage4.ResumeLayout(false);
			this.tabControl2.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.groupBox3.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.tabPage15.ResumeLayout(false);
			this.tabPage14.ResumeLayout(false);
			this.tabPage13.ResumeLayout(false);
			this.tbcExports.ResumeLayout(false);
			this.tabPage3.ResumeLayout(false);
			this.tabPage2.ResumeLayout(false);
			this.tabControl1.ResumeLayout(false);
			this.groupBox5.ResumeLayout(false);
			this.tabRoutines.ResumeLayout(false);
			this.tabExports.ResumeLayout(false);
			this.tabPage5.ResumeLayout(false);
			this.tabPage7.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			this.tabSettings.ResumeLayout(false);
			this.tabPage1.PerformLayout();
			this.tabPage7.PerformLayout();
			this.tabPage5.PerformLayout();
			this.tabExports.PerformLayout();
			this.tabRoutines.PerformLayout();
			this.groupBox5.PerformLayout();
			this.tabPage2.PerformLayout();
			this.tabPage3.PerformLayout();
			this.tabPage13.PerformLayout();
			this.tabPage14.PerformLayout();
			this.tabPage15.PerformLayout();
			this.groupBox2.PerformLayout();
			this.groupBox3.PerformLayout();
			this.groupBox1.PerformLayout();
			this.tabPage4.PerformLayout();
			this.tabPage6.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion
	}
}
