/*
 * Writes one sales order into an ODBC data source as a chain of inserts: the order header first,
 * then lines, text lines, line taxes, product deliveries, line attribute profiles, line attribute
 * values, surcharges, surcharge taxes and payments, each driven by its own data mapping. Every
 * insert starts from the mapping's builtDataQuery and pairs each record value with the position
 * getFieldMappingPos reports. Both go to setOrderedInsertPrepareStatementField, and the statement
 * then runs on one shared connection and, when enabled, one shared transaction. After an insert,
 * an optional select-ID query reads a key back onto the in-memory record, and later sections use
 * those keys to link child rows to their parents, so the sections must keep their order. A row
 * count other than one skips all later sections, and the returned ESDocument is marked successful
 * only when every section that ran completed and any transaction committed.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using EcommerceStandardsDocuments;
using System.Windows.Forms;
using ConnectorLibrary;
using System.Data.Odbc;

namespace AdaptorGeneric1
{
    public partial class AdaptorDataSourceTypeODBC
    {
        /// <summary>
        /// Takes the order record plus one mapping per kind of row. Only orderSaleImport is needed
        /// in every case; each of the other nine mappings may be null or point at a different data
        /// source, and then its section is skipped without error and without changing the result.
        /// The record is changed in place: keySalesOrderID and the internalID fields of lines,
        /// taxes, deliveries, profiles, attributes, surcharges and payments can be overwritten with
        /// keys read back from the database, so the caller sees those values after the method
        /// returns.
        /// </summary>
        public static ESDocument importOrderSale(AdaptorGeneric1 adaptor, ESDRecordOrderSale esRecordSalesOrder, AdaptorDataMapping orderSaleImport, AdaptorDataMapping orderSaleImportLine, AdaptorDataMapping orderSaleImportLineText, AdaptorDataMapping orderSaleImportLineTax, AdaptorDataMapping orderSaleImportLineAttribute, AdaptorDataMapping orderSaleImportLineAttributeProfile, AdaptorDataMapping orderSaleImportPayment, AdaptorDataMapping orderSaleImportProductDelivery, AdaptorDataMapping orderSaleImportSurcharge, AdaptorDataMapping orderSaleImportSurchargeTax)
        {
            // The document starts as a failure with status RESULT_ERROR_UNKNOWN and a message
            // built with code 105. Only a catch block or the final success check changes the
            // status. A run that ends because some insert did not affect exactly one row, with no
            // exception, therefore returns this initial unknown-error status rather than a
            // configuration error.
            ESDocument esd = new ESDocument(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", 105, "", DATA_SOURCE_INTERNAL_NAME));
            // Becomes true only at the very end of the inner try, once every section has run with
            // all row counts equal to one. It then decides between commit and rollback and whether
            // RESULT_SUCCESS is set. The outer catch clears it again, so a commit or close that
            // throws afterwards is not reported as success.
            bool successfulTransaction = false;
            // Starts true and is cleared by the first insert whose affected-row count is not
            // exactly one. Each section tests it before starting, so a failure in one section
            // skips every later section. The loop in which the failure happened still runs its
            // remaining records, because none of the loops break early.
            bool successfulDBWrite = true;
            // The outer try covers the setup steps, opening the connection, beginning the
            // transaction, commit or rollback and closing. An exception from any of these, or from
            // the cast of the data source, ends in the outer catch with message code 102 and a
            // configuration-error status.
            try
            {
                // One command variable is reused through the method, but each section assigns a
                // new OdbcCommand, so statement text and parameters from the previous section
                // never carry over into the next one.
                OdbcCommand dbCommand;
                // Reader for the optional select-ID queries; each reader is closed right after its
                // first row has been consulted, before the command is reused.
                OdbcDataReader dbDataReader;
                AdaptorDataSourceODBC dataSourceODBC;
                // Single connection shared by every section. All inserts and ID lookups go through
                // it, which is why each child section requires its mapping's data source to have
                // the same adaptorDataSourceID as the header's.
                OdbcConnection dbConnection;
                // Stays null when writeDataWithTransactions is false. Every use of it, both
                // attaching it to a command and committing or rolling back, sits behind that same
                // flag, so the null value is never dereferenced.
                OdbcTransaction dbTransaction = null;
                // Holds the statement most recently built for an insert. The inner catch appends
                // it to the error message, so it starts empty for a failure that happens before
                // any statement is built. If a select-ID query is what throws, it still holds the
                // text of the insert that came just before that lookup.
                string SQLCommand = "";
                // Identifier of the header's data source. A child section runs only when its own
                // mapping's data source has this same ID, because all statements run on the one
                // connection opened from the header's settings.
                int adaptorDataSourceID = orderSaleImport.adaptorDataSource.adaptorDataSourceID;
                // The header mapping's data source must be an AdaptorDataSourceODBC. Any other
                // type makes this cast throw InvalidCastException, and a null header mapping or
                // data source throws even earlier; both end in the outer catch as a configuration
                // error.
                dataSourceODBC = (AdaptorDataSourceODBC)orderSaleImport.adaptorDataSource;
                // Read once and passed unchanged to every setOrderedInsertPrepareStatementField
                // call in this method, which decides how the field values reach each statement.
                bool prepareDataWriteStatements = dataSourceODBC.writeDataWithPreparedStatements;
                // The connection string comes from the data source name, user name and password
                // through getODBCConnectionString; creating the connection does not open it yet.
                dbConnection = new OdbcConnection(getODBCConnectionString(dataSourceODBC.dataSourceName, dataSourceODBC.dataSourceUserName, dataSourceODBC.dataSourceUserPassword));
                // Opening outside the inner try means a failure to connect is reported by the
                // outer catch with code 102 and the exception message only, with no query text
                // attached.
                dbConnection.Open();
                // With transactions enabled, every insert for this order shares one transaction,
                // so a failed row count or exception discards the header and all child rows
                // together. Without transactions, each insert that succeeded stays written even
                // when a later one fails.
                if (dataSourceODBC.writeDataWithTransactions)
                {
                    // Begun before any command is created, because each section attaches its new
                    // command to this one transaction object.
                    dbTransaction = dbConnection.BeginTransaction();
                }
                // The inner try wraps every insert and lookup. Its catch records the exception
                // text together with SQLCommand, and execution then falls through to the
                // commit-or-rollback step, which rolls back because successfulTransaction is still
                // false at that point.
                try
                {
                    //################################################################
                    // ORDER
                    //################################################################
                    dbCommand = new OdbcCommand();
                    // Binding the command to the already open connection; each later section
                    // repeats the same three steps on its own new command.
                    dbCommand.Connection = dbConnection;
                    if (dataSourceODBC.writeDataWithTransactions)
                    {
                        // Commands on a connection with an open transaction are attached to it
                        // explicitly; the check mirrors the one that created dbTransaction, so the
                        // reference is non-null whenever it is assigned here.
                        dbCommand.Transaction = dbTransaction;
                    }
                    // The header insert starts from the mapping's prebuilt query text.
                    // setOrderedInsertPrepareStatementField receives this string by reference and
                    // may replace it with the final statement.
                    SQLCommand = orderSaleImport.builtDataQuery;
                    // Each entry pairs the position that getFieldMappingPos reports for a field
                    // name within exportFieldMap with a DataMappingImportField holding that name
                    // and the record's value. The sections below rebuild a new list for every
                    // record they write.
                    List<KeyValuePair<int, DataMappingImportField>> fieldMapping = new List<KeyValuePair<int, DataMappingImportField>>();
                    // Every header field is offered, whatever the mapping actually contains; the
                    // name in each DataMappingImportField is the same string used for the
                    // exportFieldMap lookup. The four array fields, customerAuthorityNumbers,
                    // customerAuthorityNumberLabels, customerAuthorityNumberTypes and
                    // invoiceNumbers, contribute only their first element, and an empty array
                    // yields an empty string. So an order with two invoice numbers writes only the
                    // first one. A null array throws on Length and ends in the inner catch.
                    fieldMapping.AddRange(new[] {
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "internalID"), new DataMappingImportField("internalID", esRecordSalesOrder.internalID) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "salesOrderCode"), new DataMappingImportField("salesOrderCode", esRecordSalesOrder.salesOrderCode) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "keySalesOrderID"), new DataMappingImportField("keySalesOrderID", esRecordSalesOrder.keySalesOrderID) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "salesOrderNumber"), new DataMappingImportField("salesOrderNumber", esRecordSalesOrder.salesOrderNumber) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "keyCustomerAccountID"), new DataMappingImportField("keyCustomerAccountID", esRecordSalesOrder.keyCustomerAccountID) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "customerAccountCode"), new DataMappingImportField("customerAccountCode", esRecordSalesOrder.customerAccountCode) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "customerAccountName"), new DataMappingImportField("customerAccountName", esRecordSalesOrder.customerAccountName) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "sentDate"), new DataMappingImportField("sentDate", esRecordSalesOrder.sentDate) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "processedDate"), new DataMappingImportField("processedDate", esRecordSalesOrder.processedDate) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "dispatchedDate"), new DataMappingImportField("dispatchedDate", esRecordSalesOrder.dispatchedDate) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "receivedDate"), new DataMappingImportField("receivedDate", esRecordSalesOrder.receivedDate) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "modifiedDate"), new DataMappingImportField("modifiedDate", esRecordSalesOrder.modifiedDate) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "createdDate"), new DataMappingImportField("createdDate", esRecordSalesOrder.createdDate) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "eCommerceUserID"), new DataMappingImportField("eCommerceUserID", esRecordSalesOrder.eCommerceUserID) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "eCommerceUserName"), new DataMappingImportField("eCommerceUserName", esRecordSalesOrder.eCommerceUserName) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "eCommerceSystemID"), new DataMappingImportField("eCommerceSystemID", esRecordSalesOrder.eCommerceSystemID) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "keySalesRepID"), new DataMappingImportField("keySalesRepID", esRecordSalesOrder.keySalesRepID) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "salesRepCode"), new DataMappingImportField("salesRepCode", esRecordSalesOrder.salesRepCode) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "salesRepName"), new DataMappingImportField("salesRepName", esRecordSalesOrder.salesRepName) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "salesRepIndividual"), new DataMappingImportField("salesRepIndividual", esRecordSalesOrder.salesRepIndividual) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "customerEntity"), new DataMappingImportField("customerEntity", esRecordSalesOrder.customerEntity) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "customerPersonName"), new DataMappingImportField("customerPersonName", esRecordSalesOrder.customerPersonName) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "customerOrgName"), new DataMappingImportField("customerOrgName", esRecordSalesOrder.customerOrgName) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "customerAuthorityNumbers"), new DataMappingImportField("customerAuthorityNumbers", esRecordSalesOrder.customerAuthorityNumbers.Length > 0 ? esRecordSalesOrder.customerAuthorityNumbers[0] : "") ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "customerAuthorityNumberLabels"), new DataMappingImportField("customerAuthorityNumberLabels", esRecordSalesOrder.customerAuthorityNumberLabels.Length > 0 ? esRecordSalesOrder.customerAuthorityNumberLabels[0] : "") ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "customerAuthorityNumberTypes"), new DataMappingImportField("customerAuthorityNumberTypes", esRecordSalesOrder.customerAuthorityNumberTypes.Length > 0 ? esRecordSalesOrder.customerAuthorityNumberTypes[0].ToString() : "") ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "currencyISOCode"), new DataMappingImportField("currencyISOCode", esRecordSalesOrder.currencyISOCode) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "paymentStatus"), new DataMappingImportField("paymentStatus", esRecordSalesOrder.paymentStatus) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "paymentMethod"), new DataMappingImportField("paymentMethod", esRecordSalesOrder.paymentMethod) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "paymentProprietaryCode"), new DataMappingImportField("paymentProprietaryCode", esRecordSalesOrder.paymentProprietaryCode) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "paymentReceipt"), new DataMappingImportField("paymentReceipt", esRecordSalesOrder.paymentReceipt) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "paymentAmount"), new DataMappingImportField("paymentAmount", esRecordSalesOrder.paymentAmount) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "purchaseOrderNumber"), new DataMappingImportField("purchaseOrderNumber", esRecordSalesOrder.purchaseOrderNumber) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "purchaserSystemID"), new DataMappingImportField("purchaserSystemID", esRecordSalesOrder.purchaserSystemID) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "purchaserSystemName"), new DataMappingImportField("purchaserSystemName", esRecordSalesOrder.purchaserSystemName) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "purchaserSystemCode"), new DataMappingImportField("purchaserSystemCode", esRecordSalesOrder.purchaserSystemCode) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "sellerSystemID"), new DataMappingImportField("sellerSystemID", esRecordSalesOrder.sellerSystemID) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "sellerSystemName"), new DataMappingImportField("sellerSystemName", esRecordSalesOrder.sellerSystemName) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "sellerSystemCode"), new DataMappingImportField("sellerSystemCode", esRecordSalesOrder.sellerSystemCode) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "invoiceNumbers"), new DataMappingImportField("invoiceNumbers", esRecordSalesOrder.invoiceNumbers.Length > 0 ? esRecordSalesOrder.invoiceNumbers[0] : "") ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "deliveryDescription"), new DataMappingImportField("deliveryDescription", esRecordSalesOrder.deliveryDescription) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "deliveryContact"), new DataMappingImportField("deliveryContact", esRecordSalesOrder.deliveryContact) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "deliveryOrgName"), new DataMappingImportField("deliveryOrgName", esRecordSalesOrder.deliveryOrgName) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "deliveryEmail"), new DataMappingImportField("deliveryEmail", esRecordSalesOrder.deliveryEmail) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "deliveryPhone"), new DataMappingImportField("deliveryPhone", esRecordSalesOrder.deliveryPhone) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "deliveryFax"), new DataMappingImportField("deliveryFax", esRecordSalesOrder.deliveryFax) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "deliveryAddress1"), new DataMappingImportField("deliveryAddress1", esRecordSalesOrder.deliveryAddress1) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "deliveryAddress2"), new DataMappingImportField("deliveryAddress2", esRecordSalesOrder.deliveryAddress2) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "deliveryAddress3"), new DataMappingImportField("deliveryAddress3", esRecordSalesOrder.deliveryAddress3) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "deliveryPostcode"), new DataMappingImportField("deliveryPostcode", esRecordSalesOrder.deliveryPostcode) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "deliveryRegionName"), new DataMappingImportField("deliveryRegionName", esRecordSalesOrder.deliveryRegionName) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "deliveryCountryName"), new DataMappingImportField("deliveryCountryName", esRecordSalesOrder.deliveryCountryName) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "deliveryCountryCodeISO2"), new DataMappingImportField("deliveryCountryCodeISO2", esRecordSalesOrder.deliveryCountryCodeISO2) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "deliveryCountryCodeISO3"), new DataMappingImportField("deliveryCountryCodeISO3", esRecordSalesOrder.deliveryCountryCodeISO3) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "deliveryPurchaseOrderCode"), new DataMappingImportField("deliveryPurchaseOrderCode", esRecordSalesOrder.deliveryPurchaseOrderCode) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "billingDescription"), new DataMappingImportField("billingDescription", esRecordSalesOrder.billingDescription) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "billingContact"), new DataMappingImportField("billingContact", esRecordSalesOrder.billingContact) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "billingOrgName"), new DataMappingImportField("billingOrgName", esRecordSalesOrder.billingOrgName) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "billingEmail"), new DataMappingImportField("billingEmail", esRecordSalesOrder.billingEmail) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "billingPhone"), new DataMappingImportField("billingPhone", esRecordSalesOrder.billingPhone) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "billingFax"), new DataMappingImportField("billingFax", esRecordSalesOrder.billingFax) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "billingAddress1"), new DataMappingImportField("billingAddress1", esRecordSalesOrder.billingAddress1) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "billingAddress2"), new DataMappingImportField("billingAddress2", esRecordSalesOrder.billingAddress2) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "billingAddress3"), new DataMappingImportField("billingAddress3", esRecordSalesOrder.billingAddress3) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "billingPostcode"), new DataMappingImportField("billingPostcode", esRecordSalesOrder.billingPostcode) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "billingRegionName"), new DataMappingImportField("billingRegionName", esRecordSalesOrder.billingRegionName) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "billingCountryName"), new DataMappingImportField("billingCountryName", esRecordSalesOrder.billingCountryName) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "billingCountryCodeISO2"), new DataMappingImportField("billingCountryCodeISO2", esRecordSalesOrder.billingCountryCodeISO2) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "billingCountryCodeISO3"), new DataMappingImportField("billingCountryCodeISO3", esRecordSalesOrder.billingCountryCodeISO3) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "email"), new DataMappingImportField("email", esRecordSalesOrder.email) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "totalLines"), new DataMappingImportField("totalLines", esRecordSalesOrder.totalLines) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "totalProducts"), new DataMappingImportField("totalProducts", esRecordSalesOrder.totalProducts) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "totalLabour"), new DataMappingImportField("totalLabour", esRecordSalesOrder.totalLabour) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "totalDownloads"), new DataMappingImportField("totalDownloads", esRecordSalesOrder.totalDownloads) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "totalPriceExTax"), new DataMappingImportField("totalPriceExTax", esRecordSalesOrder.totalPriceExTax) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "totalPriceIncTax"), new DataMappingImportField("totalPriceIncTax", esRecordSalesOrder.totalPriceIncTax) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "totalTax"), new DataMappingImportField("totalTax", esRecordSalesOrder.totalTax) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "totalWeight"), new DataMappingImportField("totalWeight", esRecordSalesOrder.totalWeight) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "totalVolume"), new DataMappingImportField("totalVolume", esRecordSalesOrder.totalVolume) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "totalSurchargeItems"), new DataMappingImportField("totalSurchargeItems", esRecordSalesOrder.totalSurchargeItems) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "totalSurchargeExTax"), new DataMappingImportField("totalSurchargeExTax", esRecordSalesOrder.totalSurchargeExTax) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "totalSurchargeIncTax"), new DataMappingImportField("totalSurchargeIncTax", esRecordSalesOrder.totalSurchargeIncTax) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "totalSurchargeTax"), new DataMappingImportField("totalSurchargeTax", esRecordSalesOrder.totalSurchargeTax) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "totalPriceUndiscountedExTax"), new DataMappingImportField("totalPriceUndiscountedExTax", esRecordSalesOrder.totalPriceUndiscountedExTax) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "totalPriceUndiscountedIncTax"), new DataMappingImportField("totalPriceUndiscountedIncTax", esRecordSalesOrder.totalPriceUndiscountedIncTax) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "totalPriceUndiscountedTax"), new DataMappingImportField("totalPriceUndiscountedTax", esRecordSalesOrder.totalPriceUndiscountedTax) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "instructions"), new DataMappingImportField("instructions", esRecordSalesOrder.instructions) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "freightCarrierCode"), new DataMappingImportField("freightCarrierCode", esRecordSalesOrder.freightCarrierCode) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "freightCarrierName"), new DataMappingImportField("freightCarrierName", esRecordSalesOrder.freightCarrierName) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "freightSystemRefCode"), new DataMappingImportField("freightSystemRefCode", esRecordSalesOrder.freightSystemRefCode) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "freightCarrierConsignCode"), new DataMappingImportField("freightCarrierConsignCode", esRecordSalesOrder.freightCarrierConsignCode) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "freightCarrierTrackingCode"), new DataMappingImportField("freightCarrierTrackingCode", esRecordSalesOrder.freightCarrierTrackingCode) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "freightCarrierServiceCode"), new DataMappingImportField("freightCarrierServiceCode", esRecordSalesOrder.freightCarrierServiceCode) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "freightCarrierAccountCode"), new DataMappingImportField("freightCarrierAccountCode", esRecordSalesOrder.freightCarrierAccountCode) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "isDropship"), new DataMappingImportField("isDropship", esRecordSalesOrder.isDropship) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "keyLocationID"), new DataMappingImportField("keyLocationID", esRecordSalesOrder.keyLocationID) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "locationCode"), new DataMappingImportField("locationCode", esRecordSalesOrder.locationCode) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "locationName"), new DataMappingImportField("locationName", esRecordSalesOrder.locationName) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "isMultiLocation"), new DataMappingImportField("isMultiLocation", esRecordSalesOrder.isMultiLocation) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "externalKeyLocationID"), new DataMappingImportField("externalKeyLocationID", esRecordSalesOrder.externalKeyLocationID) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "externalLocationCode"), new DataMappingImportField("externalLocationCode", esRecordSalesOrder.externalLocationCode) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "externalLocationName"), new DataMappingImportField("externalLocationName", esRecordSalesOrder.externalLocationName) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "shippingMethod"), new DataMappingImportField("shippingMethod", esRecordSalesOrder.shippingMethod) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "accountDiscountRate"), new DataMappingImportField("accountDiscountRate", esRecordSalesOrder.accountDiscountRate) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "accountTerritory"), new DataMappingImportField("accountTerritory", esRecordSalesOrder.accountTerritory) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "isProductsDelivered"), new DataMappingImportField("isProductsDelivered", esRecordSalesOrder.isProductsDelivered) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "totalVolumeMeasureCode"), new DataMappingImportField("totalVolumeMeasureCode", esRecordSalesOrder.totalVolumeMeasureCode) ),
                            new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImport.exportFieldMap, "totalWeightMeasureCode"), new DataMappingImportField("totalWeightMeasureCode", esRecordSalesOrder.totalWeightMeasureCode) )
                        });

                    // Receives the command, the mapping's field map, the position and value pairs
                    // and the prepare flag. Because SQLCommand is passed by ref, whatever text it
                    // leaves there is exactly what is logged and executed next. It is also handed
                    // the command object itself.
                    setOrderedInsertPrepareStatementField(dbCommand, orderSaleImport.exportFieldMap, fieldMapping, prepareDataWriteStatements, ref SQLCommand);

                    // Builds a message with code 108 from the final statement text. The return
                    // value is discarded here, unlike the calls in the catch blocks, which store
                    // it in esd.message.
                    Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", 108, SQLCommand, DATA_SOURCE_INTERNAL_NAME);
                    // Assigned only after the ref call, so the statement text that call produced
                    // is the text that runs.
                    dbCommand.CommandText = SQLCommand;
                    // Prepare is called before every execution in this method, including the
                    // select-ID lookups, each time after CommandText has been set.
                    dbCommand.Prepare();
                    // ExecuteNonQuery returns the number of rows affected, and the header insert
                    // counts as written only if that number is exactly one.
                    int rowCount = dbCommand.ExecuteNonQuery();
                    // Exactly one affected row counts as success. A result of 0 or 2 clears
                    // successfulDBWrite, and so does -1, which ADO.NET returns for statements that
                    // are not inserts, updates or deletes.
                    if (rowCount == 1)
                    {
                        // The select-ID step is optional. With a blank query the record keeps the
                        // keySalesOrderID it arrived with, and that value is what every child
                        // section writes as keySalesOrderID.
                        if (!string.IsNullOrWhiteSpace(orderSaleImport.buildDataQuerySelectRecordIDQuery))
                        {
                            // Logged with code 108 in the same way as the insert, with the return
                            // value again discarded.
                            Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", 108, orderSaleImport.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);
                            // The same command object is reused for the lookup. Only its
                            // CommandText is replaced, so any parameters attached for the header
                            // insert are still present when the lookup runs, because this block
                            // never clears them.
                            dbCommand.CommandText = orderSaleImport.buildDataQuerySelectRecordIDQuery;
                            dbCommand.Prepare();
                            // Runs on the same connection and, when enabled, the same transaction
                            // as the insert, so the lookup can see the row that was just inserted
                            // even though it is not yet committed.
                            dbDataReader = dbCommand.ExecuteReader();
                            // Only the first row is consulted. If the query returns no rows, the
                            // existing keySalesOrderID is kept, and any extra rows or columns are
                            // ignored.
                            if (dbDataReader.Read())
                            {
                                // Column 0 is converted with ToString, so a numeric key becomes
                                // its text form and a database NULL, returned as DBNull, becomes
                                // an empty string. The value overwrites keySalesOrderID on the
                                // caller's record, and every later section writes it as the parent
                                // order key.
                                esRecordSalesOrder.keySalesOrderID = dbDataReader[0].ToString();
                            }
                            // Closed before the command is reused or replaced, because the one
                            // connection is needed by every statement that follows.
                            dbDataReader.Close();
                        }
                    }
                    else
                    {
                        // A header that did not insert exactly one row clears the flag, so every
                        // child section below is skipped and the order is not reported as a
                        // success.
                        successfulDBWrite = false;
                    }

                    //################################################################
                    // ORDER LINE
                    //################################################################
                    if (successfulDBWrite
                        && orderSaleImportLine != null
                        && orderSaleImportLine.adaptorDataSource != null
                        && orderSaleImportLine.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.ODBC
                        && orderSaleImportLine.adaptorDataSource.adaptorDataSourceID == adaptorDataSourceID
                        )
                    {
                        // Reached only when the header write succeeded and the line mapping exists
                        // with an ODBC data source whose ID matches the header's. A null mapping
                        // or a different data source skips all lines silently and leaves the
                        // result unchanged. A new command is created so the header's text and
                        // parameters are not reused.
                        dbCommand = new OdbcCommand();
                        dbCommand.Connection = dbConnection;
                        if (dataSourceODBC.writeDataWithTransactions)
                        {
                            // Attached to the shared transaction so that line inserts commit or
                            // roll back together with the header.
                            dbCommand.Transaction = dbTransaction;
                        }
                        // One-based position of each line within esRecordSalesOrder.lines, counted
                        // over all lines including text lines. The text-line, tax, delivery and
                        // attribute sections count the same way, so their lineNumber values agree
                        // for a given line.
                        int orderLine = 0;
                        // Iterates the record's lines in list order; a null lines collection
                        // throws here and is reported by the inner catch.
                        foreach (ESDRecordOrderSaleLine esrl in esRecordSalesOrder.lines)
                        {
                            // Incremented before the type check, so skipped text lines still use
                            // up a number. For a non-text line, a text line and another non-text
                            // line, this section writes lineNumber 1 and 3, and the text-line
                            // section writes 2.
                            orderLine++;
                            // ToUpper makes the test ignore case, so "text" and "Text" also count
                            // as text lines and are left for the next section. A null lineType
                            // throws here.
                            if (esrl.lineType.ToUpper() != "TEXT") // dont process if this is a text line
                            {
                                // Each line starts again from the unmodified template, because the
                                // previous line's ref call may have rewritten SQLCommand.
                                SQLCommand = orderSaleImportLine.builtDataQuery;
                                // A fresh list for every line, so no value from the previous line
                                // is offered again.
                                fieldMapping = new List<KeyValuePair<int, DataMappingImportField>>();
                                // lineNumber comes from the running counter, and keySalesOrderID
                                // comes from the header, possibly as read back by the header
                                // lookup. The remaining values come directly from the line record,
                                // with internalID as it stands before this insert.
                                fieldMapping.AddRange(new[] {
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLine.exportFieldMap, "lineNumber"), new DataMappingImportField("lineNumber", orderLine) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLine.exportFieldMap, "keySalesOrderID"), new DataMappingImportField("keySalesOrderID", esRecordSalesOrder.keySalesOrderID) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLine.exportFieldMap, "lineType"), new DataMappingImportField("lineType", esrl.lineType) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLine.exportFieldMap, "purchaseOrderLineCode"), new DataMappingImportField("purchaseOrderLineCode", esrl.purchaseOrderLineCode) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLine.exportFieldMap, "purchaseOrderLineNumber"), new DataMappingImportField("purchaseOrderLineNumber", esrl.purchaseOrderLineNumber) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLine.exportFieldMap, "purchaseOrderUnitName"), new DataMappingImportField("purchaseOrderUnitName", esrl.purchaseOrderUnitName) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLine.exportFieldMap, "purchaseOrderKeyPurchaseUnitID"), new DataMappingImportField("purchaseOrderKeyPurchaseUnitID", esrl.purchaseOrderKeyPurchaseUnitID) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLine.exportFieldMap, "purchaseOrderPriceExTax"), new DataMappingImportField("purchaseOrderPriceExTax", esrl.purchaseOrderPriceExTax) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLine.exportFieldMap, "purchaseOrderPriceIncTax"), new DataMappingImportField("purchaseOrderPriceIncTax", esrl.purchaseOrderPriceIncTax) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLine.exportFieldMap, "purchaseOrderPriceTax"), new DataMappingImportField("purchaseOrderPriceTax", esrl.purchaseOrderPriceTax) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLine.exportFieldMap, "purchaseOrderPriceTotalExTax"), new DataMappingImportField("purchaseOrderPriceTotalExTax", esrl.purchaseOrderPriceTotalExTax) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLine.exportFieldMap, "purchaseOrderPriceTotalIncTax"), new DataMappingImportField("purchaseOrderPriceTotalIncTax", esrl.purchaseOrderPriceTotalIncTax) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLine.exportFieldMap, "purchaseOrderPriceTotalTax"), new DataMappingImportField("purchaseOrderPriceTotalTax", esrl.purchaseOrderPriceTotalTax) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLine.exportFieldMap, "locationCode"), new DataMappingImportField("locationCode", esrl.locationCode) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLine.exportFieldMap, "locationName"), new DataMappingImportField("locationName", esrl.locationName) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLine.exportFieldMap, "keyLocationID"), new DataMappingImportField("keyLocationID", esrl.keyLocationID) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLine.exportFieldMap, "UNSPSC"), new DataMappingImportField("UNSPSC", esrl.UNSPSC) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLine.exportFieldMap, "language"), new DataMappingImportField("language", esrl.language) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLine.exportFieldMap, "quantity"), new DataMappingImportField("quantity", esrl.quantity) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLine.exportFieldMap, "priceExTax"), new DataMappingImportField("priceExTax", esrl.priceExTax) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLine.exportFieldMap, "priceIncTax"), new DataMappingImportField("priceIncTax", esrl.priceIncTax) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLine.exportFieldMap, "priceTax"), new DataMappingImportField("priceTax", esrl.priceTax) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLine.exportFieldMap, "priceTotalExTax"), new DataMappingImportField("priceTotalExTax", esrl.priceTotalExTax) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLine.exportFieldMap, "priceTotalIncTax"), new DataMappingImportField("priceTotalIncTax", esrl.priceTotalIncTax) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLine.exportFieldMap, "priceTotalTax"), new DataMappingImportField("priceTotalTax", esrl.priceTotalTax) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLine.exportFieldMap, "priceTotalUndiscountedExTax"), new DataMappingImportField("priceTotalUndiscountedExTax", esrl.priceTotalUndiscountedExTax) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLine.exportFieldMap, "priceTotalUndiscountedIncTax"), new DataMappingImportField("priceTotalUndiscountedIncTax", esrl.priceTotalUndiscountedIncTax) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLine.exportFieldMap, "priceTotalUndiscountedTax"), new DataMappingImportField("priceTotalUndiscountedTax", esrl.priceTotalUndiscountedTax) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLine.exportFieldMap, "priceUndiscountedExTax"), new DataMappingImportField("priceUndiscountedExTax", esrl.priceUndiscountedExTax) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLine.exportFieldMap, "priceUndiscountedIncTax"), new DataMappingImportField("priceUndiscountedIncTax", esrl.priceUndiscountedIncTax) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLine.exportFieldMap, "priceUndiscountedTax"), new DataMappingImportField("priceUndiscountedTax", esrl.priceUndiscountedTax) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLine.exportFieldMap, "isPriceFree"), new DataMappingImportField("isPriceFree", esrl.isPriceFree) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLine.exportFieldMap, "entitySetPrice"), new DataMappingImportField("entitySetPrice", esrl.entitySetPrice) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLine.exportFieldMap, "keySellUnitID"), new DataMappingImportField("keySellUnitID", esrl.keySellUnitID) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLine.exportFieldMap, "sellUnitBaseQuantity"), new DataMappingImportField("sellUnitBaseQuantity", esrl.sellUnitBaseQuantity) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLine.exportFieldMap, "unitName"), new DataMappingImportField("unitName", esrl.unitName) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLine.exportFieldMap, "priceReferenceCode"), new DataMappingImportField("priceReferenceCode", esrl.priceReferenceCode) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLine.exportFieldMap, "priceReferenceType"), new DataMappingImportField("priceReferenceType", esrl.priceReferenceType) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLine.exportFieldMap, "isKitted"), new DataMappingImportField("isKitted", esrl.isKitted) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLine.exportFieldMap, "kittedProductSetPrice"), new DataMappingImportField("kittedProductSetPrice", esrl.kittedProductSetPrice) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLine.exportFieldMap, "isReserved"), new DataMappingImportField("isReserved", esrl.isReserved) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLine.exportFieldMap, "keyProductID"), new DataMappingImportField("keyProductID", esrl.keyProductID) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLine.exportFieldMap, "productCode"), new DataMappingImportField("productCode", esrl.productCode) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLine.exportFieldMap, "productName"), new DataMappingImportField("productName", esrl.productName) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLine.exportFieldMap, "productDescription"), new DataMappingImportField("productDescription", esrl.productDescription) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLine.exportFieldMap, "purchaseOrderProductCode"), new DataMappingImportField("purchaseOrderProductCode", esrl.purchaseOrderProductCode) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLine.exportFieldMap, "width"), new DataMappingImportField("width", esrl.width) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLine.exportFieldMap, "height"), new DataMappingImportField("height", esrl.height) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLine.exportFieldMap, "depth"), new DataMappingImportField("depth", esrl.depth) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLine.exportFieldMap, "volume"), new DataMappingImportField("volume", esrl.volume) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLine.exportFieldMap, "weight"), new DataMappingImportField("weight", esrl.weight) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLine.exportFieldMap, "widthUnitMeasureCode"), new DataMappingImportField("widthUnitMeasureCode", esrl.widthUnitMeasureCode) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLine.exportFieldMap, "heightUnitMeasureCode"), new DataMappingImportField("heightUnitMeasureCode", esrl.heightUnitMeasureCode) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLine.exportFieldMap, "depthUnitMeasureCode"), new DataMappingImportField("depthUnitMeasureCode", esrl.depthUnitMeasureCode) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLine.exportFieldMap, "volumeUnitMeasureCode"), new DataMappingImportField("volumeUnitMeasureCode", esrl.volumeUnitMeasureCode) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLine.exportFieldMap, "weightUnitMeasureCode"), new DataMappingImportField("weightUnitMeasureCode", esrl.weightUnitMeasureCode) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLine.exportFieldMap, "keyDownloadID"), new DataMappingImportField("keyDownloadID", esrl.keyDownloadID) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLine.exportFieldMap, "downloadCode"), new DataMappingImportField("downloadCode", esrl.downloadCode) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLine.exportFieldMap, "downloadName"), new DataMappingImportField("downloadName", esrl.downloadName) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLine.exportFieldMap, "downloadDescription"), new DataMappingImportField("downloadDescription", esrl.downloadDescription) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLine.exportFieldMap, "purchaseOrderDownloadCode"), new DataMappingImportField("purchaseOrderDownloadCode", esrl.purchaseOrderDownloadCode) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLine.exportFieldMap, "keyLabourID"), new DataMappingImportField("keyLabourID", esrl.keyLabourID) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLine.exportFieldMap, "labourCode"), new DataMappingImportField("labourCode", esrl.labourCode) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLine.exportFieldMap, "labourName"), new DataMappingImportField("labourName", esrl.labourName) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLine.exportFieldMap, "labourDescription"), new DataMappingImportField("labourDescription", esrl.labourDescription) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLine.exportFieldMap, "purchaseOrderLabourCode"), new DataMappingImportField("purchaseOrderLabourCode", esrl.purchaseOrderLabourCode) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLine.exportFieldMap, "internalID"), new DataMappingImportField("internalID", esrl.internalID) )
                                });

                                // Same ordering step as for the header, now using the line
                                // mapping's field map and the line's value pairs.
                                setOrderedInsertPrepareStatementField(dbCommand, orderSaleImportLine.exportFieldMap, fieldMapping, prepareDataWriteStatements, ref SQLCommand);

                                // Logs the final line statement with code 108; the returned
                                // message is not kept.
                                Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", 108, SQLCommand, DATA_SOURCE_INTERNAL_NAME);
                                // Set after the ref call so the rewritten line statement is what
                                // runs.
                                dbCommand.CommandText = SQLCommand;
                                dbCommand.Prepare();
                                // The affected-row count for this line decides, just below,
                                // whether the order can still succeed.
                                rowCount = dbCommand.ExecuteNonQuery();
                                // Emptying the parameters after each execution leaves the shared
                                // command clean for the optional lookup and for the next line,
                                // which would otherwise start with this line's parameters still
                                // attached.
                                dbCommand.Parameters.Clear();
                                // Same exactly-one rule as for the header: 0, 2 or -1 all count as
                                // a failed line.
                                if (rowCount == 1)
                                {
                                    // When blank, the line keeps the internalID it came with, and
                                    // that value is what tax, delivery and attribute rows later
                                    // write as keySalesOrderLineID.
                                    if ( !string.IsNullOrWhiteSpace(orderSaleImportLine.buildDataQuerySelectRecordIDQuery) )
                                    {
                                        // Logs the line lookup query with code 108.
                                        Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", 108, orderSaleImportLine.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);
                                        // The lookup reuses the line's command; its text is
                                        // swapped for the mapping's select-ID query.
                                        dbCommand.CommandText = orderSaleImportLine.buildDataQuerySelectRecordIDQuery;
                                        dbCommand.Prepare();
                                        // Runs inside the same transaction as the line insert, so
                                        // the new row is visible to it.
                                        dbDataReader = dbCommand.ExecuteReader();
                                        // Clearing again after the reader opens leaves the command
                                        // with no parameters before the next line is built.
                                        dbCommand.Parameters.Clear();
                                        // Only the first row's first column is used; a query with
                                        // no rows leaves the line's internalID unchanged.
                                        if ( dbDataReader.Read() )
                                        {
                                            // Assigning a member of the foreach variable compiles
                                            // only because the line is a reference type, so the
                                            // new ID is stored on the list element itself. The
                                            // tax, delivery and attribute sections loop over the
                                            // same lines later and read it from there.
                                            esrl.internalID = dbDataReader[0].ToString();
                                        }
                                        // The reader must be closed before the next line's insert
                                        // runs on the same command and connection.
                                        dbDataReader.Close();
                                    }
                                }
                                else
                                {
                                    // A line insert that did not affect exactly one row clears the
                                    // flag. The remaining lines in this loop are still inserted,
                                    // but every later section is skipped.
                                    successfulDBWrite = false;
                                }

                            }
                        }
                    }

                    //################################################################
                    // ORDER LINE TEXT
                    //################################################################
                    if (successfulDBWrite
                        && orderSaleImportLineText != null
                        && orderSaleImportLineText.adaptorDataSource != null
                        && orderSaleImportLineText.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.ODBC
                        && orderSaleImportLineText.adaptorDataSource.adaptorDataSourceID == adaptorDataSourceID
                        )
                    {
                        // Reached under the same conditions as the line section but with the
                        // text-line mapping, whose template may target a different table. A new
                        // command again prevents parameters from the line section carrying over.
                        dbCommand = new OdbcCommand();
                        dbCommand.Connection = dbConnection;
                        if (dataSourceODBC.writeDataWithTransactions)
                        {
                            // Text-line inserts join the same transaction as the header and the
                            // other lines.
                            dbCommand.Transaction = dbTransaction;
                        }
                        // Counted exactly as in the line section, over all lines, so a text line's
                        // lineNumber equals its position among all lines of the order.
                        int orderLine = 0;
                        // A second pass over the same lines; only those that the earlier section
                        // skipped are written here.
                        foreach (ESDRecordOrderSaleLine esrl in esRecordSalesOrder.lines)
                        {
                            // Incremented for every line, including non-text lines that this
                            // section skips, to keep the shared numbering.
                            orderLine++;
                            // The exact complement of the earlier test, so each line is written by
                            // only one of the two sections, and only when that section's mapping
                            // qualifies.
                            if (esrl.lineType.ToUpper() == "TEXT")
                            {
                                // Each text line starts from the unmodified text-line template.
                                SQLCommand = orderSaleImportLineText.builtDataQuery;
                                // Fresh list for each text line, so no values from the previous
                                // text line are reused.
                                fieldMapping = new List<KeyValuePair<int, DataMappingImportField>>();
                                // Same field list as the line section plus textDescription, so
                                // both kinds of line can be mapped the same way and differ only in
                                // that one extra field.
                                fieldMapping.AddRange(new[] {
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "lineNumber"), new DataMappingImportField("lineNumber", orderLine) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "keySalesOrderID"), new DataMappingImportField("keySalesOrderID", esRecordSalesOrder.keySalesOrderID) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "lineType"), new DataMappingImportField("lineType", esrl.lineType) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "purchaseOrderLineCode"), new DataMappingImportField("purchaseOrderLineCode", esrl.purchaseOrderLineCode) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "purchaseOrderLineNumber"), new DataMappingImportField("purchaseOrderLineNumber", esrl.purchaseOrderLineNumber) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "purchaseOrderUnitName"), new DataMappingImportField("purchaseOrderUnitName", esrl.purchaseOrderUnitName) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "purchaseOrderKeyPurchaseUnitID"), new DataMappingImportField("purchaseOrderKeyPurchaseUnitID", esrl.purchaseOrderKeyPurchaseUnitID) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "purchaseOrderPriceExTax"), new DataMappingImportField("purchaseOrderPriceExTax", esrl.purchaseOrderPriceExTax) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "purchaseOrderPriceIncTax"), new DataMappingImportField("purchaseOrderPriceIncTax", esrl.purchaseOrderPriceIncTax) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "purchaseOrderPriceTax"), new DataMappingImportField("purchaseOrderPriceTax", esrl.purchaseOrderPriceTax) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "purchaseOrderPriceTotalExTax"), new DataMappingImportField("purchaseOrderPriceTotalExTax", esrl.purchaseOrderPriceTotalExTax) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "purchaseOrderPriceTotalIncTax"), new DataMappingImportField("purchaseOrderPriceTotalIncTax", esrl.purchaseOrderPriceTotalIncTax) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "purchaseOrderPriceTotalTax"), new DataMappingImportField("purchaseOrderPriceTotalTax", esrl.purchaseOrderPriceTotalTax) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "locationCode"), new DataMappingImportField("locationCode", esrl.locationCode) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "locationName"), new DataMappingImportField("locationName", esrl.locationName) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "keyLocationID"), new DataMappingImportField("keyLocationID", esrl.keyLocationID) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "UNSPSC"), new DataMappingImportField("UNSPSC", esrl.UNSPSC) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "language"), new DataMappingImportField("language", esrl.language) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "quantity"), new DataMappingImportField("quantity", esrl.quantity) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "priceExTax"), new DataMappingImportField("priceExTax", esrl.priceExTax) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "priceIncTax"), new DataMappingImportField("priceIncTax", esrl.priceIncTax) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "priceTax"), new DataMappingImportField("priceTax", esrl.priceTax) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "priceTotalExTax"), new DataMappingImportField("priceTotalExTax", esrl.priceTotalExTax) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "priceTotalIncTax"), new DataMappingImportField("priceTotalIncTax", esrl.priceTotalIncTax) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "priceTotalTax"), new DataMappingImportField("priceTotalTax", esrl.priceTotalTax) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "priceTotalUndiscountedExTax"), new DataMappingImportField("priceTotalUndiscountedExTax", esrl.priceTotalUndiscountedExTax) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "priceTotalUndiscountedIncTax"), new DataMappingImportField("priceTotalUndiscountedIncTax", esrl.priceTotalUndiscountedIncTax) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "priceTotalUndiscountedTax"), new DataMappingImportField("priceTotalUndiscountedTax", esrl.priceTotalUndiscountedTax) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "priceUndiscountedExTax"), new DataMappingImportField("priceUndiscountedExTax", esrl.priceUndiscountedExTax) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "priceUndiscountedIncTax"), new DataMappingImportField("priceUndiscountedIncTax", esrl.priceUndiscountedIncTax) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "priceUndiscountedTax"), new DataMappingImportField("priceUndiscountedTax", esrl.priceUndiscountedTax) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "isPriceFree"), new DataMappingImportField("isPriceFree", esrl.isPriceFree) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "entitySetPrice"), new DataMappingImportField("entitySetPrice", esrl.entitySetPrice) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "keySellUnitID"), new DataMappingImportField("keySellUnitID", esrl.keySellUnitID) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "sellUnitBaseQuantity"), new DataMappingImportField("sellUnitBaseQuantity", esrl.sellUnitBaseQuantity) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "unitName"), new DataMappingImportField("unitName", esrl.unitName) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "priceReferenceCode"), new DataMappingImportField("priceReferenceCode", esrl.priceReferenceCode) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "priceReferenceType"), new DataMappingImportField("priceReferenceType", esrl.priceReferenceType) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "isKitted"), new DataMappingImportField("isKitted", esrl.isKitted) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "kittedProductSetPrice"), new DataMappingImportField("kittedProductSetPrice", esrl.kittedProductSetPrice) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "isReserved"), new DataMappingImportField("isReserved", esrl.isReserved) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "keyProductID"), new DataMappingImportField("keyProductID", esrl.keyProductID) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "productCode"), new DataMappingImportField("productCode", esrl.productCode) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "productName"), new DataMappingImportField("productName", esrl.productName) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "productDescription"), new DataMappingImportField("productDescription", esrl.productDescription) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "purchaseOrderProductCode"), new DataMappingImportField("purchaseOrderProductCode", esrl.purchaseOrderProductCode) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "width"), new DataMappingImportField("width", esrl.width) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "height"), new DataMappingImportField("height", esrl.height) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "depth"), new DataMappingImportField("depth", esrl.depth) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "volume"), new DataMappingImportField("volume", esrl.volume) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "weight"), new DataMappingImportField("weight", esrl.weight) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "widthUnitMeasureCode"), new DataMappingImportField("widthUnitMeasureCode", esrl.widthUnitMeasureCode) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "heightUnitMeasureCode"), new DataMappingImportField("heightUnitMeasureCode", esrl.heightUnitMeasureCode) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "depthUnitMeasureCode"), new DataMappingImportField("depthUnitMeasureCode", esrl.depthUnitMeasureCode) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "volumeUnitMeasureCode"), new DataMappingImportField("volumeUnitMeasureCode", esrl.volumeUnitMeasureCode) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "weightUnitMeasureCode"), new DataMappingImportField("weightUnitMeasureCode", esrl.weightUnitMeasureCode) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "keyDownloadID"), new DataMappingImportField("keyDownloadID", esrl.keyDownloadID) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "downloadCode"), new DataMappingImportField("downloadCode", esrl.downloadCode) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "downloadName"), new DataMappingImportField("downloadName", esrl.downloadName) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "downloadDescription"), new DataMappingImportField("downloadDescription", esrl.downloadDescription) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "purchaseOrderDownloadCode"), new DataMappingImportField("purchaseOrderDownloadCode", esrl.purchaseOrderDownloadCode) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "keyLabourID"), new DataMappingImportField("keyLabourID", esrl.keyLabourID) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "labourCode"), new DataMappingImportField("labourCode", esrl.labourCode) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "labourName"), new DataMappingImportField("labourName", esrl.labourName) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "labourDescription"), new DataMappingImportField("labourDescription", esrl.labourDescription) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "purchaseOrderLabourCode"), new DataMappingImportField("purchaseOrderLabourCode", esrl.purchaseOrderLabourCode) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "internalID"), new DataMappingImportField("internalID", esrl.internalID) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "textDescription"), new DataMappingImportField("textDescription", esrl.textDescription) )
                                });

                                // Same ordering step with the text-line mapping's field map.
                                setOrderedInsertPrepareStatementField(dbCommand, orderSaleImportLineText.exportFieldMap, fieldMapping, prepareDataWriteStatements, ref SQLCommand);

                                // Logs the final text-line statement with code 108.
                                Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", 108, SQLCommand, DATA_SOURCE_INTERNAL_NAME);
                                // Set after the ref call so the statement that was produced is the
                                // one executed.
                                dbCommand.CommandText = SQLCommand;
                                dbCommand.Prepare();
                                // The affected-row count for this text line decides whether the
                                // order can still succeed.
                                rowCount = dbCommand.ExecuteNonQuery();
                                // Empties parameters so the lookup and the next text line start
                                // without this line's values.
                                dbCommand.Parameters.Clear();
                                // Exactly one affected row is required, as in every section.
                                if (rowCount == 1)
                                {
                                    // When blank, the text line keeps its incoming internalID, and
                                    // that value becomes keySalesOrderLineID for any taxes,
                                    // deliveries or attributes attached to it.
                                    if ( !string.IsNullOrWhiteSpace(orderSaleImportLineText.buildDataQuerySelectRecordIDQuery) )
                                    {
                                        // Logs the text-line lookup query with code 108.
                                        Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", 108, orderSaleImportLineText.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);
                                        // Reuses the text-line command with the select-ID query as
                                        // its text.
                                        dbCommand.CommandText = orderSaleImportLineText.buildDataQuerySelectRecordIDQuery;
                                        dbCommand.Prepare();
                                        // The lookup runs in the same transaction as the text-line
                                        // insert.
                                        dbDataReader = dbCommand.ExecuteReader();
                                        // Cleared once the reader is open, so the next text line's
                                        // insert starts with an empty parameter collection.
                                        dbCommand.Parameters.Clear();
                                        // The first row decides; with no rows the text line's
                                        // internalID is left as it was.
                                        if (dbDataReader.Read())
                                        {
                                            // Stored on the list element, like the line IDs, so
                                            // the child sections below can link to text lines as
                                            // well.
                                            esrl.internalID = dbDataReader[0].ToString();
                                        }
                                        // Closed before the next text line reuses the command and
                                        // connection.
                                        dbDataReader.Close();
                                    }
                                }
                                else
                                {
                                    // A failed text-line insert blocks every later section, while
                                    // the rest of this loop still runs.
                                    successfulDBWrite = false;
                                }
                            }
                        }
                    }

                    //################################################################
                    // ORDER LINE TAX
                    //################################################################
                    if (successfulDBWrite
                        && orderSaleImportLineTax != null
                        && orderSaleImportLineTax.adaptorDataSource != null
                        && orderSaleImportLineTax.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.ODBC
                        && orderSaleImportLineTax.adaptorDataSource.adaptorDataSourceID == adaptorDataSourceID
                        )
                    {
                        // Runs only when the header, every line and every text line inserted one
                        // row each and the tax mapping uses the header's data source. By this
                        // point, any line IDs read back above are already on the line records.
                        dbCommand = new OdbcCommand();
                        dbCommand.Connection = dbConnection;
                        if (dataSourceODBC.writeDataWithTransactions)
                        {
                            // Tax rows join the order's transaction like every other insert.
                            dbCommand.Transaction = dbTransaction;
                        }
                        // Reset for this section and incremented once per line, whether or not
                        // that line has taxes.
                        int orderLine = 0;
                        // A third pass over all lines, this time for their tax entries.
                        foreach (ESDRecordOrderSaleLine esrl in esRecordSalesOrder.lines)
                        {
                            // Keeps the same one-based numbering as the line sections, including
                            // text lines.
                            orderLine++;
                            // One insert per tax entry of each line. For example, a second line
                            // with two taxes gives two rows that both have lineNumber 2, and a
                            // line with no taxes gives no rows. A null taxes collection throws
                            // here and ends in the inner catch.
                            foreach (ESDRecordOrderLineTax eslt in esrl.taxes)
                            {
                                // Each tax row starts from the unmodified tax template.
                                SQLCommand = orderSaleImportLineTax.builtDataQuery;
                                // Fresh list for every tax entry, so no values from the previous
                                // tax are reused.
                                fieldMapping = new List<KeyValuePair<int, DataMappingImportField>>();
                                // keySalesOrderLineID is taken from the parent line's internalID,
                                // which is the ID read back by the line or text-line lookup when
                                // that lookup is configured. lineNumber identifies the same parent
                                // by its position.
                                fieldMapping.AddRange(new[] {
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineTax.exportFieldMap, "keySalesOrderID"), new DataMappingImportField("keySalesOrderID", esRecordSalesOrder.keySalesOrderID) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineTax.exportFieldMap, "keySalesOrderLineID"), new DataMappingImportField("keySalesOrderLineID", esrl.internalID) ),
									new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineTax.exportFieldMap, "keyTaxcodeID"), new DataMappingImportField("keyTaxcodeID", eslt.keyTaxcodeID) ),
									new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineTax.exportFieldMap, "taxcode"), new DataMappingImportField("taxcode", eslt.taxcode) ),
									new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineTax.exportFieldMap, "taxcodeLabel"), new DataMappingImportField("taxcodeLabel", eslt.taxcodeLabel) ),
									new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineTax.exportFieldMap, "taxRate"), new DataMappingImportField("taxRate", eslt.taxRate) ),
									new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineTax.exportFieldMap, "language"), new DataMappingImportField("language", eslt.language) ),
									new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineTax.exportFieldMap, "quantity"), new DataMappingImportField("quantity", eslt.quantity) ),
									new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineTax.exportFieldMap, "priceTax"), new DataMappingImportField("priceTax", eslt.priceTax) ),
									new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineTax.exportFieldMap, "priceTotalTax"), new DataMappingImportField("priceTotalTax", eslt.priceTotalTax) ),
									new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineTax.exportFieldMap, "internalID"), new DataMappingImportField("internalID", eslt.internalID) ),
									new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineTax.exportFieldMap, "lineNumber"), new DataMappingImportField("lineNumber", orderLine) )
                                });

                                // Same ordering step with the tax mapping's field map.
                                setOrderedInsertPrepareStatementField(dbCommand, orderSaleImportLineTax.exportFieldMap, fieldMapping, prepareDataWriteStatements, ref SQLCommand);

                                // Logs the final tax statement with code 108.
                                Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", 108, SQLCommand, DATA_SOURCE_INTERNAL_NAME);
                                // Set after the ref call so the rewritten text is executed.
                                dbCommand.CommandText = SQLCommand;
                                dbCommand.Prepare();
                                // One row per tax entry is expected here.
                                rowCount = dbCommand.ExecuteNonQuery();
                                // Clears the parameters of this tax insert before the optional
                                // lookup and the next tax entry.
                                dbCommand.Parameters.Clear();
                                // Exactly one affected row keeps the order eligible for success.
                                if (rowCount == 1)
                                {
                                    // A blank lookup keeps the tax entry's incoming internalID; no
                                    // later section reads tax IDs.
                                    if ( !string.IsNullOrWhiteSpace(orderSaleImportLineTax.buildDataQuerySelectRecordIDQuery) )
                                    {
                                        // Logs the tax lookup query with code 108.
                                        Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", 108, orderSaleImportLineTax.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);
                                        // Reuses the tax command with the select-ID query as its
                                        // text.
                                        dbCommand.CommandText = orderSaleImportLineTax.buildDataQuerySelectRecordIDQuery;
                                        dbCommand.Prepare();
                                        // Runs inside the order's transaction, so the tax row just
                                        // inserted is visible.
                                        dbDataReader = dbCommand.ExecuteReader();
                                        // Only the first row's first column is used, if there is a
                                        // row.
                                        if (dbDataReader.Read())
                                        {
                                            // Stored on the tax entry of the line record, so the
                                            // caller receives it after return.
                                            eslt.internalID = dbDataReader[0].ToString();
                                        }
                                        // Closed before the next tax entry runs on the same
                                        // command.
                                        dbDataReader.Close();
                                    }
                                }
                                else
                                {
                                    // A failed tax insert skips every later section, while the
                                    // remaining taxes in this loop are still written.
                                    successfulDBWrite = false;
                                }
                            }
                        }
                    }

                    //################################################################
                    // ORDER LINE PRODUCT DELIVERY
                    //################################################################
                    if (successfulDBWrite
                        && orderSaleImportProductDelivery != null
                        && orderSaleImportProductDelivery.adaptorDataSource != null
                        && orderSaleImportProductDelivery.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.ODBC
                        && orderSaleImportProductDelivery.adaptorDataSource.adaptorDataSourceID == adaptorDataSourceID
                        )
                    {
                        // Runs only when every earlier insert succeeded and the product delivery
                        // mapping uses the header's data source; deliveries hang off lines, so
                        // line IDs are already available.
                        dbCommand = new OdbcCommand();
                        dbCommand.Connection = dbConnection;
                        if (dataSourceODBC.writeDataWithTransactions)
                        {
                            // Delivery rows join the order's transaction.
                            dbCommand.Transaction = dbTransaction;
                        }
                        // Line position counter, rebuilt exactly as in the earlier sections so
                        // lineNumber matches the parent line.
                        int orderLine = 0;
                        // Another pass over all lines, this time for their product deliveries.
                        foreach (ESDRecordOrderSaleLine esrl in esRecordSalesOrder.lines)
                        {
                            // Incremented for every line, even lines with no deliveries.
                            orderLine++;
                            // One insert per delivery entry of each line. A line with three
                            // deliveries writes three rows that share its lineNumber and
                            // keySalesOrderLineID, and a null collection throws into the inner
                            // catch.
                            foreach (ESDRecordOrderProductDelivery eslapd in esrl.productDeliveries)
                            {
                                // Each delivery starts from the unmodified delivery template.
                                SQLCommand = orderSaleImportProductDelivery.builtDataQuery;
                                // Fresh list per delivery entry.
                                fieldMapping = new List<KeyValuePair<int, DataMappingImportField>>();
                                // Links each delivery to the order key and to the parent line's
                                // internalID, then adds the delivery's own quantity, date, invoice
                                // and delivery codes.
                                fieldMapping.AddRange(new[] {
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportProductDelivery.exportFieldMap, "keySalesOrderID"), new DataMappingImportField("keySalesOrderID", esRecordSalesOrder.keySalesOrderID) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportProductDelivery.exportFieldMap, "keySalesOrderLineID"), new DataMappingImportField("keySalesOrderLineID", esrl.internalID) ),
									new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportProductDelivery.exportFieldMap, "quantity"), new DataMappingImportField("quantity", eslapd.quantity) ),
									new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportProductDelivery.exportFieldMap, "deliveryDate"), new DataMappingImportField("deliveryDate", eslapd.deliveryDate) ),
									new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportProductDelivery.exportFieldMap, "invoiceCode"), new DataMappingImportField("invoiceCode", eslapd.invoiceCode) ),
									new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportProductDelivery.exportFieldMap, "invoiceLineCode"), new DataMappingImportField("invoiceLineCode", eslapd.invoiceLineCode) ),
									new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportProductDelivery.exportFieldMap, "deliveryCode"), new DataMappingImportField("deliveryCode", eslapd.deliveryCode) ),
									new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportProductDelivery.exportFieldMap, "deliveryLineCode"), new DataMappingImportField("deliveryLineCode", eslapd.deliveryLineCode) ),
									new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportProductDelivery.exportFieldMap, "internalID"), new DataMappingImportField("internalID", eslapd.internalID) ),
									new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportProductDelivery.exportFieldMap, "lineNumber"), new DataMappingImportField("lineNumber", orderLine) )
                                });

                                // Same ordering step with the delivery mapping's field map.
                                setOrderedInsertPrepareStatementField(dbCommand, orderSaleImportProductDelivery.exportFieldMap, fieldMapping, prepareDataWriteStatements, ref SQLCommand);

                                // Logs the final delivery statement with code 108.
                                Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", 108, SQLCommand, DATA_SOURCE_INTERNAL_NAME);
                                // Set after the ref call so the rewritten text is executed.
                                dbCommand.CommandText = SQLCommand;
                                dbCommand.Prepare();
                                // One row per delivery entry is expected.
                                rowCount = dbCommand.ExecuteNonQuery();
                                // Clears this delivery's parameters before the lookup and the next
                                // delivery.
                                dbCommand.Parameters.Clear();
                                // Exactly one affected row keeps the order eligible for success.
                                if (rowCount == 1)
                                {
                                    // A blank lookup keeps the delivery's incoming internalID.
                                    if ( !string.IsNullOrWhiteSpace(orderSaleImportProductDelivery.buildDataQuerySelectRecordIDQuery) )
                                    {
                                        // Logs the delivery lookup query with code 108.
                                        Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", 108, orderSaleImportProductDelivery.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);
                                        // Reuses the delivery command with the select-ID query as
                                        // its text.
                                        dbCommand.CommandText = orderSaleImportProductDelivery.buildDataQuerySelectRecordIDQuery;
                                        dbCommand.Prepare();
                                        // Runs in the same transaction, so the delivery row just
                                        // inserted is visible.
                                        dbDataReader = dbCommand.ExecuteReader();
                                        // Only the first row is consulted.
                                        if (dbDataReader.Read())
                                        {
                                            // Stored on the delivery entry of the line record for
                                            // the caller.
                                            eslapd.internalID = dbDataReader[0].ToString();
                                        }
                                        // Closed before the next delivery reuses the command.
                                        dbDataReader.Close();
                                    }
                                }
                                else
                                {
                                    // A failed delivery insert skips the attribute, surcharge and
                                    // payment sections.
                                    successfulDBWrite = false;
                                }
                            }
                        }
                    }

                    //################################################################
                    // ORDER LINE ATTRIBUTE PROFILE
                    //################################################################
                    if (successfulDBWrite
                        && orderSaleImportLineAttributeProfile != null
                        && orderSaleImportLineAttributeProfile.adaptorDataSource != null
                        && orderSaleImportLineAttributeProfile.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.ODBC
                        && orderSaleImportLineAttributeProfile.adaptorDataSource.adaptorDataSourceID == adaptorDataSourceID
                        )
                    {
                        // Runs only when every earlier insert succeeded and the profile mapping
                        // uses the header's data source. It must come before the attribute-value
                        // section, because values link to the profile internalID read back here.
                        dbCommand = new OdbcCommand();
                        dbCommand.Connection = dbConnection;
                        if (dataSourceODBC.writeDataWithTransactions)
                        {
                            // Profile rows join the order's transaction.
                            dbCommand.Transaction = dbTransaction;
                        }
                        // Line position counter, counted over all lines as in the earlier
                        // sections.
                        int orderLine = 0;
                        // Position of a profile within its own line; it is reset for every line.
                        int attributeLine;
                        foreach (ESDRecordOrderSaleLine esrl in esRecordSalesOrder.lines)
                        {
                            // Incremented for every line, with or without profiles.
                            orderLine++;
                            // Restarting at zero per line means a line with two profiles followed
                            // by a line with one writes attributeProfileLineNumber 1 and 2, and
                            // then 1 again.
                            attributeLine = 0;
                            // One insert per attribute profile of each line; a null attributes
                            // collection throws into the inner catch.
                            foreach (ESDRecordOrderLineAttributeProfile eslap in esrl.attributes)
                            {
                                // Incremented before the row is built, so the first profile of
                                // each line is numbered 1.
                                attributeLine++;
                                // Each profile starts from the unmodified profile template.
                                SQLCommand = orderSaleImportLineAttributeProfile.builtDataQuery;

                                // Fresh list per profile.
                                fieldMapping = new List<KeyValuePair<int, DataMappingImportField>>();
                                // Links the profile to the order key and the parent line's
                                // internalID and adds both the line position and the profile's
                                // position within that line.
                                fieldMapping.AddRange(new[] {
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineAttributeProfile.exportFieldMap, "keySalesOrderID"), new DataMappingImportField("keySalesOrderID", esRecordSalesOrder.keySalesOrderID) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineAttributeProfile.exportFieldMap, "keySalesOrderLineID"), new DataMappingImportField("keySalesOrderLineID", esrl.internalID) ),
									new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineAttributeProfile.exportFieldMap, "keyAttributeProfileID"), new DataMappingImportField("keyAttributeProfileID", eslap.keyAttributeProfileID) ),
									new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineAttributeProfile.exportFieldMap, "profileCode"), new DataMappingImportField("profileCode", eslap.profileCode) ),
									new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineAttributeProfile.exportFieldMap, "profileName"), new DataMappingImportField("profileName", eslap.profileName) ),
									new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineAttributeProfile.exportFieldMap, "attributeProfileLineNumber"), new DataMappingImportField("attributeProfileLineNumber", attributeLine) ),
									new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineAttributeProfile.exportFieldMap, "internalID"), new DataMappingImportField("internalID", eslap.internalID) ),
									new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineAttributeProfile.exportFieldMap, "lineNumber"), new DataMappingImportField("lineNumber", orderLine) )
                                });

                                // Same ordering step with the profile mapping's field map.
                                setOrderedInsertPrepareStatementField(dbCommand, orderSaleImportLineAttributeProfile.exportFieldMap, fieldMapping, prepareDataWriteStatements, ref SQLCommand);

                                // Logs the final profile statement with code 108.
                                Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", 108, SQLCommand, DATA_SOURCE_INTERNAL_NAME);
                                // Set after the ref call so the rewritten text is executed.
                                dbCommand.CommandText = SQLCommand;
                                dbCommand.Prepare();
                                // One row per profile is expected.
                                rowCount = dbCommand.ExecuteNonQuery();
                                // Clears the profile's parameters before the lookup and the next
                                // profile.
                                dbCommand.Parameters.Clear();
                                // Exactly one affected row keeps the order eligible for success.
                                if (rowCount == 1)
                                {
                                    // When blank, the profile keeps its incoming internalID, and
                                    // that is what its attribute values write as
                                    // keySalesOrderLineAttributeProfileID.
                                    if ( !string.IsNullOrWhiteSpace(orderSaleImportLineAttributeProfile.buildDataQuerySelectRecordIDQuery) )
                                    {
                                        // Logs the profile lookup query with code 108.
                                        Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", 108, orderSaleImportLineAttributeProfile.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);
                                        // Reuses the profile command with the select-ID query as
                                        // its text.
                                        dbCommand.CommandText = orderSaleImportLineAttributeProfile.buildDataQuerySelectRecordIDQuery;
                                        dbCommand.Prepare();
                                        // Runs in the same transaction, so the new profile row is
                                        // visible.
                                        dbDataReader = dbCommand.ExecuteReader();
                                        // Only the first row is consulted; with none, internalID
                                        // is unchanged.
                                        if ( dbDataReader.Read() )
                                        {
                                            // Stored on the profile object inside the line, where
                                            // the attribute-value section reads it next.
                                            eslap.internalID = dbDataReader[0].ToString();
                                        }
                                        // Closed before the next profile reuses the command.
                                        dbDataReader.Close();
                                    }
                                }
                                else
                                {
                                    // A failed profile insert skips the attribute values and
                                    // everything after them.
                                    successfulDBWrite = false;
                                }
                            }
                        }
                    }

                    //################################################################
                    // ORDER LINE ATTRIBUTE
                    //################################################################
                    if (successfulDBWrite
                        && orderSaleImportLineAttribute != null
                        && orderSaleImportLineAttribute.adaptorDataSource != null
                        && orderSaleImportLineAttribute.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.ODBC
                        && orderSaleImportLineAttribute.adaptorDataSource.adaptorDataSourceID == adaptorDataSourceID
                        )
                    {
                        // Runs only when every earlier insert, including all profiles, succeeded
                        // and the attribute mapping uses the header's data source.
                        dbCommand = new OdbcCommand();
                        dbCommand.Connection = dbConnection;
                        if (dataSourceODBC.writeDataWithTransactions)
                        {
                            // Attribute value rows join the order's transaction.
                            dbCommand.Transaction = dbTransaction;
                        }
                        // Both counters are rebuilt exactly as in the profile section, so each
                        // value row's lineNumber and attributeProfileLineNumber match the profile
                        // row it belongs to.
                        int orderLine = 0;
                        int attributeLine;
                        foreach (ESDRecordOrderSaleLine esrl in esRecordSalesOrder.lines)
                        {
                            // Incremented for every line, with or without attributes.
                            orderLine++;
                            // Restarted per line, matching the profile numbering.
                            attributeLine = 0;
                            // Walks the same profiles again, in the same order, to reach their
                            // values.
                            foreach (ESDRecordOrderLineAttributeProfile eslap in esrl.attributes)
                            {
                                // Incremented once per profile, not per value, so every value of a
                                // profile shares that profile's number.
                                attributeLine++;
                                // One insert per value of each profile. A profile with no values
                                // writes nothing here even though its profile row exists, and a
                                // null values collection throws into the inner catch.
                                foreach (ESDRecordOrderLineAttribute esla in eslap.values)
                                {
                                    // Each value starts from the unmodified attribute template.
                                    SQLCommand = orderSaleImportLineAttribute.builtDataQuery;

                                    // Fresh list per attribute value.
                                    fieldMapping = new List<KeyValuePair<int, DataMappingImportField>>();
                                    // keySalesOrderLineAttributeProfileID takes the profile's
                                    // internalID, which the profile lookup may have replaced,
                                    // while keyAttributeProfileID is the profile's own key from
                                    // the record. Both line keys, the order key and the
                                    // attribute's code, name and value complete the row.
                                    fieldMapping.AddRange(new[] {
                                        new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineAttribute.exportFieldMap, "keySalesOrderID"), new DataMappingImportField("keySalesOrderID", esRecordSalesOrder.keySalesOrderID) ),
                                        new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineAttribute.exportFieldMap, "keySalesOrderLineID"), new DataMappingImportField("keySalesOrderLineID", esrl.internalID) ),
                                        new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineAttribute.exportFieldMap, "keyAttributeProfileID"), new DataMappingImportField("keyAttributeProfileID", eslap.keyAttributeProfileID) ),
                                        new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineAttribute.exportFieldMap, "keySalesOrderLineAttributeProfileID"), new DataMappingImportField("keySalesOrderLineAttributeProfileID", eslap.internalID) ),
										new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineAttribute.exportFieldMap, "keyAttributeID"), new DataMappingImportField("keyAttributeID", esla.keyAttributeID) ),
										new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineAttribute.exportFieldMap, "attributeCode"), new DataMappingImportField("attributeCode", esla.attributeCode) ),
										new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineAttribute.exportFieldMap, "attributeName"), new DataMappingImportField("attributeName", esla.attributeName) ),
										new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineAttribute.exportFieldMap, "attributeValue"), new DataMappingImportField("attributeValue", esla.attributeValue) ),
										new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineAttribute.exportFieldMap, "attributeProfileLineNumber"), new DataMappingImportField("attributeProfileLineNumber", attributeLine) ),
										new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineAttribute.exportFieldMap, "internalID"), new DataMappingImportField("internalID", esla.internalID) ),
										new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportLineAttribute.exportFieldMap, "lineNumber"), new DataMappingImportField("lineNumber", orderLine) )
                                    });

                                    // Same ordering step with the attribute mapping's field map.
                                    setOrderedInsertPrepareStatementField(dbCommand, orderSaleImportLineAttribute.exportFieldMap, fieldMapping, prepareDataWriteStatements, ref SQLCommand);

                                    // Logs the final attribute statement with code 108.
                                    Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", 108, SQLCommand, DATA_SOURCE_INTERNAL_NAME);
                                    // Set after the ref call so the rewritten text is executed.
                                    dbCommand.CommandText = SQLCommand;
                                    dbCommand.Prepare();
                                    // One row per attribute value is expected.
                                    rowCount = dbCommand.ExecuteNonQuery();
                                    // Clears this value's parameters before the lookup and the
                                    // next value.
                                    dbCommand.Parameters.Clear();
                                    // Exactly one affected row keeps the order eligible for
                                    // success.
                                    if (rowCount == 1)
                                    {
                                        // A blank lookup keeps the value's incoming internalID.
                                        if ( !string.IsNullOrWhiteSpace(orderSaleImportLineAttribute.buildDataQuerySelectRecordIDQuery) )
                                        {
                                            // Logs the attribute lookup query with code 108.
                                            Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", 108, orderSaleImportLineAttribute.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);
                                            // Reuses the attribute command with the select-ID
                                            // query as its text.
                                            dbCommand.CommandText = orderSaleImportLineAttribute.buildDataQuerySelectRecordIDQuery;
                                            dbCommand.Prepare();
                                            // Runs in the same transaction, so the new value row
                                            // is visible.
                                            dbDataReader = dbCommand.ExecuteReader();
                                            // Only the first row is consulted.
                                            if (dbDataReader.Read())
                                            {
                                                // Stored on the attribute value object for the
                                                // caller.
                                                esla.internalID = dbDataReader[0].ToString();
                                            }
                                            // Closed before the next value reuses the command.
                                            dbDataReader.Close();
                                        }
                                    }
                                    else
                                    {
                                        // A failed value insert skips the surcharge and payment
                                        // sections.
                                        successfulDBWrite = false;
                                    }

                                }
                            }
                        }
                    }

                    //################################################################
                    // ORDER SURCHARGE
                    //################################################################
                    if (successfulDBWrite
                        && orderSaleImportSurcharge != null
                        && orderSaleImportSurcharge.adaptorDataSource != null
                        && orderSaleImportSurcharge.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.ODBC
                        && orderSaleImportSurcharge.adaptorDataSource.adaptorDataSourceID == adaptorDataSourceID
                        )
                    {

                        // Runs only when every earlier insert succeeded and the surcharge mapping
                        // uses the header's data source. It must come before the surcharge tax
                        // section, which links to the surcharge IDs read back here.
                        dbCommand = new OdbcCommand();
                        dbCommand.Connection = dbConnection;
                        if (dataSourceODBC.writeDataWithTransactions)
                        {
                            // Surcharge rows join the order's transaction.
                            dbCommand.Transaction = dbTransaction;
                        }
                        // Surcharges are numbered from one in the order of
                        // esRecordSalesOrder.surcharges; the surcharge tax section rebuilds the
                        // same numbers.
                        int surcharge = 0;
                        // One insert per surcharge on the order; a null surcharges collection
                        // throws into the inner catch.
                        foreach (ESDRecordOrderSurcharge esrs in esRecordSalesOrder.surcharges)
                        {
                            // Incremented before the row is built, so the first surcharge is
                            // numbered 1.
                            surcharge++;
                            // Each surcharge starts from the unmodified surcharge template.
                            SQLCommand = orderSaleImportSurcharge.builtDataQuery;
                            // Fresh list per surcharge.
                            fieldMapping = new List<KeyValuePair<int, DataMappingImportField>>();
                            // Surcharges link only to the order key, not to a line, and carry
                            // their position as surchargeLineNumber.
                            fieldMapping.AddRange(new[] {
                                new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportSurcharge.exportFieldMap, "keySalesOrderID"), new DataMappingImportField("keySalesOrderID", esRecordSalesOrder.keySalesOrderID) ),
                                new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportSurcharge.exportFieldMap, "surchargeCode"), new DataMappingImportField("surchargeCode", esrs.surchargeCode) ),
								new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportSurcharge.exportFieldMap, "surchargeLabel"), new DataMappingImportField("surchargeLabel", esrs.surchargeLabel) ),
								new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportSurcharge.exportFieldMap, "surchargeDescription"), new DataMappingImportField("surchargeDescription", esrs.surchargeDescription) ),
								new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportSurcharge.exportFieldMap, "language"), new DataMappingImportField("language", esrs.language) ),
								new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportSurcharge.exportFieldMap, "priceExTax"), new DataMappingImportField("priceExTax", esrs.priceExTax) ),
								new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportSurcharge.exportFieldMap, "priceIncTax"), new DataMappingImportField("priceIncTax", esrs.priceIncTax) ),
								new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportSurcharge.exportFieldMap, "priceTax"), new DataMappingImportField("priceTax", esrs.priceTax) ),
								new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportSurcharge.exportFieldMap, "priceUndiscountedExTax"), new DataMappingImportField("priceUndiscountedExTax", esrs.priceUndiscountedExTax) ),
								new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportSurcharge.exportFieldMap, "priceUndiscountedIncTax"), new DataMappingImportField("priceUndiscountedIncTax", esrs.priceUndiscountedIncTax) ),
								new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportSurcharge.exportFieldMap, "priceUndiscountedTax"), new DataMappingImportField("priceUndiscountedTax", esrs.priceUndiscountedTax) ),
								new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportSurcharge.exportFieldMap, "surchargeLineNumber"), new DataMappingImportField("surchargeLineNumber", surcharge) ),
								new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportSurcharge.exportFieldMap, "internalID"), new DataMappingImportField("internalID", esrs.internalID) )
                            });

                            // Same ordering step with the surcharge mapping's field map.
                            setOrderedInsertPrepareStatementField(dbCommand, orderSaleImportSurcharge.exportFieldMap, fieldMapping, prepareDataWriteStatements, ref SQLCommand);

                            // Logs the final surcharge statement with code 108.
                            Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", 108, SQLCommand, DATA_SOURCE_INTERNAL_NAME);
                            // Set after the ref call so the rewritten text is executed.
                            dbCommand.CommandText = SQLCommand;
                            dbCommand.Prepare();
                            // One row per surcharge is expected.
                            rowCount = dbCommand.ExecuteNonQuery();
                            // Clears this surcharge's parameters before the lookup and the next
                            // surcharge.
                            dbCommand.Parameters.Clear();
                            // Exactly one affected row keeps the order eligible for success.
                            if (rowCount == 1)
                            {
                                // When blank, the surcharge keeps its incoming internalID, and
                                // that is what its taxes write as keySalesOrderSurchargeID.
                                if ( !string.IsNullOrWhiteSpace(orderSaleImportSurcharge.buildDataQuerySelectRecordIDQuery) )
                                {
                                    // Logs the surcharge lookup query with code 108.
                                    Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", 108, orderSaleImportSurcharge.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);
                                    // Reuses the surcharge command with the select-ID query as its
                                    // text.
                                    dbCommand.CommandText = orderSaleImportSurcharge.buildDataQuerySelectRecordIDQuery;
                                    dbCommand.Prepare();
                                    // Runs in the same transaction, so the new surcharge row is
                                    // visible.
                                    dbDataReader = dbCommand.ExecuteReader();
                                    // Cleared once the reader is open, leaving the command empty
                                    // for the next surcharge's insert.
                                    dbCommand.Parameters.Clear();
                                    // Only the first row is consulted; with none, internalID is
                                    // unchanged.
                                    if (dbDataReader.Read())
                                    {
                                        // Stored on the surcharge record, where the surcharge tax
                                        // section reads it as keySalesOrderSurchargeID.
                                        esrs.internalID = dbDataReader[0].ToString();
                                    }
                                    // Closed before the next surcharge reuses the command.
                                    dbDataReader.Close();
                                }
                            }
                            else
                            {
                                // A failed surcharge insert skips the surcharge tax and payment
                                // sections.
                                successfulDBWrite = false;
                            }
                        }
                    }

                    //################################################################
                    // ORDER SURCHARGE TAX
                    //################################################################
                    if (successfulDBWrite
                        && orderSaleImportSurchargeTax != null
                        && orderSaleImportSurchargeTax.adaptorDataSource != null
                        && orderSaleImportSurchargeTax.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.ODBC
                        && orderSaleImportSurchargeTax.adaptorDataSource.adaptorDataSourceID == adaptorDataSourceID
                        )
                    {
                        // Runs only when every earlier insert succeeded and the surcharge tax
                        // mapping uses the header's data source.
                        dbCommand = new OdbcCommand();
                        dbCommand.Connection = dbConnection;
                        if (dataSourceODBC.writeDataWithTransactions)
                        {
                            // Surcharge tax rows join the order's transaction.
                            dbCommand.Transaction = dbTransaction;
                        }
                        // Rebuilt exactly as in the surcharge section, so surchargeLineNumber
                        // matches the parent surcharge row.
                        int surcharge = 0;
                        // Another pass over the surcharges, this time for their taxes.
                        foreach (ESDRecordOrderSurcharge esrs in esRecordSalesOrder.surcharges)
                        {
                            // Incremented for every surcharge, even one without taxes.
                            surcharge++;
                            // One insert per tax of each surcharge, using the same tax record type
                            // as line taxes. For example, both taxes of the first surcharge get
                            // surchargeLineNumber 1. A null taxes collection throws into the inner
                            // catch.
                            foreach (ESDRecordOrderLineTax esrst in esrs.taxes)
                            {
                                // Each surcharge tax starts from the unmodified template.
                                SQLCommand = orderSaleImportSurchargeTax.builtDataQuery;
                                // Fresh list per surcharge tax.
                                fieldMapping = new List<KeyValuePair<int, DataMappingImportField>>();
                                // keySalesOrderSurchargeID comes from the parent surcharge's
                                // internalID, possibly as read back above, and surchargeLineNumber
                                // gives its position.
                                fieldMapping.AddRange(new[] {
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportSurchargeTax.exportFieldMap, "keySalesOrderID"), new DataMappingImportField("keySalesOrderID", esRecordSalesOrder.keySalesOrderID) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportSurchargeTax.exportFieldMap, "keySalesOrderSurchargeID"), new DataMappingImportField("keySalesOrderSurchargeID", esrs.internalID) ),
                                    new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportSurchargeTax.exportFieldMap, "keyTaxcodeID"), new DataMappingImportField("keyTaxcodeID", esrst.keyTaxcodeID) ),
									new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportSurchargeTax.exportFieldMap, "taxcode"), new DataMappingImportField("taxcode", esrst.taxcode) ),
									new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportSurchargeTax.exportFieldMap, "taxcodeLabel"), new DataMappingImportField("taxcodeLabel", esrst.taxcodeLabel) ),
									new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportSurchargeTax.exportFieldMap, "taxRate"), new DataMappingImportField("taxRate", esrst.taxRate) ),
									new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportSurchargeTax.exportFieldMap, "language"), new DataMappingImportField("language", esrst.language) ),
									new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportSurchargeTax.exportFieldMap, "quantity"), new DataMappingImportField("quantity", esrst.quantity) ),
									new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportSurchargeTax.exportFieldMap, "priceTax"), new DataMappingImportField("priceTax", esrst.priceTax) ),
									new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportSurchargeTax.exportFieldMap, "priceTotalTax"), new DataMappingImportField("priceTotalTax", esrst.priceTotalTax) ),
									new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportSurchargeTax.exportFieldMap, "internalID"), new DataMappingImportField("internalID", esrst.internalID) ),
									new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportSurchargeTax.exportFieldMap, "surchargeLineNumber"), new DataMappingImportField("surchargeLineNumber", surcharge) )
                                });

                                // Same ordering step with the surcharge tax mapping's field map.
                                setOrderedInsertPrepareStatementField(dbCommand, orderSaleImportSurchargeTax.exportFieldMap, fieldMapping, prepareDataWriteStatements, ref SQLCommand);

                                // Logs the final surcharge tax statement with code 108.
                                Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", 108, SQLCommand, DATA_SOURCE_INTERNAL_NAME);
                                // Set after the ref call so the rewritten text is executed.
                                dbCommand.CommandText = SQLCommand;
                                dbCommand.Prepare();
                                // One row per surcharge tax is expected.
                                rowCount = dbCommand.ExecuteNonQuery();
                                // Clears this tax's parameters before the lookup and the next tax.
                                dbCommand.Parameters.Clear();
                                // Exactly one affected row keeps the order eligible for success.
                                if (rowCount == 1)
                                {
                                    // A blank lookup keeps the tax's incoming internalID.
                                    if ( !string.IsNullOrWhiteSpace(orderSaleImportSurchargeTax.buildDataQuerySelectRecordIDQuery) )
                                    {
                                        // Logs the surcharge tax lookup query with code 108.
                                        Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", 108, orderSaleImportSurchargeTax.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);
                                        // Reuses the surcharge tax command with the select-ID
                                        // query as its text.
                                        dbCommand.CommandText = orderSaleImportSurchargeTax.buildDataQuerySelectRecordIDQuery;
                                        dbCommand.Prepare();
                                        // Runs in the same transaction, so the new tax row is
                                        // visible.
                                        dbDataReader = dbCommand.ExecuteReader();
                                        // Only the first row is consulted.
                                        if (dbDataReader.Read())
                                        {
                                            // Stored on the surcharge's tax entry for the caller.
                                            esrst.internalID = dbDataReader[0].ToString();
                                        }
                                        // Closed before the next tax reuses the command.
                                        dbDataReader.Close();
                                    }
                                }
                                else
                                {
                                    // A failed surcharge tax insert skips the payment section.
                                    successfulDBWrite = false;
                                }
                            }
                        }
                    }

                    //################################################################
                    // ORDER PAYMENT
                    //################################################################
                    if (successfulDBWrite
                        && orderSaleImportPayment != null
                        && orderSaleImportPayment.adaptorDataSource != null
                        && orderSaleImportPayment.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.ODBC
                        && orderSaleImportPayment.adaptorDataSource.adaptorDataSourceID == adaptorDataSourceID
                        )
                    {
                        // The final section; it runs only when every earlier insert succeeded and
                        // the payment mapping uses the header's data source.
                        dbCommand = new OdbcCommand();
                        dbCommand.Connection = dbConnection;
                        if (dataSourceODBC.writeDataWithTransactions)
                        {
                            // Payment rows join the order's transaction.
                            dbCommand.Transaction = dbTransaction;
                        }
                        int payment = 0;
                        // One insert per payment entry. With no payments the section writes
                        // nothing and leaves the flag unchanged, and a null collection throws into
                        // the inner catch.
                        foreach (ESDRecordOrderPayment esrp in esRecordSalesOrder.payments)
                        {
                            payment++;
                            // Each payment starts from the unmodified payment template.
                            SQLCommand = orderSaleImportPayment.builtDataQuery;

                            // Fresh list per payment.
                            fieldMapping = new List<KeyValuePair<int, DataMappingImportField>>();
                            // Payments link only to the order key; the values are the payment's
                            // method, amount, receipt, proprietary code and incoming internalID.
                            fieldMapping.AddRange(new[] {
                                new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportPayment.exportFieldMap, "keySalesOrderID"), new DataMappingImportField("keySalesOrderID", esRecordSalesOrder.keySalesOrderID) ),
                                new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportPayment.exportFieldMap, "paymentMethod"), new DataMappingImportField("paymentMethod", esrp.paymentMethod) ),
								new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportPayment.exportFieldMap, "paymentAmount"), new DataMappingImportField("paymentAmount", esrp.paymentAmount) ),
								new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportPayment.exportFieldMap, "paymentReceipt"), new DataMappingImportField("paymentReceipt", esrp.paymentReceipt) ),
								new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportPayment.exportFieldMap, "paymentProprietaryCode"), new DataMappingImportField("paymentProprietaryCode", esrp.paymentProprietaryCode) ),
								new KeyValuePair<int, DataMappingImportField>( getFieldMappingPos(orderSaleImportPayment.exportFieldMap, "internalID"), new DataMappingImportField("internalID", esrp.internalID) )
                            });

                            // Same ordering step with the payment mapping's field map.
                            setOrderedInsertPrepareStatementField(dbCommand, orderSaleImportPayment.exportFieldMap, fieldMapping, prepareDataWriteStatements, ref SQLCommand);

                            // Logs the final payment statement with code 108.
                            Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", 108, SQLCommand, DATA_SOURCE_INTERNAL_NAME);
                            // Set after the ref call so the rewritten text is executed.
                            dbCommand.CommandText = SQLCommand;
                            dbCommand.Prepare();
                            // One row per payment is expected.
                            rowCount = dbCommand.ExecuteNonQuery();
                            // Clears this payment's parameters before the lookup and the next
                            // payment.
                            dbCommand.Parameters.Clear();
                            // Exactly one affected row keeps the order eligible for success.
                            if (rowCount == 1)
                            {
                                // A blank lookup keeps the payment's incoming internalID.
                                if ( !string.IsNullOrWhiteSpace(orderSaleImportPayment.buildDataQuerySelectRecordIDQuery) )
                                {
                                    // Logs the payment lookup query with code 108.
                                    Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", 108, orderSaleImportPayment.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);
                                    // Reuses the payment command with the select-ID query as its
                                    // text.
                                    dbCommand.CommandText = orderSaleImportPayment.buildDataQuerySelectRecordIDQuery;
                                    dbCommand.Prepare();
                                    // Runs in the same transaction, so the new payment row is
                                    // visible.
                                    dbDataReader = dbCommand.ExecuteReader();
                                    // Cleared once the reader is open, leaving the command empty
                                    // for the next payment.
                                    dbCommand.Parameters.Clear();
                                    // Only the first row is consulted; with none, internalID is
                                    // unchanged.
                                    if (dbDataReader.Read())
                                    {
                                        // Stored on the payment record for the caller.
                                        esrp.internalID = dbDataReader[0].ToString();
                                    }
                                    // Closed before the next payment reuses the command.
                                    dbDataReader.Close();
                                }
                            }
                            else
                            {
                                // A failed payment insert leaves successfulTransaction false, so
                                // the order is rolled back when transactions are enabled.
                                successfulDBWrite = false;
                            }
                        }
                    }

                    // Reached only when no exception occurred. If successfulDBWrite is still true,
                    // every section that ran affected exactly one row per record, and sections
                    // that were skipped or had no records do not count against it.
                    if (successfulDBWrite)
                    {
                        // The only place success is signalled inside the inner try; it is the last
                        // statement there, so an inner exception always leaves this flag false.
                        successfulTransaction = true;
                    }
                }
                catch (Exception e)
                {
                    // Inner failures get message code 3, with the exception text followed by the
                    // statement that was last built. Because successfulTransaction is still false,
                    // the step below rolls back.
                    esd.message = Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", 3, e.Message + " Query: " + SQLCommand, DATA_SOURCE_INTERNAL_NAME);
                    // Any exception during the writes is reported as a configuration error,
                    // replacing the initial unknown-error status.
                    esd.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                }
                // Reached both after normal completion and after an inner exception, so in either
                // case the transaction is finished before the connection is closed.
                if (dataSourceODBC.writeDataWithTransactions)
                {
                    // Commit only when every section succeeded. A commit that throws goes to the
                    // outer catch, which clears successfulTransaction so the document is not
                    // marked successful.
                    if ( successfulTransaction )
                    {
                        // Makes the header and all child rows permanent together.
                        dbTransaction.Commit();
                    }
                    else
                    {
                        // A row-count failure or a caught exception discards every insert for this
                        // order, including the header, but the IDs already copied onto the
                        // in-memory record stay.
                        dbTransaction.Rollback();
                    }
                }
                // Reached on both outcomes of the inner try. An exception thrown earlier by Open,
                // BeginTransaction, Commit or Rollback skips this line and goes straight to the
                // outer catch.
                dbConnection.Close();

            }
            catch (Exception e)
            {
                // Code 102 carries only the exception message with no SQL text, because this catch
                // covers setup and transaction steps where no statement may have been built yet.
                esd.message = Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", 102, e.Message, DATA_SOURCE_INTERNAL_NAME);
                // Needed because a commit or close failure can come after successfulTransaction
                // was already set; without clearing it, the final check would still report
                // success.
                successfulTransaction = false;
                // Outer failures are also reported as configuration errors, replacing the initial
                // unknown-error status.
                esd.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }
            // RESULT_SUCCESS is given only when successfulTransaction was set at the end of the
            // write steps and no later step failed. A status set by either catch block is kept.
            // esd.message stays the one built at the start unless a catch
            // replaced it.
            if ( successfulTransaction )
            {
                esd.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }
            // The same esd instance is returned on every path. Callers should check resultStatus
            // before relying on the keys written onto the order record, because those keys are
            // kept even when the inserts were rolled back.
            return esd;
        }
    }
}
