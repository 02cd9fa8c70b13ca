/*
 * Writes one sales order record and all its child records into a SQL Server database, using insert
 * and select statements taken from configuration mappings rather than fixed SQL. importOrderSale
 * opens a single connection, and optionally a single transaction, then inserts the order header.
 * It then runs sections for non-text lines, text lines, line taxes, product deliveries, line
 * attribute profiles, line attributes, surcharges, surcharge taxes and payments, in that order.
 * After each insert, an optional select reads back a database key and stores it on the in-memory
 * record, and later sections pass those keys on as parent references, so the section order
 * matters. The shared keepTrying and dataOK flags decide whether later sections run, whether to
 * commit or roll back, and which result status is returned.
 */
using System;
using System.Windows.Forms;
using System.Data.SqlClient;

using EcommerceStandardsDocuments;
using ConnectorLibrary;

namespace AdaptorGeneric1
{
    /// <summary>
    /// AdaptorDataSourceTypeMSSQLServer
    /// 
    /// Class for MSSQL database Adaptor-DataSourceType for the Adaptor. Performs Adaptor data CRUD operations.
    /// 
    /// Note - a separate set of read and write methods for each Document-Entity could be created or
    /// these could be combined into a generic exportFieldMap driven set of methods (like this one). 
    /// This last approach puts all the data access structure in the configuration XML
    /// so the code does not need to be changed when it is updated for new Document-Entities or version.
    /// 
    /// </summary>
    public partial class AdaptorDataSourceTypeMSSQLServer
    {
        #region Order Sale

        /// <summary>
        /// Takes the parsed order record plus one mapping per target table. Only the header mapping
        /// is required: each child mapping is skipped when it is null, has no data source, or its
        /// data source is not this same SQL Server source. The record is changed in place, because
        /// keySalesOrderID and the internalID of lines, taxes, deliveries, profiles, attributes,
        /// surcharges and payments may be replaced by values read back from the database.
        /// resultStatus is RESULT_SUCCESS only when every attempted insert reported exactly one row
        /// and any commit and close completed without throwing.
        /// </summary>
        public static ESDocument importOrderSale(
            AdaptorGeneric1 adaptor,
            ESDRecordOrderSale esRecordSalesOrder,
            AdaptorDataMapping orderSaleImport,
            AdaptorDataMapping orderSaleImportLine,
            AdaptorDataMapping orderSaleImportLineText,
            AdaptorDataMapping orderSaleImportLineTax,
            AdaptorDataMapping orderSaleImportLineAttribute,
            AdaptorDataMapping orderSaleImportLineAttributeProfile,
            AdaptorDataMapping orderSaleImportPayment,
            AdaptorDataMapping orderSaleImportProductDelivery,
            AdaptorDataMapping orderSaleImportSurcharge,
            AdaptorDataMapping orderSaleImportSurchargeTax)
        {
            // Starts out assuming failure, with status RESULT_ERROR_UNKNOWN and the import-start
            // text as the message. The status moves to RESULT_SUCCESS only at the very end, and
            // the message is replaced only in the two catch blocks. So an insert that affects no
            // rows without throwing returns RESULT_ERROR_UNKNOWN with the start message still
            // attached.
            ESDocument esDocument = new ESDocument(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", WebResultConstants.DATA_SOURCE_IMPORT_START_CODE, "", DATA_SOURCE_INTERNAL_NAME));

            // Set to true only when the inner try reaches its end with keepTrying still set. It
            // then drives both the commit-or-rollback choice and the final success status, and the
            // outer catch forces it back to false.
            bool dataOK = false;
            // Cleared by any insert whose affected-row count is not exactly 1. Every section
            // checks it before starting, so once it is false no later section runs. A loop that is
            // already running still carries on over its remaining records.
            bool keepTrying = true;

            // Outer guard for the work around the insert sequence: reading the data source
            // settings, opening the connection, beginning the transaction, and the final commit,
            // rollback and close. Failures caught here are reported with code 102 and no query
            // text.
            try
            {
                // Declared once and reassigned often. Each section builds a fresh SqlCommand on
                // the shared connection. Within a section, the same command is reused for every
                // insert and its follow-up select by swapping CommandText.
                SqlCommand sqlCommand;
                SqlDataReader sqlDataReader;

                // Keeps the header's data source ID so each child section can compare its own
                // mapping against it. A child section runs only when its mapping points at this
                // very source, because it borrows this connection and transaction instead of
                // opening its own.
                int sqlDataRowID = orderSaleImport.adaptorDataSource.adaptorDataSourceID;

                // Get the AdaptorDataSourceType specific data for connecting to the database
                AdaptorDataSourceMSSQLServer adaptorDataSourceMSSQLServer = (AdaptorDataSourceMSSQLServer)orderSaleImport.adaptorDataSource;

                // Read once from the header's data source and passed to every
                // setInsertPrepareStatementField call, so all tables in one import use the same
                // field-writing mode. The cast on the line above requires the header mapping's
                // data source to be the SQL Server subtype; any other type throws
                // InvalidCastException, which the outer catch reports.
                bool writeDataWithPreparedStatements = adaptorDataSourceMSSQLServer.writeDataWithPreparedStatements;

                // Set up connection to mssql database
                SqlConnectionStringBuilder sqlBuilder = new SqlConnectionStringBuilder();
                // All connection details come from the header's data source. Only server,
                // database, user and password are set, so every other connection-string option
                // keeps its SqlConnectionStringBuilder default. Because a user ID and password are
                // supplied and integrated security is left off, this is a SQL Server
                // authentication login.
                sqlBuilder.DataSource = adaptorDataSourceMSSQLServer.dataSourceLocation;
                sqlBuilder.InitialCatalog = adaptorDataSourceMSSQLServer.dataSourceName;
                sqlBuilder.UserID = adaptorDataSourceMSSQLServer.dataSourceUserName;
                sqlBuilder.Password = adaptorDataSourceMSSQLServer.dataSourceUserPassword;

                // Open up connection, start data transaction, insert record
                SqlConnection sqlConn = new SqlConnection(sqlBuilder.ConnectionString);
                // The connection stays open for the whole import and is shared by every section.
                // Multiple active result sets are not enabled by the builder, so only one data
                // reader can be open on it at a time; that is why each reader below is closed
                // before the next command runs.
                sqlConn.Open();

                // Left null when transactions are off. In that case it is never attached to a
                // command and never committed or rolled back, and SQL Server commits each insert
                // on its own as it runs.
                SqlTransaction sqlTrans = null;
                // Holds the insert statement currently being built, or the last one built, and the
                // inner catch appends it to the error message. The select queries are written
                // straight into CommandText and never into sql, so an exception raised by a select
                // is reported with the preceding insert's text.
                string sql = "";

                // When enabled, one transaction covers the header and every child insert, so the
                // commit or rollback after the inner try applies to the whole order at once.
                if (adaptorDataSourceMSSQLServer.writeDataWithTransactions)
                {
                    sqlTrans = sqlConn.BeginTransaction();
                }

                // Inner guard around all inserts and selects. Any exception here becomes a
                // configuration error that carries the failing query. It leaves dataOK false and
                // falls through to the rollback below instead of escaping to the outer catch.
                try
                {
                    // The header command, also reused for the header's key select. The child
                    // sections each create their own command, so nothing set on this one carries
                    // over to them.
                    sqlCommand = new SqlCommand();
                    sqlCommand.Connection = sqlConn;

                    if (adaptorDataSourceMSSQLServer.writeDataWithTransactions)
                    {
                        // While a local transaction is open on the connection, SqlClient refuses
                        // to execute a command on it unless the command's Transaction property is
                        // that transaction. Every new command in the sections below therefore
                        // repeats this assignment.
                        sqlCommand.Transaction = sqlTrans;
                    }

                    // builtDataQuery is the configured statement template. It is copied into the
                    // local sql because setInsertPrepareStatementField takes sql by ref, so any
                    // rewrite affects only this copy. Each child loop re-copies its own template,
                    // so every record starts from unchanged text.
                    sql = orderSaleImport.builtDataQuery;

                    // Header fields start here. Each call hands setInsertPrepareStatementField the
                    // command, the header mapping's exportFieldMap, a field name and the record's
                    // value, and it may change the statement text through ref sql. Values are
                    // passed exactly as they sit on the record, except for the array fields
                    // further down, which are reduced to one element.
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "internalID", esRecordSalesOrder.internalID, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "salesOrderCode", esRecordSalesOrder.salesOrderCode, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "keySalesOrderID", esRecordSalesOrder.keySalesOrderID, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "salesOrderNumber", esRecordSalesOrder.salesOrderNumber, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "keyCustomerAccountID", esRecordSalesOrder.keyCustomerAccountID, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "customerAccountCode", esRecordSalesOrder.customerAccountCode, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "customerAccountName", esRecordSalesOrder.customerAccountName, writeDataWithPreparedStatements, ref sql);
                    // The six date fields are passed unchanged. Any formatting, or the handling of
                    // an unset date, happens inside setInsertPrepareStatementField rather than
                    // here.
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "sentDate", esRecordSalesOrder.sentDate, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "processedDate", esRecordSalesOrder.processedDate, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "dispatchedDate", esRecordSalesOrder.dispatchedDate, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "receivedDate", esRecordSalesOrder.receivedDate, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "modifiedDate", esRecordSalesOrder.modifiedDate, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "createdDate", esRecordSalesOrder.createdDate, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "eCommerceUserID", esRecordSalesOrder.eCommerceUserID, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "eCommerceUserName", esRecordSalesOrder.eCommerceUserName, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "eCommerceSystemID", esRecordSalesOrder.eCommerceSystemID, writeDataWithPreparedStatements, ref sql);

                    // Sales rep group: the key, code, name and individual flag are written
                    // straight from the record, with no fallback when a value is missing.
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "keySalesRepID", esRecordSalesOrder.keySalesRepID, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "salesRepCode", esRecordSalesOrder.salesRepCode, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "salesRepName", esRecordSalesOrder.salesRepName, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "salesRepIndividual", esRecordSalesOrder.salesRepIndividual, writeDataWithPreparedStatements, ref sql);

                    // Customer identity fields. Customer entity, person and organisation name are
                    // passed side by side, so a record that fills only one of the names still
                    // supplies the others as they are.
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "customerEntity", esRecordSalesOrder.customerEntity, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "customerPersonName", esRecordSalesOrder.customerPersonName, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "customerOrgName", esRecordSalesOrder.customerOrgName, writeDataWithPreparedStatements, ref sql);
                    // Authority numbers, labels and types are arrays on the record, but the header
                    // row receives only one value of each. The first element is written and an
                    // empty array gives an empty string; for example, numbers {A1, B2} writes A1
                    // and B2 is not stored anywhere by this method.
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "customerAuthorityNumbers", esRecordSalesOrder.customerAuthorityNumbers.Length > 0 ? esRecordSalesOrder.customerAuthorityNumbers[0] : "", writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "customerAuthorityNumberLabels", esRecordSalesOrder.customerAuthorityNumberLabels.Length > 0 ? esRecordSalesOrder.customerAuthorityNumberLabels[0] : "", writeDataWithPreparedStatements, ref sql);
                    // Types are converted with ToString before being passed, unlike the numbers
                    // and labels, so the first element reaches the statement as text. An empty
                    // array again gives an empty string.
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "customerAuthorityNumberTypes", esRecordSalesOrder.customerAuthorityNumberTypes.Length > 0 ? esRecordSalesOrder.customerAuthorityNumberTypes[0].ToString() : "", writeDataWithPreparedStatements, ref sql);

                    // Header-level payment fields come from the record's single summary payment.
                    // The individual entries in esRecordSalesOrder.payments are written
                    // separately, as their own rows, in the Payments section at the end.
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "currencyISOCode", esRecordSalesOrder.currencyISOCode, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "paymentStatus", esRecordSalesOrder.paymentStatus, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "paymentMethod", esRecordSalesOrder.paymentMethod, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "paymentProprietaryCode", esRecordSalesOrder.paymentProprietaryCode, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "paymentReceipt", esRecordSalesOrder.paymentReceipt, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "paymentAmount", esRecordSalesOrder.paymentAmount, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "purchaseOrderNumber", esRecordSalesOrder.purchaseOrderNumber, writeDataWithPreparedStatements, ref sql);

                    // Purchaser and seller system identifiers, each as ID, name and code, are
                    // copied verbatim from the record.
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "purchaserSystemID", esRecordSalesOrder.purchaserSystemID, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "purchaserSystemName", esRecordSalesOrder.purchaserSystemName, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "purchaserSystemCode", esRecordSalesOrder.purchaserSystemCode, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "sellerSystemID", esRecordSalesOrder.sellerSystemID, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "sellerSystemName", esRecordSalesOrder.sellerSystemName, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "sellerSystemCode", esRecordSalesOrder.sellerSystemCode, writeDataWithPreparedStatements, ref sql);
                    // Only the first invoice number is kept on the header, with an empty string
                    // when there are none, in the same way as the authority numbers above.
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "invoiceNumbers", esRecordSalesOrder.invoiceNumbers.Length > 0 ? esRecordSalesOrder.invoiceNumbers[0] : "", writeDataWithPreparedStatements, ref sql);

                    // Delivery address block. Nothing here is validated or defaulted, so an empty
                    // or null value on the record is passed on as is.
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "deliveryDescription", esRecordSalesOrder.deliveryDescription, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "deliveryContact", esRecordSalesOrder.deliveryContact, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "deliveryOrgName", esRecordSalesOrder.deliveryOrgName, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "deliveryEmail", esRecordSalesOrder.deliveryEmail, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "deliveryPhone", esRecordSalesOrder.deliveryPhone, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "deliveryFax", esRecordSalesOrder.deliveryFax, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "deliveryAddress1", esRecordSalesOrder.deliveryAddress1, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "deliveryAddress2", esRecordSalesOrder.deliveryAddress2, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "deliveryAddress3", esRecordSalesOrder.deliveryAddress3, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "deliveryPostcode", esRecordSalesOrder.deliveryPostcode, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "deliveryRegionName", esRecordSalesOrder.deliveryRegionName, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "deliveryCountryName", esRecordSalesOrder.deliveryCountryName, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "deliveryCountryCodeISO2", esRecordSalesOrder.deliveryCountryCodeISO2, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "deliveryCountryCodeISO3", esRecordSalesOrder.deliveryCountryCodeISO3, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "deliveryPurchaseOrderCode", esRecordSalesOrder.deliveryPurchaseOrderCode, writeDataWithPreparedStatements, ref sql);

                    // The billing block mirrors the delivery block field for field, followed by
                    // the order's email.
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "billingDescription", esRecordSalesOrder.billingDescription, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "billingContact", esRecordSalesOrder.billingContact, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "billingOrgName", esRecordSalesOrder.billingOrgName, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "billingEmail", esRecordSalesOrder.billingEmail, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "billingPhone", esRecordSalesOrder.billingPhone, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "billingFax", esRecordSalesOrder.billingFax, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "billingAddress1", esRecordSalesOrder.billingAddress1, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "billingAddress2", esRecordSalesOrder.billingAddress2, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "billingAddress3", esRecordSalesOrder.billingAddress3, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "billingPostcode", esRecordSalesOrder.billingPostcode, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "billingRegionName", esRecordSalesOrder.billingRegionName, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "billingCountryName", esRecordSalesOrder.billingCountryName, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "billingCountryCodeISO2", esRecordSalesOrder.billingCountryCodeISO2, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "billingCountryCodeISO3", esRecordSalesOrder.billingCountryCodeISO3, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "email", esRecordSalesOrder.email, writeDataWithPreparedStatements, ref sql);

                    // Totals are taken from the record as already calculated. None are recomputed
                    // from the lines, so if these totals disagree with the line rows written
                    // later, both are stored as given.
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "totalLines", esRecordSalesOrder.totalLines, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "totalProducts", esRecordSalesOrder.totalProducts, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "totalLabour", esRecordSalesOrder.totalLabour, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "totalDownloads", esRecordSalesOrder.totalDownloads, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "totalPriceExTax", esRecordSalesOrder.totalPriceExTax, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "totalPriceIncTax", esRecordSalesOrder.totalPriceIncTax, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "totalTax", esRecordSalesOrder.totalTax, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "totalWeight", esRecordSalesOrder.totalWeight, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "totalVolume", esRecordSalesOrder.totalVolume, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "totalSurchargeItems", esRecordSalesOrder.totalSurchargeItems, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "totalSurchargeExTax", esRecordSalesOrder.totalSurchargeExTax, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "totalSurchargeIncTax", esRecordSalesOrder.totalSurchargeIncTax, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "totalSurchargeTax", esRecordSalesOrder.totalSurchargeTax, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "totalPriceUndiscountedExTax", esRecordSalesOrder.totalPriceUndiscountedExTax, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "totalPriceUndiscountedIncTax", esRecordSalesOrder.totalPriceUndiscountedIncTax, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "totalPriceUndiscountedTax", esRecordSalesOrder.totalPriceUndiscountedTax, writeDataWithPreparedStatements, ref sql);

                    // Freight carrier details and the dropship flag, copied unchanged.
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "instructions", esRecordSalesOrder.instructions, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "freightCarrierCode", esRecordSalesOrder.freightCarrierCode, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "freightCarrierName", esRecordSalesOrder.freightCarrierName, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "freightSystemRefCode", esRecordSalesOrder.freightSystemRefCode, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "freightCarrierConsignCode", esRecordSalesOrder.freightCarrierConsignCode, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "freightCarrierTrackingCode", esRecordSalesOrder.freightCarrierTrackingCode, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "freightCarrierServiceCode", esRecordSalesOrder.freightCarrierServiceCode, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "freightCarrierAccountCode", esRecordSalesOrder.freightCarrierAccountCode, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "isDropship", esRecordSalesOrder.isDropship, writeDataWithPreparedStatements, ref sql);

                    // Both the seller-side location and the external location identifiers are
                    // written, so either set can be mapped to columns by the configuration.
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "keyLocationID", esRecordSalesOrder.keyLocationID, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "locationCode", esRecordSalesOrder.locationCode, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "locationName", esRecordSalesOrder.locationName, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "isMultiLocation", esRecordSalesOrder.isMultiLocation, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "externalKeyLocationID", esRecordSalesOrder.externalKeyLocationID, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "externalLocationCode", esRecordSalesOrder.externalLocationCode, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "externalLocationName", esRecordSalesOrder.externalLocationName, writeDataWithPreparedStatements, ref sql);

                    // Remaining header fields, including the measure codes that go with
                    // totalVolume and totalWeight above.
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "shippingMethod", esRecordSalesOrder.shippingMethod, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "accountDiscountRate", esRecordSalesOrder.accountDiscountRate, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "accountTerritory", esRecordSalesOrder.accountTerritory, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "isProductsDelivered", esRecordSalesOrder.isProductsDelivered, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "totalVolumeMeasureCode", esRecordSalesOrder.totalVolumeMeasureCode, writeDataWithPreparedStatements, ref sql);
                    setInsertPrepareStatementField(sqlCommand, orderSaleImport.exportFieldMap, "totalWeightMeasureCode", esRecordSalesOrder.totalWeightMeasureCode, writeDataWithPreparedStatements, ref sql);

                    // Logs the finished header statement. The message this call returns is
                    // discarded; only the catch blocks store a message on esDocument.
                    Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, sql, DATA_SOURCE_INTERNAL_NAME);

                    // CommandText is assigned only after every field call has run, because any of
                    // them may have rewritten sql through its ref parameter.
                    sqlCommand.CommandText = sql;
                    // Prepared just before execution. For the header, the same command is then
                    // pointed at the select query below and prepared again after its CommandText
                    // changes.
                    sqlCommand.Prepare();
                    // ExecuteNonQuery returns the number of rows the statement reports. A
                    // statement running under SET NOCOUNT ON reports -1, which the check below
                    // treats the same as a failed insert.
                    Int32 rowsAffected = sqlCommand.ExecuteNonQuery();

                    // Exactly one row is the only accepted outcome. Zero, -1 or two rows all clear
                    // keepTrying, which skips every child section and leaves dataOK false, so the
                    // header is rolled back when transactions are on.
                    if (rowsAffected == 1)
                    {
                        // The select query is optional. When it is blank or whitespace,
                        // keySalesOrderID keeps the value the record arrived with, and that value
                        // is what all child rows will reference.
                        if (!string.IsNullOrWhiteSpace(orderSaleImport.buildDataQuerySelectRecordIDQuery))
                        {
                            // Get the inserted row internalID
                            Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, orderSaleImport.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);

                            // Same command, so the select runs on the same connection and in the
                            // same transaction as the insert and can read the row that was just
                            // inserted but not yet committed.
                            sqlCommand.CommandText = orderSaleImport.buildDataQuerySelectRecordIDQuery;
                            sqlCommand.Prepare();
                            // Only the first column of the first returned row is used; any further
                            // rows or columns are ignored.
                            sqlDataReader = sqlCommand.ExecuteReader();

                            if (sqlDataReader.Read())
                            {
                                // Overwrites the record's key in place with the database value
                                // converted to text. Every child section reads
                                // esRecordSalesOrder.keySalesOrderID after this point, which is
                                // how their rows link to the header. The caller also sees the
                                // changed key on the record it passed in.
                                esRecordSalesOrder.keySalesOrderID = sqlDataReader[0].ToString();
                            }

                            // If the select returned no row, the key stays unchanged, and the
                            // reader is still closed here before the connection is used again.
                            sqlDataReader.Close();
                        }
                    }
                    else
                    {
                        // The header insert did not report exactly one row, so every section below
                        // is skipped.
                        keepTrying = false;
                    }

                    // Line 
                    if (
                        keepTrying &&
                        orderSaleImportLine != null &&
                        orderSaleImportLine.adaptorDataSource != null &&
                        orderSaleImportLine.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER &&
                        orderSaleImportLine.adaptorDataSource.adaptorDataSourceID == sqlDataRowID
                    )
                    {

                        // Line section: only non-text lines use the line mapping here; text lines
                        // go through the next section with their own mapping. A new command starts
                        // with an empty parameter list and no leftover CommandText from the
                        // header.
                        sqlCommand = new SqlCommand();
                        sqlCommand.Connection = sqlConn;

                        if (adaptorDataSourceMSSQLServer.writeDataWithTransactions)
                        {
                            sqlCommand.Transaction = sqlTrans;
                        }

                        // Counts every entry in lines, text or not, so lineNumber reflects a
                        // line's position in the order rather than its position among the rows
                        // this section inserts.
                        int lineCount = 0;

                        // Goes through lines in list order. The internalID written back to each
                        // line here is what the tax, delivery and attribute sections later pass as
                        // keySalesOrderLineID.
                        foreach (ESDRecordOrderSaleLine esSalesOrderLineRecord in esRecordSalesOrder.lines)
                        {
                            // Incremented before the TEXT check so the numbering stays aligned
                            // with the Line Text section. For example, lines PRODUCT, TEXT, LABOUR
                            // get 1, 2 and 3: this section inserts 1 and 3, and the next section
                            // inserts 2.
                            lineCount++;

                            // The comparison goes through ToUpper, so text, Text and TEXT all
                            // count as text lines and are left to the next section. Every other
                            // type, including an empty string, is written here.
                            if (esSalesOrderLineRecord.lineType.ToUpper() != "TEXT")
                            {

                                // Reset from the template on every iteration, because the previous
                                // line's field calls may have rewritten sql through ref.
                                sql = orderSaleImportLine.builtDataQuery;

                                // lineNumber comes from the counter, not from the record, so
                                // numbering restarts at 1 for each order imported.
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLine.exportFieldMap, "lineNumber", lineCount, writeDataWithPreparedStatements, ref sql);
                                // Links the line to the header using the key settled in the header
                                // step, either read back from the database or left as supplied.
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLine.exportFieldMap, "keySalesOrderID", esRecordSalesOrder.keySalesOrderID, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLine.exportFieldMap, "lineType", esSalesOrderLineRecord.lineType, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLine.exportFieldMap, "purchaseOrderLineCode", esSalesOrderLineRecord.purchaseOrderLineCode, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLine.exportFieldMap, "purchaseOrderLineNumber", esSalesOrderLineRecord.purchaseOrderLineNumber, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLine.exportFieldMap, "purchaseOrderUnitName", esSalesOrderLineRecord.purchaseOrderUnitName, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLine.exportFieldMap, "purchaseOrderKeyPurchaseUnitID", esSalesOrderLineRecord.purchaseOrderKeyPurchaseUnitID, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLine.exportFieldMap, "purchaseOrderPriceExTax", esSalesOrderLineRecord.purchaseOrderPriceExTax, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLine.exportFieldMap, "purchaseOrderPriceIncTax", esSalesOrderLineRecord.purchaseOrderPriceIncTax, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLine.exportFieldMap, "purchaseOrderPriceTax", esSalesOrderLineRecord.purchaseOrderPriceTax, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLine.exportFieldMap, "purchaseOrderPriceTotalExTax", esSalesOrderLineRecord.purchaseOrderPriceTotalExTax, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLine.exportFieldMap, "purchaseOrderPriceTotalIncTax", esSalesOrderLineRecord.purchaseOrderPriceTotalIncTax, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLine.exportFieldMap, "purchaseOrderPriceTotalTax", esSalesOrderLineRecord.purchaseOrderPriceTotalTax, writeDataWithPreparedStatements, ref sql);

                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLine.exportFieldMap, "locationCode", esSalesOrderLineRecord.locationCode, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLine.exportFieldMap, "locationName", esSalesOrderLineRecord.locationName, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLine.exportFieldMap, "keyLocationID", esSalesOrderLineRecord.keyLocationID, writeDataWithPreparedStatements, ref sql);

                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLine.exportFieldMap, "UNSPSC", esSalesOrderLineRecord.UNSPSC, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLine.exportFieldMap, "language", esSalesOrderLineRecord.language, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLine.exportFieldMap, "quantity", esSalesOrderLineRecord.quantity, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLine.exportFieldMap, "priceExTax", esSalesOrderLineRecord.priceExTax, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLine.exportFieldMap, "priceIncTax", esSalesOrderLineRecord.priceIncTax, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLine.exportFieldMap, "priceTax", esSalesOrderLineRecord.priceTax, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLine.exportFieldMap, "priceUndiscountedExTax", esSalesOrderLineRecord.priceUndiscountedExTax, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLine.exportFieldMap, "priceUndiscountedIncTax", esSalesOrderLineRecord.priceUndiscountedIncTax, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLine.exportFieldMap, "priceUndiscountedTax", esSalesOrderLineRecord.priceUndiscountedTax, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLine.exportFieldMap, "priceTotalExTax", esSalesOrderLineRecord.priceTotalExTax, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLine.exportFieldMap, "priceTotalIncTax", esSalesOrderLineRecord.priceTotalIncTax, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLine.exportFieldMap, "priceTotalTax", esSalesOrderLineRecord.priceTotalTax, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLine.exportFieldMap, "priceTotalUndiscountedExTax", esSalesOrderLineRecord.priceTotalUndiscountedExTax, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLine.exportFieldMap, "priceTotalUndiscountedIncTax", esSalesOrderLineRecord.priceTotalUndiscountedIncTax, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLine.exportFieldMap, "priceTotalUndiscountedTax", esSalesOrderLineRecord.priceTotalUndiscountedTax, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLine.exportFieldMap, "isPriceFree", esSalesOrderLineRecord.isPriceFree, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLine.exportFieldMap, "entitySetPrice", esSalesOrderLineRecord.entitySetPrice, writeDataWithPreparedStatements, ref sql);

                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLine.exportFieldMap, "keySellUnitID", esSalesOrderLineRecord.keySellUnitID, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLine.exportFieldMap, "sellUnitBaseQuantity", esSalesOrderLineRecord.sellUnitBaseQuantity, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLine.exportFieldMap, "unitName", esSalesOrderLineRecord.unitName, writeDataWithPreparedStatements, ref sql);

                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLine.exportFieldMap, "priceReferenceCode", esSalesOrderLineRecord.priceReferenceCode, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLine.exportFieldMap, "priceReferenceType", esSalesOrderLineRecord.priceReferenceType, writeDataWithPreparedStatements, ref sql);

                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLine.exportFieldMap, "isKitted", esSalesOrderLineRecord.isKitted, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLine.exportFieldMap, "kittedProductSetPrice", esSalesOrderLineRecord.kittedProductSetPrice, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLine.exportFieldMap, "isReserved", esSalesOrderLineRecord.isReserved, writeDataWithPreparedStatements, ref sql);

                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLine.exportFieldMap, "keyProductID", esSalesOrderLineRecord.keyProductID, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLine.exportFieldMap, "productCode", esSalesOrderLineRecord.productCode, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLine.exportFieldMap, "productName", esSalesOrderLineRecord.productName, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLine.exportFieldMap, "productDescription", esSalesOrderLineRecord.productDescription, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLine.exportFieldMap, "purchaseOrderProductCode", esSalesOrderLineRecord.purchaseOrderProductCode, writeDataWithPreparedStatements, ref sql);

                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLine.exportFieldMap, "width", esSalesOrderLineRecord.width, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLine.exportFieldMap, "height", esSalesOrderLineRecord.height, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLine.exportFieldMap, "depth", esSalesOrderLineRecord.depth, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLine.exportFieldMap, "volume", esSalesOrderLineRecord.volume, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLine.exportFieldMap, "weight", esSalesOrderLineRecord.weight, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLine.exportFieldMap, "widthUnitMeasureCode", esSalesOrderLineRecord.widthUnitMeasureCode, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLine.exportFieldMap, "heightUnitMeasureCode", esSalesOrderLineRecord.heightUnitMeasureCode, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLine.exportFieldMap, "depthUnitMeasureCode", esSalesOrderLineRecord.depthUnitMeasureCode, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLine.exportFieldMap, "volumeUnitMeasureCode", esSalesOrderLineRecord.volumeUnitMeasureCode, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLine.exportFieldMap, "weightUnitMeasureCode", esSalesOrderLineRecord.weightUnitMeasureCode, writeDataWithPreparedStatements, ref sql);

                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLine.exportFieldMap, "keyDownloadID", esSalesOrderLineRecord.keyDownloadID, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLine.exportFieldMap, "downloadCode", esSalesOrderLineRecord.downloadCode, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLine.exportFieldMap, "downloadName", esSalesOrderLineRecord.downloadName, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLine.exportFieldMap, "downloadDescription", esSalesOrderLineRecord.downloadDescription, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLine.exportFieldMap, "purchaseOrderDownloadCode", esSalesOrderLineRecord.purchaseOrderDownloadCode, writeDataWithPreparedStatements, ref sql);

                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLine.exportFieldMap, "keyLabourID", esSalesOrderLineRecord.keyLabourID, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLine.exportFieldMap, "labourCode", esSalesOrderLineRecord.labourCode, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLine.exportFieldMap, "labourName", esSalesOrderLineRecord.labourName, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLine.exportFieldMap, "labourDescription", esSalesOrderLineRecord.labourDescription, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLine.exportFieldMap, "purchaseOrderLabourCode", esSalesOrderLineRecord.purchaseOrderLabourCode, writeDataWithPreparedStatements, ref sql);

                                // The line's incoming internalID is written as a field. If the
                                // select below runs, the same property is then replaced with the
                                // database value.
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLine.exportFieldMap, "internalID", esSalesOrderLineRecord.internalID, writeDataWithPreparedStatements, ref sql);

                                Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, sql, DATA_SOURCE_INTERNAL_NAME);

                                sqlCommand.CommandText = sql;
                                // Prepared again on every iteration, since sql and any parameters
                                // change from one line to the next.
                                sqlCommand.Prepare();
                                rowsAffected = sqlCommand.ExecuteNonQuery();
                                // Cleared straight after the insert because this command is reused
                                // for the next line in the loop. Without it, parameters added for
                                // one line would still be attached when the next line's statement
                                // runs.
                                sqlCommand.Parameters.Clear();

                                if (rowsAffected == 1)
                                {
                                    // As with the header, a blank select query leaves the line's
                                    // internalID as supplied, and the child rows for this line
                                    // then reference that value.
                                    if (!string.IsNullOrWhiteSpace(orderSaleImportLine.buildDataQuerySelectRecordIDQuery))
                                    {
                                        // Get the inserted row internalID
                                        Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, orderSaleImportLine.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);

                                        sqlCommand.CommandText = orderSaleImportLine.buildDataQuerySelectRecordIDQuery;
                                        sqlCommand.Prepare();
                                        sqlDataReader = sqlCommand.ExecuteReader();
                                        sqlCommand.Parameters.Clear();

                                        if (sqlDataReader.Read())
                                        {
                                            // This ID becomes keySalesOrderLineID for the line's
                                            // taxes, deliveries, attribute profiles and
                                            // attributes, which is why the Line section must run
                                            // before all of those sections.
                                            esSalesOrderLineRecord.internalID = sqlDataReader[0].ToString();
                                        }

                                        // Closed before the next line's insert reuses the command
                                        // on the same connection.
                                        sqlDataReader.Close();
                                    }
                                }
                                else
                                {
                                    // A line that does not report exactly one row stops all later
                                    // sections, but the remaining lines in this loop are still
                                    // inserted.
                                    keepTrying = false;
                                }
                            }
                        }
                    }

                    // Line Text
                    if (
                        keepTrying &&
                        orderSaleImportLineText != null &&
                        orderSaleImportLineText.adaptorDataSource != null &&
                        orderSaleImportLineText.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER &&
                        orderSaleImportLineText.adaptorDataSource.adaptorDataSourceID == sqlDataRowID
                    )
                    {

                        // Line Text section: the same walk over lines, this time using the text
                        // mapping and taking only TEXT lines. Text lines are visited again by the
                        // later tax, delivery and attribute sections, so the internalIDs read back
                        // here feed those child rows as well.
                        sqlCommand = new SqlCommand();
                        sqlCommand.Connection = sqlConn;

                        if (adaptorDataSourceMSSQLServer.writeDataWithTransactions)
                        {
                            sqlCommand.Transaction = sqlTrans;
                        }

                        // Numbering restarts and again counts every line, so a text line gets the
                        // same position number it has in the order's full line list.
                        int lineCount = 0;

                        foreach (ESDRecordOrderSaleLine esSalesOrderLineRecord in esRecordSalesOrder.lines)
                        {
                            lineCount++;

                            // The exact inverse of the Line section's filter, so when both
                            // mappings are usable each line is written by exactly one of the two
                            // sections.
                            if (esSalesOrderLineRecord.lineType.ToUpper() == "TEXT")
                            {

                                // Fresh copy of the text template for each text line.
                                sql = orderSaleImportLineText.builtDataQuery;

                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineText.exportFieldMap, "lineNumber", lineCount, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineText.exportFieldMap, "keySalesOrderID", esRecordSalesOrder.keySalesOrderID, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineText.exportFieldMap, "lineType", esSalesOrderLineRecord.lineType, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineText.exportFieldMap, "purchaseOrderLineCode", esSalesOrderLineRecord.purchaseOrderLineCode, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineText.exportFieldMap, "purchaseOrderLineNumber", esSalesOrderLineRecord.purchaseOrderLineNumber, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineText.exportFieldMap, "purchaseOrderUnitName", esSalesOrderLineRecord.purchaseOrderUnitName, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineText.exportFieldMap, "purchaseOrderKeyPurchaseUnitID", esSalesOrderLineRecord.purchaseOrderKeyPurchaseUnitID, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineText.exportFieldMap, "purchaseOrderPriceExTax", esSalesOrderLineRecord.purchaseOrderPriceExTax, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineText.exportFieldMap, "purchaseOrderPriceIncTax", esSalesOrderLineRecord.purchaseOrderPriceIncTax, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineText.exportFieldMap, "purchaseOrderPriceTax", esSalesOrderLineRecord.purchaseOrderPriceTax, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineText.exportFieldMap, "purchaseOrderPriceTotalExTax", esSalesOrderLineRecord.purchaseOrderPriceTotalExTax, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineText.exportFieldMap, "purchaseOrderPriceTotalIncTax", esSalesOrderLineRecord.purchaseOrderPriceTotalIncTax, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineText.exportFieldMap, "purchaseOrderPriceTotalTax", esSalesOrderLineRecord.purchaseOrderPriceTotalTax, writeDataWithPreparedStatements, ref sql);

                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineText.exportFieldMap, "locationCode", esSalesOrderLineRecord.locationCode, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineText.exportFieldMap, "locationName", esSalesOrderLineRecord.locationName, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineText.exportFieldMap, "keyLocationID", esSalesOrderLineRecord.keyLocationID, writeDataWithPreparedStatements, ref sql);

                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineText.exportFieldMap, "UNSPSC", esSalesOrderLineRecord.UNSPSC, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineText.exportFieldMap, "language", esSalesOrderLineRecord.language, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineText.exportFieldMap, "quantity", esSalesOrderLineRecord.quantity, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineText.exportFieldMap, "priceExTax", esSalesOrderLineRecord.priceExTax, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineText.exportFieldMap, "priceIncTax", esSalesOrderLineRecord.priceIncTax, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineText.exportFieldMap, "priceTax", esSalesOrderLineRecord.priceTax, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineText.exportFieldMap, "priceUndiscountedExTax", esSalesOrderLineRecord.priceUndiscountedExTax, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineText.exportFieldMap, "priceUndiscountedIncTax", esSalesOrderLineRecord.priceUndiscountedIncTax, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineText.exportFieldMap, "priceUndiscountedTax", esSalesOrderLineRecord.priceUndiscountedTax, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineText.exportFieldMap, "priceTotalExTax", esSalesOrderLineRecord.priceTotalExTax, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineText.exportFieldMap, "priceTotalIncTax", esSalesOrderLineRecord.priceTotalIncTax, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineText.exportFieldMap, "priceTotalTax", esSalesOrderLineRecord.priceTotalTax, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineText.exportFieldMap, "priceTotalUndiscountedExTax", esSalesOrderLineRecord.priceTotalUndiscountedExTax, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineText.exportFieldMap, "priceTotalUndiscountedIncTax", esSalesOrderLineRecord.priceTotalUndiscountedIncTax, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineText.exportFieldMap, "priceTotalUndiscountedTax", esSalesOrderLineRecord.priceTotalUndiscountedTax, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineText.exportFieldMap, "isPriceFree", esSalesOrderLineRecord.isPriceFree, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineText.exportFieldMap, "entitySetPrice", esSalesOrderLineRecord.entitySetPrice, writeDataWithPreparedStatements, ref sql);

                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineText.exportFieldMap, "keySellUnitID", esSalesOrderLineRecord.keySellUnitID, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineText.exportFieldMap, "sellUnitBaseQuantity", esSalesOrderLineRecord.sellUnitBaseQuantity, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineText.exportFieldMap, "unitName", esSalesOrderLineRecord.unitName, writeDataWithPreparedStatements, ref sql);

                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineText.exportFieldMap, "priceReferenceCode", esSalesOrderLineRecord.priceReferenceCode, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineText.exportFieldMap, "priceReferenceType", esSalesOrderLineRecord.priceReferenceType, writeDataWithPreparedStatements, ref sql);

                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineText.exportFieldMap, "isKitted", esSalesOrderLineRecord.isKitted, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineText.exportFieldMap, "kittedProductSetPrice", esSalesOrderLineRecord.kittedProductSetPrice, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineText.exportFieldMap, "isReserved", esSalesOrderLineRecord.isReserved, writeDataWithPreparedStatements, ref sql);

                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineText.exportFieldMap, "keyProductID", esSalesOrderLineRecord.keyProductID, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineText.exportFieldMap, "productCode", esSalesOrderLineRecord.productCode, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineText.exportFieldMap, "productName", esSalesOrderLineRecord.productName, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineText.exportFieldMap, "productDescription", esSalesOrderLineRecord.productDescription, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineText.exportFieldMap, "purchaseOrderProductCode", esSalesOrderLineRecord.purchaseOrderProductCode, writeDataWithPreparedStatements, ref sql);

                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineText.exportFieldMap, "width", esSalesOrderLineRecord.width, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineText.exportFieldMap, "height", esSalesOrderLineRecord.height, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineText.exportFieldMap, "depth", esSalesOrderLineRecord.depth, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineText.exportFieldMap, "volume", esSalesOrderLineRecord.volume, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineText.exportFieldMap, "weight", esSalesOrderLineRecord.weight, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineText.exportFieldMap, "widthUnitMeasureCode", esSalesOrderLineRecord.widthUnitMeasureCode, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineText.exportFieldMap, "heightUnitMeasureCode", esSalesOrderLineRecord.heightUnitMeasureCode, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineText.exportFieldMap, "depthUnitMeasureCode", esSalesOrderLineRecord.depthUnitMeasureCode, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineText.exportFieldMap, "volumeUnitMeasureCode", esSalesOrderLineRecord.volumeUnitMeasureCode, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineText.exportFieldMap, "weightUnitMeasureCode", esSalesOrderLineRecord.weightUnitMeasureCode, writeDataWithPreparedStatements, ref sql);

                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineText.exportFieldMap, "keyDownloadID", esSalesOrderLineRecord.keyDownloadID, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineText.exportFieldMap, "downloadCode", esSalesOrderLineRecord.downloadCode, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineText.exportFieldMap, "downloadName", esSalesOrderLineRecord.downloadName, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineText.exportFieldMap, "downloadDescription", esSalesOrderLineRecord.downloadDescription, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineText.exportFieldMap, "purchaseOrderDownloadCode", esSalesOrderLineRecord.purchaseOrderDownloadCode, writeDataWithPreparedStatements, ref sql);

                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineText.exportFieldMap, "keyLabourID", esSalesOrderLineRecord.keyLabourID, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineText.exportFieldMap, "labourCode", esSalesOrderLineRecord.labourCode, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineText.exportFieldMap, "labourName", esSalesOrderLineRecord.labourName, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineText.exportFieldMap, "labourDescription", esSalesOrderLineRecord.labourDescription, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineText.exportFieldMap, "purchaseOrderLabourCode", esSalesOrderLineRecord.purchaseOrderLabourCode, writeDataWithPreparedStatements, ref sql);

                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineText.exportFieldMap, "internalID", esSalesOrderLineRecord.internalID, writeDataWithPreparedStatements, ref sql);
                                // textDescription is the only field this mapping adds to the Line
                                // section's field list; every other field call is the same list,
                                // applied to the text mapping.
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineText.exportFieldMap, "textDescription", esSalesOrderLineRecord.textDescription, writeDataWithPreparedStatements, ref sql);

                                Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, sql, DATA_SOURCE_INTERNAL_NAME);

                                sqlCommand.CommandText = sql;
                                sqlCommand.Prepare();
                                rowsAffected = sqlCommand.ExecuteNonQuery();
                                // Cleared so the next text line's values do not pile up on the
                                // shared command.
                                sqlCommand.Parameters.Clear();

                                if (rowsAffected == 1)
                                {
                                    if (!string.IsNullOrWhiteSpace(orderSaleImportLineText.buildDataQuerySelectRecordIDQuery))
                                    {
                                        // Get the inserted row internalID
                                        Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, orderSaleImportLineText.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);

                                        sqlCommand.CommandText = orderSaleImportLineText.buildDataQuerySelectRecordIDQuery;
                                        sqlCommand.Prepare();
                                        sqlDataReader = sqlCommand.ExecuteReader();
                                        sqlCommand.Parameters.Clear();

                                        if (sqlDataReader.Read())
                                        {
                                            // Written back so the later child sections can link
                                            // rows to this text line.
                                            esSalesOrderLineRecord.internalID = sqlDataReader[0].ToString();
                                        }

                                        sqlDataReader.Close();
                                    }
                                }
                                else
                                {
                                    // Skips every later section; the remaining text lines in this
                                    // loop still go through.
                                    keepTrying = false;
                                }
                            }
                        }
                    }

                    // Line Tax
                    if (
                        keepTrying &&
                        orderSaleImportLineTax != null &&
                        orderSaleImportLineTax.adaptorDataSource != null &&
                        orderSaleImportLineTax.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER &&
                        orderSaleImportLineTax.adaptorDataSource.adaptorDataSourceID == sqlDataRowID
                    )
                    {

                        // Line Tax section: one row per tax entry per line, for text and non-text
                        // lines alike. keySalesOrderLineID comes from each line's internalID, so
                        // these rows point at the line rows only when the line sections' select
                        // queries have replaced those IDs.
                        sqlCommand = new SqlCommand();
                        sqlCommand.Connection = sqlConn;

                        if (adaptorDataSourceMSSQLServer.writeDataWithTransactions)
                        {
                            sqlCommand.Transaction = sqlTrans;
                        }

                        // Counter for the parent line's position, restarted for this section.
                        int lineCount = 0;

                        foreach (ESDRecordOrderSaleLine esSalesOrderLineRecord in esRecordSalesOrder.lines)
                        {
                            // Advances once per line even when the line has no taxes, so each tax
                            // row carries its parent line's position. For example, lines with 2, 0
                            // and 1 taxes produce tax rows with lineNumber 1, 1 and 3.
                            lineCount++;

                            // An empty taxes collection simply produces no rows for that line.
                            foreach (ESDRecordOrderLineTax esSalesOrderLineTaxRecord in esSalesOrderLineRecord.taxes)
                            {

                                // Template re-copied per tax entry, so each tax gets its own
                                // statement.
                                sql = orderSaleImportLineTax.builtDataQuery;

                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineTax.exportFieldMap, "keySalesOrderID", esRecordSalesOrder.keySalesOrderID, writeDataWithPreparedStatements, ref sql);
                                // The parent line's ID as it is on the in-memory record at this
                                // point, after any replacement by the line sections.
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineTax.exportFieldMap, "keySalesOrderLineID", esSalesOrderLineRecord.internalID, writeDataWithPreparedStatements, ref sql);

                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineTax.exportFieldMap, "keyTaxcodeID", esSalesOrderLineTaxRecord.keyTaxcodeID, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineTax.exportFieldMap, "taxcode", esSalesOrderLineTaxRecord.taxcode, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineTax.exportFieldMap, "taxcodeLabel", esSalesOrderLineTaxRecord.taxcodeLabel, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineTax.exportFieldMap, "taxRate", esSalesOrderLineTaxRecord.taxRate, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineTax.exportFieldMap, "language", esSalesOrderLineTaxRecord.language, writeDataWithPreparedStatements, ref sql);

                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineTax.exportFieldMap, "quantity", esSalesOrderLineTaxRecord.quantity, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineTax.exportFieldMap, "priceTax", esSalesOrderLineTaxRecord.priceTax, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineTax.exportFieldMap, "priceTotalTax", esSalesOrderLineTaxRecord.priceTotalTax, writeDataWithPreparedStatements, ref sql);

                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineTax.exportFieldMap, "internalID", esSalesOrderLineTaxRecord.internalID, writeDataWithPreparedStatements, ref sql);

                                // Repeats the parent line's position on each tax row, alongside
                                // the line's key.
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineTax.exportFieldMap, "lineNumber", lineCount, writeDataWithPreparedStatements, ref sql);

                                Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, sql, DATA_SOURCE_INTERNAL_NAME);

                                sqlCommand.CommandText = sql;
                                sqlCommand.Prepare();
                                rowsAffected = sqlCommand.ExecuteNonQuery();
                                // Cleared so the next tax entry, under this line or the next,
                                // starts with no parameters on the shared command.
                                sqlCommand.Parameters.Clear();

                                if (rowsAffected == 1)
                                {
                                    if (!string.IsNullOrWhiteSpace(orderSaleImportLineTax.buildDataQuerySelectRecordIDQuery))
                                    {
                                        // Get the inserted row internalID
                                        Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, orderSaleImportLineTax.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);

                                        sqlCommand.CommandText = orderSaleImportLineTax.buildDataQuerySelectRecordIDQuery;
                                        sqlCommand.Prepare();
                                        sqlDataReader = sqlCommand.ExecuteReader();

                                        if (sqlDataReader.Read())
                                        {
                                            // Written back to the tax entry in place. No later
                                            // section reads line tax IDs, so this only changes
                                            // what the caller sees on the record.
                                            esSalesOrderLineTaxRecord.internalID = sqlDataReader[0].ToString();
                                        }

                                        sqlDataReader.Close();
                                    }
                                }
                                else
                                {
                                    // Stops the sections that follow; other taxes in this loop are
                                    // still inserted.
                                    keepTrying = false;
                                }
                            }
                        }
                    }

                    // Product Delivery
                    if (
                        keepTrying &&
                        orderSaleImportProductDelivery != null &&
                        orderSaleImportProductDelivery.adaptorDataSource != null &&
                        orderSaleImportProductDelivery.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER &&
                        orderSaleImportProductDelivery.adaptorDataSource.adaptorDataSourceID == sqlDataRowID
                    )
                    {

                        // Product Delivery section: nested like the tax section, one row per
                        // delivery entry under each line, with the same header key, parent line
                        // key and line position linkage.
                        sqlCommand = new SqlCommand();
                        sqlCommand.Connection = sqlConn;

                        if (adaptorDataSourceMSSQLServer.writeDataWithTransactions)
                        {
                            sqlCommand.Transaction = sqlTrans;
                        }

                        // Line position counter, restarted for this section.
                        int lineCount = 0;

                        foreach (ESDRecordOrderSaleLine esSalesOrderLineRecord in esRecordSalesOrder.lines)
                        {
                            lineCount++;

                            // Each delivery entry becomes one row; an empty productDeliveries
                            // collection contributes nothing.
                            foreach (ESDRecordOrderProductDelivery esSalesOrderProductDeliveryRecord in esSalesOrderLineRecord.productDeliveries)
                            {

                                sql = orderSaleImportProductDelivery.builtDataQuery;

                                setInsertPrepareStatementField(sqlCommand, orderSaleImportProductDelivery.exportFieldMap, "keySalesOrderID", esRecordSalesOrder.keySalesOrderID, writeDataWithPreparedStatements, ref sql);
                                // Parent line key, taken from the line record after the line
                                // sections ran.
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportProductDelivery.exportFieldMap, "keySalesOrderLineID", esSalesOrderLineRecord.internalID, writeDataWithPreparedStatements, ref sql);

                                setInsertPrepareStatementField(sqlCommand, orderSaleImportProductDelivery.exportFieldMap, "quantity", esSalesOrderProductDeliveryRecord.quantity, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportProductDelivery.exportFieldMap, "deliveryDate", esSalesOrderProductDeliveryRecord.deliveryDate, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportProductDelivery.exportFieldMap, "invoiceCode", esSalesOrderProductDeliveryRecord.invoiceCode, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportProductDelivery.exportFieldMap, "invoiceLineCode", esSalesOrderProductDeliveryRecord.invoiceLineCode, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportProductDelivery.exportFieldMap, "deliveryCode", esSalesOrderProductDeliveryRecord.deliveryCode, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportProductDelivery.exportFieldMap, "deliveryLineCode", esSalesOrderProductDeliveryRecord.deliveryLineCode, writeDataWithPreparedStatements, ref sql);

                                setInsertPrepareStatementField(sqlCommand, orderSaleImportProductDelivery.exportFieldMap, "internalID", esSalesOrderProductDeliveryRecord.internalID, writeDataWithPreparedStatements, ref sql);

                                setInsertPrepareStatementField(sqlCommand, orderSaleImportProductDelivery.exportFieldMap, "lineNumber", lineCount, writeDataWithPreparedStatements, ref sql);

                                Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, sql, DATA_SOURCE_INTERNAL_NAME);

                                sqlCommand.CommandText = sql;
                                sqlCommand.Prepare();
                                rowsAffected = sqlCommand.ExecuteNonQuery();
                                // Cleared before the key select and before the next delivery
                                // reuses the command.
                                sqlCommand.Parameters.Clear();

                                if (rowsAffected == 1)
                                {
                                    if (!string.IsNullOrWhiteSpace(orderSaleImportProductDelivery.buildDataQuerySelectRecordIDQuery))
                                    {
                                        // Get the inserted row internalID
                                        Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, orderSaleImportProductDelivery.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);

                                        sqlCommand.CommandText = orderSaleImportProductDelivery.buildDataQuerySelectRecordIDQuery;
                                        sqlCommand.Prepare();
                                        sqlDataReader = sqlCommand.ExecuteReader();

                                        if (sqlDataReader.Read())
                                        {
                                            // Stored on the delivery entry for the caller; nothing
                                            // later in this method reads it.
                                            esSalesOrderProductDeliveryRecord.internalID = sqlDataReader[0].ToString();
                                        }

                                        sqlDataReader.Close();
                                    }
                                }
                                else
                                {
                                    // Skips later sections; the remaining deliveries in this loop
                                    // are still inserted.
                                    keepTrying = false;
                                }
                            }
                        }
                    }

                    // Line Attribute Profile
                    if (
                        keepTrying &&
                        orderSaleImportLineAttributeProfile != null &&
                        orderSaleImportLineAttributeProfile.adaptorDataSource != null &&
                        orderSaleImportLineAttributeProfile.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER &&
                        orderSaleImportLineAttributeProfile.adaptorDataSource.adaptorDataSourceID == sqlDataRowID
                    )
                    {

                        // Line Attribute Profile section. It runs before the Line Attribute
                        // section, even though the profile mapping comes later in the parameter
                        // list, because each attribute row needs the internalID its profile
                        // receives here.
                        sqlCommand = new SqlCommand();
                        sqlCommand.Connection = sqlConn;

                        if (adaptorDataSourceMSSQLServer.writeDataWithTransactions)
                        {
                            sqlCommand.Transaction = sqlTrans;
                        }

                        int lineCount = 0;
                        // profileLineCount numbers the profiles within one line and restarts for
                        // each line, while lineCount numbers lines across the whole order.
                        int profileLineCount = 0;

                        foreach (ESDRecordOrderSaleLine esSalesOrderLineRecord in esRecordSalesOrder.lines)
                        {
                            lineCount++;
                            // Reset per line. For example, a first line with 2 profiles and a
                            // second line with 1 give (lineNumber, attributeProfileLineNumber)
                            // pairs (1,1), (1,2) and (2,1).
                            profileLineCount = 0;

                            // Each entry in a line's attributes collection is a profile and
                            // becomes one row; the values inside it are written by the next
                            // section.
                            foreach (ESDRecordOrderLineAttributeProfile esSalesOrderLineAttributeProfile in esSalesOrderLineRecord.attributes)
                            {
                                profileLineCount++;

                                sql = orderSaleImportLineAttributeProfile.builtDataQuery;

                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineAttributeProfile.exportFieldMap, "keySalesOrderID", esRecordSalesOrder.keySalesOrderID, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineAttributeProfile.exportFieldMap, "keySalesOrderLineID", esSalesOrderLineRecord.internalID, writeDataWithPreparedStatements, ref sql);

                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineAttributeProfile.exportFieldMap, "keyAttributeProfileID", esSalesOrderLineAttributeProfile.keyAttributeProfileID, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineAttributeProfile.exportFieldMap, "profileCode", esSalesOrderLineAttributeProfile.profileCode, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineAttributeProfile.exportFieldMap, "profileName", esSalesOrderLineAttributeProfile.profileName, writeDataWithPreparedStatements, ref sql);
                                // The profile's position within its line, taken from the counter
                                // rather than from the record.
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineAttributeProfile.exportFieldMap, "attributeProfileLineNumber", profileLineCount, writeDataWithPreparedStatements, ref sql);

                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineAttributeProfile.exportFieldMap, "internalID", esSalesOrderLineAttributeProfile.internalID, writeDataWithPreparedStatements, ref sql);

                                setInsertPrepareStatementField(sqlCommand, orderSaleImportLineAttributeProfile.exportFieldMap, "lineNumber", lineCount, writeDataWithPreparedStatements, ref sql);

                                Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, sql, DATA_SOURCE_INTERNAL_NAME);

                                sqlCommand.CommandText = sql;
                                sqlCommand.Prepare();
                                rowsAffected = sqlCommand.ExecuteNonQuery();
                                // Cleared so the next profile insert starts clean.
                                sqlCommand.Parameters.Clear();

                                if (rowsAffected == 1)
                                {

                                    if (!string.IsNullOrWhiteSpace(orderSaleImportLineAttributeProfile.buildDataQuerySelectRecordIDQuery))
                                    {
                                        // Get the inserted row internalID
                                        Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, orderSaleImportLineAttributeProfile.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);

                                        sqlCommand.CommandText = orderSaleImportLineAttributeProfile.buildDataQuerySelectRecordIDQuery;
                                        sqlCommand.Prepare();
                                        sqlDataReader = sqlCommand.ExecuteReader();

                                        if (sqlDataReader.Read())
                                        {
                                            // This ID becomes keySalesOrderLineAttributeProfileID
                                            // on every attribute value in the profile. When no
                                            // select query is configured, the attributes receive
                                            // the profile's incoming internalID instead.
                                            esSalesOrderLineAttributeProfile.internalID = sqlDataReader[0].ToString();
                                        }

                                        sqlDataReader.Close();
                                    }
                                }
                                else
                                {
                                    // Stops the Line Attribute section and everything after it;
                                    // the remaining profiles here still go through.
                                    keepTrying = false;
                                }
                            }
                        }
                    }

                    // Line Attribute
                    if (
                        keepTrying &&
                        orderSaleImportLineAttribute != null &&
                        orderSaleImportLineAttribute.adaptorDataSource != null &&
                        orderSaleImportLineAttribute.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER &&
                        orderSaleImportLineAttribute.adaptorDataSource.adaptorDataSourceID == sqlDataRowID
                    )
                    {

                        // Line Attribute section: walks lines, then each line's profiles, then
                        // each profile's values, writing one row per value.
                        sqlCommand = new SqlCommand();
                        sqlCommand.Connection = sqlConn;

                        if (adaptorDataSourceMSSQLServer.writeDataWithTransactions)
                        {
                            sqlCommand.Transaction = sqlTrans;
                        }

                        // Both counters are rebuilt exactly as in the profile section, so each
                        // attribute row repeats its profile's line number and profile number.
                        int lineCount = 0;
                        int profileLineCount = 0;

                        foreach (ESDRecordOrderSaleLine esSalesOrderLineRecord in esRecordSalesOrder.lines)
                        {
                            lineCount++;
                            // Restarted per line, matching the profile section's numbering.
                            profileLineCount = 0;

                            foreach (ESDRecordOrderLineAttributeProfile esSalesOrderLineAttributeProfile in esSalesOrderLineRecord.attributes)
                            {
                                // Incremented per profile even when the profile has no values, so
                                // the numbers stay the same as those written for the profile rows.
                                profileLineCount++;

                                // For example, a profile numbered 2 holding three values yields
                                // three rows, all with attributeProfileLineNumber 2.
                                foreach (ESDRecordOrderLineAttribute esSalesOrderLineAttribute in esSalesOrderLineAttributeProfile.values)
                                {

                                    sql = orderSaleImportLineAttribute.builtDataQuery;

                                    setInsertPrepareStatementField(sqlCommand, orderSaleImportLineAttribute.exportFieldMap, "keySalesOrderID", esRecordSalesOrder.keySalesOrderID, writeDataWithPreparedStatements, ref sql);
                                    setInsertPrepareStatementField(sqlCommand, orderSaleImportLineAttribute.exportFieldMap, "keySalesOrderLineID", esSalesOrderLineRecord.internalID, writeDataWithPreparedStatements, ref sql);
                                    setInsertPrepareStatementField(sqlCommand, orderSaleImportLineAttribute.exportFieldMap, "keyAttributeProfileID", esSalesOrderLineAttributeProfile.keyAttributeProfileID, writeDataWithPreparedStatements, ref sql);
                                    // The profile's ID as set by the previous section, which ties
                                    // each value to its profile row.
                                    setInsertPrepareStatementField(sqlCommand, orderSaleImportLineAttribute.exportFieldMap, "keySalesOrderLineAttributeProfileID", esSalesOrderLineAttributeProfile.internalID, writeDataWithPreparedStatements, ref sql);

                                    setInsertPrepareStatementField(sqlCommand, orderSaleImportLineAttribute.exportFieldMap, "keyAttributeID", esSalesOrderLineAttribute.keyAttributeID, writeDataWithPreparedStatements, ref sql);
                                    setInsertPrepareStatementField(sqlCommand, orderSaleImportLineAttribute.exportFieldMap, "attributeCode", esSalesOrderLineAttribute.attributeCode, writeDataWithPreparedStatements, ref sql);
                                    setInsertPrepareStatementField(sqlCommand, orderSaleImportLineAttribute.exportFieldMap, "attributeName", esSalesOrderLineAttribute.attributeName, writeDataWithPreparedStatements, ref sql);
                                    setInsertPrepareStatementField(sqlCommand, orderSaleImportLineAttribute.exportFieldMap, "attributeValue", esSalesOrderLineAttribute.attributeValue, writeDataWithPreparedStatements, ref sql);
                                    // Profile position within the line, repeated on every value
                                    // row of that profile.
                                    setInsertPrepareStatementField(sqlCommand, orderSaleImportLineAttribute.exportFieldMap, "attributeProfileLineNumber", profileLineCount, writeDataWithPreparedStatements, ref sql);

                                    setInsertPrepareStatementField(sqlCommand, orderSaleImportLineAttribute.exportFieldMap, "internalID", esSalesOrderLineAttribute.internalID, writeDataWithPreparedStatements, ref sql);

                                    // Parent line position, the same number the line, tax and
                                    // profile rows for this line received.
                                    setInsertPrepareStatementField(sqlCommand, orderSaleImportLineAttribute.exportFieldMap, "lineNumber", lineCount, writeDataWithPreparedStatements, ref sql);

                                    Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, sql, DATA_SOURCE_INTERNAL_NAME);

                                    sqlCommand.CommandText = sql;
                                    sqlCommand.Prepare();
                                    rowsAffected = sqlCommand.ExecuteNonQuery();
                                    // Cleared before the key select and before the next value
                                    // reuses the command.
                                    sqlCommand.Parameters.Clear();

                                    if (rowsAffected == 1)
                                    {
                                        if (!string.IsNullOrWhiteSpace(orderSaleImportLineAttribute.buildDataQuerySelectRecordIDQuery))
                                        {
                                            // Get the inserted row internalID
                                            Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, orderSaleImportLineAttribute.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);

                                            sqlCommand.CommandText = orderSaleImportLineAttribute.buildDataQuerySelectRecordIDQuery;
                                            sqlCommand.Prepare();
                                            sqlDataReader = sqlCommand.ExecuteReader();

                                            if (sqlDataReader.Read())
                                            {
                                                // Stored for the caller only; no section after this
                                                // one reads attribute IDs.
                                                esSalesOrderLineAttribute.internalID = sqlDataReader[0].ToString();
                                            }

                                            sqlDataReader.Close();
                                        }
                                    }
                                    else
                                    {
                                        // Stops the sections that follow; the remaining attribute
                                        // values are still inserted.
                                        keepTrying = false;
                                    }
                                }
                            }
                        }
                    }

                    // Surcharge
                    if (
                        keepTrying &&
                        orderSaleImportSurcharge != null &&
                        orderSaleImportSurcharge.adaptorDataSource != null &&
                        orderSaleImportSurcharge.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER &&
                        orderSaleImportSurcharge.adaptorDataSource.adaptorDataSourceID == sqlDataRowID
                    )
                    {
                        // Surcharge section: walks the order-level surcharges, which are not tied
                        // to any line, so each row carries the header key and a surcharge position
                        // instead of line links.
                        sqlCommand = new SqlCommand();
                        sqlCommand.Connection = sqlConn;
                        if (adaptorDataSourceMSSQLServer.writeDataWithTransactions)
                        {
                            sqlCommand.Transaction = sqlTrans;
                        }
                        // Surcharge position counter, starting from 1 for each order.
                        int lineCount = 0;

                        foreach (ESDRecordOrderSurcharge esSalesOrderSurchargeRecord in esRecordSalesOrder.surcharges)
                        {
                            // The Surcharge Tax section recomputes these numbers the same way, so
                            // a surcharge and its taxes share a surchargeLineNumber.
                            lineCount++;

                            // Fresh copy of the surcharge template for each surcharge.
                            sql = orderSaleImportSurcharge.builtDataQuery;

                            setInsertPrepareStatementField(sqlCommand, orderSaleImportSurcharge.exportFieldMap, "keySalesOrderID", esRecordSalesOrder.keySalesOrderID, writeDataWithPreparedStatements, ref sql);
                            setInsertPrepareStatementField(sqlCommand, orderSaleImportSurcharge.exportFieldMap, "surchargeCode", esSalesOrderSurchargeRecord.surchargeCode, writeDataWithPreparedStatements, ref sql);
                            setInsertPrepareStatementField(sqlCommand, orderSaleImportSurcharge.exportFieldMap, "surchargeLabel", esSalesOrderSurchargeRecord.surchargeLabel, writeDataWithPreparedStatements, ref sql);
                            setInsertPrepareStatementField(sqlCommand, orderSaleImportSurcharge.exportFieldMap, "surchargeDescription", esSalesOrderSurchargeRecord.surchargeDescription, writeDataWithPreparedStatements, ref sql);
                            setInsertPrepareStatementField(sqlCommand, orderSaleImportSurcharge.exportFieldMap, "language", esSalesOrderSurchargeRecord.language, writeDataWithPreparedStatements, ref sql);
                            setInsertPrepareStatementField(sqlCommand, orderSaleImportSurcharge.exportFieldMap, "priceExTax", esSalesOrderSurchargeRecord.priceExTax, writeDataWithPreparedStatements, ref sql);
                            setInsertPrepareStatementField(sqlCommand, orderSaleImportSurcharge.exportFieldMap, "priceIncTax", esSalesOrderSurchargeRecord.priceIncTax, writeDataWithPreparedStatements, ref sql);
                            setInsertPrepareStatementField(sqlCommand, orderSaleImportSurcharge.exportFieldMap, "priceTax", esSalesOrderSurchargeRecord.priceTax, writeDataWithPreparedStatements, ref sql);
                            setInsertPrepareStatementField(sqlCommand, orderSaleImportSurcharge.exportFieldMap, "priceUndiscountedExTax", esSalesOrderSurchargeRecord.priceUndiscountedExTax, writeDataWithPreparedStatements, ref sql);
                            setInsertPrepareStatementField(sqlCommand, orderSaleImportSurcharge.exportFieldMap, "priceUndiscountedIncTax", esSalesOrderSurchargeRecord.priceUndiscountedIncTax, writeDataWithPreparedStatements, ref sql);
                            setInsertPrepareStatementField(sqlCommand, orderSaleImportSurcharge.exportFieldMap, "priceUndiscountedTax", esSalesOrderSurchargeRecord.priceUndiscountedTax, writeDataWithPreparedStatements, ref sql);
                            // Surcharge position from the counter, not from the record.
                            setInsertPrepareStatementField(sqlCommand, orderSaleImportSurcharge.exportFieldMap, "surchargeLineNumber", lineCount, writeDataWithPreparedStatements, ref sql);
                            setInsertPrepareStatementField(sqlCommand, orderSaleImportSurcharge.exportFieldMap, "internalID", esSalesOrderSurchargeRecord.internalID, writeDataWithPreparedStatements, ref sql);

                            Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, sql, DATA_SOURCE_INTERNAL_NAME);

                            sqlCommand.CommandText = sql;
                            sqlCommand.Prepare();
                            rowsAffected = sqlCommand.ExecuteNonQuery();
                            // Cleared before the key select and before the next surcharge reuses
                            // the command.
                            sqlCommand.Parameters.Clear();

                            if (rowsAffected == 1)
                            {
                                if (!string.IsNullOrWhiteSpace(orderSaleImportSurcharge.buildDataQuerySelectRecordIDQuery))
                                {
                                    // Get the inserted row internalID
                                    Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, orderSaleImportSurcharge.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);

                                    sqlCommand.CommandText = orderSaleImportSurcharge.buildDataQuerySelectRecordIDQuery;
                                    sqlCommand.Prepare();
                                    sqlDataReader = sqlCommand.ExecuteReader();
                                    sqlCommand.Parameters.Clear();

                                    if (sqlDataReader.Read())
                                    {
                                        // Needed by the Surcharge Tax section, which passes this
                                        // value as keySalesOrderSurchargeID.
                                        esSalesOrderSurchargeRecord.internalID = sqlDataReader[0].ToString();
                                    }

                                    sqlDataReader.Close();
                                }
                            }
                            else
                            {
                                // Skips Surcharge Tax and Payments; the remaining surcharges here
                                // are still inserted.
                                keepTrying = false;
                            }
                        }
                    }

                    // Surcharge Tax
                    if (
                        keepTrying &&
                        orderSaleImportSurchargeTax != null &&
                        orderSaleImportSurchargeTax.adaptorDataSource != null &&
                        orderSaleImportSurchargeTax.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER &&
                        orderSaleImportSurchargeTax.adaptorDataSource.adaptorDataSourceID == sqlDataRowID
                    )
                    {
                        // Surcharge Tax section: uses the same tax record type as line taxes, and
                        // must come after the Surcharge section so it can pick up the surcharge
                        // IDs read back there.
                        sqlCommand = new SqlCommand();
                        sqlCommand.Connection = sqlConn;

                        if (adaptorDataSourceMSSQLServer.writeDataWithTransactions)
                        {
                            sqlCommand.Transaction = sqlTrans;
                        }
                        // Surcharge position counter, restarted so it matches the Surcharge
                        // section's numbering.
                        int lineCount = 0;

                        foreach (ESDRecordOrderSurcharge esSalesOrderSurchargeRecord in esRecordSalesOrder.surcharges)
                        {
                            // Advances once per surcharge even when it has no taxes. For example,
                            // surcharges with 1 and 2 taxes give tax rows with surchargeLineNumber
                            // 1, 2 and 2.
                            lineCount++;

                            // Each tax entry on a surcharge becomes one row; an empty taxes
                            // collection adds nothing.
                            foreach (ESDRecordOrderLineTax esSalesOrderSurchargeTaxRecord in esSalesOrderSurchargeRecord.taxes)
                            {

                                sql = orderSaleImportSurchargeTax.builtDataQuery;

                                setInsertPrepareStatementField(sqlCommand, orderSaleImportSurchargeTax.exportFieldMap, "keySalesOrderID", esRecordSalesOrder.keySalesOrderID, writeDataWithPreparedStatements, ref sql);
                                // The parent surcharge's ID, either read back by the previous
                                // section or left as supplied.
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportSurchargeTax.exportFieldMap, "keySalesOrderSurchargeID", esSalesOrderSurchargeRecord.internalID, writeDataWithPreparedStatements, ref sql);

                                setInsertPrepareStatementField(sqlCommand, orderSaleImportSurchargeTax.exportFieldMap, "keyTaxcodeID", esSalesOrderSurchargeTaxRecord.keyTaxcodeID, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportSurchargeTax.exportFieldMap, "taxcode", esSalesOrderSurchargeTaxRecord.taxcode, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportSurchargeTax.exportFieldMap, "taxcodeLabel", esSalesOrderSurchargeTaxRecord.taxcodeLabel, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportSurchargeTax.exportFieldMap, "taxRate", esSalesOrderSurchargeTaxRecord.taxRate, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportSurchargeTax.exportFieldMap, "language", esSalesOrderSurchargeTaxRecord.language, writeDataWithPreparedStatements, ref sql);

                                setInsertPrepareStatementField(sqlCommand, orderSaleImportSurchargeTax.exportFieldMap, "quantity", esSalesOrderSurchargeTaxRecord.quantity, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportSurchargeTax.exportFieldMap, "priceTax", esSalesOrderSurchargeTaxRecord.priceTax, writeDataWithPreparedStatements, ref sql);
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportSurchargeTax.exportFieldMap, "priceTotalTax", esSalesOrderSurchargeTaxRecord.priceTotalTax, writeDataWithPreparedStatements, ref sql);

                                setInsertPrepareStatementField(sqlCommand, orderSaleImportSurchargeTax.exportFieldMap, "internalID", esSalesOrderSurchargeTaxRecord.internalID, writeDataWithPreparedStatements, ref sql);

                                // Repeats the parent surcharge's position on each tax row.
                                setInsertPrepareStatementField(sqlCommand, orderSaleImportSurchargeTax.exportFieldMap, "surchargeLineNumber", lineCount, writeDataWithPreparedStatements, ref sql);

                                Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, sql, DATA_SOURCE_INTERNAL_NAME);

                                sqlCommand.CommandText = sql;
                                sqlCommand.Prepare();
                                rowsAffected = sqlCommand.ExecuteNonQuery();
                                // Cleared so the next surcharge tax starts with no parameters on
                                // the command.
                                sqlCommand.Parameters.Clear();

                                if (rowsAffected == 1)
                                {
                                    if (!string.IsNullOrWhiteSpace(orderSaleImportSurchargeTax.buildDataQuerySelectRecordIDQuery))
                                    {
                                        // Get the inserted row internalID
                                        Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, orderSaleImportSurchargeTax.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);

                                        sqlCommand.CommandText = orderSaleImportSurchargeTax.buildDataQuerySelectRecordIDQuery;
                                        sqlCommand.Prepare();
                                        sqlDataReader = sqlCommand.ExecuteReader();

                                        if (sqlDataReader.Read())
                                        {
                                            // Stored on the surcharge tax entry for the caller;
                                            // nothing later reads it.
                                            esSalesOrderSurchargeTaxRecord.internalID = sqlDataReader[0].ToString();
                                        }

                                        sqlDataReader.Close();
                                    }
                                }
                                else
                                {
                                    // Stops the Payments section; other surcharge taxes in this
                                    // loop are still inserted.
                                    keepTrying = false;
                                }
                            }
                        }
                    }

                    // Payments
                    if (
                        keepTrying &&
                        orderSaleImportPayment != null &&
                        orderSaleImportPayment.adaptorDataSource != null &&
                        orderSaleImportPayment.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER &&
                        orderSaleImportPayment.adaptorDataSource.adaptorDataSourceID == sqlDataRowID
                    )
                    {

                        // Payments section: one row per entry in payments, separate from the
                        // summary payment written on the header row. It runs last and needs
                        // nothing from the earlier sections except the header key.
                        sqlCommand = new SqlCommand();
                        sqlCommand.Connection = sqlConn;

                        if (adaptorDataSourceMSSQLServer.writeDataWithTransactions)
                        {
                            sqlCommand.Transaction = sqlTrans;
                        }
                        int lineCount = 0;

                        foreach (ESDRecordOrderPayment esSalesOrderPaymentRecord in esRecordSalesOrder.payments)
                        {
                            lineCount++;

                            // Fresh copy of the payment template for each payment.
                            sql = orderSaleImportPayment.builtDataQuery;

                            // Links each payment row to the header through the key settled at the
                            // start.
                            setInsertPrepareStatementField(sqlCommand, orderSaleImportPayment.exportFieldMap, "keySalesOrderID", esRecordSalesOrder.keySalesOrderID, writeDataWithPreparedStatements, ref sql);
                            setInsertPrepareStatementField(sqlCommand, orderSaleImportPayment.exportFieldMap, "paymentMethod", esSalesOrderPaymentRecord.paymentMethod, writeDataWithPreparedStatements, ref sql);
                            setInsertPrepareStatementField(sqlCommand, orderSaleImportPayment.exportFieldMap, "paymentAmount", esSalesOrderPaymentRecord.paymentAmount, writeDataWithPreparedStatements, ref sql);
                            setInsertPrepareStatementField(sqlCommand, orderSaleImportPayment.exportFieldMap, "paymentReceipt", esSalesOrderPaymentRecord.paymentReceipt, writeDataWithPreparedStatements, ref sql);
                            setInsertPrepareStatementField(sqlCommand, orderSaleImportPayment.exportFieldMap, "paymentProprietaryCode", esSalesOrderPaymentRecord.paymentProprietaryCode, writeDataWithPreparedStatements, ref sql);
                            // The payment's incoming internalID, which the select below may
                            // replace.
                            setInsertPrepareStatementField(sqlCommand, orderSaleImportPayment.exportFieldMap, "internalID", esSalesOrderPaymentRecord.internalID, writeDataWithPreparedStatements, ref sql);

                            Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, sql, DATA_SOURCE_INTERNAL_NAME);

                            sqlCommand.CommandText = sql;
                            sqlCommand.Prepare();
                            rowsAffected = sqlCommand.ExecuteNonQuery();
                            // Cleared before the key select and before the next payment reuses the
                            // command.
                            sqlCommand.Parameters.Clear();

                            if (rowsAffected == 1)
                            {
                                if (!string.IsNullOrWhiteSpace(orderSaleImportPayment.buildDataQuerySelectRecordIDQuery))
                                {
                                    // Get the inserted row internalID
                                    Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, orderSaleImportPayment.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);

                                    sqlCommand.CommandText = orderSaleImportPayment.buildDataQuerySelectRecordIDQuery;
                                    sqlCommand.Prepare();
                                    sqlDataReader = sqlCommand.ExecuteReader();
                                    sqlCommand.Parameters.Clear();

                                    if (sqlDataReader.Read())
                                    {
                                        // Stored on the payment entry, where the caller can read
                                        // it after the call.
                                        esSalesOrderPaymentRecord.internalID = sqlDataReader[0].ToString();
                                    }

                                    sqlDataReader.Close();
                                }
                            }
                            else
                            {
                                // Marks the import as failed; the remaining payments are still
                                // inserted before the loop ends.
                                keepTrying = false;
                            }
                        }
                    }

                    // Reached only when no exception occurred. keepTrying still being true means
                    // every attempted insert reported one row; sections skipped because their
                    // mapping was null or pointed at another data source do not count against it.
                    if (keepTrying)
                    {
                        dataOK = true;
                    }
                }
                catch (Exception ex)
                {
                    // The message holds the exception text and the last insert statement built,
                    // passed with code 3. resultStatus becomes
                    // RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION whatever the cause, and
                    // dataOK stays false, so the rollback below runs.
                    esDocument.message = Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", 3, ex.Message + " Query: " + sql, DATA_SOURCE_INTERNAL_NAME);
                    esDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                }

                // Runs after the inner try on both its success and failure paths. With
                // transactions off there is nothing to undo, and rows inserted before a failure
                // stay in the database.
                if (adaptorDataSourceMSSQLServer.writeDataWithTransactions)
                {
                    if (dataOK)
                    {
                        // Makes the header and every child insert permanent together. If Commit
                        // throws, the outer catch reports it and sets dataOK back to false.
                        sqlTrans.Commit();
                    }
                    else
                    {
                        // Undoes the header and all child rows together, so a failed child insert
                        // leaves no partial order behind when transactions are on.
                        sqlTrans.Rollback();
                    }
                }

                // Closed once the commit or rollback has finished; with pooling left at its
                // default, this returns the connection to the pool.
                sqlConn.Close();
            }
            catch (Exception ex)
            {
                // Catches failures outside the insert sequence, such as the data source cast,
                // opening the connection, BeginTransaction, Commit, Rollback or Close. It reports
                // code 102 with the exception text only, since no query is involved.
                esDocument.message = Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", 102, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                esDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                // Forces failure even when every insert succeeded, for example when Commit or
                // Close throws after dataOK was already true.
                dataOK = false;
            }

            // Success is decided only here, and only from dataOK. The message is not replaced on
            // success, so it still holds the import-start text set when the document was created.
            if (dataOK)
            {
                esDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            // The caller receives the status and message here. Keys assigned by the database come
            // back only through the modified esRecordSalesOrder and its child records, not through
            // this document.
            return esDocument;
        }
        #endregion
    }
}
