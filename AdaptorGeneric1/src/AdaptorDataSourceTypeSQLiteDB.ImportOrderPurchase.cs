/*
 * Writes one purchase order and its child records into a SQLite database, driven by ten mappings.
 * Each mapping supplies an insert query, a field map and an optional query that reads back the new
 * row's ID. The header goes first, then lines, text lines, line taxes, deliveries, attribute
 * profiles, attributes, surcharges, surcharge taxes and payments, because each ID read back is
 * stored on the in-memory record and copied into later children's parent-key fields. A section
 * runs only while every earlier insert changed exactly one row, and only if its mapping uses the
 * header's data source. The returned document reports success only when all of that held.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;

using EcommerceStandardsDocuments;
using ConnectorLibrary;

namespace AdaptorGeneric1
{
    partial class AdaptorDataSourceTypeSQLiteDB
    {
        //*************************************************************************
        /// <summary>
        /// Import Order Purchase into a SQLite database
        /// </summary>
        /// <param name="adaptor">The instance of the adaptor</param>
        /// <param name="esRecordPurchasesOrder">eCommerce Standard purchase order record to import</param>
        /// <param name="orderPurchaseImport">Order Purchase Import configuration to use (database table)</param>
        /// <param name="orderPurchaseImportLine">Order Purchase Line Import configuration to use (database table)</param>
        /// <param name="orderPurchaseImportLineText">Order Purchase Line Text Import configuration to use (database table)</param>
        /// <param name="orderPurchaseImportLineTax">Order Purchase Line Tax Import configuration to use (database table)</param>
        /// <param name="orderPurchaseImportLineAttribute">Order Purchase Line Attribute Import configuration to use (database table)</param>
        /// <param name="orderPurchaseImportLineAttributeProfile">Order Purchase Line Attribute Profile Import configuration to use (database table)</param>
        /// <param name="orderPurchaseImportPayment">Order Purchase Payment Import configuration to use (database table)</param>
        /// <param name="orderPurchaseImportProductDelivery">Order Purchase Product Delivery Import configuration to use (database table)</param>
        /// <param name="orderPurchaseImportSurcharge">Order Purchase Surcharge Import configuration to use (database table)</param>
        /// <param name="orderPurchaseImportSurchargeTax">Order Purchase Surcharge Tax Import configuration to use (database table)</param>
        /// <returns>import document details</returns>
        //*************************************************************************
        public static ESDocument importOrderPurchase(AdaptorGeneric1 adaptor, ESDRecordOrderPurchase esRecordPurchasesOrder, AdaptorDataMapping orderPurchaseImport, AdaptorDataMapping orderPurchaseImportLine, AdaptorDataMapping orderPurchaseImportLineText, AdaptorDataMapping orderPurchaseImportLineTax, AdaptorDataMapping orderPurchaseImportLineAttribute, AdaptorDataMapping orderPurchaseImportLineAttributeProfile, AdaptorDataMapping orderPurchaseImportPayment, AdaptorDataMapping orderPurchaseImportProductDelivery, AdaptorDataMapping orderPurchaseImportSurcharge, AdaptorDataMapping orderPurchaseImportSurchargeTax)
        {
            // The document starts as RESULT_ERROR_UNKNOWN, carrying the message built for code
            // 105. The status changes to success at the end only when dbInsertSuccess is true, and
            // the message changes only when an exception is caught. So a run in which some insert
            // changes other than one row returns this initial status and message unchanged.
            ESDocument esDocument = new ESDocument(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", 105, "", DATA_SOURCE_INTERNAL_NAME));
            // Becomes true only at the very end of the inner try, after every section that ran
            // kept addNext true. It decides both commit versus rollback and the final success
            // status.
            bool dbInsertSuccess = false;
            // Gate for the rest of the import. Any insert whose affected-row count is not exactly
            // 1 sets it false, and each later section tests it before starting. A section already
            // in progress keeps looping over its remaining records, because the flag is only
            // tested at section entry.
            bool addNext = true;

            // The outer try covers the cast to AdaptorDataSourceSQLiteDB, opening the connection,
            // and the commit or rollback, which are reported with code 102. Failures during the
            // inserts themselves are caught by the inner try and reported with code 3.
            try
            {
                //Prepare build purchase order SQL
                AdaptorDataSourceSQLiteDB sqliteDataSource = (AdaptorDataSourceSQLiteDB)orderPurchaseImport.adaptorDataSource;

                // Every child mapping must match this header data source ID. A child mapping bound
                // to another data source is skipped rather than written through this connection,
                // so all rows of the order land in one database and, when enabled, in one
                // transaction.
                int adaptorDataSourceID = orderPurchaseImport.adaptorDataSource.adaptorDataSourceID;

                // Each section creates one command and reuses it for every record in that section.
                // The command's CommandText switches back and forth between the insert query and
                // the ID read-back query.
                SQLiteCommand sqlInsertStatement = null;
                // Holds the reader for the latest ID read-back. Each reader is closed before its
                // command is reused for the next insert.
                SQLiteDataReader sqlSelectReader = null;

                // Both flags are copied from the data source once. writeDataWithTransactions
                // decides whether each section's command is enlisted in the shared transaction.
                // writeDataWithPreparedStatements is passed unchanged to
                // setOrderedInsertPrepareStatementField for every record of every section.
                bool writeDataWithTransactions = sqliteDataSource.writeDataWithTransactions;
                bool writeDataWithPreparedStatements = sqliteDataSource.writeDataWithPreparedStatements;

                // The connection string comes from getDatabaseConnectionString applied to the data
                // source's file path. This one connection serves the header and all nine child
                // sections.
                SQLiteConnection con = new SQLiteConnection(getDatabaseConnectionString(sqliteDataSource.dataSourceFilePath));
                // Opened before any transaction is begun. An exception here skips the inner try
                // entirely and is reported by the outer catch with code 102, leaving
                // dbInsertSuccess false.
                con.Open();

                // Stays null when transactions are disabled. In that case each insert commits on
                // its own under SQLite's autocommit behaviour, so rows written before a failing
                // insert remain in the database.
                SQLiteTransaction transaction = null;

                // Reads the data source's flag directly; it holds the same value as the local copy
                // taken above. The same condition later decides whether commit or rollback is
                // attempted.
                if (sqliteDataSource.writeDataWithTransactions)
                {
                    // Begun once for the whole order. With transactions enabled, the header and
                    // every child row are committed or rolled back together after the inserts.
                    transaction = con.BeginTransaction();
                }

                // Declared outside the inner try so that the catch can append the query text being
                // built or run when the exception occurred. It is reassigned from the mapping's
                // builtDataQuery for every record.
                string buildDataQuery = "";
                
                // Any exception from building parameters, preparing or executing a query lands in
                // the catch below. dbInsertSuccess then stays false, which leads to a rollback
                // when transactions are enabled.
                try
                {
                    //Insert Order Purchase
                    sqlInsertStatement = new SQLiteCommand();
                    // Every section binds its fresh command to the one open connection, so all
                    // statements of the order share it.
                    sqlInsertStatement.Connection = con;

                    // When transactions are off the command is not enlisted, and each statement it
                    // runs is committed as soon as it returns.
                    if (writeDataWithTransactions)
                    {
                        //Add the connection to the transaction objects
                        sqlInsertStatement.Transaction = transaction;
                    }
                    
                    // builtDataQuery is the mapping's base query text. It is copied into
                    // buildDataQuery because setOrderedInsertPrepareStatementField takes the local
                    // by ref and may replace it, which leaves the mapping's own string untouched
                    // for the next record.
                    buildDataQuery = orderPurchaseImport.builtDataQuery;

                    // Each entry pairs the integer getFieldMappingPos returns for a field name in
                    // exportFieldMap with a DataMappingImportField holding that name and value.
                    // Every header field below is added unconditionally, whether or not the
                    // mapping's query uses it.
                    List<KeyValuePair<int, DataMappingImportField>> paramList = new List<KeyValuePair<int, DataMappingImportField>>();

                    // The header's internalID is written as given. The database key produced by
                    // this insert is captured later into keyPurchaseOrderID by the read-back
                    // query, not into internalID.
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "internalID"), new DataMappingImportField("internalID", esRecordPurchasesOrder.internalID)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "purchaseOrderCode"), new DataMappingImportField("purchaseOrderCode", esRecordPurchasesOrder.purchaseOrderCode)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "purchaseOrderNumber"), new DataMappingImportField("purchaseOrderNumber", esRecordPurchasesOrder.purchaseOrderNumber)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "keySupplierAccountID"), new DataMappingImportField("keySupplierAccountID", esRecordPurchasesOrder.keySupplierAccountID)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "supplierAccountCode"), new DataMappingImportField("supplierAccountCode", esRecordPurchasesOrder.supplierAccountCode)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "supplierAccountName"), new DataMappingImportField("supplierAccountName", esRecordPurchasesOrder.supplierAccountName)));
                    // Dates and other values are passed in the record's own types. No conversion
                    // or formatting is done here before they reach DataMappingImportField.
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "sentDate"), new DataMappingImportField("sentDate", esRecordPurchasesOrder.sentDate)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "processedDate"), new DataMappingImportField("processedDate", esRecordPurchasesOrder.processedDate)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "dispatchedDate"), new DataMappingImportField("dispatchedDate", esRecordPurchasesOrder.dispatchedDate)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "receivedDate"), new DataMappingImportField("receivedDate", esRecordPurchasesOrder.receivedDate)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "modifiedDate"), new DataMappingImportField("modifiedDate", esRecordPurchasesOrder.modifiedDate)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "createdDate"), new DataMappingImportField("createdDate", esRecordPurchasesOrder.createdDate)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "eCommerceUserID"), new DataMappingImportField("eCommerceUserID", esRecordPurchasesOrder.eCommerceUserID)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "eCommerceUserName"), new DataMappingImportField("eCommerceUserName", esRecordPurchasesOrder.eCommerceUserName)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "eCommerceSystemID"), new DataMappingImportField("eCommerceSystemID", esRecordPurchasesOrder.eCommerceSystemID)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "keyPurchaserID"), new DataMappingImportField("keyPurchaserID", esRecordPurchasesOrder.keyPurchaserID)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "purchaserCode"), new DataMappingImportField("purchaserCode", esRecordPurchasesOrder.purchaserCode)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "purchaserName"), new DataMappingImportField("purchaserName", esRecordPurchasesOrder.purchaserName)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "purchaserIndividual"), new DataMappingImportField("purchaserIndividual", esRecordPurchasesOrder.purchaserIndividual)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "supplierEntity"), new DataMappingImportField("supplierEntity", esRecordPurchasesOrder.supplierEntity)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "supplierPersonName"), new DataMappingImportField("supplierPersonName", esRecordPurchasesOrder.supplierPersonName)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "supplierOrgName"), new DataMappingImportField("supplierOrgName", esRecordPurchasesOrder.supplierOrgName)));
                    // The three supplier authority arrays are stored one element deep: only index
                    // 0 is written, and an empty array becomes "". For example, numbers
                    // ["A1","B2"] store "A1" and drop "B2". A null array throws on Length and ends
                    // the import in the inner catch.
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "supplierAuthorityNumbers"), new DataMappingImportField("supplierAuthorityNumbers", (esRecordPurchasesOrder.supplierAuthorityNumbers.Length > 0 ? esRecordPurchasesOrder.supplierAuthorityNumbers[0] : ""))));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "supplierAuthorityNumberLabels"), new DataMappingImportField("supplierAuthorityNumberLabels", (esRecordPurchasesOrder.supplierAuthorityNumberLabels.Length > 0 ? esRecordPurchasesOrder.supplierAuthorityNumberLabels[0] : ""))));
                    // The types array's first element is converted with ToString, so it is stored
                    // as its string form. The other two arrays give their first element directly.
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "supplierAuthorityNumberTypes"), new DataMappingImportField("supplierAuthorityNumberTypes", (esRecordPurchasesOrder.supplierAuthorityNumberTypes.Length > 0 ? esRecordPurchasesOrder.supplierAuthorityNumberTypes[0].ToString() : ""))));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "currencyISOCode"), new DataMappingImportField("currencyISOCode", esRecordPurchasesOrder.currencyISOCode)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "paymentStatus"), new DataMappingImportField("paymentStatus", esRecordPurchasesOrder.paymentStatus)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "paymentMethod"), new DataMappingImportField("paymentMethod", esRecordPurchasesOrder.paymentMethod)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "paymentProprietaryCode"), new DataMappingImportField("paymentProprietaryCode", esRecordPurchasesOrder.paymentProprietaryCode)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "paymentReceipt"), new DataMappingImportField("paymentReceipt", esRecordPurchasesOrder.paymentReceipt)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "paymentAmount"), new DataMappingImportField("paymentAmount", esRecordPurchasesOrder.paymentAmount)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "salesOrderNumber"), new DataMappingImportField("salesOrderNumber", esRecordPurchasesOrder.salesOrderNumber)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "purchaserSystemID"), new DataMappingImportField("purchaserSystemID", esRecordPurchasesOrder.purchaserSystemID)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "purchaserSystemName"), new DataMappingImportField("purchaserSystemName", esRecordPurchasesOrder.purchaserSystemName)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "purchaserSystemCode"), new DataMappingImportField("purchaserSystemCode", esRecordPurchasesOrder.purchaserSystemCode)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "sellerSystemID"), new DataMappingImportField("sellerSystemID", esRecordPurchasesOrder.sellerSystemID)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "sellerSystemName"), new DataMappingImportField("sellerSystemName", esRecordPurchasesOrder.sellerSystemName)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "sellerSystemCode"), new DataMappingImportField("sellerSystemCode", esRecordPurchasesOrder.sellerSystemCode)));
                    // invoiceNumbers follows the same first-element-or-empty rule, so an order
                    // with several invoice numbers keeps only the first in the header row.
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "invoiceNumbers"), new DataMappingImportField("invoiceNumbers", (esRecordPurchasesOrder.invoiceNumbers.Length > 0 ? esRecordPurchasesOrder.invoiceNumbers[0] : ""))));
                    //Delivery Details
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "deliveryDescription"), new DataMappingImportField("deliveryDescription", esRecordPurchasesOrder.deliveryDescription)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "deliveryContact"), new DataMappingImportField("deliveryContact", esRecordPurchasesOrder.deliveryContact)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "deliveryOrgName"), new DataMappingImportField("deliveryOrgName", esRecordPurchasesOrder.deliveryOrgName)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "deliveryEmail"), new DataMappingImportField("deliveryEmail", esRecordPurchasesOrder.deliveryEmail)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "deliveryPhone"), new DataMappingImportField("deliveryPhone", esRecordPurchasesOrder.deliveryPhone)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "deliveryFax"), new DataMappingImportField("deliveryFax", esRecordPurchasesOrder.deliveryFax)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "deliveryAddress1"), new DataMappingImportField("deliveryAddress1", esRecordPurchasesOrder.deliveryAddress1)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "deliveryAddress2"), new DataMappingImportField("deliveryAddress2", esRecordPurchasesOrder.deliveryAddress2)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "deliveryAddress3"), new DataMappingImportField("deliveryAddress3", esRecordPurchasesOrder.deliveryAddress3)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "deliveryPostcode"), new DataMappingImportField("deliveryPostcode", esRecordPurchasesOrder.deliveryPostcode)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "deliveryRegionName"), new DataMappingImportField("deliveryRegionName", esRecordPurchasesOrder.deliveryRegionName)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "deliveryCountryName"), new DataMappingImportField("deliveryCountryName", esRecordPurchasesOrder.deliveryCountryName)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "deliveryCountryCodeISO2"), new DataMappingImportField("deliveryCountryCodeISO2", esRecordPurchasesOrder.deliveryCountryCodeISO2)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "deliveryCountryCodeISO3"), new DataMappingImportField("deliveryCountryCodeISO3", esRecordPurchasesOrder.deliveryCountryCodeISO3)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "deliveryPurchaseOrderCode"), new DataMappingImportField("deliveryPurchaseOrderCode", esRecordPurchasesOrder.deliveryPurchaseOrderCode)));
                    //Billing Details
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "billingDescription"), new DataMappingImportField("billingDescription", esRecordPurchasesOrder.billingDescription)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "billingContact"), new DataMappingImportField("billingContact", esRecordPurchasesOrder.billingContact)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "billingOrgName"), new DataMappingImportField("billingOrgName", esRecordPurchasesOrder.billingOrgName)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "billingEmail"), new DataMappingImportField("billingEmail", esRecordPurchasesOrder.billingEmail)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "billingPhone"), new DataMappingImportField("billingPhone", esRecordPurchasesOrder.billingPhone)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "billingFax"), new DataMappingImportField("billingFax", esRecordPurchasesOrder.billingFax)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "billingAddress1"), new DataMappingImportField("billingAddress1", esRecordPurchasesOrder.billingAddress1)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "billingAddress2"), new DataMappingImportField("billingAddress2", esRecordPurchasesOrder.billingAddress2)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "billingAddress3"), new DataMappingImportField("billingAddress3", esRecordPurchasesOrder.billingAddress3)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "billingPostcode"), new DataMappingImportField("billingPostcode", esRecordPurchasesOrder.billingPostcode)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "billingRegionName"), new DataMappingImportField("billingRegionName", esRecordPurchasesOrder.billingRegionName)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "billingCountryName"), new DataMappingImportField("billingCountryName", esRecordPurchasesOrder.billingCountryName)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "billingCountryCodeISO2"), new DataMappingImportField("billingCountryCodeISO2", esRecordPurchasesOrder.billingCountryCodeISO2)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "billingCountryCodeISO3"), new DataMappingImportField("billingCountryCodeISO3", esRecordPurchasesOrder.billingCountryCodeISO3)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "email"), new DataMappingImportField("email", esRecordPurchasesOrder.email)));
                    // The order totals from here on are passed straight through. Nothing in this
                    // method recomputes them or checks them against the lines, surcharges or taxes
                    // inserted later.
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "totalLines"), new DataMappingImportField("totalLines", esRecordPurchasesOrder.totalLines)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "totalProducts"), new DataMappingImportField("totalProducts", esRecordPurchasesOrder.totalProducts)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "totalLabour"), new DataMappingImportField("totalLabour", esRecordPurchasesOrder.totalLabour)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "totalDownloads"), new DataMappingImportField("totalDownloads", esRecordPurchasesOrder.totalDownloads)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "totalPriceExTax"), new DataMappingImportField("totalPriceExTax", esRecordPurchasesOrder.totalPriceExTax)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "totalPriceIncTax"), new DataMappingImportField("totalPriceIncTax", esRecordPurchasesOrder.totalPriceIncTax)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "totalTax"), new DataMappingImportField("totalTax", esRecordPurchasesOrder.totalTax)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "totalWeight"), new DataMappingImportField("totalWeight", esRecordPurchasesOrder.totalWeight)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "totalVolume"), new DataMappingImportField("totalVolume", esRecordPurchasesOrder.totalVolume)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "totalSurchargeItems"), new DataMappingImportField("totalSurchargeItems", esRecordPurchasesOrder.totalSurchargeItems)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "totalSurchargeExTax"), new DataMappingImportField("totalSurchargeExTax", esRecordPurchasesOrder.totalSurchargeExTax)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "totalSurchargeIncTax"), new DataMappingImportField("totalSurchargeIncTax", esRecordPurchasesOrder.totalSurchargeIncTax)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "totalSurchargeTax"), new DataMappingImportField("totalSurchargeTax", esRecordPurchasesOrder.totalSurchargeTax)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "totalPriceUndiscountedExTax"), new DataMappingImportField("totalPriceUndiscountedExTax", esRecordPurchasesOrder.totalPriceUndiscountedExTax)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "totalPriceUndiscountedIncTax"), new DataMappingImportField("totalPriceUndiscountedIncTax", esRecordPurchasesOrder.totalPriceUndiscountedIncTax)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "totalPriceUndiscountedTax"), new DataMappingImportField("totalPriceUndiscountedTax", esRecordPurchasesOrder.totalPriceUndiscountedTax)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "instructions"), new DataMappingImportField("instructions", esRecordPurchasesOrder.instructions)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "freightCarrierCode"), new DataMappingImportField("freightCarrierCode", esRecordPurchasesOrder.freightCarrierCode)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "freightCarrierName"), new DataMappingImportField("freightCarrierName", esRecordPurchasesOrder.freightCarrierName)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "freightSystemRefCode"), new DataMappingImportField("freightSystemRefCode", esRecordPurchasesOrder.freightSystemRefCode)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "freightCarrierConsignCode"), new DataMappingImportField("freightCarrierConsignCode", esRecordPurchasesOrder.freightCarrierConsignCode)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "freightCarrierTrackingCode"), new DataMappingImportField("freightCarrierTrackingCode", esRecordPurchasesOrder.freightCarrierTrackingCode)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "freightCarrierServiceCode"), new DataMappingImportField("freightCarrierServiceCode", esRecordPurchasesOrder.freightCarrierServiceCode)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "freightCarrierAccountCode"), new DataMappingImportField("freightCarrierAccountCode", esRecordPurchasesOrder.freightCarrierAccountCode)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "isDropship"), new DataMappingImportField("isDropship", esRecordPurchasesOrder.isDropship)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "keyLocationID"), new DataMappingImportField("keyLocationID", esRecordPurchasesOrder.keyLocationID)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "locationCode"), new DataMappingImportField("locationCode", esRecordPurchasesOrder.locationCode)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "locationName"), new DataMappingImportField("locationName", esRecordPurchasesOrder.locationName)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "isMultiLocation"), new DataMappingImportField("isMultiLocation", esRecordPurchasesOrder.isMultiLocation)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "externalKeyLocationID"), new DataMappingImportField("externalKeyLocationID", esRecordPurchasesOrder.externalKeyLocationID)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "externalLocationCode"), new DataMappingImportField("externalLocationCode", esRecordPurchasesOrder.externalLocationCode)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "externalLocationName"), new DataMappingImportField("externalLocationName", esRecordPurchasesOrder.externalLocationName)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "shippingMethod"), new DataMappingImportField("shippingMethod", esRecordPurchasesOrder.shippingMethod)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "accountDiscountRate"), new DataMappingImportField("accountDiscountRate", esRecordPurchasesOrder.accountDiscountRate)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "accountTerritory"), new DataMappingImportField("accountTerritory", esRecordPurchasesOrder.accountTerritory)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "isProductsDelivered"), new DataMappingImportField("isProductsDelivered", esRecordPurchasesOrder.isProductsDelivered)));
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "totalVolumeMeasureCode"), new DataMappingImportField("totalVolumeMeasureCode", esRecordPurchasesOrder.totalVolumeMeasureCode)));
                    // The header list ends here. Any field the mapping's query expects but that is
                    // not added above receives no value from this method.
                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImport.exportFieldMap, "totalWeightMeasureCode"), new DataMappingImportField("totalWeightMeasureCode", esRecordPurchasesOrder.totalWeightMeasureCode)));

                    //Set insert prepared statement
                    setOrderedInsertPrepareStatementField(sqlInsertStatement, orderPurchaseImport.exportFieldMap, paramList, writeDataWithPreparedStatements, ref buildDataQuery);

                    // Passes the query text to Adaptor.setDataImportMessage under code 108. The
                    // text is taken after setOrderedInsertPrepareStatementField may have replaced
                    // it, so it matches what is about to be executed.
                    Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", 108, buildDataQuery, DATA_SOURCE_INTERNAL_NAME);

                    //Prepare commands to have no effect as we are writing a lot of data
                    sqlInsertStatement.CommandText = buildDataQuery;
                    // CommandText must be assigned before Prepare. Preparing first would prepare
                    // whatever text the command held before.
                    sqlInsertStatement.Prepare();

                    // ExecuteNonQuery returns the number of rows changed. Only exactly 1 counts as
                    // success below, so 0 rows (for example, an insert skipped by a conflict
                    // clause) or more than 1 both stop every later section.
                    int dbInsertResult = sqlInsertStatement.ExecuteNonQuery();

                    //Check if insert was successful
                    if (dbInsertResult == 1)
                    {
                        //Order Purchase inserted, retrieve purchase order ID
                        if (!string.IsNullOrWhiteSpace(orderPurchaseImport.buildDataQuerySelectRecordIDQuery))
                        {
                            //Get Order ID
                            Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", 108, orderPurchaseImport.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);

                            //Prepare commands to have effect as we are reading the data
                            sqlInsertStatement.CommandText = orderPurchaseImport.buildDataQuerySelectRecordIDQuery;
                            // The same command is reused for the read-back, now holding the select
                            // query as its text. The insert's parameters remain on the command,
                            // because the header section does not clear them.
                            sqlInsertStatement.Prepare();
                            // The read-back runs on the same connection and, when enabled, in the
                            // same transaction, directly after the header insert with no other
                            // statement in between.
                            sqlSelectReader = sqlInsertStatement.ExecuteReader();

                            // Only the first column of the first row is used. If the query returns
                            // no rows, keyPurchaseOrderID keeps the value the record arrived with,
                            // and all child sections carry that value.
                            if (sqlSelectReader.Read())
                            {
                                // Stored on esRecordPurchasesOrder, which every later section
                                // reads to fill its keyPurchaseOrderID field. When
                                // buildDataQuerySelectRecordIDQuery is blank, this assignment
                                // never happens.
                                esRecordPurchasesOrder.keyPurchaseOrderID = sqlSelectReader[0].ToString();
                            }
                            //END OF DATA READER
                            sqlSelectReader.Close();
                        }
                    }
                    else
                    {
                        // A header insert that did not change exactly one row stops all child
                        // sections and leaves dbInsertSuccess false. That leads to a rollback when
                        // transactions are enabled and a returned status of RESULT_ERROR_UNKNOWN.
                        addNext = false;
                    }
                        
                    //END BUILD & WRITE DOCUMENT
                    //*************************

                    //*************************
                    //START DOCUMENT ITEM LINE(S) / components ONLY

                    if (addNext && orderPurchaseImportLine != null && orderPurchaseImportLine.adaptorDataSource != null && orderPurchaseImportLine.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.SQLITE3 && orderPurchaseImportLine.adaptorDataSource.adaptorDataSourceID == adaptorDataSourceID)
                    {
                        // Reached only while addNext is true and the line mapping exists, has a
                        // data source of the SQLite3 type, and shares the header's data source ID.
                        // A null mapping just skips the section without affecting success.
                        sqlInsertStatement = new SQLiteCommand();
                        sqlInsertStatement.Connection = con;

                        if (writeDataWithTransactions)
                        {
                            //Add the connection to the transaction objects
                            sqlInsertStatement.Transaction = transaction;
                        }

                        // Counts every line of the order, text or not, so a product line's
                        // lineNumber is its 1-based position in esRecordPurchasesOrder.lines. With
                        // lines PRODUCT, TEXT, PRODUCT, the rows written here get 1 and 3, and the
                        // text section writes 2.
                        int lineNumber = 0;

                        // Iterates the whole lines collection. An empty collection writes no line
                        // rows and leaves addNext true.
                        foreach (ESDRecordOrderPurchaseLine purchaseOrderLine in esRecordPurchasesOrder.lines)
                        {
                            lineNumber++;

                            //Insert only non-text lines
                            if (purchaseOrderLine.lineType.ToUpper() != "TEXT")
                            {
                                // The TEXT test above upper-cases lineType, so "text" and "Text"
                                // both go to the text section, and a null lineType throws into the
                                // inner catch. The query text is reset here for each line because
                                // the previous call may have replaced it.
                                buildDataQuery = orderPurchaseImportLine.builtDataQuery;

                                paramList = new List<KeyValuePair<int, DataMappingImportField>>();

                                // lineNumber comes from the loop counter, not from the record, so
                                // reordering lines changes the numbers stored.
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "lineNumber"), new DataMappingImportField("lineNumber", lineNumber)));
                                // This is the key read back after the header insert, or the
                                // record's incoming value when no read-back query is configured.
                                // It links each line row to its order row.
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "keyPurchaseOrderID"), new DataMappingImportField("keyPurchaseOrderID", esRecordPurchasesOrder.keyPurchaseOrderID)));
                                // lineType is stored exactly as received. The upper-casing is used
                                // only for the TEXT test.
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "lineType"), new DataMappingImportField("lineType", purchaseOrderLine.lineType)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "salesOrderLineCode"), new DataMappingImportField("salesOrderLineCode", purchaseOrderLine.salesOrderLineCode)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "salesOrderLineNumber"), new DataMappingImportField("salesOrderLineNumber", purchaseOrderLine.salesOrderLineNumber)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "locationCode"), new DataMappingImportField("locationCode", purchaseOrderLine.locationCode)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "locationName"), new DataMappingImportField("locationName", purchaseOrderLine.locationName)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "keyLocationID"), new DataMappingImportField("keyLocationID", purchaseOrderLine.keyLocationID)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "UNSPSC"), new DataMappingImportField("UNSPSC", purchaseOrderLine.UNSPSC)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "language"), new DataMappingImportField("language", purchaseOrderLine.language)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "quantity"), new DataMappingImportField("quantity", purchaseOrderLine.quantity)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "priceExTax"), new DataMappingImportField("priceExTax", purchaseOrderLine.priceExTax)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "priceIncTax"), new DataMappingImportField("priceIncTax", purchaseOrderLine.priceIncTax)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "priceTax"), new DataMappingImportField("priceTax", purchaseOrderLine.priceTax)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "priceUndiscountedExTax"), new DataMappingImportField("priceUndiscountedExTax", purchaseOrderLine.priceUndiscountedExTax)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "priceUndiscountedIncTax"), new DataMappingImportField("priceUndiscountedIncTax", purchaseOrderLine.priceUndiscountedIncTax)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "priceUndiscountedTax"), new DataMappingImportField("priceUndiscountedTax", purchaseOrderLine.priceUndiscountedTax)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "priceTotalExTax"), new DataMappingImportField("priceTotalExTax", purchaseOrderLine.priceTotalExTax)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "priceTotalIncTax"), new DataMappingImportField("priceTotalIncTax", purchaseOrderLine.priceTotalIncTax)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "priceTotalTax"), new DataMappingImportField("priceTotalTax", purchaseOrderLine.priceTotalTax)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "priceTotalUndiscountedExTax"), new DataMappingImportField("priceTotalUndiscountedExTax", purchaseOrderLine.priceTotalUndiscountedExTax)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "priceTotalUndiscountedIncTax"), new DataMappingImportField("priceTotalUndiscountedIncTax", purchaseOrderLine.priceTotalUndiscountedIncTax)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "priceTotalUndiscountedTax"), new DataMappingImportField("priceTotalUndiscountedTax", purchaseOrderLine.priceTotalUndiscountedTax)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "isPriceFree"), new DataMappingImportField("isPriceFree", purchaseOrderLine.isPriceFree)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "entitySetPrice"), new DataMappingImportField("entitySetPrice", purchaseOrderLine.entitySetPrice)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "keySellUnitID"), new DataMappingImportField("keySellUnitID", purchaseOrderLine.keySellUnitID)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "sellUnitBaseQuantity"), new DataMappingImportField("sellUnitBaseQuantity", purchaseOrderLine.sellUnitBaseQuantity)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "unitName"), new DataMappingImportField("unitName", purchaseOrderLine.unitName)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "priceReferenceCode"), new DataMappingImportField("priceReferenceCode", purchaseOrderLine.priceReferenceCode)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "priceReferenceType"), new DataMappingImportField("priceReferenceType", purchaseOrderLine.priceReferenceType)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "isKitted"), new DataMappingImportField("isKitted", purchaseOrderLine.isKitted)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "kittedProductSetPrice"), new DataMappingImportField("kittedProductSetPrice", purchaseOrderLine.kittedProductSetPrice)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "isReserved"), new DataMappingImportField("isReserved", purchaseOrderLine.isReserved)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "keyProductID"), new DataMappingImportField("keyProductID", purchaseOrderLine.keyProductID)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "productCode"), new DataMappingImportField("productCode", purchaseOrderLine.productCode)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "productName"), new DataMappingImportField("productName", purchaseOrderLine.productName)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "productDescription"), new DataMappingImportField("productDescription", purchaseOrderLine.productDescription)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "salesOrderProductCode"), new DataMappingImportField("salesOrderProductCode", purchaseOrderLine.salesOrderProductCode)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "width"), new DataMappingImportField("width", purchaseOrderLine.width)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "height"), new DataMappingImportField("height", purchaseOrderLine.height)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "depth"), new DataMappingImportField("depth", purchaseOrderLine.depth)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "volume"), new DataMappingImportField("volume", purchaseOrderLine.volume)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "weight"), new DataMappingImportField("weight", purchaseOrderLine.weight)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "widthUnitMeasureCode"), new DataMappingImportField("widthUnitMeasureCode", purchaseOrderLine.widthUnitMeasureCode)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "heightUnitMeasureCode"), new DataMappingImportField("heightUnitMeasureCode", purchaseOrderLine.heightUnitMeasureCode)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "depthUnitMeasureCode"), new DataMappingImportField("depthUnitMeasureCode", purchaseOrderLine.depthUnitMeasureCode)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "volumeUnitMeasureCode"), new DataMappingImportField("volumeUnitMeasureCode", purchaseOrderLine.volumeUnitMeasureCode)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "weightUnitMeasureCode"), new DataMappingImportField("weightUnitMeasureCode", purchaseOrderLine.weightUnitMeasureCode)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "keyDownloadID"), new DataMappingImportField("keyDownloadID", purchaseOrderLine.keyDownloadID)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "downloadCode"), new DataMappingImportField("downloadCode", purchaseOrderLine.downloadCode)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "downloadName"), new DataMappingImportField("downloadName", purchaseOrderLine.downloadName)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "downloadDescription"), new DataMappingImportField("downloadDescription", purchaseOrderLine.downloadDescription)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "salesOrderDownloadCode"), new DataMappingImportField("salesOrderDownloadCode", purchaseOrderLine.salesOrderDownloadCode)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "keyLabourID"), new DataMappingImportField("keyLabourID", purchaseOrderLine.keyLabourID)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "labourCode"), new DataMappingImportField("labourCode", purchaseOrderLine.labourCode)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "labourName"), new DataMappingImportField("labourName", purchaseOrderLine.labourName)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "labourDescription"), new DataMappingImportField("labourDescription", purchaseOrderLine.labourDescription)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "salesOrderLabourCode"), new DataMappingImportField("salesOrderLabourCode", purchaseOrderLine.salesOrderLabourCode)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "supplierItemCode"), new DataMappingImportField("supplierItemCode", purchaseOrderLine.supplierItemCode)));
                                // The line's internalID is written as given. After the insert, the
                                // read-back replaces it with the new row's ID, and the tax,
                                // delivery and attribute sections use that value as
                                // keyPurchaseOrderLineID.
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLine.exportFieldMap, "internalID"), new DataMappingImportField("internalID", purchaseOrderLine.internalID)));

                                //**********************
                                //Set insert prepared statement
                                setOrderedInsertPrepareStatementField(sqlInsertStatement, orderPurchaseImportLine.exportFieldMap, paramList, writeDataWithPreparedStatements, ref buildDataQuery);

                                Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", 108, buildDataQuery, DATA_SOURCE_INTERNAL_NAME);

                                //Prepare commands to have no effect as we are writing a lot of data
                                sqlInsertStatement.CommandText = buildDataQuery;
                                // Prepare is called again for every line, because on the previous
                                // iteration CommandText may have been switched to the read-back
                                // query.
                                sqlInsertStatement.Prepare();

                                // Overwrites the header's result, so dbInsertResult always holds
                                // the count from the most recent insert.
                                dbInsertResult = sqlInsertStatement.ExecuteNonQuery();

                                // Clearing after each insert keeps this line's parameters off the
                                // command before the read-back and before the next line's
                                // setOrderedInsertPrepareStatementField call.
                                sqlInsertStatement.Parameters.Clear();

                                //Check if insert was successful
                                if (dbInsertResult == 1)
                                {
                                    //Purchase order line inserted, retrieve purchase order line ID
                                    if (!string.IsNullOrWhiteSpace(orderPurchaseImportLine.buildDataQuerySelectRecordIDQuery))
                                    {
                                        //Get Order ID
                                        Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", 108, orderPurchaseImportLine.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);

                                        //Prepare commands to have effect as we are reading the data
                                        sqlInsertStatement.CommandText = orderPurchaseImportLine.buildDataQuerySelectRecordIDQuery;
                                        sqlInsertStatement.Prepare();
                                        // Runs directly after this line's insert on the same
                                        // connection, with no other statement in between.
                                        sqlSelectReader = sqlInsertStatement.ExecuteReader();

                                        //Ged rid of paramaters corresponding to prepared statements
                                        sqlInsertStatement.Parameters.Clear();

                                        // Only the first column of the first row is read. When no
                                        // row comes back, the line keeps its incoming internalID,
                                        // and its child rows link to that.
                                        if (sqlSelectReader.Read())
                                        {
                                            // Overwrites the line object inside
                                            // esRecordPurchasesOrder.lines. Later sections iterate
                                            // the same collection again and find the new ID there.
                                            purchaseOrderLine.internalID = sqlSelectReader[0].ToString();
                                        }
                                        //END OF DATA READER
                                        sqlSelectReader.Close();
                                    }
                                }
                                else
                                {
                                    // A failed line insert stops the sections after this one, but
                                    // the loop still tries the remaining lines. More line rows may
                                    // therefore be written before the rollback or, without
                                    // transactions, left in place.
                                    addNext = false;
                                }
                            }
                        }
                    }

                    //END DOCUMENT ITEM LINE(S) / components ONLY
                    //*************************

                    //*************************
                    //START DOCUMENT ITEM LINE TEXT(S) ONLY
                    
                    if (addNext && orderPurchaseImportLineText != null && orderPurchaseImportLineText.adaptorDataSource != null && orderPurchaseImportLineText.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.SQLITE3 && orderPurchaseImportLineText.adaptorDataSource.adaptorDataSourceID == adaptorDataSourceID)
                    {
                        // Same gate as the line section, tested against the text-line mapping.
                        // Text lines are written in a second, separate pass over the same
                        // collection, after all non-text lines.
                        sqlInsertStatement = new SQLiteCommand();
                        sqlInsertStatement.Connection = con;

                        if (writeDataWithTransactions)
                        {
                            //Add the connection to the transaction objects
                            sqlInsertStatement.Transaction = transaction;
                        }

                        // Restarts at 0 and counts every line again, so a text line gets the
                        // position it has in the full list. For PRODUCT, TEXT, PRODUCT, the text
                        // row gets 2.
                        int lineNumber = 0;

                        // Second pass over all lines; only entries whose upper-cased lineType
                        // equals TEXT are written.
                        foreach (ESDRecordOrderPurchaseLine purchaseOrderLine in esRecordPurchasesOrder.lines)
                        {
                            lineNumber++;

                            //Insert only text lines
                            if (purchaseOrderLine.lineType.ToUpper() == "TEXT")
                            {
                                // Reset for each text line, because the previous call may have
                                // replaced the query text.
                                buildDataQuery = orderPurchaseImportLineText.builtDataQuery;

                                paramList = new List<KeyValuePair<int, DataMappingImportField>>();

                                // The text mapping receives the same fields as a product line, so
                                // a text row also carries the price and product values the record
                                // holds for it.
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "lineNumber"), new DataMappingImportField("lineNumber", lineNumber)));
                                // Same order key as in the line section, taken from the header
                                // read-back or the incoming record.
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "keyPurchaseOrderID"), new DataMappingImportField("keyPurchaseOrderID", esRecordPurchasesOrder.keyPurchaseOrderID)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "lineType"), new DataMappingImportField("lineType", purchaseOrderLine.lineType)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "salesOrderLineCode"), new DataMappingImportField("salesOrderLineCode", purchaseOrderLine.salesOrderLineCode)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "salesOrderLineNumber"), new DataMappingImportField("salesOrderLineNumber", purchaseOrderLine.salesOrderLineNumber)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "locationCode"), new DataMappingImportField("locationCode", purchaseOrderLine.locationCode)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "locationName"), new DataMappingImportField("locationName", purchaseOrderLine.locationName)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "keyLocationID"), new DataMappingImportField("keyLocationID", purchaseOrderLine.keyLocationID)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "UNSPSC"), new DataMappingImportField("UNSPSC", purchaseOrderLine.UNSPSC)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "language"), new DataMappingImportField("language", purchaseOrderLine.language)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "quantity"), new DataMappingImportField("quantity", purchaseOrderLine.quantity)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "priceExTax"), new DataMappingImportField("priceExTax", purchaseOrderLine.priceExTax)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "priceIncTax"), new DataMappingImportField("priceIncTax", purchaseOrderLine.priceIncTax)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "priceTax"), new DataMappingImportField("priceTax", purchaseOrderLine.priceTax)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "priceUndiscountedExTax"), new DataMappingImportField("priceUndiscountedExTax", purchaseOrderLine.priceUndiscountedExTax)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "priceUndiscountedIncTax"), new DataMappingImportField("priceUndiscountedIncTax", purchaseOrderLine.priceUndiscountedIncTax)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "priceUndiscountedTax"), new DataMappingImportField("priceUndiscountedTax", purchaseOrderLine.priceUndiscountedTax)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "priceTotalExTax"), new DataMappingImportField("priceTotalExTax", purchaseOrderLine.priceTotalExTax)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "priceTotalIncTax"), new DataMappingImportField("priceTotalIncTax", purchaseOrderLine.priceTotalIncTax)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "priceTotalTax"), new DataMappingImportField("priceTotalTax", purchaseOrderLine.priceTotalTax)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "priceTotalUndiscountedExTax"), new DataMappingImportField("priceTotalUndiscountedExTax", purchaseOrderLine.priceTotalUndiscountedExTax)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "priceTotalUndiscountedIncTax"), new DataMappingImportField("priceTotalUndiscountedIncTax", purchaseOrderLine.priceTotalUndiscountedIncTax)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "priceTotalUndiscountedTax"), new DataMappingImportField("priceTotalUndiscountedTax", purchaseOrderLine.priceTotalUndiscountedTax)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "isPriceFree"), new DataMappingImportField("isPriceFree", purchaseOrderLine.isPriceFree)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "entitySetPrice"), new DataMappingImportField("entitySetPrice", purchaseOrderLine.entitySetPrice)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "keySellUnitID"), new DataMappingImportField("keySellUnitID", purchaseOrderLine.keySellUnitID)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "sellUnitBaseQuantity"), new DataMappingImportField("sellUnitBaseQuantity", purchaseOrderLine.sellUnitBaseQuantity)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "unitName"), new DataMappingImportField("unitName", purchaseOrderLine.unitName)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "priceReferenceCode"), new DataMappingImportField("priceReferenceCode", purchaseOrderLine.priceReferenceCode)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "priceReferenceType"), new DataMappingImportField("priceReferenceType", purchaseOrderLine.priceReferenceType)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "isKitted"), new DataMappingImportField("isKitted", purchaseOrderLine.isKitted)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "kittedProductSetPrice"), new DataMappingImportField("kittedProductSetPrice", purchaseOrderLine.kittedProductSetPrice)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "isReserved"), new DataMappingImportField("isReserved", purchaseOrderLine.isReserved)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "keyProductID"), new DataMappingImportField("keyProductID", purchaseOrderLine.keyProductID)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "productCode"), new DataMappingImportField("productCode", purchaseOrderLine.productCode)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "productName"), new DataMappingImportField("productName", purchaseOrderLine.productName)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "productDescription"), new DataMappingImportField("productDescription", purchaseOrderLine.productDescription)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "salesOrderProductCode"), new DataMappingImportField("salesOrderProductCode", purchaseOrderLine.salesOrderProductCode)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "width"), new DataMappingImportField("width", purchaseOrderLine.width)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "height"), new DataMappingImportField("height", purchaseOrderLine.height)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "depth"), new DataMappingImportField("depth", purchaseOrderLine.depth)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "volume"), new DataMappingImportField("volume", purchaseOrderLine.volume)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "weight"), new DataMappingImportField("weight", purchaseOrderLine.weight)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "widthUnitMeasureCode"), new DataMappingImportField("widthUnitMeasureCode", purchaseOrderLine.widthUnitMeasureCode)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "heightUnitMeasureCode"), new DataMappingImportField("heightUnitMeasureCode", purchaseOrderLine.heightUnitMeasureCode)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "depthUnitMeasureCode"), new DataMappingImportField("depthUnitMeasureCode", purchaseOrderLine.depthUnitMeasureCode)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "volumeUnitMeasureCode"), new DataMappingImportField("volumeUnitMeasureCode", purchaseOrderLine.volumeUnitMeasureCode)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "weightUnitMeasureCode"), new DataMappingImportField("weightUnitMeasureCode", purchaseOrderLine.weightUnitMeasureCode)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "keyDownloadID"), new DataMappingImportField("keyDownloadID", purchaseOrderLine.keyDownloadID)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "downloadCode"), new DataMappingImportField("downloadCode", purchaseOrderLine.downloadCode)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "downloadName"), new DataMappingImportField("downloadName", purchaseOrderLine.downloadName)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "downloadDescription"), new DataMappingImportField("downloadDescription", purchaseOrderLine.downloadDescription)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "salesOrderDownloadCode"), new DataMappingImportField("salesOrderDownloadCode", purchaseOrderLine.salesOrderDownloadCode)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "keyLabourID"), new DataMappingImportField("keyLabourID", purchaseOrderLine.keyLabourID)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "labourCode"), new DataMappingImportField("labourCode", purchaseOrderLine.labourCode)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "labourName"), new DataMappingImportField("labourName", purchaseOrderLine.labourName)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "labourDescription"), new DataMappingImportField("labourDescription", purchaseOrderLine.labourDescription)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "salesOrderLabourCode"), new DataMappingImportField("salesOrderLabourCode", purchaseOrderLine.salesOrderLabourCode)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "supplierItemCode"), new DataMappingImportField("supplierItemCode", purchaseOrderLine.supplierItemCode)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "internalID"), new DataMappingImportField("internalID", purchaseOrderLine.internalID)));
                                // textDescription is the one field added only for text lines; the
                                // line mapping never receives it.
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineText.exportFieldMap, "textDescription"), new DataMappingImportField("textDescription", purchaseOrderLine.textDescription)));

                                //**********************
                                //Set insert prepared statement
                                setOrderedInsertPrepareStatementField(sqlInsertStatement, orderPurchaseImportLineText.exportFieldMap, paramList, writeDataWithPreparedStatements, ref buildDataQuery);

                                Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", 108, buildDataQuery, DATA_SOURCE_INTERNAL_NAME);

                                //Prepare commands to have no effect as we are writing a lot of data
                                sqlInsertStatement.CommandText = buildDataQuery;
                                sqlInsertStatement.Prepare();

                                dbInsertResult = sqlInsertStatement.ExecuteNonQuery();

                                // Cleared after each insert for the same reuse reason as in the
                                // line section.
                                sqlInsertStatement.Parameters.Clear();

                                //Check if insert was successful
                                if (dbInsertResult == 1)
                                {
                                    //Purchase order line inserted, retrieve purchase order line ID
                                    if (!string.IsNullOrWhiteSpace(orderPurchaseImportLineText.buildDataQuerySelectRecordIDQuery))
                                    {
                                        //Get Order ID
                                        Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", 108, orderPurchaseImportLineText.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);

                                        //Prepare commands to have effect as we are reading the data
                                        sqlInsertStatement.CommandText = orderPurchaseImportLineText.buildDataQuerySelectRecordIDQuery;
                                        sqlInsertStatement.Prepare();
                                        sqlSelectReader = sqlInsertStatement.ExecuteReader();

                                        //Ged rid of paramaters corresponding to prepared statements
                                        sqlInsertStatement.Parameters.Clear();

                                        if (sqlSelectReader.Read())
                                        {
                                            // Text lines also get their new database ID stored on
                                            // internalID. The tax and delivery passes therefore
                                            // link a text line's children by this ID too.
                                            purchaseOrderLine.internalID = sqlSelectReader[0].ToString();
                                        }
                                        //END OF DATA READER
                                        sqlSelectReader.Close();
                                    }
                                }
                                else
                                {
                                    // Same stop rule: later sections are skipped, but the
                                    // remaining text lines in this loop are still attempted.
                                    addNext = false;
                                }
                            }
                        }
                    }
                    //END DOCUMENT ITEM LINE TEXT(S) ONLY
                    //*************************

                    //*************************
                    //START DOCUMENT ITEM LINE(S) TAX(es) ONLY

                    if (addNext && orderPurchaseImportLineTax != null && orderPurchaseImportLineTax.adaptorDataSource != null && orderPurchaseImportLineTax.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.SQLITE3 && orderPurchaseImportLineTax.adaptorDataSource.adaptorDataSourceID == adaptorDataSourceID)
                    {
                        // Line taxes are written in their own pass after both line passes. By then
                        // each line, text or not, already carries its read-back internalID when
                        // its taxes are inserted.
                        sqlInsertStatement = new SQLiteCommand();
                        sqlInsertStatement.Connection = con;

                        if (writeDataWithTransactions)
                        {
                            //Add the connection to the transaction objects
                            sqlInsertStatement.Transaction = transaction;
                        }

                        // Counts each line once regardless of type, so all taxes of one line share
                        // a lineNumber. Two lines holding 2 and 1 taxes give rows numbered 1, 1,
                        // 2.
                        int lineNumber = 0;

                        foreach (ESDRecordOrderPurchaseLine purchaseOrderLine in esRecordPurchasesOrder.lines)
                        {
                            lineNumber++;

                            // Iterates the line's taxes. A line with an empty collection adds no
                            // rows, but the counter has already advanced for it.
                            foreach (ESDRecordOrderLineTax lineTax in purchaseOrderLine.taxes)
                            {
                                buildDataQuery = orderPurchaseImportLineTax.builtDataQuery;

                                paramList = new List<KeyValuePair<int, DataMappingImportField>>();

                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineTax.exportFieldMap, "keyPurchaseOrderID"), new DataMappingImportField("keyPurchaseOrderID", esRecordPurchasesOrder.keyPurchaseOrderID)));
                                // Comes from the line's internalID, which a line pass replaced
                                // with the read-back ID when a query was configured. If the line
                                // mappings were skipped, it is the incoming value.
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineTax.exportFieldMap, "keyPurchaseOrderLineID"), new DataMappingImportField("keyPurchaseOrderLineID", purchaseOrderLine.internalID)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineTax.exportFieldMap, "keyTaxcodeID"), new DataMappingImportField("keyTaxcodeID", lineTax.keyTaxcodeID)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineTax.exportFieldMap, "taxcode"), new DataMappingImportField("taxcode", lineTax.taxcode)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineTax.exportFieldMap, "taxcodeLabel"), new DataMappingImportField("taxcodeLabel", lineTax.taxcodeLabel)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineTax.exportFieldMap, "taxRate"), new DataMappingImportField("taxRate", lineTax.taxRate)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineTax.exportFieldMap, "language"), new DataMappingImportField("language", lineTax.language)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineTax.exportFieldMap, "quantity"), new DataMappingImportField("quantity", lineTax.quantity)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineTax.exportFieldMap, "priceTax"), new DataMappingImportField("priceTax", lineTax.priceTax)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineTax.exportFieldMap, "priceTotalTax"), new DataMappingImportField("priceTotalTax", lineTax.priceTotalTax)));
                                // The tax's internalID is written as given and replaced after the
                                // insert when a read-back query is configured.
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineTax.exportFieldMap, "internalID"), new DataMappingImportField("internalID", lineTax.internalID)));
                                // The line's position, so it matches the lineNumber written on
                                // that line's own row.
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineTax.exportFieldMap, "lineNumber"), new DataMappingImportField("lineNumber", lineNumber)));

                                //**********************
                                //Set insert prepared statement
                                setOrderedInsertPrepareStatementField(sqlInsertStatement, orderPurchaseImportLineTax.exportFieldMap, paramList, writeDataWithPreparedStatements, ref buildDataQuery);

                                Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", 108, buildDataQuery, DATA_SOURCE_INTERNAL_NAME);

                                //Prepare commands to have no effect as we are writing a lot of data
                                sqlInsertStatement.CommandText = buildDataQuery;
                                sqlInsertStatement.Prepare();

                                // As with every insert here, a count other than 1 sets addNext
                                // false.
                                dbInsertResult = sqlInsertStatement.ExecuteNonQuery();

                                sqlInsertStatement.Parameters.Clear();

                                //Check if insert was successful
                                if (dbInsertResult == 1)
                                {
                                    //Purchase order line tax inserted, retrieve purchase order line tax ID
                                    if (!string.IsNullOrWhiteSpace(orderPurchaseImportLineTax.buildDataQuerySelectRecordIDQuery))
                                    {
                                        //Get Order ID
                                        Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", 108, orderPurchaseImportLineTax.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);

                                        //Prepare commands to have effect as we are reading the data
                                        sqlInsertStatement.CommandText = orderPurchaseImportLineTax.buildDataQuerySelectRecordIDQuery;
                                        sqlInsertStatement.Prepare();
                                        // Parameters were cleared after the insert, so this select
                                        // runs with an empty parameter collection.
                                        sqlSelectReader = sqlInsertStatement.ExecuteReader();

                                        if (sqlSelectReader.Read())
                                        {
                                            // Stores the tax row's ID on the in-memory tax object;
                                            // no later section in this method reads it.
                                            lineTax.internalID = sqlSelectReader[0].ToString();
                                        }
                                        //END OF DATA READER
                                        sqlSelectReader.Close();
                                    }
                                }
                                else
                                {
                                    // Stops later sections; the remaining taxes of this line and
                                    // the following lines are still attempted.
                                    addNext = false;
                                }
                            }
                        }
                    }
                    //END DOCUMENT ITEM LINE(S) TAX(es) ONLY
                    //*************************

                    //*************************
                    //START DOCUMENT ITEM LINE(s) DELIVERIES ONLY

                    if (addNext && orderPurchaseImportProductDelivery != null && orderPurchaseImportProductDelivery.adaptorDataSource != null && orderPurchaseImportProductDelivery.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.SQLITE3 && orderPurchaseImportProductDelivery.adaptorDataSource.adaptorDataSourceID == adaptorDataSourceID)
                    {
                        // Deliveries depend on the line IDs set by the line passes, not on any tax
                        // ID.
                        sqlInsertStatement = new SQLiteCommand();
                        sqlInsertStatement.Connection = con;

                        if (writeDataWithTransactions)
                        {
                            //Add the connection to the transaction objects
                            sqlInsertStatement.Transaction = transaction;
                        }

                        int lineNumber = 0;

                        // lineNumber again counts every line, so each delivery row carries its
                        // line's position.
                        foreach (ESDRecordOrderPurchaseLine PurchaseOrdersLine in esRecordPurchasesOrder.lines)
                        {
                            lineNumber++;

                            // Iterates the line's productDeliveries; lines without deliveries add
                            // no rows.
                            foreach (ESDRecordOrderProductDelivery lineProductDelivery in PurchaseOrdersLine.productDeliveries)
                            {
                                buildDataQuery = orderPurchaseImportProductDelivery.builtDataQuery;

                                paramList = new List<KeyValuePair<int, DataMappingImportField>>();

                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportProductDelivery.exportFieldMap, "keyPurchaseOrderID"), new DataMappingImportField("keyPurchaseOrderID", esRecordPurchasesOrder.keyPurchaseOrderID)));
                                // The line's internalID, set by a line pass when its read-back
                                // ran, links the delivery row to the line row.
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportProductDelivery.exportFieldMap, "keyPurchaseOrderLineID"), new DataMappingImportField("keyPurchaseOrderLineID", PurchaseOrdersLine.internalID)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportProductDelivery.exportFieldMap, "quantity"), new DataMappingImportField("quantity", lineProductDelivery.quantity)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportProductDelivery.exportFieldMap, "deliveryDate"), new DataMappingImportField("deliveryDate", lineProductDelivery.deliveryDate)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportProductDelivery.exportFieldMap, "invoiceCode"), new DataMappingImportField("invoiceCode", lineProductDelivery.invoiceCode)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportProductDelivery.exportFieldMap, "invoiceLineCode"), new DataMappingImportField("invoiceLineCode", lineProductDelivery.invoiceLineCode)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportProductDelivery.exportFieldMap, "deliveryCode"), new DataMappingImportField("deliveryCode", lineProductDelivery.deliveryCode)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportProductDelivery.exportFieldMap, "deliveryLineCode"), new DataMappingImportField("deliveryLineCode", lineProductDelivery.deliveryLineCode)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportProductDelivery.exportFieldMap, "internalID"), new DataMappingImportField("internalID", lineProductDelivery.internalID)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportProductDelivery.exportFieldMap, "lineNumber"), new DataMappingImportField("lineNumber", lineNumber)));

                                //**********************
                                //Set insert prepared statement
                                setOrderedInsertPrepareStatementField(sqlInsertStatement, orderPurchaseImportProductDelivery.exportFieldMap, paramList, writeDataWithPreparedStatements, ref buildDataQuery);

                                Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", 108, buildDataQuery, DATA_SOURCE_INTERNAL_NAME);

                                //Prepare commands to have no effect as we are writing a lot of data
                                sqlInsertStatement.CommandText = buildDataQuery;
                                sqlInsertStatement.Prepare();

                                dbInsertResult = sqlInsertStatement.ExecuteNonQuery();

                                sqlInsertStatement.Parameters.Clear();

                                //Check if insert was successful
                                if (dbInsertResult == 1)
                                {
                                    //Purchase order line delivery inserted, retrieve purchase order line delivery ID
                                    if (!string.IsNullOrWhiteSpace(orderPurchaseImportProductDelivery.buildDataQuerySelectRecordIDQuery))
                                    {
                                        //Get Order ID
                                        Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", 108, orderPurchaseImportProductDelivery.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);

                                        //Prepare commands to have effect as we are reading the data
                                        sqlInsertStatement.CommandText = orderPurchaseImportProductDelivery.buildDataQuerySelectRecordIDQuery;
                                        sqlInsertStatement.Prepare();
                                        sqlSelectReader = sqlInsertStatement.ExecuteReader();

                                        if (sqlSelectReader.Read())
                                        {
                                            // Keeps the delivery row's ID on the delivery object.
                                            lineProductDelivery.internalID = sqlSelectReader[0].ToString();
                                        }
                                        //END OF DATA READER
                                        sqlSelectReader.Close();
                                    }
                                }
                                else
                                {
                                    // Same rule: later sections are skipped, but the remaining
                                    // deliveries are still attempted.
                                    addNext = false;
                                }
                            }
                        }
                    }
                    //END DOCUMENT ITEM LINE(s) DELIVERIES ONLY
                    //*************************

                    //*************************
                    //START DOCUMENT ITEM LINE(s) ATTRIBUTE PROFILE ONLY

                    if (addNext && orderPurchaseImportLineAttributeProfile != null && orderPurchaseImportLineAttributeProfile.adaptorDataSource != null && orderPurchaseImportLineAttributeProfile.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.SQLITE3 && orderPurchaseImportLineAttributeProfile.adaptorDataSource.adaptorDataSourceID == adaptorDataSourceID)
                    {
                        // Attribute profiles are written before attributes, because each attribute
                        // row needs its profile's read-back ID.
                        sqlInsertStatement = new SQLiteCommand();
                        sqlInsertStatement.Connection = con;

                        if (writeDataWithTransactions)
                        {
                            //Add the connection to the transaction objects
                            sqlInsertStatement.Transaction = transaction;
                        }

                        // docLineNumber is the line's 1-based position among all lines, while
                        // attributeProfileLineNumber numbers profiles within a single line.
                        int docLineNumber = 0;
                        int attributeProfileLineNumber = 0;

                        foreach (ESDRecordOrderPurchaseLine orderLine in esRecordPurchasesOrder.lines)
                        {
                            docLineNumber++;
                            // Reset for each line, so profile numbers restart at 1. A first line
                            // with two profiles and a second with one give (lineNumber,
                            // attributeProfileLineNumber) pairs (1,1), (1,2), (2,1).
                            attributeProfileLineNumber = 0;

                            //insert the line's attribute profiles
                            foreach (ESDRecordOrderLineAttributeProfile lineAttributeProfile in orderLine.attributes)
                            {
                                // Incremented before use, so a line's first profile is numbered 1.
                                attributeProfileLineNumber++;

                                buildDataQuery = orderPurchaseImportLineAttributeProfile.builtDataQuery;

                                paramList = new List<KeyValuePair<int, DataMappingImportField>>();

                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineAttributeProfile.exportFieldMap, "keyPurchaseOrderID"), new DataMappingImportField("keyPurchaseOrderID", esRecordPurchasesOrder.keyPurchaseOrderID)));
                                // The line's internalID from a line pass links the profile row to
                                // its line row.
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineAttributeProfile.exportFieldMap, "keyPurchaseOrderLineID"), new DataMappingImportField("keyPurchaseOrderLineID", orderLine.internalID)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineAttributeProfile.exportFieldMap, "keyAttributeProfileID"), new DataMappingImportField("keyAttributeProfileID", lineAttributeProfile.keyAttributeProfileID)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineAttributeProfile.exportFieldMap, "profileCode"), new DataMappingImportField("profileCode", lineAttributeProfile.profileCode)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineAttributeProfile.exportFieldMap, "profileName"), new DataMappingImportField("profileName", lineAttributeProfile.profileName)));
                                // The profile's position within its line. Together with lineNumber
                                // it places the profile within the order.
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineAttributeProfile.exportFieldMap, "attributeProfileLineNumber"), new DataMappingImportField("attributeProfileLineNumber", attributeProfileLineNumber)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineAttributeProfile.exportFieldMap, "internalID"), new DataMappingImportField("internalID", lineAttributeProfile.internalID)));
                                // Uses docLineNumber, the line's position among all lines, under
                                // the field name lineNumber.
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineAttributeProfile.exportFieldMap, "lineNumber"), new DataMappingImportField("lineNumber", docLineNumber)));

                                //**********************
                                //Set insert prepared statement
                                setOrderedInsertPrepareStatementField(sqlInsertStatement, orderPurchaseImportLineAttributeProfile.exportFieldMap, paramList, writeDataWithPreparedStatements, ref buildDataQuery);

                                Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", 108, buildDataQuery, DATA_SOURCE_INTERNAL_NAME);

                                //Prepare commands to have no effect as we are writing a lot of data
                                sqlInsertStatement.CommandText = buildDataQuery;
                                sqlInsertStatement.Prepare();

                                dbInsertResult = sqlInsertStatement.ExecuteNonQuery();

                                sqlInsertStatement.Parameters.Clear();

                                //Check if insert was successful
                                if (dbInsertResult == 1)
                                {
                                    //Order line attribute profile inserted, retrieve order line attribute profile ID
                                    if (!string.IsNullOrWhiteSpace(orderPurchaseImportLineAttributeProfile.buildDataQuerySelectRecordIDQuery))
                                    {
                                        //Get Order ID
                                        Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", 108, orderPurchaseImportLineAttributeProfile.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);

                                        //Prepare commands to have effect as we are reading the data
                                        sqlInsertStatement.CommandText = orderPurchaseImportLineAttributeProfile.buildDataQuerySelectRecordIDQuery;
                                        sqlInsertStatement.Prepare();
                                        sqlSelectReader = sqlInsertStatement.ExecuteReader();

                                        if (sqlSelectReader.Read())
                                        {
                                            // Stored on the profile object because the attribute
                                            // section reads it as
                                            // keyPurchaseOrderLineAttributeProfileID. If this
                                            // section is skipped or has no read-back query,
                                            // attributes carry the profile's incoming internalID
                                            // instead.
                                            lineAttributeProfile.internalID = sqlSelectReader[0].ToString();
                                        }
                                        //END OF DATA READER
                                        sqlSelectReader.Close();
                                    }
                                }
                                else
                                {
                                    // Same rule; this also skips the attribute section, which
                                    // depends on these IDs.
                                    addNext = false;
                                }
                            }
                        }
                    }

                    //END DOCUMENT ITEM ATTRIBUTE PROFILE ONLY
                    //*************************

                    //INSERT ATTRIBUTES

                    //*************************
                    //START DOCUMENT ITEM LINE(s) ATTRIBUTE ONLY

                    if (addNext && orderPurchaseImportLineAttribute != null && orderPurchaseImportLineAttribute.adaptorDataSource != null && orderPurchaseImportLineAttribute.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.SQLITE3 && orderPurchaseImportLineAttribute.adaptorDataSource.adaptorDataSourceID == adaptorDataSourceID)
                    {
                        // Three nested loops follow (lines, their attribute profiles, each
                        // profile's values), and one row is written per value.
                        sqlInsertStatement = new SQLiteCommand();
                        sqlInsertStatement.Connection = con;

                        if (writeDataWithTransactions)
                        {
                            //Add the connection to the transaction objects
                            sqlInsertStatement.Transaction = transaction;
                        }

                        // Repeats the profile section's numbering scheme, so each attribute row
                        // carries the same lineNumber and attributeProfileLineNumber as its
                        // profile's row.
                        int docLineNumber = 0;
                        int attributeProfileLineNumber = 0;

                        foreach (ESDRecordOrderPurchaseLine orderLine in esRecordPurchasesOrder.lines)
                        {
                            docLineNumber++;
                            // Reset for each line exactly as in the profile section; changing one
                            // scheme without the other breaks that match.
                            attributeProfileLineNumber = 0;

                            foreach (ESDRecordOrderLineAttributeProfile lineAttributeProfile in orderLine.attributes)
                            {
                                attributeProfileLineNumber++;

                                //insert the attribute values of the profile
                                foreach (ESDRecordOrderLineAttribute lineAttribute in lineAttributeProfile.values)
                                {
                                    // Reset for each value, because the previous call may have
                                    // replaced the query text.
                                    buildDataQuery = orderPurchaseImportLineAttribute.builtDataQuery;

                                    paramList = new List<KeyValuePair<int, DataMappingImportField>>();

                                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineAttribute.exportFieldMap, "keyPurchaseOrderID"), new DataMappingImportField("keyPurchaseOrderID", esRecordPurchasesOrder.keyPurchaseOrderID)));
                                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineAttribute.exportFieldMap, "keyPurchaseOrderLineID"), new DataMappingImportField("keyPurchaseOrderLineID", orderLine.internalID)));
                                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineAttribute.exportFieldMap, "keyAttributeProfileID"), new DataMappingImportField("keyAttributeProfileID", lineAttributeProfile.keyAttributeProfileID)));
                                    // Links the value to its profile row through the ID the
                                    // profile section read back. This is separate from the
                                    // profile's own keyAttributeProfileID taken from the record.
                                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineAttribute.exportFieldMap, "keyPurchaseOrderLineAttributeProfileID"), new DataMappingImportField("keyPurchaseOrderLineAttributeProfileID", lineAttributeProfile.internalID)));
                                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineAttribute.exportFieldMap, "keyAttributeID"), new DataMappingImportField("keyAttributeID", lineAttribute.keyAttributeID)));
                                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineAttribute.exportFieldMap, "attributeCode"), new DataMappingImportField("attributeCode", lineAttribute.attributeCode)));
                                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineAttribute.exportFieldMap, "attributeName"), new DataMappingImportField("attributeName", lineAttribute.attributeName)));
                                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineAttribute.exportFieldMap, "attributeValue"), new DataMappingImportField("attributeValue", lineAttribute.attributeValue)));
                                    // The profile's position, shared by all values of that
                                    // profile; the values themselves get no number.
                                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineAttribute.exportFieldMap, "attributeProfileLineNumber"), new DataMappingImportField("attributeProfileLineNumber", attributeProfileLineNumber)));
                                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineAttribute.exportFieldMap, "internalID"), new DataMappingImportField("internalID", lineAttribute.internalID)));
                                    // docLineNumber again, the line's position among all lines.
                                    paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportLineAttribute.exportFieldMap, "lineNumber"), new DataMappingImportField("lineNumber", docLineNumber)));

                                    //**********************
                                    //Set insert prepared statement
                                    setOrderedInsertPrepareStatementField(sqlInsertStatement, orderPurchaseImportLineAttribute.exportFieldMap, paramList, writeDataWithPreparedStatements, ref buildDataQuery);

                                    Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", 108, buildDataQuery, DATA_SOURCE_INTERNAL_NAME);

                                    //Prepare commands to have no effect as we are writing a lot of data
                                    sqlInsertStatement.CommandText = buildDataQuery;
                                    sqlInsertStatement.Prepare();

                                    dbInsertResult = sqlInsertStatement.ExecuteNonQuery();

                                    sqlInsertStatement.Parameters.Clear();

                                    //Check if insert was successful
                                    if (dbInsertResult == 1)
                                    {
                                        //Order line attribute inserted, retrieve order line attribute ID
                                        if (!string.IsNullOrWhiteSpace(orderPurchaseImportLineAttribute.buildDataQuerySelectRecordIDQuery))
                                        {
                                            //Get Order ID
                                            Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", 108, orderPurchaseImportLineAttribute.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);

                                            //Prepare commands to have effect as we are reading the data
                                            sqlInsertStatement.CommandText = orderPurchaseImportLineAttribute.buildDataQuerySelectRecordIDQuery;
                                            sqlInsertStatement.Prepare();
                                            sqlSelectReader = sqlInsertStatement.ExecuteReader();

                                            if (sqlSelectReader.Read())
                                            {
                                                // Keeps each attribute row's ID on its value object.
                                                lineAttribute.internalID = sqlSelectReader[0].ToString();
                                            }
                                            //END OF DATA READER
                                            sqlSelectReader.Close();
                                        }
                                    }
                                    else
                                    {
                                        // Same rule; the remaining values, profiles and lines of
                                        // this section are still attempted.
                                        addNext = false;
                                    }
                                }
                            }
                        }
                    }
                    //END DOCUMENT ITEM ATTRIBUTE ONLY
                    //*************************

                    //*************************
                    //START DOCUMENT SURCHARGE ONLY
                    
                    if (addNext && orderPurchaseImportSurcharge != null && orderPurchaseImportSurcharge.adaptorDataSource != null && orderPurchaseImportSurcharge.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.SQLITE3 && orderPurchaseImportSurcharge.adaptorDataSource.adaptorDataSourceID == adaptorDataSourceID)
                    {
                        // Surcharges belong to the order, not to lines, so this section iterates
                        // esRecordPurchasesOrder.surcharges directly.
                        sqlInsertStatement = new SQLiteCommand();
                        sqlInsertStatement.Connection = con;

                        if (writeDataWithTransactions)
                        {
                            //Add the connection to the transaction objects
                            sqlInsertStatement.Transaction = transaction;
                        }

                        // Gives each surcharge its 1-based position in the order's surcharges
                        // collection.
                        int lineNumber = 0;

                        //insert the surcharge lines
                        foreach (ESDRecordOrderSurcharge orderSurcharge in esRecordPurchasesOrder.surcharges)
                        {
                            // Incremented first, so the first surcharge is numbered 1.
                            lineNumber++;
                            
                            buildDataQuery = orderPurchaseImportSurcharge.builtDataQuery;
                            
                            paramList = new List<KeyValuePair<int, DataMappingImportField>>();
                            
                            paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportSurcharge.exportFieldMap, "keyPurchaseOrderID"), new DataMappingImportField("keyPurchaseOrderID", esRecordPurchasesOrder.keyPurchaseOrderID)));
                            paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportSurcharge.exportFieldMap, "keySurchargeID"), new DataMappingImportField("keySurchargeID", orderSurcharge.keySurchargeID)));
                            paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportSurcharge.exportFieldMap, "surchargeCode"), new DataMappingImportField("surchargeCode", orderSurcharge.surchargeCode)));
                            paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportSurcharge.exportFieldMap, "surchargeLabel"), new DataMappingImportField("surchargeLabel", orderSurcharge.surchargeLabel)));
                            paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportSurcharge.exportFieldMap, "surchargeDescription"), new DataMappingImportField("surchargeDescription", orderSurcharge.surchargeDescription)));
                            paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportSurcharge.exportFieldMap, "language"), new DataMappingImportField("language", orderSurcharge.language)));
                            paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportSurcharge.exportFieldMap, "priceExTax"), new DataMappingImportField("priceExTax", orderSurcharge.priceExTax)));
                            paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportSurcharge.exportFieldMap, "priceIncTax"), new DataMappingImportField("priceIncTax", orderSurcharge.priceIncTax)));
                            paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportSurcharge.exportFieldMap, "priceTax"), new DataMappingImportField("priceTax", orderSurcharge.priceTax)));
                            paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportSurcharge.exportFieldMap, "priceUndiscountedExTax"), new DataMappingImportField("priceUndiscountedExTax", orderSurcharge.priceUndiscountedExTax)));
                            paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportSurcharge.exportFieldMap, "priceUndiscountedIncTax"), new DataMappingImportField("priceUndiscountedIncTax", orderSurcharge.priceUndiscountedIncTax)));
                            paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportSurcharge.exportFieldMap, "priceUndiscountedTax"), new DataMappingImportField("priceUndiscountedTax", orderSurcharge.priceUndiscountedTax)));
                            // Written under the name surchargeLineNumber rather than lineNumber,
                            // unlike the line-based sections.
                            paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportSurcharge.exportFieldMap, "surchargeLineNumber"), new DataMappingImportField("surchargeLineNumber", lineNumber)));
                            // The surcharge's internalID is written as given and replaced after
                            // the insert when a read-back query is configured.
                            paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportSurcharge.exportFieldMap, "internalID"), new DataMappingImportField("internalID", orderSurcharge.internalID)));

                            //**********************
                            //Set insert prepared statement
                            setOrderedInsertPrepareStatementField(sqlInsertStatement, orderPurchaseImportSurcharge.exportFieldMap, paramList, writeDataWithPreparedStatements, ref buildDataQuery);

                            Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", 108, buildDataQuery, DATA_SOURCE_INTERNAL_NAME);

                            //Prepare commands to have no effect as we are writing a lot of data
                            sqlInsertStatement.CommandText = buildDataQuery;
                            sqlInsertStatement.Prepare();
                            
                            dbInsertResult = sqlInsertStatement.ExecuteNonQuery();

                            sqlInsertStatement.Parameters.Clear();

                            //Check if insert was successful
                            if (dbInsertResult == 1)
                            {
                                //Order surcharge inserted, retrieve order surcharge ID
                                if (!string.IsNullOrWhiteSpace(orderPurchaseImportSurcharge.buildDataQuerySelectRecordIDQuery))
                                {
                                    //Get Order ID
                                    Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", 108, orderPurchaseImportSurcharge.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);

                                    //Prepare commands to have effect as we are reading the data
                                    sqlInsertStatement.CommandText = orderPurchaseImportSurcharge.buildDataQuerySelectRecordIDQuery;
                                    sqlInsertStatement.Prepare();
                                    // Parameters were already cleared after the insert, so the
                                    // clear that follows leaves the collection empty, as it
                                    // already was.
                                    sqlSelectReader = sqlInsertStatement.ExecuteReader();

                                    sqlInsertStatement.Parameters.Clear();

                                    if (sqlSelectReader.Read())
                                    {
                                        // The surcharge tax section reads this ID as
                                        // keyPurchaseOrderSurchargeID, so it must be set here
                                        // before that section runs.
                                        orderSurcharge.internalID = sqlSelectReader[0].ToString();
                                    }
                                    //END OF DATA READER
                                    sqlSelectReader.Close();
                                }
                            }
                            else
                            {
                                // Same rule; this also skips the surcharge taxes.
                                addNext = false;
                            }
                        }
                    }
                    //END DOCUMENT SURCHARGE ONLY
                    //*************************

                    //*************************
                    //START DOCUMENT SURCHARGE TAX(es) ONLY

                    if (addNext && orderPurchaseImportSurchargeTax != null && orderPurchaseImportSurchargeTax.adaptorDataSource != null && orderPurchaseImportSurchargeTax.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.SQLITE3 && orderPurchaseImportSurchargeTax.adaptorDataSource.adaptorDataSourceID == adaptorDataSourceID)
                    {
                        // Surcharge taxes run after all surcharges, so each surcharge already
                        // holds its read-back internalID.
                        sqlInsertStatement = new SQLiteCommand();
                        sqlInsertStatement.Connection = con;

                        if (writeDataWithTransactions)
                        {
                            //Add the connection to the transaction objects
                            sqlInsertStatement.Transaction = transaction;
                        }

                        // Counts surcharges, not taxes, so all taxes of one surcharge share its
                        // number. Surcharges with 1 and 2 taxes give surchargeLineNumber 1, 2, 2.
                        int lineNumber = 0;

                        foreach (ESDRecordOrderSurcharge orderSurcharge in esRecordPurchasesOrder.surcharges)
                        {
                            lineNumber++;

                            // Surcharge taxes use the same ESDRecordOrderLineTax type as line
                            // taxes, but they go to their own mapping.
                            foreach (ESDRecordOrderLineTax lineTax in orderSurcharge.taxes)
                            {
                                buildDataQuery = orderPurchaseImportSurchargeTax.builtDataQuery;

                                paramList = new List<KeyValuePair<int, DataMappingImportField>>();

                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportSurchargeTax.exportFieldMap, "keyPurchaseOrderID"), new DataMappingImportField("keyPurchaseOrderID", esRecordPurchasesOrder.keyPurchaseOrderID)));
                                // The ID from the surcharge section, or the incoming value if that
                                // section was skipped or had no read-back query.
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportSurchargeTax.exportFieldMap, "keyPurchaseOrderSurchargeID"), new DataMappingImportField("keyPurchaseOrderSurchargeID", orderSurcharge.internalID)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportSurchargeTax.exportFieldMap, "keyTaxcodeID"), new DataMappingImportField("keyTaxcodeID", lineTax.keyTaxcodeID)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportSurchargeTax.exportFieldMap, "taxcode"), new DataMappingImportField("taxcode", lineTax.taxcode)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportSurchargeTax.exportFieldMap, "taxcodeLabel"), new DataMappingImportField("taxcodeLabel", lineTax.taxcodeLabel)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportSurchargeTax.exportFieldMap, "taxRate"), new DataMappingImportField("taxRate", lineTax.taxRate)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportSurchargeTax.exportFieldMap, "language"), new DataMappingImportField("language", lineTax.language)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportSurchargeTax.exportFieldMap, "quantity"), new DataMappingImportField("quantity", lineTax.quantity)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportSurchargeTax.exportFieldMap, "priceTax"), new DataMappingImportField("priceTax", lineTax.priceTax)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportSurchargeTax.exportFieldMap, "priceTotalTax"), new DataMappingImportField("priceTotalTax", lineTax.priceTotalTax)));
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportSurchargeTax.exportFieldMap, "internalID"), new DataMappingImportField("internalID", lineTax.internalID)));
                                // Matches the surchargeLineNumber written on the surcharge's own
                                // row.
                                paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportSurchargeTax.exportFieldMap, "surchargeLineNumber"), new DataMappingImportField("surchargeLineNumber", lineNumber)));

                                //**********************
                                //Set insert prepared statement
                                setOrderedInsertPrepareStatementField(sqlInsertStatement, orderPurchaseImportSurchargeTax.exportFieldMap, paramList, writeDataWithPreparedStatements, ref buildDataQuery);

                                Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", 108, buildDataQuery, DATA_SOURCE_INTERNAL_NAME);

                                //Prepare commands to have no effect as we are writing a lot of data
                                sqlInsertStatement.CommandText = buildDataQuery;
                                sqlInsertStatement.Prepare();

                                dbInsertResult = sqlInsertStatement.ExecuteNonQuery();

                                sqlInsertStatement.Parameters.Clear();

                                //Check if insert was successful
                                if (dbInsertResult == 1)
                                {
                                    //Purchase order surcharge tax inserted, retrieve purchase order surcharge tax ID
                                    if (!string.IsNullOrWhiteSpace(orderPurchaseImportSurchargeTax.buildDataQuerySelectRecordIDQuery))
                                    {
                                        //Get Order ID
                                        Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", 108, orderPurchaseImportSurchargeTax.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);

                                        //Prepare commands to have effect as we are reading the data
                                        sqlInsertStatement.CommandText = orderPurchaseImportSurchargeTax.buildDataQuerySelectRecordIDQuery;
                                        sqlInsertStatement.Prepare();
                                        // Parameters were cleared after the insert, so the select
                                        // runs with none attached.
                                        sqlSelectReader = sqlInsertStatement.ExecuteReader();

                                        if (sqlSelectReader.Read())
                                        {
                                            // Keeps the surcharge tax row's ID on the tax object.
                                            lineTax.internalID = sqlSelectReader[0].ToString();
                                        }
                                        //END OF DATA READER
                                        sqlSelectReader.Close();
                                    }
                                }
                                else
                                {
                                    // Same rule; only the payment section remains to be skipped.
                                    addNext = false;
                                }
                            }
                        }
                    }
                    //END DOCUMENT DOCUMENT SURCHARGE TAX(es) ONLY
                    //*************************

                    //*************************
                    //START DOCUMENT PAYMENT ONLY

                    if (addNext && orderPurchaseImportPayment != null && orderPurchaseImportPayment.adaptorDataSource != null && orderPurchaseImportPayment.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.SQLITE3 && orderPurchaseImportPayment.adaptorDataSource.adaptorDataSourceID == adaptorDataSourceID)
                    {
                        // Payments are written last and depend only on keyPurchaseOrderID, not on
                        // any line or surcharge ID.
                        sqlInsertStatement = new SQLiteCommand();
                        sqlInsertStatement.Connection = con;

                        if (writeDataWithTransactions)
                        {
                            //Add the connection to the transaction objects
                            sqlInsertStatement.Transaction = transaction;
                        }

                        int lineNumber = 0;

                        // One row per entry in esRecordPurchasesOrder.payments. These rows are
                        // separate from the header's own paymentMethod and paymentAmount fields
                        // written earlier.
                        foreach (ESDRecordOrderPayment orderPayment in esRecordPurchasesOrder.payments)
                        {
                            lineNumber++;

                            buildDataQuery = orderPurchaseImportPayment.builtDataQuery;

                            paramList = new List<KeyValuePair<int, DataMappingImportField>>();

                            // Links each payment row to the order row through the key read back
                            // after the header insert.
                            paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportPayment.exportFieldMap, "keyPurchaseOrderID"), new DataMappingImportField("keyPurchaseOrderID", esRecordPurchasesOrder.keyPurchaseOrderID)));
                            paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportPayment.exportFieldMap, "paymentMethod"), new DataMappingImportField("paymentMethod", orderPayment.paymentMethod)));
                            paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportPayment.exportFieldMap, "paymentAmount"), new DataMappingImportField("paymentAmount", orderPayment.paymentAmount)));
                            paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportPayment.exportFieldMap, "paymentReceipt"), new DataMappingImportField("paymentReceipt", orderPayment.paymentReceipt)));
                            paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportPayment.exportFieldMap, "paymentProprietaryCode"), new DataMappingImportField("paymentProprietaryCode", orderPayment.paymentProprietaryCode)));
                            // The payment's internalID is written as given and replaced after the
                            // insert when a read-back query is configured.
                            paramList.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderPurchaseImportPayment.exportFieldMap, "internalID"), new DataMappingImportField("internalID", orderPayment.internalID)));

                            //**********************
                            //Set insert prepared statement
                            setOrderedInsertPrepareStatementField(sqlInsertStatement, orderPurchaseImportPayment.exportFieldMap, paramList, writeDataWithPreparedStatements, ref buildDataQuery);

                            Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", 108, buildDataQuery, DATA_SOURCE_INTERNAL_NAME);

                            //Prepare commands to have no effect as we are writing a lot of data
                            sqlInsertStatement.CommandText = buildDataQuery;
                            sqlInsertStatement.Prepare();
                            
                            dbInsertResult = sqlInsertStatement.ExecuteNonQuery();

                            sqlInsertStatement.Parameters.Clear();

                            //Check if insert was successful
                            if (dbInsertResult == 1)
                            {
                                //Order payment inserted, retrieve order payment ID
                                if (!string.IsNullOrWhiteSpace(orderPurchaseImportPayment.buildDataQuerySelectRecordIDQuery))
                                {
                                    //Get Order ID
                                    Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", 108, orderPurchaseImportPayment.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);

                                    //Prepare commands to have effect as we are reading the data
                                    sqlInsertStatement.CommandText = orderPurchaseImportPayment.buildDataQuerySelectRecordIDQuery;
                                    sqlInsertStatement.Prepare();
                                    sqlSelectReader = sqlInsertStatement.ExecuteReader();

                                    // Already cleared after the insert, so the collection stays
                                    // empty.
                                    sqlInsertStatement.Parameters.Clear();

                                    if (sqlSelectReader.Read())
                                    {
                                        // Keeps the payment row's ID on the payment object.
                                        orderPayment.internalID = sqlSelectReader[0].ToString();
                                    }
                                    //END OF DATA READER
                                    sqlSelectReader.Close();
                                }
                            }
                            else
                            {
                                // Blocks success; no sections remain, but the later payments in
                                // this loop are still attempted.
                                addNext = false;
                            }
                        }
                    }
                    //END DOCUMENT ORDER PAYMENT ONLY
                    //*************************

                    //Everything done now commit changes
                    if (addNext)
                    {
                        // Reached with addNext true only when the header and every section that
                        // ran wrote exactly one row per record. Sections skipped because their
                        // mapping was null or pointed at another data source do not count against
                        // success.
                        dbInsertSuccess = true;
                    }
                }
                catch (Exception ex)
                {
                    // Replaces the message with the code 3 text plus buildDataQuery. Read-back
                    // queries are never stored in buildDataQuery, so an exception during a
                    // read-back reports the preceding insert's query text.
                    esDocument.message = Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", 3, ex.Message + " Query: " + buildDataQuery, DATA_SOURCE_INTERNAL_NAME);
                    // Any exception during the inserts gets this same status, whatever its cause.
                    esDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                }

                // Runs after the inner catch, so a failure during the inserts still reaches commit
                // or rollback. With transactions off, nothing written is undone here.
                if (sqliteDataSource.writeDataWithTransactions)
                {
                    if (dbInsertSuccess)
                    {
                        // Commits only on full success. For example, if the header and all lines
                        // are inserted but one payment insert returns 0, the rollback branch
                        // undoes everything.
                        transaction.Commit();
                    }
                    else
                    {
                        // Rolls back the header and every child row written in this transaction.
                        transaction.Rollback();
                    }
                }

                // Closed only on this path. An exception from Commit, Rollback or Close goes to
                // the outer catch instead.
                con.Close();
            }
            catch (Exception ex)
            {
                // Code 102 with the exception text; unlike the inner catch, no query text is
                // attached.
                esDocument.message = Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Purchase", 102, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                esDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                // Makes sure that an exception here, even one thrown by Commit after
                // dbInsertSuccess became true, prevents the success status below.
                dbInsertSuccess = false;
            }

            // The only place success is set. Any earlier failure leaves either the initial
            // unknown-error status or the configuration-error status set by a catch.
            if (dbInsertSuccess)
            {
                esDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            // Returned in every case. Callers tell success from failure by resultStatus, and
            // message holds either the initial text or the text built in a catch.
            return esDocument;
        }
    }
}
