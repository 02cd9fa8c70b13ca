/*
 * Reads supplier data through ODBC from the data source named by the DataSourceName adaptor
 * property and returns it as standard documents. getSupplierAccountAddresses runs the query
 * prebuilt in the adaptor's data mapping and turns each row into an address record, reading
 * columns by the mapping's field aliases. getSupplierAccountRecord builds its own SQL to fetch one
 * purchase order header, then runs a second query for that order's lines on the same open
 * connection. Both methods start from a document preset to an unknown-error result and set its
 * message and status on each failure path. They switch it to success only when the whole read
 * finished without an exception.
 */
using System;
using System.Collections.Generic;
using EcommerceStandardsDocuments;
using ConnectorLibrary;

namespace AdaptorMYOBPrem195
{
  /// <summary>
  /// Provides the ability to connect to an underlying business ERP/backoffice application for specific business records.
  /// </summary>
  public partial class AdaptorMYOBPrem195 : Adaptor
  {
    /// <summary>
    /// Builds the supplier account address document from the "exportsupplieraccountaddress" data
    /// mapping. If that mapping is absent or its built query is empty, the result is a
    /// configuration error. Otherwise each row that has both key columns becomes one record. The
    /// records and configs are attached only after the reader has been read to the end without an
    /// exception, so any failure returns the document without records.
    /// </summary>
    public override ESDocumentSupplierAccountAddress getSupplierAccountAddresses()
    {
      // Starts as an unknown-error result so that any path not covered below still returns a
      // failure status rather than success.
      ESDocumentSupplierAccountAddress documentSupplierAccountAddress = new ESDocumentSupplierAccountAddress(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Addresses", 5, ""), null, null);
      List<ESDRecordSupplierAccountAddress> dataRecordSupplierAccountAddresses = new List<ESDRecordSupplierAccountAddress>();
      // Declared once but reassigned to a new instance for every accepted row, so each list entry
      // is a separate object.
      ESDRecordSupplierAccountAddress dataRecordSupplierAccountAddress = null;
      bool successfulDataBuild = false;
      Dictionary<String, String> documentConfigs = new Dictionary<string, string>();

      Dictionary<String, int> dataFields = new Dictionary<string, int>();

      // Stays null when the mapping list has no entry for this key, which sends control to the
      // configuration-error branch below.
      AdaptorDataMapping exportSupplierAccountDataMapping = null;
      if (adaptorDataMappingList.ContainsKey("exportsupplieraccountaddress"))
      {
        exportSupplierAccountDataMapping = adaptorDataMappingList["exportsupplieraccountaddress"];
      }

      if (exportSupplierAccountDataMapping != null && exportSupplierAccountDataMapping.builtDataQuery.Length > 0)
      {
        try
        {
          // The DSN comes from adaptor properties at call time, so a changed DataSourceName takes
          // effect on the next call without a restart.
          String connectionString = "dsn=" + properties.getAdaptorProperty("DataSourceName") + ";SUPPRESS_WARNINGS=true;";
          System.Data.Odbc.OdbcConnection conn = new System.Data.Odbc.OdbcConnection(connectionString);
          System.Data.Odbc.OdbcCommand OdbcCmd = new System.Data.Odbc.OdbcCommand(exportSupplierAccountDataMapping.builtDataQuery, conn);
          // An exception from opening the connection is caught by the outer handler and reported
          // as incorrect configuration, not as a data processing error.
          conn.Open();

          try
          {
            // Exceptions while executing or reading fall to the inner handler, so conn.Close below
            // still runs after a query failure.
            System.Data.Odbc.OdbcDataReader dr = OdbcCmd.ExecuteReader();

            while (dr.Read())
            {
              // A row is kept only when both keyAddressID and keySupplierAccountID are mapped and
              // non-null in that row. Any other row is skipped without a message, so a wrong alias
              // for either key yields an empty result that still reports success.
              if (exportSupplierAccountDataMapping.exportFieldMap.ContainsKey("keyAddressID") && !dr[exportSupplierAccountDataMapping.getDataMappingFieldAlias("keyAddressID")].Equals(DBNull.Value) && exportSupplierAccountDataMapping.exportFieldMap.ContainsKey("keySupplierAccountID") && !dr[exportSupplierAccountDataMapping.getDataMappingFieldAlias("keySupplierAccountID")].Equals(DBNull.Value))
              {
                dataRecordSupplierAccountAddress = new ESDRecordSupplierAccountAddress();
                // Every mapped text field is converted with ToString and trimmed, so a value of "
                // 12 " is stored as "12".
                dataRecordSupplierAccountAddress.keyAddressID = dr[exportSupplierAccountDataMapping.getDataMappingFieldAlias("keyAddressID")].ToString().Trim();
                dataRecordSupplierAccountAddress.keySupplierAccountID = dr[exportSupplierAccountDataMapping.getDataMappingFieldAlias("keySupplierAccountID")].ToString().Trim();

                // Each optional field follows the same rule: it is set only when the field is
                // mapped and the column value is not DBNull, otherwise the record property keeps
                // its default.
                if (exportSupplierAccountDataMapping.exportFieldMap.ContainsKey("description") && !dr[exportSupplierAccountDataMapping.getDataMappingFieldAlias("description")].Equals(DBNull.Value))
                {
                  dataRecordSupplierAccountAddress.description = dr[exportSupplierAccountDataMapping.getDataMappingFieldAlias("description")].ToString().Trim();
                }
                if (exportSupplierAccountDataMapping.exportFieldMap.ContainsKey("orgName") && !dr[exportSupplierAccountDataMapping.getDataMappingFieldAlias("orgName")].Equals(DBNull.Value))
                {
                  dataRecordSupplierAccountAddress.orgName = dr[exportSupplierAccountDataMapping.getDataMappingFieldAlias("orgName")].ToString().Trim();
                }
                if (exportSupplierAccountDataMapping.exportFieldMap.ContainsKey("contact") && !dr[exportSupplierAccountDataMapping.getDataMappingFieldAlias("contact")].Equals(DBNull.Value))
                {
                  dataRecordSupplierAccountAddress.contact = dr[exportSupplierAccountDataMapping.getDataMappingFieldAlias("contact")].ToString().Trim();
                }
                if (exportSupplierAccountDataMapping.exportFieldMap.ContainsKey("phone") && !dr[exportSupplierAccountDataMapping.getDataMappingFieldAlias("phone")].Equals(DBNull.Value))
                {
                  dataRecordSupplierAccountAddress.phone = dr[exportSupplierAccountDataMapping.getDataMappingFieldAlias("phone")].ToString().Trim();
                }
                if (exportSupplierAccountDataMapping.exportFieldMap.ContainsKey("fax") && !dr[exportSupplierAccountDataMapping.getDataMappingFieldAlias("fax")].Equals(DBNull.Value))
                {
                  dataRecordSupplierAccountAddress.fax = dr[exportSupplierAccountDataMapping.getDataMappingFieldAlias("fax")].ToString().Trim();
                }
                if (exportSupplierAccountDataMapping.exportFieldMap.ContainsKey("address1") && !dr[exportSupplierAccountDataMapping.getDataMappingFieldAlias("address1")].Equals(DBNull.Value))
                {
                  dataRecordSupplierAccountAddress.address1 = dr[exportSupplierAccountDataMapping.getDataMappingFieldAlias("address1")].ToString().Trim();
                }
                if (exportSupplierAccountDataMapping.exportFieldMap.ContainsKey("address2") && !dr[exportSupplierAccountDataMapping.getDataMappingFieldAlias("address2")].Equals(DBNull.Value))
                {
                  dataRecordSupplierAccountAddress.address2 = dr[exportSupplierAccountDataMapping.getDataMappingFieldAlias("address2")].ToString().Trim();
                }
                if (exportSupplierAccountDataMapping.exportFieldMap.ContainsKey("address3") && !dr[exportSupplierAccountDataMapping.getDataMappingFieldAlias("address3")].Equals(DBNull.Value))
                {
                  dataRecordSupplierAccountAddress.address3 = dr[exportSupplierAccountDataMapping.getDataMappingFieldAlias("address3")].ToString().Trim();
                }
                if (exportSupplierAccountDataMapping.exportFieldMap.ContainsKey("region") && !dr[exportSupplierAccountDataMapping.getDataMappingFieldAlias("region")].Equals(DBNull.Value))
                {
                  dataRecordSupplierAccountAddress.region = dr[exportSupplierAccountDataMapping.getDataMappingFieldAlias("region")].ToString().Trim();
                }
                if (exportSupplierAccountDataMapping.exportFieldMap.ContainsKey("country") && !dr[exportSupplierAccountDataMapping.getDataMappingFieldAlias("country")].Equals(DBNull.Value))
                {
                  dataRecordSupplierAccountAddress.country = dr[exportSupplierAccountDataMapping.getDataMappingFieldAlias("country")].ToString().Trim();
                }
                if (exportSupplierAccountDataMapping.exportFieldMap.ContainsKey("postcode") && !dr[exportSupplierAccountDataMapping.getDataMappingFieldAlias("postcode")].Equals(DBNull.Value))
                {
                  dataRecordSupplierAccountAddress.postcode = dr[exportSupplierAccountDataMapping.getDataMappingFieldAlias("postcode")].ToString().Trim();
                }
                if (exportSupplierAccountDataMapping.exportFieldMap.ContainsKey("freightCode") && !dr[exportSupplierAccountDataMapping.getDataMappingFieldAlias("freightCode")].Equals(DBNull.Value))
                {
                  dataRecordSupplierAccountAddress.freightCode = dr[exportSupplierAccountDataMapping.getDataMappingFieldAlias("freightCode")].ToString().Trim();
                }
                // The flag is normalised to exactly "Y" or "N". Only a trimmed value equal to "Y"
                // counts, so "y", "Yes" or "1" all become "N". If the column is unmapped or null,
                // the property is left unset instead.
                if (exportSupplierAccountDataMapping.exportFieldMap.ContainsKey("isPrimary") && !dr[exportSupplierAccountDataMapping.getDataMappingFieldAlias("isPrimary")].Equals(DBNull.Value))
                {
                  string isPrimary = dr[exportSupplierAccountDataMapping.getDataMappingFieldAlias("isPrimary")].ToString().Trim();
                  dataRecordSupplierAccountAddress.isPrimary = "N";
                  if (isPrimary == "Y")
                  {
                    dataRecordSupplierAccountAddress.isPrimary = "Y";
                  }
                }
                // Uses the same "Y"/"N" normalisation as isPrimary, so for example a stored " Y "
                // gives "Y" and "T" gives "N".
                if (exportSupplierAccountDataMapping.exportFieldMap.ContainsKey("isDelivery") && !dr[exportSupplierAccountDataMapping.getDataMappingFieldAlias("isDelivery")].Equals(DBNull.Value))
                {
                  string isDelivery = dr[exportSupplierAccountDataMapping.getDataMappingFieldAlias("isDelivery")].ToString().Trim();
                  dataRecordSupplierAccountAddress.isDelivery = "N";
                  if (isDelivery == "Y")
                  {
                    dataRecordSupplierAccountAddress.isDelivery = "Y";
                  }
                }

                dataRecordSupplierAccountAddresses.Add(dataRecordSupplierAccountAddress);
              }
            }
           
            
            // Records which columns were exported, derived from the mapping's export field map. It
            // is added only after the rows were read successfully.
            documentConfigs.Add("dataFields", generateColumnList(exportSupplierAccountDataMapping.exportFieldMap));
            successfulDataBuild = true;
            // Replaces the preset message with one built from the executed query text, so the
            // returned message reflects the SQL that ran.
            documentSupplierAccountAddress.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Addresses", 1, exportSupplierAccountDataMapping.builtDataQuery);
          }
          catch (Exception sqlex)
          {
            documentSupplierAccountAddress.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Addresses", 4, sqlex.Message);
            // A failure while reading leaves successfulDataBuild false, so rows collected before
            // the exception are discarded and dataRecords is not filled.
            documentSupplierAccountAddress.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
          }
          // Runs after both a successful read and a caught read failure. It does not run when the
          // connection failed to open, since control has already left the block.
          conn.Close();
        }
        catch (Exception queryex)
        {
          documentSupplierAccountAddress.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Addresses", 3, queryex.Message);
          documentSupplierAccountAddress.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
        }
      }
      else
      {
        // Reached when the mapping is missing or its built query is empty. Both cases report a
        // connector configuration error.
        documentSupplierAccountAddress.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Addresses", 6, "");
        documentSupplierAccountAddress.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
      }
      
      // This is the only place success is set. On every failure path the status chosen in the
      // matching handler is kept.
      if (successfulDataBuild)
      {
        documentSupplierAccountAddress.dataRecords = dataRecordSupplierAccountAddresses.ToArray();
        documentSupplierAccountAddress.configs = documentConfigs;
        documentSupplierAccountAddress.resultStatus = WebResultConstants.RESULT_SUCCESS;
      }

      return documentSupplierAccountAddress;
    }

    ///Returns the record
    public override ESDocumentSupplierAccountEnquiry getSupplierAccountRecord(String keySupplierAccountID, String recordType, String keyRecordID) {

      // Looks up one purchase order for a supplier card and its lines. recordType must be
      // "ORDER_PURCHASE" and keySupplierAccountID must be non-blank, otherwise the call returns an
      // invalid-data result. The returned document is preset to an unknown error and carries order
      // data only after both queries completed.
      ESDocumentSupplierAccountEnquiry documentSupplierAccountRecord = new ESDocumentSupplierAccountEnquiry(WebResultConstants.RESULT_ERROR_UNKNOWN, setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", 5, ""), null);
      bool successfulDataBuild = false;
      Dictionary<String, String> documentConfigs = new Dictionary<string, string>();
      List<ESDRecordSupplierAccountEnquiryOrderPurchase> dataOrderPurchaseRecords = null;
      ESDRecordSupplierAccountEnquiryOrderPurchase dataOrderPurchaseRecord = null;

      // Dates are returned as milliseconds since 1970-01-01. For example, a PurchaseDate of
      // 1970-01-02 00:00 gives 86,400,000. DateTime subtraction ignores Kind, so the stored date
      // is measured as if it were UTC.
      DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
      // Selects which ship-to line holds the delivery organisation name. Values 1 to 4 pick that
      // line, and any other value, including 0 from an unset property, means no line is treated as
      // the org name.
      int orgNameLineNumber = Convert.ToInt32(properties.getAdaptorProperty("OrderDeliveryAddressOrgNameLineNumber"));
      String recordCommentItemNumber = properties.getAdaptorProperty("RecordCommentItemNumber");
      // Upper-cased once here so the per-line StartsWith checks below compare case-insensitively
      // against the upper-cased address lines.
      String orderDeliveryAddressContactPrefix = properties.getAdaptorProperty("OrderDeliveryAddressContactPrefix").ToUpper();

      if (recordType == "ORDER_PURCHASE")
      {
        if (!String.IsNullOrWhiteSpace(keySupplierAccountID))
        {
          String SQLstmnt = "";
          String SQLstmntJOB = "";

          if (recordType == "ORDER_PURCHASE")
          {
            // Both key values are embedded as quoted literals after single quotes are doubled and
            // backslashes are doubled. The header query joins the supplier, address, terms and
            // shipping tables, and selects the purchase by both the card and the purchase id.
            SQLstmnt = "" +
              "SELECT Purchases.PurchaseID AS PurchaseRecordID, Suppliers.CardRecordID AS AccountCardRecordID, Suppliers.CardIdentification AS SupplierAccountCode, PurchaseDate, PurchaseNumber, SupplierInvoiceNumber, " +
              "ShipToAddressLine1, ShipToAddressLine2, ShipToAddressLine3, ShipToAddressLine4, ShipToAddressLine5, ShipToAddressLine6, Street, City, State, Country, TotalLines, TotalTax, TaxExclusiveFreight, TotalDebits, " +
              "Comment, Terms.TermsOfPaymentID AS TermsID, Terms.BalanceDueDays AS TermsDueDays, Terms.BalanceDueDate AS TermsDueDate, " +
              "ShippingMethod, ShippingMethods.ShippingMethodID AS FreightCarrierCode, " +
              "PromisedDate, DECODE(Suppliers.IsIndividual,'N',Suppliers.Name,'') AS BillingOrgName " +
              "FROM Purchases, Suppliers LEFT JOIN Address ON (Address.CardRecordID=Suppliers.CardRecordID) " +
              "LEFT JOIN Terms ON (Purchases.TermsID = Terms.TermsID) " +
              "LEFT JOIN ShippingMethods ON(Purchases.ShippingMethodID = ShippingMethods.ShippingMethodID) " +
              " WHERE Purchases.CardRecordID = Suppliers.CardRecordID AND " +
              "Purchases.CardRecordID = '" + keySupplierAccountID.Replace("'", "''").Replace(@"\", @"\\") + "' AND " +
              "Purchases.PurchaseID = '" + keyRecordID.Replace("'", "''").Replace(@"\", @"\\") + "'";
          }

          try
          {
            // The DSN again comes from the DataSourceName property. A failure to open is reported
            // as a missing data source connection, unlike the address export, which reports
            // incorrect configuration.
            String connectionString = "UID=;PWD=;DSN=" + properties.getAdaptorProperty("DataSourceName") + ";";
            System.Data.Odbc.OdbcConnection conn = new System.Data.Odbc.OdbcConnection(connectionString);
            System.Data.Odbc.OdbcCommand OdbcCmd = new System.Data.Odbc.OdbcCommand(SQLstmnt, conn);
            conn.Open();

            try
            {
              TimeSpan ts;

              System.Data.Odbc.OdbcDataReader dr = OdbcCmd.ExecuteReader();
              // Only the first row returned is used. When no purchase matches, no order or lines
              // are built, but the call still ends as a success with no order records set.
              if (dr.Read())
              {
                if (recordType == "ORDER_PURCHASE")
                {
                  String purchaseID = dr["PurchaseRecordID"].ToString();
                  String cardRecordID = dr["AccountCardRecordID"].ToString();
                  ts = Convert.ToDateTime(dr["PurchaseDate"]) - epoch;
                  long purchaseDate = (long)ts.TotalMilliseconds;
                  String purchaseNumber = dr["PurchaseNumber"].ToString();
                  String supplierInvoiceNumber = dr["SupplierInvoiceNumber"].ToString();
                  String deliveryAddress1 = dr["ShipToAddressLine1"].ToString();
                  String deliveryAddress2 = "";
                  String deliveryAddress3 = "";
                  String billingAddress1 = "";
                  String billingAddress2 = "";
                  String billingAddress3 = "";
                  String billingOrgName = "";
                  String deliveryOrgName = "";
                  String deliveryContact = "";
                  String billingContact = "";
                  String ADLine2 = dr["ShipToAddressLine2"].ToString();
                  String ADLine3 = dr["ShipToAddressLine3"].ToString();
                  String ADLine4 = dr["ShipToAddressLine4"].ToString();
                  String ADLine5 = dr["ShipToAddressLine5"].ToString();
                  String ADLine6 = dr["ShipToAddressLine6"].ToString();

                  // When a prefix such as "ATTN:" is configured, a line like "attn: Jane" becomes
                  // "Jane". The prefix is stripped from each of the six ship-to lines
                  // independently.
                  if (!String.IsNullOrEmpty(orderDeliveryAddressContactPrefix))
                  {
                    if (deliveryAddress1.ToUpper().StartsWith(orderDeliveryAddressContactPrefix)) { deliveryAddress1 = deliveryAddress1.Substring(orderDeliveryAddressContactPrefix.Length).Trim(); }
                    if (ADLine2.ToUpper().StartsWith(orderDeliveryAddressContactPrefix)) { ADLine2 = ADLine2.Substring(orderDeliveryAddressContactPrefix.Length).Trim(); }
                    if (ADLine3.ToUpper().StartsWith(orderDeliveryAddressContactPrefix)) { ADLine3 = ADLine3.Substring(orderDeliveryAddressContactPrefix.Length).Trim(); }
                    if (ADLine4.ToUpper().StartsWith(orderDeliveryAddressContactPrefix)) { ADLine4 = ADLine4.Substring(orderDeliveryAddressContactPrefix.Length).Trim(); }
                    if (ADLine5.ToUpper().StartsWith(orderDeliveryAddressContactPrefix)) { ADLine5 = ADLine5.Substring(orderDeliveryAddressContactPrefix.Length).Trim(); }
                    if (ADLine6.ToUpper().StartsWith(orderDeliveryAddressContactPrefix)) { ADLine6 = ADLine6.Substring(orderDeliveryAddressContactPrefix.Length).Trim(); }
                  }

                  if (orgNameLineNumber == 1) { deliveryAddress1 = ADLine2; }
                  else if (orgNameLineNumber != 2) { deliveryAddress2 = ADLine2; }

                  if (orgNameLineNumber == 4) { deliveryAddress3 = ADLine3; }
                  else if (orgNameLineNumber != 3) { deliveryAddress2 = deliveryAddress2 + (deliveryAddress2.Length > 0 ? " " : "") + ADLine3; }

                  deliveryAddress3 = orgNameLineNumber != 4 ? ADLine4.ToString() : deliveryAddress3;
                  // Only the ends are trimmed, so empty middle lines leave inner gaps. For
                  // example, "A", "" and "C" give "A  C" with two spaces.
                  deliveryAddress3 = (deliveryAddress3 + " " + ADLine5.ToString() + " " + ADLine6.ToString()).Trim();

                  decimal totalPriceExTax = Convert.ToDecimal(dr["TotalLines"]);
                  decimal totalTax = Convert.ToDecimal(dr["TotalTax"]);
                  decimal totalFreight = Convert.ToDecimal(dr["TaxExclusiveFreight"]);
                  // Combines the line total, tax and freight. For example, 100.00 + 10.00 + 5.00
                  // gives totalIncTax 115.00.
                  decimal totalPriceIncTax = totalPriceExTax + totalTax + totalFreight;

                  if (orgNameLineNumber >= 1 && orgNameLineNumber <= 4)
                  {
                    // Reads the raw column for the chosen line, so this org name is neither
                    // prefix-stripped nor trimmed, unlike the address lines above.
                    deliveryOrgName = dr["ShipToAddressLine" + orgNameLineNumber].ToString();
                  }
                  // The query's DECODE yields the supplier name only when IsIndividual is 'N' and
                  // an empty string otherwise, so individuals get a blank billing org name.
                  if (!dr["BillingOrgName"].Equals(DBNull.Value)) { billingOrgName = dr["BillingOrgName"].ToString(); }

                  if (!dr["Street"].Equals(DBNull.Value)) { billingAddress1 = dr["Street"].ToString() ; }
                  if (!dr["City"].Equals(DBNull.Value)) { billingAddress2 = dr["City"].ToString() ; }
                  if (!dr["State"].Equals(DBNull.Value)) { billingAddress3 = dr["State"].ToString(); }
                  // Country is appended after a space even when State is null, so a null State
                  // with Country "Australia" gives " Australia".
                  if (!dr["Country"].Equals(DBNull.Value)) { billingAddress3 = billingAddress3 + " " + dr["Country"].ToString(); }

                  // The list holds exactly this one header record, and its lines are filled in
                  // after the second query.
                  dataOrderPurchaseRecords = new List<ESDRecordSupplierAccountEnquiryOrderPurchase>();
                  dataOrderPurchaseRecord = new ESDRecordSupplierAccountEnquiryOrderPurchase();
                  dataOrderPurchaseRecords.Add(dataOrderPurchaseRecord);
                  dataOrderPurchaseRecord.keyOrderPurchaseID = purchaseID;
                  dataOrderPurchaseRecord.orderID = purchaseID;
                  dataOrderPurchaseRecord.orderNumber = purchaseNumber;
                  dataOrderPurchaseRecord.referenceNumber = supplierInvoiceNumber;
                  dataOrderPurchaseRecord.deliveryContact = deliveryContact;
                  dataOrderPurchaseRecord.deliveryAddress1 = deliveryAddress1;
                  dataOrderPurchaseRecord.deliveryAddress2 = deliveryAddress2;
                  dataOrderPurchaseRecord.deliveryAddress3 = deliveryAddress3;
                  dataOrderPurchaseRecord.deliveryOrgName = deliveryOrgName;
                  dataOrderPurchaseRecord.billingAddress1 = billingAddress1;
                  dataOrderPurchaseRecord.billingAddress2 = billingAddress2;
                  dataOrderPurchaseRecord.billingAddress3 = billingAddress3;
                  dataOrderPurchaseRecord.billingOrgName = billingOrgName;
                  dataOrderPurchaseRecord.billingContact = billingContact;
                  dataOrderPurchaseRecord.creationDate = purchaseDate;
                  dataOrderPurchaseRecord.orderDate = purchaseDate;
                  dataOrderPurchaseRecord.keySupplierAccountID = cardRecordID;
                  dataOrderPurchaseRecord.supplierAccountCode = dr["SupplierAccountCode"].ToString().Trim();
                  dataOrderPurchaseRecord.language = WebResultConstants.LANG_EN_AU;
                  dataOrderPurchaseRecord.totalExTax = totalPriceExTax;
                  dataOrderPurchaseRecord.totalTax = totalTax;
                  dataOrderPurchaseRecord.totalFreightExTax = totalFreight;
                  dataOrderPurchaseRecord.totalIncTax = totalPriceIncTax;

                  // expectedDeliveryDate is set only when PromisedDate is non-null and the driver
                  // returned it as a DateTime. Otherwise it keeps its default.
                  if (dr["PromisedDate"] != System.DBNull.Value)
                  {
                    if (dr["PromisedDate"] is DateTime)
                    {
                      ts = Convert.ToDateTime(dr["PromisedDate"]) - epoch;
                      dataOrderPurchaseRecord.expectedDeliveryDate = (long)ts.TotalMilliseconds;
                    }
                  }

                  // The comment is copied only when it is non-null and non-empty, and it is
                  // trimmed on the way in.
                  if (dr["Comment"] != System.DBNull.Value)
                  {
                    if (!String.IsNullOrEmpty(dr["Comment"].ToString()))
                    {
                      dataOrderPurchaseRecord.comment = dr["Comment"].ToString().Trim();
                    }
                  }

                  // Built only after a header row was found, so SQLstmntJOB stays empty when no
                  // purchase matched and the line query is skipped. Item purchase lines are
                  // labelled 'JOB' and service purchase lines 'ITEM'. Service lines get unit price
                  // 0.0, quantity 1.0, and a description made of the job name plus the line
                  // description. Rows come back ordered by LineNumber.
                  SQLstmntJOB = "" +
                    "SELECT PurchaseLines.PurchaseLineID AS KeyPurchaseLineID, 'JOB' AS LineType, Items.ItemNumber AS lineItemCode, ItemPurchaseLines.Description  AS lineDescription, ItemPurchaseLines.TaxExclusiveTotal AS totalPriceExTax, ItemPurchaseLines.TaxExclusiveUnitPrice AS unitPriceExTax, ItemPurchaseLines.Quantity AS quantityOrdered, LineNumber " +
                    "FROM PurchaseLines INNER JOIN ItemPurchaseLines ON (ItemPurchaseLines.PurchaseLineID = PurchaseLines.PurchaseLineID) LEFT JOIN Items ON (ItemPurchaseLines.ItemID = Items.ItemID) " +
                    "WHERE PurchaseLines.PurchaseID = '" + purchaseID.Replace("'", "''").Replace(@"\", @"\\") + "' " +
                    "UNION " +
                    "SELECT PurchaseLines.PurchaseLineID AS KeyPurchaseLineID, 'ITEM' AS LineType, JobNumber AS lineItemCode, CONCAT(CONCAT(JobName,' '), ServicePurchaseLines.Description) AS lineDescription, ServicePurchaseLines.TaxExclusiveAmount AS totalPriceExTax, 0.0 AS unitPriceExTax, 1.0 AS quantityOrdered, LineNumber " +
                    "FROM PurchaseLines INNER JOIN ServicePurchaseLines ON (ServicePurchaseLines.PurchaseLineID = PurchaseLines.PurchaseLineID) LEFT JOIN Jobs ON (ServicePurchaseLines.JobID = Jobs.JobID) " +
                    "WHERE PurchaseLines.PurchaseID = '" + purchaseID.Replace("'", "''").Replace(@"\", @"\\") + "' " +
                    "ORDER BY LineNumber";
                }
              }
              // The header reader is closed before the second command runs on the same connection.
              dr.Close();

              if (SQLstmntJOB != String.Empty)
              {
                OdbcCmd = new System.Data.Odbc.OdbcCommand(SQLstmntJOB, conn);
                dr = OdbcCmd.ExecuteReader();

                // Lines are attached only when a header record was built above.
                if (recordType == "ORDER_PURCHASE" && dataOrderPurchaseRecord != null)
                {
                  List<ESDRecordSupplierAccountEnquiryOrderPurchaseLine> dataOrderPurchaseLineRecords = new List<ESDRecordSupplierAccountEnquiryOrderPurchaseLine>();

                  while (dr.Read())
                  {
                    ESDRecordSupplierAccountEnquiryOrderPurchaseLine dataOrderPurchaseLineRecord = new ESDRecordSupplierAccountEnquiryOrderPurchaseLine();
                    // Every line starts as an ITEM line in English, and the branches below fill
                    // the fields from whichever query branch produced the row.
                    dataOrderPurchaseLineRecord.lineType = "ITEM";
                    dataOrderPurchaseLineRecord.language = WebResultConstants.LANG_EN_AU;

                    if (dr["LineType"].ToString() == "JOB")
                    {
                      if (!dr["lineItemCode"].Equals(DBNull.Value)) { dataOrderPurchaseLineRecord.lineItemCode = dr["lineItemCode"].ToString(); }
                      // The item id mirrors the item code, so it stays null when the code column
                      // is null.
                      dataOrderPurchaseLineRecord.lineItemID = dataOrderPurchaseLineRecord.lineItemCode;
                      dataOrderPurchaseLineRecord.keyOrderPurchaseLineID = dr["KeyPurchaseLineID"].ToString();
                      if (!dr["lineDescription"].Equals(DBNull.Value)) { dataOrderPurchaseLineRecord.description = dr["lineDescription"].ToString(); }
                      dataOrderPurchaseLineRecord.quantityOrdered = Convert.ToDecimal(dr["quantityOrdered"]);
                      dataOrderPurchaseLineRecord.quantityDelivered = Decimal.Zero;
                      dataOrderPurchaseLineRecord.quantityBackordered = Decimal.Zero;
                      dataOrderPurchaseLineRecord.priceExTax = Convert.ToDecimal(dr["unitPriceExTax"]);
                      dataOrderPurchaseLineRecord.totalPriceExTax = Convert.ToDecimal(dr["totalPriceExTax"]);

                    }

                    // Same mapping as the JOB branch. A row whose LineType matches neither label
                    // is still added, carrying only the defaults set above.
                    if (dr["LineType"].ToString() == "ITEM")
                    {
                      if (!dr["lineItemCode"].Equals(DBNull.Value)) { dataOrderPurchaseLineRecord.lineItemCode = dr["lineItemCode"].ToString(); }
                      dataOrderPurchaseLineRecord.lineItemID = dataOrderPurchaseLineRecord.lineItemCode;
                      dataOrderPurchaseLineRecord.keyOrderPurchaseLineID = dr["KeyPurchaseLineID"].ToString();
                      if (!dr["lineDescription"].Equals(DBNull.Value)) { dataOrderPurchaseLineRecord.description = dr["lineDescription"].ToString(); }
                      dataOrderPurchaseLineRecord.quantityOrdered = Convert.ToDecimal(dr["quantityOrdered"]);
                      dataOrderPurchaseLineRecord.quantityDelivered = Decimal.Zero;
                      dataOrderPurchaseLineRecord.quantityBackordered = Decimal.Zero;
                      dataOrderPurchaseLineRecord.priceExTax = Convert.ToDecimal(dr["unitPriceExTax"]);
                      dataOrderPurchaseLineRecord.totalPriceExTax = Convert.ToDecimal(dr["totalPriceExTax"]);

                    }

                    // A line whose item code exactly matches the configured
                    // RecordCommentItemNumber is turned into a text line. The comparison is
                    // case-sensitive, and the check is skipped when the property is blank.
                    if (!string.IsNullOrWhiteSpace(recordCommentItemNumber) && recordCommentItemNumber == dataOrderPurchaseLineRecord.lineItemCode)
                    {
                      dataOrderPurchaseLineRecord.lineType = ESDocumentCustomerAccountEnquiry.RECORD_LINE_TYPE_TEXT;
                    }

                    dataOrderPurchaseLineRecords.Add(dataOrderPurchaseLineRecord);

                  }
                  // The header record is already in dataOrderPurchaseRecords, so attaching lines
                  // here also updates the record that goes into the document on the next step.
                  dataOrderPurchaseRecord.lines = dataOrderPurchaseLineRecords.ToArray();
                  documentSupplierAccountRecord.orderPurchaseRecords = dataOrderPurchaseRecords.ToArray();

                }

              }

              // Set only after both readers finished without an exception. The DEBUG log entry
              // includes both SQL statements that ran.
              successfulDataBuild = true;
              MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Supplier Account Enquiry record data obtained from " + CONNECTOR_INTERNAL_NAME + " data source.", SQLstmnt + " " + SQLstmntJOB, MessageLogEvent.DEBUG);
            }
            catch (Exception sqlex)
            {
              documentSupplierAccountRecord.message = Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", 4, sqlex.Message);
              // A failure in either query leaves successfulDataBuild false, so the document keeps
              // this data-processing error status.
              documentSupplierAccountRecord.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
            }
            // Runs after the inner handler too, so the connection is closed after a query failure
            // as well as after success.
            conn.Close();
          }
          catch (Exception queryex)
          {
            documentSupplierAccountRecord.message = Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", 3, queryex.Message);
            documentSupplierAccountRecord.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
          }
        }
        else
        {
          // Reached for a null, empty or whitespace-only keySupplierAccountID, before any SQL is
          // built or any connection is opened.
          documentSupplierAccountRecord.message = Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", 9, "keySupplierAccountID value not given or empty");
          documentSupplierAccountRecord.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_DATA;
        }
      }
      else
      {
        // Any recordType other than exactly "ORDER_PURCHASE", compared case-sensitively, is
        // rejected here.
        documentSupplierAccountRecord.message = Adaptor.setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", 9, "Invalid recordType value given.");
        documentSupplierAccountRecord.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INVALID_DATA;
      }



      // On success the message and status are overwritten with success values, and configs is
      // attached as an empty dictionary because nothing adds to it in this method.
      if (successfulDataBuild)
      {
        documentSupplierAccountRecord.configs = documentConfigs;
        documentSupplierAccountRecord.resultStatus = WebResultConstants.RESULT_SUCCESS;
        documentSupplierAccountRecord.message = setDataExportMessage(CONNECTOR_INTERNAL_NAME, CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", 1, "");
      }


      return documentSupplierAccountRecord;
    }
  }
}
