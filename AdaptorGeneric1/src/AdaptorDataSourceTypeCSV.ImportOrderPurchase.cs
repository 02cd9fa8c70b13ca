/*
 * Turns one purchase order record into delimited text files for a CSV data source: the order
 * header and, where mapped, its lines, text lines, line taxes, payments, surcharges, surcharge
 * taxes, product deliveries, line attribute profiles and line attributes. For each part a position
 * table, built from that part's mapping, fixes the column of every mapped field; column 0 of each
 * row holds a record-type marker, and a row of source field names comes before the data rows. A
 * part whose location is empty or resolves to the order file's path is appended into the order's
 * own table, which is widened as needed and tracked through a shared widest-row count, so the
 * order of the sections decides both row order and column growth. All tables are built in memory
 * first, then written one after another with the order file first, stopping at the first failed
 * write. The result document's status and message tell which stage failed, or report success once
 * every attempted write succeeded.
 */
using ConnectorLibrary;
using EcommerceStandardsDocuments;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows.Forms;

namespace AdaptorGeneric1
{
    public partial class AdaptorDataSourceTypeCSV
    {
		//ORDERS
		public static ESDocument importOrderPurchase(AdaptorGeneric1 adaptor, ESDRecordOrderPurchase esRecordPurchasesOrder,
			AdaptorDataMapping orderPurchaseImport, AdaptorDataMapping orderPurchaseImportLine, AdaptorDataMapping orderPurchaseImportLineText, AdaptorDataMapping orderPurchaseImportLineTax, AdaptorDataMapping orderPurchaseImportLineAttribute, AdaptorDataMapping orderPurchaseImportLineAttributeProfile, 
			AdaptorDataMapping orderPurchaseImportPayment, AdaptorDataMapping orderPurchaseImportProductDelivery, AdaptorDataMapping orderPurchaseImportSurcharge, AdaptorDataMapping orderPurchaseImportSurchargeTax)
		{
			// The result starts as RESULT_ERROR_UNKNOWN with a start message, and every branch
			// below overwrites that message. The status is replaced either by a specific error
			// status on a failure path or by RESULT_SUCCESS at the very end, so a caller never
			// sees this start message once the method returns.
			ESDocument esResult = new ESDocument(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", WebResultConstants.DATA_SOURCE_IMPORT_START_CODE, "", DATA_SOURCE_INTERNAL_NAME));

			// Set true only in the branch where every write succeeded; the check just before the
			// return turns it into RESULT_SUCCESS. Failure paths therefore only need to set their
			// own error status and message, and can never be mistaken for success.
			bool blnResult = false;

			// The outer catch covers failures outside the table building, such as the cast of the
			// order data source just below, and reports them with the connector's
			// incorrect-configuration status rather than as a data source processing error.
			try
			{
				// The order mapping's data source must really be an AdaptorDataSourceCSV; any
				// other type makes this cast throw InvalidCastException, which lands in the outer
				// catch. Its folderLocation becomes the base folder for every file written below,
				// including the part files, while each part still takes row and field delimiters
				// and enclosing and escaping characters from its own source.
				AdaptorDataSourceCSV adaptorDataSourceCSV = (AdaptorDataSourceCSV)orderPurchaseImport.adaptorDataSource;

				// Only the folder is checked, not the file: the order file is created by the write
				// step later. When the folder is absent nothing is built or written, and the
				// result reports an incorrect connector configuration with the attempted location
				// in the message.
				if (Directory.Exists(adaptorDataSourceCSV.folderLocation))
				{
					// Plain string concatenation rather than Path.Combine, so folderLocation must
					// end with a path separator, or sourceFileLocation begin with one, for the
					// file to land inside the folder. A folder of out\ with a location of
					// po_{#}.csv gives out\po_{#}.csv; a folder of out without the separator gives
					// outpo_{#}.csv beside it.
					string purchaseOrderFile = adaptorDataSourceCSV.folderLocation + orderPurchaseImport.sourceFileLocation;
					// Each part's file name starts empty and stays empty when its mapping is
					// absent or not CSV, or when the part merges into the order file. The write
					// step skips any part whose name is empty, so an empty name here always means
					// that no separate file is written for that part.
					string purchaseOrderLineFile = "";
					string purchaseOrderLineTextFile = "";
					string purchaseOrderLineTaxFile = "";
					string purchaseOrderSurchargeFile = "";
					string purchaseOrderSurchargeTaxFile = "";
					string purchaseOrderPaymentFile = "";
					string purchaseOrderProductDeliveriesFile = "";
					string purchaseOrderLineAttributeProfilesFile = "";
					string purchaseOrderLineAttributesFile = "";

					// Every "{#}" in the full path, folder included, becomes the order's
					// internalID, giving one file per order. String.Replace treats a null
					// replacement as an empty string, so a null internalID simply removes the
					// placeholder and the path no longer differs between orders.
					purchaseOrderFile = purchaseOrderFile.Replace("{#}", esRecordPurchasesOrder.internalID);

					// These arrays hold each part's row of source field names and are later handed
					// to the writer together with that part's table. They start as empty arrays so
					// every part has a non-null array even when its section is never built, in
					// which case the part is also never written.
					string[] purchaseOrderHeaderFieldNames = new string[] { };
					string[] purchaseOrderLineHeaderFieldNames = new string[] { };
					string[] purchaseOrderLineTextHeaderFieldNames = new string[] { };
					string[] purchaseOrderLineTaxHeaderFieldNames = new string[] { };
					string[] purchaseOrderSurchargeHeaderFieldNames = new string[] { };
					string[] purchaseOrderSurchargeTaxHeaderFieldNames = new string[] { };
					string[] purchaseOrderPaymentHeaderFieldNames = new string[] { };
					string[] purchaseOrderProductDeliveryHeaderFieldNames = new string[] { };
					string[] purchaseOrderLineAttributeProfileHeaderFieldNames = new string[] { };
					string[] purchaseOrderLineAttributeHeaderFieldNames = new string[] { };

					// Width of the widest row the order table has to hold. It starts at the order
					// row's width and grows whenever a merged part needs more columns; each merge
					// loop starts adding columns just past it, and at the end it sizes the array
					// passed with the order table to the writer.
					int purchaseOrderHeaderRowColumnCount = 0;

					// Each part's own CSV source, kept so the write step can pass that part's
					// delimiters and enclosing and escaping characters. It stays null when the
					// part's mapping is null or not of CSV type, and the write step then skips the
					// part entirely.
					AdaptorDataSourceCSV adaptorDataSourceCSVOrderPurchaseLine = null;
					AdaptorDataSourceCSV adaptorDataSourceCSVOrderPurchaseLineText = null;
					AdaptorDataSourceCSV adaptorDataSourceCSVOrderPurchaseLineTax = null;
					AdaptorDataSourceCSV adaptorDataSourceCSVOrderPurchaseSurcharge = null;
					AdaptorDataSourceCSV adaptorDataSourceCSVOrderPurchaseSurchargeTax = null;
					AdaptorDataSourceCSV adaptorDataSourceCSVOrderPurchasePayment = null;
					AdaptorDataSourceCSV adaptorDataSourceCSVOrderPurchaseProductDelivery = null;
					AdaptorDataSourceCSV adaptorDataSourceCSVOrderPurchaseLineAttribute = null;
					AdaptorDataSourceCSV adaptorDataSourceCSVOrderPurchaseLineAttributeProfile = null;

					// The inner catch covers building the tables and writing the files. Any
					// exception here, for example a mapped key without a position or a row longer
					// than its table, becomes a data source processing error carrying the
					// exception's message. Files written before the exception are left on disk as
					// they are.
					try
					{
						// One table per part, each built from string columns named by their
						// position. When a part merges into the order file its variable is pointed
						// at orderPurchaseData instead, so the table created here is dropped and
						// that part's rows land in the order table in build order.
						DataTable orderPurchaseData = new DataTable();
						DataTable orderPurchaseLineData = new DataTable();
						DataTable orderPurchaseLineTextData = new DataTable();
						DataTable orderPurchaseLineTaxData = new DataTable();
						DataTable orderPurchaseSurchargeData = new DataTable();
						DataTable orderPurchaseSurchargeTaxData = new DataTable();
						DataTable orderPurchasePaymentData = new DataTable();
						DataTable orderPurchaseProductDeliveryData = new DataTable();
						DataTable orderPurchaseLineAttributeProfileData = new DataTable();
						DataTable orderPurchaseLineAttributeData = new DataTable();

						//ORDER
						purchaseOrderHeaderFieldNames = new string[orderPurchaseImport.exportFieldMap.Count + 1];			

						// Positions start at 1 because column 0 of every order row holds the
						// record-type marker. The values are used directly as array indices, so
						// each must lie between 1 and the mapping's field count, and every key in
						// exportFieldMap needs an entry here; a key without one throws
						// KeyNotFoundException when its value is placed below.
						Dictionary<string, int> purchaseOrderDataMappingFieldPositions = getDataMappingColumnNamePositions(orderPurchaseImport.exportFieldMap, 1);
						// The header row's first cell takes the shared order header marker,
						// pairing with the "O" marker of the data row beneath it.
						purchaseOrderHeaderFieldNames[0] = ORDER_ROW_HEADER;

						// Column names are only their positions as text. What matters to
						// DataTable.Rows.Add is the column count: an array longer than the table's
						// columns throws ArgumentException, while a shorter one leaves the
						// remaining cells empty.
						orderPurchaseData.Columns.Add("0", typeof(string));

						// One column is added per mapped field, so the table ends with field count
						// + 1 columns, matching the header array sized count + 1. With 5 mapped
						// fields the columns are "0" to "5". Header names are placed by each
						// field's position value, not by the loop counter, so their order follows
						// the position table rather than the dictionary's enumeration order.
						int i = 1;
						foreach (KeyValuePair<string, int> dataMappingFieldPosition in purchaseOrderDataMappingFieldPositions)
						{
							orderPurchaseData.Columns.Add(i.ToString(), typeof(string));
							purchaseOrderHeaderFieldNames[dataMappingFieldPosition.Value] = orderPurchaseImport.getDataMappingSourceField(dataMappingFieldPosition.Key);

							i++;
						}

						// The header row goes in before the data row, so the order table always
						// opens with the field-name row followed by the single order row; every
						// merged part appends after these two.
						orderPurchaseData.Rows.Add(purchaseOrderHeaderFieldNames);
						// From here on this count stands for the width of the widest row in the
						// order table; each merge branch compares its own row width against it to
						// decide how many columns to add.
						purchaseOrderHeaderRowColumnCount = purchaseOrderHeaderFieldNames.Length;

						// Unmapped fields, and mapped reference fields whose value is null, stay
						// null in this array and leave empty cells. Value fields such as dates,
						// amounts and totals have no null test and are written whenever they are
						// mapped.
						string[] purchaseOrderData = new string[purchaseOrderHeaderFieldNames.Length];
						// Column 0 marks this as the order data row, so in a merged file it can be
						// told apart from the line, tax, payment and other rows that follow.
						purchaseOrderData[0] = "O";

						// Each field is written only when the mapping contains its key, and for
						// reference fields only when the value is non-null; the position table
						// then gives the column. Adding a new field means adding both the mapping
						// key check and the same key in the position lookup.
						if (orderPurchaseImport.exportFieldMap.ContainsKey("keyPurchaseOrderID") && esRecordPurchasesOrder.keyPurchaseOrderID != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["keyPurchaseOrderID"]] = esRecordPurchasesOrder.keyPurchaseOrderID;
						if (orderPurchaseImport.exportFieldMap.ContainsKey("purchaseOrderCode") && esRecordPurchasesOrder.purchaseOrderCode != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["purchaseOrderCode"]] = esRecordPurchasesOrder.purchaseOrderCode;
						if (orderPurchaseImport.exportFieldMap.ContainsKey("purchaseOrderNumber") && esRecordPurchasesOrder.purchaseOrderNumber != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["purchaseOrderNumber"]] = esRecordPurchasesOrder.purchaseOrderNumber;
						if (orderPurchaseImport.exportFieldMap.ContainsKey("keySupplierAccountID") && esRecordPurchasesOrder.keySupplierAccountID != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["keySupplierAccountID"]] = esRecordPurchasesOrder.keySupplierAccountID;
						if (orderPurchaseImport.exportFieldMap.ContainsKey("supplierAccountCode") && esRecordPurchasesOrder.supplierAccountCode != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["supplierAccountCode"]] = esRecordPurchasesOrder.supplierAccountCode;
						if (orderPurchaseImport.exportFieldMap.ContainsKey("supplierAccountName") && esRecordPurchasesOrder.supplierAccountName != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["supplierAccountName"]] = esRecordPurchasesOrder.supplierAccountName;
						// Dates are written with their type's default ToString, with no format
						// string and no null test, so the text follows whatever that default
						// produces under the current culture.
						if (orderPurchaseImport.exportFieldMap.ContainsKey("sentDate"))
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["sentDate"]] = esRecordPurchasesOrder.sentDate.ToString();
						if (orderPurchaseImport.exportFieldMap.ContainsKey("processedDate"))
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["processedDate"]] = esRecordPurchasesOrder.processedDate.ToString();
						if (orderPurchaseImport.exportFieldMap.ContainsKey("dispatchedDate"))
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["dispatchedDate"]] = esRecordPurchasesOrder.dispatchedDate.ToString();
						if (orderPurchaseImport.exportFieldMap.ContainsKey("receivedDate"))
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["receivedDate"]] = esRecordPurchasesOrder.receivedDate.ToString();
						if (orderPurchaseImport.exportFieldMap.ContainsKey("modifiedDate"))
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["modifiedDate"]] = esRecordPurchasesOrder.modifiedDate.ToString();
						if (orderPurchaseImport.exportFieldMap.ContainsKey("createdDate"))
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["createdDate"]] = esRecordPurchasesOrder.createdDate.ToString();
						if (orderPurchaseImport.exportFieldMap.ContainsKey("eCommerceUserID") && esRecordPurchasesOrder.eCommerceUserID != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["eCommerceUserID"]] = esRecordPurchasesOrder.eCommerceUserID.ToString();
						if (orderPurchaseImport.exportFieldMap.ContainsKey("eCommerceUserName") && esRecordPurchasesOrder.eCommerceUserName != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["eCommerceUserName"]] = esRecordPurchasesOrder.eCommerceUserName.ToString();
						if (orderPurchaseImport.exportFieldMap.ContainsKey("eCommerceSystemID") && esRecordPurchasesOrder.eCommerceSystemID != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["eCommerceSystemID"]] = esRecordPurchasesOrder.eCommerceSystemID.ToString();
						if (orderPurchaseImport.exportFieldMap.ContainsKey("keyPurchaserID") && esRecordPurchasesOrder.keyPurchaserID != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["keyPurchaserID"]] = esRecordPurchasesOrder.keyPurchaserID.ToString();
						if (orderPurchaseImport.exportFieldMap.ContainsKey("purchaserCode") && esRecordPurchasesOrder.purchaserCode != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["purchaserCode"]] = esRecordPurchasesOrder.purchaserCode.ToString();
						if (orderPurchaseImport.exportFieldMap.ContainsKey("purchaserName") && esRecordPurchasesOrder.purchaserName != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["purchaserName"]] = esRecordPurchasesOrder.purchaserName.ToString();
						if (orderPurchaseImport.exportFieldMap.ContainsKey("purchaserIndividual") && esRecordPurchasesOrder.purchaserIndividual != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["purchaserIndividual"]] = esRecordPurchasesOrder.purchaserIndividual.ToString();
						if (orderPurchaseImport.exportFieldMap.ContainsKey("supplierEntity") && esRecordPurchasesOrder.supplierEntity != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["supplierEntity"]] = esRecordPurchasesOrder.supplierEntity.ToString();
						if (orderPurchaseImport.exportFieldMap.ContainsKey("supplierPersonName") && esRecordPurchasesOrder.supplierPersonName != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["supplierPersonName"]] = esRecordPurchasesOrder.supplierPersonName.ToString();
						if (orderPurchaseImport.exportFieldMap.ContainsKey("supplierOrgName") && esRecordPurchasesOrder.supplierOrgName != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["supplierOrgName"]] = esRecordPurchasesOrder.supplierOrgName.ToString();
						// Only the first element of the array is exported; an empty array gives an
						// empty string and later elements are dropped. For example, authority
						// numbers ["A1", "B2"] write just A1. The labels, types and invoice
						// numbers below follow the same first-element rule.
						if (orderPurchaseImport.exportFieldMap.ContainsKey("supplierAuthorityNumbers") && esRecordPurchasesOrder.supplierAuthorityNumbers != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["supplierAuthorityNumbers"]] = esRecordPurchasesOrder.supplierAuthorityNumbers.Length > 0 ? esRecordPurchasesOrder.supplierAuthorityNumbers[0] : "";
						if (orderPurchaseImport.exportFieldMap.ContainsKey("supplierAuthorityNumberLabels") && esRecordPurchasesOrder.supplierAuthorityNumberLabels != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["supplierAuthorityNumberLabels"]] = esRecordPurchasesOrder.supplierAuthorityNumberLabels.Length > 0 ? esRecordPurchasesOrder.supplierAuthorityNumberLabels[0] : "";
						if (orderPurchaseImport.exportFieldMap.ContainsKey("supplierAuthorityNumberTypes") && esRecordPurchasesOrder.supplierAuthorityNumberTypes != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["supplierAuthorityNumberTypes"]] = esRecordPurchasesOrder.supplierAuthorityNumberTypes.Length > 0 ? esRecordPurchasesOrder.supplierAuthorityNumberTypes[0].ToString() : "";
						if (orderPurchaseImport.exportFieldMap.ContainsKey("currencyISOCode") && esRecordPurchasesOrder.currencyISOCode != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["currencyISOCode"]] = esRecordPurchasesOrder.currencyISOCode.ToString();
						if (orderPurchaseImport.exportFieldMap.ContainsKey("paymentStatus") && esRecordPurchasesOrder.paymentStatus != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["paymentStatus"]] = esRecordPurchasesOrder.paymentStatus.ToString();
						if (orderPurchaseImport.exportFieldMap.ContainsKey("paymentMethod") && esRecordPurchasesOrder.paymentMethod != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["paymentMethod"]] = esRecordPurchasesOrder.paymentMethod.ToString();
						if (orderPurchaseImport.exportFieldMap.ContainsKey("paymentProprietaryCode") && esRecordPurchasesOrder.paymentProprietaryCode != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["paymentProprietaryCode"]] = esRecordPurchasesOrder.paymentProprietaryCode.ToString();
						if (orderPurchaseImport.exportFieldMap.ContainsKey("paymentReceipt") && esRecordPurchasesOrder.paymentReceipt != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["paymentReceipt"]] = esRecordPurchasesOrder.paymentReceipt.ToString();
						// Amounts use the "F4" format: fixed point with exactly four decimals
						// under the current culture, so 12.5 becomes 12.5000 and 3 becomes 3.0000.
						if (orderPurchaseImport.exportFieldMap.ContainsKey("paymentAmount"))
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["paymentAmount"]] = esRecordPurchasesOrder.paymentAmount.ToString("F4");
						if (orderPurchaseImport.exportFieldMap.ContainsKey("salesOrderNumber") && esRecordPurchasesOrder.salesOrderNumber != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["salesOrderNumber"]] = esRecordPurchasesOrder.salesOrderNumber.ToString();
						if (orderPurchaseImport.exportFieldMap.ContainsKey("purchaserSystemID") && esRecordPurchasesOrder.purchaserSystemID != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["purchaserSystemID"]] = esRecordPurchasesOrder.purchaserSystemID.ToString();
						if (orderPurchaseImport.exportFieldMap.ContainsKey("purchaserSystemName") && esRecordPurchasesOrder.purchaserSystemName != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["purchaserSystemName"]] = esRecordPurchasesOrder.purchaserSystemName.ToString();
						if (orderPurchaseImport.exportFieldMap.ContainsKey("purchaserSystemCode") && esRecordPurchasesOrder.purchaserSystemCode != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["purchaserSystemCode"]] = esRecordPurchasesOrder.purchaserSystemCode.ToString();
						if (orderPurchaseImport.exportFieldMap.ContainsKey("sellerSystemID") && esRecordPurchasesOrder.sellerSystemID != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["sellerSystemID"]] = esRecordPurchasesOrder.sellerSystemID.ToString();
						if (orderPurchaseImport.exportFieldMap.ContainsKey("sellerSystemName") && esRecordPurchasesOrder.sellerSystemName != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["sellerSystemName"]] = esRecordPurchasesOrder.sellerSystemName.ToString();
						if (orderPurchaseImport.exportFieldMap.ContainsKey("sellerSystemCode") && esRecordPurchasesOrder.sellerSystemCode != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["sellerSystemCode"]] = esRecordPurchasesOrder.sellerSystemCode.ToString();
						if (orderPurchaseImport.exportFieldMap.ContainsKey("invoiceNumbers") && esRecordPurchasesOrder.invoiceNumbers != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["invoiceNumbers"]] = esRecordPurchasesOrder.invoiceNumbers.Length > 0 ? esRecordPurchasesOrder.invoiceNumbers[0] : "";
						if (orderPurchaseImport.exportFieldMap.ContainsKey("deliveryDescription") && esRecordPurchasesOrder.deliveryDescription != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["deliveryDescription"]] = esRecordPurchasesOrder.deliveryDescription.ToString();
						if (orderPurchaseImport.exportFieldMap.ContainsKey("deliveryContact") && esRecordPurchasesOrder.deliveryContact != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["deliveryContact"]] = esRecordPurchasesOrder.deliveryContact.ToString();
						if (orderPurchaseImport.exportFieldMap.ContainsKey("deliveryOrgName") && esRecordPurchasesOrder.deliveryOrgName != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["deliveryOrgName"]] = esRecordPurchasesOrder.deliveryOrgName.ToString();
						if (orderPurchaseImport.exportFieldMap.ContainsKey("deliveryEmail") && esRecordPurchasesOrder.deliveryEmail != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["deliveryEmail"]] = esRecordPurchasesOrder.deliveryEmail.ToString();
						if (orderPurchaseImport.exportFieldMap.ContainsKey("deliveryPhone") && esRecordPurchasesOrder.deliveryPhone != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["deliveryPhone"]] = esRecordPurchasesOrder.deliveryPhone.ToString();
						if (orderPurchaseImport.exportFieldMap.ContainsKey("deliveryFax") && esRecordPurchasesOrder.deliveryFax != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["deliveryFax"]] = esRecordPurchasesOrder.deliveryFax.ToString();
						if (orderPurchaseImport.exportFieldMap.ContainsKey("deliveryAddress1") && esRecordPurchasesOrder.deliveryAddress1 != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["deliveryAddress1"]] = esRecordPurchasesOrder.deliveryAddress1.ToString();
						if (orderPurchaseImport.exportFieldMap.ContainsKey("deliveryAddress2") && esRecordPurchasesOrder.deliveryAddress2 != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["deliveryAddress2"]] = esRecordPurchasesOrder.deliveryAddress2.ToString();
						if (orderPurchaseImport.exportFieldMap.ContainsKey("deliveryAddress3") && esRecordPurchasesOrder.deliveryAddress3 != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["deliveryAddress3"]] = esRecordPurchasesOrder.deliveryAddress3.ToString();
						if (orderPurchaseImport.exportFieldMap.ContainsKey("deliveryPostcode") && esRecordPurchasesOrder.deliveryPostcode != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["deliveryPostcode"]] = esRecordPurchasesOrder.deliveryPostcode.ToString();
						if (orderPurchaseImport.exportFieldMap.ContainsKey("deliveryRegionName") && esRecordPurchasesOrder.deliveryRegionName != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["deliveryRegionName"]] = esRecordPurchasesOrder.deliveryRegionName.ToString();
						if (orderPurchaseImport.exportFieldMap.ContainsKey("deliveryCountryName") && esRecordPurchasesOrder.deliveryCountryName != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["deliveryCountryName"]] = esRecordPurchasesOrder.deliveryCountryName.ToString();
						if (orderPurchaseImport.exportFieldMap.ContainsKey("deliveryCountryCodeISO2") && esRecordPurchasesOrder.deliveryCountryCodeISO2 != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["deliveryCountryCodeISO2"]] = esRecordPurchasesOrder.deliveryCountryCodeISO2.ToString();
						if (orderPurchaseImport.exportFieldMap.ContainsKey("deliveryCountryCodeISO3") && esRecordPurchasesOrder.deliveryCountryCodeISO3 != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["deliveryCountryCodeISO3"]] = esRecordPurchasesOrder.deliveryCountryCodeISO3.ToString();
						if (orderPurchaseImport.exportFieldMap.ContainsKey("deliveryPurchaseOrderCode") && esRecordPurchasesOrder.deliveryCountryCodeISO3 != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["deliveryPurchaseOrderCode"]] = esRecordPurchasesOrder.deliveryCountryCodeISO3.ToString();
						if (orderPurchaseImport.exportFieldMap.ContainsKey("billingDescription") && esRecordPurchasesOrder.billingDescription != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["billingDescription"]] = esRecordPurchasesOrder.billingDescription.ToString();
						if (orderPurchaseImport.exportFieldMap.ContainsKey("billingContact") && esRecordPurchasesOrder.billingContact != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["billingContact"]] = esRecordPurchasesOrder.billingContact.ToString();
						if (orderPurchaseImport.exportFieldMap.ContainsKey("billingOrgName") && esRecordPurchasesOrder.billingOrgName != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["billingOrgName"]] = esRecordPurchasesOrder.billingOrgName.ToString();
						if (orderPurchaseImport.exportFieldMap.ContainsKey("billingEmail") && esRecordPurchasesOrder.billingEmail != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["billingEmail"]] = esRecordPurchasesOrder.billingEmail.ToString();
						if (orderPurchaseImport.exportFieldMap.ContainsKey("billingPhone") && esRecordPurchasesOrder.billingPhone != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["billingPhone"]] = esRecordPurchasesOrder.billingPhone.ToString();
						if (orderPurchaseImport.exportFieldMap.ContainsKey("billingFax") && esRecordPurchasesOrder.billingFax != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["billingFax"]] = esRecordPurchasesOrder.billingFax.ToString();
						if (orderPurchaseImport.exportFieldMap.ContainsKey("billingAddress1") && esRecordPurchasesOrder.billingAddress1 != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["billingAddress1"]] = esRecordPurchasesOrder.billingAddress1.ToString();
						if (orderPurchaseImport.exportFieldMap.ContainsKey("billingAddress2") && esRecordPurchasesOrder.billingAddress2 != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["billingAddress2"]] = esRecordPurchasesOrder.billingAddress2.ToString();
						if (orderPurchaseImport.exportFieldMap.ContainsKey("billingAddress3") && esRecordPurchasesOrder.billingAddress3 != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["billingAddress3"]] = esRecordPurchasesOrder.billingAddress3.ToString();
						if (orderPurchaseImport.exportFieldMap.ContainsKey("billingPostcode") && esRecordPurchasesOrder.billingPostcode != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["billingPostcode"]] = esRecordPurchasesOrder.billingPostcode.ToString();
						if (orderPurchaseImport.exportFieldMap.ContainsKey("billingRegionName") && esRecordPurchasesOrder.billingRegionName != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["billingRegionName"]] = esRecordPurchasesOrder.billingRegionName.ToString();
						if (orderPurchaseImport.exportFieldMap.ContainsKey("billingCountryName") && esRecordPurchasesOrder.billingCountryName != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["billingCountryName"]] = esRecordPurchasesOrder.billingCountryName.ToString();
						if (orderPurchaseImport.exportFieldMap.ContainsKey("billingCountryCodeISO2") && esRecordPurchasesOrder.billingCountryCodeISO2 != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["billingCountryCodeISO2"]] = esRecordPurchasesOrder.billingCountryCodeISO2.ToString();
						if (orderPurchaseImport.exportFieldMap.ContainsKey("billingCountryCodeISO3") && esRecordPurchasesOrder.billingCountryCodeISO3 != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["billingCountryCodeISO3"]] = esRecordPurchasesOrder.billingCountryCodeISO3.ToString();
						if (orderPurchaseImport.exportFieldMap.ContainsKey("email") && esRecordPurchasesOrder.email != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["email"]] = esRecordPurchasesOrder.email.ToString();
						// Counts and totals are copied straight from the record; nothing here
						// recomputes them from the lines, surcharges or payments that are exported
						// further down.
						if (orderPurchaseImport.exportFieldMap.ContainsKey("totalLines"))
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["totalLines"]] = esRecordPurchasesOrder.totalLines.ToString();
						if (orderPurchaseImport.exportFieldMap.ContainsKey("totalProducts"))
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["totalProducts"]] = esRecordPurchasesOrder.totalProducts.ToString();
						if (orderPurchaseImport.exportFieldMap.ContainsKey("totalLabour"))
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["totalLabour"]] = esRecordPurchasesOrder.totalLabour.ToString();
						if (orderPurchaseImport.exportFieldMap.ContainsKey("totalDownloads"))
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["totalDownloads"]] = esRecordPurchasesOrder.totalDownloads.ToString();
						if (orderPurchaseImport.exportFieldMap.ContainsKey("totalPriceExTax"))
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["totalPriceExTax"]] = esRecordPurchasesOrder.totalPriceExTax.ToString("F4");
						if (orderPurchaseImport.exportFieldMap.ContainsKey("totalPriceIncTax"))
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["totalPriceIncTax"]] = esRecordPurchasesOrder.totalPriceIncTax.ToString("F4");
						if (orderPurchaseImport.exportFieldMap.ContainsKey("totalTax"))
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["totalTax"]] = esRecordPurchasesOrder.totalTax.ToString("F4");
						if (orderPurchaseImport.exportFieldMap.ContainsKey("totalWeight"))
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["totalWeight"]] = esRecordPurchasesOrder.totalWeight.ToString("F4");
						if (orderPurchaseImport.exportFieldMap.ContainsKey("totalVolume"))
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["totalVolume"]] = esRecordPurchasesOrder.totalVolume.ToString("F4");
						// totalSurchargeItems is formatted with F4 like the money amounts, so a
						// value of 2 is written as 2.0000, whereas totalLines and the other counts
						// above use plain ToString.
						if (orderPurchaseImport.exportFieldMap.ContainsKey("totalSurchargeItems"))
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["totalSurchargeItems"]] = esRecordPurchasesOrder.totalSurchargeItems.ToString("F4");
						if (orderPurchaseImport.exportFieldMap.ContainsKey("totalSurchargeExTax"))
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["totalSurchargeExTax"]] = esRecordPurchasesOrder.totalSurchargeExTax.ToString("F4");
						if (orderPurchaseImport.exportFieldMap.ContainsKey("totalSurchargeIncTax"))
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["totalSurchargeIncTax"]] = esRecordPurchasesOrder.totalSurchargeIncTax.ToString("F4");
						if (orderPurchaseImport.exportFieldMap.ContainsKey("totalSurchargeTax"))
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["totalSurchargeTax"]] = esRecordPurchasesOrder.totalSurchargeTax.ToString("F4");
						if (orderPurchaseImport.exportFieldMap.ContainsKey("totalPriceUndiscountedExTax"))
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["totalPriceUndiscountedExTax"]] = esRecordPurchasesOrder.totalPriceUndiscountedExTax.ToString("F4");
						if (orderPurchaseImport.exportFieldMap.ContainsKey("totalPriceUndiscountedIncTax"))
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["totalPriceUndiscountedIncTax"]] = esRecordPurchasesOrder.totalPriceUndiscountedIncTax.ToString("F4");
						if (orderPurchaseImport.exportFieldMap.ContainsKey("totalPriceUndiscountedTax"))
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["totalPriceUndiscountedTax"]] = esRecordPurchasesOrder.totalPriceUndiscountedTax.ToString("F4");
						if (orderPurchaseImport.exportFieldMap.ContainsKey("instructions") && esRecordPurchasesOrder.instructions != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["instructions"]] = esRecordPurchasesOrder.instructions.ToString();
						if (orderPurchaseImport.exportFieldMap.ContainsKey("freightCarrierCode") && esRecordPurchasesOrder.freightCarrierCode != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["freightCarrierCode"]] = esRecordPurchasesOrder.freightCarrierCode.ToString();
						if (orderPurchaseImport.exportFieldMap.ContainsKey("freightCarrierName") && esRecordPurchasesOrder.freightCarrierName != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["freightCarrierName"]] = esRecordPurchasesOrder.freightCarrierName.ToString();
						if (orderPurchaseImport.exportFieldMap.ContainsKey("freightSystemRefCode") && esRecordPurchasesOrder.freightSystemRefCode != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["freightSystemRefCode"]] = esRecordPurchasesOrder.freightSystemRefCode.ToString();
						if (orderPurchaseImport.exportFieldMap.ContainsKey("freightCarrierConsignCode") && esRecordPurchasesOrder.freightCarrierConsignCode != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["freightCarrierConsignCode"]] = esRecordPurchasesOrder.freightCarrierConsignCode.ToString();						
						if (orderPurchaseImport.exportFieldMap.ContainsKey("freightCarrierTrackingCode") && esRecordPurchasesOrder.freightCarrierTrackingCode != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["freightCarrierTrackingCode"]] = esRecordPurchasesOrder.freightCarrierTrackingCode.ToString();
						if (orderPurchaseImport.exportFieldMap.ContainsKey("freightCarrierServiceCode") && esRecordPurchasesOrder.freightCarrierServiceCode != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["freightCarrierServiceCode"]] = esRecordPurchasesOrder.freightCarrierServiceCode.ToString();
						if (orderPurchaseImport.exportFieldMap.ContainsKey("freightCarrierAccountCode") && esRecordPurchasesOrder.freightCarrierAccountCode != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["freightCarrierAccountCode"]] = esRecordPurchasesOrder.freightCarrierAccountCode.ToString();
						if (orderPurchaseImport.exportFieldMap.ContainsKey("isDropship") && esRecordPurchasesOrder.isDropship != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["isDropship"]] = esRecordPurchasesOrder.isDropship.ToString();
						if (orderPurchaseImport.exportFieldMap.ContainsKey("keyLocationID") && esRecordPurchasesOrder.keyLocationID != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["keyLocationID"]] = esRecordPurchasesOrder.keyLocationID.ToString();
						if (orderPurchaseImport.exportFieldMap.ContainsKey("locationCode") && esRecordPurchasesOrder.locationCode != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["locationCode"]] = esRecordPurchasesOrder.locationCode.ToString();
						if (orderPurchaseImport.exportFieldMap.ContainsKey("locationName") && esRecordPurchasesOrder.locationName != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["locationName"]] = esRecordPurchasesOrder.locationName.ToString();
						if (orderPurchaseImport.exportFieldMap.ContainsKey("isMultiLocation") && esRecordPurchasesOrder.isMultiLocation != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["isMultiLocation"]] = esRecordPurchasesOrder.isMultiLocation.ToString();						
						if (orderPurchaseImport.exportFieldMap.ContainsKey("externalKeyLocationID") && esRecordPurchasesOrder.externalKeyLocationID != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["externalKeyLocationID"]] = esRecordPurchasesOrder.externalKeyLocationID.ToString();
						if (orderPurchaseImport.exportFieldMap.ContainsKey("externalLocationCode") && esRecordPurchasesOrder.externalLocationCode != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["externalLocationCode"]] = esRecordPurchasesOrder.externalLocationCode.ToString();
						if (orderPurchaseImport.exportFieldMap.ContainsKey("externalLocationName") && esRecordPurchasesOrder.externalLocationName != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["externalLocationName"]] = esRecordPurchasesOrder.externalLocationName.ToString();
						if (orderPurchaseImport.exportFieldMap.ContainsKey("shippingMethod") && esRecordPurchasesOrder.shippingMethod != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["shippingMethod"]] = esRecordPurchasesOrder.shippingMethod.ToString();
						// The discount rate uses plain ToString rather than F4, so the number of
						// decimals written depends on the value itself.
						if (orderPurchaseImport.exportFieldMap.ContainsKey("accountDiscountRate"))
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["accountDiscountRate"]] = esRecordPurchasesOrder.accountDiscountRate.ToString();
						if (orderPurchaseImport.exportFieldMap.ContainsKey("accountTerritory") && esRecordPurchasesOrder.accountTerritory != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["accountTerritory"]] = esRecordPurchasesOrder.accountTerritory.ToString();
						if (orderPurchaseImport.exportFieldMap.ContainsKey("isProductsDelivered") && esRecordPurchasesOrder.isProductsDelivered != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["isProductsDelivered"]] = esRecordPurchasesOrder.isProductsDelivered.ToString();
						if (orderPurchaseImport.exportFieldMap.ContainsKey("totalVolumeMeasureCode") && esRecordPurchasesOrder.totalVolumeMeasureCode != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["totalVolumeMeasureCode"]] = esRecordPurchasesOrder.totalVolumeMeasureCode.ToString();
						if (orderPurchaseImport.exportFieldMap.ContainsKey("totalWeightMeasureCode") && esRecordPurchasesOrder.totalWeightMeasureCode != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["totalWeightMeasureCode"]] = esRecordPurchasesOrder.totalWeightMeasureCode.ToString();
						if (orderPurchaseImport.exportFieldMap.ContainsKey("internalID") && esRecordPurchasesOrder.internalID != null)
							purchaseOrderData[purchaseOrderDataMappingFieldPositions["internalID"]] = esRecordPurchasesOrder.internalID.ToString();


						// The order table now holds exactly its header row and its data row;
						// everything added to it after this comes from parts merged into the order
						// file.
						orderPurchaseData.Rows.Add(purchaseOrderData);

						//ORDER LINES
						if (orderPurchaseImportLine != null && orderPurchaseImportLine.adaptorDataSource != null && orderPurchaseImportLine.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.CSV)
						{
							// Line and text rows reserve two leading columns, the record marker
							// and the line number, so mapped fields start at position 2 in both.
							int startingLine = 2;
							// The type test just above guarantees this cast succeeds; the line
							// source is kept so the write step can use its delimiters and
							// characters.
							adaptorDataSourceCSVOrderPurchaseLine = (AdaptorDataSourceCSV)orderPurchaseImportLine.adaptorDataSource;

							// The line file is resolved against the order source's folder, not a
							// folder of the line source; only the line's relative location gets
							// its "{#}" replaced with the internalID.
							purchaseOrderLineFile = adaptorDataSourceCSV.folderLocation + orderPurchaseImportLine.sourceFileLocation.Replace("{#}", esRecordPurchasesOrder.internalID);

							// The same starting position of 2 gives line and text rows one shared
							// layout: marker, line number, then mapped fields.
							Dictionary<string, int> purchaseOrderLineDataMappingFieldPositions = getDataMappingColumnNamePositions(orderPurchaseImportLine.exportFieldMap, startingLine);
							// Without a text mapping the text positions are empty, as for sales orders.
							Dictionary<string, int> purchaseOrderLineTextDataMappingFieldPositions = (orderPurchaseImportLineText != null) ? getDataMappingColumnNamePositions(orderPurchaseImportLineText.exportFieldMap, startingLine) : new Dictionary<string, int>();

							// Case-insensitive comparison through ToUpper: an empty line location,
							// or one resolving to the order file's path, merges the lines into the
							// order table instead of a separate file. Paths differing only in
							// letter case count as the same file.
							if (String.IsNullOrEmpty(orderPurchaseImportLine.sourceFileLocation) || purchaseOrderLineFile.ToUpper() == purchaseOrderFile.ToUpper())
							{
								// Clearing the name makes the write step skip a separate line
								// file; the line rows go out inside the order file instead.
								purchaseOrderLineFile = "";
								orderPurchaseLineData = orderPurchaseData;

							purchaseOrderHeaderFieldNames = new string[purchaseOrderLineDataMappingFieldPositions.Keys.Count + startingLine];

								// Adds columns until the order table has line-map count + 2
								// columns, the width of a line row. Example: an order mapping of 5
								// fields gives 6 columns; a line mapping of 8 fields needs 10, so
								// j runs from 7 to 10 and adds four columns. When the order table
								// is already wide enough, the loop adds nothing.
								for (int j = purchaseOrderHeaderRowColumnCount + 1; j < purchaseOrderLineDataMappingFieldPositions.Keys.Count + (startingLine + 1); j++)
								{
									orderPurchaseLineData.Columns.Add(j.ToString(), typeof(string));
								}

								// Records the new widest row so any later merged part starts its
								// column loop from it; in the example above the count becomes 10.
								if (purchaseOrderLineDataMappingFieldPositions.Keys.Count + startingLine > purchaseOrderHeaderRowColumnCount)
									purchaseOrderHeaderRowColumnCount = purchaseOrderLineDataMappingFieldPositions.Keys.Count + startingLine;
							}
							else
							{
								// A separate line table gets exactly line-map count + 2 columns:
								// "0" for the marker, "1" for the line number, then one per mapped
								// field.
								orderPurchaseLineData.Columns.Add("0", typeof(string));
								orderPurchaseLineData.Columns.Add("1", typeof(string));

								i = 2;
								foreach (KeyValuePair<string, int> dataMappingFieldPosition in purchaseOrderLineDataMappingFieldPositions)
								{
									orderPurchaseLineData.Columns.Add(i.ToString(), typeof(string));

									i++;
								}
							}

							// Sized from exportFieldMap's count, which must equal the position
							// table's count for every position to fit and for the row to match the
							// table's width.
							purchaseOrderLineHeaderFieldNames = new string[orderPurchaseImportLine.exportFieldMap.Count + (startingLine)];
							// Second cell names the ordinal column that every L and T row fills
							// with its line number.
							purchaseOrderLineHeaderFieldNames[0] = "HL";
							purchaseOrderLineHeaderFieldNames[1] = "lineNumber";

							i = startingLine;
							foreach (KeyValuePair<string, int> dataMappingFieldPosition in purchaseOrderLineDataMappingFieldPositions)
							{
								purchaseOrderLineHeaderFieldNames[dataMappingFieldPosition.Value] = orderPurchaseImportLine.getDataMappingSourceField(dataMappingFieldPosition.Key);

								i++;
							}

							// In a merged file this header lands right after the order data row
							// and before any line rows.
							orderPurchaseLineData.Rows.Add(purchaseOrderLineHeaderFieldNames);

							//ORDER LINE TEXT
							if (orderPurchaseImportLineText != null && orderPurchaseImportLineText.adaptorDataSource != null && orderPurchaseImportLineText.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.CSV)
							{
								// Text lines have their own mapping, so their field set can differ
								// from normal lines; the header and table built here receive only
								// lines whose type is TEXT.
								adaptorDataSourceCSVOrderPurchaseLineText = (AdaptorDataSourceCSV)orderPurchaseImportLineText.adaptorDataSource;

								// Resolved against the order folder in the same way as the line
								// file, with the text mapping's own relative location.
								purchaseOrderLineTextFile = adaptorDataSourceCSV.folderLocation + orderPurchaseImportLineText.sourceFileLocation.Replace("{#}", esRecordPurchasesOrder.internalID);

								// The text part merges only when it matches the order file's path;
								// matching the separate line file's path does not count as a merge
								// here.
								if (String.IsNullOrEmpty(orderPurchaseImportLineText.sourceFileLocation) || purchaseOrderLineTextFile.ToUpper() == purchaseOrderFile.ToUpper())
								{
									purchaseOrderLineTextFile = "";
									orderPurchaseLineTextData = orderPurchaseData;

									purchaseOrderHeaderFieldNames = new string[purchaseOrderLineTextDataMappingFieldPositions.Keys.Count + startingLine];

									// Widens the order table to text-map count + 2 columns if
									// needed, starting past the current widest row. If merged
									// lines already widened it to 10, a text mapping of 6 fields
									// needs 8 and the loop adds nothing.
									for (int j = purchaseOrderHeaderRowColumnCount + 1; j < purchaseOrderLineTextDataMappingFieldPositions.Keys.Count + (startingLine + 1); j++)
									{
										orderPurchaseLineTextData.Columns.Add(j.ToString(), typeof(string));
									}

									if (purchaseOrderLineTextDataMappingFieldPositions.Keys.Count + startingLine > purchaseOrderHeaderRowColumnCount)
										purchaseOrderHeaderRowColumnCount = purchaseOrderLineTextDataMappingFieldPositions.Keys.Count + startingLine;
								}
								else
								{
									// A separate text table has the same two reserved columns as a
									// separate line table, followed by one column per mapped text
									// field.
									orderPurchaseLineTextData.Columns.Add("0", typeof(string));
									orderPurchaseLineTextData.Columns.Add("1", typeof(string));

									i = 2;
									foreach (KeyValuePair<string, int> dataMappingFieldPosition in purchaseOrderLineTextDataMappingFieldPositions)
									{
										orderPurchaseLineTextData.Columns.Add(i.ToString(), typeof(string));

										i++;
									}
								}

								purchaseOrderLineTextHeaderFieldNames = new string[orderPurchaseImportLineText.exportFieldMap.Count + (startingLine)];
								// Header marker for the text-line section; the data rows below use
								// "T".
								purchaseOrderLineTextHeaderFieldNames[0] = "HLT";
								purchaseOrderLineTextHeaderFieldNames[1] = "lineNumber";

								foreach (KeyValuePair<string, int> dataMappingFieldPosition in purchaseOrderLineTextDataMappingFieldPositions)
								{
									purchaseOrderLineTextHeaderFieldNames[dataMappingFieldPosition.Value] = orderPurchaseImportLineText.getDataMappingSourceField(dataMappingFieldPosition.Key);
								}

								// Added before any line is processed, so in a merged file the text
								// header follows the line header and both precede all L and T
								// rows, which then appear interleaved in line order.
								orderPurchaseLineTextData.Rows.Add(purchaseOrderLineTextHeaderFieldNames);
							}

							//LINES
							int lineCount = 0;
							// lineCount advances for every line, text or not, so text and normal
							// rows share one numbering: lines [product, TEXT, product] become L 1,
							// T 2, L 3. The tax, delivery and attribute sections count the same
							// way over the same list, so their lineNumber values point back to
							// these numbers.
							foreach (ESDRecordOrderPurchaseLine purchasesOrderLine in esRecordPurchasesOrder.lines)
							{
								lineCount++;

								// The type test ignores letter case, so "text" or "Text" also
								// routes to the text mapping; every other type, including an empty
								// string, goes to the normal line mapping.
								if (purchasesOrderLine.lineType.ToUpper() == "TEXT")
								{
									// Sized from the text header so each text row matches the
									// width of the text table, or of the order table when merged.
									string[] purchaseOrderLineTextData = new string[purchaseOrderLineTextHeaderFieldNames.Length];
									purchaseOrderLineTextData[0] = "T";
									// The ordinal goes into the reserved column 1 whether or not
									// the text mapping itself maps a lineNumber field.
									purchaseOrderLineTextData[1] = lineCount.ToString();

									// Each mapped text field goes to the column the text position
									// table gives it, using the same key for the mapping check and
									// the position lookup.
									if (orderPurchaseImportLineText.exportFieldMap.ContainsKey("lineType") && purchasesOrderLine.lineType != null)
										purchaseOrderLineTextData[purchaseOrderLineTextDataMappingFieldPositions["lineType"]] = purchasesOrderLine.lineType.ToString();
									if (orderPurchaseImportLineText.exportFieldMap.ContainsKey("salesOrderLineCode") && purchasesOrderLine.salesOrderLineCode != null)
										purchaseOrderLineTextData[purchaseOrderLineTextDataMappingFieldPositions["salesOrderLineCode"]] = purchasesOrderLine.salesOrderLineCode.ToString();
									if (orderPurchaseImportLineText.exportFieldMap.ContainsKey("salesOrderLineNumber") && purchasesOrderLine.salesOrderLineNumber != null)
										purchaseOrderLineTextData[purchaseOrderLineTextDataMappingFieldPositions["salesOrderLineNumber"]] = purchasesOrderLine.salesOrderLineNumber.ToString();
									if (orderPurchaseImportLineText.exportFieldMap.ContainsKey("locationCode") && purchasesOrderLine.locationCode != null)
										purchaseOrderLineTextData[purchaseOrderLineTextDataMappingFieldPositions["locationCode"]] = purchasesOrderLine.locationCode.ToString();
									if (orderPurchaseImportLineText.exportFieldMap.ContainsKey("locationName") && purchasesOrderLine.locationName != null)
										purchaseOrderLineTextData[purchaseOrderLineTextDataMappingFieldPositions["locationName"]] = purchasesOrderLine.locationName.ToString();
									if (orderPurchaseImportLineText.exportFieldMap.ContainsKey("keyLocationID") && purchasesOrderLine.keyLocationID != null)
										purchaseOrderLineTextData[purchaseOrderLineTextDataMappingFieldPositions["keyLocationID"]] = purchasesOrderLine.keyLocationID.ToString();
									if (orderPurchaseImportLineText.exportFieldMap.ContainsKey("UNSPSC") && purchasesOrderLine.UNSPSC != null)
										purchaseOrderLineTextData[purchaseOrderLineTextDataMappingFieldPositions["UNSPSC"]] = purchasesOrderLine.UNSPSC.ToString();
									if (orderPurchaseImportLineText.exportFieldMap.ContainsKey("language") && purchasesOrderLine.language != null)
										purchaseOrderLineTextData[purchaseOrderLineTextDataMappingFieldPositions["language"]] = purchasesOrderLine.language.ToString();
									// Quantities and prices are value fields, written with F4
									// whenever mapped and without any null test, on text lines as
									// on normal lines.
									if (orderPurchaseImportLineText.exportFieldMap.ContainsKey("quantity"))
										purchaseOrderLineTextData[purchaseOrderLineTextDataMappingFieldPositions["quantity"]] = purchasesOrderLine.quantity.ToString("F4");
									if (orderPurchaseImportLineText.exportFieldMap.ContainsKey("priceExTax"))
										purchaseOrderLineTextData[purchaseOrderLineTextDataMappingFieldPositions["priceExTax"]] = purchasesOrderLine.priceExTax.ToString("F4");
									if (orderPurchaseImportLineText.exportFieldMap.ContainsKey("priceIncTax"))
										purchaseOrderLineTextData[purchaseOrderLineTextDataMappingFieldPositions["priceIncTax"]] = purchasesOrderLine.priceIncTax.ToString("F4");
									if (orderPurchaseImportLineText.exportFieldMap.ContainsKey("priceTax"))
										purchaseOrderLineTextData[purchaseOrderLineTextDataMappingFieldPositions["priceTax"]] = purchasesOrderLine.priceTax.ToString("F4");
									if (orderPurchaseImportLineText.exportFieldMap.ContainsKey("priceUndiscountedExTax"))
										purchaseOrderLineTextData[purchaseOrderLineTextDataMappingFieldPositions["priceUndiscountedExTax"]] = purchasesOrderLine.priceUndiscountedExTax.ToString("F4");
									if (orderPurchaseImportLineText.exportFieldMap.ContainsKey("priceUndiscountedIncTax"))
										purchaseOrderLineTextData[purchaseOrderLineTextDataMappingFieldPositions["priceUndiscountedIncTax"]] = purchasesOrderLine.priceUndiscountedIncTax.ToString("F4");
									if (orderPurchaseImportLineText.exportFieldMap.ContainsKey("priceUndiscountedTax"))
										purchaseOrderLineTextData[purchaseOrderLineTextDataMappingFieldPositions["priceUndiscountedTax"]] = purchasesOrderLine.priceUndiscountedTax.ToString("F4");
									if (orderPurchaseImportLineText.exportFieldMap.ContainsKey("priceTotalExTax"))
										purchaseOrderLineTextData[purchaseOrderLineTextDataMappingFieldPositions["priceTotalExTax"]] = purchasesOrderLine.priceTotalExTax.ToString("F4");
									if (orderPurchaseImportLineText.exportFieldMap.ContainsKey("priceTotalIncTax"))
										purchaseOrderLineTextData[purchaseOrderLineTextDataMappingFieldPositions["priceTotalIncTax"]] = purchasesOrderLine.priceTotalIncTax.ToString("F4");
									if (orderPurchaseImportLineText.exportFieldMap.ContainsKey("priceTotalTax"))
										purchaseOrderLineTextData[purchaseOrderLineTextDataMappingFieldPositions["priceTotalTax"]] = purchasesOrderLine.priceTotalTax.ToString("F4");
									if (orderPurchaseImportLineText.exportFieldMap.ContainsKey("priceTotalUndiscountedExTax"))
										purchaseOrderLineTextData[purchaseOrderLineTextDataMappingFieldPositions["priceTotalUndiscountedExTax"]] = purchasesOrderLine.priceTotalUndiscountedExTax.ToString("F4");
									if (orderPurchaseImportLineText.exportFieldMap.ContainsKey("priceTotalUndiscountedIncTax"))
										purchaseOrderLineTextData[purchaseOrderLineTextDataMappingFieldPositions["priceTotalUndiscountedIncTax"]] = purchasesOrderLine.priceTotalUndiscountedIncTax.ToString("F4");
									if (orderPurchaseImportLineText.exportFieldMap.ContainsKey("priceTotalUndiscountedTax"))
										purchaseOrderLineTextData[purchaseOrderLineTextDataMappingFieldPositions["priceTotalUndiscountedTax"]] = purchasesOrderLine.priceTotalUndiscountedTax.ToString("F4");
									if (orderPurchaseImportLineText.exportFieldMap.ContainsKey("isPriceFree") && purchasesOrderLine.isPriceFree != null)
										purchaseOrderLineTextData[purchaseOrderLineTextDataMappingFieldPositions["isPriceFree"]] = purchasesOrderLine.isPriceFree.ToString();
									if (orderPurchaseImportLineText.exportFieldMap.ContainsKey("entitySetPrice") && purchasesOrderLine.entitySetPrice != null)
										purchaseOrderLineTextData[purchaseOrderLineTextDataMappingFieldPositions["entitySetPrice"]] = purchasesOrderLine.entitySetPrice.ToString();
									if (orderPurchaseImportLineText.exportFieldMap.ContainsKey("keySellUnitID") && purchasesOrderLine.keySellUnitID != null)
										purchaseOrderLineTextData[purchaseOrderLineTextDataMappingFieldPositions["keySellUnitID"]] = purchasesOrderLine.keySellUnitID.ToString();
									if (orderPurchaseImportLineText.exportFieldMap.ContainsKey("sellUnitBaseQuantity") && purchasesOrderLine.sellUnitBaseQuantity != null)
										purchaseOrderLineTextData[purchaseOrderLineTextDataMappingFieldPositions["sellUnitBaseQuantity"]] = purchasesOrderLine.sellUnitBaseQuantity.ToString();
									if (orderPurchaseImportLineText.exportFieldMap.ContainsKey("unitName") && purchasesOrderLine.unitName != null)
										purchaseOrderLineTextData[purchaseOrderLineTextDataMappingFieldPositions["unitName"]] = purchasesOrderLine.unitName.ToString();
									if (orderPurchaseImportLineText.exportFieldMap.ContainsKey("priceReferenceCode") && purchasesOrderLine.priceReferenceCode != null)
										purchaseOrderLineTextData[purchaseOrderLineTextDataMappingFieldPositions["priceReferenceCode"]] = purchasesOrderLine.priceReferenceCode.ToString();
									if (orderPurchaseImportLineText.exportFieldMap.ContainsKey("priceReferenceType") && purchasesOrderLine.priceReferenceType != null)
										purchaseOrderLineTextData[purchaseOrderLineTextDataMappingFieldPositions["priceReferenceType"]] = purchasesOrderLine.priceReferenceType.ToString();
									if (orderPurchaseImportLineText.exportFieldMap.ContainsKey("isKitted") && purchasesOrderLine.isKitted != null)
										purchaseOrderLineTextData[purchaseOrderLineTextDataMappingFieldPositions["isKitted"]] = purchasesOrderLine.isKitted.ToString();
									if (orderPurchaseImportLineText.exportFieldMap.ContainsKey("kittedProductSetPrice") && purchasesOrderLine.kittedProductSetPrice != null)
										purchaseOrderLineTextData[purchaseOrderLineTextDataMappingFieldPositions["kittedProductSetPrice"]] = purchasesOrderLine.kittedProductSetPrice.ToString();
									if (orderPurchaseImportLineText.exportFieldMap.ContainsKey("isReserved") && purchasesOrderLine.isReserved != null)
										purchaseOrderLineTextData[purchaseOrderLineTextDataMappingFieldPositions["isReserved"]] = purchasesOrderLine.isReserved.ToString();
									if (orderPurchaseImportLineText.exportFieldMap.ContainsKey("keyProductID") && purchasesOrderLine.keyProductID != null)
										purchaseOrderLineTextData[purchaseOrderLineTextDataMappingFieldPositions["keyProductID"]] = purchasesOrderLine.keyProductID.ToString();
									if (orderPurchaseImportLineText.exportFieldMap.ContainsKey("productCode") && purchasesOrderLine.productCode != null)
										purchaseOrderLineTextData[purchaseOrderLineTextDataMappingFieldPositions["productCode"]] = purchasesOrderLine.productCode.ToString();
									if (orderPurchaseImportLineText.exportFieldMap.ContainsKey("productName") && purchasesOrderLine.productName != null)
										purchaseOrderLineTextData[purchaseOrderLineTextDataMappingFieldPositions["productName"]] = purchasesOrderLine.productName.ToString();
									if (orderPurchaseImportLineText.exportFieldMap.ContainsKey("productDescription") && purchasesOrderLine.productDescription != null)
										purchaseOrderLineTextData[purchaseOrderLineTextDataMappingFieldPositions["productDescription"]] = purchasesOrderLine.productDescription.ToString();
									if (orderPurchaseImportLineText.exportFieldMap.ContainsKey("salesOrderProductCode") && purchasesOrderLine.salesOrderProductCode != null)
										purchaseOrderLineTextData[purchaseOrderLineTextDataMappingFieldPositions["salesOrderProductCode"]] = purchasesOrderLine.salesOrderProductCode.ToString();
									// Dimensions and weight are written with F4 like the prices,
									// so a width of 1.2 becomes 1.2000.
									if (orderPurchaseImportLineText.exportFieldMap.ContainsKey("width"))
										purchaseOrderLineTextData[purchaseOrderLineTextDataMappingFieldPositions["width"]] = purchasesOrderLine.width.ToString("F4");
									if (orderPurchaseImportLineText.exportFieldMap.ContainsKey("height"))
										purchaseOrderLineTextData[purchaseOrderLineTextDataMappingFieldPositions["height"]] = purchasesOrderLine.height.ToString("F4");
									if (orderPurchaseImportLineText.exportFieldMap.ContainsKey("depth"))
										purchaseOrderLineTextData[purchaseOrderLineTextDataMappingFieldPositions["depth"]] = purchasesOrderLine.depth.ToString("F4");
									if (orderPurchaseImportLineText.exportFieldMap.ContainsKey("volume"))
										purchaseOrderLineTextData[purchaseOrderLineTextDataMappingFieldPositions["volume"]] = purchasesOrderLine.volume.ToString("F4");
									if (orderPurchaseImportLineText.exportFieldMap.ContainsKey("weight"))
										purchaseOrderLineTextData[purchaseOrderLineTextDataMappingFieldPositions["weight"]] = purchasesOrderLine.weight.ToString("F4");
									if (orderPurchaseImportLineText.exportFieldMap.ContainsKey("widthUnitMeasureCode"))
										purchaseOrderLineTextData[purchaseOrderLineTextDataMappingFieldPositions["widthUnitMeasureCode"]] = purchasesOrderLine.widthUnitMeasureCode.ToString();
									if (orderPurchaseImportLineText.exportFieldMap.ContainsKey("heightUnitMeasureCode"))
										purchaseOrderLineTextData[purchaseOrderLineTextDataMappingFieldPositions["heightUnitMeasureCode"]] = purchasesOrderLine.heightUnitMeasureCode.ToString();
									if (orderPurchaseImportLineText.exportFieldMap.ContainsKey("depthUnitMeasureCode"))
										purchaseOrderLineTextData[purchaseOrderLineTextDataMappingFieldPositions["depthUnitMeasureCode"]] = purchasesOrderLine.depthUnitMeasureCode.ToString();
									if (orderPurchaseImportLineText.exportFieldMap.ContainsKey("volumeUnitMeasureCode"))
										purchaseOrderLineTextData[purchaseOrderLineTextDataMappingFieldPositions["volumeUnitMeasureCode"]] = purchasesOrderLine.volumeUnitMeasureCode.ToString();
									if (orderPurchaseImportLineText.exportFieldMap.ContainsKey("weightUnitMeasureCode"))
										purchaseOrderLineTextData[purchaseOrderLineTextDataMappingFieldPositions["weightUnitMeasureCode"]] = purchasesOrderLine.weightUnitMeasureCode.ToString();
									if (orderPurchaseImportLineText.exportFieldMap.ContainsKey("keyDownloadID"))
										purchaseOrderLineTextData[purchaseOrderLineTextDataMappingFieldPositions["keyDownloadID"]] = purchasesOrderLine.keyDownloadID.ToString();
									if (orderPurchaseImportLineText.exportFieldMap.ContainsKey("downloadCode"))
										purchaseOrderLineTextData[purchaseOrderLineTextDataMappingFieldPositions["downloadCode"]] = purchasesOrderLine.downloadCode.ToString();
									if (orderPurchaseImportLineText.exportFieldMap.ContainsKey("downloadName"))
										purchaseOrderLineTextData[purchaseOrderLineTextDataMappingFieldPositions["downloadName"]] = purchasesOrderLine.downloadName.ToString();
									if (orderPurchaseImportLineText.exportFieldMap.ContainsKey("downloadDescription"))
										purchaseOrderLineTextData[purchaseOrderLineTextDataMappingFieldPositions["downloadDescription"]] = purchasesOrderLine.downloadDescription.ToString();
									if (orderPurchaseImportLineText.exportFieldMap.ContainsKey("purchaseOrderDownloadCode"))
										purchaseOrderLineTextData[purchaseOrderLineTextDataMappingFieldPositions["salesOrderDownloadCode"]] = purchasesOrderLine.salesOrderDownloadCode.ToString();
									if (orderPurchaseImportLineText.exportFieldMap.ContainsKey("keyLabourID"))
										purchaseOrderLineTextData[purchaseOrderLineTextDataMappingFieldPositions["keyLabourID"]] = purchasesOrderLine.keyLabourID.ToString();
									if (orderPurchaseImportLineText.exportFieldMap.ContainsKey("labourCode"))
										purchaseOrderLineTextData[purchaseOrderLineTextDataMappingFieldPositions["labourCode"]] = purchasesOrderLine.labourCode.ToString();
									if (orderPurchaseImportLineText.exportFieldMap.ContainsKey("labourName"))
										purchaseOrderLineTextData[purchaseOrderLineTextDataMappingFieldPositions["labourName"]] = purchasesOrderLine.labourName.ToString();
									if (orderPurchaseImportLineText.exportFieldMap.ContainsKey("labourDescription"))
										purchaseOrderLineTextData[purchaseOrderLineTextDataMappingFieldPositions["labourDescription"]] = purchasesOrderLine.labourDescription.ToString();
									if (orderPurchaseImportLineText.exportFieldMap.ContainsKey("purchaseOrderLabourCode"))
										purchaseOrderLineTextData[purchaseOrderLineTextDataMappingFieldPositions["salesOrderLabourCode"]] = purchasesOrderLine.salesOrderLabourCode.ToString();
									if (orderPurchaseImportLineText.exportFieldMap.ContainsKey("supplierItemCode"))
										purchaseOrderLineTextData[purchaseOrderLineTextDataMappingFieldPositions["supplierItemCode"]] = purchasesOrderLine.supplierItemCode.ToString();
									if (orderPurchaseImportLineText.exportFieldMap.ContainsKey("internalID"))
										purchaseOrderLineTextData[purchaseOrderLineTextDataMappingFieldPositions["internalID"]] = purchasesOrderLine.internalID.ToString();
									if (orderPurchaseImportLineText.exportFieldMap.ContainsKey("textDescription"))
										purchaseOrderLineTextData[purchaseOrderLineTextDataMappingFieldPositions["textDescription"]] = purchasesOrderLine.textDescription.ToString();

									// Each text row is appended in line order; in a merged file it
									// goes into the order table right after any earlier L or T
									// rows.
									orderPurchaseLineTextData.Rows.Add(purchaseOrderLineTextData);
								}
								else
								{
									// Every line whose type is not TEXT, whatever that type is,
									// gets an "L" row sized from the line header.
									string[] purchaseOrderLineData = new string[purchaseOrderLineHeaderFieldNames.Length];
									purchaseOrderLineData[0] = "L";
									// The shared ordinal fills column 1, so an L row's number also
									// counts the text lines before it.
									purchaseOrderLineData[1] = lineCount.ToString();

									// Mapping lineType lets the output carry each line's own type,
									// since all non-text lines share the same L marker.
									if (orderPurchaseImportLine.exportFieldMap.ContainsKey("lineType") && purchasesOrderLine.lineType != null)
										purchaseOrderLineData[purchaseOrderLineDataMappingFieldPositions["lineType"]] = purchasesOrderLine.lineType.ToString();
									if (orderPurchaseImportLine.exportFieldMap.ContainsKey("salesOrderLineCode") && purchasesOrderLine.salesOrderLineCode != null)
										purchaseOrderLineData[purchaseOrderLineDataMappingFieldPositions["salesOrderLineCode"]] = purchasesOrderLine.salesOrderLineCode.ToString();
									if (orderPurchaseImportLine.exportFieldMap.ContainsKey("salesOrderLineNumber") && purchasesOrderLine.salesOrderLineNumber != null)
										purchaseOrderLineData[purchaseOrderLineDataMappingFieldPositions["salesOrderLineNumber"]] = purchasesOrderLine.salesOrderLineNumber.ToString();
									if (orderPurchaseImportLine.exportFieldMap.ContainsKey("locationCode") && purchasesOrderLine.locationCode != null)
										purchaseOrderLineData[purchaseOrderLineDataMappingFieldPositions["locationCode"]] = purchasesOrderLine.locationCode.ToString();
									if (orderPurchaseImportLine.exportFieldMap.ContainsKey("locationName") && purchasesOrderLine.locationName != null)
										purchaseOrderLineData[purchaseOrderLineDataMappingFieldPositions["locationName"]] = purchasesOrderLine.locationName.ToString();
									if (orderPurchaseImportLine.exportFieldMap.ContainsKey("keyLocationID") && purchasesOrderLine.keyLocationID != null)
										purchaseOrderLineData[purchaseOrderLineDataMappingFieldPositions["keyLocationID"]] = purchasesOrderLine.keyLocationID.ToString();
									if (orderPurchaseImportLine.exportFieldMap.ContainsKey("UNSPSC") && purchasesOrderLine.UNSPSC != null)
										purchaseOrderLineData[purchaseOrderLineDataMappingFieldPositions["UNSPSC"]] = purchasesOrderLine.UNSPSC.ToString();
									if (orderPurchaseImportLine.exportFieldMap.ContainsKey("language") && purchasesOrderLine.language != null)
										purchaseOrderLineData[purchaseOrderLineDataMappingFieldPositions["language"]] = purchasesOrderLine.language.ToString();
									if (orderPurchaseImportLine.exportFieldMap.ContainsKey("quantity"))
										purchaseOrderLineData[purchaseOrderLineDataMappingFieldPositions["quantity"]] = purchasesOrderLine.quantity.ToString("F4");
									if (orderPurchaseImportLine.exportFieldMap.ContainsKey("priceExTax"))
										purchaseOrderLineData[purchaseOrderLineDataMappingFieldPositions["priceExTax"]] = purchasesOrderLine.priceExTax.ToString("F4");
									if (orderPurchaseImportLine.exportFieldMap.ContainsKey("priceIncTax"))
										purchaseOrderLineData[purchaseOrderLineDataMappingFieldPositions["priceIncTax"]] = purchasesOrderLine.priceIncTax.ToString("F4");
									if (orderPurchaseImportLine.exportFieldMap.ContainsKey("priceTax"))
										purchaseOrderLineData[purchaseOrderLineDataMappingFieldPositions["priceTax"]] = purchasesOrderLine.priceTax.ToString("F4");
									if (orderPurchaseImportLine.exportFieldMap.ContainsKey("priceUndiscountedExTax"))
										purchaseOrderLineData[purchaseOrderLineDataMappingFieldPositions["priceUndiscountedExTax"]] = purchasesOrderLine.priceUndiscountedExTax.ToString("F4");
									if (orderPurchaseImportLine.exportFieldMap.ContainsKey("priceUndiscountedIncTax"))
										purchaseOrderLineData[purchaseOrderLineDataMappingFieldPositions["priceUndiscountedIncTax"]] = purchasesOrderLine.priceUndiscountedIncTax.ToString("F4");
									if (orderPurchaseImportLine.exportFieldMap.ContainsKey("priceUndiscountedTax"))
										purchaseOrderLineData[purchaseOrderLineDataMappingFieldPositions["priceUndiscountedTax"]] = purchasesOrderLine.priceUndiscountedTax.ToString("F4");
									if (orderPurchaseImportLine.exportFieldMap.ContainsKey("priceTotalExTax"))
										purchaseOrderLineData[purchaseOrderLineDataMappingFieldPositions["priceTotalExTax"]] = purchasesOrderLine.priceTotalExTax.ToString("F4");
									if (orderPurchaseImportLine.exportFieldMap.ContainsKey("priceTotalIncTax"))
										purchaseOrderLineData[purchaseOrderLineDataMappingFieldPositions["priceTotalIncTax"]] = purchasesOrderLine.priceTotalIncTax.ToString("F4");
									if (orderPurchaseImportLine.exportFieldMap.ContainsKey("priceTotalTax"))
										purchaseOrderLineData[purchaseOrderLineDataMappingFieldPositions["priceTotalTax"]] = purchasesOrderLine.priceTotalTax.ToString("F4");
									if (orderPurchaseImportLine.exportFieldMap.ContainsKey("priceTotalUndiscountedExTax"))
										purchaseOrderLineData[purchaseOrderLineDataMappingFieldPositions["priceTotalUndiscountedExTax"]] = purchasesOrderLine.priceTotalUndiscountedExTax.ToString("F4");
									if (orderPurchaseImportLine.exportFieldMap.ContainsKey("priceTotalUndiscountedIncTax"))
										purchaseOrderLineData[purchaseOrderLineDataMappingFieldPositions["priceTotalUndiscountedIncTax"]] = purchasesOrderLine.priceTotalUndiscountedIncTax.ToString("F4");
									if (orderPurchaseImportLine.exportFieldMap.ContainsKey("priceTotalUndiscountedTax"))
										purchaseOrderLineData[purchaseOrderLineDataMappingFieldPositions["priceTotalUndiscountedTax"]] = purchasesOrderLine.priceTotalUndiscountedTax.ToString("F4");
									if (orderPurchaseImportLine.exportFieldMap.ContainsKey("isPriceFree") && purchasesOrderLine.isPriceFree != null)
										purchaseOrderLineData[purchaseOrderLineDataMappingFieldPositions["isPriceFree"]] = purchasesOrderLine.isPriceFree.ToString();
									if (orderPurchaseImportLine.exportFieldMap.ContainsKey("entitySetPrice") && purchasesOrderLine.entitySetPrice != null)
										purchaseOrderLineData[purchaseOrderLineDataMappingFieldPositions["entitySetPrice"]] = purchasesOrderLine.entitySetPrice.ToString();
									if (orderPurchaseImportLine.exportFieldMap.ContainsKey("keySellUnitID") && purchasesOrderLine.keySellUnitID != null)
										purchaseOrderLineData[purchaseOrderLineDataMappingFieldPositions["keySellUnitID"]] = purchasesOrderLine.keySellUnitID.ToString();
									if (orderPurchaseImportLine.exportFieldMap.ContainsKey("sellUnitBaseQuantity") && purchasesOrderLine.sellUnitBaseQuantity != null)
										purchaseOrderLineData[purchaseOrderLineDataMappingFieldPositions["sellUnitBaseQuantity"]] = purchasesOrderLine.sellUnitBaseQuantity.ToString();
									if (orderPurchaseImportLine.exportFieldMap.ContainsKey("unitName") && purchasesOrderLine.unitName != null)
										purchaseOrderLineData[purchaseOrderLineDataMappingFieldPositions["unitName"]] = purchasesOrderLine.unitName.ToString();
									if (orderPurchaseImportLine.exportFieldMap.ContainsKey("priceReferenceCode") && purchasesOrderLine.priceReferenceCode != null)
										purchaseOrderLineData[purchaseOrderLineDataMappingFieldPositions["priceReferenceCode"]] = purchasesOrderLine.priceReferenceCode.ToString();
									if (orderPurchaseImportLine.exportFieldMap.ContainsKey("priceReferenceType") && purchasesOrderLine.priceReferenceType != null)
										purchaseOrderLineData[purchaseOrderLineDataMappingFieldPositions["priceReferenceType"]] = purchasesOrderLine.priceReferenceType.ToString();
									if (orderPurchaseImportLine.exportFieldMap.ContainsKey("isKitted") && purchasesOrderLine.isKitted != null)
										purchaseOrderLineData[purchaseOrderLineDataMappingFieldPositions["isKitted"]] = purchasesOrderLine.isKitted.ToString();
									if (orderPurchaseImportLine.exportFieldMap.ContainsKey("kittedProductSetPrice") && purchasesOrderLine.kittedProductSetPrice != null)
										purchaseOrderLineData[purchaseOrderLineDataMappingFieldPositions["kittedProductSetPrice"]] = purchasesOrderLine.kittedProductSetPrice.ToString();
									if (orderPurchaseImportLine.exportFieldMap.ContainsKey("isReserved") && purchasesOrderLine.isReserved != null)
										purchaseOrderLineData[purchaseOrderLineDataMappingFieldPositions["isReserved"]] = purchasesOrderLine.isReserved.ToString();
									if (orderPurchaseImportLine.exportFieldMap.ContainsKey("keyProductID") && purchasesOrderLine.keyProductID != null)
										purchaseOrderLineData[purchaseOrderLineDataMappingFieldPositions["keyProductID"]] = purchasesOrderLine.keyProductID.ToString();
									if (orderPurchaseImportLine.exportFieldMap.ContainsKey("productCode") && purchasesOrderLine.productCode != null)
										purchaseOrderLineData[purchaseOrderLineDataMappingFieldPositions["productCode"]] = purchasesOrderLine.productCode.ToString();
									if (orderPurchaseImportLine.exportFieldMap.ContainsKey("productName") && purchasesOrderLine.productName != null)
										purchaseOrderLineData[purchaseOrderLineDataMappingFieldPositions["productName"]] = purchasesOrderLine.productName.ToString();
									if (orderPurchaseImportLine.exportFieldMap.ContainsKey("productDescription") && purchasesOrderLine.productDescription != null)
										purchaseOrderLineData[purchaseOrderLineDataMappingFieldPositions["productDescription"]] = purchasesOrderLine.productDescription.ToString();
									if (orderPurchaseImportLine.exportFieldMap.ContainsKey("salesOrderProductCode") && purchasesOrderLine.salesOrderProductCode != null)
										purchaseOrderLineData[purchaseOrderLineDataMappingFieldPositions["salesOrderProductCode"]] = purchasesOrderLine.salesOrderProductCode.ToString();
									if (orderPurchaseImportLine.exportFieldMap.ContainsKey("width"))
										purchaseOrderLineData[purchaseOrderLineDataMappingFieldPositions["width"]] = purchasesOrderLine.width.ToString("F4");
									if (orderPurchaseImportLine.exportFieldMap.ContainsKey("height"))
										purchaseOrderLineData[purchaseOrderLineDataMappingFieldPositions["height"]] = purchasesOrderLine.height.ToString("F4");
									if (orderPurchaseImportLine.exportFieldMap.ContainsKey("depth"))
										purchaseOrderLineData[purchaseOrderLineDataMappingFieldPositions["depth"]] = purchasesOrderLine.depth.ToString("F4");
									if (orderPurchaseImportLine.exportFieldMap.ContainsKey("volume"))
										purchaseOrderLineData[purchaseOrderLineDataMappingFieldPositions["volume"]] = purchasesOrderLine.volume.ToString("F4");
									if (orderPurchaseImportLine.exportFieldMap.ContainsKey("weight"))
										purchaseOrderLineData[purchaseOrderLineDataMappingFieldPositions["weight"]] = purchasesOrderLine.weight.ToString("F4");
									if (orderPurchaseImportLine.exportFieldMap.ContainsKey("widthUnitMeasureCode"))
										purchaseOrderLineData[purchaseOrderLineDataMappingFieldPositions["widthUnitMeasureCode"]] = purchasesOrderLine.widthUnitMeasureCode.ToString();
									if (orderPurchaseImportLine.exportFieldMap.ContainsKey("heightUnitMeasureCode"))
										purchaseOrderLineData[purchaseOrderLineDataMappingFieldPositions["heightUnitMeasureCode"]] = purchasesOrderLine.heightUnitMeasureCode.ToString();
									if (orderPurchaseImportLine.exportFieldMap.ContainsKey("depthUnitMeasureCode"))
										purchaseOrderLineData[purchaseOrderLineDataMappingFieldPositions["depthUnitMeasureCode"]] = purchasesOrderLine.depthUnitMeasureCode.ToString();
									if (orderPurchaseImportLine.exportFieldMap.ContainsKey("volumeUnitMeasureCode"))
										purchaseOrderLineData[purchaseOrderLineDataMappingFieldPositions["volumeUnitMeasureCode"]] = purchasesOrderLine.volumeUnitMeasureCode.ToString();
									if (orderPurchaseImportLine.exportFieldMap.ContainsKey("weightUnitMeasureCode"))
										purchaseOrderLineData[purchaseOrderLineDataMappingFieldPositions["weightUnitMeasureCode"]] = purchasesOrderLine.weightUnitMeasureCode.ToString();
									if (orderPurchaseImportLine.exportFieldMap.ContainsKey("keyDownloadID"))
										purchaseOrderLineData[purchaseOrderLineDataMappingFieldPositions["keyDownloadID"]] = purchasesOrderLine.keyDownloadID.ToString();
									if (orderPurchaseImportLine.exportFieldMap.ContainsKey("downloadCode"))
										purchaseOrderLineData[purchaseOrderLineDataMappingFieldPositions["downloadCode"]] = purchasesOrderLine.downloadCode.ToString();
									if (orderPurchaseImportLine.exportFieldMap.ContainsKey("downloadName"))
										purchaseOrderLineData[purchaseOrderLineDataMappingFieldPositions["downloadName"]] = purchasesOrderLine.downloadName.ToString();
									if (orderPurchaseImportLine.exportFieldMap.ContainsKey("downloadDescription"))
										purchaseOrderLineData[purchaseOrderLineDataMappingFieldPositions["downloadDescription"]] = purchasesOrderLine.downloadDescription.ToString();
									if (orderPurchaseImportLine.exportFieldMap.ContainsKey("purchaseOrderDownloadCode"))
										purchaseOrderLineData[purchaseOrderLineDataMappingFieldPositions["salesOrderDownloadCode"]] = purchasesOrderLine.salesOrderDownloadCode.ToString();
									if (orderPurchaseImportLine.exportFieldMap.ContainsKey("keyLabourID"))
										purchaseOrderLineData[purchaseOrderLineDataMappingFieldPositions["keyLabourID"]] = purchasesOrderLine.keyLabourID.ToString();
									if (orderPurchaseImportLine.exportFieldMap.ContainsKey("labourCode"))
										purchaseOrderLineData[purchaseOrderLineDataMappingFieldPositions["labourCode"]] = purchasesOrderLine.labourCode.ToString();
									if (orderPurchaseImportLine.exportFieldMap.ContainsKey("labourName"))
										purchaseOrderLineData[purchaseOrderLineDataMappingFieldPositions["labourName"]] = purchasesOrderLine.labourName.ToString();
									if (orderPurchaseImportLine.exportFieldMap.ContainsKey("labourDescription"))
										purchaseOrderLineData[purchaseOrderLineDataMappingFieldPositions["labourDescription"]] = purchasesOrderLine.labourDescription.ToString();
									if (orderPurchaseImportLine.exportFieldMap.ContainsKey("purchaseOrderLabourCode"))
										purchaseOrderLineData[purchaseOrderLineDataMappingFieldPositions["salesOrderLabourCode"]] = purchasesOrderLine.salesOrderLabourCode.ToString();
									if (orderPurchaseImportLine.exportFieldMap.ContainsKey("supplierItemCode"))
										purchaseOrderLineData[purchaseOrderLineDataMappingFieldPositions["supplierItemCode"]] = purchasesOrderLine.supplierItemCode.ToString();
									if (orderPurchaseImportLine.exportFieldMap.ContainsKey("internalID"))
										purchaseOrderLineData[purchaseOrderLineDataMappingFieldPositions["internalID"]] = purchasesOrderLine.internalID.ToString();

									// Row order follows esRecordPurchasesOrder.lines, so the
									// numbers in column 1 always equal each line's 1-based
									// position in that list.
									orderPurchaseLineData.Rows.Add(purchaseOrderLineData);
								}

								
							}
						}

						//ORDER LINE TAX
						if (orderPurchaseImportLineTax != null && orderPurchaseImportLineTax.adaptorDataSource != null && orderPurchaseImportLineTax.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.CSV)
						{
							// The tax section sits outside the line section, so its rows are built
							// even when no line mapping is configured; they link back to lines
							// only through the optional lineNumber field.
							adaptorDataSourceCSVOrderPurchaseLineTax = (AdaptorDataSourceCSV)orderPurchaseImportLineTax.adaptorDataSource;

							// The tax file is resolved against the order source's folder, with its
							// own relative location's "{#}" replaced by the internalID.
							purchaseOrderLineTaxFile = adaptorDataSourceCSV.folderLocation + orderPurchaseImportLineTax.sourceFileLocation.Replace("{#}", esRecordPurchasesOrder.internalID);

							// Tax rows reserve only column 0 for the marker, so positions start at
							// 1 and any link to a line must come from a mapped lineNumber field.
							Dictionary<string, int> purchaseOrderLineTaxDataMappingFieldPositions = getDataMappingColumnNamePositions(orderPurchaseImportLineTax.exportFieldMap, 1);

							// Same merge rule as for lines: an empty location or one equal to the
							// order file's path, ignoring case, puts the tax rows in the order
							// table.
							if (String.IsNullOrEmpty(orderPurchaseImportLineTax.sourceFileLocation) || purchaseOrderLineTaxFile.ToUpper() == purchaseOrderFile.ToUpper())
							{
								purchaseOrderLineTaxFile = "";
								orderPurchaseLineTaxData = orderPurchaseData;

							purchaseOrderHeaderFieldNames = new string[purchaseOrderLineTaxDataMappingFieldPositions.Keys.Count + 1];

								// Adds columns up to tax-map count + 1, the width of a tax row.
								// Example: after merged lines the table has 10 columns; a tax
								// mapping of 12 fields needs 13, so j runs from 11 to 13 and adds
								// three. A mapping of 4 fields needs 5 and adds none.
								for (int j = purchaseOrderHeaderRowColumnCount + 1; j < purchaseOrderLineTaxDataMappingFieldPositions.Keys.Count + (2); j++)
								{
									orderPurchaseLineTaxData.Columns.Add(j.ToString(), typeof(string));
								}

								// Raises the widest-row count to the tax row width when that is
								// larger, to 13 in the example above.
								if (purchaseOrderLineTaxDataMappingFieldPositions.Keys.Count + 1 > purchaseOrderHeaderRowColumnCount)
									purchaseOrderHeaderRowColumnCount = purchaseOrderLineTaxDataMappingFieldPositions.Keys.Count + 1;
							}
							else
							{
								// A separate tax table gets one marker column plus one column per
								// mapped tax field.
								orderPurchaseLineTaxData.Columns.Add("0", typeof(string));

								i = 1;
								foreach (KeyValuePair<string, int> dataMappingFieldPosition in purchaseOrderLineTaxDataMappingFieldPositions)
								{
									orderPurchaseLineTaxData.Columns.Add(i.ToString(), typeof(string));

									i++;
								}
							}

							// One cell for the marker plus one per mapped field; the names are
							// placed by position, as for the order header.
							purchaseOrderLineTaxHeaderFieldNames = new string[orderPurchaseImportLineTax.exportFieldMap.Count + 1];
							purchaseOrderLineTaxHeaderFieldNames[0] = "HLT";
							
							i = 1;
							foreach (KeyValuePair<string, int> dataMappingFieldPosition in purchaseOrderLineTaxDataMappingFieldPositions)
							{
								purchaseOrderLineTaxHeaderFieldNames[dataMappingFieldPosition.Value] = orderPurchaseImportLineTax.getDataMappingSourceField(dataMappingFieldPosition.Key);

								i++;
							}

							// Added before any tax row; in a merged file this header follows the
							// last L or T row.
							orderPurchaseLineTaxData.Rows.Add(purchaseOrderLineTaxHeaderFieldNames);

							//LINES TAX
							int lineCount = 0;
							// Walks the lines with the same counting as the line section, so a tax
							// on the third line gets lineNumber 3 even if the second line was a
							// text line.
							foreach (ESDRecordOrderPurchaseLine purchasesOrderLine in esRecordPurchasesOrder.lines)
							{
								lineCount++;

								// One row per tax entry: a line with no taxes adds no rows, and a
								// line with two taxes adds two rows carrying the same lineNumber.
								foreach (ESDRecordOrderLineTax tax in purchasesOrderLine.taxes)
								{
									string[] purchaseOrderLineTaxData = new string[purchaseOrderLineTaxHeaderFieldNames.Length];
									// Each line tax row carries the "LT" marker in column 0.
									purchaseOrderLineTaxData[0] = "LT";

									if (orderPurchaseImportLineTax.exportFieldMap.ContainsKey("keyTaxcodeID") && tax.keyTaxcodeID != null)
										purchaseOrderLineTaxData[purchaseOrderLineTaxDataMappingFieldPositions["keyTaxcodeID"]] = tax.keyTaxcodeID.ToString();
									if (orderPurchaseImportLineTax.exportFieldMap.ContainsKey("taxcode") && tax.taxcode != null)
										purchaseOrderLineTaxData[purchaseOrderLineTaxDataMappingFieldPositions["taxcode"]] = tax.taxcode.ToString();
									if (orderPurchaseImportLineTax.exportFieldMap.ContainsKey("taxcodeLabel") && tax.taxcodeLabel != null)
										purchaseOrderLineTaxData[purchaseOrderLineTaxDataMappingFieldPositions["taxcodeLabel"]] = tax.taxcodeLabel.ToString();
									// taxRate is a value field written with F4 whenever mapped, so
									// 10 becomes 10.0000.
									if (orderPurchaseImportLineTax.exportFieldMap.ContainsKey("taxRate"))
										purchaseOrderLineTaxData[purchaseOrderLineTaxDataMappingFieldPositions["taxRate"]] = tax.taxRate.ToString("F4");
									if (orderPurchaseImportLineTax.exportFieldMap.ContainsKey("language") && tax.language != null)
										purchaseOrderLineTaxData[purchaseOrderLineTaxDataMappingFieldPositions["language"]] = tax.language.ToString();
									if (orderPurchaseImportLineTax.exportFieldMap.ContainsKey("quantity"))
										purchaseOrderLineTaxData[purchaseOrderLineTaxDataMappingFieldPositions["quantity"]] = tax.quantity.ToString("F4");
									if (orderPurchaseImportLineTax.exportFieldMap.ContainsKey("priceTax"))
										purchaseOrderLineTaxData[purchaseOrderLineTaxDataMappingFieldPositions["priceTax"]] = tax.priceTax.ToString("F4");
									if (orderPurchaseImportLineTax.exportFieldMap.ContainsKey("priceTotalTax"))
										purchaseOrderLineTaxData[purchaseOrderLineTaxDataMappingFieldPositions["priceTotalTax"]] = tax.priceTotalTax.ToString("F4");
									if (orderPurchaseImportLineTax.exportFieldMap.ContainsKey("internalID") && tax.internalID != null)
										purchaseOrderLineTaxData[purchaseOrderLineTaxDataMappingFieldPositions["internalID"]] = tax.internalID.ToString();
									// lineNumber is the only link from a tax row back to its line,
									// and it is written only when the tax mapping includes it.
									if (orderPurchaseImportLineTax.exportFieldMap.ContainsKey("lineNumber"))
										purchaseOrderLineTaxData[purchaseOrderLineTaxDataMappingFieldPositions["lineNumber"]] = (lineCount).ToString();

									// Tax rows follow their lines' order, and within a line the
									// order of its taxes list.
									orderPurchaseLineTaxData.Rows.Add(purchaseOrderLineTaxData);
								}
							}
						}

						//PAYMENTS
						if (orderPurchaseImportPayment != null && orderPurchaseImportPayment.adaptorDataSource != null && orderPurchaseImportPayment.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.CSV)
						{
							// Payments belong to the order itself, so no line numbering is
							// involved; each payment becomes one "P" row.
							adaptorDataSourceCSVOrderPurchasePayment = (AdaptorDataSourceCSV)orderPurchaseImportPayment.adaptorDataSource;

							purchaseOrderPaymentFile = adaptorDataSourceCSV.folderLocation + orderPurchaseImportPayment.sourceFileLocation.Replace("{#}", esRecordPurchasesOrder.internalID);

							// Payment rows reserve only the marker column, so mapped positions
							// start at 1.
							Dictionary<string, int> orderPurchasePaymentDataFieldPositions = getDataMappingColumnNamePositions(orderPurchaseImportPayment.exportFieldMap, 1);

							// Same merge rule as the other parts: an empty location or the order
							// file's path puts payment rows into the order table.
							if (String.IsNullOrEmpty(orderPurchaseImportPayment.sourceFileLocation) || purchaseOrderPaymentFile.ToUpper() == purchaseOrderFile.ToUpper())
							{
								purchaseOrderPaymentFile = "";
								orderPurchasePaymentData = orderPurchaseData;

							purchaseOrderHeaderFieldNames = new string[orderPurchasePaymentDataFieldPositions.Keys.Count + 1];

								// Widens the order table up to payment-map count + 1 columns when
								// merged, using the same loop bounds as the tax section.
								for (int j = purchaseOrderHeaderRowColumnCount + 1; j < orderPurchasePaymentDataFieldPositions.Keys.Count + (2); j++)
								{
									orderPurchasePaymentData.Columns.Add(j.ToString(), typeof(string));
								}

								if (orderPurchasePaymentDataFieldPositions.Keys.Count + 2 > purchaseOrderHeaderRowColumnCount)
									purchaseOrderHeaderRowColumnCount = orderPurchasePaymentDataFieldPositions.Keys.Count + 1;
							}
							else
							{
								// A separate payment table gets one marker column plus one per
								// mapped payment field.
								orderPurchasePaymentData.Columns.Add("0", typeof(string));

								i = 1;
								foreach (KeyValuePair<string, int> dataMappingFieldPosition in orderPurchasePaymentDataFieldPositions)
								{
									orderPurchasePaymentData.Columns.Add(i.ToString(), typeof(string));

									i++;
								}
							}

							purchaseOrderPaymentHeaderFieldNames = new string[orderPurchaseImportPayment.exportFieldMap.Count + 1];
							// Header marker for payments; the data rows below use "P".
							purchaseOrderPaymentHeaderFieldNames[0] = "HP";

							i = 1;
							foreach (KeyValuePair<string, int> dataMappingFieldPosition in orderPurchasePaymentDataFieldPositions)
							{
								purchaseOrderPaymentHeaderFieldNames[dataMappingFieldPosition.Value] = orderPurchaseImportPayment.getDataMappingSourceField(dataMappingFieldPosition.Key);
								
								i++;
							}

							orderPurchasePaymentData.Rows.Add(purchaseOrderPaymentHeaderFieldNames);

							//LINES PAYMENT
							foreach (ESDRecordOrderPayment payment in esRecordPurchasesOrder.payments)
							{
								// Rows follow the order of the payments list; an order with no
								// payments leaves just the header row, which is still written when
								// the part has its own file.
								string[] purchaseOrderPaymentData = new string[purchaseOrderPaymentHeaderFieldNames.Length];
								purchaseOrderPaymentData[0] = "P";

								if (orderPurchaseImportPayment.exportFieldMap.ContainsKey("paymentMethod") && payment.paymentMethod != null)
									purchaseOrderPaymentData[orderPurchasePaymentDataFieldPositions["paymentMethod"]] = payment.paymentMethod.ToString();
								// paymentAmount is a value field, written with F4 whenever mapped.
								if (orderPurchaseImportPayment.exportFieldMap.ContainsKey("paymentAmount"))
									purchaseOrderPaymentData[orderPurchasePaymentDataFieldPositions["paymentAmount"]] = payment.paymentAmount.ToString("F4");
								if (orderPurchaseImportPayment.exportFieldMap.ContainsKey("paymentReceipt") && payment.paymentReceipt != null)
									purchaseOrderPaymentData[orderPurchasePaymentDataFieldPositions["paymentReceipt"]] = payment.paymentReceipt.ToString();
								if (orderPurchaseImportPayment.exportFieldMap.ContainsKey("paymentProprietaryCode") && payment.paymentProprietaryCode != null)
									purchaseOrderPaymentData[orderPurchasePaymentDataFieldPositions["paymentProprietaryCode"]] = payment.paymentProprietaryCode.ToString();
								if (orderPurchaseImportPayment.exportFieldMap.ContainsKey("internalID") && payment.internalID != null)
									purchaseOrderPaymentData[orderPurchasePaymentDataFieldPositions["internalID"]] = payment.internalID.ToString();

								// In a merged file payment rows come after all line tax rows.
								orderPurchasePaymentData.Rows.Add(purchaseOrderPaymentData);
							}
						}

						//SURCHARGES
						if (orderPurchaseImportSurcharge != null && orderPurchaseImportSurcharge.adaptorDataSource != null && orderPurchaseImportSurcharge.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.CSV)
						{
							// Each surcharge becomes one "S" row; surchargeCount gives each a
							// 1-based ordinal that the surcharge tax section recomputes the same
							// way.
							adaptorDataSourceCSVOrderPurchaseSurcharge = (AdaptorDataSourceCSV)orderPurchaseImportSurcharge.adaptorDataSource;

							purchaseOrderSurchargeFile = adaptorDataSourceCSV.folderLocation + orderPurchaseImportSurcharge.sourceFileLocation.Replace("{#}", esRecordPurchasesOrder.internalID);

							// Surcharge rows reserve only the marker column, so mapped positions
							// start at 1.
							Dictionary<string, int> orderPurchaseSurchargeDataFieldPositions = getDataMappingColumnNamePositions(orderPurchaseImportSurcharge.exportFieldMap, 1);

							// Same merge rule: an empty location or the order file's path puts
							// surcharge rows into the order table.
							if (String.IsNullOrEmpty(orderPurchaseImportSurcharge.sourceFileLocation) || purchaseOrderSurchargeFile.ToUpper() == purchaseOrderFile.ToUpper())
							{
								purchaseOrderSurchargeFile = "";
								orderPurchaseSurchargeData = orderPurchaseData;

							purchaseOrderHeaderFieldNames = new string[orderPurchaseSurchargeDataFieldPositions.Keys.Count + 1];

								// Widens a merged order table up to surcharge-map count + 1
								// columns, starting past the current widest row.
								for (int j = purchaseOrderHeaderRowColumnCount + 1; j < orderPurchaseSurchargeDataFieldPositions.Keys.Count + (2); j++)
								{
									orderPurchaseSurchargeData.Columns.Add(j.ToString(), typeof(string));
								}

								if (orderPurchaseSurchargeDataFieldPositions.Keys.Count + 2 > purchaseOrderHeaderRowColumnCount)
									purchaseOrderHeaderRowColumnCount = orderPurchaseSurchargeDataFieldPositions.Keys.Count + 1;
							}
							else
							{
								orderPurchaseSurchargeData.Columns.Add("0", typeof(string));

								i = 1;
								foreach (KeyValuePair<string, int> dataMappingFieldPosition in orderPurchaseSurchargeDataFieldPositions)
								{
									orderPurchaseSurchargeData.Columns.Add(i.ToString(), typeof(string));

									i++;
								}
							}

							purchaseOrderSurchargeHeaderFieldNames = new string[orderPurchaseImportSurcharge.exportFieldMap.Count + (1)];
							// Header marker for surcharges; the data rows below use "S".
							purchaseOrderSurchargeHeaderFieldNames[0] = "HS";

							i = 1;
							foreach (KeyValuePair<string, int> dataMappingFieldPosition in orderPurchaseSurchargeDataFieldPositions)
							{
								purchaseOrderSurchargeHeaderFieldNames[dataMappingFieldPosition.Value] = orderPurchaseImportSurcharge.getDataMappingSourceField(dataMappingFieldPosition.Key);

								i++;
							}

							orderPurchaseSurchargeData.Rows.Add(purchaseOrderSurchargeHeaderFieldNames);

							//LINES SURCHARGE
							int surchargeCount = 0;
							// Two surcharges get surchargeLineNumber 1 and 2, the same numbers
							// their tax rows carry in the surcharge tax section.
							foreach (ESDRecordOrderSurcharge purchasesOrderSurcharge in esRecordPurchasesOrder.surcharges)
							{
								// Sized from the surcharge header so each row matches the
								// surcharge table's width.
								string[] purchaseOrderSurchargeData = new string[purchaseOrderSurchargeHeaderFieldNames.Length];
								purchaseOrderSurchargeData[0] = "S";

								// Incremented before any field is placed, so the first surcharge
								// is numbered 1.
								surchargeCount++;

								if (orderPurchaseImportSurcharge.exportFieldMap.ContainsKey("keySurchargeID") && purchasesOrderSurcharge.keySurchargeID != null)
									purchaseOrderSurchargeData[orderPurchaseSurchargeDataFieldPositions["keySurchargeID"]] = purchasesOrderSurcharge.keySurchargeID.ToString();
								if (orderPurchaseImportSurcharge.exportFieldMap.ContainsKey("surchargeCode") && purchasesOrderSurcharge.surchargeCode != null)
									purchaseOrderSurchargeData[orderPurchaseSurchargeDataFieldPositions["surchargeCode"]] = purchasesOrderSurcharge.surchargeCode.ToString();
								if (orderPurchaseImportSurcharge.exportFieldMap.ContainsKey("surchargeLabel") && purchasesOrderSurcharge.surchargeLabel != null)
									purchaseOrderSurchargeData[orderPurchaseSurchargeDataFieldPositions["surchargeLabel"]] = purchasesOrderSurcharge.surchargeLabel.ToString();
								if (orderPurchaseImportSurcharge.exportFieldMap.ContainsKey("surchargeDescription") && purchasesOrderSurcharge.surchargeDescription != null)
									purchaseOrderSurchargeData[orderPurchaseSurchargeDataFieldPositions["surchargeDescription"]] = purchasesOrderSurcharge.surchargeDescription.ToString();
								if (orderPurchaseImportSurcharge.exportFieldMap.ContainsKey("language") && purchasesOrderSurcharge.language != null)
									purchaseOrderSurchargeData[orderPurchaseSurchargeDataFieldPositions["language"]] = purchasesOrderSurcharge.language.ToString();
								if (orderPurchaseImportSurcharge.exportFieldMap.ContainsKey("priceExTax"))
									purchaseOrderSurchargeData[orderPurchaseSurchargeDataFieldPositions["priceExTax"]] = purchasesOrderSurcharge.priceExTax.ToString("F4");
								if (orderPurchaseImportSurcharge.exportFieldMap.ContainsKey("priceIncTax"))
									purchaseOrderSurchargeData[orderPurchaseSurchargeDataFieldPositions["priceIncTax"]] = purchasesOrderSurcharge.priceIncTax.ToString("F4");
								if (orderPurchaseImportSurcharge.exportFieldMap.ContainsKey("priceIncTax"))
									purchaseOrderSurchargeData[orderPurchaseSurchargeDataFieldPositions["priceIncTax"]] = purchasesOrderSurcharge.priceIncTax.ToString("F4");
								if (orderPurchaseImportSurcharge.exportFieldMap.ContainsKey("priceTax"))
									purchaseOrderSurchargeData[orderPurchaseSurchargeDataFieldPositions["priceTax"]] = purchasesOrderSurcharge.priceTax.ToString("F4");
								if (orderPurchaseImportSurcharge.exportFieldMap.ContainsKey("priceUndiscountedExTax"))
									purchaseOrderSurchargeData[orderPurchaseSurchargeDataFieldPositions["priceUndiscountedExTax"]] = purchasesOrderSurcharge.priceUndiscountedExTax.ToString("F4");
								if (orderPurchaseImportSurcharge.exportFieldMap.ContainsKey("priceUndiscountedIncTax"))
									purchaseOrderSurchargeData[orderPurchaseSurchargeDataFieldPositions["priceUndiscountedIncTax"]] = purchasesOrderSurcharge.priceUndiscountedIncTax.ToString("F4");
								if (orderPurchaseImportSurcharge.exportFieldMap.ContainsKey("priceUndiscountedTax"))
									purchaseOrderSurchargeData[orderPurchaseSurchargeDataFieldPositions["priceUndiscountedTax"]] = purchasesOrderSurcharge.priceUndiscountedTax.ToString("F4");
								if (orderPurchaseImportSurcharge.exportFieldMap.ContainsKey("internalID") && purchasesOrderSurcharge.internalID != null)
									purchaseOrderSurchargeData[orderPurchaseSurchargeDataFieldPositions["internalID"]] = purchasesOrderSurcharge.internalID.ToString();
								// The ordinal is the only link from surcharge taxes back to a
								// surcharge, and it is written only when the surcharge mapping
								// includes it.
								if (orderPurchaseImportSurcharge.exportFieldMap.ContainsKey("surchargeLineNumber"))
									purchaseOrderSurchargeData[orderPurchaseSurchargeDataFieldPositions["surchargeLineNumber"]] = surchargeCount.ToString();

								// Surcharge rows follow the order of the surcharges list.
								orderPurchaseSurchargeData.Rows.Add(purchaseOrderSurchargeData);
							}
						}

						//SURCHARGE TAX
						if (orderPurchaseImportSurchargeTax != null && orderPurchaseImportSurchargeTax.adaptorDataSource != null && orderPurchaseImportSurchargeTax.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.CSV)
						{
							// Like line taxes but nested under surcharges; built independently of
							// the surcharge section, so its rows appear even when surcharges
							// themselves are not exported.
							adaptorDataSourceCSVOrderPurchaseSurchargeTax = (AdaptorDataSourceCSV)orderPurchaseImportSurchargeTax.adaptorDataSource;

							purchaseOrderSurchargeTaxFile = adaptorDataSourceCSV.folderLocation + orderPurchaseImportSurchargeTax.sourceFileLocation.Replace("{#}", esRecordPurchasesOrder.internalID);

							// Surcharge tax rows reserve only the marker column, so mapped
							// positions start at 1.
							Dictionary<string, int> orderPurchaseSurchargeTaxDataFieldPositions = getDataMappingColumnNamePositions(orderPurchaseImportSurchargeTax.exportFieldMap, 1);

							if (String.IsNullOrEmpty(orderPurchaseImportSurchargeTax.sourceFileLocation) || purchaseOrderSurchargeTaxFile.ToUpper() == purchaseOrderFile.ToUpper())
							{
								purchaseOrderSurchargeTaxFile = "";
								orderPurchaseSurchargeTaxData = orderPurchaseData;

							purchaseOrderHeaderFieldNames = new string[orderPurchaseSurchargeTaxDataFieldPositions.Keys.Count + 1];

								// Widens a merged order table up to surcharge-tax-map count + 1
								// columns; with a 13-column table and a mapping of 14 fields, j
								// runs 14 to 15 and adds two.
								for (int j = purchaseOrderHeaderRowColumnCount + 1; j < orderPurchaseSurchargeTaxDataFieldPositions.Keys.Count + (2); j++)
								{
									orderPurchaseSurchargeTaxData.Columns.Add(j.ToString(), typeof(string));
								}

								if (orderPurchaseSurchargeTaxDataFieldPositions.Keys.Count + 1 > purchaseOrderHeaderRowColumnCount)
									purchaseOrderHeaderRowColumnCount = orderPurchaseSurchargeTaxDataFieldPositions.Keys.Count + 1;
							}
							else
							{
								orderPurchaseSurchargeTaxData.Columns.Add("0", typeof(string));

								i = 1;
								foreach (KeyValuePair<string, int> dataMappingFieldPosition in orderPurchaseSurchargeTaxDataFieldPositions)
								{
									orderPurchaseSurchargeTaxData.Columns.Add(i.ToString(), typeof(string));

									i++;
								}
							}

							purchaseOrderSurchargeTaxHeaderFieldNames = new string[orderPurchaseImportSurchargeTax.exportFieldMap.Count + (1)];
							// Header marker for surcharge taxes; the data rows below use "ST".
							purchaseOrderSurchargeTaxHeaderFieldNames[0] = "HST";

							i = 1;
							foreach (KeyValuePair<string, int> dataMappingFieldPosition in orderPurchaseSurchargeTaxDataFieldPositions)
							{
								purchaseOrderSurchargeTaxHeaderFieldNames[dataMappingFieldPosition.Value] = orderPurchaseImportSurchargeTax.getDataMappingSourceField(dataMappingFieldPosition.Key);

								i++;
							}

							orderPurchaseSurchargeTaxData.Rows.Add(purchaseOrderSurchargeTaxHeaderFieldNames);

							//LINES SURCHARGE TAX
							int surchargeCount = 0;
							// surchargeCount is recounted from 1 over the same list, so each tax
							// row's surchargeLineNumber equals its surcharge's ordinal; a
							// surcharge with no taxes still advances the count.
							foreach (ESDRecordOrderSurcharge purchasesOrderSurcharge in esRecordPurchasesOrder.surcharges)
							{
								surchargeCount++;

								// One row per tax of the surcharge, in the order of its taxes
								// list.
								foreach (ESDRecordOrderLineTax tax in purchasesOrderSurcharge.taxes)
								{
									string[] purchaseOrderSurchargeTaxData = new string[purchaseOrderSurchargeTaxHeaderFieldNames.Length];
									purchaseOrderSurchargeTaxData[0] = "ST";

									if (orderPurchaseImportSurchargeTax.exportFieldMap.ContainsKey("keyTaxcodeID") && tax.keyTaxcodeID != null)
										purchaseOrderSurchargeTaxData[orderPurchaseSurchargeTaxDataFieldPositions["keyTaxcodeID"]] = tax.keyTaxcodeID.ToString();
									if (orderPurchaseImportSurchargeTax.exportFieldMap.ContainsKey("taxcode") && tax.taxcode != null)
										purchaseOrderSurchargeTaxData[orderPurchaseSurchargeTaxDataFieldPositions["taxcode"]] = tax.taxcode.ToString();
									if (orderPurchaseImportSurchargeTax.exportFieldMap.ContainsKey("taxcodeLabel") && tax.taxcodeLabel != null)
										purchaseOrderSurchargeTaxData[orderPurchaseSurchargeTaxDataFieldPositions["taxcodeLabel"]] = tax.taxcodeLabel.ToString();
									if (orderPurchaseImportSurchargeTax.exportFieldMap.ContainsKey("taxRate"))
										purchaseOrderSurchargeTaxData[orderPurchaseSurchargeTaxDataFieldPositions["taxRate"]] = tax.taxRate.ToString("F4");
									if (orderPurchaseImportSurchargeTax.exportFieldMap.ContainsKey("language") && tax.language != null)
										purchaseOrderSurchargeTaxData[orderPurchaseSurchargeTaxDataFieldPositions["language"]] = tax.language.ToString();
									if (orderPurchaseImportSurchargeTax.exportFieldMap.ContainsKey("quantity"))
										purchaseOrderSurchargeTaxData[orderPurchaseSurchargeTaxDataFieldPositions["quantity"]] = tax.quantity.ToString("F4");
									if (orderPurchaseImportSurchargeTax.exportFieldMap.ContainsKey("priceTax"))
										purchaseOrderSurchargeTaxData[orderPurchaseSurchargeTaxDataFieldPositions["priceTax"]] = tax.priceTax.ToString("F4");
									if (orderPurchaseImportSurchargeTax.exportFieldMap.ContainsKey("priceTotalTax"))
										purchaseOrderSurchargeTaxData[orderPurchaseSurchargeTaxDataFieldPositions["priceTotalTax"]] = tax.priceTotalTax.ToString("F4");
									if (orderPurchaseImportSurchargeTax.exportFieldMap.ContainsKey("internalID") && tax.internalID != null)
										purchaseOrderSurchargeTaxData[orderPurchaseSurchargeTaxDataFieldPositions["internalID"]] = tax.internalID.ToString();
									// Written only when mapped; without it a surcharge tax row
									// cannot be tied to its surcharge.
									if (orderPurchaseImportSurchargeTax.exportFieldMap.ContainsKey("surchargeLineNumber"))
										purchaseOrderSurchargeTaxData[orderPurchaseSurchargeTaxDataFieldPositions["surchargeLineNumber"]] = (surchargeCount).ToString();

									orderPurchaseSurchargeTaxData.Rows.Add(purchaseOrderSurchargeTaxData);
								}
							}
						}

						//PRODUCT DELIVERIES
						if (orderPurchaseImportProductDelivery != null && orderPurchaseImportProductDelivery.adaptorDataSource != null && orderPurchaseImportProductDelivery.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.CSV)
						{

							// Deliveries hang off lines: each delivery of a line becomes one "PD"
							// row tagged with that line's ordinal.
							adaptorDataSourceCSVOrderPurchaseProductDelivery = (AdaptorDataSourceCSV)orderPurchaseImportProductDelivery.adaptorDataSource;

							purchaseOrderProductDeliveriesFile = adaptorDataSourceCSV.folderLocation + orderPurchaseImportProductDelivery.sourceFileLocation.Replace("{#}", esRecordPurchasesOrder.internalID);

							// Delivery rows reserve only the marker column, so mapped positions
							// start at 1.
							Dictionary<string, int> orderPurchaseProductDeliveryDataFieldPositions = getDataMappingColumnNamePositions(orderPurchaseImportProductDelivery.exportFieldMap, 1);

							if (String.IsNullOrEmpty(orderPurchaseImportProductDelivery.sourceFileLocation) || purchaseOrderProductDeliveriesFile.ToUpper() == purchaseOrderFile.ToUpper())
							{
								purchaseOrderProductDeliveriesFile = "";
								orderPurchaseProductDeliveryData = orderPurchaseData;

							purchaseOrderHeaderFieldNames = new string[orderPurchaseProductDeliveryDataFieldPositions.Keys.Count + 1];

								// Widens a merged order table up to delivery-map count + 1
								// columns, starting past the current widest row.
								for (int j = purchaseOrderHeaderRowColumnCount + 1; j < orderPurchaseProductDeliveryDataFieldPositions.Keys.Count + (2); j++)
								{
									orderPurchaseProductDeliveryData.Columns.Add(j.ToString(), typeof(string));
								}

								if (orderPurchaseProductDeliveryDataFieldPositions.Keys.Count + 2 > purchaseOrderHeaderRowColumnCount)
									purchaseOrderHeaderRowColumnCount = orderPurchaseProductDeliveryDataFieldPositions.Keys.Count + 1;
							}
							else
							{
								orderPurchaseProductDeliveryData.Columns.Add("0", typeof(string));

								i = 1;
								foreach (KeyValuePair<string, int> dataMappingFieldPosition in orderPurchaseProductDeliveryDataFieldPositions)
								{
									orderPurchaseProductDeliveryData.Columns.Add(i.ToString(), typeof(string));

									i++;
								}
							}

							purchaseOrderProductDeliveryHeaderFieldNames = new string[orderPurchaseImportProductDelivery.exportFieldMap.Count + 1];
							// Header marker for product deliveries; the data rows below use "PD".
							purchaseOrderProductDeliveryHeaderFieldNames[0] = "HPD";

							i = 1;
							foreach (KeyValuePair<string, int> dataMappingFieldPosition in orderPurchaseProductDeliveryDataFieldPositions)
							{
								purchaseOrderProductDeliveryHeaderFieldNames[dataMappingFieldPosition.Value] = orderPurchaseImportProductDelivery.getDataMappingSourceField(dataMappingFieldPosition.Key);

								i++;
							}

							orderPurchaseProductDeliveryData.Rows.Add(purchaseOrderProductDeliveryHeaderFieldNames);

							int lineCount = 0;
							// Same line counting as everywhere else, so a delivery's lineNumber
							// equals the number on its line's L or T row.
							foreach (ESDRecordOrderPurchaseLine purchasesOrderLine in esRecordPurchasesOrder.lines)
							{
								lineCount++;

								// A line with no deliveries adds no rows; several deliveries of
								// one line share its lineNumber.
								foreach (ESDRecordOrderProductDelivery productDelivery in purchasesOrderLine.productDeliveries)
								{
									string[] purchaseOrderProductDeliveryData = new string[purchaseOrderProductDeliveryHeaderFieldNames.Length];
									purchaseOrderProductDeliveryData[0] = "PD";

									if (orderPurchaseImportProductDelivery.exportFieldMap.ContainsKey("quantity"))
										purchaseOrderProductDeliveryData[orderPurchaseProductDeliveryDataFieldPositions["quantity"]] = productDelivery.quantity.ToString("F4");
									// deliveryDate uses its type's default ToString and has no
									// null test.
									if (orderPurchaseImportProductDelivery.exportFieldMap.ContainsKey("deliveryDate"))
										purchaseOrderProductDeliveryData[orderPurchaseProductDeliveryDataFieldPositions["deliveryDate"]] = productDelivery.deliveryDate.ToString();
									if (orderPurchaseImportProductDelivery.exportFieldMap.ContainsKey("invoiceCode") && productDelivery.invoiceCode != null)
										purchaseOrderProductDeliveryData[orderPurchaseProductDeliveryDataFieldPositions["invoiceCode"]] = productDelivery.invoiceCode.ToString();
									if (orderPurchaseImportProductDelivery.exportFieldMap.ContainsKey("invoiceLineCode") && productDelivery.invoiceLineCode != null)
										purchaseOrderProductDeliveryData[orderPurchaseProductDeliveryDataFieldPositions["invoiceLineCode"]] = productDelivery.invoiceLineCode.ToString();
									if (orderPurchaseImportProductDelivery.exportFieldMap.ContainsKey("deliveryCode") && productDelivery.deliveryCode != null)
										purchaseOrderProductDeliveryData[orderPurchaseProductDeliveryDataFieldPositions["deliveryCode"]] = productDelivery.deliveryCode.ToString();
									if (orderPurchaseImportProductDelivery.exportFieldMap.ContainsKey("deliveryLineCode") && productDelivery.deliveryLineCode != null)
										purchaseOrderProductDeliveryData[orderPurchaseProductDeliveryDataFieldPositions["deliveryLineCode"]] = productDelivery.deliveryLineCode.ToString();
									if (orderPurchaseImportProductDelivery.exportFieldMap.ContainsKey("internalID") && productDelivery.internalID != null)
										purchaseOrderProductDeliveryData[orderPurchaseProductDeliveryDataFieldPositions["internalID"]] = productDelivery.internalID.ToString();
									// Written only when mapped; it is the delivery row's only link
									// to its line.
									if (orderPurchaseImportProductDelivery.exportFieldMap.ContainsKey("lineNumber"))
										purchaseOrderProductDeliveryData[orderPurchaseProductDeliveryDataFieldPositions["lineNumber"]] = (lineCount).ToString();

									orderPurchaseProductDeliveryData.Rows.Add(purchaseOrderProductDeliveryData);
								}
							}
						}

						//LINE ATTRIBUTE PROFILE
						if (orderPurchaseImportLineAttributeProfile != null && orderPurchaseImportLineAttributeProfile.adaptorDataSource != null && orderPurchaseImportLineAttributeProfile.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.CSV)
						{

							// Attribute profiles hang off lines; each profile becomes one "LAP"
							// row tagged with its line's ordinal and an order-wide profile number.
							adaptorDataSourceCSVOrderPurchaseLineAttributeProfile = (AdaptorDataSourceCSV)orderPurchaseImportLineAttributeProfile.adaptorDataSource;

							purchaseOrderLineAttributeProfilesFile = adaptorDataSourceCSV.folderLocation + orderPurchaseImportLineAttributeProfile.sourceFileLocation.Replace("{#}", esRecordPurchasesOrder.internalID);

							// Profile rows reserve only the marker column, so mapped positions
							// start at 1.
							Dictionary<string, int> orderPurchaseLineAttributeProfileDataFieldPositions = getDataMappingColumnNamePositions(orderPurchaseImportLineAttributeProfile.exportFieldMap, 1);

							if (String.IsNullOrEmpty(orderPurchaseImportLineAttributeProfile.sourceFileLocation) || purchaseOrderLineAttributeProfilesFile.ToUpper() == purchaseOrderFile.ToUpper())
							{
								purchaseOrderLineAttributeProfilesFile = "";
								orderPurchaseLineAttributeProfileData = orderPurchaseData;

							purchaseOrderHeaderFieldNames = new string[orderPurchaseLineAttributeProfileDataFieldPositions.Keys.Count + 1];

								// Widens a merged order table up to profile-map count + 1 columns,
								// starting past the current widest row.
								for (int j = purchaseOrderHeaderRowColumnCount + 1; j < orderPurchaseLineAttributeProfileDataFieldPositions.Keys.Count + (2); j++)
								{
									orderPurchaseLineAttributeProfileData.Columns.Add(j.ToString(), typeof(string));
								}

								if (orderPurchaseLineAttributeProfileDataFieldPositions.Keys.Count + 2 > purchaseOrderHeaderRowColumnCount)
									purchaseOrderHeaderRowColumnCount = orderPurchaseLineAttributeProfileDataFieldPositions.Keys.Count + 1;
							}
							else
							{
								orderPurchaseLineAttributeProfileData.Columns.Add("0", typeof(string));

								i = 1;
								foreach (KeyValuePair<string, int> dataMappingFieldPosition in orderPurchaseLineAttributeProfileDataFieldPositions)
								{
									orderPurchaseLineAttributeProfileData.Columns.Add(i.ToString(), typeof(string));

									i++;
								}
							}

							purchaseOrderLineAttributeProfileHeaderFieldNames = new string[orderPurchaseImportLineAttributeProfile.exportFieldMap.Count + 1];
							// Header marker for attribute profiles; the data rows below use "LAP".
							purchaseOrderLineAttributeProfileHeaderFieldNames[0] = "HLAP";

							i = 1;
							foreach (KeyValuePair<string, int> dataMappingFieldPosition in orderPurchaseLineAttributeProfileDataFieldPositions)
							{
								purchaseOrderLineAttributeProfileHeaderFieldNames[dataMappingFieldPosition.Value] = orderPurchaseImportLineAttributeProfile.getDataMappingSourceField(dataMappingFieldPosition.Key);

								i++;
							}

							orderPurchaseLineAttributeProfileData.Rows.Add(purchaseOrderLineAttributeProfileHeaderFieldNames);

							// Counts lines the same way as the line section, so profile rows refer
							// to the same line numbers.
							int lineCount = 0;
							int cnt = 0;
							foreach (ESDRecordOrderPurchaseLine purchasesOrderLine in esRecordPurchasesOrder.lines)
							{
								lineCount++;

								// The line's attributes list holds profiles; each one becomes a
								// single row, and a line without profiles adds none.
								foreach (ESDRecordOrderLineAttributeProfile attribute in purchasesOrderLine.attributes)
								{
									string[] purchaseOrderLineAttributeProfileData = new string[purchaseOrderLineAttributeProfileHeaderFieldNames.Length];
									purchaseOrderLineAttributeProfileData[0] = "LAP";

									cnt++;

									if (orderPurchaseImportLineAttributeProfile.exportFieldMap.ContainsKey("keyAttributeProfileID") && attribute.keyAttributeProfileID != null)
										purchaseOrderLineAttributeProfileData[orderPurchaseLineAttributeProfileDataFieldPositions["keyAttributeProfileID"]] = attribute.keyAttributeProfileID.ToString();
									if (orderPurchaseImportLineAttributeProfile.exportFieldMap.ContainsKey("profileCode") && attribute.profileCode != null)
										purchaseOrderLineAttributeProfileData[orderPurchaseLineAttributeProfileDataFieldPositions["profileCode"]] = attribute.profileCode.ToString();
									if (orderPurchaseImportLineAttributeProfile.exportFieldMap.ContainsKey("profileName") && attribute.profileName != null)
										purchaseOrderLineAttributeProfileData[orderPurchaseLineAttributeProfileDataFieldPositions["profileName"]] = attribute.profileName.ToString();
									if (orderPurchaseImportLineAttributeProfile.exportFieldMap.ContainsKey("internalID") && attribute.internalID != null)
										purchaseOrderLineAttributeProfileData[orderPurchaseLineAttributeProfileDataFieldPositions["internalID"]] = attribute.internalID.ToString();
									if (orderPurchaseImportLineAttributeProfile.exportFieldMap.ContainsKey("lineNumber"))
										purchaseOrderLineAttributeProfileData[orderPurchaseLineAttributeProfileDataFieldPositions["lineNumber"]] = (lineCount).ToString();
									// This order-wide number is what the LA rows repeat to point
									// at their profile.
									if (orderPurchaseImportLineAttributeProfile.exportFieldMap.ContainsKey("attributeProfileLineNumber"))
										purchaseOrderLineAttributeProfileData[orderPurchaseLineAttributeProfileDataFieldPositions["attributeProfileLineNumber"]] = (cnt).ToString();

									orderPurchaseLineAttributeProfileData.Rows.Add(purchaseOrderLineAttributeProfileData);
								}
							}
						}

						//LINE ATTRIBUTE 
						if (orderPurchaseImportLineAttribute != null && orderPurchaseImportLineAttribute.adaptorDataSource != null && orderPurchaseImportLineAttribute.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.CSV)
						{

							// Attribute values are nested two levels deep, line then profile; each
							// value becomes one "LA" row.
							adaptorDataSourceCSVOrderPurchaseLineAttribute = (AdaptorDataSourceCSV)orderPurchaseImportLineAttribute.adaptorDataSource;

							purchaseOrderLineAttributesFile = adaptorDataSourceCSV.folderLocation + orderPurchaseImportLineAttribute.sourceFileLocation.Replace("{#}", esRecordPurchasesOrder.internalID);

							// Attribute rows reserve only the marker column, so mapped positions
							// start at 1.
							Dictionary<string, int> orderPurchaseLineAttributeDataFieldPositions = getDataMappingColumnNamePositions(orderPurchaseImportLineAttribute.exportFieldMap, 1);

							if (String.IsNullOrEmpty(orderPurchaseImportLineAttribute.sourceFileLocation) || purchaseOrderLineAttributesFile.ToUpper() == purchaseOrderFile.ToUpper())
							{
								purchaseOrderLineAttributesFile = "";
								orderPurchaseLineAttributeData = orderPurchaseData;

							purchaseOrderHeaderFieldNames = new string[orderPurchaseLineAttributeDataFieldPositions.Keys.Count + 1];

								// Widens a merged order table up to attribute-map count + 1
								// columns, starting past the current widest row.
								for (int j = purchaseOrderHeaderRowColumnCount + 1; j < orderPurchaseLineAttributeDataFieldPositions.Keys.Count + (2); j++)
								{
									orderPurchaseLineAttributeData.Columns.Add(j.ToString(), typeof(string));
								}

								if (orderPurchaseLineAttributeDataFieldPositions.Keys.Count + 2 > purchaseOrderHeaderRowColumnCount)
									purchaseOrderHeaderRowColumnCount = orderPurchaseLineAttributeDataFieldPositions.Keys.Count + 1;
							}
							else
							{
								orderPurchaseLineAttributeData.Columns.Add("0", typeof(string));

								i = 1;
								foreach (KeyValuePair<string, int> dataMappingFieldPosition in orderPurchaseLineAttributeDataFieldPositions)
								{
									orderPurchaseLineAttributeData.Columns.Add(i.ToString(), typeof(string));

									i++;
								}
							}

							purchaseOrderLineAttributeHeaderFieldNames = new string[orderPurchaseImportLineAttribute.exportFieldMap.Count + 1];
							// Header marker for attributes; the data rows below use "LA".
							purchaseOrderLineAttributeHeaderFieldNames[0] = "HLA";

							i = 1;
							foreach (KeyValuePair<string, int> dataMappingFieldPosition in orderPurchaseLineAttributeDataFieldPositions)
							{
								purchaseOrderLineAttributeHeaderFieldNames[dataMappingFieldPosition.Value] = orderPurchaseImportLineAttribute.getDataMappingSourceField(dataMappingFieldPosition.Key);

								i++;
							}

							orderPurchaseLineAttributeData.Rows.Add(purchaseOrderLineAttributeHeaderFieldNames);

							int lineCount = 0;
							// cnt is rebuilt with exactly the same increments as in the profile
							// section, once per profile before its values, so each LA row's
							// attributeProfileLineNumber equals the number its profile received
							// there.
							int cnt = 0;
							foreach (ESDRecordOrderPurchaseLine purchasesOrderLine in esRecordPurchasesOrder.lines)
							{
								lineCount++;

								foreach (ESDRecordOrderLineAttributeProfile attributeProfile in purchasesOrderLine.attributes)
								{
									// Counted before the values, so a profile with no values still
									// takes a number and keeps later profiles aligned with their
									// LAP rows.
									cnt++;
									// Each value of a profile becomes one row; with profiles
									// numbered 1 to 3 and two values under profile 3, both rows
									// carry 3.
									foreach (ESDRecordOrderLineAttribute attribute in attributeProfile.values)
									{
										string[] purchaseOrderLineAttributeData = new string[purchaseOrderLineAttributeHeaderFieldNames.Length];
										purchaseOrderLineAttributeData[0] = "LA";

										if (orderPurchaseImportLineAttribute.exportFieldMap.ContainsKey("keyAttributeID") && attribute.keyAttributeID != null)
											purchaseOrderLineAttributeData[orderPurchaseLineAttributeDataFieldPositions["keyAttributeID"]] = attribute.keyAttributeID.ToString();
										if (orderPurchaseImportLineAttribute.exportFieldMap.ContainsKey("attributeCode") && attribute.attributeCode != null)
											purchaseOrderLineAttributeData[orderPurchaseLineAttributeDataFieldPositions["attributeCode"]] = attribute.attributeCode.ToString();
										if (orderPurchaseImportLineAttribute.exportFieldMap.ContainsKey("attributeName") && attribute.attributeName != null)
											purchaseOrderLineAttributeData[orderPurchaseLineAttributeDataFieldPositions["attributeName"]] = attribute.attributeName.ToString();
										if (orderPurchaseImportLineAttribute.exportFieldMap.ContainsKey("attributeValue") && attribute.attributeValue != null)
											purchaseOrderLineAttributeData[orderPurchaseLineAttributeDataFieldPositions["attributeValue"]] = attribute.attributeValue.ToString();
										if (orderPurchaseImportLineAttribute.exportFieldMap.ContainsKey("internalID") && attribute.internalID != null)
											purchaseOrderLineAttributeData[orderPurchaseLineAttributeDataFieldPositions["internalID"]] = attribute.internalID.ToString();
										if (orderPurchaseImportLineAttribute.exportFieldMap.ContainsKey("lineNumber"))
											purchaseOrderLineAttributeData[orderPurchaseLineAttributeDataFieldPositions["lineNumber"]] = (lineCount).ToString();
										// Written only when mapped; together with lineNumber it
										// ties a value to its profile and line.
										if (orderPurchaseImportLineAttribute.exportFieldMap.ContainsKey("attributeProfileLineNumber"))
											purchaseOrderLineAttributeData[orderPurchaseLineAttributeDataFieldPositions["attributeProfileLineNumber"]] = (cnt).ToString();

										orderPurchaseLineAttributeData.Rows.Add(purchaseOrderLineAttributeData);
									}
								}
							}
						}
						

						// Sized to the widest row of the order table after all merges and left
						// holding nulls; it goes to the writer in the slot where each part passes
						// its header-name array.
						string[] dataFieldTypes = new string[purchaseOrderHeaderRowColumnCount];

						// The returned message is not kept, so this call matters only for what it
						// does itself; the same holds for the per-file calls below.
						Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, "Purchases Order File: " + purchaseOrderFile, DATA_SOURCE_INTERNAL_NAME);
						// The order file is written first, with the order source's delimiters and
						// characters passed through replaceControlChars; every merged part is
						// inside orderPurchaseData and goes out in this same file.
						WebResult webResultWriteTextFileData = UtilsDataWriterTextFile.writeTextFile(purchaseOrderFile, replaceControlChars(adaptorDataSourceCSV.dataRowDelimiter), replaceControlChars(adaptorDataSourceCSV.dataFieldDelimiter), replaceControlChars(adaptorDataSourceCSV.dataFieldEnclosingCharacter), replaceControlChars(adaptorDataSourceCSV.dataFieldEscapingCharacter), false, dataFieldTypes, orderPurchaseData);

						// Chains the writes: each later write runs only while this is still true,
						// so the first failure stops all remaining writes.
						bool writeResult = true;

						// Any status other than RESULT_SUCCESS counts as failure.
						if (!(webResultWriteTextFileData.resultStatus == WebResultConstants.RESULT_SUCCESS))
						{
							writeResult = false;

							// The message set here is rewritten by the final else from the same
							// failing result, so the order file's error text is what the caller
							// gets.
							esResult.message = Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_REQUEST_FAIL, webResultWriteTextFileData.message, DATA_SOURCE_INTERNAL_NAME);
							esResult.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
						}

						// A part gets its own file only when its name is non-empty, meaning it was
						// built and not merged, and its CSV source was kept.
						if (writeResult && !String.IsNullOrEmpty(purchaseOrderLineFile) && adaptorDataSourceCSVOrderPurchaseLine != null)
						{
							Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, "Purchases Order Line File: " + purchaseOrderLineFile, DATA_SOURCE_INTERNAL_NAME);
							// For part files the header-name array goes in the slot the order
							// write fills with the width-sized array, together with that part's
							// own delimiters and characters.
							webResultWriteTextFileData = UtilsDataWriterTextFile.writeTextFile(purchaseOrderLineFile, replaceControlChars(adaptorDataSourceCSVOrderPurchaseLine.dataRowDelimiter), replaceControlChars(adaptorDataSourceCSVOrderPurchaseLine.dataFieldDelimiter), replaceControlChars(adaptorDataSourceCSVOrderPurchaseLine.dataFieldEnclosingCharacter), replaceControlChars(adaptorDataSourceCSVOrderPurchaseLine.dataFieldEscapingCharacter), false, purchaseOrderLineHeaderFieldNames, orderPurchaseLineData);

							if (!(webResultWriteTextFileData.resultStatus == WebResultConstants.RESULT_SUCCESS))
							{
								// A failure only clears the flag here; the final else takes the
								// message from this same result, so it reports this write's error.
								writeResult = false;
							}
						}

						// Text lines are written after the line file, with the text source's own
						// delimiters and characters.
						if (writeResult && !String.IsNullOrEmpty(purchaseOrderLineTextFile) && adaptorDataSourceCSVOrderPurchaseLineText != null)
						{
							Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, "Purchases Order Text Line File: " + purchaseOrderLineTextFile, DATA_SOURCE_INTERNAL_NAME);
							webResultWriteTextFileData = UtilsDataWriterTextFile.writeTextFile(purchaseOrderLineTextFile, replaceControlChars(adaptorDataSourceCSVOrderPurchaseLineText.dataRowDelimiter), replaceControlChars(adaptorDataSourceCSVOrderPurchaseLineText.dataFieldDelimiter), replaceControlChars(adaptorDataSourceCSVOrderPurchaseLineText.dataFieldEnclosingCharacter), replaceControlChars(adaptorDataSourceCSVOrderPurchaseLineText.dataFieldEscapingCharacter), false, purchaseOrderLineTextHeaderFieldNames, orderPurchaseLineTextData);

							if (!(webResultWriteTextFileData.resultStatus == WebResultConstants.RESULT_SUCCESS))
							{
								writeResult = false;
							}
						}

						// Line taxes follow the line and text files; a failure in any earlier
						// write means this file is never attempted.
						if (writeResult && !String.IsNullOrEmpty(purchaseOrderLineTaxFile) && adaptorDataSourceCSVOrderPurchaseLineTax != null)
						{
							Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, "Purchases Order Line Tax File: " + purchaseOrderLineTaxFile, DATA_SOURCE_INTERNAL_NAME);
							webResultWriteTextFileData = UtilsDataWriterTextFile.writeTextFile(purchaseOrderLineTaxFile, replaceControlChars(adaptorDataSourceCSVOrderPurchaseLineTax.dataRowDelimiter), replaceControlChars(adaptorDataSourceCSVOrderPurchaseLineTax.dataFieldDelimiter), replaceControlChars(adaptorDataSourceCSVOrderPurchaseLineTax.dataFieldEnclosingCharacter), replaceControlChars(adaptorDataSourceCSVOrderPurchaseLineTax.dataFieldEscapingCharacter), false, purchaseOrderLineTaxHeaderFieldNames, orderPurchaseLineTaxData);

							if (!(webResultWriteTextFileData.resultStatus == WebResultConstants.RESULT_SUCCESS))
							{
								writeResult = false;
							}
						}

						// Payments are written only after the order, line, text and tax files have
						// all succeeded.
						if (writeResult && !String.IsNullOrEmpty(purchaseOrderPaymentFile) && adaptorDataSourceCSVOrderPurchasePayment != null)
						{
							Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, "Purchases Order Payment File: " + purchaseOrderPaymentFile, DATA_SOURCE_INTERNAL_NAME);
							webResultWriteTextFileData = UtilsDataWriterTextFile.writeTextFile(purchaseOrderPaymentFile, replaceControlChars(adaptorDataSourceCSVOrderPurchasePayment.dataRowDelimiter), replaceControlChars(adaptorDataSourceCSVOrderPurchasePayment.dataFieldDelimiter), replaceControlChars(adaptorDataSourceCSVOrderPurchasePayment.dataFieldEnclosingCharacter), replaceControlChars(adaptorDataSourceCSVOrderPurchasePayment.dataFieldEscapingCharacter), false, purchaseOrderPaymentHeaderFieldNames, orderPurchasePaymentData);

							if (!(webResultWriteTextFileData.resultStatus == WebResultConstants.RESULT_SUCCESS))
							{
								writeResult = false;
							}
						}

						// Surcharges come before surcharge taxes; the fixed order decides which
						// files exist when a write part-way through the sequence fails.
						if (writeResult && !String.IsNullOrEmpty(purchaseOrderSurchargeFile) && adaptorDataSourceCSVOrderPurchaseSurcharge != null)
						{
							Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, "Purchases Order Surcharge File: " + purchaseOrderSurchargeFile, DATA_SOURCE_INTERNAL_NAME);
							webResultWriteTextFileData = UtilsDataWriterTextFile.writeTextFile(purchaseOrderSurchargeFile, replaceControlChars(adaptorDataSourceCSVOrderPurchaseSurcharge.dataRowDelimiter), replaceControlChars(adaptorDataSourceCSVOrderPurchaseSurcharge.dataFieldDelimiter), replaceControlChars(adaptorDataSourceCSVOrderPurchaseSurcharge.dataFieldEnclosingCharacter), replaceControlChars(adaptorDataSourceCSVOrderPurchaseSurcharge.dataFieldEscapingCharacter), false, purchaseOrderSurchargeHeaderFieldNames, orderPurchaseSurchargeData);

							if (!(webResultWriteTextFileData.resultStatus == WebResultConstants.RESULT_SUCCESS))
							{
								writeResult = false;
							}
						}

						if (writeResult && !String.IsNullOrEmpty(purchaseOrderSurchargeTaxFile) && adaptorDataSourceCSVOrderPurchaseSurchargeTax != null)
						{
							Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, "Purchases Order Surcharge Tax File: " + purchaseOrderSurchargeTaxFile, DATA_SOURCE_INTERNAL_NAME);
							webResultWriteTextFileData = UtilsDataWriterTextFile.writeTextFile(purchaseOrderSurchargeTaxFile, replaceControlChars(adaptorDataSourceCSVOrderPurchaseSurchargeTax.dataRowDelimiter), replaceControlChars(adaptorDataSourceCSVOrderPurchaseSurchargeTax.dataFieldDelimiter), replaceControlChars(adaptorDataSourceCSVOrderPurchaseSurchargeTax.dataFieldEnclosingCharacter), replaceControlChars(adaptorDataSourceCSVOrderPurchaseSurchargeTax.dataFieldEscapingCharacter), false, purchaseOrderSurchargeTaxHeaderFieldNames, orderPurchaseSurchargeTaxData);

							if (!(webResultWriteTextFileData.resultStatus == WebResultConstants.RESULT_SUCCESS))
							{
								writeResult = false;
							}
						}

						// Product deliveries are written with their own source's delimiters, after
						// all surcharge writes have succeeded.
						if (writeResult && !String.IsNullOrEmpty(purchaseOrderProductDeliveriesFile) && adaptorDataSourceCSVOrderPurchaseProductDelivery != null)
						{
							Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, "Purchases Order Product Deliveries File: " + purchaseOrderProductDeliveriesFile, DATA_SOURCE_INTERNAL_NAME);
							webResultWriteTextFileData = UtilsDataWriterTextFile.writeTextFile(purchaseOrderProductDeliveriesFile, replaceControlChars(adaptorDataSourceCSVOrderPurchaseProductDelivery.dataRowDelimiter), replaceControlChars(adaptorDataSourceCSVOrderPurchaseProductDelivery.dataFieldDelimiter), replaceControlChars(adaptorDataSourceCSVOrderPurchaseProductDelivery.dataFieldEnclosingCharacter), replaceControlChars(adaptorDataSourceCSVOrderPurchaseProductDelivery.dataFieldEscapingCharacter), false, purchaseOrderProductDeliveryHeaderFieldNames, orderPurchaseProductDeliveryData);

							if (!(webResultWriteTextFileData.resultStatus == WebResultConstants.RESULT_SUCCESS))
							{
								writeResult = false;
							}
						}

						// Attribute profiles are written before the attribute values, each to its
						// own resolved path.
						if (writeResult && !String.IsNullOrEmpty(purchaseOrderLineAttributeProfilesFile) && adaptorDataSourceCSVOrderPurchaseLineAttributeProfile != null)
						{
							Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, "Purchases Order Line Attribute Profiles File: " + purchaseOrderLineAttributeProfilesFile, DATA_SOURCE_INTERNAL_NAME);
							webResultWriteTextFileData = UtilsDataWriterTextFile.writeTextFile(purchaseOrderLineAttributeProfilesFile, replaceControlChars(adaptorDataSourceCSVOrderPurchaseLineAttributeProfile.dataRowDelimiter), replaceControlChars(adaptorDataSourceCSVOrderPurchaseLineAttributeProfile.dataFieldDelimiter), replaceControlChars(adaptorDataSourceCSVOrderPurchaseLineAttributeProfile.dataFieldEnclosingCharacter), replaceControlChars(adaptorDataSourceCSVOrderPurchaseLineAttributeProfile.dataFieldEscapingCharacter), false, purchaseOrderLineAttributeProfileHeaderFieldNames, orderPurchaseLineAttributeProfileData);

							if (!(webResultWriteTextFileData.resultStatus == WebResultConstants.RESULT_SUCCESS))
							{
								writeResult = false;
							}
						}

						// The attribute file is the last one; reaching it requires every earlier
						// attempted write to have succeeded.
						if (writeResult && !String.IsNullOrEmpty(purchaseOrderLineAttributesFile) && adaptorDataSourceCSVOrderPurchaseLineAttribute != null)
						{
							Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, "Purchases Order Line Attribute Profiles File: " + purchaseOrderLineAttributesFile, DATA_SOURCE_INTERNAL_NAME);
							webResultWriteTextFileData = UtilsDataWriterTextFile.writeTextFile(purchaseOrderLineAttributesFile, replaceControlChars(adaptorDataSourceCSVOrderPurchaseLineAttribute.dataRowDelimiter), replaceControlChars(adaptorDataSourceCSVOrderPurchaseLineAttribute.dataFieldDelimiter), replaceControlChars(adaptorDataSourceCSVOrderPurchaseLineAttribute.dataFieldEnclosingCharacter), replaceControlChars(adaptorDataSourceCSVOrderPurchaseLineAttribute.dataFieldEscapingCharacter), false, purchaseOrderLineAttributeHeaderFieldNames, orderPurchaseLineAttributeData);

							if (!(webResultWriteTextFileData.resultStatus == WebResultConstants.RESULT_SUCCESS))
							{
								writeResult = false;
							}
						}

						// Reached only when no exception occurred; success needs every attempted
						// write to have succeeded, while skipped or merged parts are not attempted
						// at all.
						if (writeResult)
						{
							// The success message names only the order file's path, not the
							// separate part files.
							esResult.message = Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", 101, purchaseOrderFile, DATA_SOURCE_INTERNAL_NAME);
							// Only this assignment can lead to a success status.
							blnResult = true;
						}
						else
						{
							// webResultWriteTextFileData holds the last write attempted, which is
							// the failing one, since no write runs after the first failure.
							esResult.message = Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_REQUEST_FAIL, webResultWriteTextFileData.message, DATA_SOURCE_INTERNAL_NAME);
							esResult.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
						}
					}
					catch (Exception exceptionCreateCSVFiles)
					{
					// Any exception while building or writing lands here with its message;
					// blnResult stays false, so the processing-error status stays in place.
					esResult.message = Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_REQUEST_FAIL, exceptionCreateCSVFiles.Message, DATA_SOURCE_INTERNAL_NAME);
						esResult.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
					}
				}
				else
				{
					// Reports the order location as configured, folder plus relative location with
					// its placeholder still in place, as an incorrect configuration; no table is
					// built and no file is written.
					esResult.message = Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", 102, "The CSV folder directory could not be found, directory: " + adaptorDataSourceCSV.folderLocation + orderPurchaseImport.sourceFileLocation, DATA_SOURCE_INTERNAL_NAME);
					esResult.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
				}
			}
			catch (Exception exceptionProcessDataSourceCSV)
			{
				// Exceptions outside the table building, such as the cast of the order data
				// source, are reported with the incorrect-configuration status.
				esResult.message = Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", 102, exceptionProcessDataSourceCSV.Message, DATA_SOURCE_INTERNAL_NAME);
				esResult.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
			}

			// blnResult is true only after the all-writes branch, so success is set in one place;
			// every other path keeps the error status it set.
			if (blnResult)
				esResult.resultStatus = WebResultConstants.RESULT_SUCCESS;

			// The caller receives the same document on every path, with a status and message
			// describing the outcome.
			return esResult;
		}
	}
}
