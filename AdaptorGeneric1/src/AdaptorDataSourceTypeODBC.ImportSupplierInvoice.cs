/*
 * Writes one supplier invoice record and everything under it into an ODBC data source over a
 * single connection, and returns an ESDocument whose status is success only when every attempted
 * insert reported exactly one affected row. The header row is inserted first. The database ID read
 * back after it is stored on the record and sent as the parent key by each later section, which
 * run in a fixed order: lines, text lines, line taxes, line attribute profiles, line attributes,
 * surcharges, surcharge taxes, payments. A child section runs only when its mapping targets the
 * same ODBC data source as the header. That way all statements share one connection and, when the
 * data source asks for it, one transaction that is committed or rolled back at the end. Each
 * insert pairs record values with column positions from the mapping's field map and hands them to
 * setOrderedInsertPrepareStatementField.
 */
using System;
using System.Collections.Generic;

using System.Data.Odbc;

using ConnectorLibrary;
using EcommerceStandardsDocuments;

namespace AdaptorGeneric1
{
    public partial class AdaptorDataSourceTypeODBC
    {
        //
        // IMPORT Supplier Invoice
        //
        public static ESDocument importSupplierInvoice(AdaptorGeneric1 adaptor, 
                                                        ESDRecordSupplierInvoice esRecordSupplierInvoice, 
                                                        AdaptorDataMapping supplierInvoiceImport,
                                                        AdaptorDataMapping supplierInvoiceImportLine, 
                                                        AdaptorDataMapping supplierInvoiceImportLineText,
                                                        AdaptorDataMapping supplierInvoiceImportLineTax, 
                                                        AdaptorDataMapping supplierInvoiceImportLineAttribute, 
                                                        AdaptorDataMapping supplierInvoiceImportLineAttributeProfile,
                                                        AdaptorDataMapping supplierInvoiceImportPayment,
                                                        AdaptorDataMapping supplierInvoiceImportSurcharge,
                                                        AdaptorDataMapping supplierInvoiceImportSurchargeTax
                                                       )
        {
            // Create the result document
            ESDocument esDResult = new ESDocument(WebResultConstants.RESULT_ERROR_UNKNOWN, 
                                                  Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME,
                                                                               adaptor.CONNECTOR_EXTERNAL_NAME,
                                                                               "Supplier Invoice", 
                                                                               105, "",
                                                                               DATA_SOURCE_INTERNAL_NAME
                                                                              )
                                                 );

            // Decide if successful
            bool transactionResult = false;
            // Any insert that does not report exactly one affected row clears this flag. Every
            // later section checks it before starting, and so does the success check at the end of
            // the inner try. transactionResult, declared just above, turns true only after all
            // sections have run with this flag still set. So a failed insert with no exception
            // still leads to a rollback (when transactions are on) and to a non-success status.
            bool continueDataImport = true;

            // CREATE the DATABASE CONNECTION
            try
            {
                // Left unassigned here. Each section replaces it with a fresh command bound to the
                // same connection and, when enabled, the same transaction. Within a section the
                // one command is reused for every row and for the ID lookups that follow each
                // insert.
                OdbcCommand odbcCommand;

                // Starts as an empty string because the inner catch appends it to the error
                // message. A variable assigned only inside the try would not be definitely
                // assigned in that catch, and the code would not compile. From then on it holds
                // the last insert text built, never an ID lookup query. So when an ID lookup
                // throws, the reported query is the insert that ran just before it.
                string builtDataQuery = "";

                // The header mapping's data source ID is the reference every child section
                // compares against. A child mapping that points at any other data source is
                // skipped without an error, and the import can still end as success without those
                // rows. If supplierInvoiceImport or its adaptorDataSource is null, the exception
                // raised here goes to the outer catch and is reported with code 102.
                int adaptorDataSourceID = supplierInvoiceImport.adaptorDataSource.adaptorDataSourceID;

                // Open the database connection
                AdaptorDataSourceODBC supplierInvoiceDataSourceImport = (AdaptorDataSourceODBC)supplierInvoiceImport.adaptorDataSource;
                // The header data source must be an AdaptorDataSourceODBC; any other type fails
                // the cast just above and lands in the outer catch. Its
                // writeDataWithPreparedStatements setting is read once and passed unchanged to
                // every setOrderedInsertPrepareStatementField call in this method. So the header's
                // setting governs every section, which fits the rule that child sections only run
                // against this same data source.
                bool writeDataWithPreparedStatements = supplierInvoiceDataSourceImport.writeDataWithPreparedStatements;

                // The connection string comes only from the header data source's name, user name
                // and password. Child mappings never supply their own credentials, which holds
                // together because a child section only runs when its data source ID equals the
                // header's.
                string dataSourceConnectionString = getODBCConnectionString(supplierInvoiceDataSourceImport.dataSourceName,
                                                                            supplierInvoiceDataSourceImport.dataSourceUserName,
                                                                            supplierInvoiceDataSourceImport.dataSourceUserPassword);
                // One connection serves the whole import. Every command created below is bound to
                // it, so all header and child rows are written in a single session.
                OdbcConnection customerLinkerDBConnection = new OdbcConnection(dataSourceConnectionString);
                // If opening fails, control jumps to the outer catch. No transaction has begun and
                // nothing has been written. The result then carries code 102 with the driver's
                // message and status RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION.
                customerLinkerDBConnection.Open();

                // Check for transaction
                OdbcTransaction dbTransaction = null;
                // Only data sources flagged writeDataWithTransactions get a transaction. Otherwise
                // dbTransaction stays null and each statement stands alone, so rows written before
                // a failed insert or an exception stay in the database after this method returns.
                if (supplierInvoiceDataSourceImport.writeDataWithTransactions)
                {
                    // The transaction begins before any command is created. That lets the commit
                    // or rollback at the end cover the header and every child row as one unit.
                    dbTransaction = customerLinkerDBConnection.BeginTransaction();
                }

                // Wraps every insert and ID lookup. Any exception in here is reported with code 3
                // plus the last built insert text. transactionResult stays false in that case, so
                // the step after this try rolls the transaction back when one exists.
                try
                {
                    // Get the primary header table
                    odbcCommand = new OdbcCommand();
                    // Each command is bound explicitly to the shared connection. A new OdbcCommand
                    // has no connection of its own, and executing it unbound would throw.
                    odbcCommand.Connection = customerLinkerDBConnection;
                    if (supplierInvoiceDataSourceImport.writeDataWithTransactions)
                    {
                        // With a local transaction pending on the connection, ADO.NET providers
                        // reject commands whose Transaction property is not set to it. That is why
                        // every section repeats this assignment on its own fresh command.
                        odbcCommand.Transaction = dbTransaction;
                    }

                    // Build the import supplier primary header data query
                    builtDataQuery = supplierInvoiceImport.builtDataQuery;
                    // Each entry pairs a position from getFieldMappingPos for the named field in
                    // the header field map with a DataMappingImportField carrying the same name
                    // and the record's value. Every header field is added whether or not the
                    // mapping uses it. Deciding what reaches the statement is left to
                    // setOrderedInsertPrepareStatementField, which receives this list together
                    // with the field map.
                    List<KeyValuePair<int, DataMappingImportField>> preparedDataValueParameters = new List<KeyValuePair<int, DataMappingImportField>>();
                    // The record's own internalID goes into the header insert as it arrived.
                    // Unlike the child records, the header's internalID is never overwritten by
                    // this method.
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "internalID"), 
                        new DataMappingImportField("internalID", esRecordSupplierInvoice.internalID)));
                    // Purchase order code and number are copied from the record unchanged. The
                    // header insert links to the purchase order only through whatever these values
                    // hold.
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "purchaseOrderCode"), 
                        new DataMappingImportField("purchaseOrderCode", esRecordSupplierInvoice.purchaseOrderCode)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "purchaseOrderNumber"), 
                        new DataMappingImportField("purchaseOrderNumber", esRecordSupplierInvoice.purchaseOrderNumber)));
                    // Supplier account key, code and name are sent as three separate fields. The
                    // mapping decides which of them reach a column; no lookup or check against
                    // existing accounts happens here.
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "keySupplierAccountID"), 
                        new DataMappingImportField("keySupplierAccountID", esRecordSupplierInvoice.keySupplierAccountID)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "supplierAccountCode"), 
                        new DataMappingImportField("supplierAccountCode", esRecordSupplierInvoice.supplierAccountCode)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "supplierAccountName"), 
                        new DataMappingImportField("supplierAccountName", esRecordSupplierInvoice.supplierAccountName)));
                    // All header dates (sent, processed, dispatched, received, modified, created,
                    // fully paid) are passed as held on the record. This method does no parsing or
                    // time zone conversion, so any formatting is left to the value types and the
                    // helper.
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "sentDate"), 
                        new DataMappingImportField("sentDate", esRecordSupplierInvoice.sentDate)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "processedDate"), 
                        new DataMappingImportField("processedDate", esRecordSupplierInvoice.processedDate)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "dispatchedDate"), 
                        new DataMappingImportField("dispatchedDate", esRecordSupplierInvoice.dispatchedDate)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "receivedDate"), 
                        new DataMappingImportField("receivedDate", esRecordSupplierInvoice.receivedDate)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "modifiedDate"), 
                        new DataMappingImportField("modifiedDate", esRecordSupplierInvoice.modifiedDate)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "createdDate"), 
                        new DataMappingImportField("createdDate", esRecordSupplierInvoice.createdDate)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "fullyPaidDate"), 
                        new DataMappingImportField("fullyPaidDate", esRecordSupplierInvoice.fullyPaidDate)));
                    // The e-commerce user ID, user name and system ID fields are forwarded
                    // verbatim from the record, like the purchaser fields that follow.
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "eCommerceUserID"), 
                        new DataMappingImportField("eCommerceUserID", esRecordSupplierInvoice.eCommerceUserID)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "eCommerceUserName"), 
                        new DataMappingImportField("eCommerceUserName", esRecordSupplierInvoice.eCommerceUserName)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "eCommerceSystemID"), 
                        new DataMappingImportField("eCommerceSystemID", esRecordSupplierInvoice.eCommerceSystemID)));
                    // Purchaser key, code, name and individual are forwarded as separate fields.
                    // The mapping may use any subset of them.
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "keyPurchaserID"), 
                        new DataMappingImportField("keyPurchaserID", esRecordSupplierInvoice.keyPurchaserID)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "purchaserCode"), 
                        new DataMappingImportField("purchaserCode", esRecordSupplierInvoice.purchaserCode)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "purchaserName"), 
                        new DataMappingImportField("purchaserName", esRecordSupplierInvoice.purchaserName)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "purchaserIndividual"), 
                        new DataMappingImportField("purchaserIndividual", esRecordSupplierInvoice.purchaserIndividual)));
                    // The supplier entity, person name and organisation name fields describe the
                    // supplier side of the invoice and are forwarded unchanged.
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "supplierEntity"), 
                        new DataMappingImportField("supplierEntity", esRecordSupplierInvoice.supplierEntity)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "supplierPersonName"), 
                        new DataMappingImportField("supplierPersonName", esRecordSupplierInvoice.supplierPersonName)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "supplierOrgName"), 
                        new DataMappingImportField("supplierOrgName", esRecordSupplierInvoice.supplierOrgName)));
                    // Only the first element of the supplierAuthorityNumbers array is sent, and an
                    // empty array gives an empty string. For example, ["A1", "B2"] sends "A1". A
                    // null array throws here, which the inner catch turns into a code 3 error and,
                    // with transactions on, a rollback.
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "supplierAuthorityNumbers"), 
                        new DataMappingImportField("supplierAuthorityNumbers", esRecordSupplierInvoice.supplierAuthorityNumbers.Length > 0 ? esRecordSupplierInvoice.supplierAuthorityNumbers[0] : "")));
                    // The labels array is read the same way, independently of the numbers array.
                    // If the numbers array has two entries and the labels array none, the numbers
                    // field gets the first number and the labels field gets an empty string.
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "supplierAuthorityNumberLabels"), 
                        new DataMappingImportField("supplierAuthorityNumberLabels", esRecordSupplierInvoice.supplierAuthorityNumberLabels.Length > 0 ? esRecordSupplierInvoice.supplierAuthorityNumberLabels[0] : "")));
                    // The first authority number type is converted with ToString before sending,
                    // so a non-string element becomes its text form. An empty array again gives an
                    // empty string.
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "supplierAuthorityNumberTypes"), 
                        new DataMappingImportField("supplierAuthorityNumberTypes", esRecordSupplierInvoice.supplierAuthorityNumberTypes.Length > 0 ? esRecordSupplierInvoice.supplierAuthorityNumberTypes[0].ToString() : "")));
                    // The currency code is passed through as a plain value; nothing here checks it
                    // against any currency list.
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "currencyISOCode"), 
                        new DataMappingImportField("currencyISOCode", esRecordSupplierInvoice.currencyISOCode)));
                    // The header carries one payment status, method, proprietary code, receipt and
                    // amount of its own. These are separate from the payments collection, which
                    // the payment section near the end writes to its own table.
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "paymentStatus"), 
                        new DataMappingImportField("paymentStatus", esRecordSupplierInvoice.paymentStatus)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "paymentMethod"), 
                        new DataMappingImportField("paymentMethod", esRecordSupplierInvoice.paymentMethod)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "paymentProprietaryCode"), 
                        new DataMappingImportField("paymentProprietaryCode", esRecordSupplierInvoice.paymentProprietaryCode)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "paymentReceipt"), 
                        new DataMappingImportField("paymentReceipt", esRecordSupplierInvoice.paymentReceipt)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "paymentAmount"), 
                        new DataMappingImportField("paymentAmount", esRecordSupplierInvoice.paymentAmount)));
                    // The sales order number and the purchaser and seller system fields are copied
                    // straight from the record.
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "salesOrderNumber"), 
                        new DataMappingImportField("salesOrderNumber", esRecordSupplierInvoice.salesOrderNumber)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "purchaserSystemID"), 
                        new DataMappingImportField("purchaserSystemID", esRecordSupplierInvoice.purchaserSystemID)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "purchaserSystemName"), 
                        new DataMappingImportField("purchaserSystemName", esRecordSupplierInvoice.purchaserSystemName)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "purchaserSystemCode"), 
                        new DataMappingImportField("purchaserSystemCode", esRecordSupplierInvoice.purchaserSystemCode)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "sellerSystemID"), 
                        new DataMappingImportField("sellerSystemID", esRecordSupplierInvoice.sellerSystemID)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "sellerSystemName"), 
                        new DataMappingImportField("sellerSystemName", esRecordSupplierInvoice.sellerSystemName)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "sellerSystemCode"), 
                        new DataMappingImportField("sellerSystemCode", esRecordSupplierInvoice.sellerSystemCode)));
                    // The delivery block (description, contact, organisation, email, phone, fax,
                    // three address lines, postcode, region, country name and both ISO country
                    // codes) is forwarded field by field. Both the two-letter and the three-letter
                    // code are sent, and neither is derived from the other here.
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "deliveryDescription"), 
                        new DataMappingImportField("deliveryDescription", esRecordSupplierInvoice.deliveryDescription)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "deliveryContact"), 
                        new DataMappingImportField("deliveryContact", esRecordSupplierInvoice.deliveryContact)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "deliveryOrgName"), 
                        new DataMappingImportField("deliveryOrgName", esRecordSupplierInvoice.deliveryOrgName)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "deliveryEmail"), 
                        new DataMappingImportField("deliveryEmail", esRecordSupplierInvoice.deliveryEmail)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "deliveryPhone"),
                        new DataMappingImportField("deliveryPhone", esRecordSupplierInvoice.deliveryPhone)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "deliveryFax"), 
                        new DataMappingImportField("deliveryFax", esRecordSupplierInvoice.deliveryFax)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "deliveryAddress1"), 
                        new DataMappingImportField("deliveryAddress1", esRecordSupplierInvoice.deliveryAddress1)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "deliveryAddress2"), 
                        new DataMappingImportField("deliveryAddress2", esRecordSupplierInvoice.deliveryAddress2)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "deliveryAddress3"), 
                        new DataMappingImportField("deliveryAddress3", esRecordSupplierInvoice.deliveryAddress3)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "deliveryPostcode"), 
                        new DataMappingImportField("deliveryPostcode", esRecordSupplierInvoice.deliveryPostcode)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "deliveryRegionName"), 
                        new DataMappingImportField("deliveryRegionName", esRecordSupplierInvoice.deliveryRegionName)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "deliveryCountryName"), 
                        new DataMappingImportField("deliveryCountryName", esRecordSupplierInvoice.deliveryCountryName)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "deliveryCountryCodeISO2"), 
                        new DataMappingImportField("deliveryCountryCodeISO2", esRecordSupplierInvoice.deliveryCountryCodeISO2)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "deliveryCountryCodeISO3"), 
                        new DataMappingImportField("deliveryCountryCodeISO3", esRecordSupplierInvoice.deliveryCountryCodeISO3)));
                    // The delivery purchase order code is sent alongside the delivery address
                    // fields, as a field of its own.
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "deliveryPurchaseOrderCode"),
                        new DataMappingImportField("deliveryPurchaseOrderCode", esRecordSupplierInvoice.deliveryPurchaseOrderCode)));
                    // The billing block mirrors the delivery block field for field. Each value
                    // comes only from the billing properties, never from the delivery ones.
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "billingDescription"), 
                        new DataMappingImportField("billingDescription", esRecordSupplierInvoice.billingDescription)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "billingContact"), 
                        new DataMappingImportField("billingContact", esRecordSupplierInvoice.billingContact)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "billingOrgName"), 
                        new DataMappingImportField("billingOrgName", esRecordSupplierInvoice.billingOrgName)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "billingEmail"), 
                        new DataMappingImportField("billingEmail", esRecordSupplierInvoice.billingEmail)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "billingPhone"), 
                        new DataMappingImportField("billingPhone", esRecordSupplierInvoice.billingPhone)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "billingFax"), 
                        new DataMappingImportField("billingFax", esRecordSupplierInvoice.billingFax)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "billingAddress1"), 
                        new DataMappingImportField("billingAddress1", esRecordSupplierInvoice.billingAddress1)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "billingAddress2"), 
                        new DataMappingImportField("billingAddress2", esRecordSupplierInvoice.billingAddress2)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "billingAddress3"), 
                        new DataMappingImportField("billingAddress3", esRecordSupplierInvoice.billingAddress3)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "billingPostcode"), 
                        new DataMappingImportField("billingPostcode", esRecordSupplierInvoice.billingPostcode)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "billingRegionName"), 
                        new DataMappingImportField("billingRegionName", esRecordSupplierInvoice.billingRegionName)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "billingCountryName"), 
                        new DataMappingImportField("billingCountryName", esRecordSupplierInvoice.billingCountryName)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "billingCountryCodeISO2"), 
                        new DataMappingImportField("billingCountryCodeISO2", esRecordSupplierInvoice.billingCountryCodeISO2)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "billingCountryCodeISO3"), 
                        new DataMappingImportField("billingCountryCodeISO3", esRecordSupplierInvoice.billingCountryCodeISO3)));
                    // A single email field on the header, separate from the delivery and billing
                    // emails.
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "email"), 
                        new DataMappingImportField("email", esRecordSupplierInvoice.email)));
                    // Header totals (lines, products, labour, downloads, prices, tax, weight,
                    // volume) are the values held on the record. They are not recomputed from the
                    // line or surcharge collections here, so a mismatch between totals and lines
                    // is written as received.
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "totalLines"), 
                        new DataMappingImportField("totalLines", esRecordSupplierInvoice.totalLines)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "totalProducts"), 
                        new DataMappingImportField("totalProducts", esRecordSupplierInvoice.totalProducts)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "totalLabour"), 
                        new DataMappingImportField("totalLabour", esRecordSupplierInvoice.totalLabour)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "totalDownloads"), 
                        new DataMappingImportField("totalDownloads", esRecordSupplierInvoice.totalDownloads)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "totalPriceExTax"), 
                        new DataMappingImportField("totalPriceExTax", esRecordSupplierInvoice.totalPriceExTax)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "totalPriceIncTax"), 
                        new DataMappingImportField("totalPriceIncTax", esRecordSupplierInvoice.totalPriceIncTax)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "totalTax"), 
                        new DataMappingImportField("totalTax", esRecordSupplierInvoice.totalTax)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "totalWeight"), 
                        new DataMappingImportField("totalWeight", esRecordSupplierInvoice.totalWeight)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "totalVolume"), 
                        new DataMappingImportField("totalVolume", esRecordSupplierInvoice.totalVolume)));
                    // Surcharge totals on the header are likewise copied as given, apart from the
                    // surcharge rows the surcharge section inserts later.
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "totalSurchargeItems"), 
                        new DataMappingImportField("totalSurchargeItems", esRecordSupplierInvoice.totalSurchargeItems)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "totalSurchargeExTax"), 
                        new DataMappingImportField("totalSurchargeExTax", esRecordSupplierInvoice.totalSurchargeExTax)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "totalSurchargeIncTax"), 
                        new DataMappingImportField("totalSurchargeIncTax", esRecordSupplierInvoice.totalSurchargeIncTax)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "totalSurchargeTax"), 
                        new DataMappingImportField("totalSurchargeTax", esRecordSupplierInvoice.totalSurchargeTax)));
                    // Undiscounted totals are sent next to the discounted ones. No relation
                    // between the two is checked.
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "totalPriceUndiscountedExTax"), 
                        new DataMappingImportField("totalPriceUndiscountedExTax", esRecordSupplierInvoice.totalPriceUndiscountedExTax)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "totalPriceUndiscountedIncTax"), 
                        new DataMappingImportField("totalPriceUndiscountedIncTax", esRecordSupplierInvoice.totalPriceUndiscountedIncTax)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "totalPriceUndiscountedTax"), 
                        new DataMappingImportField("totalPriceUndiscountedTax", esRecordSupplierInvoice.totalPriceUndiscountedTax)));
                    // Instructions and the freight carrier fields (code, name, system reference,
                    // consignment, tracking, service, account) are forwarded unchanged.
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "instructions"), 
                        new DataMappingImportField("instructions", esRecordSupplierInvoice.instructions)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "freightCarrierCode"), 
                        new DataMappingImportField("freightCarrierCode", esRecordSupplierInvoice.freightCarrierCode)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "freightCarrierName"), 
                        new DataMappingImportField("freightCarrierName", esRecordSupplierInvoice.freightCarrierName)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "freightSystemRefCode"),
                        new DataMappingImportField("freightSystemRefCode", esRecordSupplierInvoice.freightSystemRefCode)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "freightCarrierConsignCode"), 
                        new DataMappingImportField("freightCarrierConsignCode", esRecordSupplierInvoice.freightCarrierConsignCode)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "freightCarrierTrackingCode"), 
                        new DataMappingImportField("freightCarrierTrackingCode", esRecordSupplierInvoice.freightCarrierTrackingCode)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "freightCarrierServiceCode"), 
                        new DataMappingImportField("freightCarrierServiceCode", esRecordSupplierInvoice.freightCarrierServiceCode)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "freightCarrierAccountCode"), 
                        new DataMappingImportField("freightCarrierAccountCode", esRecordSupplierInvoice.freightCarrierAccountCode)));
                    // The dropship flag is passed as the record holds it. How it reaches the
                    // database is up to the DataMappingImportField value and the helper.
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "isDropship"), 
                        new DataMappingImportField("isDropship", esRecordSupplierInvoice.isDropship)));
                    // Location key, code and name, the multi-location flag, and the external
                    // location key, code and name are all sent. The external ones are separate
                    // values, not derived from the internal ones.
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "keyLocationID"), 
                        new DataMappingImportField("keyLocationID", esRecordSupplierInvoice.keyLocationID)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "locationCode"), 
                        new DataMappingImportField("locationCode", esRecordSupplierInvoice.locationCode)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "locationName"), 
                        new DataMappingImportField("locationName", esRecordSupplierInvoice.locationName)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "isMultiLocation"), 
                        new DataMappingImportField("isMultiLocation", esRecordSupplierInvoice.isMultiLocation)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "externalKeyLocationID"), 
                        new DataMappingImportField("externalKeyLocationID", esRecordSupplierInvoice.externalKeyLocationID)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "externalLocationCode"), 
                        new DataMappingImportField("externalLocationCode", esRecordSupplierInvoice.externalLocationCode)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "externalLocationName"), 
                        new DataMappingImportField("externalLocationName", esRecordSupplierInvoice.externalLocationName)));
                    // The shipping method and account discount rate come next. The rate is
                    // forwarded without any range check.
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "shippingMethod"), 
                        new DataMappingImportField("shippingMethod", esRecordSupplierInvoice.shippingMethod)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "accountDiscountRate"), 
                        new DataMappingImportField("accountDiscountRate", esRecordSupplierInvoice.accountDiscountRate)));
                    // The products-delivered flag and the measure codes for total volume and total
                    // weight accompany the totals sent above.
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "isProductsDelivered"), 
                        new DataMappingImportField("isProductsDelivered", esRecordSupplierInvoice.isProductsDelivered)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "totalVolumeMeasureCode"), 
                        new DataMappingImportField("totalVolumeMeasureCode", esRecordSupplierInvoice.totalVolumeMeasureCode)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "totalWeightMeasureCode"), 
                        new DataMappingImportField("totalWeightMeasureCode", esRecordSupplierInvoice.totalWeightMeasureCode)));
                    // The payment type key and the sales order code are forwarded from the record.
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "keyPaymentTypeID"), 
                        new DataMappingImportField("keyPaymentTypeID", esRecordSupplierInvoice.keyPaymentTypeID)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "salesOrderCode"), 
                        new DataMappingImportField("salesOrderCode", esRecordSupplierInvoice.salesOrderCode)));
                    // The purchase order key is forwarded from the record.
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "keyPurchaseOrderID"), 
                        new DataMappingImportField("keyPurchaseOrderID", esRecordSupplierInvoice.keyPurchaseOrderID)));
                    // The header insert uses the keySupplierInvoiceID the record arrived with.
                    // Only after the insert, if an ID lookup query is configured, is it replaced
                    // by the value read back. Only the child sections ever send the new value.
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "keySupplierInvoiceID"), 
                        new DataMappingImportField("keySupplierInvoiceID", esRecordSupplierInvoice.keySupplierInvoiceID)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "paymentDueDate"), 
                        new DataMappingImportField("paymentDueDate", esRecordSupplierInvoice.paymentDueDate)));
                    // The supplier's customer invoice code and number, then the supplier invoice
                    // code and number, are the last header fields added. Positions come from the
                    // field map, so their place in this list does not fix their place in the
                    // statement.
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "supplierCustomerInvoiceCode"), 
                        new DataMappingImportField("supplierCustomerInvoiceCode", esRecordSupplierInvoice.supplierCustomerInvoiceCode)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "supplierCustomerInvoiceNumber"), 
                        new DataMappingImportField("supplierCustomerInvoiceNumber", esRecordSupplierInvoice.supplierCustomerInvoiceNumber)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "supplierInvoiceCode"), 
                        new DataMappingImportField("supplierInvoiceCode", esRecordSupplierInvoice.supplierInvoiceCode)));
                    preparedDataValueParameters.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(supplierInvoiceImport.exportFieldMap, "supplierInvoiceNumber"), 
                        new DataMappingImportField("supplierInvoiceNumber", esRecordSupplierInvoice.supplierInvoiceNumber)));
                    // Receives the command, the header field map, the collected values, the
                    // prepared-statement flag and the query by reference. What runs next is
                    // whatever text the helper leaves in builtDataQuery, together with whatever it
                    // leaves on the command.
                    setOrderedInsertPrepareStatementField(odbcCommand, supplierInvoiceImport.exportFieldMap, preparedDataValueParameters, writeDataWithPreparedStatements, ref builtDataQuery);

                    // Called with code 108 and the query about to run. Its return value is
                    // discarded here, while the catch blocks store theirs, so this call does not
                    // change the message in esDResult.
                    Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Invoice", 
                                                 108, builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                    // CommandText must be set from the helper's output before Prepare. The helper
                    // may have rewritten builtDataQuery through the ref argument.
                    odbcCommand.CommandText = builtDataQuery;
                    // Prepare is called whether or not writeDataWithPreparedStatements is set.
                    // Every insert and ID lookup in this method follows the same set-text,
                    // prepare, execute order.
                    odbcCommand.Prepare();

                    // ExecuteNonQuery returns the number of rows the insert affected. That count,
                    // not an exception, decides whether the import continues.
                    int executeNonQueryResult = odbcCommand.ExecuteNonQuery();
                    // Exactly one row counts as success. Zero rows, or more than one, clears
                    // continueDataImport without any exception. The message then stays the initial
                    // code 105 text, and the status stays RESULT_ERROR_UNKNOWN.
                    if (executeNonQueryResult == 1)
                    {
                        // Get the id of the record
                        if (!String.IsNullOrWhiteSpace(supplierInvoiceImport.buildDataQuerySelectRecordIDQuery))
                        {
                            // The ID lookup is optional: a null, empty or whitespace-only query
                            // skips it. keySupplierInvoiceID then keeps its incoming value, and
                            // every child row is linked with that value.
                            Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Invoice", 
                                                         108, supplierInvoiceImport.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);
                            // Reusing the same command keeps the lookup on the same connection
                            // and, when enabled, inside the same transaction as the insert just
                            // executed.
                            odbcCommand.CommandText = supplierInvoiceImport.buildDataQuerySelectRecordIDQuery;
                            odbcCommand.Prepare();

                            // The lookup is run as a reader because it returns a value rather than
                            // a row count.
                            OdbcDataReader orderImportResultReader = odbcCommand.ExecuteReader();
                            // Only the first row is read, and from it only column 0. Extra rows or
                            // columns are ignored. If there is no row at all, the key keeps its
                            // previous value and no error is raised.
                            if (orderImportResultReader.Read())
                            {
                                // The value is stored as text whatever the column type: an integer
                                // ID of 42 becomes "42". A database NULL comes back as DBNull,
                                // whose ToString is an empty string, so child rows would then be
                                // sent an empty parent key.
                                esRecordSupplierInvoice.keySupplierInvoiceID = orderImportResultReader[0].ToString();
                            }
                            // The reader is closed before anything else runs on the connection.
                            // ADO.NET does not let a connection run another command while a data
                            // reader on it is still open.
                            orderImportResultReader.Close();
                        }
                    }
                    else
                    {
                        // A header insert that did not affect exactly one row stops the import.
                        // None of the child sections below runs, transactionResult never becomes
                        // true, and with transactions on the final step rolls everything back.
                        continueDataImport = false;
                    } 


                    //
                    // Import the lines
                    //
                    if (continueDataImport        
                        && supplierInvoiceImportLine != null 
                        && supplierInvoiceImportLine.adaptorDataSource != null
                        && supplierInvoiceImportLine.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.ODBC 
                        && supplierInvoiceImportLine.adaptorDataSource.adaptorDataSourceID == adaptorDataSourceID)
                    {
                        // Import the invoice lines
                        odbcCommand = new OdbcCommand();
                        // A fresh command for the line section, bound to the same connection so
                        // the lines join the header's session and transaction.
                        odbcCommand.Connection = customerLinkerDBConnection;
                        if (supplierInvoiceDataSourceImport.writeDataWithTransactions)
                        {
                            // Each section's command must be enlisted again. The previous
                            // section's command carried the transaction, but this new one does not
                            // until it is assigned here.
                            odbcCommand.Transaction = dbTransaction;
                        }

                        // Counts every line in the collection, text lines included. The same
                        // counting rule is repeated by each later line-based section so their line
                        // numbers agree.
                        int lineCount = 0;
                        // The lines are walked in collection order. An empty collection inserts
                        // nothing and leaves continueDataImport untouched. A null collection
                        // throws, which the inner catch reports.
                        foreach (ESDRecordSupplierInvoiceLine esRInvoiceLine in esRecordSupplierInvoice.lines)
                        {
                            // Incremented before the text-line check just below. Text lines
                            // therefore use up a number even though this section skips them. The
                            // check compares the upper-cased lineType with "TEXT", so "text" and
                            // "Text" are skipped too, and a null lineType throws into the inner
                            // catch.
                            lineCount++;

                            // Skip text lines
                            if (esRInvoiceLine.lineType.ToUpper() != "TEXT")
                            {
                                // Build the import Invoice line data query
                                builtDataQuery = supplierInvoiceImportLine.builtDataQuery;
                                // Each line gets a new value list, so no field from the previous
                                // line can carry over into this row's parameters.
                                preparedDataValueParameters = new List<KeyValuePair<int, DataMappingImportField>>();
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "lineNumber"), 
                                    new DataMappingImportField("lineNumber", lineCount)));
                                // Links the line to its header using the key set after the header
                                // insert, either the ID read back or, when no lookup is
                                // configured, the incoming value.
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "keySupplierInvoiceID"), 
                                    new DataMappingImportField("keySupplierInvoiceID", esRecordSupplierInvoice.keySupplierInvoiceID)));
                                // lineType is sent exactly as it arrived; the upper-casing above
                                // is used only for the comparison.
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "lineType"), 
                                    new DataMappingImportField("lineType", esRInvoiceLine.lineType)));
                                // Line-level location code, name and key are forwarded separately
                                // from the header's location fields.
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "locationCode"), 
                                    new DataMappingImportField("locationCode", esRInvoiceLine.locationCode)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "locationName"), 
                                    new DataMappingImportField("locationName", esRInvoiceLine.locationName)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "keyLocationID"), 
                                    new DataMappingImportField("keyLocationID", esRInvoiceLine.keyLocationID)));
                                // The UNSPSC and language fields are copied from the line as
                                // given.
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "UNSPSC"), 
                                    new DataMappingImportField("UNSPSC", esRInvoiceLine.UNSPSC)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "language"), 
                                    new DataMappingImportField("language", esRInvoiceLine.language)));
                                // All four quantities (invoiced, backordered, delivered, ordered)
                                // are sent as held on the line. Nothing here checks that they add
                                // up.
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "quantityInvoiced"), 
                                    new DataMappingImportField("quantityInvoiced", esRInvoiceLine.quantityInvoiced)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "quantityBackordered"), 
                                    new DataMappingImportField("quantityBackordered", esRInvoiceLine.quantityBackordered)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "quantityDelivered"), 
                                    new DataMappingImportField("quantityDelivered", esRInvoiceLine.quantityDelivered)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "quantityOrdered"), 
                                    new DataMappingImportField("quantityOrdered", esRInvoiceLine.quantityOrdered)));
                                // Unit prices ex tax, inc tax and tax, with their undiscounted
                                // forms, are forwarded without being recalculated from each other.
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "priceExTax"), 
                                    new DataMappingImportField("priceExTax", esRInvoiceLine.priceExTax)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "priceIncTax"), 
                                    new DataMappingImportField("priceIncTax", esRInvoiceLine.priceIncTax)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "priceTax"), 
                                    new DataMappingImportField("priceTax", esRInvoiceLine.priceTax)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "priceUndiscountedExTax"), 
                                    new DataMappingImportField("priceUndiscountedExTax", esRInvoiceLine.priceUndiscountedExTax)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "priceUndiscountedIncTax"), 
                                    new DataMappingImportField("priceUndiscountedIncTax", esRInvoiceLine.priceUndiscountedIncTax)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "priceUndiscountedTax"), 
                                    new DataMappingImportField("priceUndiscountedTax", esRInvoiceLine.priceUndiscountedTax)));
                                // Line totals and undiscounted totals come straight from the line.
                                // They are not derived here from unit price times quantity.
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "priceTotalExTax"), 
                                    new DataMappingImportField("priceTotalExTax", esRInvoiceLine.priceTotalExTax)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "priceTotalIncTax"), 
                                    new DataMappingImportField("priceTotalIncTax", esRInvoiceLine.priceTotalIncTax)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "priceTotalTax"), 
                                    new DataMappingImportField("priceTotalTax", esRInvoiceLine.priceTotalTax)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "priceTotalUndiscountedExTax"), 
                                    new DataMappingImportField("priceTotalUndiscountedExTax", esRInvoiceLine.priceTotalUndiscountedExTax)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "priceTotalUndiscountedIncTax"), 
                                    new DataMappingImportField("priceTotalUndiscountedIncTax", esRInvoiceLine.priceTotalUndiscountedIncTax)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "priceTotalUndiscountedTax"), 
                                    new DataMappingImportField("priceTotalUndiscountedTax", esRInvoiceLine.priceTotalUndiscountedTax)));
                                // The free-price flag and the entity set price are forwarded as
                                // the line holds them.
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "isPriceFree"), 
                                    new DataMappingImportField("isPriceFree", esRInvoiceLine.isPriceFree)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "entitySetPrice"), 
                                    new DataMappingImportField("entitySetPrice", esRInvoiceLine.entitySetPrice)));
                                // The sell unit key, its base quantity and the unit name describe
                                // the unit the quantity is counted in.
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "keySellUnitID"), 
                                    new DataMappingImportField("keySellUnitID", esRInvoiceLine.keySellUnitID)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "sellUnitBaseQuantity"), 
                                    new DataMappingImportField("sellUnitBaseQuantity", esRInvoiceLine.sellUnitBaseQuantity)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "unitName"), 
                                    new DataMappingImportField("unitName", esRInvoiceLine.unitName)));
                                // The price reference code and type are copied unchanged.
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "priceReferenceCode"), 
                                    new DataMappingImportField("priceReferenceCode", esRInvoiceLine.priceReferenceCode)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "priceReferenceType"), 
                                    new DataMappingImportField("priceReferenceType", esRInvoiceLine.priceReferenceType)));
                                // The kitted flag, the kitted product set price and the reserved
                                // flag are forwarded as they stand.
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "isKitted"), 
                                    new DataMappingImportField("isKitted", esRInvoiceLine.isKitted)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "kittedProductSetPrice"), 
                                    new DataMappingImportField("kittedProductSetPrice", esRInvoiceLine.kittedProductSetPrice)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "isReserved"), 
                                    new DataMappingImportField("isReserved", esRInvoiceLine.isReserved)));
                                // The product key, code, name, description and sales order product
                                // code identify the product on this line.
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "keyProductID"), 
                                    new DataMappingImportField("keyProductID", esRInvoiceLine.keyProductID)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "productCode"), 
                                    new DataMappingImportField("productCode", esRInvoiceLine.productCode)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "productName"), 
                                    new DataMappingImportField("productName", esRInvoiceLine.productName)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "productDescription"), 
                                    new DataMappingImportField("productDescription", esRInvoiceLine.productDescription)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "salesOrderProductCode"), 
                                    new DataMappingImportField("salesOrderProductCode", esRInvoiceLine.salesOrderProductCode)));
                                // Width, height, depth, volume and weight come with their unit
                                // measure codes. No unit conversion happens here.
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "width"), 
                                    new DataMappingImportField("width", esRInvoiceLine.width)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "height"), 
                                    new DataMappingImportField("height", esRInvoiceLine.height)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "depth"), 
                                    new DataMappingImportField("depth", esRInvoiceLine.depth)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "volume"), 
                                    new DataMappingImportField("volume", esRInvoiceLine.volume)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "weight"), 
                                    new DataMappingImportField("weight", esRInvoiceLine.weight)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "widthUnitMeasureCode"), 
                                    new DataMappingImportField("widthUnitMeasureCode", esRInvoiceLine.widthUnitMeasureCode)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "heightUnitMeasureCode"), 
                                    new DataMappingImportField("heightUnitMeasureCode", esRInvoiceLine.heightUnitMeasureCode)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "depthUnitMeasureCode"), 
                                    new DataMappingImportField("depthUnitMeasureCode", esRInvoiceLine.depthUnitMeasureCode)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "volumeUnitMeasureCode"), 
                                    new DataMappingImportField("volumeUnitMeasureCode", esRInvoiceLine.volumeUnitMeasureCode)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "weightUnitMeasureCode"), 
                                    new DataMappingImportField("weightUnitMeasureCode", esRInvoiceLine.weightUnitMeasureCode)));
                                // The download fields are sent for every non-text line, whatever
                                // its type. A product line simply carries whatever download values
                                // it holds.
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "keyDownloadID"), 
                                    new DataMappingImportField("keyDownloadID", esRInvoiceLine.keyDownloadID)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "downloadCode"), 
                                    new DataMappingImportField("downloadCode", esRInvoiceLine.downloadCode)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "downloadName"), 
                                    new DataMappingImportField("downloadName", esRInvoiceLine.downloadName)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "downloadDescription"), 
                                    new DataMappingImportField("downloadDescription", esRInvoiceLine.downloadDescription)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "salesOrderDownloadCode"), 
                                    new DataMappingImportField("salesOrderDownloadCode", esRInvoiceLine.salesOrderDownloadCode)));
                                // The labour fields follow the same rule as the download fields:
                                // all are sent and the mapping picks what it needs.
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "keyLabourID"), 
                                    new DataMappingImportField("keyLabourID", esRInvoiceLine.keyLabourID)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "labourCode"), 
                                    new DataMappingImportField("labourCode", esRInvoiceLine.labourCode)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "labourName"), 
                                    new DataMappingImportField("labourName", esRInvoiceLine.labourName)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "labourDescription"), 
                                    new DataMappingImportField("labourDescription", esRInvoiceLine.labourDescription)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "salesOrderLabourCode"), 
                                    new DataMappingImportField("salesOrderLabourCode", esRInvoiceLine.salesOrderLabourCode)));
                                // Supplier item code, one more line identifier, forwarded
                                // unchanged.
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "supplierItemCode"), 
                                    new DataMappingImportField("supplierItemCode", esRInvoiceLine.supplierItemCode)));
                                // The line's internalID at this point is the value it arrived
                                // with. If an ID lookup is configured, it is replaced by the
                                // database ID right after this insert, and that new value is what
                                // the tax and attribute sections send.
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "internalID"), 
                                    new DataMappingImportField("internalID", esRInvoiceLine.internalID)));
                                // The customer invoice download, labour, line code, line number
                                // and product code references are forwarded from the line.
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "customerInvoiceDownloadCode"), 
                                    new DataMappingImportField("customerInvoiceDownloadCode", esRInvoiceLine.customerInvoiceDownloadCode)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "customerInvoiceLabourCode"), 
                                    new DataMappingImportField("customerInvoiceLabourCode", esRInvoiceLine.customerInvoiceLabourCode)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "customerInvoiceLineCode"), 
                                    new DataMappingImportField("customerInvoiceLineCode", esRInvoiceLine.customerInvoiceLineCode)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "customerInvoiceLineNumber"), 
                                    new DataMappingImportField("customerInvoiceLineNumber", esRInvoiceLine.customerInvoiceLineNumber)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "customerInvoiceProductCode"), 
                                    new DataMappingImportField("customerInvoiceProductCode", esRInvoiceLine.customerInvoiceProductCode)));
                                // The line's external location key, code and name are separate
                                // from both its internal location fields and the header's.
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "externalKeyLocationID"), 
                                    new DataMappingImportField("externalKeyLocationID", esRInvoiceLine.externalKeyLocationID)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "externalLocationCode"), 
                                    new DataMappingImportField("externalLocationCode", esRInvoiceLine.externalLocationCode)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "externalLocationName"), 
                                    new DataMappingImportField("externalLocationName", esRInvoiceLine.externalLocationName)));
                                // The general ledger account key, code and name, followed by the
                                // inventoried flag.
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "keyGLAccountID"), 
                                    new DataMappingImportField("keyGLAccountID", esRInvoiceLine.keyGLAccountID)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "glAccountCode"), 
                                    new DataMappingImportField("glAccountCode", esRInvoiceLine.glAccountCode)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "glAccountName"), 
                                    new DataMappingImportField("glAccountName", esRInvoiceLine.glAccountName)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "isInventoried"), 
                                    new DataMappingImportField("isInventoried", esRInvoiceLine.isInventoried)));
                                // The purchase order download, labour, line code, line number and
                                // product code references tie the line back to purchase order
                                // lines by value only.
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "purchaseOrderDownloadCode"), 
                                    new DataMappingImportField("purchaseOrderDownloadCode", esRInvoiceLine.purchaseOrderDownloadCode)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "purchaseOrderLabourCode"), 
                                    new DataMappingImportField("purchaseOrderLabourCode", esRInvoiceLine.purchaseOrderLabourCode)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "purchaseOrderLineCode"), 
                                    new DataMappingImportField("purchaseOrderLineCode", esRInvoiceLine.purchaseOrderLineCode)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "purchaseOrderLineNumber"), 
                                    new DataMappingImportField("purchaseOrderLineNumber", esRInvoiceLine.purchaseOrderLineNumber)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "purchaseOrderProductCode"), 
                                    new DataMappingImportField("purchaseOrderProductCode", esRInvoiceLine.purchaseOrderProductCode)));
                                // The sales order line code and number are the last line fields.
                                // Their order in this list does not fix their column order, which
                                // comes from the field map.
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "salesOrderLineCode"), 
                                    new DataMappingImportField("salesOrderLineCode", esRInvoiceLine.salesOrderLineCode)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLine.exportFieldMap, "salesOrderLineNumber"), 
                                    new DataMappingImportField("salesOrderLineNumber", esRInvoiceLine.salesOrderLineNumber)));
                                // Same helper as the header, called with the line mapping's field
                                // map and a fresh copy of the line template for each line.
                                setOrderedInsertPrepareStatementField(odbcCommand, supplierInvoiceImportLine.exportFieldMap, preparedDataValueParameters, writeDataWithPreparedStatements, ref builtDataQuery);

                                // Records the query with code 108 for every line. As with the
                                // header, the return value does not touch the result document.
                                Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Invoice", 
                                                             108, builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                                odbcCommand.CommandText = builtDataQuery;
                                // The command is prepared again for each line because CommandText
                                // is reset from the template every time.
                                odbcCommand.Prepare();
                                
                                // The affected-row count is checked just below with the same
                                // exactly-one rule as the header.
                                executeNonQueryResult = odbcCommand.ExecuteNonQuery();
                                // This command is reused for every line, so its parameters are
                                // cleared right after the insert. The ID lookup then runs without
                                // them, and the next line starts with none from this one.
                                odbcCommand.Parameters.Clear();
                                // Only a single affected row leads to the ID lookup. Any other
                                // count marks the import as failed.
                                if (executeNonQueryResult == 1)
                                {
                                    // Get the id of the invoice line
                                    if (!String.IsNullOrWhiteSpace(supplierInvoiceImportLine.buildDataQuerySelectRecordIDQuery))
                                    {
                                        // A line mapping without a lookup query leaves each line's
                                        // internalID as it arrived.
                                        Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Invoice", 
                                                                     108, supplierInvoiceImportLine.buildDataQuerySelectRecordIDQuery, 
                                                                     DATA_SOURCE_INTERNAL_NAME);
                                        // The lookup runs on the same command as the insert, so it
                                        // stays on the same connection and transaction.
                                        odbcCommand.CommandText = supplierInvoiceImportLine.buildDataQuerySelectRecordIDQuery;
                                        odbcCommand.Prepare();

                                        // Executed as a reader because the lookup returns the new
                                        // line's ID.
                                        OdbcDataReader orderLineImportResultReader = odbcCommand.ExecuteReader();
                                        // Cleared again after the reader runs, so the next line's
                                        // insert starts from an empty parameter collection.
                                        odbcCommand.Parameters.Clear();
                                        if (orderLineImportResultReader.Read())
                                        {
                                            // The line's internalID is overwritten with the ID
                                            // read back. The tax, attribute profile and attribute
                                            // sections send this value as
                                            // keySupplierInvoiceLineID, which is why this section
                                            // must run before them.
                                            esRInvoiceLine.internalID = orderLineImportResultReader[0].ToString();
                                        }
                                        // Closed before the next line's insert runs on the
                                        // connection.
                                        orderLineImportResultReader.Close();
                                    }
                                }
                                else
                                {
                                    // The flag stops every later section, but not this loop: the
                                    // remaining lines are still sent. None of them can make the
                                    // import succeed, and with transactions on they are rolled
                                    // back.
                                    continueDataImport = false;
                                }
                            }
                        }
                    }


                    //
                    // Import the line texts
                    //
                    if (continueDataImport
                        && supplierInvoiceImportLineText != null 
                        && supplierInvoiceImportLineText.adaptorDataSource != null
                        && supplierInvoiceImportLineText.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.ODBC 
                        && supplierInvoiceImportLineText.adaptorDataSource.adaptorDataSourceID == adaptorDataSourceID)
                    {
                        // Import the invoice text lines
                        odbcCommand = new OdbcCommand();
                        // Text lines get their own command and their own mapping, so they can go
                        // to a different table from ordinary lines while sharing the connection.
                        odbcCommand.Connection = customerLinkerDBConnection;
                        if (supplierInvoiceDataSourceImport.writeDataWithTransactions)
                        {
                            odbcCommand.Transaction = dbTransaction;
                        }

                        // Counts all lines again from zero, so each text line gets the same
                        // position number it would have had in the line section.
                        int lineCount = 0;
                        // The whole collection is walked again, this time keeping only text lines.
                        foreach (ESDRecordSupplierInvoiceLine esRInvoiceLine in esRecordSupplierInvoice.lines)
                        {
                            lineCount++;

                            // Search for text lines
                            if (esRInvoiceLine.lineType.ToUpper() == "TEXT")
                            {
                                // Build the import Invoice line text data query
                                builtDataQuery = supplierInvoiceImportLineText.builtDataQuery;
                                // A new value list per text line, as in the line section.
                                preparedDataValueParameters = new List<KeyValuePair<int, DataMappingImportField>>();
                                // Position in the full collection, matching the numbering the line
                                // section used for its own rows.
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "lineNumber"), 
                                    new DataMappingImportField("lineNumber", lineCount)));
                                // Uses the same header key as the line section, so both kinds of
                                // line hang off the same invoice row.
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "keySupplierInvoiceID"), 
                                    new DataMappingImportField("keySupplierInvoiceID", esRecordSupplierInvoice.keySupplierInvoiceID)));
                                // lineType is sent as it arrived, whatever its case.
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "lineType"), 
                                    new DataMappingImportField("lineType", esRInvoiceLine.lineType)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "locationCode"), 
                                    new DataMappingImportField("locationCode", esRInvoiceLine.locationCode)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "locationName"), 
                                    new DataMappingImportField("locationName", esRInvoiceLine.locationName)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "keyLocationID"), 
                                    new DataMappingImportField("keyLocationID", esRInvoiceLine.keyLocationID)));
                                // Text lines send the full set of line fields, prices and
                                // quantities included, so the text mapping can store any of them.
                                // Only textDescription is added beyond the line section's fields.
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "UNSPSC"), 
                                    new DataMappingImportField("UNSPSC", esRInvoiceLine.UNSPSC)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "language"), 
                                    new DataMappingImportField("language", esRInvoiceLine.language)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "quantityInvoiced"), 
                                    new DataMappingImportField("quantityInvoiced", esRInvoiceLine.quantityInvoiced)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "quantityBackordered"), 
                                    new DataMappingImportField("quantityBackordered", esRInvoiceLine.quantityBackordered)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "quantityDelivered"), 
                                    new DataMappingImportField("quantityDelivered", esRInvoiceLine.quantityDelivered)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "quantityOrdered"), 
                                    new DataMappingImportField("quantityOrdered", esRInvoiceLine.quantityOrdered)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "priceExTax"), 
                                    new DataMappingImportField("priceExTax", esRInvoiceLine.priceExTax)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "priceIncTax"), 
                                    new DataMappingImportField("priceIncTax", esRInvoiceLine.priceIncTax)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "priceTax"), 
                                    new DataMappingImportField("priceTax", esRInvoiceLine.priceTax)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "priceUndiscountedExTax"), 
                                    new DataMappingImportField("priceUndiscountedExTax", esRInvoiceLine.priceUndiscountedExTax)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "priceUndiscountedIncTax"), 
                                    new DataMappingImportField("priceUndiscountedIncTax", esRInvoiceLine.priceUndiscountedIncTax)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "priceUndiscountedTax"), 
                                    new DataMappingImportField("priceUndiscountedTax", esRInvoiceLine.priceUndiscountedTax)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "priceTotalExTax"), 
                                    new DataMappingImportField("priceTotalExTax", esRInvoiceLine.priceTotalExTax)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "priceTotalIncTax"), 
                                    new DataMappingImportField("priceTotalIncTax", esRInvoiceLine.priceTotalIncTax)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "priceTotalTax"), 
                                    new DataMappingImportField("priceTotalTax", esRInvoiceLine.priceTotalTax)));
                                // The undiscounted totals for a text line are forwarded like any
                                // other line's. Nothing checks that they are zero.
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "priceTotalUndiscountedExTax"), 
                                    new DataMappingImportField("priceTotalUndiscountedExTax", esRInvoiceLine.priceTotalUndiscountedExTax)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "priceTotalUndiscountedIncTax"), 
                                    new DataMappingImportField("priceTotalUndiscountedIncTax", esRInvoiceLine.priceTotalUndiscountedIncTax)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "priceTotalUndiscountedTax"), 
                                    new DataMappingImportField("priceTotalUndiscountedTax", esRInvoiceLine.priceTotalUndiscountedTax)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "isPriceFree"), 
                                    new DataMappingImportField("isPriceFree", esRInvoiceLine.isPriceFree)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "entitySetPrice"), 
                                    new DataMappingImportField("entitySetPrice", esRInvoiceLine.entitySetPrice)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "keySellUnitID"), 
                                    new DataMappingImportField("keySellUnitID", esRInvoiceLine.keySellUnitID)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "sellUnitBaseQuantity"), 
                                    new DataMappingImportField("sellUnitBaseQuantity", esRInvoiceLine.sellUnitBaseQuantity)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "unitName"), 
                                    new DataMappingImportField("unitName", esRInvoiceLine.unitName)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "priceReferenceCode"), 
                                    new DataMappingImportField("priceReferenceCode", esRInvoiceLine.priceReferenceCode)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "priceReferenceType"), 
                                    new DataMappingImportField("priceReferenceType", esRInvoiceLine.priceReferenceType)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "isKitted"), 
                                    new DataMappingImportField("isKitted", esRInvoiceLine.isKitted)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "kittedProductSetPrice"), 
                                    new DataMappingImportField("kittedProductSetPrice", esRInvoiceLine.kittedProductSetPrice)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "isReserved"), 
                                    new DataMappingImportField("isReserved", esRInvoiceLine.isReserved)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "keyProductID"), 
                                    new DataMappingImportField("keyProductID", esRInvoiceLine.keyProductID)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "productCode"), 
                                    new DataMappingImportField("productCode", esRInvoiceLine.productCode)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "productName"), 
                                    new DataMappingImportField("productName", esRInvoiceLine.productName)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "productDescription"), 
                                    new DataMappingImportField("productDescription", esRInvoiceLine.productDescription)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "salesOrderProductCode"), 
                                    new DataMappingImportField("salesOrderProductCode", esRInvoiceLine.salesOrderProductCode)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "width"), 
                                    new DataMappingImportField("width", esRInvoiceLine.width)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "height"), 
                                    new DataMappingImportField("height", esRInvoiceLine.height)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "depth"), 
                                    new DataMappingImportField("depth", esRInvoiceLine.depth)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "volume"), 
                                    new DataMappingImportField("volume", esRInvoiceLine.volume)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "weight"), 
                                    new DataMappingImportField("weight", esRInvoiceLine.weight)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "widthUnitMeasureCode"), 
                                    new DataMappingImportField("widthUnitMeasureCode", esRInvoiceLine.widthUnitMeasureCode)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "heightUnitMeasureCode"), 
                                    new DataMappingImportField("heightUnitMeasureCode", esRInvoiceLine.heightUnitMeasureCode)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "depthUnitMeasureCode"), 
                                    new DataMappingImportField("depthUnitMeasureCode", esRInvoiceLine.depthUnitMeasureCode)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "volumeUnitMeasureCode"), 
                                    new DataMappingImportField("volumeUnitMeasureCode", esRInvoiceLine.volumeUnitMeasureCode)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "weightUnitMeasureCode"), 
                                    new DataMappingImportField("weightUnitMeasureCode", esRInvoiceLine.weightUnitMeasureCode)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "keyDownloadID"), 
                                    new DataMappingImportField("keyDownloadID", esRInvoiceLine.keyDownloadID)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "downloadCode"), 
                                    new DataMappingImportField("downloadCode", esRInvoiceLine.downloadCode)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "downloadName"), 
                                    new DataMappingImportField("downloadName", esRInvoiceLine.downloadName)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "downloadDescription"), 
                                    new DataMappingImportField("downloadDescription", esRInvoiceLine.downloadDescription)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "salesOrderDownloadCode"), 
                                    new DataMappingImportField("salesOrderDownloadCode", esRInvoiceLine.salesOrderDownloadCode)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "keyLabourID"), 
                                    new DataMappingImportField("keyLabourID", esRInvoiceLine.keyLabourID)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "labourCode"), 
                                    new DataMappingImportField("labourCode", esRInvoiceLine.labourCode)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "labourName"), 
                                    new DataMappingImportField("labourName", esRInvoiceLine.labourName)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "labourDescription"), 
                                    new DataMappingImportField("labourDescription", esRInvoiceLine.labourDescription)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "salesOrderLabourCode"), 
                                    new DataMappingImportField("salesOrderLabourCode", esRInvoiceLine.salesOrderLabourCode)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "supplierItemCode"), 
                                    new DataMappingImportField("supplierItemCode", esRInvoiceLine.supplierItemCode)));
                                // internalID holds the incoming value here. If a lookup query is
                                // configured, it is replaced just below with the database ID read
                                // back for this text line.
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "internalID"), 
                                    new DataMappingImportField("internalID", esRInvoiceLine.internalID)));
                                // textDescription is sent only by this section. The ordinary line
                                // section never adds it.
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "textDescription"), 
                                    new DataMappingImportField("textDescription", esRInvoiceLine.textDescription)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "customerInvoiceDownloadCode"), 
                                    new DataMappingImportField("customerInvoiceDownloadCode", esRInvoiceLine.customerInvoiceDownloadCode)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "customerInvoiceLabourCode"), 
                                    new DataMappingImportField("customerInvoiceLabourCode", esRInvoiceLine.customerInvoiceLabourCode)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "customerInvoiceLineCode"), 
                                    new DataMappingImportField("customerInvoiceLineCode", esRInvoiceLine.customerInvoiceLineCode)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "customerInvoiceLineNumber"), 
                                    new DataMappingImportField("customerInvoiceLineNumber", esRInvoiceLine.customerInvoiceLineNumber)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "customerInvoiceProductCode"), 
                                    new DataMappingImportField("customerInvoiceProductCode", esRInvoiceLine.customerInvoiceProductCode)));
                                // External location and general ledger fields are forwarded as in
                                // the line section.
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "externalKeyLocationID"), 
                                    new DataMappingImportField("externalKeyLocationID", esRInvoiceLine.externalKeyLocationID)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "externalLocationCode"), 
                                    new DataMappingImportField("externalLocationCode", esRInvoiceLine.externalLocationCode)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "externalLocationName"), 
                                    new DataMappingImportField("externalLocationName", esRInvoiceLine.externalLocationName)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "keyGLAccountID"), 
                                    new DataMappingImportField("keyGLAccountID", esRInvoiceLine.keyGLAccountID)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "glAccountCode"), 
                                    new DataMappingImportField("glAccountCode", esRInvoiceLine.glAccountCode)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "glAccountName"), 
                                    new DataMappingImportField("glAccountName", esRInvoiceLine.glAccountName)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "isInventoried"), 
                                    new DataMappingImportField("isInventoried", esRInvoiceLine.isInventoried)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "purchaseOrderDownloadCode"), 
                                    new DataMappingImportField("purchaseOrderDownloadCode", esRInvoiceLine.purchaseOrderDownloadCode)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "purchaseOrderLabourCode"), 
                                    new DataMappingImportField("purchaseOrderLabourCode", esRInvoiceLine.purchaseOrderLabourCode)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "purchaseOrderLineCode"), 
                                    new DataMappingImportField("purchaseOrderLineCode", esRInvoiceLine.purchaseOrderLineCode)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "purchaseOrderLineNumber"), 
                                    new DataMappingImportField("purchaseOrderLineNumber", esRInvoiceLine.purchaseOrderLineNumber)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "purchaseOrderProductCode"), 
                                    new DataMappingImportField("purchaseOrderProductCode", esRInvoiceLine.purchaseOrderProductCode)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "salesOrderLineCode"), 
                                    new DataMappingImportField("salesOrderLineCode", esRInvoiceLine.salesOrderLineCode)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineText.exportFieldMap, "salesOrderLineNumber"), 
                                    new DataMappingImportField("salesOrderLineNumber", esRInvoiceLine.salesOrderLineNumber)));
                                // The same helper builds the text line insert, using the text
                                // mapping's field map.
                                setOrderedInsertPrepareStatementField(odbcCommand, supplierInvoiceImportLineText.exportFieldMap, preparedDataValueParameters, writeDataWithPreparedStatements, ref builtDataQuery);

                                // Logs the text line query with code 108; the return value is
                                // unused.
                                Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Invoice", 
                                                             108, builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                                odbcCommand.CommandText = builtDataQuery;
                                // Prepared again for each text line after the template is restored
                                // and rewritten.
                                odbcCommand.Prepare();

                                // The exactly-one-row rule applies to text lines as well.
                                executeNonQueryResult = odbcCommand.ExecuteNonQuery();
                                // Clears the parameters so the ID lookup and the next text line
                                // start without this line's values.
                                odbcCommand.Parameters.Clear();
                                // Only a successful single-row insert leads to the text line's ID
                                // lookup.
                                if (executeNonQueryResult == 1)
                                {
                                    // Get the id of the record
                                    if (!String.IsNullOrWhiteSpace(supplierInvoiceImportLineText.buildDataQuerySelectRecordIDQuery))
                                    {
                                        // An empty or whitespace lookup query leaves the text
                                        // line's internalID unchanged.
                                        Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Invoice", 
                                                                     108, supplierInvoiceImportLineText.buildDataQuerySelectRecordIDQuery, 
                                                                     DATA_SOURCE_INTERNAL_NAME);
                                        // Same command and session as the text line insert.
                                        odbcCommand.CommandText = supplierInvoiceImportLineText.buildDataQuerySelectRecordIDQuery;
                                        odbcCommand.Prepare();

                                        // The reader returns the new text line ID.
                                        OdbcDataReader orderLineImportResultReader = odbcCommand.ExecuteReader();
                                        // Cleared again so the next text line begins clean.
                                        odbcCommand.Parameters.Clear();
                                        if (orderLineImportResultReader.Read())
                                        {
                                            // Text lines get their internalID updated too. The tax
                                            // section walks every line, text lines included, so
                                            // any tax attached to a text line is linked by this
                                            // new ID.
                                            esRInvoiceLine.internalID = orderLineImportResultReader[0].ToString();
                                        }
                                        // The reader is closed before the next statement.
                                        orderLineImportResultReader.Close();
                                    }
                                }
                                else
                                {
                                    // Stops the later sections. The remaining text lines in this
                                    // loop are still sent.
                                    continueDataImport = false;
                                }
                            }
                        }
                    }


                    //
                    // Import the line taxes 
                    //
                    if (continueDataImport
                        && supplierInvoiceImportLineTax != null 
                        && supplierInvoiceImportLineTax.adaptorDataSource != null
                        && supplierInvoiceImportLineTax.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.ODBC 
                        && supplierInvoiceImportLineTax.adaptorDataSource.adaptorDataSourceID == adaptorDataSourceID)
                    {
                        // Import the invoice line taxes
                        odbcCommand = new OdbcCommand();
                        // The tax section's command, bound to the shared connection.
                        odbcCommand.Connection = customerLinkerDBConnection;
                        if (supplierInvoiceDataSourceImport.writeDataWithTransactions)
                        {
                            odbcCommand.Transaction = dbTransaction;
                        }

                        // Line numbering restarts at zero and follows the line sections' rule, so
                        // a tax row's lineNumber matches the number of the line it belongs to.
                        int lineCount = 0;
                        // Every line is visited, whatever its type. There is no text filter here,
                        // unlike the two line sections.
                        foreach (ESDRecordSupplierInvoiceLine esRInvoiceLine in esRecordSupplierInvoice.lines)
                        {
                            // Incremented once per line before its taxes are walked, so a line
                            // with no taxes still uses up its number. With three lines where only
                            // the third has taxes, those taxes get lineNumber 3.
                            lineCount++;

                            // Get the line taxes
                            foreach (ESDRecordInvoiceLineTax esRInvoiceLineTax in esRInvoiceLine.taxes)
                            {
                                // Build the import Invoice line tax data query
                                builtDataQuery = supplierInvoiceImportLineTax.builtDataQuery;
                                // A new value list for each tax row.
                                preparedDataValueParameters = new List<KeyValuePair<int, DataMappingImportField>>();
                                // Every tax row also carries the header key, not only the line
                                // key.
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineTax.exportFieldMap, "keySupplierInvoiceID"), 
                                    new DataMappingImportField("keySupplierInvoiceID", esRecordSupplierInvoice.keySupplierInvoiceID)));
                                // The parent line is identified by the line's internalID, which by
                                // now holds the database ID read back in the line or text line
                                // section, if a lookup was configured. Without one, it holds the
                                // incoming value.
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineTax.exportFieldMap, "keySupplierInvoiceLineID"), 
                                    new DataMappingImportField("keySupplierInvoiceLineID", esRInvoiceLine.internalID)));
                                // Tax code key, code, label and rate are forwarded from the tax
                                // record as given.
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineTax.exportFieldMap, "keyTaxcodeID"), 
                                    new DataMappingImportField("keyTaxcodeID", esRInvoiceLineTax.keyTaxcodeID)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineTax.exportFieldMap, "taxcode"), 
                                    new DataMappingImportField("taxcode", esRInvoiceLineTax.taxcode)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineTax.exportFieldMap, "taxcodeLabel"), 
                                    new DataMappingImportField("taxcodeLabel", esRInvoiceLineTax.taxcodeLabel)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineTax.exportFieldMap, "taxRate"), 
                                    new DataMappingImportField("taxRate", esRInvoiceLineTax.taxRate)));
                                // Language, quantity, per-unit tax and total tax are copied
                                // unchanged. The tax amounts are not checked against the line's
                                // prices.
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineTax.exportFieldMap, "language"), 
                                    new DataMappingImportField("language", esRInvoiceLineTax.language)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineTax.exportFieldMap, "quantity"), 
                                    new DataMappingImportField("quantity", esRInvoiceLineTax.quantity)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineTax.exportFieldMap, "priceTax"), 
                                    new DataMappingImportField("priceTax", esRInvoiceLineTax.priceTax)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineTax.exportFieldMap, "priceTotalTax"), 
                                    new DataMappingImportField("priceTotalTax", esRInvoiceLineTax.priceTotalTax)));
                                // The tax row's incoming internalID. If a lookup is configured, it
                                // is replaced below with the ID read back.
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineTax.exportFieldMap, "internalID"), 
                                    new DataMappingImportField("internalID", esRInvoiceLineTax.internalID)));
                                // The line's position number, so the tax row can also be matched
                                // to its line by number.
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineTax.exportFieldMap, "lineNumber"), 
                                    new DataMappingImportField("lineNumber", lineCount)));
                                // Builds the tax insert from the tax mapping's template and field
                                // map.
                                setOrderedInsertPrepareStatementField(odbcCommand, supplierInvoiceImportLineTax.exportFieldMap, preparedDataValueParameters, writeDataWithPreparedStatements, ref builtDataQuery);

                                // Logs the tax query with code 108.
                                Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Invoice", 
                                                             108, builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                                odbcCommand.CommandText = builtDataQuery;
                                // Prepared once for each tax row.
                                odbcCommand.Prepare();

                                // The same exactly-one-row rule.
                                executeNonQueryResult = odbcCommand.ExecuteNonQuery();
                                // Clears the parameters left from the insert before the lookup and
                                // the next tax row.
                                odbcCommand.Parameters.Clear();
                                // Only one affected row leads to reading back the tax row ID.
                                if (executeNonQueryResult == 1)
                                {
                                    // Get the id of the record
                                    if (!String.IsNullOrWhiteSpace(supplierInvoiceImportLineTax.buildDataQuerySelectRecordIDQuery))
                                    {
                                        // A blank lookup query leaves the tax record's internalID
                                        // as it arrived.
                                        Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Invoice", 
                                                                     108, supplierInvoiceImportLineTax.buildDataQuerySelectRecordIDQuery, 
                                                                     DATA_SOURCE_INTERNAL_NAME);
                                        // Runs on the tax section's command, inside the same
                                        // session and transaction.
                                        odbcCommand.CommandText = supplierInvoiceImportLineTax.buildDataQuerySelectRecordIDQuery;
                                        odbcCommand.Prepare();

                                        // Reads the ID generated for the tax row.
                                        OdbcDataReader orderLineTaxImportResultReader = odbcCommand.ExecuteReader();
                                        if (orderLineTaxImportResultReader.Read())
                                        {
                                            // The tax record's internalID is updated in place. No
                                            // later section reads it, but the caller's objects
                                            // keep the new value.
                                            esRInvoiceLineTax.internalID = orderLineTaxImportResultReader[0].ToString();
                                        }
                                        // Closed before the next tax row's insert.
                                        orderLineTaxImportResultReader.Close();
                                    }
                                }
                                else
                                {
                                    // Blocks the remaining sections. Taxes still left in this loop
                                    // are sent anyway.
                                    continueDataImport = false;
                                }
                            }
                        }
                    }


                    //
                    // Import the line attribute profiles
                    //
                    if (continueDataImport
                        && supplierInvoiceImportLineAttributeProfile != null 
                        && supplierInvoiceImportLineAttributeProfile.adaptorDataSource != null
                        && supplierInvoiceImportLineAttributeProfile.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.ODBC 
                        && supplierInvoiceImportLineAttributeProfile.adaptorDataSource.adaptorDataSourceID == adaptorDataSourceID)
                    {
                        // Import the invoice line attribute profiles
                        odbcCommand = new OdbcCommand();
                        // The attribute profile section's command, on the shared connection.
                        odbcCommand.Connection = customerLinkerDBConnection;
                        if (supplierInvoiceDataSourceImport.writeDataWithTransactions)
                        {
                            odbcCommand.Transaction = dbTransaction;
                        }

                        // Line position counter, using the same rule as the earlier sections.
                        int lineCount = 0;
                        // Numbers the profiles within one line.
                        int attributeProfileLineCount = 0;
                        foreach (ESDRecordSupplierInvoiceLine esRInvoiceLine in esRecordSupplierInvoice.lines)
                        {
                            lineCount++;
                            // Reset for each line, so profile numbers start at 1 again on every
                            // line.
                            attributeProfileLineCount = 0;

                            // Get the line attribute profiles
                            foreach (ESDRecordInvoiceLineAttributeProfile esRInvoiceLineAttributeProfile in esRInvoiceLine.attributes)
                            {
                                attributeProfileLineCount++;

                                // Build the import Invoice line attribute profile data query
                                builtDataQuery = supplierInvoiceImportLineAttributeProfile.builtDataQuery;
                                // A new value list per profile row.
                                preparedDataValueParameters = new List<KeyValuePair<int, DataMappingImportField>>();
                                // Carries the header key, as the tax rows do.
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineAttributeProfile.exportFieldMap, "keySupplierInvoiceID"), 
                                    new DataMappingImportField("keySupplierInvoiceID", esRecordSupplierInvoice.keySupplierInvoiceID)));
                                // Links the profile to its line through the line's internalID,
                                // which the line sections updated when a lookup query was set.
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineAttributeProfile.exportFieldMap, "keySupplierInvoiceLineID"), 
                                    new DataMappingImportField("keySupplierInvoiceLineID", esRInvoiceLine.internalID)));
                                // The profile key, code and name come from the profile record as
                                // given.
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineAttributeProfile.exportFieldMap, "keyAttributeProfileID"), 
                                    new DataMappingImportField("keyAttributeProfileID", esRInvoiceLineAttributeProfile.keyAttributeProfileID)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineAttributeProfile.exportFieldMap, "profileCode"), 
                                    new DataMappingImportField("profileCode", esRInvoiceLineAttributeProfile.profileCode)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineAttributeProfile.exportFieldMap, "profileName"), 
                                    new DataMappingImportField("profileName", esRInvoiceLineAttributeProfile.profileName)));
                                // The profile's 1-based position within its line. The attribute
                                // section recomputes the same number so its rows can be matched to
                                // these.
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineAttributeProfile.exportFieldMap, "attributeProfileLineNumber"), 
                                    new DataMappingImportField("attributeProfileLineNumber", attributeProfileLineCount)));
                                // The profile's incoming internalID. If a lookup is configured, it
                                // is replaced below.
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineAttributeProfile.exportFieldMap, "internalID"), 
                                    new DataMappingImportField("internalID", esRInvoiceLineAttributeProfile.internalID)));
                                // The line position number, counted over all lines.
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineAttributeProfile.exportFieldMap, "lineNumber"), 
                                    new DataMappingImportField("lineNumber", lineCount)));
                                // Builds the profile insert from the profile mapping.
                                setOrderedInsertPrepareStatementField(odbcCommand, supplierInvoiceImportLineAttributeProfile.exportFieldMap, preparedDataValueParameters, writeDataWithPreparedStatements, ref builtDataQuery);

                                // Logs the profile query with code 108.
                                Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Invoice", 
                                                             108, builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                                odbcCommand.CommandText = builtDataQuery;
                                // Prepared for each profile row.
                                odbcCommand.Prepare();

                                // Checked against the exactly-one-row rule below.
                                executeNonQueryResult = odbcCommand.ExecuteNonQuery();
                                // Clears the parameters before the lookup and the next profile
                                // row.
                                odbcCommand.Parameters.Clear();
                                // Only a single-row insert leads to the profile ID lookup.
                                if (executeNonQueryResult == 1)
                                {
                                    // Get the id of the record
                                    if (!String.IsNullOrWhiteSpace(supplierInvoiceImportLineAttributeProfile.buildDataQuerySelectRecordIDQuery))
                                    {
                                        // No lookup query means the profile keeps its incoming
                                        // internalID, and the attribute rows are linked with that.
                                        Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Invoice", 
                                                                     108, supplierInvoiceImportLineAttributeProfile.buildDataQuerySelectRecordIDQuery, 
                                                                     DATA_SOURCE_INTERNAL_NAME);
                                        // Same command, session and transaction as the profile
                                        // insert.
                                        odbcCommand.CommandText = supplierInvoiceImportLineAttributeProfile.buildDataQuerySelectRecordIDQuery;
                                        odbcCommand.Prepare();

                                        // Reads the generated profile ID. The reader name is
                                        // shared with the tax section, but this reader belongs to
                                        // this section alone.
                                        OdbcDataReader orderLineTaxImportResultReader = odbcCommand.ExecuteReader();
                                        if (orderLineTaxImportResultReader.Read())
                                        {
                                            // The profile's internalID now holds the ID read back.
                                            // The attribute section sends it as
                                            // keySupplierInvoiceLineAttributeProfileID. That is
                                            // why profiles are written before attributes, although
                                            // the method's parameter list names the attribute
                                            // mapping first.
                                            esRInvoiceLineAttributeProfile.internalID = orderLineTaxImportResultReader[0].ToString();
                                        }
                                        // Closed before the next profile row.
                                        orderLineTaxImportResultReader.Close();
                                    }
                                }
                                else
                                {
                                    // Stops the attribute, surcharge and payment sections. The
                                    // remaining profiles in this loop are still written.
                                    continueDataImport = false;
                                }
                            }
                        }
                    }


                    //
                    // Import the line attributes
                    //
                    if (continueDataImport
                        && supplierInvoiceImportLineAttribute != null 
                        && supplierInvoiceImportLineAttribute.adaptorDataSource != null
                        && supplierInvoiceImportLineAttribute.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.ODBC 
                        && supplierInvoiceImportLineAttribute.adaptorDataSource.adaptorDataSourceID == adaptorDataSourceID)
                    {
                        // Import the invoice line attributes
                        odbcCommand = new OdbcCommand();
                        // The attribute section's command, on the shared connection.
                        odbcCommand.Connection = customerLinkerDBConnection;
                        if (supplierInvoiceDataSourceImport.writeDataWithTransactions)
                        {
                            odbcCommand.Transaction = dbTransaction;
                        }

                        // Line numbering rebuilt with the same rule as every line-based section.
                        int lineCount = 0;
                        // The profile counter is rebuilt too, so each attribute carries the same
                        // profile number its parent profile was written with.
                        int attributeProfileLineCount = 0;
                        foreach (ESDRecordSupplierInvoiceLine esRInvoiceLine in esRecordSupplierInvoice.lines)
                        {
                            lineCount++;
                            // Reset for each line, matching the profile section's reset.
                            attributeProfileLineCount = 0;

                            // Walks profiles in the same order as the profile section, so the
                            // recomputed numbers line up with the profile rows already written.
                            foreach (ESDRecordInvoiceLineAttributeProfile esRInvoiceLineAttributeProfile in esRInvoiceLine.attributes)
                            {
                                // Incremented for every profile, including those with no values. A
                                // profile with an empty value list still uses up its number, just
                                // as it did in the profile section.
                                attributeProfileLineCount++;

                                // Get the line attributes
                                foreach (ESDRecordInvoiceLineAttribute esRInvoiceLineAttribute in esRInvoiceLineAttributeProfile.values)
                                {
                                    // Build the import Invoice line attribute data query
                                    builtDataQuery = supplierInvoiceImportLineAttribute.builtDataQuery;
                                    // A new value list per attribute value row.
                                    preparedDataValueParameters = new List<KeyValuePair<int, DataMappingImportField>>();
                                    // Each attribute row carries the header key.
                                    preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineAttribute.exportFieldMap, "keySupplierInvoiceID"), 
                                        new DataMappingImportField("keySupplierInvoiceID", esRecordSupplierInvoice.keySupplierInvoiceID)));
                                    // It also carries the line key from the line's updated
                                    // internalID.
                                    preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineAttribute.exportFieldMap, "keySupplierInvoiceLineID"), 
                                        new DataMappingImportField("keySupplierInvoiceLineID", esRInvoiceLine.internalID)));
                                    // The profile's own key, as held on the profile record.
                                    preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineAttribute.exportFieldMap, "keyAttributeProfileID"), 
                                        new DataMappingImportField("keyAttributeProfileID", esRInvoiceLineAttributeProfile.keyAttributeProfileID)));
                                    // The parent profile row is identified by the profile's
                                    // internalID, set by the profile section's lookup when one is
                                    // configured. If that section was skipped, this is the
                                    // profile's incoming value.
                                    preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineAttribute.exportFieldMap, "keySupplierInvoiceLineAttributeProfileID"), 
                                        new DataMappingImportField("keySupplierInvoiceLineAttributeProfileID", esRInvoiceLineAttributeProfile.internalID)));
                                    // The attribute key, code, name and value are copied from the
                                    // value record.
                                    preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineAttribute.exportFieldMap, "keyAttributeID"), 
                                        new DataMappingImportField("keyAttributeID", esRInvoiceLineAttribute.keyAttributeID)));
                                    preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineAttribute.exportFieldMap, "attributeCode"), 
                                        new DataMappingImportField("attributeCode", esRInvoiceLineAttribute.attributeCode)));
                                    preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineAttribute.exportFieldMap, "attributeName"), 
                                        new DataMappingImportField("attributeName", esRInvoiceLineAttribute.attributeName)));
                                    preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineAttribute.exportFieldMap, "attributeValue"), 
                                        new DataMappingImportField("attributeValue", esRInvoiceLineAttribute.attributeValue)));
                                    // The parent profile's position within its line, identical to
                                    // the number the profile section sent.
                                    preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineAttribute.exportFieldMap, "attributeProfileLineNumber"), 
                                        new DataMappingImportField("attributeProfileLineNumber", attributeProfileLineCount)));
                                    // The attribute's incoming internalID, replaced below when a
                                    // lookup is configured.
                                    preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineAttribute.exportFieldMap, "internalID"), 
                                        new DataMappingImportField("internalID", esRInvoiceLineAttribute.internalID)));
                                    // The line's position number.
                                    preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportLineAttribute.exportFieldMap, "lineNumber"), 
                                        new DataMappingImportField("lineNumber", lineCount)));
                                    // Builds the attribute insert from the attribute mapping.
                                    setOrderedInsertPrepareStatementField(odbcCommand, supplierInvoiceImportLineAttribute.exportFieldMap, preparedDataValueParameters, writeDataWithPreparedStatements, ref builtDataQuery);

                                    // Logs the attribute query with code 108.
                                    Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Invoice", 
                                                                 108, builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                                    odbcCommand.CommandText = builtDataQuery;
                                    // Prepared for each attribute row.
                                    odbcCommand.Prepare();

                                    // The same exactly-one-row check follows.
                                    executeNonQueryResult = odbcCommand.ExecuteNonQuery();
                                    // Clears the parameters so the lookup and the next attribute
                                    // start empty.
                                    odbcCommand.Parameters.Clear();
                                    // Only a single affected row leads to reading back the
                                    // attribute ID.
                                    if (executeNonQueryResult == 1)
                                    {
                                        // Get the id of the record
                                        if (!String.IsNullOrWhiteSpace(supplierInvoiceImportLineAttribute.buildDataQuerySelectRecordIDQuery))
                                        {
                                            // The lookup is skipped when the attribute mapping has
                                            // no query.
                                            Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Invoice", 
                                                                         108, supplierInvoiceImportLineAttribute.buildDataQuerySelectRecordIDQuery, 
                                                                         DATA_SOURCE_INTERNAL_NAME);
                                            // Same command and session as the attribute insert.
                                            odbcCommand.CommandText = supplierInvoiceImportLineAttribute.buildDataQuerySelectRecordIDQuery;
                                            odbcCommand.Prepare();

                                            // Reads the generated attribute ID.
                                            OdbcDataReader orderLineTaxImportResultReader = odbcCommand.ExecuteReader();
                                            if (orderLineTaxImportResultReader.Read())
                                            {
                                                // Updates the attribute record in place. No later
                                                // section uses it, but the caller sees the new
                                                // value.
                                                esRInvoiceLineAttribute.internalID = orderLineTaxImportResultReader[0].ToString();
                                            }
                                            // Closed before the next attribute row.
                                            orderLineTaxImportResultReader.Close();
                                        }
                                    }
                                    else
                                    {
                                        // Stops the surcharge and payment sections. The remaining
                                        // attributes are still sent.
                                        continueDataImport = false;
                                    }
                                }
                            }
                        }
                    }

                    //
                    // Import the surcharges
                    //
                    if (continueDataImport        
                        && supplierInvoiceImportSurcharge != null 
                        && supplierInvoiceImportSurcharge.adaptorDataSource != null
                        && supplierInvoiceImportSurcharge.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.ODBC 
                        && supplierInvoiceImportSurcharge.adaptorDataSource.adaptorDataSourceID == adaptorDataSourceID)
                    {
                        // Import the invoice surcharges
                        odbcCommand = new OdbcCommand();
                        // The surcharge section's command, on the shared connection.
                        odbcCommand.Connection = customerLinkerDBConnection;
                        if (supplierInvoiceDataSourceImport.writeDataWithTransactions)
                        {
                            odbcCommand.Transaction = dbTransaction;
                        }

                        // Surcharges are numbered 1-based in collection order. The surcharge tax
                        // section repeats this count so its rows match.
                        int surchargeCount = 0;
                        // Surcharges hang directly off the header, not off lines. An empty
                        // collection writes nothing and leaves the flag as it is.
                        foreach (ESDRecordInvoiceSurcharge esRInvoiceSurcharge in esRecordSupplierInvoice.surcharges)
                        {
                            // Incremented before the insert, so the first surcharge is number 1.
                            surchargeCount++;

                            // Build the import Invoice surcharge data query
                            builtDataQuery = supplierInvoiceImportSurcharge.builtDataQuery;
                            // A new value list per surcharge row.
                            preparedDataValueParameters = new List<KeyValuePair<int, DataMappingImportField>>();
                            // Each surcharge carries the header key read back after the header
                            // insert.
                            preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportSurcharge.exportFieldMap, "keySupplierInvoiceID"), 
                                new DataMappingImportField("keySupplierInvoiceID", esRecordSupplierInvoice.keySupplierInvoiceID)));
                            // The surcharge key, code, label, description and language are
                            // forwarded as given.
                            preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportSurcharge.exportFieldMap, "keySurchargeID"), 
                                new DataMappingImportField("keySurchargeID", esRInvoiceSurcharge.keySurchargeID)));
                            preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportSurcharge.exportFieldMap, "surchargeCode"), 
                                new DataMappingImportField("surchargeCode", esRInvoiceSurcharge.surchargeCode)));
                            preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportSurcharge.exportFieldMap, "surchargeLabel"), 
                                new DataMappingImportField("surchargeLabel", esRInvoiceSurcharge.surchargeLabel)));
                            preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportSurcharge.exportFieldMap, "surchargeDescription"), 
                                new DataMappingImportField("surchargeDescription", esRInvoiceSurcharge.surchargeDescription)));
                            preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportSurcharge.exportFieldMap, "language"), 
                                new DataMappingImportField("language", esRInvoiceSurcharge.language)));
                            // Surcharge prices and undiscounted prices are copied from the
                            // surcharge record, not recomputed.
                            preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportSurcharge.exportFieldMap, "priceExTax"), 
                                new DataMappingImportField("priceExTax", esRInvoiceSurcharge.priceExTax)));
                            preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportSurcharge.exportFieldMap, "priceIncTax"), 
                                new DataMappingImportField("priceIncTax", esRInvoiceSurcharge.priceIncTax)));
                            preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportSurcharge.exportFieldMap, "priceTax"), 
                                new DataMappingImportField("priceTax", esRInvoiceSurcharge.priceTax)));
                            preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportSurcharge.exportFieldMap, "priceUndiscountedExTax"), 
                                new DataMappingImportField("priceUndiscountedExTax", esRInvoiceSurcharge.priceUndiscountedExTax)));
                            preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportSurcharge.exportFieldMap, "priceUndiscountedIncTax"), 
                                new DataMappingImportField("priceUndiscountedIncTax", esRInvoiceSurcharge.priceUndiscountedIncTax)));
                            preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportSurcharge.exportFieldMap, "priceUndiscountedTax"), 
                                new DataMappingImportField("priceUndiscountedTax", esRInvoiceSurcharge.priceUndiscountedTax)));
                            // The surcharge's 1-based position. With two surcharges they are sent
                            // as 1 and 2, and their taxes use the same numbers.
                            preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportSurcharge.exportFieldMap, "surchargeLineNumber"), 
                                new DataMappingImportField("surchargeLineNumber", surchargeCount)));
                            // The surcharge's incoming internalID, replaced below when a lookup is
                            // configured.
                            preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportSurcharge.exportFieldMap, "internalID"), 
                                new DataMappingImportField("internalID", esRInvoiceSurcharge.internalID)));
                            // Builds the surcharge insert from the surcharge mapping.
                            setOrderedInsertPrepareStatementField(odbcCommand, supplierInvoiceImportSurcharge.exportFieldMap, preparedDataValueParameters, writeDataWithPreparedStatements, ref builtDataQuery);

                            // Logs the surcharge query with code 108.
                            Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Invoice", 
                                                         108, builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                            odbcCommand.CommandText = builtDataQuery;
                            // Prepared for each surcharge.
                            odbcCommand.Prepare();
                            
                            // The affected-row count is checked just below.
                            executeNonQueryResult = odbcCommand.ExecuteNonQuery();
                            // Clears the parameters after the insert, as the line sections do.
                            odbcCommand.Parameters.Clear();
                            // Only a single-row insert leads to the surcharge ID lookup.
                            if (executeNonQueryResult == 1)
                            {
                                // Get the id of the surcharge line
                                if (!String.IsNullOrWhiteSpace(supplierInvoiceImportSurcharge.buildDataQuerySelectRecordIDQuery))
                                {
                                    // A blank lookup query leaves the surcharge internalID
                                    // unchanged.
                                    Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Invoice", 
                                                                 108, supplierInvoiceImportSurcharge.buildDataQuerySelectRecordIDQuery, 
                                                                 DATA_SOURCE_INTERNAL_NAME);
                                    // Same command and session as the surcharge insert.
                                    odbcCommand.CommandText = supplierInvoiceImportSurcharge.buildDataQuerySelectRecordIDQuery;
                                    odbcCommand.Prepare();

                                    // Reads the generated surcharge ID.
                                    OdbcDataReader orderSurchargeImportResultReader = odbcCommand.ExecuteReader();
                                    // Cleared after the reader so the next surcharge starts clean.
                                    odbcCommand.Parameters.Clear();
                                    if (orderSurchargeImportResultReader.Read())
                                    {
                                        // The surcharge's internalID now holds the ID read back.
                                        // The surcharge tax section sends it as
                                        // keySupplierInvoiceSurchargeID, so surcharges must be
                                        // written before their taxes.
                                        esRInvoiceSurcharge.internalID = orderSurchargeImportResultReader[0].ToString();
                                    }
                                    // Closed before the next surcharge insert.
                                    orderSurchargeImportResultReader.Close();
                                }
                            }
                            else
                            {
                                // Stops the surcharge tax and payment sections. The remaining
                                // surcharges are still sent.
                                continueDataImport = false;
                            }
                        }
                    }



                    //
                    // Import the surcharge taxes 
                    //
                    if (continueDataImport
                        && supplierInvoiceImportSurchargeTax != null 
                        && supplierInvoiceImportSurchargeTax.adaptorDataSource != null
                        && supplierInvoiceImportSurchargeTax.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.ODBC 
                        && supplierInvoiceImportSurchargeTax.adaptorDataSource.adaptorDataSourceID == adaptorDataSourceID)
                    {
                        // Import the invoice surcharge taxes
                        odbcCommand = new OdbcCommand();
                        // The surcharge tax section's command, on the shared connection.
                        odbcCommand.Connection = customerLinkerDBConnection;
                        if (supplierInvoiceDataSourceImport.writeDataWithTransactions)
                        {
                            odbcCommand.Transaction = dbTransaction;
                        }

                        // Surcharge numbering restarts at zero so each tax gets its surcharge's
                        // number.
                        int surchargeCount = 0;
                        // Walks the surcharges in the same order as the surcharge section.
                        foreach (ESDRecordInvoiceSurcharge esRInvoiceSurcharge in esRecordSupplierInvoice.surcharges)
                        {
                            // Incremented for every surcharge, even one with no taxes, keeping the
                            // numbering in step with the surcharge rows.
                            surchargeCount++;

                            // Get the surcharge taxes
                            foreach (ESDRecordInvoiceLineTax esRInvoiceSurchargeTax in esRInvoiceSurcharge.taxes)
                            {
                                // Build the import Invoice surcharge tax data query
                                builtDataQuery = supplierInvoiceImportSurchargeTax.builtDataQuery;
                                // A new value list per surcharge tax row.
                                preparedDataValueParameters = new List<KeyValuePair<int, DataMappingImportField>>();
                                // Each surcharge tax carries the header key.
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportSurchargeTax.exportFieldMap, "keySupplierInvoiceID"), 
                                    new DataMappingImportField("keySupplierInvoiceID", esRecordSupplierInvoice.keySupplierInvoiceID)));
                                // The parent surcharge is identified by its internalID, updated by
                                // the surcharge section's lookup when configured.
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportSurchargeTax.exportFieldMap, "keySupplierInvoiceSurchargeID"), 
                                    new DataMappingImportField("keySupplierInvoiceSurchargeID", esRInvoiceSurcharge.internalID)));
                                // Surcharge taxes use the same record type as line taxes, so the
                                // same key, code, label and rate fields are sent.
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportSurchargeTax.exportFieldMap, "keyTaxcodeID"), 
                                    new DataMappingImportField("keyTaxcodeID", esRInvoiceSurchargeTax.keyTaxcodeID)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportSurchargeTax.exportFieldMap, "taxcode"), 
                                    new DataMappingImportField("taxcode", esRInvoiceSurchargeTax.taxcode)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportSurchargeTax.exportFieldMap, "taxcodeLabel"), 
                                    new DataMappingImportField("taxcodeLabel", esRInvoiceSurchargeTax.taxcodeLabel)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportSurchargeTax.exportFieldMap, "taxRate"), 
                                    new DataMappingImportField("taxRate", esRInvoiceSurchargeTax.taxRate)));
                                // Language, quantity and tax amounts are forwarded from the tax
                                // record as given.
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportSurchargeTax.exportFieldMap, "language"), 
                                    new DataMappingImportField("language", esRInvoiceSurchargeTax.language)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportSurchargeTax.exportFieldMap, "quantity"), 
                                    new DataMappingImportField("quantity", esRInvoiceSurchargeTax.quantity)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportSurchargeTax.exportFieldMap, "priceTax"), 
                                    new DataMappingImportField("priceTax", esRInvoiceSurchargeTax.priceTax)));
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportSurchargeTax.exportFieldMap, "priceTotalTax"), 
                                    new DataMappingImportField("priceTotalTax", esRInvoiceSurchargeTax.priceTotalTax)));
                                // The tax's incoming internalID, replaced below when a lookup is
                                // configured.
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportSurchargeTax.exportFieldMap, "internalID"), 
                                    new DataMappingImportField("internalID", esRInvoiceSurchargeTax.internalID)));
                                // The parent surcharge's 1-based position, matching the
                                // surchargeLineNumber it was written with.
                                preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportSurchargeTax.exportFieldMap, "surchargeLineNumber"), 
                                    new DataMappingImportField("surchargeLineNumber", surchargeCount)));
                                // Builds the surcharge tax insert from its mapping.
                                setOrderedInsertPrepareStatementField(odbcCommand, supplierInvoiceImportSurchargeTax.exportFieldMap, preparedDataValueParameters, writeDataWithPreparedStatements, ref builtDataQuery);

                                // Logs the surcharge tax query with code 108.
                                Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Invoice", 
                                                             108, builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                                odbcCommand.CommandText = builtDataQuery;
                                // Prepared for each surcharge tax row.
                                odbcCommand.Prepare();

                                // The same exactly-one-row rule.
                                executeNonQueryResult = odbcCommand.ExecuteNonQuery();
                                // Clears the parameters before the lookup and the next tax row.
                                odbcCommand.Parameters.Clear();
                                // Only a single affected row leads to reading back the surcharge
                                // tax ID.
                                if (executeNonQueryResult == 1)
                                {
                                    // Get the id of the record
                                    if (!String.IsNullOrWhiteSpace(supplierInvoiceImportSurchargeTax.buildDataQuerySelectRecordIDQuery))
                                    {
                                        // A blank lookup query skips reading the ID.
                                        Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Invoice", 
                                                                     108, supplierInvoiceImportSurchargeTax.buildDataQuerySelectRecordIDQuery, 
                                                                     DATA_SOURCE_INTERNAL_NAME);
                                        // Same command and session as the surcharge tax insert.
                                        odbcCommand.CommandText = supplierInvoiceImportSurchargeTax.buildDataQuerySelectRecordIDQuery;
                                        odbcCommand.Prepare();

                                        // Reads the generated surcharge tax ID.
                                        OdbcDataReader orderSurchargeTaxImportResultReader = odbcCommand.ExecuteReader();
                                        if (orderSurchargeTaxImportResultReader.Read())
                                        {
                                            // Updates the tax record in place for the caller. No
                                            // later section reads it.
                                            esRInvoiceSurchargeTax.internalID = orderSurchargeTaxImportResultReader[0].ToString();
                                        }
                                        // Closed before the next row.
                                        orderSurchargeTaxImportResultReader.Close();
                                    }
                                }
                                else
                                {
                                    // Stops the payment section. The remaining surcharge taxes are
                                    // still sent.
                                    continueDataImport = false;
                                }
                            }
                        }
                    }


                    //
                    // Import the payments 
                    //
                    if (continueDataImport
                        && supplierInvoiceImportPayment != null 
                        && supplierInvoiceImportPayment.adaptorDataSource != null
                        && supplierInvoiceImportPayment.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.ODBC 
                        && supplierInvoiceImportPayment.adaptorDataSource.adaptorDataSourceID == adaptorDataSourceID)
                    {
                        // Import the invoice payments
                        odbcCommand = new OdbcCommand();
                        // The payment section's command, on the shared connection.
                        odbcCommand.Connection = customerLinkerDBConnection;
                        if (supplierInvoiceDataSourceImport.writeDataWithTransactions)
                        {
                            odbcCommand.Transaction = dbTransaction;
                        }

                        int paymentCount = 0;
                        // Payments are written one row each, in collection order, under the
                        // header.
                        foreach (ESDRecordInvoicePayment esRInvoicePayment in esRecordSupplierInvoice.payments)
                        {
                            paymentCount++;

                            // Build the import Invoice payment data query
                            builtDataQuery = supplierInvoiceImportPayment.builtDataQuery;
                            // A new value list per payment row.
                            preparedDataValueParameters = new List<KeyValuePair<int, DataMappingImportField>>();
                            // Each payment carries the header key.
                            preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportPayment.exportFieldMap, "keySupplierInvoiceID"), 
                                new DataMappingImportField("keySupplierInvoiceID", esRecordSupplierInvoice.keySupplierInvoiceID)));
                            // Payment method, amount, receipt and proprietary code come from each
                            // payment record. They are separate from the single payment fields
                            // sent on the header.
                            preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportPayment.exportFieldMap, "paymentMethod"), 
                                new DataMappingImportField("paymentMethod", esRInvoicePayment.paymentMethod)));
                            preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportPayment.exportFieldMap, "paymentAmount"), 
                                new DataMappingImportField("paymentAmount", esRInvoicePayment.paymentAmount)));
                            preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportPayment.exportFieldMap, "paymentReceipt"), 
                                new DataMappingImportField("paymentReceipt", esRInvoicePayment.paymentReceipt)));
                            preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportPayment.exportFieldMap, "paymentProprietaryCode"), 
                                new DataMappingImportField("paymentProprietaryCode", esRInvoicePayment.paymentProprietaryCode)));
                            // The payment's incoming internalID, replaced below when a lookup is
                            // configured.
                            preparedDataValueParameters.Add(new KeyValuePair<int,DataMappingImportField>(getFieldMappingPos(supplierInvoiceImportPayment.exportFieldMap, "internalID"), 
                                new DataMappingImportField("internalID", esRInvoicePayment.internalID)));
                            // Builds the payment insert from the payment mapping.
                            setOrderedInsertPrepareStatementField(odbcCommand, supplierInvoiceImportPayment.exportFieldMap, preparedDataValueParameters, writeDataWithPreparedStatements, ref builtDataQuery);

                            // Logs the payment query with code 108.
                            Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Invoice", 
                                                         108, builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                            odbcCommand.CommandText = builtDataQuery;
                            // Prepared for each payment row.
                            odbcCommand.Prepare();

                            // The affected-row count is checked below.
                            executeNonQueryResult = odbcCommand.ExecuteNonQuery();
                            // Clears the parameters before the lookup and the next payment.
                            odbcCommand.Parameters.Clear();
                            // Only a single affected row leads to reading back the payment ID.
                            if (executeNonQueryResult == 1)
                            {
                                // Get the id of the payment
                                if (!String.IsNullOrWhiteSpace(supplierInvoiceImportPayment.buildDataQuerySelectRecordIDQuery))
                                {
                                    // A blank lookup query leaves the payment internalID
                                    // unchanged.
                                    Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Invoice", 
                                                                 108, supplierInvoiceImportPayment.buildDataQuerySelectRecordIDQuery, 
                                                                 DATA_SOURCE_INTERNAL_NAME);
                                    // Same command and session as the payment insert.
                                    odbcCommand.CommandText = supplierInvoiceImportPayment.buildDataQuerySelectRecordIDQuery;
                                    odbcCommand.Prepare();

                                    // Reads the generated payment ID.
                                    OdbcDataReader orderPaymentImportResultReader = odbcCommand.ExecuteReader();
                                    // Cleared after the reader so the next payment starts clean.
                                    odbcCommand.Parameters.Clear();
                                    if (orderPaymentImportResultReader.Read())
                                    {
                                        // Updates the payment record in place for the caller.
                                        esRInvoicePayment.internalID = orderPaymentImportResultReader[0].ToString();
                                    }
                                    // Closed before the next payment insert.
                                    orderPaymentImportResultReader.Close();
                                }
                            }
                            else
                            {
                                // Marks the import as failed. The remaining payments are still
                                // written, but transactionResult will not be set.
                                continueDataImport = false;
                            }
                        }
                    }


                    // Mark as finished
                    if (continueDataImport)
                    {
                        // Reached only if no exception occurred. It is set only when every insert
                        // that ran affected exactly one row. Skipped sections, such as mappings
                        // for another data source, do not stop it.
                        transactionResult = true;
                    }
                }
                catch (Exception ex)
                {
                    // Error message
                    esDResult.message = Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Invoice", 
                                                                     3, ex.Message + " Query: " + builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                    // The inner catch sets the message with code 3, made of the exception text, "
                    // Query: " and builtDataQuery, for example "<driver error> Query: INSERT ...".
                    // The status becomes RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION.
                    // transactionResult is still false, so the rollback below runs.
                    esDResult.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                }

                // If writing data with transactions, either commit or rollback the transaction
                if (supplierInvoiceDataSourceImport.writeDataWithTransactions)
                {
                    // Commit happens only when every section succeeded. Otherwise the whole import
                    // is rolled back, header included. Without transactions this step is skipped,
                    // and rows already written stay.
                    if (transactionResult)
                    {
                        // If Commit throws, the outer catch replaces the message with a code 102
                        // one and resets transactionResult, so the method does not report success.
                        dbTransaction.Commit();
                    }
                    else
                    {
                        // Undoes every row written through this connection since BeginTransaction,
                        // including rows from loops that carried on after a failed insert.
                        dbTransaction.Rollback();
                    }
                }

                // Shutdown
                customerLinkerDBConnection.Close();
            }
            catch (Exception ex)
            {
                // Catches failures outside the inner try: building the connection string, opening,
                // beginning the transaction, committing, rolling back or closing. It sets the
                // message with code 102 from the exception text alone, with no query, and
                // overwrites any message the inner catch stored.
                esDResult.message = Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Invoice", 
                    102, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                // The same status as an inner failure. Only the message code and text tell the two
                // cases apart.
                esDResult.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                // A commit that throws after transactionResult was set true would otherwise be
                // reported as success. Resetting the flag here stops that.
                transactionResult = false;
            }


            // No errors
            if (transactionResult)
            {
                // The only place success is set. On success the message stays the initial code 105
                // text. After an insert that affected other than one row without any exception,
                // the status stays RESULT_ERROR_UNKNOWN.
                esDResult.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            // The caller gets the result document. The header's ID and the internalID values on
            // the line, tax, profile, attribute, surcharge and payment objects were changed in
            // place and keep those values even when the transaction was rolled back.
            return esDResult;
        }
    }
}
