/*
 * Writes one supplier invoice into a SQL Server database by running configured insert queries on a
 * single connection: the header first, then each kind of child row. The header insert can read
 * back a database key, and every child section writes that key as its parent key. Lines, attribute
 * profiles and surcharges also read back their own keys, which the tax and attribute value rows
 * then use, so the sections must run in the order given. A child section runs only when its
 * mapping is set and points at the header's SQL Server data source. A shared continueWithProcess
 * flag stops later sections after any insert that does not affect exactly one row, and an optional
 * transaction is committed only when every step succeeded; the outcome is reported through the
 * returned ESDocument's status and message.
 */
using System;
using System.Linq;
using System.Data.SqlClient;
using ConnectorLibrary;
using EcommerceStandardsDocuments;

namespace AdaptorGeneric1
{
    public partial class AdaptorDataSourceTypeMSSQLServer
    {
        // *****************************************************************************************************
        // ****************    SUPPLIER INVOICE IMPORTS  *********************************************************
        // *****************************************************************************************************

        // SUPPLIER INVOICE - Save to DataBase
        public static ESDocument importSupplierInvoice(AdaptorGeneric1 adaptor, ESDRecordSupplierInvoice esRecordSupplierInvoice, AdaptorDataMapping supplierInvoiceImport, AdaptorDataMapping supplierInvoiceImportLine, AdaptorDataMapping supplierInvoiceImportLineText, AdaptorDataMapping supplierInvoiceImportLineTax, AdaptorDataMapping supplierInvoiceImportLineAttribute, AdaptorDataMapping supplierInvoiceImportLineAttributeProfile, AdaptorDataMapping supplierInvoiceImportPayment, AdaptorDataMapping supplierInvoiceImportSurcharge, AdaptorDataMapping supplierInvoiceImportSurchargeTax)
        {
            // The document starts as an unknown-error result carrying the start message that
            // setDataImportMessage returns. Any path that never reaches the success check at the
            // end therefore returns an error status. The catch blocks below replace the message on
            // failure. On success only resultStatus changes, so a successful import returns this
            // start message as its message.
            ESDocument returnDoc = new ESDocument(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Invoice", WebResultConstants.DATA_SOURCE_IMPORT_START_CODE, "", DATA_SOURCE_INTERNAL_NAME));
            // Set true only when every section ran without an exception and every executed insert
            // affected one row. It drives both the choice between commit and rollback and the
            // final success status. The outer catch forces it back to false, so a failure after it
            // was set, such as in Commit, cannot end as a success.
            bool mainProcessSucceeded = false;
            // Shared by all sections: any insert that does not affect exactly one row clears it,
            // and each later section tests it before starting. Clearing it does not break out of
            // the loop that is running, so the remaining items of that same collection are still
            // inserted before the flag takes effect at the next section.
            bool continueWithProcess = true;

            // The outer try covers opening the connection, beginning the transaction, the commit
            // or rollback and the close. Exceptions from inserts and selects are caught by the
            // inner try and do not reach the outer catch, so the two catches report different
            // kinds of failure.
            try
            {
                // cmd is replaced by a new SqlCommand at the start of each section, so parameters
                // added in one section never carry into the next. Within a section a single
                // command is reused for every row, which is why the sections clear its parameters
                // after each insert.
                SqlCommand cmd;
                // Holds the reader of whichever record-ID select ran last. Each reader is closed
                // before the connection is used again, because a SqlConnection allows only one
                // open reader at a time unless multiple active result sets are enabled.
                SqlDataReader sqlReader;
                
                AdaptorDataSourceMSSQLServer mssqlServer;

                // The header mapping's data source ID is the value every child mapping is compared
                // with. A child mapping that is null, has no data source, is bound to another data
                // source ID or is not of the SQL Server type makes its whole section skip without
                // an error. A skipped section does not clear continueWithProcess, so it does not
                // count against success.
                int adsID = supplierInvoiceImport.adaptorDataSource.adaptorDataSourceID;

                // Set the data source shortcut here so we can use it whist building the query - this avoids having to get it from the list each time
                mssqlServer = (AdaptorDataSourceMSSQLServer)supplierInvoiceImport.adaptorDataSource;
                // Read once and passed to every field call, so all statements in one import use
                // the same mode. The header mapping's data source settings decide this flag, the
                // connection and the transaction setting for every section, including the child
                // sections.
                bool preparedStatements = mssqlServer.writeDataWithPreparedStatements;

                // Create the connection string
                SqlConnectionStringBuilder scsb = new SqlConnectionStringBuilder();
                // The builder assembles the connection string from the header data source's
                // settings: server location, database name, and a SQL login user name and
                // password. Integrated security is not set, so the login is used as given.
                scsb.DataSource = mssqlServer.dataSourceLocation;
                scsb.InitialCatalog = mssqlServer.dataSourceName;
                scsb.UserID = mssqlServer.dataSourceUserName;
                scsb.Password = mssqlServer.dataSourceUserPassword;

                // One connection serves every section. This is what lets all inserts share a
                // single transaction and lets each record-ID select run in the same session,
                // immediately after the insert it follows.
                SqlConnection connection = new SqlConnection(scsb.ConnectionString);
                // Opening here, inside the outer try, means a wrong server, database or login is
                // reported through the outer catch with the connection's exception text, and no
                // inserts are attempted.
                connection.Open();

                // Stays null unless transactions are enabled. The commit and rollback below test
                // the same setting before touching it, so they are never reached with a null
                // transaction.
                SqlTransaction transaction = null;
                // With a transaction, nothing written in this call becomes permanent until the
                // commit at the end. Without one, SQL Server commits each insert as it runs, so a
                // failure partway leaves the rows written before it in the database.
                if (mssqlServer.writeDataWithTransactions) transaction = connection.BeginTransaction();

                // Declared outside the inner try so its catch can append the text of the query
                // that was last built or executed to the error message. It is reassigned from a
                // mapping's query template before each row is built.
                string queryStr = "";
                // Inner try: an exception from any field call, insert or record-ID select stops
                // all remaining sections, leaves mainProcessSucceeded false, and control passes to
                // the rollback and close below.
                try
                {

                    // *************** RECORD START *******************

                    cmd = new SqlCommand();
                    cmd.Connection = connection;
                    // SqlClient refuses to run a command on a connection with a pending local
                    // transaction unless the command's Transaction is set to it. This assignment
                    // is therefore repeated for every new command in the sections below.
                    if (mssqlServer.writeDataWithTransactions) cmd.Transaction = transaction;
                    // The header mapping's prebuilt query is only a starting template. The field
                    // calls that follow receive queryStr by reference and can rewrite it, so what
                    // is finally executed is the text left after the last field call, not
                    // builtDataQuery itself.
                    queryStr = supplierInvoiceImport.builtDataQuery;

                    // SUPPLIER INVOICE HEADER
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "internalID", esRecordSupplierInvoice.internalID, preparedStatements, ref queryStr);
                    // Every field call receives the same command, field map and prepared flag and
                    // only varies the field name and value, with queryStr passed by ref. The
                    // header calls run in this fixed order, one per record property, before the
                    // command text is set.
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "purchaseOrderCode", esRecordSupplierInvoice.purchaseOrderCode, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "purchaseOrderNumber", esRecordSupplierInvoice.purchaseOrderNumber, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "keySupplierAccountID", esRecordSupplierInvoice.keySupplierAccountID, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "supplierAccountCode", esRecordSupplierInvoice.supplierAccountCode, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "supplierAccountName", esRecordSupplierInvoice.supplierAccountName, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "sentDate", esRecordSupplierInvoice.sentDate, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "processedDate", esRecordSupplierInvoice.processedDate, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "dispatchedDate", esRecordSupplierInvoice.dispatchedDate, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "receivedDate", esRecordSupplierInvoice.receivedDate, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "modifiedDate", esRecordSupplierInvoice.modifiedDate, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "createdDate", esRecordSupplierInvoice.createdDate, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "fullyPaidDate", esRecordSupplierInvoice.fullyPaidDate, preparedStatements, ref queryStr); 
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "eCommerceUserID", esRecordSupplierInvoice.eCommerceUserID, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "eCommerceUserName", esRecordSupplierInvoice.eCommerceUserName, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "eCommerceSystemID", esRecordSupplierInvoice.eCommerceSystemID, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "keyPurchaserID", esRecordSupplierInvoice.keyPurchaserID, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "purchaserCode", esRecordSupplierInvoice.purchaserCode, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "purchaserName", esRecordSupplierInvoice.purchaserName, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "purchaserIndividual", esRecordSupplierInvoice.purchaserIndividual, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "supplierEntity", esRecordSupplierInvoice.supplierEntity, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "supplierPersonName", esRecordSupplierInvoice.supplierPersonName, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "supplierOrgName", esRecordSupplierInvoice.supplierOrgName, preparedStatements, ref queryStr);
                    // The record holds supplier authority numbers as arrays but the header has one
                    // field for each, so only the first entry is written and an empty array
                    // becomes an empty string. For example, numbers {"A1", "B2"} write "A1". A
                    // null array throws here and is reported through the inner catch.
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "supplierAuthorityNumbers", esRecordSupplierInvoice.supplierAuthorityNumbers.Length > 0 ? esRecordSupplierInvoice.supplierAuthorityNumbers[0] : "", preparedStatements, ref queryStr);
                    // Labels follow the same first-entry rule, applied to their own array
                    // separately. If the label array is empty while the numbers array is not, the
                    // written label is blank while the number is filled.
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "supplierAuthorityNumberLabels", esRecordSupplierInvoice.supplierAuthorityNumberLabels.Length > 0 ? esRecordSupplierInvoice.supplierAuthorityNumberLabels[0] : "", preparedStatements, ref queryStr);
                    // Types are converted with ToString, so the field receives the text form of
                    // the first entry rather than the entry itself. An empty array again gives an
                    // empty string.
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "supplierAuthorityNumberTypes", esRecordSupplierInvoice.supplierAuthorityNumberTypes.Length > 0 ? esRecordSupplierInvoice.supplierAuthorityNumberTypes[0].ToString() : "", preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "currencyISOCode", esRecordSupplierInvoice.currencyISOCode, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "paymentStatus", esRecordSupplierInvoice.paymentStatus, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "paymentMethod", esRecordSupplierInvoice.paymentMethod, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "paymentProprietaryCode", esRecordSupplierInvoice.paymentProprietaryCode, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "paymentReceipt", esRecordSupplierInvoice.paymentReceipt, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "paymentAmount", esRecordSupplierInvoice.paymentAmount, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "salesOrderNumber", esRecordSupplierInvoice.salesOrderNumber, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "purchaserSystemID", esRecordSupplierInvoice.purchaserSystemID, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "purchaserSystemName", esRecordSupplierInvoice.purchaserSystemName, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "purchaserSystemCode", esRecordSupplierInvoice.purchaserSystemCode, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "sellerSystemID", esRecordSupplierInvoice.sellerSystemID, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "sellerSystemName", esRecordSupplierInvoice.sellerSystemName, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "sellerSystemCode", esRecordSupplierInvoice.sellerSystemCode, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "deliveryDescription", esRecordSupplierInvoice.deliveryDescription, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "deliveryContact", esRecordSupplierInvoice.deliveryContact, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "deliveryOrgName", esRecordSupplierInvoice.deliveryOrgName, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "deliveryEmail", esRecordSupplierInvoice.deliveryEmail, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "deliveryPhone", esRecordSupplierInvoice.deliveryPhone, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "deliveryFax", esRecordSupplierInvoice.deliveryFax, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "deliveryAddress1", esRecordSupplierInvoice.deliveryAddress1, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "deliveryAddress2", esRecordSupplierInvoice.deliveryAddress2, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "deliveryAddress3", esRecordSupplierInvoice.deliveryAddress3, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "deliveryPostcode", esRecordSupplierInvoice.deliveryPostcode, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "deliveryRegionName", esRecordSupplierInvoice.deliveryRegionName, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "deliveryCountryName", esRecordSupplierInvoice.deliveryCountryName, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "deliveryCountryCodeISO2", esRecordSupplierInvoice.deliveryCountryCodeISO2, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "deliveryCountryCodeISO3", esRecordSupplierInvoice.deliveryCountryCodeISO3, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "deliveryPurchaseOrderCode", esRecordSupplierInvoice.deliveryPurchaseOrderCode, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "billingDescription", esRecordSupplierInvoice.billingDescription, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "billingContact", esRecordSupplierInvoice.billingContact, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "billingOrgName", esRecordSupplierInvoice.billingOrgName, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "billingEmail", esRecordSupplierInvoice.billingEmail, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "billingPhone", esRecordSupplierInvoice.billingPhone, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "billingFax", esRecordSupplierInvoice.billingFax, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "billingAddress1", esRecordSupplierInvoice.billingAddress1, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "billingAddress2", esRecordSupplierInvoice.billingAddress2, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "billingAddress3", esRecordSupplierInvoice.billingAddress3, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "billingPostcode", esRecordSupplierInvoice.billingPostcode, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "billingRegionName", esRecordSupplierInvoice.billingRegionName, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "billingCountryName", esRecordSupplierInvoice.billingCountryName, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "billingCountryCodeISO2", esRecordSupplierInvoice.billingCountryCodeISO2, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "billingCountryCodeISO3", esRecordSupplierInvoice.billingCountryCodeISO3, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "email", esRecordSupplierInvoice.email, preparedStatements, ref queryStr);
                    // Totals are written as the record carries them; nothing in this method
                    // recomputes them from the lines, surcharges or payments that are inserted
                    // later.
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "totalLines", esRecordSupplierInvoice.totalLines, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "totalProducts", esRecordSupplierInvoice.totalProducts, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "totalLabour", esRecordSupplierInvoice.totalLabour, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "totalDownloads", esRecordSupplierInvoice.totalDownloads, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "totalPriceExTax", esRecordSupplierInvoice.totalPriceExTax, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "totalPriceIncTax", esRecordSupplierInvoice.totalPriceIncTax, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "totalTax", esRecordSupplierInvoice.totalTax, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "totalWeight", esRecordSupplierInvoice.totalWeight, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "totalVolume", esRecordSupplierInvoice.totalVolume, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "totalSurchargeItems", esRecordSupplierInvoice.totalSurchargeItems, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "totalSurchargeExTax", esRecordSupplierInvoice.totalSurchargeExTax, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "totalSurchargeIncTax", esRecordSupplierInvoice.totalSurchargeIncTax, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "totalSurchargeTax", esRecordSupplierInvoice.totalSurchargeTax, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "totalPriceUndiscountedExTax", esRecordSupplierInvoice.totalPriceUndiscountedExTax, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "totalPriceUndiscountedIncTax", esRecordSupplierInvoice.totalPriceUndiscountedIncTax, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "totalPriceUndiscountedTax", esRecordSupplierInvoice.totalPriceUndiscountedTax, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "instructions", esRecordSupplierInvoice.instructions, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "freightCarrierCode", esRecordSupplierInvoice.freightCarrierCode, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "freightCarrierName", esRecordSupplierInvoice.freightCarrierName, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "freightSystemRefCode", esRecordSupplierInvoice.freightSystemRefCode, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "freightCarrierConsignCode", esRecordSupplierInvoice.freightCarrierConsignCode, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "freightCarrierTrackingCode", esRecordSupplierInvoice.freightCarrierTrackingCode, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "freightCarrierServiceCode", esRecordSupplierInvoice.freightCarrierServiceCode, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "freightCarrierAccountCode", esRecordSupplierInvoice.freightCarrierAccountCode, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "isDropship", esRecordSupplierInvoice.isDropship, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "keyLocationID", esRecordSupplierInvoice.keyLocationID, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "locationCode", esRecordSupplierInvoice.locationCode, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "locationName", esRecordSupplierInvoice.locationName, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "isMultiLocation", esRecordSupplierInvoice.isMultiLocation, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "externalKeyLocationID", esRecordSupplierInvoice.externalKeyLocationID, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "externalLocationCode", esRecordSupplierInvoice.externalLocationCode, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "externalLocationName", esRecordSupplierInvoice.externalLocationName, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "shippingMethod", esRecordSupplierInvoice.shippingMethod, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "accountDiscountRate", esRecordSupplierInvoice.accountDiscountRate, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "isProductsDelivered", esRecordSupplierInvoice.isProductsDelivered, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "totalVolumeMeasureCode", esRecordSupplierInvoice.totalVolumeMeasureCode, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "totalWeightMeasureCode", esRecordSupplierInvoice.totalWeightMeasureCode, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "keyPaymentTypeID", esRecordSupplierInvoice.keyPaymentTypeID, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "salesOrderCode", esRecordSupplierInvoice.salesOrderCode, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "keyPurchaseOrderID", esRecordSupplierInvoice.keyPurchaseOrderID, preparedStatements, ref queryStr);
                    // The incoming keySupplierInvoiceID is written with the header. If a record-ID
                    // select is configured, the record's key is overwritten after the insert, and
                    // the child rows receive the new value instead of this one.
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "keySupplierInvoiceID", esRecordSupplierInvoice.keySupplierInvoiceID, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "paymentDueDate", esRecordSupplierInvoice.paymentDueDate, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "supplierCustomerInvoiceCode", esRecordSupplierInvoice.supplierCustomerInvoiceCode, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "supplierCustomerInvoiceNumber", esRecordSupplierInvoice.supplierCustomerInvoiceNumber, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "supplierInvoiceCode", esRecordSupplierInvoice.supplierInvoiceCode, preparedStatements, ref queryStr);
                    setInsertPrepareStatementField(cmd, supplierInvoiceImport.exportFieldMap, "supplierInvoiceNumber", esRecordSupplierInvoice.supplierInvoiceNumber, preparedStatements, ref queryStr);
                    
                    
                    // Log Query
                    Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Invoice", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, queryStr, DATA_SOURCE_INTERNAL_NAME);

                    // The command text is set only after all header field calls, because each of
                    // them may have changed queryStr.
                    cmd.CommandText = queryStr;
                    // Prepare is called before every execution in this method, for inserts and
                    // record-ID selects alike, whatever the prepared flag says.
                    cmd.Prepare();
                    // ExecuteNonQuery returns the number of rows the insert affected. If the
                    // configured query turns row counting off with SET NOCOUNT ON, SqlClient
                    // returns -1 and the header counts as failed by the test below.
                    int rows = cmd.ExecuteNonQuery();

                    // Exactly one affected row is the success test for every insert in this
                    // method. Zero rows or more than one both clear continueWithProcess, and then
                    // no child section runs, because each one tests the flag before anything else.
                    if (rows == 1)
                    {
                        // Check if a select for the insert id of the record is set and it is being used for the record id
                        if (!String.IsNullOrWhiteSpace(supplierInvoiceImport.buildDataQuerySelectRecordIDQuery))
                        {
                            // Log Query
                            Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Invoice", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, supplierInvoiceImport.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);

                            // The record-ID select reuses the header command, so the header's
                            // parameters are still attached when it runs. It executes on the same
                            // connection and in the same transaction, directly after the insert.
                            cmd.CommandText = supplierInvoiceImport.buildDataQuerySelectRecordIDQuery;
                            cmd.Prepare();
                            // ExecuteReader opens a reader on the shared connection; no other
                            // command can run on that connection until the reader is closed a few
                            // lines below.
                            sqlReader = cmd.ExecuteReader();
                            // Only the first row is read. If the select returns no rows,
                            // keySupplierInvoiceID keeps the value it arrived with and the
                            // children are written with that value.
                            if (sqlReader.Read())
                            {
                                // Overwriting the record's key is how the database key reaches the
                                // children: each section below passes
                                // esRecordSupplierInvoice.keySupplierInvoiceID as
                                // keySupplierInvoiceID. If the select's first column holds 1052,
                                // every line, tax, attribute, surcharge and payment row is written
                                // with "1052". Only the first column is used, converted to text.
                                esRecordSupplierInvoice.keySupplierInvoiceID = sqlReader[0].ToString();
                            }
                            // The reader must be closed before the connection runs anything else.
                            // The header command is not used again after this, because the lines
                            // section creates a fresh command.
                            sqlReader.Close();
                        }
                    }
                    else
                    {
                        // A header insert that did not affect exactly one row stops everything
                        // after it. No exception is raised, so the transaction, if any, is rolled
                        // back and the result keeps the initial unknown-error status and start
                        // message.
                        continueWithProcess = false;
                    }

                    // RECORD LINES
                    if (continueWithProcess
                        && supplierInvoiceImportLine != null
                        && supplierInvoiceImportLine.adaptorDataSource != null
                        && supplierInvoiceImportLine.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER
                        && supplierInvoiceImportLine.adaptorDataSource.adaptorDataSourceID == adsID)
                    {
                        // A fresh command for the lines section, so the header's parameters are
                        // not carried over. This section runs only when the header succeeded and
                        // the line mapping targets the header's data source ID with the SQL Server
                        // type.
                        cmd = new SqlCommand();
                        cmd.Connection = connection;
                        if (mssqlServer.writeDataWithTransactions) cmd.Transaction = transaction;

                        // lc counts every entry in lines, text lines included, so lineNumber is
                        // the 1-based position in the whole list. With lines PRODUCT, TEXT,
                        // LABOUR, this section writes lineNumber 1 and 3, and the text section
                        // writes 2.
                        int lc = 0; // Line count

                        // Lines are visited in list order. Each lineType is compared upper-cased,
                        // so "text", "Text" and "TEXT" all go to the text section, and a line
                        // whose lineType is null throws and stops the import through the inner
                        // catch.
                        foreach (ESDRecordSupplierInvoiceLine line in esRecordSupplierInvoice.lines)
                        {
                            // Incrementing before the type check is what keeps these positions
                            // shared with the text section; moving the increment inside the if
                            // would number non-text lines differently from how the text rows are
                            // numbered.
                            lc++; // Increment count

                            // Check if we can import this line type. Text lines are imported separately
                            if (line.lineType.ToUpper() != "TEXT")
                            {
                                // Reset to the line mapping's template for every line, because the
                                // previous line's field calls changed queryStr.
                                queryStr = supplierInvoiceImportLine.builtDataQuery;

                                // SUPPLIER INVOICE LINE
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLine.exportFieldMap, "lineNumber", lc, preparedStatements, ref queryStr);
                                // keySupplierInvoiceID here is the header key after any read-back,
                                // which is why the header insert and its record-ID select must run
                                // before this loop.
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLine.exportFieldMap, "keySupplierInvoiceID", esRecordSupplierInvoice.keySupplierInvoiceID, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLine.exportFieldMap, "lineType", line.lineType, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLine.exportFieldMap, "locationCode", line.locationCode, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLine.exportFieldMap, "locationName", line.locationName, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLine.exportFieldMap, "keyLocationID", line.keyLocationID, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLine.exportFieldMap, "UNSPSC", line.UNSPSC, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLine.exportFieldMap, "language", line.language, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLine.exportFieldMap, "quantityInvoiced", line.quantityInvoiced, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLine.exportFieldMap, "quantityBackordered", line.quantityBackordered, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLine.exportFieldMap, "quantityDelivered", line.quantityDelivered, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLine.exportFieldMap, "quantityOrdered", line.quantityOrdered, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLine.exportFieldMap, "priceExTax", line.priceExTax, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLine.exportFieldMap, "priceIncTax", line.priceIncTax, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLine.exportFieldMap, "priceTax", line.priceTax, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLine.exportFieldMap, "priceUndiscountedExTax", line.priceUndiscountedExTax, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLine.exportFieldMap, "priceUndiscountedIncTax", line.priceUndiscountedIncTax, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLine.exportFieldMap, "priceUndiscountedTax", line.priceUndiscountedTax, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLine.exportFieldMap, "priceTotalExTax", line.priceTotalExTax, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLine.exportFieldMap, "priceTotalIncTax", line.priceTotalIncTax, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLine.exportFieldMap, "priceTotalTax", line.priceTotalTax, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLine.exportFieldMap, "priceTotalUndiscountedExTax", line.priceTotalUndiscountedExTax, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLine.exportFieldMap, "priceTotalUndiscountedIncTax", line.priceTotalUndiscountedIncTax, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLine.exportFieldMap, "priceTotalUndiscountedTax", line.priceTotalUndiscountedTax, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLine.exportFieldMap, "isPriceFree", line.isPriceFree, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLine.exportFieldMap, "entitySetPrice", line.entitySetPrice, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLine.exportFieldMap, "keySellUnitID", line.keySellUnitID, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLine.exportFieldMap, "sellUnitBaseQuantity", line.sellUnitBaseQuantity, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLine.exportFieldMap, "unitName", line.unitName, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLine.exportFieldMap, "priceReferenceCode", line.priceReferenceCode , preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLine.exportFieldMap, "priceReferenceType", line.priceReferenceType, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLine.exportFieldMap, "isKitted", line.isKitted, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLine.exportFieldMap, "kittedProductSetPrice", line.kittedProductSetPrice, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLine.exportFieldMap, "isReserved", line.isReserved, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLine.exportFieldMap, "keyProductID", line.keyProductID, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLine.exportFieldMap, "productCode", line.productCode, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLine.exportFieldMap, "productName", line.productName, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLine.exportFieldMap, "productDescription", line.productDescription, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLine.exportFieldMap, "salesOrderProductCode", line.salesOrderProductCode, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLine.exportFieldMap, "width", line.width, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLine.exportFieldMap, "height", line.height, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLine.exportFieldMap, "depth", line.depth, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLine.exportFieldMap, "volume", line.volume, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLine.exportFieldMap, "weight", line.weight, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLine.exportFieldMap, "widthUnitMeasureCode", line.widthUnitMeasureCode, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLine.exportFieldMap, "heightUnitMeasureCode", line.heightUnitMeasureCode, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLine.exportFieldMap, "depthUnitMeasureCode", line.depthUnitMeasureCode, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLine.exportFieldMap, "volumeUnitMeasureCode", line.volumeUnitMeasureCode, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLine.exportFieldMap, "weightUnitMeasureCode", line.weightUnitMeasureCode, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLine.exportFieldMap, "keyDownloadID", line.keyDownloadID, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLine.exportFieldMap, "downloadCode", line.downloadCode, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLine.exportFieldMap, "downloadName", line.downloadName, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLine.exportFieldMap, "downloadDescription", line.downloadDescription, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLine.exportFieldMap, "salesOrderDownloadCode", line.salesOrderDownloadCode, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLine.exportFieldMap, "keyLabourID", line.keyLabourID, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLine.exportFieldMap, "labourCode", line.labourCode, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLine.exportFieldMap, "labourName", line.labourName, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLine.exportFieldMap, "labourDescription", line.labourDescription, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLine.exportFieldMap, "salesOrderLabourCode", line.salesOrderLabourCode, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLine.exportFieldMap, "supplierItemCode", line.supplierItemCode, preparedStatements, ref queryStr);
                                // The line's own internalID is written as a field before the
                                // insert; afterwards the record-ID select may replace it with the
                                // database key for this line.
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLine.exportFieldMap, "internalID", line.internalID, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLine.exportFieldMap, "customerInvoiceDownloadCode", line.customerInvoiceDownloadCode, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLine.exportFieldMap, "customerInvoiceLabourCode", line.customerInvoiceLabourCode, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLine.exportFieldMap, "customerInvoiceLineCode", line.customerInvoiceLineCode, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLine.exportFieldMap, "customerInvoiceLineNumber", line.customerInvoiceLineNumber, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLine.exportFieldMap, "customerInvoiceProductCode", line.customerInvoiceProductCode, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLine.exportFieldMap, "externalKeyLocationID", line.externalKeyLocationID, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLine.exportFieldMap, "externalLocationCode", line.externalLocationCode, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLine.exportFieldMap, "externalLocationName", line.externalLocationName, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLine.exportFieldMap, "keyGLAccountID", line.keyGLAccountID, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLine.exportFieldMap, "glAccountCode", line.glAccountCode, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLine.exportFieldMap, "glAccountName", line.glAccountName, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLine.exportFieldMap, "isInventoried", line.isInventoried, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLine.exportFieldMap, "purchaseOrderDownloadCode", line.purchaseOrderDownloadCode, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLine.exportFieldMap, "purchaseOrderLabourCode", line.purchaseOrderLabourCode, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLine.exportFieldMap, "purchaseOrderLineCode", line.purchaseOrderLineCode, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLine.exportFieldMap, "purchaseOrderLineNumber", line.purchaseOrderLineNumber, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLine.exportFieldMap, "purchaseOrderProductCode", line.purchaseOrderProductCode, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLine.exportFieldMap, "salesOrderLineCode", line.salesOrderLineCode, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLine.exportFieldMap, "salesOrderLineNumber", line.salesOrderLineNumber, preparedStatements, ref queryStr);
                                
                                // Log Query
                                Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Invoice", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, queryStr, DATA_SOURCE_INTERNAL_NAME);

                                // The command text is set only after the last field call for this
                                // line, as in the header.
                                cmd.CommandText = queryStr;
                                cmd.Prepare();
                                // rows is reused from the header insert; each line's result is
                                // tested on its own, independently of earlier lines.
                                rows = cmd.ExecuteNonQuery();
                                // Parameters are cleared after each insert because the same
                                // command is reused for the next line. Without the clear, the
                                // parameters of every earlier line would still be on the command
                                // when the next line's parameters are added.
                                cmd.Parameters.Clear();
                                // A line insert that does not affect one row clears the flag, but
                                // this loop carries on with the remaining lines. The text, tax,
                                // attribute, surcharge and payment sections are then all skipped.
                                if (rows == 1)
                                {
                                    // Check if a select for the insert id of the record is set and it is being used for the record id
                                    if (!String.IsNullOrWhiteSpace(supplierInvoiceImportLine.buildDataQuerySelectRecordIDQuery))
                                    {
                                        // Log Query
                                        Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Invoice", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, supplierInvoiceImportLine.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);

                                        cmd.CommandText = supplierInvoiceImportLine.buildDataQuerySelectRecordIDQuery;
                                        cmd.Prepare();
                                        sqlReader = cmd.ExecuteReader();
                                        // Clearing again after the select keeps the reused command
                                        // empty for the next line.
                                        cmd.Parameters.Clear();
                                        if (sqlReader.Read())
                                        {
                                            // The line's internalID becomes its database key. The
                                            // tax and attribute sections pass line.internalID as
                                            // keySupplierInvoiceLineID, so they link to this key
                                            // only because they run after this loop.
                                            line.internalID = sqlReader[0].ToString();   
                                        }
                                        sqlReader.Close();
                                    }
                                }
                                else
                                {
                                    continueWithProcess = false;
                                }
                                
                            }
                        }
                    }
                    
                    // RECORD LINES TEXT
                    if (continueWithProcess
                        && supplierInvoiceImportLineText != null
                        && supplierInvoiceImportLineText.adaptorDataSource != null
                        && supplierInvoiceImportLineText.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER
                        && supplierInvoiceImportLineText.adaptorDataSource.adaptorDataSourceID == adsID)
                    {
                        // The text section walks the same lines list with the same counting scheme
                        // but a separate mapping and query template. It writes only the lines the
                        // previous section skipped.
                        cmd = new SqlCommand();
                        cmd.Connection = connection;
                        if (mssqlServer.writeDataWithTransactions) cmd.Transaction = transaction;

                        // Restarting at zero and incrementing for every line reproduces the
                        // positions used by the lines section, so a text line is numbered by its
                        // place in the full list.
                        int lc = 0; // Line count

                        foreach (ESDRecordSupplierInvoiceLine line in esRecordSupplierInvoice.lines)
                        {
                            lc++; // Increment count

                            // Check if we can import this line type. Only text lines are imported here
                            if (line.lineType.ToUpper() == "TEXT")
                            {
                                // Each text line starts from the text mapping's template. Its
                                // fields are those of the lines section plus textDescription.
                                queryStr = supplierInvoiceImportLineText.builtDataQuery;

                                // SUPPLIER INVOICE LINE
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineText.exportFieldMap, "lineNumber", lc, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineText.exportFieldMap, "keySupplierInvoiceID", esRecordSupplierInvoice.keySupplierInvoiceID, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineText.exportFieldMap, "lineType", line.lineType, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineText.exportFieldMap, "locationCode", line.locationCode, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineText.exportFieldMap, "locationName", line.locationName, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineText.exportFieldMap, "keyLocationID", line.keyLocationID, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineText.exportFieldMap, "UNSPSC", line.UNSPSC, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineText.exportFieldMap, "language", line.language, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineText.exportFieldMap, "quantityInvoiced", line.quantityInvoiced, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineText.exportFieldMap, "quantityBackordered", line.quantityBackordered, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineText.exportFieldMap, "quantityDelivered", line.quantityDelivered, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineText.exportFieldMap, "quantityOrdered", line.quantityOrdered, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineText.exportFieldMap, "priceExTax", line.priceExTax, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineText.exportFieldMap, "priceIncTax", line.priceIncTax, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineText.exportFieldMap, "priceTax", line.priceTax, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineText.exportFieldMap, "priceUndiscountedExTax", line.priceUndiscountedExTax, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineText.exportFieldMap, "priceUndiscountedIncTax", line.priceUndiscountedIncTax, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineText.exportFieldMap, "priceUndiscountedTax", line.priceUndiscountedTax, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineText.exportFieldMap, "priceTotalExTax", line.priceTotalExTax, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineText.exportFieldMap, "priceTotalIncTax", line.priceTotalIncTax, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineText.exportFieldMap, "priceTotalTax", line.priceTotalTax, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineText.exportFieldMap, "priceTotalUndiscountedExTax", line.priceTotalUndiscountedExTax, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineText.exportFieldMap, "priceTotalUndiscountedIncTax", line.priceTotalUndiscountedIncTax, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineText.exportFieldMap, "priceTotalUndiscountedTax", line.priceTotalUndiscountedTax, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineText.exportFieldMap, "isPriceFree", line.isPriceFree, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineText.exportFieldMap, "entitySetPrice", line.entitySetPrice, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineText.exportFieldMap, "keySellUnitID", line.keySellUnitID, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineText.exportFieldMap, "sellUnitBaseQuantity", line.sellUnitBaseQuantity, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineText.exportFieldMap, "unitName", line.unitName, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineText.exportFieldMap, "priceReferenceCode", line.priceReferenceCode, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineText.exportFieldMap, "priceReferenceType", line.priceReferenceType, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineText.exportFieldMap, "isKitted", line.isKitted, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineText.exportFieldMap, "kittedProductSetPrice", line.kittedProductSetPrice, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineText.exportFieldMap, "isReserved", line.isReserved, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineText.exportFieldMap, "keyProductID", line.keyProductID, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineText.exportFieldMap, "productCode", line.productCode, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineText.exportFieldMap, "productName", line.productName, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineText.exportFieldMap, "productDescription", line.productDescription, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineText.exportFieldMap, "salesOrderProductCode", line.salesOrderProductCode, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineText.exportFieldMap, "width", line.width, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineText.exportFieldMap, "height", line.height, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineText.exportFieldMap, "depth", line.depth, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineText.exportFieldMap, "volume", line.volume, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineText.exportFieldMap, "weight", line.weight, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineText.exportFieldMap, "widthUnitMeasureCode", line.widthUnitMeasureCode, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineText.exportFieldMap, "heightUnitMeasureCode", line.heightUnitMeasureCode, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineText.exportFieldMap, "depthUnitMeasureCode", line.depthUnitMeasureCode, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineText.exportFieldMap, "volumeUnitMeasureCode", line.volumeUnitMeasureCode, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineText.exportFieldMap, "weightUnitMeasureCode", line.weightUnitMeasureCode, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineText.exportFieldMap, "keyDownloadID", line.keyDownloadID, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineText.exportFieldMap, "downloadCode", line.downloadCode, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineText.exportFieldMap, "downloadName", line.downloadName, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineText.exportFieldMap, "downloadDescription", line.downloadDescription, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineText.exportFieldMap, "salesOrderDownloadCode", line.salesOrderDownloadCode, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineText.exportFieldMap, "keyLabourID", line.keyLabourID, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineText.exportFieldMap, "labourCode", line.labourCode, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineText.exportFieldMap, "labourName", line.labourName, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineText.exportFieldMap, "labourDescription", line.labourDescription, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineText.exportFieldMap, "salesOrderLabourCode", line.salesOrderLabourCode, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineText.exportFieldMap, "supplierItemCode", line.supplierItemCode, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineText.exportFieldMap, "internalID", line.internalID, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineText.exportFieldMap, "customerInvoiceDownloadCode", line.customerInvoiceDownloadCode, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineText.exportFieldMap, "customerInvoiceLabourCode", line.customerInvoiceLabourCode, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineText.exportFieldMap, "customerInvoiceLineCode", line.customerInvoiceLineCode, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineText.exportFieldMap, "customerInvoiceLineNumber", line.customerInvoiceLineNumber, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineText.exportFieldMap, "customerInvoiceProductCode", line.customerInvoiceProductCode, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineText.exportFieldMap, "externalKeyLocationID", line.externalKeyLocationID, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineText.exportFieldMap, "externalLocationCode", line.externalLocationCode, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineText.exportFieldMap, "externalLocationName", line.externalLocationName, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineText.exportFieldMap, "keyGLAccountID", line.keyGLAccountID, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineText.exportFieldMap, "glAccountCode", line.glAccountCode, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineText.exportFieldMap, "glAccountName", line.glAccountName, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineText.exportFieldMap, "isInventoried", line.isInventoried, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineText.exportFieldMap, "purchaseOrderDownloadCode", line.purchaseOrderDownloadCode, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineText.exportFieldMap, "purchaseOrderLabourCode", line.purchaseOrderLabourCode, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineText.exportFieldMap, "purchaseOrderLineCode", line.purchaseOrderLineCode, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineText.exportFieldMap, "purchaseOrderLineNumber", line.purchaseOrderLineNumber, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineText.exportFieldMap, "purchaseOrderProductCode", line.purchaseOrderProductCode, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineText.exportFieldMap, "salesOrderLineCode", line.salesOrderLineCode, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineText.exportFieldMap, "salesOrderLineNumber", line.salesOrderLineNumber, preparedStatements, ref queryStr);
                                // textDescription is the one field that only this section writes.
                                // It is passed after all the fields shared with ordinary lines.
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineText.exportFieldMap, "textDescription", line.textDescription, preparedStatements, ref queryStr);

                                // Log Query
                                Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Invoice", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, queryStr, DATA_SOURCE_INTERNAL_NAME);

                                cmd.CommandText = queryStr;
                                cmd.Prepare();
                                // The same one-row test as the other sections applies; a failed
                                // text insert clears the flag for all sections that follow.
                                rows = cmd.ExecuteNonQuery();
                                cmd.Parameters.Clear();
                                if (rows == 1)
                                {
                                    // Check if a select for the insert id of the record is set and it is being used for the record id
                                    if (!String.IsNullOrWhiteSpace(supplierInvoiceImportLineText.buildDataQuerySelectRecordIDQuery))
                                    {
                                        // Log Query
                                        Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Invoice", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, supplierInvoiceImportLineText.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);

                                        cmd.CommandText = supplierInvoiceImportLineText.buildDataQuerySelectRecordIDQuery;
                                        cmd.Prepare();
                                        sqlReader = cmd.ExecuteReader();
                                        cmd.Parameters.Clear();
                                        if (sqlReader.Read())
                                        {
                                            // A text line's internalID is read back in the same
                                            // way as other lines, so taxes and attribute profiles
                                            // attached to text lines are also linked to this key.
                                            line.internalID = sqlReader[0].ToString();
                                        }
                                        sqlReader.Close();
                                    }
                                }
                                else
                                {
                                    continueWithProcess = false;
                                }
                            } 
                        }
                    }

                    // RECORD LINES TAX
                    if (continueWithProcess
                        && supplierInvoiceImportLineTax != null
                        && supplierInvoiceImportLineTax.adaptorDataSource != null
                        && supplierInvoiceImportLineTax.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER
                        && supplierInvoiceImportLineTax.adaptorDataSource.adaptorDataSourceID == adsID)
                    {
                        // The tax section walks all lines, text lines included, and inserts one
                        // row for each entry in each line's taxes.
                        cmd = new SqlCommand();
                        cmd.Connection = connection;
                        if (mssqlServer.writeDataWithTransactions) cmd.Transaction = transaction;

                        // lc gives each tax row the position of its parent line in the full list,
                        // matching that line's lineNumber. A line at position 3 with two taxes
                        // writes two rows, both with lineNumber 3.
                        int lc = 0; // Line count

                        foreach (ESDRecordSupplierInvoiceLine line in esRecordSupplierInvoice.lines)
                        {
                            lc++; // Increment count

                            // A line with an empty taxes collection writes no tax rows. A null
                            // collection throws and stops the import through the inner catch.
                            foreach (ESDRecordInvoiceLineTax tax in line.taxes)
                            {
                                // Reset for every tax entry, so each row is built from the
                                // untouched template.
                                queryStr = supplierInvoiceImportLineTax.builtDataQuery;

                                // SUPPLIER INVOICE LINE TAXES
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineTax.exportFieldMap, "keySupplierInvoiceID", esRecordSupplierInvoice.keySupplierInvoiceID, preparedStatements, ref queryStr);
                                // The parent line key is line.internalID as left by the lines or
                                // text section: the read-back database key when that section has a
                                // record-ID select, otherwise the internalID the line arrived
                                // with.
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineTax.exportFieldMap, "keySupplierInvoiceLineID", line.internalID, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineTax.exportFieldMap, "keyTaxcodeID", tax.keyTaxcodeID, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineTax.exportFieldMap, "taxcode", tax.taxcode, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineTax.exportFieldMap, "taxcodeLabel", tax.taxcodeLabel, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineTax.exportFieldMap, "taxRate", tax.taxRate, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineTax.exportFieldMap, "language", tax.language, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineTax.exportFieldMap, "quantity", tax.quantity, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineTax.exportFieldMap, "priceTax", tax.priceTax, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineTax.exportFieldMap, "priceTotalTax", tax.priceTotalTax, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineTax.exportFieldMap, "internalID", tax.internalID, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineTax.exportFieldMap, "lineNumber", lc, preparedStatements, ref queryStr);
                                
                                // Log Query
                                Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Invoice", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, queryStr, DATA_SOURCE_INTERNAL_NAME);

                                cmd.CommandText = queryStr;
                                cmd.Prepare();
                                rows = cmd.ExecuteNonQuery();
                                cmd.Parameters.Clear();
                                if (rows == 1)
                                {
                                    // Check if a select for the insert id of the record is set and it is being used for the record id
                                    if (!String.IsNullOrWhiteSpace(supplierInvoiceImportLineTax.buildDataQuerySelectRecordIDQuery))
                                    {
                                        // Log Query
                                        Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Invoice", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, supplierInvoiceImportLineTax.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);

                                        cmd.CommandText = supplierInvoiceImportLineTax.buildDataQuerySelectRecordIDQuery;
                                        cmd.Prepare();
                                        sqlReader = cmd.ExecuteReader();
                                        if (sqlReader.Read())
                                        {
                                            tax.internalID = sqlReader[0].ToString();
                                        }
                                        sqlReader.Close();
                                    }
                                }
                                else
                                {
                                    continueWithProcess = false;
                                }
                            }
                        }
                    }
                    
                    // RECORD LINES ATTRIBUTE PROFILES
                    if (continueWithProcess
                        && supplierInvoiceImportLineAttributeProfile != null
                        && supplierInvoiceImportLineAttributeProfile.adaptorDataSource != null
                        && supplierInvoiceImportLineAttributeProfile.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER
                        && supplierInvoiceImportLineAttributeProfile.adaptorDataSource.adaptorDataSourceID == adsID)
                    {
                        // Attribute profiles are written before attribute values, although the
                        // parameter list names the attribute mapping first, because each value row
                        // needs its profile's key read back in this section.
                        cmd = new SqlCommand();
                        cmd.Connection = connection;
                        if (mssqlServer.writeDataWithTransactions) cmd.Transaction = transaction;

                        // lc keeps the line's position in the full list, while cc numbers the
                        // profiles within one line.
                        int lc = 0; // Line count
                        int cc = 0; // Count

                        foreach (ESDRecordSupplierInvoiceLine line in esRecordSupplierInvoice.lines)
                        {
                            lc++; // Increment count
                            // cc restarts for every line, so profile numbers are local to their
                            // line. A line at position 2 with two profiles writes lineNumber 2
                            // with attributeProfileLineNumber 1, then lineNumber 2 with
                            // attributeProfileLineNumber 2.
                            cc = 0; // Count

                            // A line without profiles writes nothing here but has still advanced
                            // lc, so later lines keep their full-list positions.
                            foreach (ESDRecordInvoiceLineAttributeProfile profile in line.attributes)
                            {
                                cc++; // Increment count

                                queryStr = supplierInvoiceImportLineAttributeProfile.builtDataQuery;

                                // SUPPLIER INVOICE LINE ATTRIBUTE PROFILES
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineAttributeProfile.exportFieldMap, "keySupplierInvoiceID", esRecordSupplierInvoice.keySupplierInvoiceID, preparedStatements, ref queryStr);
                                // As with taxes, the parent line key is line.internalID as the
                                // lines or text section left it.
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineAttributeProfile.exportFieldMap, "keySupplierInvoiceLineID", line.internalID, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineAttributeProfile.exportFieldMap, "keyAttributeProfileID", profile.keyAttributeProfileID, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineAttributeProfile.exportFieldMap, "profileCode", profile.profileCode, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineAttributeProfile.exportFieldMap, "profileName", profile.profileName, preparedStatements, ref queryStr);
                                // cc is the 1-based position of the profile within its line; the
                                // attribute section writes the same number on every value of this
                                // profile.
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineAttributeProfile.exportFieldMap, "attributeProfileLineNumber", cc, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineAttributeProfile.exportFieldMap, "internalID", profile.internalID, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportLineAttributeProfile.exportFieldMap, "lineNumber", lc, preparedStatements, ref queryStr);
                                
                                // Log Query
                                Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Invoice", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, queryStr, DATA_SOURCE_INTERNAL_NAME);

                                cmd.CommandText = queryStr;
                                cmd.Prepare();
                                rows = cmd.ExecuteNonQuery();
                                cmd.Parameters.Clear();
                                if (rows == 1)
                                {
                                    // Check if a select for the insert id of the record is set and it is being used for the record id
                                    if (!String.IsNullOrWhiteSpace(supplierInvoiceImportLineAttributeProfile.buildDataQuerySelectRecordIDQuery))
                                    {
                                        // Log Query
                                        Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Invoice", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, supplierInvoiceImportLineAttributeProfile.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);

                                        cmd.CommandText = supplierInvoiceImportLineAttributeProfile.buildDataQuerySelectRecordIDQuery;
                                        cmd.Prepare();
                                        sqlReader = cmd.ExecuteReader();
                                        if (sqlReader.Read())
                                        {
                                            // The profile's internalID receives its database key.
                                            // The attribute section passes profile.internalID as
                                            // keySupplierInvoiceLineAttributeProfileID, so that
                                            // link depends on this section running first.
                                            profile.internalID = sqlReader[0].ToString();
                                        }
                                        sqlReader.Close();
                                    }
                                }
                                else
                                {
                                    continueWithProcess = false;
                                }

                            }
                        }
                    }

                    // RECORD LINES ATTRIBUTES
                    if (continueWithProcess
                        && supplierInvoiceImportLineAttribute != null
                        && supplierInvoiceImportLineAttribute.adaptorDataSource != null
                        && supplierInvoiceImportLineAttribute.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER
                        && supplierInvoiceImportLineAttribute.adaptorDataSource.adaptorDataSourceID == adsID)
                    {
                        // Attribute values are nested three deep: lines, then each line's
                        // profiles, then each profile's values. One row is inserted for each
                        // value.
                        cmd = new SqlCommand();
                        cmd.Connection = connection;
                        if (mssqlServer.writeDataWithTransactions) cmd.Transaction = transaction;

                        int lc = 0; // Line count
                        int cc = 0; // Count

                        foreach (ESDRecordSupplierInvoiceLine line in esRecordSupplierInvoice.lines)
                        {
                            lc++; // Increment count
                            // cc is reset and advanced exactly as in the profile section, so a
                            // value's attributeProfileLineNumber equals the number its profile was
                            // written with.
                            cc = 0; // Count

                            foreach (ESDRecordInvoiceLineAttributeProfile profile in line.attributes)
                            {
                                cc++; // Increment count

                                // cc counts profiles, not values, so every value of one profile
                                // carries the same attributeProfileLineNumber. A first profile
                                // holding colour and size writes two rows, both numbered 1. A
                                // profile with no values writes nothing here.
                                foreach (ESDRecordInvoiceLineAttribute attribute in profile.values)
                                {
                                    queryStr = supplierInvoiceImportLineAttribute.builtDataQuery;

                                    // SUPPLIER INVOICE LINE ATTRIBUTES
                                    setInsertPrepareStatementField(cmd, supplierInvoiceImportLineAttribute.exportFieldMap, "keySupplierInvoiceID", esRecordSupplierInvoice.keySupplierInvoiceID, preparedStatements, ref queryStr);
                                    // Each value row carries three parent keys: the header key,
                                    // the line key here and the profile key below, each taken from
                                    // what the earlier sections left on the record.
                                    setInsertPrepareStatementField(cmd, supplierInvoiceImportLineAttribute.exportFieldMap, "keySupplierInvoiceLineID", line.internalID, preparedStatements, ref queryStr);
                                    setInsertPrepareStatementField(cmd, supplierInvoiceImportLineAttribute.exportFieldMap, "keyAttributeProfileID", profile.keyAttributeProfileID, preparedStatements, ref queryStr);
                                    // profile.internalID is the key read back by the profile
                                    // section. If that section was skipped because its mapping was
                                    // missing or pointed at another data source, this is the
                                    // profile's incoming internalID.
                                    setInsertPrepareStatementField(cmd, supplierInvoiceImportLineAttribute.exportFieldMap, "keySupplierInvoiceLineAttributeProfileID", profile.internalID, preparedStatements, ref queryStr);
                                    setInsertPrepareStatementField(cmd, supplierInvoiceImportLineAttribute.exportFieldMap, "keyAttributeID", attribute.keyAttributeID, preparedStatements, ref queryStr);
                                    setInsertPrepareStatementField(cmd, supplierInvoiceImportLineAttribute.exportFieldMap, "attributeCode", attribute.attributeCode, preparedStatements, ref queryStr);
                                    setInsertPrepareStatementField(cmd, supplierInvoiceImportLineAttribute.exportFieldMap, "attributeName", attribute.attributeName, preparedStatements, ref queryStr);
                                    setInsertPrepareStatementField(cmd, supplierInvoiceImportLineAttribute.exportFieldMap, "attributeValue", attribute.attributeValue, preparedStatements, ref queryStr);
                                    setInsertPrepareStatementField(cmd, supplierInvoiceImportLineAttribute.exportFieldMap, "attributeProfileLineNumber", cc, preparedStatements, ref queryStr);
                                    setInsertPrepareStatementField(cmd, supplierInvoiceImportLineAttribute.exportFieldMap, "internalID", attribute.internalID, preparedStatements, ref queryStr);
                                    setInsertPrepareStatementField(cmd, supplierInvoiceImportLineAttribute.exportFieldMap, "lineNumber", lc, preparedStatements, ref queryStr);
                                    
                                    // Log Query
                                    Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Invoice", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, queryStr, DATA_SOURCE_INTERNAL_NAME);

                                    cmd.CommandText = queryStr;
                                    cmd.Prepare();
                                    rows = cmd.ExecuteNonQuery();
                                    cmd.Parameters.Clear();
                                    if (rows == 1)
                                    {
                                        // Check if a select for the insert id of the record is set and it is being used for the record id
                                        if (!String.IsNullOrWhiteSpace(supplierInvoiceImportLineAttribute.buildDataQuerySelectRecordIDQuery))
                                        {
                                            // Log Query
                                            Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Invoice", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, supplierInvoiceImportLineAttribute.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);

                                            cmd.CommandText = supplierInvoiceImportLineAttribute.buildDataQuerySelectRecordIDQuery;
                                            cmd.Prepare();
                                            sqlReader = cmd.ExecuteReader();
                                            if (sqlReader.Read())
                                            {
                                                // The value's read-back key is stored on its
                                                // attribute entry in the record.
                                                attribute.internalID = sqlReader[0].ToString();
                                            }
                                            sqlReader.Close();
                                        }
                                    }
                                    else
                                    {
                                        continueWithProcess = false;
                                    }
                                }
                            }
                        }
                    }
                    
                    // RECORD SURCHARGES
                    if (continueWithProcess
                        && supplierInvoiceImportSurcharge != null
                        && supplierInvoiceImportSurcharge.adaptorDataSource != null
                        && supplierInvoiceImportSurcharge.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER
                        && supplierInvoiceImportSurcharge.adaptorDataSource.adaptorDataSourceID == adsID)
                    {
                        // Surcharges are top-level children of the invoice. They are written after
                        // all line-level rows, one row for each entry in surcharges.
                        cmd = new SqlCommand();
                        cmd.Connection = connection;
                        if (mssqlServer.writeDataWithTransactions) cmd.Transaction = transaction;

                        // Here lc numbers surcharges rather than lines: the first surcharge is 1,
                        // the second is 2, and so on.
                        int lc = 0; // Line count

                        // An empty surcharges collection writes no rows and leaves
                        // continueWithProcess unchanged, so the following sections still run.
                        foreach (ESDRecordInvoiceSurcharge surcharge in esRecordSupplierInvoice.surcharges)
                        {
                            lc++; // Increment count

                            queryStr = supplierInvoiceImportSurcharge.builtDataQuery;

                            // SUPPLIER INVOICE SURCHARGE
                            setInsertPrepareStatementField(cmd, supplierInvoiceImportSurcharge.exportFieldMap, "keySupplierInvoiceID", esRecordSupplierInvoice.keySupplierInvoiceID, preparedStatements, ref queryStr);
                            setInsertPrepareStatementField(cmd, supplierInvoiceImportSurcharge.exportFieldMap, "keySurchargeID", surcharge.keySurchargeID, preparedStatements, ref queryStr);
                            setInsertPrepareStatementField(cmd, supplierInvoiceImportSurcharge.exportFieldMap, "surchargeCode", surcharge.surchargeCode, preparedStatements, ref queryStr);
                            setInsertPrepareStatementField(cmd, supplierInvoiceImportSurcharge.exportFieldMap, "surchargeLabel", surcharge.surchargeLabel, preparedStatements, ref queryStr);
                            setInsertPrepareStatementField(cmd, supplierInvoiceImportSurcharge.exportFieldMap, "surchargeDescription", surcharge.surchargeDescription, preparedStatements, ref queryStr);
                            setInsertPrepareStatementField(cmd, supplierInvoiceImportSurcharge.exportFieldMap, "language", surcharge.language, preparedStatements, ref queryStr);
                            setInsertPrepareStatementField(cmd, supplierInvoiceImportSurcharge.exportFieldMap, "priceExTax", surcharge.priceExTax, preparedStatements, ref queryStr);
                            setInsertPrepareStatementField(cmd, supplierInvoiceImportSurcharge.exportFieldMap, "priceIncTax", surcharge.priceIncTax, preparedStatements, ref queryStr);
                            setInsertPrepareStatementField(cmd, supplierInvoiceImportSurcharge.exportFieldMap, "priceTax", surcharge.priceTax, preparedStatements, ref queryStr);
                            setInsertPrepareStatementField(cmd, supplierInvoiceImportSurcharge.exportFieldMap, "priceUndiscountedExTax", surcharge.priceUndiscountedExTax, preparedStatements, ref queryStr);
                            setInsertPrepareStatementField(cmd, supplierInvoiceImportSurcharge.exportFieldMap, "priceUndiscountedIncTax", surcharge.priceUndiscountedIncTax, preparedStatements, ref queryStr);
                            setInsertPrepareStatementField(cmd, supplierInvoiceImportSurcharge.exportFieldMap, "priceUndiscountedTax", surcharge.priceUndiscountedTax, preparedStatements, ref queryStr);
                            // surchargeLineNumber is the 1-based position that the surcharge tax
                            // section reproduces for this surcharge's taxes.
                            setInsertPrepareStatementField(cmd, supplierInvoiceImportSurcharge.exportFieldMap, "surchargeLineNumber", lc, preparedStatements, ref queryStr);
                            setInsertPrepareStatementField(cmd, supplierInvoiceImportSurcharge.exportFieldMap, "internalID", surcharge.internalID, preparedStatements, ref queryStr);
                            
                            // Log Query
                            Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Invoice", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, queryStr, DATA_SOURCE_INTERNAL_NAME);

                            cmd.CommandText = queryStr;
                            cmd.Prepare();
                            rows = cmd.ExecuteNonQuery();
                            cmd.Parameters.Clear();
                            if (rows == 1)
                            {
                                // Check if a select for the insert id of the record is set and it is being used for the record id
                                if (!String.IsNullOrWhiteSpace(supplierInvoiceImportSurcharge.buildDataQuerySelectRecordIDQuery))
                                {
                                    // Log Query
                                    Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Invoice", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, supplierInvoiceImportSurcharge.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);

                                    cmd.CommandText = supplierInvoiceImportSurcharge.buildDataQuerySelectRecordIDQuery;
                                    cmd.Prepare();
                                    sqlReader = cmd.ExecuteReader();
                                    cmd.Parameters.Clear();
                                    if (sqlReader.Read())
                                    {
                                        // The surcharge's internalID is replaced by its database
                                        // key, which the surcharge tax section passes as
                                        // keySupplierInvoiceSurchargeID.
                                        surcharge.internalID = sqlReader[0].ToString();
                                    }
                                    sqlReader.Close();
                                }
                            }
                            else
                            {
                                continueWithProcess = false;
                            }
                        }
                    }
                    
                    // RECORD SURCHARGES TAX
                    if (continueWithProcess
                        && supplierInvoiceImportSurchargeTax != null
                        && supplierInvoiceImportSurchargeTax.adaptorDataSource != null
                        && supplierInvoiceImportSurchargeTax.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER
                        && supplierInvoiceImportSurchargeTax.adaptorDataSource.adaptorDataSourceID == adsID)
                    {
                        // Surcharge taxes run after the surcharges, so the parent key is already
                        // on each surcharge when its taxes are written.
                        cmd = new SqlCommand();
                        cmd.Connection = connection;
                        if (mssqlServer.writeDataWithTransactions) cmd.Transaction = transaction;

                        // sc counts surcharges in the same order as the surcharge section's lc, so
                        // a tax's surchargeLineNumber matches its surcharge's row. Two taxes on
                        // the second surcharge both write surchargeLineNumber 2.
                        int sc = 0; // Surcharge count

                        foreach (ESDRecordInvoiceSurcharge surcharge in esRecordSupplierInvoice.surcharges)
                        {
                            sc++; // Increment count

                            // Surcharge taxes use the same tax entry type as line taxes. A
                            // surcharge with no taxes writes nothing here.
                            foreach (ESDRecordInvoiceLineTax tax in surcharge.taxes)
                            {
                                queryStr = supplierInvoiceImportSurchargeTax.builtDataQuery;

                                // SUPPLIER INVOICE SURCHARGE TAXES
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportSurchargeTax.exportFieldMap, "keySupplierInvoiceID", esRecordSupplierInvoice.keySupplierInvoiceID, preparedStatements, ref queryStr);
                                // surcharge.internalID is the read-back key when the surcharge
                                // section ran with a record-ID select, otherwise the value the
                                // surcharge arrived with.
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportSurchargeTax.exportFieldMap, "keySupplierInvoiceSurchargeID", surcharge.internalID, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportSurchargeTax.exportFieldMap, "keyTaxcodeID", tax.keyTaxcodeID, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportSurchargeTax.exportFieldMap, "taxcode", tax.taxcode, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportSurchargeTax.exportFieldMap, "taxcodeLabel", tax.taxcodeLabel, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportSurchargeTax.exportFieldMap, "taxRate", tax.taxRate, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportSurchargeTax.exportFieldMap, "language", tax.language, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportSurchargeTax.exportFieldMap, "quantity", tax.quantity, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportSurchargeTax.exportFieldMap, "priceTax", tax.priceTax, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportSurchargeTax.exportFieldMap, "priceTotalTax", tax.priceTotalTax, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportSurchargeTax.exportFieldMap, "internalID", tax.internalID, preparedStatements, ref queryStr);
                                setInsertPrepareStatementField(cmd, supplierInvoiceImportSurchargeTax.exportFieldMap, "surchargeLineNumber", sc, preparedStatements, ref queryStr);
                                
                                // Log Query
                                Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Invoice", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, queryStr, DATA_SOURCE_INTERNAL_NAME);

                                cmd.CommandText = queryStr;
                                cmd.Prepare();
                                rows = cmd.ExecuteNonQuery();
                                cmd.Parameters.Clear();
                                if (rows == 1)
                                {
                                    // Check if a select for the insert id of the record is set and it is being used for the record id
                                    if (!String.IsNullOrWhiteSpace(supplierInvoiceImportSurchargeTax.buildDataQuerySelectRecordIDQuery))
                                    {
                                        // Log Query
                                        Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Invoice", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, supplierInvoiceImportSurchargeTax.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);

                                        cmd.CommandText = supplierInvoiceImportSurchargeTax.buildDataQuerySelectRecordIDQuery;
                                        cmd.Prepare();
                                        sqlReader = cmd.ExecuteReader();
                                        if (sqlReader.Read())
                                        {
                                            // The read-back key is stored on the surcharge's tax
                                            // entry in the record.
                                            tax.internalID = sqlReader[0].ToString();
                                        }
                                        sqlReader.Close();
                                    }
                                }
                                else
                                {
                                    continueWithProcess = false;
                                }
                            }
                        }
                    }

                    // RECORD PAYMENTS
                    if (continueWithProcess
                        && supplierInvoiceImportPayment != null
                        && supplierInvoiceImportPayment.adaptorDataSource != null
                        && supplierInvoiceImportPayment.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER
                        && supplierInvoiceImportPayment.adaptorDataSource.adaptorDataSourceID == adsID)
                    {
                        // Payments are the last section, one row for each entry in payments. As
                        // with every child section, they are skipped unless the payment mapping
                        // targets the header's data source.
                        cmd = new SqlCommand();
                        cmd.Connection = connection;
                        if (mssqlServer.writeDataWithTransactions) cmd.Transaction = transaction;

                        int lc = 0; // Line count

                        foreach (ESDRecordInvoicePayment payment in esRecordSupplierInvoice.payments)
                        {
                            lc++; // Increment count

                            queryStr = supplierInvoiceImportPayment.builtDataQuery;

                            // SUPPLIER INVOICE PAYMENT
                            setInsertPrepareStatementField(cmd, supplierInvoiceImportPayment.exportFieldMap, "keySupplierInvoiceID", esRecordSupplierInvoice.keySupplierInvoiceID, preparedStatements, ref queryStr);
                            setInsertPrepareStatementField(cmd, supplierInvoiceImportPayment.exportFieldMap, "paymentMethod", payment.paymentMethod, preparedStatements, ref queryStr);
                            setInsertPrepareStatementField(cmd, supplierInvoiceImportPayment.exportFieldMap, "paymentAmount", payment.paymentAmount, preparedStatements, ref queryStr);
                            setInsertPrepareStatementField(cmd, supplierInvoiceImportPayment.exportFieldMap, "paymentReceipt", payment.paymentReceipt, preparedStatements, ref queryStr);
                            setInsertPrepareStatementField(cmd, supplierInvoiceImportPayment.exportFieldMap, "paymentProprietaryCode", payment.paymentProprietaryCode, preparedStatements, ref queryStr);
                            // As with the other children, the entry's incoming internalID is
                            // written with the row and may then be replaced by the read-back key.
                            setInsertPrepareStatementField(cmd, supplierInvoiceImportPayment.exportFieldMap, "internalID", payment.internalID, preparedStatements, ref queryStr);
                            
                            // Log Query
                            Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Invoice", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, queryStr, DATA_SOURCE_INTERNAL_NAME);

                            cmd.CommandText = queryStr;
                            cmd.Prepare();
                            rows = cmd.ExecuteNonQuery();
                            cmd.Parameters.Clear();
                            if (rows == 1)
                            {
                                // Check if a select for the insert id of the record is set and it is being used for the record id
                                if (!String.IsNullOrWhiteSpace(supplierInvoiceImportPayment.buildDataQuerySelectRecordIDQuery))
                                {
                                    // Log Query
                                    Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Invoice", WebResultConstants.DATA_SOURCE_IMPORT_LOG_DATA_SOURCE_CREATED_CONTENT, supplierInvoiceImportPayment.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);

                                    cmd.CommandText = supplierInvoiceImportPayment.buildDataQuerySelectRecordIDQuery;
                                    cmd.Prepare();
                                    sqlReader = cmd.ExecuteReader();
                                    cmd.Parameters.Clear();
                                    if (sqlReader.Read())
                                    {
                                        // The read-back key is stored on the payment entry in the
                                        // record.
                                        payment.internalID = sqlReader[0].ToString();
                                    }
                                    sqlReader.Close();
                                }
                            }
                            else
                            {
                                continueWithProcess = false;
                            }

                        }
                    }

                    

                    // Check process was successful all the way through
                    if (continueWithProcess)
                    {
                        // Reached only when no exception was thrown, so the flag is the last
                        // remaining check. An invoice with no lines, surcharges or payments and a
                        // successful header insert counts as success, and sections skipped for a
                        // missing or foreign mapping do not count against it.
                        mainProcessSucceeded = true;
                    }

                } // END SQL LOOPS
                catch (Exception e)
                {
                    // The message combines the exception text with the query text current when it
                    // was thrown, so a failure shows which template or statement was being worked
                    // on. Here the text returned by setDataImportMessage becomes the document's
                    // message, while the logging calls elsewhere discard it.
                    returnDoc.message = Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Invoice", 3, e.Message + " Query: " + queryStr, DATA_SOURCE_INTERNAL_NAME);
                    // Every insert-time exception is reported with this status, whatever its
                    // cause. mainProcessSucceeded is still false at this point, so the rollback
                    // below runs.
                    returnDoc.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                }

                // Process Transaction
                if (mssqlServer.writeDataWithTransactions)
                {
                    // Commit or rollback happens after the inner try has finished either way, so
                    // an insert exception still leads to a rollback rather than leaving the
                    // transaction open.
                    if (mainProcessSucceeded)
                    {
                        // Committing only when every section succeeded makes the import
                        // all-or-nothing under transactions. An exception from Commit goes to the
                        // outer catch, which resets mainProcessSucceeded so the result is not
                        // reported as a success.
                        transaction.Commit();
                    }
                    else
                    {
                        // The rollback also covers the silent failure path, where an insert
                        // affected a row count other than one without raising an exception.
                        transaction.Rollback();
                    }
                }

                // The connection is closed only after the transaction has finished, because commit
                // and rollback both need it open.
                connection.Close();
            }
            catch (Exception ex)
            {
                // Outer failures cover connecting, beginning the transaction and committing or
                // rolling back. Only the exception text is used, with no query text, because these
                // steps are not tied to one query.
                returnDoc.message = Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Invoice", 102, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                returnDoc.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                // Forcing false here matters when Commit throws after mainProcessSucceeded was
                // already set true; without this line, the check below would replace the error
                // status with success.
                mainProcessSucceeded = false;
            }

            // Success is the only status set after the try blocks. Otherwise the document keeps
            // the status set by a catch, or the initial unknown-error status when a row-count test
            // failed without an exception.
            if (mainProcessSucceeded)
            {
                // On success the message is left as the start message built at the beginning; only
                // the status changes.
                returnDoc.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            // The caller receives the status and message here. The keys read back during the
            // import are written into esRecordSupplierInvoice and its child entries, not into the
            // returned document.
            return returnDoc;
        }


    }
}
