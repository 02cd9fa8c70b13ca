/*
 * Reads supplier account addresses, contacts and one purchase order enquiry from an ODBC data
 * source and packs the rows into ecommerce standards documents. The address and contact exports
 * run the mapping's prebuilt query once and turn each row into a record. The enquiry first fetches
 * the order header through getSupplierAccountEnquiryRecords and then runs a second,
 * placeholder-filled query for its lines. Every method starts its document with an unknown-error
 * status, has an inner catch for query and read failures and an outer catch for setup and
 * connection failures, and attaches records, configs and the success status only after a success
 * flag was set.
 */
using ConnectorLibrary;
using EcommerceStandardsDocuments;
using System;
using System.Collections.Generic;
using System.Data.Odbc;

namespace AdaptorGeneric1
{
    public partial class AdaptorDataSourceTypeODBC
    {
        /// <summary>
        /// Builds the supplier account address document from the mapping's builtDataQuery. Each
        /// field is read through the column alias that getDataMappingFieldAlias returns for its
        /// key, and only when that key is present in exportFieldMap and the value is not DBNull. An
        /// unmapped or null optional field is left at the record's default instead of being set to
        /// an empty string.
        /// </summary>
        public static ESDocumentSupplierAccountAddress getSupplierAccountAddresses(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport)
        {
            // The document starts with an unknown-error status. Only the catch blocks or the
            // success block below replace it, so if no path changes it, that status is what the
            // caller gets back.
            ESDocumentSupplierAccountAddress resultDoc = new ESDocumentSupplierAccountAddress(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Addresses", 5, "", AdaptorDataSourceTypeODBC.DATA_SOURCE_INTERNAL_NAME));
            List<ESDRecordSupplierAccountAddress> recordList = new List<ESDRecordSupplierAccountAddress>();
            ESDRecordSupplierAccountAddress addressRecord = null;
            bool success = false;
            Dictionary<string, string> configs = new Dictionary<string, string>();
            Dictionary<string, int> colIndexes = new Dictionary<string, int>();

            try
            {
                // If the mapping's data source is not an AdaptorDataSourceODBC, this cast throws
                // InvalidCastException. The outer catch turns that into the
                // incorrect-configuration status.
                AdaptorDataSourceODBC adaptorDataSource = (AdaptorDataSourceODBC)dataExport.adaptorDataSource;
                // The connection string is built from the data source's stored name, user name and
                // password. Opening the connection can fail here, and that failure is also handled
                // by the outer catch.
                OdbcConnection conn = new OdbcConnection(getODBCConnectionString(adaptorDataSource.dataSourceName, adaptorDataSource.dataSourceUserName, adaptorDataSource.dataSourceUserPassword));
                OdbcCommand cmd = new OdbcCommand(dataExport.builtDataQuery, conn);
                conn.Open();
                try
                {
                    // The query text is used exactly as the mapping built it; nothing is
                    // substituted into it here.
                    OdbcDataReader rs = cmd.ExecuteReader();
                    while (rs.Read())
                    {
                        // A row becomes a record only when both keyAddressID and
                        // keySupplierAccountID are mapped and non-null. A row missing either key
                        // is skipped without any error, so the record count can be lower than the
                        // row count.
                        if (dataExport.exportFieldMap.ContainsKey("keyAddressID") && !(rs[dataExport.getDataMappingFieldAlias("keyAddressID")] == DBNull.Value)
                            && dataExport.exportFieldMap.ContainsKey("keySupplierAccountID") && !(rs[dataExport.getDataMappingFieldAlias("keySupplierAccountID")] == DBNull.Value))
                        {
                            addressRecord = new ESDRecordSupplierAccountAddress();
                            // Both key values are converted with ToString and trimmed, so a padded
                            // column value such as "ADDR1   " is stored as "ADDR1".
                            addressRecord.keyAddressID = rs[dataExport.getDataMappingFieldAlias("keyAddressID")].ToString().Trim();
                            addressRecord.keySupplierAccountID = rs[dataExport.getDataMappingFieldAlias("keySupplierAccountID")].ToString().Trim();

                            //Optional address record fields
                            if (dataExport.exportFieldMap.ContainsKey("description") && !(rs[dataExport.getDataMappingFieldAlias("description")] == DBNull.Value))
                            {
                                // Each optional text field follows the same pattern: set only when
                                // mapped and non-null, and trimmed of surrounding whitespace.
                                addressRecord.description = rs[dataExport.getDataMappingFieldAlias("description")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("orgName") && !(rs[dataExport.getDataMappingFieldAlias("orgName")] == DBNull.Value))
                            {
                                addressRecord.orgName = rs[dataExport.getDataMappingFieldAlias("orgName")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("contact") && !(rs[dataExport.getDataMappingFieldAlias("contact")] == DBNull.Value))
                            {
                                addressRecord.contact = rs[dataExport.getDataMappingFieldAlias("contact")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("phone") && !(rs[dataExport.getDataMappingFieldAlias("phone")] == DBNull.Value))
                            {
                                addressRecord.phone = rs[dataExport.getDataMappingFieldAlias("phone")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("fax") && !(rs[dataExport.getDataMappingFieldAlias("fax")] == DBNull.Value))
                            {
                                addressRecord.fax = rs[dataExport.getDataMappingFieldAlias("fax")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("address1") && !(rs[dataExport.getDataMappingFieldAlias("address1")] == DBNull.Value))
                            {
                                addressRecord.address1 = rs[dataExport.getDataMappingFieldAlias("address1")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("address2") && !(rs[dataExport.getDataMappingFieldAlias("address2")] == DBNull.Value))
                            {
                                addressRecord.address2 = rs[dataExport.getDataMappingFieldAlias("address2")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("address3") && !(rs[dataExport.getDataMappingFieldAlias("address3")] == DBNull.Value))
                            {
                                addressRecord.address3 = rs[dataExport.getDataMappingFieldAlias("address3")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("region") && !(rs[dataExport.getDataMappingFieldAlias("region")] == DBNull.Value))
                            {
                                addressRecord.region = rs[dataExport.getDataMappingFieldAlias("region")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("country") && !(rs[dataExport.getDataMappingFieldAlias("country")] == DBNull.Value))
                            {
                                addressRecord.country = rs[dataExport.getDataMappingFieldAlias("country")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("postcode") && !(rs[dataExport.getDataMappingFieldAlias("postcode")] == DBNull.Value))
                            {
                                addressRecord.postcode = rs[dataExport.getDataMappingFieldAlias("postcode")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("freightCode") && !(rs[dataExport.getDataMappingFieldAlias("freightCode")] == DBNull.Value))
                            {
                                addressRecord.freightCode = rs[dataExport.getDataMappingFieldAlias("freightCode")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("isPrimary") && !(rs[dataExport.getDataMappingFieldAlias("isPrimary")] == DBNull.Value))
                            {
                                // The flag is normalised to exactly "Y" or "N". Only a trimmed
                                // value equal to "Y" gives "Y". Values such as "y", "Yes" or "1"
                                // all become "N", and a null or unmapped column leaves the field
                                // unset.
                                string isPrimary = rs[dataExport.getDataMappingFieldAlias("isPrimary")].ToString().Trim();
                                addressRecord.isPrimary = "N";
                                if (isPrimary == "Y")
                                {
                                    addressRecord.isPrimary = "Y";
                                }
                            }
                            if (dataExport.exportFieldMap.ContainsKey("isDelivery") && !(rs[dataExport.getDataMappingFieldAlias("isDelivery")] == DBNull.Value))
                            {
                                // Uses the same Y/N rule as isPrimary. For example, " Y " trims to
                                // "Y" and is kept, while "T" becomes "N".
                                string isDelivery = rs[dataExport.getDataMappingFieldAlias("isDelivery")].ToString().Trim();
                                addressRecord.isDelivery = "N";
                                if (isDelivery == "Y")
                                {
                                    addressRecord.isDelivery = "Y";
                                }
                            }
                            // A record is added once per qualifying row. Duplicate key pairs in
                            // the result set are kept as separate records.
                            recordList.Add(addressRecord);
                        }
                    }
                    // The dataFields config is generated from the export field map, not from the
                    // columns the query actually returned.
                    configs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
                    // The success flag is set only after every row was read without an exception.
                    // A conversion or read failure on any row jumps to the inner catch, and all
                    // records collected so far are discarded.
                    success = true;
                    // On success the message is rebuilt with the executed query text in place of
                    // the initial empty detail.
                    resultDoc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Addresses", 1, dataExport.builtDataQuery, AdaptorDataSourceTypeODBC.DATA_SOURCE_INTERNAL_NAME);
                }
                catch (Exception queryEx)
                {
                    // Failures while executing the query or reading rows land here. The document
                    // gets the exception text and the data-source-processing status, and execution
                    // still continues to Close.
                    resultDoc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Addresses", 4, queryEx.Message, AdaptorDataSourceTypeODBC.DATA_SOURCE_INTERNAL_NAME);
                    resultDoc.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }
                // This is reached after both a successful read and a failed read, because the
                // inner catch handles query failures. It is not reached when opening the
                // connection threw.
                conn.Close();
            }
            catch (Exception mainEx)
            {
                // Handles failures before or outside the query: the cast, connection construction,
                // Open, and anything the inner catch rethrows. These are reported with the
                // incorrect-configuration status.
                resultDoc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Addresses", 3, mainEx.Message, AdaptorDataSourceTypeODBC.DATA_SOURCE_INTERNAL_NAME);
                resultDoc.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }
            // Records and configs are attached only on success. A failed export returns the error
            // message and status with dataRecords left as the document's constructor set them.
            if (success)
            {
                resultDoc.dataRecords = recordList.ToArray();
                resultDoc.configs = configs;
                resultDoc.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }
            return resultDoc;


        }

        /// <summary>
        /// Exports supplier account contacts using the same connection, status and message flow as
        /// the address export. It hands each row to getESDContactRecord instead of mapping the
        /// fields itself.
        /// </summary>
        public static ESDocumentSupplierAccountContact getSupplierAccountContacts(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport)
        {
            ESDocumentSupplierAccountContact resultDoc = new ESDocumentSupplierAccountContact(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Contacts", 5, "", AdaptorDataSourceTypeODBC.DATA_SOURCE_INTERNAL_NAME));
            List<ESDRecordContact> recordList = new List<ESDRecordContact>();
            bool success = false;
            Dictionary<string, string> configs = new Dictionary<string, string>();
            Dictionary<string, int> colIndexes = new Dictionary<string, int>();

            try
            {
                AdaptorDataSourceODBC adaptorDataSource = (AdaptorDataSourceODBC)dataExport.adaptorDataSource;
                OdbcConnection conn = new OdbcConnection(getODBCConnectionString(adaptorDataSource.dataSourceName, adaptorDataSource.dataSourceUserName, adaptorDataSource.dataSourceUserPassword));
                OdbcCommand cmd = new OdbcCommand(dataExport.builtDataQuery, conn);
                conn.Open();
                try
                {
                    OdbcDataReader rs = cmd.ExecuteReader();
                    while (rs.Read())
                    {
                        // Each open row is passed to the shared contact helper along with the
                        // number 48 and the record list by reference, so that the helper can add
                        // to this method's list. No field or null checks happen in this method.
                        getESDContactRecord(dataExport, rs, 48, ref recordList);
                    }
                    // As with addresses, the success flag is set only after the whole reader has
                    // been consumed. An exception thrown by the helper for any row sends control
                    // to the inner catch.
                    configs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
                    success = true;
                    resultDoc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Contacts", 1, dataExport.builtDataQuery, AdaptorDataSourceTypeODBC.DATA_SOURCE_INTERNAL_NAME);
                }
                catch (Exception queryEx)
                {
                    resultDoc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Contacts", 4, queryEx.Message, AdaptorDataSourceTypeODBC.DATA_SOURCE_INTERNAL_NAME);
                    resultDoc.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }
                conn.Close();
            }
            catch (Exception mainEx)
            {
                resultDoc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Contacts", 3, mainEx.Message, AdaptorDataSourceTypeODBC.DATA_SOURCE_INTERNAL_NAME);
                resultDoc.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }
            if (success)
            {
                resultDoc.dataRecords = recordList.ToArray();
                resultDoc.configs = configs;
                resultDoc.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }
            return resultDoc;
        }

        /// <summary>
        /// Looks up one supplier account enquiry record identified by recordType and keyRecordID.
        /// Only "ORDER_PURCHASE" is handled. For any other recordType, nothing in the try block
        /// runs, success stays false, and the caller gets the initial unknown-error document. The
        /// final parameter decides whether TEXT lines are folded into the order comment instead of
        /// being returned as lines.
        /// </summary>
        public static ESDocumentSupplierAccountEnquiry getSupplierAccountEnquiryRecord(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, AdaptorDataMapping dataLinesExport, string keySupplierAccountID, string recordType, string keyRecordID, string supplierAccountEnquiryPOSetTextLinesInInstructions)
        {
            // The starting message here is built with the shorter argument list, without the data
            // source name. It is only returned when nothing later replaces it, such as for an
            // unhandled recordType.
            ESDocumentSupplierAccountEnquiry resultDoc = new ESDocumentSupplierAccountEnquiry(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", 5, ""));
            bool success = false;
            Dictionary<string, string> configs = new Dictionary<string, string>();
            Dictionary<string, int> colIndexes = new Dictionary<string, int>();
            List<ESDRecordSupplierAccountEnquiryOrderPurchase> recordListPO = null;
            ESDRecordSupplierAccountEnquiryOrderPurchase recordPO = null;
            List<ESDRecordSupplierAccountEnquiryOrderPurchaseLine> recordLineListPO = null;
            ESDRecordSupplierAccountEnquiryOrderPurchaseLine recordLinePO = null;
            DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            try
            {
                if (recordType == "ORDER_PURCHASE")
                {
                    // The order header is fetched through getSupplierAccountEnquiryRecords, which
                    // receives keyRecordID URL-encoded and keySupplierAccountID still unquoted.
                    // The quoting applied to the account ID further down must stay after this
                    // call, because that quoting changes the variable.
                    ESDocumentSupplierAccountEnquiry query = getSupplierAccountEnquiryRecords(adaptor, dataExport, keySupplierAccountID, recordType, 0, 0, 0, 0, "false", "", System.Web.HttpUtility.UrlEncode(keyRecordID), "", "", "");
                    // The lines query runs only if the header lookup succeeded, returned at least
                    // one record, and the lines mapping has an ODBC data source. In every other
                    // case the header lookup's own document is returned unchanged, with its status
                    // and message and without lines.
                    if (query.resultStatus == WebResultConstants.RESULT_SUCCESS && query.orderPurchaseRecords.Length >= 1 && dataLinesExport.adaptorDataSource != null && dataLinesExport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.ODBC)
                    {
                        recordListPO = new List<ESDRecordSupplierAccountEnquiryOrderPurchase>();
                        recordLineListPO = new List<ESDRecordSupplierAccountEnquiryOrderPurchaseLine>();

                        // Only the first header record is used, even if the lookup returned
                        // several. This same object later receives the lines and the folded TEXT
                        // comments.
                        recordPO = query.orderPurchaseRecords[0];
                        recordListPO.Add(recordPO);

                        // The clause compares the lines mapping's source field for
                        // keyOrderPurchaseID with the requested ID. It is substituted into the
                        // {whereClause} placeholder of the lines query.
                        string whereClause = " AND " + dataLinesExport.getDataMappingSourceField("keyOrderPurchaseID") + " = ";
                        bool isNumberField = isDataMappingFieldANumber(dataLinesExport.exportFieldMap, "keyOrderPurchaseID", true);
                        Int64 keyRecordIDValue = 0;
                        // The ID is inserted bare only when the mapped field is numeric and the
                        // text parses as Int64. Otherwise it is quoted. For example, "1042" on a
                        // numeric field gives "= 1042".
                        if (isNumberField && Int64.TryParse(keyRecordID, out keyRecordIDValue))
                        {
                            whereClause += keyRecordID;
                        }
                        else
                        {
                            // In the quoted branch, single quotes inside the ID are doubled. For
                            // example, PO'7 becomes 'PO''7', and 1042 on a text field becomes
                            // '1042'.
                            whereClause += "'" + keyRecordID.Replace("'", "''") + "'";
                        }

                        isNumberField = isDataMappingFieldANumber(dataExport.exportFieldMap, "keySupplierAccountID", true);
                        Int64 keySupplierAccountIDValue = 0;
                        // The account ID follows the same numeric-or-quoted rule, but it
                        // overwrites the parameter itself. From here on, keySupplierAccountID
                        // already carries its quotes, for example ACC1 becomes 'ACC1', and it must
                        // not be quoted again.
                        if (!isNumberField || !Int64.TryParse(keySupplierAccountID, out keySupplierAccountIDValue))
                        {
                            keySupplierAccountID = "'" + keySupplierAccountID.Replace("'", "''") + "'";
                        }

                        // The lines query is produced by plain text replacement of four
                        // placeholders in builtDataQuery. {keyRecordID} gets the ID with its
                        // quotes doubled but not wrapped, while {whereClause} and
                        // {keySupplierAccountID} get the values prepared above. Any placeholder
                        // missing from the mapping's query is simply not used.
                        string query2 = dataLinesExport.builtDataQuery.Replace("{recordType}", recordType)
                        .Replace("{keyRecordID}", keyRecordID.Replace("'", "''"))
                        .Replace("{whereClause}", whereClause)
                        .Replace("{keySupplierAccountID}", keySupplierAccountID);

                        // Like the other methods, this cast and Open sit outside the inner try, so
                        // their failures reach the outer catch with the incorrect-configuration
                        // status.
                        AdaptorDataSourceODBC adaptorDataSource = (AdaptorDataSourceODBC)dataLinesExport.adaptorDataSource;
                        OdbcConnection conn = new OdbcConnection(getODBCConnectionString(adaptorDataSource.dataSourceName, adaptorDataSource.dataSourceUserName, adaptorDataSource.dataSourceUserPassword));
                        OdbcCommand cmd = new OdbcCommand(query2, conn);
                        conn.Open();
                        try
                        {
                            OdbcCommand cmd2 = new OdbcCommand(query2, conn);
                            // The rows are read from the command built on query2.
                            OdbcDataReader rs = cmd2.ExecuteReader();
                            while (rs.Read())
                            {
                                // A new line object is created for every row, and there is no
                                // required-key check. A row with only unmapped or null columns
                                // still yields an empty line. Text values are taken with ToString
                                // and are not trimmed.
                                recordLinePO = new ESDRecordSupplierAccountEnquiryOrderPurchaseLine();
                                if (dataLinesExport.exportFieldMap.ContainsKey("keyOrderPurchaseLineID") && !(rs[dataLinesExport.getDataMappingFieldAlias("keyOrderPurchaseLineID")] == DBNull.Value))
                                {
                                    recordLinePO.keyOrderPurchaseLineID = rs[dataLinesExport.getDataMappingFieldAlias("keyOrderPurchaseLineID")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("description") && !(rs[dataLinesExport.getDataMappingFieldAlias("description")] == DBNull.Value))
                                {
                                    recordLinePO.description = rs[dataLinesExport.getDataMappingFieldAlias("description")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("currencyCode") && !(rs[dataLinesExport.getDataMappingFieldAlias("currencyCode")] == DBNull.Value))
                                {
                                    recordLinePO.currencyCode = rs[dataLinesExport.getDataMappingFieldAlias("currencyCode")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("lineItemCode") && !(rs[dataLinesExport.getDataMappingFieldAlias("lineItemCode")] == DBNull.Value))
                                {
                                    recordLinePO.lineItemCode = rs[dataLinesExport.getDataMappingFieldAlias("lineItemCode")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("lineItemID") && !(rs[dataLinesExport.getDataMappingFieldAlias("lineItemID")] == DBNull.Value))
                                {
                                    recordLinePO.lineItemID = rs[dataLinesExport.getDataMappingFieldAlias("lineItemID")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("lineType") && !(rs[dataLinesExport.getDataMappingFieldAlias("lineType")] == DBNull.Value))
                                {
                                    recordLinePO.lineType = rs[dataLinesExport.getDataMappingFieldAlias("lineType")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("locationCode") && !(rs[dataLinesExport.getDataMappingFieldAlias("locationCode")] == DBNull.Value))
                                {
                                    recordLinePO.locationCode = rs[dataLinesExport.getDataMappingFieldAlias("locationCode")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("keyLocationID") && !(rs[dataLinesExport.getDataMappingFieldAlias("keyLocationID")] == DBNull.Value))
                                {
                                    recordLinePO.keyLocationID = rs[dataLinesExport.getDataMappingFieldAlias("keyLocationID")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("quantityBackordered") && !(rs[dataLinesExport.getDataMappingFieldAlias("quantityBackordered")] == DBNull.Value))
                                {
                                    // Quantities and prices go through Convert.ToDecimal. A value
                                    // that cannot be converted throws, which aborts the whole
                                    // enquiry through the inner catch with the
                                    // data-source-processing status.
                                    recordLinePO.quantityBackordered = Convert.ToDecimal(rs[dataLinesExport.getDataMappingFieldAlias("quantityBackordered")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("quantityDelivered") && !(rs[dataLinesExport.getDataMappingFieldAlias("quantityDelivered")] == DBNull.Value))
                                {
                                    recordLinePO.quantityDelivered = Convert.ToDecimal(rs[dataLinesExport.getDataMappingFieldAlias("quantityDelivered")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("quantityOrdered") && !(rs[dataLinesExport.getDataMappingFieldAlias("quantityOrdered")] == DBNull.Value))
                                {
                                    recordLinePO.quantityOrdered = Convert.ToDecimal(rs[dataLinesExport.getDataMappingFieldAlias("quantityOrdered")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("taxCode") && !(rs[dataLinesExport.getDataMappingFieldAlias("taxCode")] == DBNull.Value))
                                {
                                    recordLinePO.taxCode = rs[dataLinesExport.getDataMappingFieldAlias("taxCode")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("totalPriceExTax") && !(rs[dataLinesExport.getDataMappingFieldAlias("totalPriceExTax")] == DBNull.Value))
                                {
                                    recordLinePO.totalPriceExTax = Convert.ToDecimal(rs[dataLinesExport.getDataMappingFieldAlias("totalPriceExTax")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("totalPriceIncTax") && !(rs[dataLinesExport.getDataMappingFieldAlias("totalPriceIncTax")] == DBNull.Value))
                                {
                                    recordLinePO.totalPriceIncTax = Convert.ToDecimal(rs[dataLinesExport.getDataMappingFieldAlias("totalPriceIncTax")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("totalPriceTax") && !(rs[dataLinesExport.getDataMappingFieldAlias("totalPriceTax")] == DBNull.Value))
                                {
                                    recordLinePO.totalPriceTax = Convert.ToDecimal(rs[dataLinesExport.getDataMappingFieldAlias("totalPriceTax")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("unit") && !(rs[dataLinesExport.getDataMappingFieldAlias("unit")] == DBNull.Value))
                                {
                                    recordLinePO.unit = rs[dataLinesExport.getDataMappingFieldAlias("unit")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("priceExTax") && !(rs[dataLinesExport.getDataMappingFieldAlias("priceExTax")] == DBNull.Value))
                                {
                                    recordLinePO.priceExTax = Convert.ToDecimal(rs[dataLinesExport.getDataMappingFieldAlias("priceExTax")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("priceIncTax") && !(rs[dataLinesExport.getDataMappingFieldAlias("priceIncTax")] == DBNull.Value))
                                {
                                    recordLinePO.priceIncTax = Convert.ToDecimal(rs[dataLinesExport.getDataMappingFieldAlias("priceIncTax")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("priceTax") && !(rs[dataLinesExport.getDataMappingFieldAlias("priceTax")] == DBNull.Value))
                                {
                                    recordLinePO.priceTax = Convert.ToDecimal(rs[dataLinesExport.getDataMappingFieldAlias("priceTax")]);
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("language") && !(rs[dataLinesExport.getDataMappingFieldAlias("language")] == DBNull.Value))
                                {
                                    recordLinePO.language = rs[dataLinesExport.getDataMappingFieldAlias("language")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("referenceLineCode") && !(rs[dataLinesExport.getDataMappingFieldAlias("referenceLineCode")] == DBNull.Value))
                                {
                                    recordLinePO.referenceLineCode = rs[dataLinesExport.getDataMappingFieldAlias("referenceLineCode")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("referenceLineItemCode") && !(rs[dataLinesExport.getDataMappingFieldAlias("referenceLineItemCode")] == DBNull.Value))
                                {
                                    recordLinePO.referenceLineItemCode = rs[dataLinesExport.getDataMappingFieldAlias("referenceLineItemCode")].ToString();
                                }
                                if (dataLinesExport.exportFieldMap.ContainsKey("supplierItemCode") && !(rs[dataLinesExport.getDataMappingFieldAlias("supplierItemCode")] == DBNull.Value))
                                {
                                    recordLinePO.supplierItemCode = rs[dataLinesExport.getDataMappingFieldAlias("supplierItemCode")].ToString();
                                }

                                // The lineType test is case-insensitive, but the setting must be
                                // exactly "Y". When both match, the line is not returned. Its
                                // trimmed description is appended to the order comment after a
                                // space, and a null comment or description counts as empty.
                                if (recordLinePO.lineType != null && recordLinePO.lineType.ToUpper() == "TEXT" && supplierAccountEnquiryPOSetTextLinesInInstructions == "Y")
                                {
                                    // Worked example: with a null comment and TEXT descriptions
                                    // "Leave at gate " and "Call first", the comment becomes "
                                    // Leave at gate Call first", which keeps a leading space.
                                    recordPO.comment = (recordPO.comment != null ? recordPO.comment : "") + " " + (recordLinePO.description != null ? recordLinePO.description.Trim() : "");
                                }
                                else
                                {
                                    // Every non-TEXT line, and every TEXT line when folding is
                                    // off, is kept in the order the reader returned it.
                                    recordLineListPO.Add(recordLinePO);
                                }
                            }
                            // The dataFields config is generated from the header mapping's field
                            // map, not from the lines mapping.
                            configs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
                            // recordPO is the same object already stored in recordListPO.
                            // Assigning the lines here is therefore enough for them to appear in
                            // the returned orderPurchaseRecords.
                            recordPO.lines = recordLineListPO.ToArray();
                            success = true;
                            resultDoc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", 1, query2, AdaptorDataSourceTypeODBC.DATA_SOURCE_INTERNAL_NAME);
                        }
                        catch (Exception queryEx)
                        {
                            // A failure while reading or converting lines leaves success false.
                            // The document then carries this message and status, and no header
                            // record is attached.
                            resultDoc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", 4, queryEx.Message, AdaptorDataSourceTypeODBC.DATA_SOURCE_INTERNAL_NAME);
                            resultDoc.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        }
                        conn.Close();
                    }
                    else
                    {
                        return query;
                    }
                }
            }
            catch (Exception exMain)
            {
                // Catches failures from the header lookup, from building the clauses, and from the
                // lines connection setup, and reports them with the incorrect-configuration
                // status.
                resultDoc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", 2, exMain.Message, AdaptorDataSourceTypeODBC.DATA_SOURCE_INTERNAL_NAME);
                resultDoc.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }
            if (success)
            {
                // Success is only ever set inside the lines branch, where recordListPO holds
                // exactly the one header record, so totalDataRecords comes out as 1.
                if (recordType == "ORDER_PURCHASE")
                {
                    if (recordListPO != null)
                    {
                        resultDoc.orderPurchaseRecords = recordListPO.ToArray();
                        resultDoc.totalDataRecords = resultDoc.orderPurchaseRecords.Length;
                    }
                }
                resultDoc.configs = configs;
                resultDoc.resultStatus = WebResultConstants.RESULT_SUCCESS;
                // This replaces the message set after the lines read, so the success message
                // carries the header mapping's builtDataQuery text.
                resultDoc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Enquiry", 1, dataExport.builtDataQuery, AdaptorDataSourceTypeODBC.DATA_SOURCE_INTERNAL_NAME);
            }
            return resultDoc;
        }
    }
}
