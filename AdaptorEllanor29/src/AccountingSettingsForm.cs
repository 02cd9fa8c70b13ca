/*
 * Loads one adaptor's saved settings from a local database file into a Windows Forms settings
 * dialog, and loads its data mappings into the export tabs. The constructor builds the controls
 * and stores the database path and adaptor identity. It then calls loadConnectorProperties, which
 * runs one joined SELECT and maps each column onto a text box, check box or combo box index.
 * loadExportDataTypes binds the mapping list to cmbExportType and passes the first mapping to
 * loadExportData, which fills the export fields, records activeExportID and then loads that
 * mapping's fields. Failures raise an error message box, and a missing or failed properties query
 * also closes the form.
 */
using System;
using System.Windows.Forms;
using ConnectorLibrary;
using System.Xml.XPath;

namespace AdaptorEllanor29
{
	/// <summary>
	/// Summary description for AccountingSettingsForm.
	/// </summary>
	public partial class AccountingSettingsForm : System.Windows.Forms.Form,IAccountingSettingsForm
	{
		#region CLASS PROPERTIES
		//Define the class variables
		private string databaseFile = "";
		private TabControl tabSettings;
		private TabPage tabPage1;
		private GroupBox groupBox5;
		private Button btnUpdateGeneralSettings;
		private Label label42;
		private TextBox txtDataSourceUser;
		private Label label41;
		private TextBox txtDataSourcePass;
		private Label label38;
		private Label label27;
		private Label label24;
		private Button btnTextAccountingConnection;
		private TextBox txtDataSourceName;
		private Label label19;
		private TabPage tabExports;
		private TabControl tbcExports;
		private TabPage tabPage13;
		private GroupBox groupBox2;
		private RichTextBox rtbDBTableJoins;
		private Label label30;
		private Button btnUpdateExportSettings;
		private RichTextBox rtbDBConditions;
		private Label label26;
		private TextBox txtExportDBTable;
		private Label label8;
		private Label label7;
		private TabPage tabPage14;
		private GroupBox groupBox3;
		private Button btnReloadDBFields;
		private CheckBox chkExportShowTechDataFields;
		private Label label12;
		private DataGridView dgvExportDataFields;
		private TabPage tabPage15;
		private GroupBox groupBox1;
		private Label label35;
		private Label label34;
		private Label label33;
		private Button btnDBExportInterval;
		private Label label1;
		private Label label11;
		private TextBox txtExportIntervalSize;
		private ComboBox cmbExportIntervalDataType;
		private TextBox txtExportIntervalDataField;
		private TextBox txtExportIntervalDataTable;
		private CheckBox chkExportUseDataIntervals;
		private Label label3;
		private Label label6;
		private Label label5;
		private Label label4;
		private Label label25;
		private ComboBox cmbExportType;
		private Label label2;
		private Label label13;
		private Label label14;
		private TextBox txtDocumentFolderLocationXCBL3PO;
		private Label label10;
		private Label label9;
		private Label label16;
		private TextBox txtDocumentFolderLocationXCBL3Invoice;
		private Label label15;
		private Button btnFolderLocationXCBML3Invoice;
		private Button btnFolderLocationXCBML3PO;
		private Label label17;
		private Label label18;
		private TextBox txtDocumentXCBL3InvoicePostURL;
		private Label label20;
		private TextBox txtDocumentXCBL3InvoicePostUser;
		private TextBox txtDocumentXCBL3InvoicePostPass;
		private Label label21;
		private Label label23;
		private Label label22;
		private TabControl tabControl1;
		private TabPage tabPage2;
		private TabPage tabPage3;
		private Button btnDataConnectFolder;
		private TextBox txtOrderDataConnectFolder;
		private ComboBox cmbOrderPricingIncTax;
		private TextBox txtOrderDataConnectReceipt;
		private ComboBox cmbOrderSetPricing;
		private ComboBox cmbOrderWarehousing;
		private ComboBox cmbOrderMode;
		private ComboBox cmbDataConnectFileType;
		private ComboBox cmbOrderBackorder;
		private Label label43;
		private Label label40;
		private Label label39;
		private Label label37;
		private Label label36;
		private Label label32;
		private Label label31;
		private Label label29;
		private Label label28;
		private Label label45;
		private Label label44;
		private Label label46;
		private Label label49;
		private Label label48;
		private Label label47;
		private Label label50;
		private Label label51;
		private TextBox txtEllanorCompanyNumber;
		private TextBox txtCompanyBusinessNumber;
		private TextBox txtCompanyName;
		private TextBox txtEllanorCurrencyCode;
		private TextBox txtDocumentXCBL3InvoiceTaxRate;
		private TextBox txtDocumentXCBL3InvoiceTaxCode;
		private TextBox txtDocumentXCBL3InvoiceTaxCategoryCode;
		private Label label58;
		private Label label57;
		private Label label56;
		private Label label55;
		private Label label54;
		private Label label53;
		private Label label52;
		private Label label65;
		private Label label64;
		private Label label63;
		private Label label62;
		private Label label61;
		private Label label60;
		private Label label59;
		private TabPage tabRoutines;
		private ComboBox cmbAdaptorRoutineTypes;
		private Label label68;
		private Label label66;
		private Button btnDeleteAdaptorRoutine;
		private Button btnCreateAdaptorRoutine;
		private DataGridView dgvAdaptorRoutineFields;
		private ComboBox cmbAdaptorRoutines;
		private Label label69;
		private Label label67;
		private Button btnAdaptorRoutineSave;
		private TextBox txtAdaptorRoutineLabel;
		private TabControl tabControl2;
		private TabPage tabPage4;
		private TabPage tabPage6;
		private DataGridView dgvAdaptorRoutineProperties;
		private Label label70;
		private Label label71;
		private DataGridViewTextBoxColumn AdaptorRoutinePropertyID;
		private DataGridViewTextBoxColumn PropertyLabel;
		private DataGridViewTextBoxColumn PropertyValue;
		private DataGridViewTextBoxColumn PropertyDescription;
		private DataGridViewTextBoxColumn ValidationRegex;
		private Button btnRoutineDataFieldAdd;
		private DataGridViewTextBoxColumn ConnectorImportField_id;
		private DataGridViewCheckBoxColumn IsActive;
		private DataGridViewTextBoxColumn SourceFieldLabel;
		private DataGridViewComboBoxColumn SourceField;
		private DataGridViewTextBoxColumn DestinationField;
		private DataGridViewComboBoxColumn DestinationFieldLabel;
		private DataGridViewTextBoxColumn DataType;
		private DataGridViewTextBoxColumn DestinationDataLength;
		/// <summary>
		/// Set true only at the end of loadExportDataTypes, after the mapping list has been bound
		/// to cmbExportType, so code reading it can tell that the export list is populated.
		/// </summary>
		private bool exportFormLoaded = false;
		private bool routineFormLoaded = false;
		private Button btnExportTestQuery;
		private TabPage tabPage5;
		private Label label87;
		private Label label78;
		private Label label79;
		private Label label80;
		private TextBox txtProductPOArrivalFromDateTime;
		private Label label81;
		private Label label82;
		private TextBox txtProductPOArrivalDateFormat;
		private Label label83;
		private ComboBox cmbProductPOArrivalWebField;
		private Label label84;
		private Label label85;
		private CheckBox chkSettingProductGetPOArrivalDates;
		private Label label86;
		private TabPage tabPage7;
		private Label label77;
		private ComboBox cmbExportCategoryDiscountMatrixProductPricing;
		private Label label76;
		private ComboBox cmbExportContractProductPricing;
		private Label label75;
		private Label label74;
		private Label label73;
		private ComboBox cmbProductPricingStoredFor;
		private Label label72;
		private Label label90;
		private ComboBox cmbOrderSaleRoundingRecalculate;
		private Label label93;
		private Label label94;
		private ComboBox cmbOrderSaleSurchargeLinesShow;
		private Label label91;
		private Label label92;
		private Label label89;
		private ComboBox cmbOrderSalePaymentCommentLineShow;
		private Label label88;
		private ComboBox cmbOrderSaleRoundingDecimalPlaces;
		private Label label95;
		private Label label96;
		private Label label98;
		private Label label97;
		private TextBox txtAccountEnquiryInvoiceLineReferenceLineCodeField;
		private Label label99;
		private ComboBox cmbAccountEnquiryRecordLineIsUnitPriceIncTax;
		private Label label100;
		private DataGridViewTextBoxColumn ConnectorExportField_id;
		private DataGridViewCheckBoxColumn Column7;
		private DataGridViewTextBoxColumn Column2;
		private DataGridViewTextBoxColumn Column6;
		private DataGridViewTextBoxColumn Column1;
		private DataGridViewTextBoxColumn Column5;
		private DataGridViewCheckBoxColumn Column3;
		private DataGridViewTextBoxColumn Column4;
		private Label label102;
		private ComboBox cmbGroupContractCategoryDiscountPricing;
		private Label label101;
		/// <summary>
		/// Id of the mapping whose details fill the export tab; loadExportData updates it only when
		/// its query finds a row, so it stays 0 until one is found.
		/// </summary>
		private int activeExportID = 0;
		/// <summary>
		/// Public flag set true as the constructor's last step, after properties are loaded and the
		/// arrival date fields toggled; it is set even when loading failed and the form was
		/// scheduled to close.
		/// </summary>
		public bool formReady = false;
		/// <summary>
		/// Concatenated into the WHERE clause of every query in this form, so each read is limited
		/// to this one adaptor's rows.
		/// </summary>
		private int connectorAdaptorID = 0;
		private string adaptorKey = "";
		private bool routineFieldCellChanging = false;
		public const int DATA_EXPORT_COLUMN_INDEX_CUSTOM_DEFINITION = 7;
		private string adaptorName = "";
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		#endregion

		#region CLASS METHODS
		/// <summary>
		/// The order of steps matters: InitializeComponent must create the controls before
		/// loadConnectorProperties writes to them, and the toggle call runs after loading so it
		/// sees the stored check box state.
		/// </summary>
		public AccountingSettingsForm(string databaseFile, int connectorAdaptorID, string adaptorKey, string adaptorName)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// These assignments must come before loadConnectorProperties, whose SQL reads
			// connectorAdaptorID and which opens databaseFile.
			this.databaseFile = databaseFile;
			this.connectorAdaptorID = connectorAdaptorID;
			this.adaptorKey = adaptorKey;
			this.adaptorName = adaptorName;
			//
			//Load up the connector properties from the local database
			//
			this.loadConnectorProperties();
			//
			//Remove the third export tab
			tbcExports.TabPages.RemoveAt(2);
			//
			//Then toggle the fields
			toggleProductPurchaseOrderArrivalDateFields();
			//
			//Set the form ready parameter for other form routines
			//
			this.formReady = true;
		}

		/// <summary>
		/// Returns true and does nothing else, so a caller gets success whatever state the form is
		/// in.
		/// </summary>
		public bool showForm()
		{
			return true;
		}

		/// <summary>
		/// Returns true without doing any setup; the real setup happens in the constructor.
		/// </summary>
		public bool initialiseForm()
		{
			return true;
		}

		/// <summary>
		/// Returns true without closing or disposing the form.
		/// </summary>
		public bool closeForm()
		{
			return true;
		}

		/// <summary>
		/// Reads the single adaptor_properties_Ellanor29 row for this adaptor and copies each
		/// column into its control. Text columns go straight into text boxes, and coded columns are
		/// turned into combo box indexes by exact, case-sensitive string comparison. If the query
		/// fails or does not return exactly one row, an error is shown and the form closes.
		/// </summary>
		public void loadConnectorProperties()
		{
			
			// The INNER JOIN means a properties row is found only if a matching connector_adaptor
			// row also exists. connectorAdaptorID is an int, so it is written into the SQL as
			// digits.
			string selectConnectorPropertiesSQL = "SELECT " +
													"`DataSourceName`, " +
													"`DataSourceUser`," +
													"`DataSourcePass`," +
													"`DocumentFolderLocationXCBL3PO`," +
													"`DocumentFolderLocationXCBL3Invoice`," +
													"`DocumentXCBL3InvoicePostURL`," +
													"`DocumentXCBL3InvoicePostUser`," +
													"`DocumentXCBL3InvoicePostPass`, " +
													"`orderAllowBackorder`, " +
													"`orderDataConnectFileType`, " +
													"`orderMode`, " +
													"`multiWarehousing`, " +
													"`dataConnectReceipt`, " +
													"`orderAddLinePrices`, " +
													"`orderPricesTaxFormat`, " +
													"`dataConnectFileFullPath`, " +
													"`CompanyBusinessNumber`, " +
													"`CompanyCurrencyISOCode`, " +
													"`CompanyAccountingCode`, " +
													"`CompanyName`, " +
													"`DocumentXCBL3InvoiceTaxCategoryCode`, " +
													"`DocumentXCBL3InvoiceTaxCode`, " +
													"`DocumentXCBL3InvoiceTaxRate`, " +
													"`ProductPricingStoredFor`, " +
													"`ExportContractProductPricing`, " +
													"`ExportCategoryDiscountMatrixProductPricing`, " +
													"`GetProductPOStockArrivalDates`, " +
													"`ProductPOStockArrivalFromDateTime`, " +
													"`ProductPOStockArrivalWebField`, " +
													"`ProductPOStockArrivalDateFormat`, " +
													"`OrderSalePaymentCommentLineShow`, " +
													"`OrderSaleSurchargeLinesShow`, " +
													"`OrderSaleRoundingRecalculate`, " +
													"`OrderSaleRoundingDecimalPlaces`, " +
													"`AccountEnquiryInvoiceLineReferenceLineCodeField`, " +
													"`AccountEnquiryRecordLineIsUnitPriceIncTax`, " +
												    "`GroupContractCategoryDiscountPricing` " +
													"FROM adaptor_properties_Ellanor29 " + 
													"INNER JOIN connector_adaptor ON (connector_adaptor.connectorAdaptor_id = adaptor_properties_Ellanor29.connectorAdaptor_id) " +
													"WHERE connector_adaptor.ConnectorAdaptor_id = " + connectorAdaptorID;

			// The dbResult is used through three members: result tells whether the query ran,
			// resultSet holds the rows as a table, and message holds the error text shown on
			// failure.
			dbResult result = LocalDatabaseConnector.executeQuery(selectConnectorPropertiesSQL, databaseFile);
			if(result.result)
			{
				// Exactly one row is required: zero rows and duplicate rows both take the else
				// branch and close the form.
				if(result.resultSet.Rows.Count==1)
				{
					//Load results into further table
					try
					{
						// Direct string casts throw InvalidCastException when a column holds
						// DBNull; this is caught below. Controls assigned before the failing
						// column keep their new values, and every later control keeps its designer
						// default.
						this.txtDataSourceName.Text = (string)result.resultSet.Rows[0]["DataSourceName"];			
						this.txtDataSourceUser.Text = (string)result.resultSet.Rows[0]["DataSourceUser"];
						this.txtDataSourcePass.Text = (string)result.resultSet.Rows[0]["DataSourcePass"];
						this.txtDocumentFolderLocationXCBL3PO.Text = (string)result.resultSet.Rows[0]["DocumentFolderLocationXCBL3PO"];
						this.txtDocumentFolderLocationXCBL3Invoice.Text = (string)result.resultSet.Rows[0]["DocumentFolderLocationXCBL3Invoice"];
						this.txtDocumentXCBL3InvoicePostURL.Text = (string)result.resultSet.Rows[0]["DocumentXCBL3InvoicePostURL"];
						this.txtDocumentXCBL3InvoicePostUser.Text = (string)result.resultSet.Rows[0]["DocumentXCBL3InvoicePostUser"];
						this.txtDocumentXCBL3InvoicePostPass.Text = (string)result.resultSet.Rows[0]["DocumentXCBL3InvoicePostPass"];
						this.txtOrderDataConnectReceipt.Text = (string)result.resultSet.Rows[0]["dataConnectReceipt"];
						this.txtOrderDataConnectFolder.Text = (string)result.resultSet.Rows[0]["dataConnectFileFullPath"];
						this.txtDocumentXCBL3InvoiceTaxCategoryCode.Text = (string)result.resultSet.Rows[0]["DocumentXCBL3InvoiceTaxCategoryCode"];
						this.txtDocumentXCBL3InvoiceTaxCode.Text = (string)result.resultSet.Rows[0]["DocumentXCBL3InvoiceTaxCode"];
						// Convert.ToDecimal also throws InvalidCastException on DBNull. ToString
						// formats the rate using the current culture, so the decimal separator
						// shown depends on the machine's settings.
						this.txtDocumentXCBL3InvoiceTaxRate.Text = Convert.ToDecimal(result.resultSet.Rows[0]["DocumentXCBL3InvoiceTaxRate"]).ToString();
						this.txtEllanorCurrencyCode.Text = (string)result.resultSet.Rows[0]["CompanyCurrencyISOCode"];
						this.txtEllanorCompanyNumber.Text = (string)result.resultSet.Rows[0]["CompanyAccountingCode"];
						this.txtCompanyName.Text = (string)result.resultSet.Rows[0]["CompanyName"];
						this.txtCompanyBusinessNumber.Text = (string)result.resultSet.Rows[0]["CompanyBusinessNumber"];
						// The stored value is converted to an int and shown as plain digits in the
						// text box.
						this.txtProductPOArrivalFromDateTime.Text = Convert.ToInt32(result.resultSet.Rows[0]["ProductPOStockArrivalFromDateTime"]).ToString();
						this.txtProductPOArrivalDateFormat.Text = (string)result.resultSet.Rows[0]["ProductPOStockArrivalDateFormat"];
						this.txtAccountEnquiryInvoiceLineReferenceLineCodeField.Text = (string)result.resultSet.Rows[0]["AccountEnquiryInvoiceLineReferenceLineCodeField"];

						// Each two-way combo starts at index 0 and moves to 1 only on an exact
						// match. For example, "N" selects 1, while "Y", "n" or an empty string all
						// leave it at 0.
						cmbOrderBackorder.SelectedIndex = 0;
						if((string)result.resultSet.Rows[0]["orderAllowBackorder"]=="N")
						{
							cmbOrderBackorder.SelectedIndex = 1;
						}

						// Four-way mapping: "Type 4" selects 1, "V,B,1" selects 2, "CSV" selects
						// 3, and any other value stays at 0.
						cmbDataConnectFileType.SelectedIndex = 0;
						if((string)result.resultSet.Rows[0]["orderDataConnectFileType"]=="Type 4")
						{
							cmbDataConnectFileType.SelectedIndex = 1;
						}
						else if((string)result.resultSet.Rows[0]["orderDataConnectFileType"]=="V,B,1")
						{
							cmbDataConnectFileType.SelectedIndex = 2;
						}
						else if((string)result.resultSet.Rows[0]["orderDataConnectFileType"]=="CSV")
						{
							cmbDataConnectFileType.SelectedIndex = 3;
						}

						// "H" selects 1, "S" selects 2, and anything else leaves index 0.
						cmbOrderMode.SelectedIndex = 0;
						if((string)result.resultSet.Rows[0]["orderMode"]=="H")
						{
							cmbOrderMode.SelectedIndex = 1;
						}
						else if((string)result.resultSet.Rows[0]["orderMode"]=="S")
						{
							cmbOrderMode.SelectedIndex = 2;
						}

						cmbOrderWarehousing.SelectedIndex = 0;
						// Only the exact text "ON" selects index 1; "on" or "OFF" leave 0.
						if((string)result.resultSet.Rows[0]["multiWarehousing"]=="ON")
						{
							cmbOrderWarehousing.SelectedIndex = 1;
						}

						cmbOrderSetPricing.SelectedIndex = 0;
						// "N" selects index 1; every other value keeps index 0.
						if((string)result.resultSet.Rows[0]["orderAddLinePrices"]=="N")
						{
							cmbOrderSetPricing.SelectedIndex = 1;
						}

						cmbOrderPricingIncTax.SelectedIndex = 0;
						// Only "Inc" selects index 1, so "inc" or "INC" show as index 0.
						if((string)result.resultSet.Rows[0]["orderPricesTaxFormat"]=="Inc")
						{
							cmbOrderPricingIncTax.SelectedIndex = 1;
						}

						//assign the product export stock pricing types
						cmbProductPricingStoredFor.SelectedIndex = 0;
						// "PACK" selects index 1; any other stored value shows index 0.
						if((string)result.resultSet.Rows[0]["ProductPricingStoredFor"]=="PACK")
						{
							cmbProductPricingStoredFor.SelectedIndex = 1;
						}

						//assign the contract pricing
						cmbExportContractProductPricing.SelectedIndex = 0;
						// This test is inverted: index 0 is kept only for an exact "Y", and every
						// other value, including "y" or an empty string, selects index 1.
						if((string)result.resultSet.Rows[0]["ExportContractProductPricing"]!="Y")
						{
							cmbExportContractProductPricing.SelectedIndex = 1;
						}

						//assign the category discount matrix
						if((string)result.resultSet.Rows[0]["ExportCategoryDiscountMatrixProductPricing"]=="Y")
						{
							// There is no default index before this chain, but all three branches
							// assign one: "Y" selects 0, "GROUP_PRICING_BY_DISCOUNT_CATEGORY"
							// selects 1, and any other value selects 2.
							cmbExportCategoryDiscountMatrixProductPricing.SelectedIndex = 0;
						}
						else if((string)result.resultSet.Rows[0]["ExportCategoryDiscountMatrixProductPricing"]=="GROUP_PRICING_BY_DISCOUNT_CATEGORY")
						{
							cmbExportCategoryDiscountMatrixProductPricing.SelectedIndex = 1;
						}
						else
						{
							cmbExportCategoryDiscountMatrixProductPricing.SelectedIndex = 2;
						}


						//Assign product purchase order arrival date estmation



						//Assign the checkbox
						if((string)result.resultSet.Rows[0]["GetProductPOStockArrivalDates"]=="Y")
						{
							// The check box is only ever set, never cleared here, so for any value
							// other than "Y" it keeps its designer state. The constructor's toggle
							// call runs after this and reads the result.
							chkSettingProductGetPOArrivalDates.Checked = true;
						}


						//Assign the Orders Payment Comment line display
						cmbOrderSalePaymentCommentLineShow.SelectedIndex = 0;
						// Same inverted rule as the contract pricing combo: only an exact "Y"
						// keeps index 0, and anything else selects 1.
						if((string)result.resultSet.Rows[0]["OrderSalePaymentCommentLineShow"]!="Y")
						{
							cmbOrderSalePaymentCommentLineShow.SelectedIndex = 1;
						}

						//Assign the Orders surcharge lines display
						cmbOrderSaleSurchargeLinesShow.SelectedIndex = 0;
						// Only an exact "Y" keeps index 0; any other value selects index 1.
						if((string)result.resultSet.Rows[0]["OrderSaleSurchargeLinesShow"]!="Y")
						{
							cmbOrderSaleSurchargeLinesShow.SelectedIndex = 1;
						}

						//Assign the Orders rounding recalculate
						cmbOrderSaleRoundingRecalculate.SelectedIndex = 0;
						// Unlike the surrounding Y/N combos, "Y" here selects index 1 and every
						// other value keeps index 0.
						if((string)result.resultSet.Rows[0]["OrderSaleRoundingRecalculate"]=="Y")
						{
							cmbOrderSaleRoundingRecalculate.SelectedIndex = 1;
						}

						//Account Enquiry is Unit Price In Tax
						
						cmbAccountEnquiryRecordLineIsUnitPriceIncTax.SelectedIndex = 0;
						// Only "Y" leaves index 0; any other value selects index 1.
						if((string)result.resultSet.Rows[0]["AccountEnquiryRecordLineIsUnitPriceIncTax"]!="Y")
						{
							cmbAccountEnquiryRecordLineIsUnitPriceIncTax.SelectedIndex = 1;
						}

						//assign the group contract category discount pricing

						cmbGroupContractCategoryDiscountPricing.SelectedIndex = 0;
						// Only "Y" leaves index 0; any other value selects index 1.
						if((string)result.resultSet.Rows[0]["GroupContractCategoryDiscountPricing"]!="Y")
						{
							cmbGroupContractCategoryDiscountPricing.SelectedIndex = 1;
						}

						//Order Sale Output Rounding Decimal Places
						
						switch(Convert.ToInt32(result.resultSet.Rows[0]["OrderSaleRoundingDecimalPlaces"]))
						{
							// Stored values 0 to 4 map to the same combo index. Any other integer
							// falls to the default below, so a stored 6 or -1 selects index 2.
							case 0:
								cmbOrderSaleRoundingDecimalPlaces.SelectedIndex = 0;
								break;
							case 1:
								cmbOrderSaleRoundingDecimalPlaces.SelectedIndex = 1;
								break;
							case 2:
								cmbOrderSaleRoundingDecimalPlaces.SelectedIndex = 2;
								break;
							case 3:
								cmbOrderSaleRoundingDecimalPlaces.SelectedIndex = 3;
								break;
							case 4:
								cmbOrderSaleRoundingDecimalPlaces.SelectedIndex = 4;
								break;	
							default:
								cmbOrderSaleRoundingDecimalPlaces.SelectedIndex = 2;
								break;
						}

						//assign the Product PO Web Field Assignment
						switch((string)result.resultSet.Rows[0]["ProductPOStockArrivalWebField"])
						{
							// "description1" to "description4" map to indexes 0 to 3 in order. The
							// default also selects 3, so an unknown value looks the same as
							// "description4".
							case "description1":
								cmbProductPOArrivalWebField.SelectedIndex = 0;
								break;
							case "description2":
								cmbProductPOArrivalWebField.SelectedIndex = 1;
								break;
							case "description3":
								cmbProductPOArrivalWebField.SelectedIndex = 2;
								break;
							case "description4":
								cmbProductPOArrivalWebField.SelectedIndex = 3;
								break;
							default:
								cmbProductPOArrivalWebField.SelectedIndex = 3;
								break;
						}


					}
					catch(InvalidCastException cx)
					{

						// Only cast failures are caught here. The form stays open with some
						// controls filled and the rest left at their designer defaults.
						MessageBox.Show("An error has occurred whilst trying to load in the connector credentials. \nTechnical details: " + cx.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}
				else
				{
					// Reached when the query ran but returned no row or more than one row for this
					// adaptor.
					MessageBox.Show("An error has occurred whilst trying to load in the connector credentials. \nTechnical details: The connector credentials could not be found most likely due to a installation or upgrade issue.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					// When called from the constructor, the window handle usually does not exist
					// yet, so closing is deferred to the Load event and the form closes as soon as
					// it is shown. Once a handle exists, it closes at once.
					if(this.IsHandleCreated) this.Close(); else this.Load += delegate { this.Close(); };
				}
			}
			else
			{
				// The query itself failed; result.message carries the database error text and is
				// shown to the user, and the form closes the same way as for a missing row.
				MessageBox.Show("An error has occurred whilst trying to load in the connector credentials. \nTechnical details: " + result.message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				if(this.IsHandleCreated) this.Close(); else this.Load += delegate { this.Close(); };
			}
		}
			

		/// <summary>
		/// Fetches every data mapping for this adaptor in label order and loads the first one's
		/// details before binding the list to cmbExportType. An empty result still binds, but it
		/// leaves the export fields and activeExportID unchanged.
		/// </summary>
		private void loadExportDataTypes()
		{ 
			/******
			 * 
			 * This function will load in the various data export types for use within the import / export section of the form.
			 * 
			 */


			string selectConnectorExportsSQL =	"SELECT AdaptorDataMapping_id, DataMappingName, DataMappingLabel, IntervalTable, IntervalField, IntervalDataType, IntervalSize, IntervalRefreshMode, IntervalCache, SourceTable, SourceCondition FROM adaptor_data_mapping WHERE ConnectorAdaptor_id = " + connectorAdaptorID + " ORDER BY DataMappingLabel ASC";
			// This query leaves out SourceTableJoins; loadExportData queries the single row again
			// to get it.
			dbResult result = LocalDatabaseConnector.executeQuery(selectConnectorExportsSQL, databaseFile);
			// A query failure skips both the binding and the flag, leaving exportFormLoaded false.
			if(result.result)
			{
			
				//Load up the data into tables
				try
				{
				//Populate the export iteration data tabs
				if(result.resultSet.Rows.Count > 0)
				{
					// Because of ORDER BY DataMappingLabel, the first row is the mapping with the
					// alphabetically first label, which matches the item the combo shows first
					// once bound.
					loadExportData(Convert.ToInt32(result.resultSet.Rows[0]["AdaptorDataMapping_id"]));
				}

					//databind the resultset to the dropdown list
					cmbExportType.DataSource = result.resultSet;
					cmbExportType.DisplayMember = "DataMappingLabel";
					cmbExportType.ValueMember = "AdaptorDataMapping_id";

					// Set only after binding has finished, so this flag marks the point at which
					// the export list is usable.
					exportFormLoaded = true;
							
				}
				catch(InvalidCastException cx)
				{

					// Only cast failures from the row reads end up here, and exportFormLoaded
					// stays false.
					MessageBox.Show("An error has occurred whilst trying to load in the export types for the connector. \nTechnical details: " + cx.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
			else
			{
				// Shows the database error text when the mapping list could not be queried;
				// nothing is bound.
				MessageBox.Show("An error has occurred whilst trying to load in the export types for the connector. \nTechnical details: " + result.message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Loads one mapping's source and interval settings into the export controls, then loads
		/// its field list. The WHERE clause checks both the mapping id and this adaptor's id, so an
		/// id that belongs to another adaptor matches no row.
		/// </summary>
		private void loadExportData(int connectorExportID)
		{
			//Load in the data to the form fields from the export types by connector ID
			// requires the connector ID and connector Export ID to be submitted

			string selectConnectorExportSQL = "SELECT " +
												"AdaptorDataMapping_id, " +
												"DataMappingName, " +
												"DataMappingLabel, " +
												"IntervalTable, " +
												"IntervalField, " +
												"IntervalDataType, " +
												"IntervalSize, " +
												"IntervalRefreshMode, " +
												"IntervalCache, " +
												"SourceTable, " +
												"SourceTableJoins, " +
												"SourceCondition " +
												"FROM adaptor_data_mapping WHERE AdaptorDataMapping_id = " + connectorExportID + " AND ConnectorAdaptor_id = " + connectorAdaptorID;
			// Unlike loadExportDataTypes, this query includes SourceTableJoins, which fills the
			// joins box.
			dbResult result = LocalDatabaseConnector.executeQuery(selectConnectorExportSQL, databaseFile);
			if(result.result)
			{
				
				//Load up the data into tables
				try
				{
					// With zero rows, the controls and activeExportID keep whatever the previous
					// mapping put there, but the field list below is still loaded for the
					// requested id.
					if(result.resultSet.Rows.Count > 0)
					{
						// String casts on DBNull columns throw InvalidCastException, which stops
						// the remaining assignments and also skips loadExportDataFields.
						this.txtExportDBTable.Text = (string)result.resultSet.Rows[0]["SourceTable"];
						this.rtbDBTableJoins.Text = (string)result.resultSet.Rows[0]["SourceTableJoins"];
						this.rtbDBConditions.Text = (string)result.resultSet.Rows[0]["SourceCondition"];
						this.txtExportIntervalDataTable.Text = (string)result.resultSet.Rows[0]["IntervalTable"];
						this.txtExportIntervalDataField.Text = (string)result.resultSet.Rows[0]["IntervalField"];
						// This sets the combo's text rather than its index, so a stored type that
						// is not in the list still shows as text.
						this.cmbExportIntervalDataType.Text = (string)result.resultSet.Rows[0]["IntervalDataType"];
						// IntervalSize is turned into text with ToString instead of a cast, so a
						// DBNull value shows as an empty string instead of throwing.
						this.txtExportIntervalSize.Text = (result.resultSet.Rows[0]["IntervalSize"]).ToString();
						// Assigned only after every control read succeeded, so activeExportID
						// changes only on a complete load.
						this.activeExportID = connectorExportID;
					}

					// Runs for the requested id whether or not a mapping row was found above.
					loadExportDataFields(connectorExportID);

							
				}
				catch(InvalidCastException cx)
				{

					// Cast failures end here, after any controls already assigned have kept their
					// new values.
					MessageBox.Show("An error has occurred whilst trying to load in the export types for the connector. \nTechnical details: " + cx.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
			else
			{
				// Shows the database error when the mapping query could not run; the controls and
				// activeExportID are left unchanged.
				MessageBox.Show("An error has occurred whilst trying to load in the export types for the connector. \nTechnical details: " + result.message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
		#endregion
	}
}
