/*
 * Writes one purchase order into a SQL Server database as rows in several tables: the order
 * header, product and text lines, line taxes, product deliveries, line attribute profiles and
 * their attribute values, surcharges, surcharge taxes and payments. Each table has its own data
 * mapping holding a stored insert query and a field map. setInsertPrepareStatementField fills that
 * query one field at a time before it runs on a single shared connection and, when configured, a
 * single transaction. After each insert an optional record-ID query reads the new row's key back
 * into the record object, so child rows written later can carry their parent's key. A child
 * section runs only while every earlier insert has affected exactly one row. The returned document
 * reports success only when the whole chain finished and any commit went through.
 */
using System;
using EcommerceStandardsDocuments;
using ConnectorLibrary;
using System.Data.SqlClient;
using System.Data.SQLite;

namespace AdaptorGeneric1
{
    public partial class AdaptorDataSourceTypeMSSQLServer
    {
        #region data import methods

        /// <summary>
        /// Takes the adaptor, used only for naming the connector in messages, the order record to
        /// write, and one mapping per target table. Only orderPurchaseImport has to be non-null:
        /// its data source supplies the connection settings and the ID that every other mapping is
        /// compared with. A null header mapping throws on the first read below, and the outer catch
        /// turns that into an error document. Any other mapping may be null, may use another data
        /// source type, or may point at another data source. Its section is then skipped without
        /// error and the result can still be success.
        /// </summary>
        public static ESDocument importOrderPurchase(AdaptorGeneric1 adaptor, ESDRecordOrderPurchase esRecordPurchasesOrder, AdaptorDataMapping orderPurchaseImport, AdaptorDataMapping orderPurchaseImportLine, AdaptorDataMapping orderPurchaseImportLineText, AdaptorDataMapping orderPurchaseImportLineTax, AdaptorDataMapping orderPurchaseImportLineAttribute, AdaptorDataMapping orderPurchaseImportLineAttributeProfile, AdaptorDataMapping orderPurchaseImportPayment, AdaptorDataMapping orderPurchaseImportProductDelivery, AdaptorDataMapping orderPurchaseImportSurcharge, AdaptorDataMapping orderPurchaseImportSurchargeTax)
        {
            // The document starts out as an error carrying a start-of-import message, and only the
            // final check switches it to success. The log calls further down throw their return
            // value away, so this message survives a successful run. Worked case: no exception
            // occurs, but the header insert reports 0 rows. Neither catch runs and the flag never
            // turns true, so the caller gets RESULT_ERROR_UNKNOWN with this start message.
            ESDocument esDocument = new ESDocument(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", WebResultConstants.DATA_SOURCE_IMPORT_START_CODE, "", DATA_SOURCE_INTERNAL_NAME));

            // Set to true in one place only, at the very end of the inner try, once every section
            // has finished with writeDataComplete still true. This flag alone decides between
            // commit and rollback and whether the result becomes success. Any path that leaves it
            // false, whether an exception or a row count other than 1, ends in a rollback when
            // transactions are used and in a non-success result.
            bool writeDataImportHeaderRecord = false;
            // Starts true and can only ever turn false. Every child section checks it before
            // starting, so the first insert that reports a row count other than 1 stops all later
            // sections from running. It does not stop the loop it happens in: the remaining rows
            // of that same section are still inserted. A later rollback removes them only if
            // transactions are enabled.
            bool writeDataComplete = true;

            // The outer try covers opening the connection, finishing the transaction and closing.
            // Failures in those steps reach the outer catch. Failures during the writes reach the
            // inner catch instead, so the code after it can still roll back and close the
            // connection.
            try
            {
                // get MSSQLServer connection
                SqlCommand mssqlServerCommand;
                // One variable serves every record-ID query in every section. Each reader it holds
                // is closed before the next command runs, because a SqlConnection without multiple
                // active result sets allows only one open reader at a time.
                SqlDataReader mssqlServerDataReader;
                AdaptorDataSourceMSSQLServer mssqlServer;
                SqlConnectionStringBuilder mssqlServerConnectionString = new SqlConnectionStringBuilder();
                SqlConnection mssqlServerConnection;
                // Stays null unless writeDataWithTransactions is set. Every later use, including
                // the commit and the rollback, is guarded by that same flag, so the flag's value
                // must hold steady for the whole call.
                SqlTransaction mssqlServerTransaction = null;
                // Holds the text of the insert being built or last run. It is declared outside the
                // inner try so the inner catch can add it to the error message. Record-ID queries
                // are assigned straight to the command and never to this variable. An exception
                // during one of them therefore reports the text of the insert that came just
                // before it.
                string mssqlServerCommandText = "";

                // Remembered so that each child mapping can be compared with it. A child table is
                // written here only when its mapping names this exact data source ID. That keeps
                // every row on the one connection and transaction opened below. A child mapping
                // that names another SQL Server data source is skipped here.
                int dataSourceMapDataSourceID = orderPurchaseImport.adaptorDataSource.adaptorDataSourceID;
                // The cast assumes the header mapping's data source is the SQL Server subclass.
                // Any other type throws InvalidCastException before a connection is made, and the
                // outer catch then returns an error document.
                mssqlServer = (AdaptorDataSourceMSSQLServer)orderPurchaseImport.adaptorDataSource;

                // Read once from the data source settings and passed unchanged to every
                // setInsertPrepareStatementField call in every section. All tables written in one
                // import therefore get the same setting.
                bool usePreparedQueries = mssqlServer.writeDataWithPreparedStatements;

                // Builds a connection string that signs in with the data source's user name and
                // password. Integrated security keeps its default of off. The server location and
                // the database name come from the same data source object.
                mssqlServerConnectionString.DataSource = mssqlServer.dataSourceLocation;
                mssqlServerConnectionString.InitialCatalog = mssqlServer.dataSourceName;
                mssqlServerConnectionString.UserID = mssqlServer.dataSourceUserName;
                mssqlServerConnectionString.Password = mssqlServer.dataSourceUserPassword;

                mssqlServerConnection = new SqlConnection(mssqlServerConnectionString.ConnectionString);
                // The connection opens before the inner try. A refused login or an unreachable
                // server therefore goes straight to the outer catch, where the result gets that
                // catch's own message code and no transaction exists yet to roll back.
                mssqlServerConnection.Open();

                // if use transactions then start transaction
                if (mssqlServer.writeDataWithTransactions)
                {
                    // One local transaction spans the header and every child row. A failed row
                    // count or an exception in any section then undoes every insert made so far
                    // when the rollback below runs. Without transactions each insert commits on
                    // its own, and rows written before a failure stay in the database.
                    mssqlServerTransaction = mssqlServerConnection.BeginTransaction();
                }

                // From here on, exceptions are caught below together with the current query text.
                // Examples are a SQL error, a null lineType or a null array in the record. They
                // then fall through to the rollback, because writeDataImportHeaderRecord is still
                // false at that point.
                try
                {
                    // initialise variables
                    mssqlServerCommand = new SqlCommand();
                    mssqlServerCommand.Connection = mssqlServerConnection;

                    if (mssqlServer.writeDataWithTransactions)
                    {
                        // SqlClient requires a command on a connection with a pending local
                        // transaction to carry that transaction. Without this assignment
                        // ExecuteNonQuery throws InvalidOperationException. The assignment is
                        // repeated for each new command created in the sections below.
                        mssqlServerCommand.Transaction = mssqlServerTransaction;
                    }

                    // start writing the data

                    // retrieve stored data query
                    mssqlServerCommandText = orderPurchaseImport.builtDataQuery;

                    // build and write to AdaptorDataSource
                    setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "internalID", esRecordPurchasesOrder.internalID, usePreparedQueries, ref mssqlServerCommandText);
					// Each call passes the command, the header mapping's exportFieldMap, a field
					// name, the value from the record and the prepared flag. It also passes the
					// query text by reference, so any call may change mssqlServerCommandText. All
					// the calls therefore have to run on the same text before that text is handed
					// to the command below. The header's incoming internalID is passed as a field
					// value like any other.
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "purchaseOrderCode", esRecordPurchasesOrder.purchaseOrderCode, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "purchaseOrderNumber", esRecordPurchasesOrder.purchaseOrderNumber, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "keySupplierAccountID", esRecordPurchasesOrder.keySupplierAccountID, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "supplierAccountCode", esRecordPurchasesOrder.supplierAccountCode, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "supplierAccountName", esRecordPurchasesOrder.supplierAccountName, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "sentDate", esRecordPurchasesOrder.sentDate, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "processedDate", esRecordPurchasesOrder.processedDate, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "dispatchedDate", esRecordPurchasesOrder.dispatchedDate, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "receivedDate", esRecordPurchasesOrder.receivedDate, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "modifiedDate", esRecordPurchasesOrder.modifiedDate, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "createdDate", esRecordPurchasesOrder.createdDate, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "eCommerceUserID", esRecordPurchasesOrder.eCommerceUserID, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "eCommerceUserName", esRecordPurchasesOrder.eCommerceUserName, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "eCommerceSystemID", esRecordPurchasesOrder.eCommerceSystemID, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "keyPurchaserID", esRecordPurchasesOrder.keyPurchaserID, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "purchaserCode", esRecordPurchasesOrder.purchaserCode, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "purchaserName", esRecordPurchasesOrder.purchaserName, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "purchaserIndividual", esRecordPurchasesOrder.purchaserIndividual, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "supplierEntity", esRecordPurchasesOrder.supplierEntity, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "supplierPersonName", esRecordPurchasesOrder.supplierPersonName, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "supplierOrgName", esRecordPurchasesOrder.supplierOrgName, usePreparedQueries, ref mssqlServerCommandText);
					// The header row has one column per field, so only the first entry of each of
					// these arrays is written, and an empty array writes an empty string instead.
					// Example: supplierAuthorityNumbers of ["A1","B2"] writes "A1", and "B2" is
					// not written anywhere in this method. A null array throws on Length and ends
					// in the inner catch.
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "supplierAuthorityNumbers", esRecordPurchasesOrder.supplierAuthorityNumbers.Length != 0 ? esRecordPurchasesOrder.supplierAuthorityNumbers[0] : "", usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "supplierAuthorityNumberLabels", esRecordPurchasesOrder.supplierAuthorityNumberLabels.Length != 0 ? esRecordPurchasesOrder.supplierAuthorityNumberLabels[0] : "", usePreparedQueries, ref mssqlServerCommandText);
					// Here the first element goes through ToString before it is passed, while the
					// two arrays above pass their first element as it is. The empty case still
					// falls back to an empty string.
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "supplierAuthorityNumberTypes", esRecordPurchasesOrder.supplierAuthorityNumberTypes.Length != 0 ? esRecordPurchasesOrder.supplierAuthorityNumberTypes[0].ToString() : "", usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "currencyISOCode", esRecordPurchasesOrder.currencyISOCode, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "paymentStatus", esRecordPurchasesOrder.paymentStatus, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "paymentMethod", esRecordPurchasesOrder.paymentMethod, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "paymentProprietaryCode", esRecordPurchasesOrder.paymentProprietaryCode, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "paymentReceipt", esRecordPurchasesOrder.paymentReceipt, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "paymentAmount", esRecordPurchasesOrder.paymentAmount, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "salesOrderNumber", esRecordPurchasesOrder.salesOrderNumber, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "purchaserSystemID", esRecordPurchasesOrder.purchaserSystemID, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "purchaserSystemName", esRecordPurchasesOrder.purchaserSystemName, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "purchaserSystemCode", esRecordPurchasesOrder.purchaserSystemCode, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "sellerSystemID", esRecordPurchasesOrder.sellerSystemID, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "sellerSystemName", esRecordPurchasesOrder.sellerSystemName, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "sellerSystemCode", esRecordPurchasesOrder.sellerSystemCode, usePreparedQueries, ref mssqlServerCommandText);
					// Like the authority numbers, only the first invoice number reaches the header
					// row. An order with no invoice numbers writes an empty string here.
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "invoiceNumbers", esRecordPurchasesOrder.invoiceNumbers.Length != 0 ? esRecordPurchasesOrder.invoiceNumbers[0] : "", usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "deliveryDescription", esRecordPurchasesOrder.deliveryDescription, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "deliveryContact", esRecordPurchasesOrder.deliveryContact, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "deliveryOrgName", esRecordPurchasesOrder.deliveryOrgName, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "deliveryEmail", esRecordPurchasesOrder.deliveryEmail, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "deliveryPhone", esRecordPurchasesOrder.deliveryPhone, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "deliveryFax", esRecordPurchasesOrder.deliveryFax, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "deliveryAddress1", esRecordPurchasesOrder.deliveryAddress1, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "deliveryAddress2", esRecordPurchasesOrder.deliveryAddress2, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "deliveryAddress3", esRecordPurchasesOrder.deliveryAddress3, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "deliveryPostcode", esRecordPurchasesOrder.deliveryPostcode, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "deliveryRegionName", esRecordPurchasesOrder.deliveryRegionName, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "deliveryCountryName", esRecordPurchasesOrder.deliveryCountryName, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "deliveryCountryCodeISO2", esRecordPurchasesOrder.deliveryCountryCodeISO2, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "deliveryCountryCodeISO3", esRecordPurchasesOrder.deliveryCountryCodeISO3, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "deliveryPurchaseOrderCode", esRecordPurchasesOrder.deliveryPurchaseOrderCode, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "billingDescription", esRecordPurchasesOrder.billingDescription, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "billingContact", esRecordPurchasesOrder.billingContact, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "billingOrgName", esRecordPurchasesOrder.billingOrgName, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "billingEmail", esRecordPurchasesOrder.billingEmail, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "billingPhone", esRecordPurchasesOrder.billingPhone, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "billingFax", esRecordPurchasesOrder.billingFax, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "billingAddress1", esRecordPurchasesOrder.billingAddress1, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "billingAddress2", esRecordPurchasesOrder.billingAddress2, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "billingAddress3", esRecordPurchasesOrder.billingAddress3, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "billingPostcode", esRecordPurchasesOrder.billingPostcode, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "billingRegionName", esRecordPurchasesOrder.billingRegionName, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "billingCountryName", esRecordPurchasesOrder.billingCountryName, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "billingCountryCodeISO2", esRecordPurchasesOrder.billingCountryCodeISO2, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "billingCountryCodeISO3", esRecordPurchasesOrder.billingCountryCodeISO3, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "email", esRecordPurchasesOrder.email, usePreparedQueries, ref mssqlServerCommandText);
					// The order totals are passed exactly as stored on the record. Nothing in this
					// method recomputes them from the lines, taxes or surcharges written below, so
					// the header row holds whatever totals the record arrived with.
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "totalLines", esRecordPurchasesOrder.totalLines, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "totalProducts", esRecordPurchasesOrder.totalProducts, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "totalLabour", esRecordPurchasesOrder.totalLabour, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "totalDownloads", esRecordPurchasesOrder.totalDownloads, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "totalPriceExTax", esRecordPurchasesOrder.totalPriceExTax, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "totalPriceIncTax", esRecordPurchasesOrder.totalPriceIncTax, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "totalTax", esRecordPurchasesOrder.totalTax, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "totalWeight", esRecordPurchasesOrder.totalWeight, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "totalVolume", esRecordPurchasesOrder.totalVolume, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "totalSurchargeItems", esRecordPurchasesOrder.totalSurchargeItems, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "totalSurchargeExTax", esRecordPurchasesOrder.totalSurchargeExTax, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "totalSurchargeIncTax", esRecordPurchasesOrder.totalSurchargeIncTax, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "totalSurchargeTax", esRecordPurchasesOrder.totalSurchargeTax, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "totalPriceUndiscountedExTax", esRecordPurchasesOrder.totalPriceUndiscountedExTax, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "totalPriceUndiscountedIncTax", esRecordPurchasesOrder.totalPriceUndiscountedIncTax, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "totalPriceUndiscountedTax", esRecordPurchasesOrder.totalPriceUndiscountedTax, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "instructions", esRecordPurchasesOrder.instructions, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "freightCarrierCode", esRecordPurchasesOrder.freightCarrierCode, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "freightCarrierName", esRecordPurchasesOrder.freightCarrierName, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "freightSystemRefCode", esRecordPurchasesOrder.freightSystemRefCode, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "freightCarrierConsignCode", esRecordPurchasesOrder.freightCarrierConsignCode, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "freightCarrierTrackingCode", esRecordPurchasesOrder.freightCarrierTrackingCode, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "freightCarrierServiceCode", esRecordPurchasesOrder.freightCarrierServiceCode, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "freightCarrierAccountCode", esRecordPurchasesOrder.freightCarrierAccountCode, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "isDropship", esRecordPurchasesOrder.isDropship, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "keyLocationID", esRecordPurchasesOrder.keyLocationID, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "locationCode", esRecordPurchasesOrder.locationCode, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "locationName", esRecordPurchasesOrder.locationName, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "isMultiLocation", esRecordPurchasesOrder.isMultiLocation, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "externalKeyLocationID", esRecordPurchasesOrder.externalKeyLocationID, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "externalLocationCode", esRecordPurchasesOrder.externalLocationCode, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "externalLocationName", esRecordPurchasesOrder.externalLocationName, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "shippingMethod", esRecordPurchasesOrder.shippingMethod, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "accountDiscountRate", esRecordPurchasesOrder.accountDiscountRate, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "accountTerritory", esRecordPurchasesOrder.accountTerritory, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "isProductsDelivered", esRecordPurchasesOrder.isProductsDelivered, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "totalVolumeMeasureCode", esRecordPurchasesOrder.totalVolumeMeasureCode, usePreparedQueries, ref mssqlServerCommandText);
					setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImport.exportFieldMap, "totalWeightMeasureCode", esRecordPurchasesOrder.totalWeightMeasureCode, usePreparedQueries, ref mssqlServerCommandText);

                    // write record
                    Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, mssqlServerCommandText, DATA_SOURCE_INTERNAL_NAME);
                    // The finished text is given to the command only after all the field calls
                    // have run, so every change those calls made to the text through the ref
                    // argument is included.
                    mssqlServerCommand.CommandText = mssqlServerCommandText;
                    mssqlServerCommand.Prepare();
                    // ExecuteNonQuery returns the number of rows the statement affected, and a
                    // single-row insert gives 1. Any other count is treated as failure below. That
                    // includes 0 when the query inserts nothing, a higher number when it inserts
                    // several rows, and -1 when the stored query turns on SET NOCOUNT.
                    int exitCode = mssqlServerCommand.ExecuteNonQuery();

                    // check write worked
                    if (exitCode == 1)
                    {
                        // successful data import at this stage

                        // get record ID
                        if (!string.IsNullOrWhiteSpace(orderPurchaseImport.buildDataQuerySelectRecordIDQuery))
                        {
                            // The record-ID query is optional. When the mapping has none,
                            // keyPurchaseOrderID keeps whatever value the record came with. Every
                            // child section below then writes that incoming value as
                            // keyPurchaseOrderID.
                            Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, orderPurchaseImport.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);
                            mssqlServerCommand.CommandText = orderPurchaseImport.buildDataQuerySelectRecordIDQuery;
                            mssqlServerCommand.Prepare();
                            mssqlServerDataReader = mssqlServerCommand.ExecuteReader();
                            // Only column 0 of the first row is used, converted with ToString. A
                            // DBNull value becomes an empty string, and a query that returns no
                            // rows leaves keyPurchaseOrderID unchanged. The value stored here is
                            // the parent key passed to every child row in the sections below.
                            if (mssqlServerDataReader.Read())
                            {
                                // KEY - ID - Record local key at internalID field location
                                esRecordPurchasesOrder.keyPurchaseOrderID  = mssqlServerDataReader[0].ToString();

                            }
                            // Closing the reader frees the connection for the next command.
                            // Without it, the next command on this connection would fail while the
                            // reader is still open.
                            mssqlServerDataReader.Close();
                        }

                    }
                    else
                    {
                        // record write failure
                        writeDataComplete = false;
                    }

                    // write lines
                    if (writeDataComplete && orderPurchaseImportLine != null && orderPurchaseImportLine.adaptorDataSource != null && orderPurchaseImportLine.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER && orderPurchaseImportLine.adaptorDataSource.adaptorDataSourceID == dataSourceMapDataSourceID)
                    {
                        // initialise variables
                        mssqlServerCommand = new SqlCommand();
                        // The lines section runs only after a successful header write, and only
                        // when the line mapping exists and names the same SQL Server data source.
                        // Otherwise no non-text lines are written, and the method can still end in
                        // success. Each section creates a fresh command, so it starts with an
                        // empty parameter list whatever the previous section bound.
                        mssqlServerCommand.Connection = mssqlServerConnection;

                        if (mssqlServer.writeDataWithTransactions)
                        {
                            // Every section's command joins the one transaction started above, so
                            // header and children commit or roll back together.
                            mssqlServerCommand.Transaction = mssqlServerTransaction;
                        }

                        // write item record
                        int itemOutputLineNumber = 0;

                        // Each line section and each line child section walks
                        // esRecordPurchasesOrder.lines in list order with its own counter starting
                        // at 0. Line N here is therefore line N in the text, tax, delivery and
                        // attribute sections too, and children can be matched to their line by
                        // lineNumber as well as by key.
                        foreach (ESDRecordOrderPurchaseLine orderLine in esRecordPurchasesOrder.lines)
                        {
                            // The counter advances for every line, text or not, so the line table
                            // and the text table share one numbering. Example: lines PRODUCT,
                            // TEXT, LABOUR give line-table rows numbered 1 and 3 and a text-table
                            // row numbered 2.
                            itemOutputLineNumber += 1;

                            // The comparison goes through ToUpper, so "text" and "Text" also count
                            // as text lines and are left to the text section. A null lineType
                            // throws here, and the whole import then rolls back through the inner
                            // catch.
                            if (orderLine.lineType.ToUpper() != "TEXT")
                            {

                                // retrieve stored data query
                                mssqlServerCommandText = orderPurchaseImportLine.builtDataQuery;

                                // build and write to AdaptorDataSource
                                setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLine.exportFieldMap, "lineNumber", itemOutputLineNumber, usePreparedQueries, ref mssqlServerCommandText);
															// The header key read back above ties each line row
															// to its order. If no record-ID query ran, it is the
															// key value the record arrived with.
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLine.exportFieldMap, "keyPurchaseOrderID", esRecordPurchasesOrder.keyPurchaseOrderID, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLine.exportFieldMap, "lineType", orderLine.lineType, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLine.exportFieldMap, "salesOrderLineCode", orderLine.salesOrderLineCode, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLine.exportFieldMap, "salesOrderLineNumber", orderLine.salesOrderLineNumber, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLine.exportFieldMap, "locationCode", orderLine.locationCode, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLine.exportFieldMap, "locationName", orderLine.locationName, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLine.exportFieldMap, "keyLocationID", orderLine.keyLocationID, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLine.exportFieldMap, "UNSPSC", orderLine.UNSPSC, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLine.exportFieldMap, "language", orderLine.language, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLine.exportFieldMap, "quantity", orderLine.quantity, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLine.exportFieldMap, "priceExTax", orderLine.priceExTax, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLine.exportFieldMap, "priceIncTax", orderLine.priceIncTax, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLine.exportFieldMap, "priceTax", orderLine.priceTax, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLine.exportFieldMap, "priceUndiscountedExTax", orderLine.priceUndiscountedExTax, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLine.exportFieldMap, "priceUndiscountedIncTax", orderLine.priceUndiscountedIncTax, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLine.exportFieldMap, "priceUndiscountedTax", orderLine.priceUndiscountedTax, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLine.exportFieldMap, "priceTotalExTax", orderLine.priceTotalExTax, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLine.exportFieldMap, "priceTotalIncTax", orderLine.priceTotalIncTax, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLine.exportFieldMap, "priceTotalTax", orderLine.priceTotalTax, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLine.exportFieldMap, "priceTotalUndiscountedExTax", orderLine.priceTotalUndiscountedExTax, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLine.exportFieldMap, "priceTotalUndiscountedIncTax", orderLine.priceTotalUndiscountedIncTax, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLine.exportFieldMap, "priceTotalUndiscountedTax", orderLine.priceTotalUndiscountedTax, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLine.exportFieldMap, "isPriceFree", orderLine.isPriceFree, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLine.exportFieldMap, "entitySetPrice", orderLine.entitySetPrice, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLine.exportFieldMap, "keySellUnitID", orderLine.keySellUnitID, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLine.exportFieldMap, "sellUnitBaseQuantity", orderLine.sellUnitBaseQuantity, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLine.exportFieldMap, "unitName", orderLine.unitName, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLine.exportFieldMap, "priceReferenceCode", orderLine.priceReferenceCode, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLine.exportFieldMap, "priceReferenceType", orderLine.priceReferenceType, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLine.exportFieldMap, "isKitted", orderLine.isKitted, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLine.exportFieldMap, "kittedProductSetPrice", orderLine.kittedProductSetPrice, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLine.exportFieldMap, "isReserved", orderLine.isReserved, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLine.exportFieldMap, "keyProductID", orderLine.keyProductID, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLine.exportFieldMap, "productCode", orderLine.productCode, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLine.exportFieldMap, "productName", orderLine.productName, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLine.exportFieldMap, "productDescription", orderLine.productDescription, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLine.exportFieldMap, "salesOrderProductCode", orderLine.salesOrderProductCode, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLine.exportFieldMap, "width", orderLine.width, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLine.exportFieldMap, "height", orderLine.height, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLine.exportFieldMap, "depth", orderLine.depth, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLine.exportFieldMap, "volume", orderLine.volume, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLine.exportFieldMap, "weight", orderLine.weight, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLine.exportFieldMap, "widthUnitMeasureCode", orderLine.widthUnitMeasureCode, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLine.exportFieldMap, "heightUnitMeasureCode", orderLine.heightUnitMeasureCode, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLine.exportFieldMap, "depthUnitMeasureCode", orderLine.depthUnitMeasureCode, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLine.exportFieldMap, "volumeUnitMeasureCode", orderLine.volumeUnitMeasureCode, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLine.exportFieldMap, "weightUnitMeasureCode", orderLine.weightUnitMeasureCode, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLine.exportFieldMap, "keyDownloadID", orderLine.keyDownloadID, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLine.exportFieldMap, "downloadCode", orderLine.downloadCode, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLine.exportFieldMap, "downloadName", orderLine.downloadName, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLine.exportFieldMap, "downloadDescription", orderLine.downloadDescription, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLine.exportFieldMap, "salesOrderDownloadCode", orderLine.salesOrderDownloadCode, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLine.exportFieldMap, "keyLabourID", orderLine.keyLabourID, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLine.exportFieldMap, "labourCode", orderLine.labourCode, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLine.exportFieldMap, "labourName", orderLine.labourName, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLine.exportFieldMap, "labourDescription", orderLine.labourDescription, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLine.exportFieldMap, "salesOrderLabourCode", orderLine.salesOrderLabourCode, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLine.exportFieldMap, "supplierItemCode", orderLine.supplierItemCode, usePreparedQueries, ref mssqlServerCommandText);
															// The line's incoming internalID is written as a
															// column value first. It is replaced further down by
															// the key the database assigns, once the insert
															// succeeds and a record-ID query is configured.
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLine.exportFieldMap, "internalID", orderLine.internalID, usePreparedQueries, ref mssqlServerCommandText);
                                // write record
                                Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, mssqlServerCommandText, DATA_SOURCE_INTERNAL_NAME);
                                mssqlServerCommand.CommandText = mssqlServerCommandText;
                                mssqlServerCommand.Prepare();
                                exitCode = mssqlServerCommand.ExecuteNonQuery();
                                // The command is reused for every line in this section. Clearing
                                // its parameters after each insert means the next line starts with
                                // an empty list, and the record-ID query then runs with none
                                // bound.
                                mssqlServerCommand.Parameters.Clear();

                                // check write worked
                                if (exitCode == 1)
                                {
                                    // get record ID
                                    if (!string.IsNullOrWhiteSpace(orderPurchaseImportLine.buildDataQuerySelectRecordIDQuery))
                                    {
                                        // When configured, the new line's key replaces
                                        // orderLine.internalID. The tax, delivery, attribute
                                        // profile and attribute sections all pass that field as
                                        // keyPurchaseOrderLineID, so both line sections have to
                                        // run before them.
                                        Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, orderPurchaseImportLine.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);
                                        mssqlServerCommand.CommandText = orderPurchaseImportLine.buildDataQuerySelectRecordIDQuery;
                                        mssqlServerCommand.Prepare();
                                        mssqlServerDataReader = mssqlServerCommand.ExecuteReader();
                                        mssqlServerCommand.Parameters.Clear();
                                        // If the query returns no row, internalID keeps the
                                        // incoming value, and every child of this line is written
                                        // with that value as its line key.
                                        if (mssqlServerDataReader.Read())
                                        {
                                            // KEY - ID - Record local key at internalID field location
                                            orderLine.internalID = mssqlServerDataReader[0].ToString();
                                        }
                                        // The key stays on the line object inside the caller's
                                        // record after this method returns. It is not reset if the
                                        // transaction later rolls back, so the object can then
                                        // hold keys of rows that no longer exist.
                                        mssqlServerDataReader.Close();
                                    }
                                }
                                else
                                {
                                    // line write failure
                                    writeDataComplete = false;
                                }
                            }
                        }
                    }

                    // write lines text
                    if (writeDataComplete && orderPurchaseImportLineText != null && orderPurchaseImportLineText.adaptorDataSource != null && orderPurchaseImportLineText.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER && orderPurchaseImportLineText.adaptorDataSource.adaptorDataSourceID == dataSourceMapDataSourceID)
                    {
                        // initialise variables
                        mssqlServerCommand = new SqlCommand();
                        // Text lines go through their own mapping and table, under the same
                        // conditions as the lines section. If that mapping is null or names
                        // another data source, text lines are not written and no failure is
                        // recorded.
                        mssqlServerCommand.Connection = mssqlServerConnection;

                        if (mssqlServer.writeDataWithTransactions)
                        {
                            mssqlServerCommand.Transaction = mssqlServerTransaction;
                        }

                        // write item record
                        int itemOutputLineNumber = 0;

                        foreach (ESDRecordOrderPurchaseLine orderLine in esRecordPurchasesOrder.lines)
                        {
                            // The count starts again from 0 and runs over all lines, text or not.
                            // Each text line therefore gets the same position number it would have
                            // had in a single combined list.
                            itemOutputLineNumber += 1;

                            // This check is the exact opposite of the one in the lines section, so
                            // every line is handled by one of the two sections and never by both.
                            if (orderLine.lineType.ToUpper() == "TEXT")
                            {

                                // retrieve stored data query
                                mssqlServerCommandText = orderPurchaseImportLineText.builtDataQuery;

                                // build and write to AdaptorDataSource
                                setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineText.exportFieldMap, "lineNumber", itemOutputLineNumber, usePreparedQueries, ref mssqlServerCommandText);
															// Text rows get the same fields as other lines, plus
															// textDescription further down. The text mapping's
															// field map can therefore pick up any of them.
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineText.exportFieldMap, "keyPurchaseOrderID", esRecordPurchasesOrder.keyPurchaseOrderID, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineText.exportFieldMap, "lineType", orderLine.lineType, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineText.exportFieldMap, "salesOrderLineCode", orderLine.salesOrderLineCode, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineText.exportFieldMap, "salesOrderLineNumber", orderLine.salesOrderLineNumber, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineText.exportFieldMap, "locationCode", orderLine.locationCode, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineText.exportFieldMap, "locationName", orderLine.locationName, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineText.exportFieldMap, "keyLocationID", orderLine.keyLocationID, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineText.exportFieldMap, "UNSPSC", orderLine.UNSPSC, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineText.exportFieldMap, "language", orderLine.language, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineText.exportFieldMap, "quantity", orderLine.quantity, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineText.exportFieldMap, "priceExTax", orderLine.priceExTax, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineText.exportFieldMap, "priceIncTax", orderLine.priceIncTax, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineText.exportFieldMap, "priceTax", orderLine.priceTax, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineText.exportFieldMap, "priceUndiscountedExTax", orderLine.priceUndiscountedExTax, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineText.exportFieldMap, "priceUndiscountedIncTax", orderLine.priceUndiscountedIncTax, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineText.exportFieldMap, "priceUndiscountedTax", orderLine.priceUndiscountedTax, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineText.exportFieldMap, "priceTotalExTax", orderLine.priceTotalExTax, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineText.exportFieldMap, "priceTotalIncTax", orderLine.priceTotalIncTax, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineText.exportFieldMap, "priceTotalTax", orderLine.priceTotalTax, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineText.exportFieldMap, "priceTotalUndiscountedExTax", orderLine.priceTotalUndiscountedExTax, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineText.exportFieldMap, "priceTotalUndiscountedIncTax", orderLine.priceTotalUndiscountedIncTax, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineText.exportFieldMap, "priceTotalUndiscountedTax", orderLine.priceTotalUndiscountedTax, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineText.exportFieldMap, "isPriceFree", orderLine.isPriceFree, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineText.exportFieldMap, "entitySetPrice", orderLine.entitySetPrice, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineText.exportFieldMap, "keySellUnitID", orderLine.keySellUnitID, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineText.exportFieldMap, "sellUnitBaseQuantity", orderLine.sellUnitBaseQuantity, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineText.exportFieldMap, "unitName", orderLine.unitName, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineText.exportFieldMap, "priceReferenceCode", orderLine.priceReferenceCode, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineText.exportFieldMap, "priceReferenceType", orderLine.priceReferenceType, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineText.exportFieldMap, "isKitted", orderLine.isKitted, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineText.exportFieldMap, "kittedProductSetPrice", orderLine.kittedProductSetPrice, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineText.exportFieldMap, "isReserved", orderLine.isReserved, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineText.exportFieldMap, "keyProductID", orderLine.keyProductID, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineText.exportFieldMap, "productCode", orderLine.productCode, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineText.exportFieldMap, "productName", orderLine.productName, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineText.exportFieldMap, "productDescription", orderLine.productDescription, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineText.exportFieldMap, "salesOrderProductCode", orderLine.salesOrderProductCode, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineText.exportFieldMap, "width", orderLine.width, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineText.exportFieldMap, "height", orderLine.height, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineText.exportFieldMap, "depth", orderLine.depth, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineText.exportFieldMap, "volume", orderLine.volume, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineText.exportFieldMap, "weight", orderLine.weight, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineText.exportFieldMap, "widthUnitMeasureCode", orderLine.widthUnitMeasureCode, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineText.exportFieldMap, "heightUnitMeasureCode", orderLine.heightUnitMeasureCode, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineText.exportFieldMap, "depthUnitMeasureCode", orderLine.depthUnitMeasureCode, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineText.exportFieldMap, "volumeUnitMeasureCode", orderLine.volumeUnitMeasureCode, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineText.exportFieldMap, "weightUnitMeasureCode", orderLine.weightUnitMeasureCode, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineText.exportFieldMap, "keyDownloadID", orderLine.keyDownloadID, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineText.exportFieldMap, "downloadCode", orderLine.downloadCode, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineText.exportFieldMap, "downloadName", orderLine.downloadName, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineText.exportFieldMap, "downloadDescription", orderLine.downloadDescription, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineText.exportFieldMap, "salesOrderDownloadCode", orderLine.salesOrderDownloadCode, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineText.exportFieldMap, "keyLabourID", orderLine.keyLabourID, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineText.exportFieldMap, "labourCode", orderLine.labourCode, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineText.exportFieldMap, "labourName", orderLine.labourName, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineText.exportFieldMap, "labourDescription", orderLine.labourDescription, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineText.exportFieldMap, "salesOrderLabourCode", orderLine.salesOrderLabourCode, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineText.exportFieldMap, "supplierItemCode", orderLine.supplierItemCode, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineText.exportFieldMap, "internalID", orderLine.internalID, usePreparedQueries, ref mssqlServerCommandText);
															// textDescription is the one field written here that
															// the lines section does not write for its rows.
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineText.exportFieldMap, "textDescription", orderLine.textDescription, usePreparedQueries, ref mssqlServerCommandText);
                                // write record
                                Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, mssqlServerCommandText, DATA_SOURCE_INTERNAL_NAME);
                                mssqlServerCommand.CommandText = mssqlServerCommandText;
                                mssqlServerCommand.Prepare();
                                exitCode = mssqlServerCommand.ExecuteNonQuery();
                                // As in the lines section, clearing after each insert keeps one
                                // row's parameters from carrying over to the next text line.
                                mssqlServerCommand.Parameters.Clear();

                                // check write worked
                                if (exitCode == 1)
                                {
                                    // get record ID
                                    if (!string.IsNullOrWhiteSpace(orderPurchaseImportLineText.buildDataQuerySelectRecordIDQuery))
                                    {
                                        // Text lines also get their database key stored in
                                        // internalID. Taxes, deliveries and attributes that belong
                                        // to a text line can then reference it.
                                        Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, orderPurchaseImportLineText.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);
                                        mssqlServerCommand.CommandText = orderPurchaseImportLineText.buildDataQuerySelectRecordIDQuery;
                                        mssqlServerCommand.Prepare();
                                        mssqlServerDataReader = mssqlServerCommand.ExecuteReader();
                                        mssqlServerCommand.Parameters.Clear();
                                        if (mssqlServerDataReader.Read())
                                        {
                                            // KEY - ID - Record local key at internalID field location
                                            orderLine.internalID = mssqlServerDataReader[0].ToString();
                                        }
                                        mssqlServerDataReader.Close();
                                    }
                                }
                                else
                                {
                                    // line write failure
                                    writeDataComplete = false;
                                }
                            }
                        }
                    }

                    // write line taxes
                    if (writeDataComplete && orderPurchaseImportLineTax != null && orderPurchaseImportLineTax.adaptorDataSource != null && orderPurchaseImportLineTax.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER && orderPurchaseImportLineTax.adaptorDataSource.adaptorDataSourceID == dataSourceMapDataSourceID)
                    {
                        // initialise variables
                        mssqlServerCommand = new SqlCommand();
                        // Line taxes are written only after both line sections. By then every
                        // line, text or not, holds in internalID the key its table assigned, when
                        // a record-ID query is configured for that table.
                        mssqlServerCommand.Connection = mssqlServerConnection;

                        if (mssqlServer.writeDataWithTransactions)
                        {
                            mssqlServerCommand.Transaction = mssqlServerTransaction;
                        }

                        // write item record
                        int itemOutputLineNumber = 0;

                        foreach (ESDRecordOrderPurchaseLine orderLine in esRecordPurchasesOrder.lines)
                        {
                            // The counter advances once per line, not once per tax, so every tax
                            // row of the third line carries lineNumber 3. A line with no taxes
                            // still advances it. Example: lines with 2, 0 and 1 taxes give tax
                            // rows numbered 1, 1 and 3.
                            itemOutputLineNumber += 1;

                            // Each tax entry of each line becomes one row. A line with an empty
                            // taxes list writes nothing, while a null list throws and rolls back
                            // the import through the inner catch.
                            foreach (ESDRecordOrderLineTax orderLineTax in orderLine.taxes)
                            {
                                // retrieve stored data query
                                mssqlServerCommandText = orderPurchaseImportLineTax.builtDataQuery;

                                // build and write to AdaptorDataSource
                                setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineTax.exportFieldMap, "keyPurchaseOrderID", esRecordPurchasesOrder.keyPurchaseOrderID, usePreparedQueries, ref mssqlServerCommandText);
															// The parent line is referenced by the key stored on
															// orderLine.internalID in the line sections above.
															// It is not looked up again here.
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineTax.exportFieldMap, "keyPurchaseOrderLineID", orderLine.internalID, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineTax.exportFieldMap, "keyTaxcodeID", orderLineTax.keyTaxcodeID, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineTax.exportFieldMap, "taxcode", orderLineTax.taxcode, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineTax.exportFieldMap, "taxcodeLabel", orderLineTax.taxcodeLabel, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineTax.exportFieldMap, "taxRate", orderLineTax.taxRate, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineTax.exportFieldMap, "language", orderLineTax.language, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineTax.exportFieldMap, "quantity", orderLineTax.quantity, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineTax.exportFieldMap, "priceTax", orderLineTax.priceTax, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineTax.exportFieldMap, "priceTotalTax", orderLineTax.priceTotalTax, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineTax.exportFieldMap, "internalID", orderLineTax.internalID, usePreparedQueries, ref mssqlServerCommandText);
															// lineNumber gives each tax row a second link to its
															// line, by position, next to keyPurchaseOrderLineID.
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineTax.exportFieldMap, "lineNumber", itemOutputLineNumber, usePreparedQueries, ref mssqlServerCommandText);

                                // write record
                                Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, mssqlServerCommandText, DATA_SOURCE_INTERNAL_NAME);
                                mssqlServerCommand.CommandText = mssqlServerCommandText;
                                mssqlServerCommand.Prepare();
                                exitCode = mssqlServerCommand.ExecuteNonQuery();
                                // Clearing after each insert keeps the parameters bound for one
                                // tax row off the next row in this nested loop.
                                mssqlServerCommand.Parameters.Clear();

                                // check write worked
                                if (exitCode == 1)
                                {
                                    // get record ID
                                    if (!string.IsNullOrWhiteSpace(orderPurchaseImportLineTax.buildDataQuerySelectRecordIDQuery))
                                    {
                                        Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, orderPurchaseImportLineTax.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);
                                        mssqlServerCommand.CommandText = orderPurchaseImportLineTax.buildDataQuerySelectRecordIDQuery;
                                        mssqlServerCommand.Prepare();
                                        mssqlServerDataReader = mssqlServerCommand.ExecuteReader();
                                        // A returned key replaces the tax entry's internalID on
                                        // the caller's object. No later section of this method
                                        // reads it.
                                        if (mssqlServerDataReader.Read())
                                        {
                                            // KEY - ID - Record local key at internalID field location
                                            orderLineTax.internalID = mssqlServerDataReader[0].ToString();
                                        }
                                        mssqlServerDataReader.Close();
                                    }
                                }
                                else
                                {
                                    // line write failure
                                    writeDataComplete = false;
                                }
                            }
                        }
                    }

                    // write product deliveries
                    if (writeDataComplete && orderPurchaseImportProductDelivery != null && orderPurchaseImportProductDelivery.adaptorDataSource != null && orderPurchaseImportProductDelivery.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER && orderPurchaseImportProductDelivery.adaptorDataSource.adaptorDataSourceID == dataSourceMapDataSourceID)
                    {
                        // initialise variables
                        mssqlServerCommand = new SqlCommand();
                        // Product deliveries depend only on the order key and the line keys, so
                        // they can run once the line sections are done. Each delivery is its own
                        // row, linked to its line by key and by line position.
                        mssqlServerCommand.Connection = mssqlServerConnection;

                        if (mssqlServer.writeDataWithTransactions)
                        {
                            mssqlServerCommand.Transaction = mssqlServerTransaction;
                        }

                        // write item record
                        int itemOutputLineNumber = 0;

                        foreach (ESDRecordOrderPurchaseLine orderLine in esRecordPurchasesOrder.lines)
                        {
                            // Advances once per line, so all deliveries of the same line share its
                            // lineNumber, and lines without deliveries still use up a number.
                            itemOutputLineNumber += 1;

                            // A line with an empty productDeliveries list writes nothing, while a
                            // null list throws and rolls back the import through the inner catch.
                            foreach (ESDRecordOrderProductDelivery productDelivery in orderLine.productDeliveries)
                            {

                                // retrieve stored data query
                                mssqlServerCommandText = orderPurchaseImportProductDelivery.builtDataQuery;

                                // build and write to AdaptorDataSource
                                setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportProductDelivery.exportFieldMap, "keyPurchaseOrderID", esRecordPurchasesOrder.keyPurchaseOrderID, usePreparedQueries, ref mssqlServerCommandText);
															// As with taxes, the line key is whatever value the
															// line sections stored on orderLine.internalID.
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportProductDelivery.exportFieldMap, "keyPurchaseOrderLineID", orderLine.internalID, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportProductDelivery.exportFieldMap, "quantity", productDelivery.quantity, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportProductDelivery.exportFieldMap, "deliveryDate", productDelivery.deliveryDate, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportProductDelivery.exportFieldMap, "invoiceCode", productDelivery.invoiceCode, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportProductDelivery.exportFieldMap, "invoiceLineCode", productDelivery.invoiceLineCode, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportProductDelivery.exportFieldMap, "deliveryCode", productDelivery.deliveryCode, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportProductDelivery.exportFieldMap, "deliveryLineCode", productDelivery.deliveryLineCode, usePreparedQueries, ref mssqlServerCommandText);
															// The incoming internalID is written first. It is
															// replaced below only when the insert succeeds and a
															// record-ID query is configured.
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportProductDelivery.exportFieldMap, "internalID", productDelivery.internalID, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportProductDelivery.exportFieldMap, "lineNumber", itemOutputLineNumber, usePreparedQueries, ref mssqlServerCommandText);

                                // write record
                                Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, mssqlServerCommandText, DATA_SOURCE_INTERNAL_NAME);
                                mssqlServerCommand.CommandText = mssqlServerCommandText;
                                mssqlServerCommand.Prepare();
                                exitCode = mssqlServerCommand.ExecuteNonQuery();
                                mssqlServerCommand.Parameters.Clear();

                                // check write worked
                                if (exitCode == 1)
                                {
                                    // get record ID
                                    if (!string.IsNullOrWhiteSpace(orderPurchaseImportProductDelivery.buildDataQuerySelectRecordIDQuery))
                                    {
                                        Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, orderPurchaseImportProductDelivery.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);
                                        mssqlServerCommand.CommandText = orderPurchaseImportProductDelivery.buildDataQuerySelectRecordIDQuery;
                                        mssqlServerCommand.Prepare();
                                        mssqlServerDataReader = mssqlServerCommand.ExecuteReader();
                                        // If the query returns a row, its first column becomes the
                                        // delivery's internalID on the caller's object. No row
                                        // leaves the incoming value.
                                        if (mssqlServerDataReader.Read())
                                        {
                                            // KEY - ID - Record local key at internalID field location
                                            productDelivery.internalID = mssqlServerDataReader[0].ToString();
                                        }
                                        mssqlServerDataReader.Close();
                                    }
                                }
                                else
                                {
                                    // line write failure
                                    writeDataComplete = false;
                                }
                            }
                        }
                    }

                    // write line attribute profiles
                    if (writeDataComplete && orderPurchaseImportLineAttributeProfile != null && orderPurchaseImportLineAttributeProfile.adaptorDataSource != null && orderPurchaseImportLineAttributeProfile.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER && orderPurchaseImportLineAttributeProfile.adaptorDataSource.adaptorDataSourceID == dataSourceMapDataSourceID)
                    {
                        // initialise variables
                        mssqlServerCommand = new SqlCommand();
                        // Attribute profiles have to be written before the attribute values in the
                        // next section. Each value row carries its profile's internalID, and that
                        // field gets the database key only here.
                        mssqlServerCommand.Connection = mssqlServerConnection;

                        if (mssqlServer.writeDataWithTransactions)
                        {
                            mssqlServerCommand.Transaction = mssqlServerTransaction;
                        }

                        // write item record
                        int itemOutputLineNumber = 0;
                        // Counts profiles within one line. It is reset to 0 for each line, so
                        // together with lineNumber it identifies a profile. Example: a first line
                        // with two profiles gives 1 and 2, and a second line with one profile
                        // gives 1 again.
                        int attributeLineNumber = 0;

                        foreach (ESDRecordOrderPurchaseLine orderLine in esRecordPurchasesOrder.lines)
                        {
                            itemOutputLineNumber += 1;
                            attributeLineNumber = 0;

                            // orderLine.attributes holds profiles, not single attributes. The
                            // values inside each profile are written in the next section.
                            foreach (ESDRecordOrderLineAttributeProfile orderLineAttributeProfile in orderLine.attributes)
                            {
                                attributeLineNumber += 1;

                                // retrieve stored data query
                                mssqlServerCommandText = orderPurchaseImportLineAttributeProfile.builtDataQuery;

                                // build and write to AdaptorDataSource
                                setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineAttributeProfile.exportFieldMap, "keyPurchaseOrderID", esRecordPurchasesOrder.keyPurchaseOrderID, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineAttributeProfile.exportFieldMap, "keyPurchaseOrderLineID", orderLine.internalID, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineAttributeProfile.exportFieldMap, "keyAttributeProfileID", orderLineAttributeProfile.keyAttributeProfileID, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineAttributeProfile.exportFieldMap, "profileCode", orderLineAttributeProfile.profileCode, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineAttributeProfile.exportFieldMap, "profileName", orderLineAttributeProfile.profileName, usePreparedQueries, ref mssqlServerCommandText);
															// attributeProfileLineNumber and lineNumber together
															// give each profile row a link to its line by
															// position, next to the line key.
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineAttributeProfile.exportFieldMap, "attributeProfileLineNumber", attributeLineNumber, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineAttributeProfile.exportFieldMap, "internalID", orderLineAttributeProfile.internalID, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineAttributeProfile.exportFieldMap, "lineNumber", itemOutputLineNumber, usePreparedQueries, ref mssqlServerCommandText);

                                // write record
                                Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, mssqlServerCommandText, DATA_SOURCE_INTERNAL_NAME);
                                mssqlServerCommand.CommandText = mssqlServerCommandText;
                                mssqlServerCommand.Prepare();
                                exitCode = mssqlServerCommand.ExecuteNonQuery();
                                mssqlServerCommand.Parameters.Clear();

                                // check write worked
                                if (exitCode == 1)
                                {
                                    // get record ID
                                    if (!string.IsNullOrWhiteSpace(orderPurchaseImportLineAttributeProfile.buildDataQuerySelectRecordIDQuery))
                                    {
                                        Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, orderPurchaseImportLineAttributeProfile.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);
                                        mssqlServerCommand.CommandText = orderPurchaseImportLineAttributeProfile.buildDataQuerySelectRecordIDQuery;
                                        mssqlServerCommand.Prepare();
                                        mssqlServerDataReader = mssqlServerCommand.ExecuteReader();
                                        // The key read here is stored on the profile object, and
                                        // the attributes section passes it as
                                        // keyPurchaseOrderLineAttributeProfileID. If this section
                                        // is skipped, attribute rows get the profile's incoming
                                        // internalID instead.
                                        if (mssqlServerDataReader.Read())
                                        {
                                            // KEY - ID - Record local key at internalID field location
                                            orderLineAttributeProfile.internalID = mssqlServerDataReader[0].ToString();
                                        }
                                        mssqlServerDataReader.Close();
                                    }
                                }
                                else
                                {
                                    // line write failure
                                    writeDataComplete = false;
                                }
                            }
                        }
                    }

                    // write line attributes
                    if (writeDataComplete && orderPurchaseImportLineAttribute != null && orderPurchaseImportLineAttribute.adaptorDataSource != null && orderPurchaseImportLineAttribute.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER && orderPurchaseImportLineAttribute.adaptorDataSource.adaptorDataSourceID == dataSourceMapDataSourceID)
                    {
                        // initialise variables
                        mssqlServerCommand = new SqlCommand();
                        // Attribute values have their own mapping and run even when the profile
                        // mapping is absent, as long as this mapping meets the same conditions as
                        // the other sections.
                        mssqlServerCommand.Connection = mssqlServerConnection;

                        if (mssqlServer.writeDataWithTransactions)
                        {
                            mssqlServerCommand.Transaction = mssqlServerTransaction;
                        }

                        // write item record
                        int itemOutputLineNumber = 0;
                        // These counters repeat the profile section's numbering step by step.
                        // Every attribute row therefore carries the same lineNumber and
                        // attributeProfileLineNumber as the profile row it belongs to.
                        int attributeLineNumber = 0;

                        foreach (ESDRecordOrderPurchaseLine orderLine in esRecordPurchasesOrder.lines)
                        {
                            itemOutputLineNumber += 1;
                            attributeLineNumber = 0;

                            foreach (ESDRecordOrderLineAttributeProfile orderLineAttributeProfile in orderLine.attributes)
                            {
                                // Advances once per profile, not once per value, so all values of
                                // a line's second profile are written with
                                // attributeProfileLineNumber 2.
                                attributeLineNumber += 1;

                                // One row per value inside each profile of each line. Example: a
                                // line with two profiles of three values each writes six rows
                                // here. An empty values list writes nothing.
                                foreach (ESDRecordOrderLineAttribute orderLineAttribute in orderLineAttributeProfile.values)
                                {
                                    // retrieve stored data query
                                    mssqlServerCommandText = orderPurchaseImportLineAttribute.builtDataQuery;

                                    // build and write to AdaptorDataSource
                                    setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineAttribute.exportFieldMap, "keyPurchaseOrderID", esRecordPurchasesOrder.keyPurchaseOrderID, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineAttribute.exportFieldMap, "keyPurchaseOrderLineID", orderLine.internalID, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineAttribute.exportFieldMap, "keyAttributeProfileID", orderLineAttributeProfile.keyAttributeProfileID, usePreparedQueries, ref mssqlServerCommandText);
															// The profile's key, as stored by the profile
															// section when its record-ID query ran, links the
															// value to its profile row.
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineAttribute.exportFieldMap, "keyPurchaseOrderLineAttributeProfileID", orderLineAttributeProfile.internalID, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineAttribute.exportFieldMap, "keyAttributeID", orderLineAttribute.keyAttributeID, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineAttribute.exportFieldMap, "attributeCode", orderLineAttribute.attributeCode, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineAttribute.exportFieldMap, "attributeName", orderLineAttribute.attributeName, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineAttribute.exportFieldMap, "attributeValue", orderLineAttribute.attributeValue, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineAttribute.exportFieldMap, "attributeProfileLineNumber", attributeLineNumber, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineAttribute.exportFieldMap, "internalID", orderLineAttribute.internalID, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportLineAttribute.exportFieldMap, "lineNumber", itemOutputLineNumber, usePreparedQueries, ref mssqlServerCommandText);

                                    // write record
                                    Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, mssqlServerCommandText, DATA_SOURCE_INTERNAL_NAME);
                                    mssqlServerCommand.CommandText = mssqlServerCommandText;
                                    mssqlServerCommand.Prepare();
                                    exitCode = mssqlServerCommand.ExecuteNonQuery();
                                    // Cleared after each insert, so the next value in the
                                    // innermost loop starts with no parameters bound.
                                    mssqlServerCommand.Parameters.Clear();

                                    // check write worked
                                    if (exitCode == 1)
                                    {
                                        // get record ID
                                        if (!string.IsNullOrWhiteSpace(orderPurchaseImportLineAttribute.buildDataQuerySelectRecordIDQuery))
                                        {
                                            Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, orderPurchaseImportLineAttribute.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);
                                            mssqlServerCommand.CommandText = orderPurchaseImportLineAttribute.buildDataQuerySelectRecordIDQuery;
                                            mssqlServerCommand.Prepare();
                                            mssqlServerDataReader = mssqlServerCommand.ExecuteReader();
                                            // A returned key replaces the attribute value's
                                            // internalID on the caller's object. No later section
                                            // of this method reads it.
                                            if (mssqlServerDataReader.Read())
                                            {
                                                // KEY - ID - Record local key at internalID field location
                                                orderLineAttribute.internalID = mssqlServerDataReader[0].ToString();
                                            }
                                            mssqlServerDataReader.Close();
                                        }
                                    }
                                    else
                                    {
                                        // line write failure
                                        writeDataComplete = false;
                                    }
                                }
                            }
                        }
                    }

                    // write surcharges
                    if (writeDataComplete && orderPurchaseImportSurcharge != null && orderPurchaseImportSurcharge.adaptorDataSource != null && orderPurchaseImportSurcharge.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER && orderPurchaseImportSurcharge.adaptorDataSource.adaptorDataSourceID == dataSourceMapDataSourceID)
                    {
                        // initialise variables
                        mssqlServerCommand = new SqlCommand();
                        // Surcharges belong to the order, not to a line. They are linked only by
                        // the order key and numbered among themselves.
                        mssqlServerCommand.Connection = mssqlServerConnection;

                        if (mssqlServer.writeDataWithTransactions)
                        {
                            mssqlServerCommand.Transaction = mssqlServerTransaction;
                        }

                        // write item record
                        int itemOutputLineNumber = 0;

                        foreach (ESDRecordOrderSurcharge orderSurcharge in esRecordPurchasesOrder.surcharges)
                        {
                            // Counts surcharges from 1 in list order. The number is written as
                            // surchargeLineNumber, not lineNumber, so it is independent of the
                            // line numbering above.
                            itemOutputLineNumber += 1;

                            // retrieve stored data query
                            mssqlServerCommandText = orderPurchaseImportSurcharge.builtDataQuery;

                            // build and write to AdaptorDataSource
                            setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportSurcharge.exportFieldMap, "keyPurchaseOrderID", esRecordPurchasesOrder.keyPurchaseOrderID, usePreparedQueries, ref mssqlServerCommandText);
													// Every surcharge field comes from the surcharge
													// entry itself. Only keyPurchaseOrderID comes from
													// the header.
													setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportSurcharge.exportFieldMap, "keySurchargeID", orderSurcharge.keySurchargeID, usePreparedQueries, ref mssqlServerCommandText);
													setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportSurcharge.exportFieldMap, "surchargeCode", orderSurcharge.surchargeCode, usePreparedQueries, ref mssqlServerCommandText);
													setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportSurcharge.exportFieldMap, "surchargeLabel", orderSurcharge.surchargeLabel, usePreparedQueries, ref mssqlServerCommandText);
													setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportSurcharge.exportFieldMap, "surchargeDescription", orderSurcharge.surchargeDescription, usePreparedQueries, ref mssqlServerCommandText);
													setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportSurcharge.exportFieldMap, "language", orderSurcharge.language, usePreparedQueries, ref mssqlServerCommandText);
													setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportSurcharge.exportFieldMap, "priceExTax", orderSurcharge.priceExTax, usePreparedQueries, ref mssqlServerCommandText);
													setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportSurcharge.exportFieldMap, "priceIncTax", orderSurcharge.priceIncTax, usePreparedQueries, ref mssqlServerCommandText);
													setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportSurcharge.exportFieldMap, "priceTax", orderSurcharge.priceTax, usePreparedQueries, ref mssqlServerCommandText);
													setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportSurcharge.exportFieldMap, "priceUndiscountedExTax", orderSurcharge.priceUndiscountedExTax, usePreparedQueries, ref mssqlServerCommandText);
													setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportSurcharge.exportFieldMap, "priceUndiscountedIncTax", orderSurcharge.priceUndiscountedIncTax, usePreparedQueries, ref mssqlServerCommandText);
													setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportSurcharge.exportFieldMap, "priceUndiscountedTax", orderSurcharge.priceUndiscountedTax, usePreparedQueries, ref mssqlServerCommandText);
													setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportSurcharge.exportFieldMap, "surchargeLineNumber", itemOutputLineNumber, usePreparedQueries, ref mssqlServerCommandText);
													setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportSurcharge.exportFieldMap, "internalID", orderSurcharge.internalID, usePreparedQueries, ref mssqlServerCommandText);

                            // write record
                            Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, mssqlServerCommandText, DATA_SOURCE_INTERNAL_NAME);
                            mssqlServerCommand.CommandText = mssqlServerCommandText;
                            mssqlServerCommand.Prepare();
                            exitCode = mssqlServerCommand.ExecuteNonQuery();
                            // Cleared after each insert so the next surcharge starts with no
                            // parameters bound on this reused command.
                            mssqlServerCommand.Parameters.Clear();

                            // check write worked
                            if (exitCode == 1)
                            {
                                // get record ID
                                if (!string.IsNullOrWhiteSpace(orderPurchaseImportSurcharge.buildDataQuerySelectRecordIDQuery))
                                {
                                    Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, orderPurchaseImportSurcharge.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);
                                    mssqlServerCommand.CommandText = orderPurchaseImportSurcharge.buildDataQuerySelectRecordIDQuery;
                                    mssqlServerCommand.Prepare();
                                    mssqlServerDataReader = mssqlServerCommand.ExecuteReader();
                                    mssqlServerCommand.Parameters.Clear();
                                    // When a row comes back, the surcharge's key replaces
                                    // orderSurcharge.internalID. The surcharge taxes section
                                    // passes that field as keyPurchaseOrderSurchargeID, so this
                                    // section has to run before it.
                                    if (mssqlServerDataReader.Read())
                                    {
                                        // KEY - ID - Record local key at internalID field location
                                        orderSurcharge.internalID = mssqlServerDataReader[0].ToString();
                                    }
                                    mssqlServerDataReader.Close();
                                }
                            }
                            else
                            {
                                // line write failure
                                writeDataComplete = false;
                            }
                        }
                    }

                    // write surcharge taxes
                    if (writeDataComplete && orderPurchaseImportSurchargeTax != null && orderPurchaseImportSurchargeTax.adaptorDataSource != null && orderPurchaseImportSurchargeTax.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER && orderPurchaseImportSurchargeTax.adaptorDataSource.adaptorDataSourceID == dataSourceMapDataSourceID)
                    {
                        // initialise variables
                        mssqlServerCommand = new SqlCommand();
                        // Surcharge taxes use their own mapping under the same conditions. If the
                        // surcharges section was skipped, their parent key is each surcharge's
                        // incoming internalID.
                        mssqlServerCommand.Connection = mssqlServerConnection;

                        if (mssqlServer.writeDataWithTransactions)
                        {
                            mssqlServerCommand.Transaction = mssqlServerTransaction;
                        }

                        // write item record
                        int itemOutputLineNumber = 0;

                        foreach (ESDRecordOrderSurcharge orderSurcharge in esRecordPurchasesOrder.surcharges)
                        {
                            // Advances once per surcharge, so all taxes of the second surcharge
                            // carry surchargeLineNumber 2, matching the number that surcharge got
                            // in its own table.
                            itemOutputLineNumber += 1;

                            // Surcharge taxes use the same tax record type as line taxes but come
                            // from each surcharge's taxes list. An empty list writes nothing, and
                            // a null list throws.
                            foreach (ESDRecordOrderLineTax orderLineTax in orderSurcharge.taxes)
                            {

                                // retrieve stored data query
                                mssqlServerCommandText = orderPurchaseImportSurchargeTax.builtDataQuery;

                                // build and write to AdaptorDataSource
                                setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportSurchargeTax.exportFieldMap, "keyPurchaseOrderID", esRecordPurchasesOrder.keyPurchaseOrderID, usePreparedQueries, ref mssqlServerCommandText);
															// The parent surcharge is referenced by the key the
															// surcharges section stored on
															// orderSurcharge.internalID.
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportSurchargeTax.exportFieldMap, "keyPurchaseOrderSurchargeID", orderSurcharge.internalID, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportSurchargeTax.exportFieldMap, "keyTaxcodeID", orderLineTax.keyTaxcodeID, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportSurchargeTax.exportFieldMap, "taxcode", orderLineTax.taxcode, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportSurchargeTax.exportFieldMap, "taxcodeLabel", orderLineTax.taxcodeLabel, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportSurchargeTax.exportFieldMap, "taxRate", orderLineTax.taxRate, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportSurchargeTax.exportFieldMap, "language", orderLineTax.language, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportSurchargeTax.exportFieldMap, "quantity", orderLineTax.quantity, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportSurchargeTax.exportFieldMap, "priceTax", orderLineTax.priceTax, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportSurchargeTax.exportFieldMap, "priceTotalTax", orderLineTax.priceTotalTax, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportSurchargeTax.exportFieldMap, "internalID", orderLineTax.internalID, usePreparedQueries, ref mssqlServerCommandText);
															setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportSurchargeTax.exportFieldMap, "surchargeLineNumber", itemOutputLineNumber, usePreparedQueries, ref mssqlServerCommandText);

                                // write record
                                Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, mssqlServerCommandText, DATA_SOURCE_INTERNAL_NAME);
                                mssqlServerCommand.CommandText = mssqlServerCommandText;
                                mssqlServerCommand.Prepare();
                                exitCode = mssqlServerCommand.ExecuteNonQuery();
                                // Cleared after each insert so the next tax row in this nested
                                // loop starts with no parameters bound.
                                mssqlServerCommand.Parameters.Clear();

                                // check write worked
                                if (exitCode == 1)
                                {
                                    // get record ID
                                    if (!string.IsNullOrWhiteSpace(orderPurchaseImportSurchargeTax.buildDataQuerySelectRecordIDQuery))
                                    {
                                        Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, orderPurchaseImportSurchargeTax.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);
                                        mssqlServerCommand.CommandText = orderPurchaseImportSurchargeTax.buildDataQuerySelectRecordIDQuery;
                                        mssqlServerCommand.Prepare();
                                        mssqlServerDataReader = mssqlServerCommand.ExecuteReader();
                                        // A returned key replaces the tax entry's internalID on
                                        // the caller's object. No later section of this method
                                        // reads it.
                                        if (mssqlServerDataReader.Read())
                                        {
                                            // KEY - ID - Record local key at internalID field location
                                            orderLineTax.internalID = mssqlServerDataReader[0].ToString();
                                        }
                                        mssqlServerDataReader.Close();
                                    }
                                }
                                else
                                {
                                    // line write failure
                                    writeDataComplete = false;
                                }
                            }
                        }
                    }

                    // write order payment information
                    if (writeDataComplete && orderPurchaseImportPayment != null && orderPurchaseImportPayment.adaptorDataSource != null && orderPurchaseImportPayment.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER && orderPurchaseImportPayment.adaptorDataSource.adaptorDataSourceID == dataSourceMapDataSourceID)
                    {
                        // initialise variables
                        mssqlServerCommand = new SqlCommand();
                        // Each entry in the payments list gets its own row here, while the header
                        // row above carries only the record's single set of payment fields.
                        mssqlServerCommand.Connection = mssqlServerConnection;

                        if (mssqlServer.writeDataWithTransactions)
                        {
                            mssqlServerCommand.Transaction = mssqlServerTransaction;
                        }

                        // write item record
                        int itemOutputLineNumber = 0;

                        // The loop variable orderSurcharge holds each ESDRecordOrderPayment from
                        // payments. It is separate from the surcharge loops above.
                        foreach (ESDRecordOrderPayment orderSurcharge in esRecordPurchasesOrder.payments)
                        {
                            itemOutputLineNumber += 1;

                            // retrieve stored data query
                            mssqlServerCommandText = orderPurchaseImportPayment.builtDataQuery;

                            // build and write to AdaptorDataSource
                            setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportPayment.exportFieldMap, "keyPurchaseOrderID", esRecordPurchasesOrder.keyPurchaseOrderID, usePreparedQueries, ref mssqlServerCommandText);
													// Each payment row is linked to its order only by
													// keyPurchaseOrderID. Unlike surcharges, no number
													// is written with it.
													setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportPayment.exportFieldMap, "paymentMethod", orderSurcharge.paymentMethod, usePreparedQueries, ref mssqlServerCommandText);
													setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportPayment.exportFieldMap, "paymentAmount", orderSurcharge.paymentAmount, usePreparedQueries, ref mssqlServerCommandText);
													setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportPayment.exportFieldMap, "paymentReceipt", orderSurcharge.paymentReceipt, usePreparedQueries, ref mssqlServerCommandText);
													setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportPayment.exportFieldMap, "paymentProprietaryCode", orderSurcharge.paymentProprietaryCode, usePreparedQueries, ref mssqlServerCommandText);
													setInsertPrepareStatementField(mssqlServerCommand, orderPurchaseImportPayment.exportFieldMap, "internalID", orderSurcharge.internalID, usePreparedQueries, ref mssqlServerCommandText);

                            // write record
                            Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, mssqlServerCommandText, DATA_SOURCE_INTERNAL_NAME);
                            mssqlServerCommand.CommandText = mssqlServerCommandText;
                            mssqlServerCommand.Prepare();
                            exitCode = mssqlServerCommand.ExecuteNonQuery();
                            // Cleared after each insert so the next payment starts with no
                            // parameters bound on this reused command.
                            mssqlServerCommand.Parameters.Clear();

                            // check write worked
                            if (exitCode == 1)
                            {
                                // get record ID
                                if (!string.IsNullOrWhiteSpace(orderPurchaseImportPayment.buildDataQuerySelectRecordIDQuery))
                                {
                                    Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, orderPurchaseImportPayment.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);
                                    mssqlServerCommand.CommandText = orderPurchaseImportPayment.buildDataQuerySelectRecordIDQuery;
                                    mssqlServerCommand.Prepare();
                                    mssqlServerDataReader = mssqlServerCommand.ExecuteReader();
                                    mssqlServerCommand.Parameters.Clear();
                                    // A returned key replaces the payment's internalID on the
                                    // caller's object. An empty result leaves the incoming value.
                                    if (mssqlServerDataReader.Read())
                                    {
                                        // KEY - ID - Record local key at internalID field location
                                        orderSurcharge.internalID = mssqlServerDataReader[0].ToString();
                                    }
                                    mssqlServerDataReader.Close();
                                }
                            }
                            else
                            {
                                // line write failure
                                writeDataComplete = false;
                            }
                        }
                    }

                    // order import complete
                    if (writeDataComplete == true)
                    {
                        // Reached only when no exception occurred. The flag turns true only if no
                        // insert reported a count other than 1. Sections skipped because of a null
                        // or foreign mapping do not count as failures.
                        writeDataImportHeaderRecord = true;
                    }

                }
                catch (Exception ex)
                {
                    // output error
                    esDocument.message = Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", 3, ex.Message + " Query: " + mssqlServerCommandText, DATA_SOURCE_INTERNAL_NAME);
                    // The error message replaces the start message. It includes the exception text
                    // and the query text held at that moment, so the log shows the insert that
                    // failed or that came just before the failure. writeDataImportHeaderRecord
                    // stays false, so the rollback below runs.
                    esDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                }

                // commit or rollback transaction
                if (mssqlServer.writeDataWithTransactions)
                {
                    // Commit happens only when every step finished. Both the inner-catch path and
                    // the failed-row-count path arrive here with the flag false and roll back.
                    if (writeDataImportHeaderRecord)
                    {
                        mssqlServerTransaction.Commit();
                    }
                    else
                    {
                        // Undoes every row inserted on this connection since the transaction
                        // began, header included. Keys already copied onto the record objects are
                        // left as they are.
                        mssqlServerTransaction.Rollback();
                    }
                }
                // Reached after success and after the inner catch alike, so the connection is
                // closed on both of those paths.
                mssqlServerConnection.Close();

            }
            catch (Exception ex)
            {
                // output error
                esDocument.message = Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", 102, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                // Covers a failed connection, a failed cast of the data source, and a commit,
                // rollback or close that throws. The message here carries the exception text only,
                // with no query text.
                esDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                // Resetting the flag matters when Commit throws after the flag was already set:
                // the result then stays an error instead of turning into success below.
                writeDataImportHeaderRecord = false;
            }

            // output
            if (writeDataImportHeaderRecord)
            {
                // Only the status changes here. On a fully successful run the message is still the
                // start message set when the document was created, because the log calls in
                // between throw their return values away.
                esDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            // The same document object is returned on every path. The record's line and child
            // objects carry any database keys read during the run, even when the import failed or
            // was rolled back.
            return esDocument;
        }

        #endregion

    }
}
