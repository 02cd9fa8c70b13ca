using System;
using System.Collections.Generic;
using System.Web;
using Newtonsoft.Json.Linq;
using System.Xml.Serialization;
using System.Data.SQLite;

using ConnectorLibrary;
using EcommerceStandardsDocuments;

namespace AdaptorGeneric1
{
    /// <summary>
    /// SQLite Database data source methods for the UBLV2 Adaptor.
    /// </summary>
    partial class AdaptorDataSourceTypeSQLiteDB
    {
        /// <summary>
        /// Takes the adaptor, which supplies the connector names used in every message, the order
        /// record to write, and one mapping per target table. The header mapping is required and
        /// chooses the database file and the write options. Each child mapping is used only when it
        /// is non-null, has a data source of type SQLITE3 and shares the header mapping's
        /// adaptorDataSourceID; any other child mapping has its section skipped without a message.
        /// The order record is changed in place: keySalesOrderID and the internalID fields of
        /// lines, taxes, deliveries, profiles, attributes, surcharges and payments can be
        /// overwritten with values read back from the database.
        /// </summary>
        public static ESDocument importOrderSale(AdaptorGeneric1 adaptor, ESDRecordOrderSale esRecordSalesOrder, AdaptorDataMapping orderSaleImport, AdaptorDataMapping orderSaleImportLine, AdaptorDataMapping orderSaleImportLineText, AdaptorDataMapping orderSaleImportLineTax, AdaptorDataMapping orderSaleImportLineAttribute, AdaptorDataMapping orderSaleImportLineAttributeProfile, AdaptorDataMapping orderSaleImportPayment, AdaptorDataMapping orderSaleImportProductDelivery, AdaptorDataMapping orderSaleImportSurcharge, AdaptorDataMapping orderSaleImportSurchargeTax)
        {
            // The result document is created before any database work so both catch blocks and the
            // final success check can set message and resultStatus on it. Its initial message
            // comes from setDataImportMessage with the connector names, the "Order Sale" label and
            // this data source's internal name. When a write fails without an exception, nothing
            // below replaces this message or the constructor's status, so the caller receives them
            // unchanged.
            ESDocument targetOrderSaleRecord = new ESDocument(
                3, Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", 105, "", DATA_SOURCE_INTERNAL_NAME));
            // Becomes true only after every attempted section has written without a row-count
            // mismatch or exception. It decides between commit and rollback when transactions are
            // on, and it also decides whether RESULT_SUCCESS is set when transactions are off. The
            // outer catch resets it, so a commit that throws still ends without a success status.
            bool bIsTransactionCommit = false;
            // Shared failure flag for all sections. Any insert that reports other than one
            // affected row sets it false, and each later section tests it before doing anything.
            // For example, a header insert that affects zero rows means no line, tax, delivery,
            // attribute, surcharge or payment insert is attempted at all.
            bool bDataWriteOk = true;


            //header.
            try
            {
                // One command variable is reused. Each child section assigns a fresh SQLiteCommand
                // bound to the same connection and transaction, and within a section the same
                // command serves every row.
                SQLiteCommand dbCommand;
                // Declared outside the inner try so its catch can append the most recently
                // assigned statement text to the error message. That text is the last insert
                // statement built, which may belong to the row that failed or, if a record-ID
                // select threw, to the insert just before it.
                string builtInsertSQLStatement = "";

                // Every child mapping must carry this same data source ID to be written. That
                // keeps all inserts on the one connection opened below and inside the one
                // transaction.
                int orderSaleDataSourceID = orderSaleImport.adaptorDataSource.adaptorDataSourceID;
                // The header mapping's data source is cast to the SQLite type to reach its file
                // path and write options. If it is some other data source type, the cast throws
                // InvalidCastException, which the outer catch turns into an error message with the
                // incorrect-configuration status.
                AdaptorDataSourceSQLiteDB orderSaleImportDataSource = (AdaptorDataSourceSQLiteDB)orderSaleImport.adaptorDataSource;
                // Passed unchanged into every setOrderedInsertPrepareStatementField call so that
                // helper decides how values reach the statement. Prepare is still called on every
                // command regardless of this flag.
                bool writeDataWithPreparedStatements = orderSaleImportDataSource.writeDataWithPreparedStatements;

                //Connect to database
                SQLiteConnection dbConn = new SQLiteConnection(getDatabaseConnectionString(orderSaleImportDataSource.dataSourceFilePath));
                // The connection string is derived from the data source's file path. A failure to
                // open lands in the outer catch: no transaction exists yet, so there is nothing to
                // roll back, and the result gets the error status.
                dbConn.Open();

                // Stays null when transactions are off. It is dereferenced below only when
                // writeDataWithTransactions is true, and that same flag is the one used to create
                // it.
                SQLiteTransaction dbTransaction = null;
                // With transactions on, all sections either commit together or roll back together.
                // With them off, each insert stands on its own, so rows written before a failure
                // remain in the database.
                if (orderSaleImportDataSource.writeDataWithTransactions)
                {
                    // Begun on the same connection that every command in this method uses.
                    // Committing or rolling it back happens after the inner try, so an exception
                    // in any section still reaches that decision.
                    dbTransaction = dbConn.BeginTransaction();
                }

                // Inner try around all inserts. Its catch records the exception text plus the last
                // statement and leaves bIsTransactionCommit false, so the transaction is rolled
                // back and the connection is closed by the code after it.
                try
                {

                    // Create SQLCommand for dbConn
                    dbCommand = new SQLiteCommand();
                    // Every command in this method is bound to this single connection, which is
                    // what lets each record-ID select see the row its insert just wrote.
                    dbCommand.Connection = dbConn;
                    // if using transactions attach the command to the transaction
                    if (orderSaleImportDataSource.writeDataWithTransactions)
                    {
                        // A SQLiteCommand is not placed in the connection's transaction
                        // automatically, so each new command here and in the child sections is
                        // given the transaction explicitly when transactions are on.
                        dbCommand.Transaction = dbTransaction;
                    }

                    // Save field values for this PreparedStatement. - ORDER
                    builtInsertSQLStatement = orderSaleImport.builtDataQuery;

                    // Set Parameters
                    List<KeyValuePair<int, DataMappingImportField>> importOrdered = new List<KeyValuePair<int, DataMappingImportField>>();

                    // Each pair holds the field's position in the header mapping's exportFieldMap,
                    // found by getFieldMappingPos, and a DataMappingImportField naming the field
                    // and carrying the record's value. The helper uses these positions to match
                    // values to the mapped columns, so the order of these Add calls does not set
                    // the column order. Field names must match the names used in the mapping
                    // exactly.
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "internalID"), new DataMappingImportField("internalID", esRecordSalesOrder.internalID)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "salesOrderCode"), new DataMappingImportField("salesOrderCode", esRecordSalesOrder.salesOrderCode)));
                    // The caller's keySalesOrderID is written as supplied. It can be replaced
                    // after the insert by the header mapping's record-ID select.
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "keySalesOrderID"), new DataMappingImportField("keySalesOrderID", esRecordSalesOrder.keySalesOrderID)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "salesOrderNumber"), new DataMappingImportField("salesOrderNumber", esRecordSalesOrder.salesOrderNumber)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "keyCustomerAccountID"), new DataMappingImportField("keyCustomerAccountID", esRecordSalesOrder.keyCustomerAccountID)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "customerAccountCode"), new DataMappingImportField("customerAccountCode", esRecordSalesOrder.customerAccountCode)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "customerAccountName"), new DataMappingImportField("customerAccountName", esRecordSalesOrder.customerAccountName)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "sentDate"), new DataMappingImportField("sentDate", esRecordSalesOrder.sentDate)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "processedDate"), new DataMappingImportField("processedDate", esRecordSalesOrder.processedDate)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "dispatchedDate"), new DataMappingImportField("dispatchedDate", esRecordSalesOrder.dispatchedDate)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "receivedDate"), new DataMappingImportField("receivedDate", esRecordSalesOrder.receivedDate)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "modifiedDate"), new DataMappingImportField("modifiedDate", esRecordSalesOrder.modifiedDate)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "createdDate"), new DataMappingImportField("createdDate", esRecordSalesOrder.createdDate)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "eCommerceUserID"), new DataMappingImportField("eCommerceUserID", esRecordSalesOrder.eCommerceUserID)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "eCommerceUserName"), new DataMappingImportField("eCommerceUserName", esRecordSalesOrder.eCommerceUserName)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "eCommerceSystemID"), new DataMappingImportField("eCommerceSystemID", esRecordSalesOrder.eCommerceSystemID)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "keySalesRepID"), new DataMappingImportField("keySalesRepID", esRecordSalesOrder.keySalesRepID)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "salesRepCode"), new DataMappingImportField("salesRepCode", esRecordSalesOrder.salesRepCode)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "salesRepName"), new DataMappingImportField("salesRepName", esRecordSalesOrder.salesRepName)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "salesRepIndividual"), new DataMappingImportField("salesRepIndividual", esRecordSalesOrder.salesRepIndividual)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "customerEntity"), new DataMappingImportField("customerEntity", esRecordSalesOrder.customerEntity)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "customerPersonName"), new DataMappingImportField("customerPersonName", esRecordSalesOrder.customerPersonName)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "customerOrgName"), new DataMappingImportField("customerOrgName", esRecordSalesOrder.customerOrgName)));
                    // The authority number fields are arrays, but only one column value is
                    // written. The first element is taken when the array has any entries, and an
                    // empty string otherwise; for example, two authority numbers write only the
                    // first, and an empty array writes "". A null array would throw
                    // NullReferenceException here, which the inner catch records.
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "customerAuthorityNumbers"), new DataMappingImportField("customerAuthorityNumbers", (esRecordSalesOrder.customerAuthorityNumbers.Length > 0) ? esRecordSalesOrder.customerAuthorityNumbers[0] : "")));
                    // Same first-element rule as the authority numbers: only index zero of the
                    // labels array is written, or an empty string when the array is empty.
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "customerAuthorityNumberLabels"), new DataMappingImportField("customerAuthorityNumberLabels", (esRecordSalesOrder.customerAuthorityNumberLabels.Length > 0) ? esRecordSalesOrder.customerAuthorityNumberLabels[0] : "")));
                    // The first authority number type is converted with ToString before writing,
                    // so the column receives its text form rather than the original value. An
                    // empty array again gives an empty string.
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "customerAuthorityNumberTypes"), new DataMappingImportField("customerAuthorityNumberTypes", (esRecordSalesOrder.customerAuthorityNumberTypes.Length > 0) ? esRecordSalesOrder.customerAuthorityNumberTypes[0].ToString() : "")));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "currencyISOCode"), new DataMappingImportField("currencyISOCode", esRecordSalesOrder.currencyISOCode)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "paymentStatus"), new DataMappingImportField("paymentStatus", esRecordSalesOrder.paymentStatus)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "paymentMethod"), new DataMappingImportField("paymentMethod", esRecordSalesOrder.paymentMethod)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "paymentProprietaryCode"), new DataMappingImportField("paymentProprietaryCode", esRecordSalesOrder.paymentProprietaryCode)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "paymentReceipt"), new DataMappingImportField("paymentReceipt", esRecordSalesOrder.paymentReceipt)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "paymentAmount"), new DataMappingImportField("paymentAmount", esRecordSalesOrder.paymentAmount)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "purchaseOrderNumber"), new DataMappingImportField("purchaseOrderNumber", esRecordSalesOrder.purchaseOrderNumber)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "purchaserSystemID"), new DataMappingImportField("purchaserSystemID", esRecordSalesOrder.purchaserSystemID)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "purchaserSystemName"), new DataMappingImportField("purchaserSystemName", esRecordSalesOrder.purchaserSystemName)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "purchaserSystemCode"), new DataMappingImportField("purchaserSystemCode", esRecordSalesOrder.purchaserSystemCode)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "sellerSystemID"), new DataMappingImportField("sellerSystemID", esRecordSalesOrder.sellerSystemID)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "sellerSystemName"), new DataMappingImportField("sellerSystemName", esRecordSalesOrder.sellerSystemName)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "sellerSystemCode"), new DataMappingImportField("sellerSystemCode", esRecordSalesOrder.sellerSystemCode)));
                    // Only the first invoice number is stored, using the same
                    // first-element-or-empty rule as the authority arrays.
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "invoiceNumbers"), new DataMappingImportField("invoiceNumbers", (esRecordSalesOrder.invoiceNumbers.Length > 0) ? esRecordSalesOrder.invoiceNumbers[0] : "")));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "deliveryDescription"), new DataMappingImportField("deliveryDescription", esRecordSalesOrder.deliveryDescription)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "deliveryContact"), new DataMappingImportField("deliveryContact", esRecordSalesOrder.deliveryContact)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "deliveryOrgName"), new DataMappingImportField("deliveryOrgName", esRecordSalesOrder.deliveryOrgName)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "deliveryEmail"), new DataMappingImportField("deliveryEmail", esRecordSalesOrder.deliveryEmail)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "deliveryPhone"), new DataMappingImportField("deliveryPhone", esRecordSalesOrder.deliveryPhone)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "deliveryFax"), new DataMappingImportField("deliveryFax", esRecordSalesOrder.deliveryFax)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "deliveryAddress1"), new DataMappingImportField("deliveryAddress1", esRecordSalesOrder.deliveryAddress1)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "deliveryAddress2"), new DataMappingImportField("deliveryAddress2", esRecordSalesOrder.deliveryAddress2)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "deliveryAddress3"), new DataMappingImportField("deliveryAddress3", esRecordSalesOrder.deliveryAddress3)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "deliveryPostcode"), new DataMappingImportField("deliveryPostcode", esRecordSalesOrder.deliveryPostcode)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "deliveryRegionName"), new DataMappingImportField("deliveryRegionName", esRecordSalesOrder.deliveryRegionName)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "deliveryCountryName"), new DataMappingImportField("deliveryCountryName", esRecordSalesOrder.deliveryCountryName)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "deliveryCountryCodeISO2"), new DataMappingImportField("deliveryCountryCodeISO2", esRecordSalesOrder.deliveryCountryCodeISO2)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "deliveryCountryCodeISO3"), new DataMappingImportField("deliveryCountryCodeISO3", esRecordSalesOrder.deliveryCountryCodeISO3)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "deliveryPurchaseOrderCode"), new DataMappingImportField("deliveryPurchaseOrderCode", esRecordSalesOrder.deliveryPurchaseOrderCode)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "billingDescription"), new DataMappingImportField("billingDescription", esRecordSalesOrder.billingDescription)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "billingContact"), new DataMappingImportField("billingContact", esRecordSalesOrder.billingContact)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "billingOrgName"), new DataMappingImportField("billingOrgName", esRecordSalesOrder.billingOrgName)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "billingEmail"), new DataMappingImportField("billingEmail", esRecordSalesOrder.billingEmail)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "billingPhone"), new DataMappingImportField("billingPhone", esRecordSalesOrder.billingPhone)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "billingFax"), new DataMappingImportField("billingFax", esRecordSalesOrder.billingFax)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "billingAddress1"), new DataMappingImportField("billingAddress1", esRecordSalesOrder.billingAddress1)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "billingAddress2"), new DataMappingImportField("billingAddress2", esRecordSalesOrder.billingAddress2)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "billingAddress3"), new DataMappingImportField("billingAddress3", esRecordSalesOrder.billingAddress3)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "billingPostcode"), new DataMappingImportField("billingPostcode", esRecordSalesOrder.billingPostcode)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "billingRegionName"), new DataMappingImportField("billingRegionName", esRecordSalesOrder.billingRegionName)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "billingCountryName"), new DataMappingImportField("billingCountryName", esRecordSalesOrder.billingCountryName)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "billingCountryCodeISO2"), new DataMappingImportField("billingCountryCodeISO2", esRecordSalesOrder.billingCountryCodeISO2)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "billingCountryCodeISO3"), new DataMappingImportField("billingCountryCodeISO3", esRecordSalesOrder.billingCountryCodeISO3)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "email"), new DataMappingImportField("email", esRecordSalesOrder.email)));
                    // The header totals are written exactly as they arrive on the record. No line,
                    // surcharge or payment value is summed or checked against them here.
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "totalLines"), new DataMappingImportField("totalLines", esRecordSalesOrder.totalLines)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "totalProducts"), new DataMappingImportField("totalProducts", esRecordSalesOrder.totalProducts)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "totalLabour"), new DataMappingImportField("totalLabour", esRecordSalesOrder.totalLabour)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "totalDownloads"), new DataMappingImportField("totalDownloads", esRecordSalesOrder.totalDownloads)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "totalPriceExTax"), new DataMappingImportField("totalPriceExTax", esRecordSalesOrder.totalPriceExTax)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "totalPriceIncTax"), new DataMappingImportField("totalPriceIncTax", esRecordSalesOrder.totalPriceIncTax)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "totalTax"), new DataMappingImportField("totalTax", esRecordSalesOrder.totalTax)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "totalWeight"), new DataMappingImportField("totalWeight", esRecordSalesOrder.totalWeight)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "totalVolume"), new DataMappingImportField("totalVolume", esRecordSalesOrder.totalVolume)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "totalSurchargeItems"), new DataMappingImportField("totalSurchargeItems", esRecordSalesOrder.totalSurchargeItems)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "totalSurchargeExTax"), new DataMappingImportField("totalSurchargeExTax", esRecordSalesOrder.totalSurchargeExTax)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "totalSurchargeIncTax"), new DataMappingImportField("totalSurchargeIncTax", esRecordSalesOrder.totalSurchargeIncTax)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "totalSurchargeTax"), new DataMappingImportField("totalSurchargeTax", esRecordSalesOrder.totalSurchargeTax)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "totalPriceUndiscountedExTax"), new DataMappingImportField("totalPriceUndiscountedExTax", esRecordSalesOrder.totalPriceUndiscountedExTax)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "totalPriceUndiscountedIncTax"), new DataMappingImportField("totalPriceUndiscountedIncTax", esRecordSalesOrder.totalPriceUndiscountedIncTax)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "totalPriceUndiscountedTax"), new DataMappingImportField("totalPriceUndiscountedTax", esRecordSalesOrder.totalPriceUndiscountedTax)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "instructions"), new DataMappingImportField("instructions", esRecordSalesOrder.instructions)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "freightCarrierCode"), new DataMappingImportField("freightCarrierCode", esRecordSalesOrder.freightCarrierCode)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "freightCarrierName"), new DataMappingImportField("freightCarrierName", esRecordSalesOrder.freightCarrierName)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "freightSystemRefCode"), new DataMappingImportField("freightSystemRefCode", esRecordSalesOrder.freightSystemRefCode)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "freightCarrierConsignCode"), new DataMappingImportField("freightCarrierConsignCode", esRecordSalesOrder.freightCarrierConsignCode)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "freightCarrierTrackingCode"), new DataMappingImportField("freightCarrierTrackingCode", esRecordSalesOrder.freightCarrierTrackingCode)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "freightCarrierServiceCode"), new DataMappingImportField("freightCarrierServiceCode", esRecordSalesOrder.freightCarrierServiceCode)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "freightCarrierAccountCode"), new DataMappingImportField("freightCarrierAccountCode", esRecordSalesOrder.freightCarrierAccountCode)));
                    // Flag values such as this one go into DataMappingImportField as they are on
                    // the record. Any conversion to a column value happens inside the helper, not
                    // in this method.
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "isDropship"), new DataMappingImportField("isDropship", esRecordSalesOrder.isDropship)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "keyLocationID"), new DataMappingImportField("keyLocationID", esRecordSalesOrder.keyLocationID)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "locationCode"), new DataMappingImportField("locationCode", esRecordSalesOrder.locationCode)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "locationName"), new DataMappingImportField("locationName", esRecordSalesOrder.locationName)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "isMultiLocation"), new DataMappingImportField("isMultiLocation", esRecordSalesOrder.isMultiLocation)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "externalKeyLocationID"), new DataMappingImportField("externalKeyLocationID", esRecordSalesOrder.externalKeyLocationID)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "externalLocationCode"), new DataMappingImportField("externalLocationCode", esRecordSalesOrder.externalLocationCode)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "externalLocationName"), new DataMappingImportField("externalLocationName", esRecordSalesOrder.externalLocationName)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "shippingMethod"), new DataMappingImportField("shippingMethod", esRecordSalesOrder.shippingMethod)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "accountDiscountRate"), new DataMappingImportField("accountDiscountRate", esRecordSalesOrder.accountDiscountRate)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "accountTerritory"), new DataMappingImportField("accountTerritory", esRecordSalesOrder.accountTerritory)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "isProductsDelivered"), new DataMappingImportField("isProductsDelivered", esRecordSalesOrder.isProductsDelivered)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "totalVolumeMeasureCode"), new DataMappingImportField("totalVolumeMeasureCode", esRecordSalesOrder.totalVolumeMeasureCode)));
                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImport.exportFieldMap, "totalWeightMeasureCode"), new DataMappingImportField("totalWeightMeasureCode", esRecordSalesOrder.totalWeightMeasureCode)));

                    // Receives the command, the header mapping's exportFieldMap, the value pairs,
                    // the prepared-statement option and the statement by reference. After it
                    // returns, builtInsertSQLStatement holds the text executed below, and the
                    // command carries whatever parameters the helper attached.
                    setOrderedInsertPrepareStatementField(dbCommand, orderSaleImport.exportFieldMap, importOrdered, writeDataWithPreparedStatements, ref builtInsertSQLStatement);

                    // Passes the final statement text to setDataImportMessage together with the
                    // connector names. The return value is not assigned, so
                    // targetOrderSaleRecord.message keeps its initial value on this path.
                    Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", 108, builtInsertSQLStatement, DATA_SOURCE_INTERNAL_NAME);

                    // Command
                    dbCommand.CommandText = builtInsertSQLStatement;

                    // Prepare
                    dbCommand.Prepare();

                    // Execute
                    int rowsUpdated = dbCommand.ExecuteNonQuery();

                    // check success
                    if (rowsUpdated == 1)
                    {
                        // This block is reached only when ExecuteNonQuery reported exactly one
                        // affected row. When the mapping's record-ID query is blank or whitespace,
                        // keySalesOrderID keeps the caller's value, and every child row links to
                        // the order with that value.
                        if (!string.IsNullOrWhiteSpace(orderSaleImport.buildDataQuerySelectRecordIDQuery))
                        {
                            // The record-ID query text is handed to setDataImportMessage the same
                            // way the insert statement is, before it runs.
                            Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", 108, orderSaleImport.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);

                            // The select reuses the insert's command on the same connection and
                            // transaction. It can therefore see the row just inserted even though
                            // that row is not yet committed.
                            dbCommand.CommandText = orderSaleImport.buildDataQuerySelectRecordIDQuery;
                            dbCommand.Prepare();

                            SQLiteDataReader dbCommandDataReader;
                            // Only the first row's first column is read further down. Any other
                            // rows or columns the query returns are ignored.
                            dbCommandDataReader = dbCommand.ExecuteReader();

                            // When the select returns no row, keySalesOrderID keeps its previous
                            // value and the insert still counts as successful.
                            if (dbCommandDataReader.Read())
                            {
                                // The database value is stored as text on the record. Every child
                                // section then sends this value as keySalesOrderID, which is why
                                // the header must be written and read back before any child
                                // section runs.
                                esRecordSalesOrder.keySalesOrderID = dbCommandDataReader[0].ToString();
                            }

                            // The reader is closed before the connection is used for the next
                            // section's commands.
                            dbCommandDataReader.Close();
                        }
                    }
                    else
                    {
                        // A header insert that affected zero rows, or more than one, fails the
                        // whole order. Every guarded section below sees this flag and is skipped.
                        bDataWriteOk = false;
                    }


                    // do the rest
                    if (bDataWriteOk && orderSaleImportLine != null && orderSaleImportLine.adaptorDataSource != null && orderSaleImportLine.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.SQLITE3 && orderSaleImportLine.adaptorDataSource.adaptorDataSourceID == orderSaleDataSourceID)
                    {
                        // A fresh command for this section, bound to the shared connection and,
                        // below, to the shared transaction. Parameters attached for the header do
                        // not carry over to it.
                        dbCommand = new SQLiteCommand();
                        dbCommand.Connection = dbConn;
                        if (orderSaleImportDataSource.writeDataWithTransactions)
                        {
                            dbCommand.Transaction = dbTransaction;
                        }

                        // Counts every line, text or not, so the lineNumber written equals the
                        // line's position in the order. For example, with three lines where only
                        // the second has lineType TEXT, this section writes lineNumber 1 and 3,
                        // and the text section writes 2.
                        int importLineCount = 0;
                        // An order with no lines writes nothing here and still counts as
                        // successful. A null lines collection throws NullReferenceException, which
                        // the inner catch records.
                        foreach (ESDRecordOrderSaleLine esRecordOrderSaleLine in esRecordSalesOrder.lines)
                        {
                            // Incremented before the type test so text lines still consume a
                            // number in this section.
                            importLineCount++;

                            // ToUpper makes the test case-insensitive, so "text" and "Text" are
                            // also routed to the text-line section instead. A null lineType throws
                            // here, which the inner catch records.
                            if (esRecordOrderSaleLine.lineType.ToUpper() != "TEXT")
                            {
                                // Save field values for this PreparedStatement
                                builtInsertSQLStatement = orderSaleImportLine.builtDataQuery;

                                // Set Parameters
                                importOrdered = new List<KeyValuePair<int, DataMappingImportField>>();

                                // The lineNumber value is the running count above, not a field of
                                // the line record. It starts at one for the first line in the
                                // order.
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLine.exportFieldMap, "lineNumber"), new DataMappingImportField("lineNumber", importLineCount)));
                                // Links the line to its order using the header key read back
                                // above, or the caller's value when no record-ID query is
                                // configured.
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLine.exportFieldMap, "keySalesOrderID"), new DataMappingImportField("keySalesOrderID", esRecordSalesOrder.keySalesOrderID)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLine.exportFieldMap, "lineType"), new DataMappingImportField("lineType", esRecordOrderSaleLine.lineType)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLine.exportFieldMap, "purchaseOrderLineCode"), new DataMappingImportField("purchaseOrderLineCode", esRecordOrderSaleLine.purchaseOrderLineCode)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLine.exportFieldMap, "purchaseOrderLineNumber"), new DataMappingImportField("purchaseOrderLineNumber", esRecordOrderSaleLine.purchaseOrderLineNumber)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLine.exportFieldMap, "purchaseOrderUnitName"), new DataMappingImportField("purchaseOrderUnitName", esRecordOrderSaleLine.purchaseOrderUnitName)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLine.exportFieldMap, "purchaseOrderKeyPurchaseUnitID"), new DataMappingImportField("purchaseOrderKeyPurchaseUnitID", esRecordOrderSaleLine.purchaseOrderKeyPurchaseUnitID)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLine.exportFieldMap, "purchaseOrderPriceExTax"), new DataMappingImportField("purchaseOrderPriceExTax", esRecordOrderSaleLine.purchaseOrderPriceExTax)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLine.exportFieldMap, "purchaseOrderPriceIncTax"), new DataMappingImportField("purchaseOrderPriceIncTax", esRecordOrderSaleLine.purchaseOrderPriceIncTax)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLine.exportFieldMap, "purchaseOrderPriceTax"), new DataMappingImportField("purchaseOrderPriceTax", esRecordOrderSaleLine.purchaseOrderPriceTax)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLine.exportFieldMap, "purchaseOrderPriceTotalExTax"), new DataMappingImportField("purchaseOrderPriceTotalExTax", esRecordOrderSaleLine.purchaseOrderPriceTotalExTax)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLine.exportFieldMap, "purchaseOrderPriceTotalIncTax"), new DataMappingImportField("purchaseOrderPriceTotalIncTax", esRecordOrderSaleLine.purchaseOrderPriceTotalIncTax)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLine.exportFieldMap, "purchaseOrderPriceTotalTax"), new DataMappingImportField("purchaseOrderPriceTotalTax", esRecordOrderSaleLine.purchaseOrderPriceTotalTax)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLine.exportFieldMap, "locationCode"), new DataMappingImportField("locationCode", esRecordOrderSaleLine.locationCode)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLine.exportFieldMap, "locationName"), new DataMappingImportField("locationName", esRecordOrderSaleLine.locationName)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLine.exportFieldMap, "keyLocationID"), new DataMappingImportField("keyLocationID", esRecordOrderSaleLine.keyLocationID)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLine.exportFieldMap, "UNSPSC"), new DataMappingImportField("UNSPSC", esRecordOrderSaleLine.UNSPSC)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLine.exportFieldMap, "language"), new DataMappingImportField("language", esRecordOrderSaleLine.language)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLine.exportFieldMap, "quantity"), new DataMappingImportField("quantity", esRecordOrderSaleLine.quantity)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLine.exportFieldMap, "priceExTax"), new DataMappingImportField("priceExTax", esRecordOrderSaleLine.priceExTax)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLine.exportFieldMap, "priceIncTax"), new DataMappingImportField("priceIncTax", esRecordOrderSaleLine.priceIncTax)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLine.exportFieldMap, "priceTax"), new DataMappingImportField("priceTax", esRecordOrderSaleLine.priceTax)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLine.exportFieldMap, "priceTotalExTax"), new DataMappingImportField("priceTotalExTax", esRecordOrderSaleLine.priceTotalExTax)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLine.exportFieldMap, "priceTotalIncTax"), new DataMappingImportField("priceTotalIncTax", esRecordOrderSaleLine.priceTotalIncTax)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLine.exportFieldMap, "priceTotalTax"), new DataMappingImportField("priceTotalTax", esRecordOrderSaleLine.priceTotalTax)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLine.exportFieldMap, "priceTotalUndiscountedExTax"), new DataMappingImportField("priceTotalUndiscountedExTax", esRecordOrderSaleLine.priceTotalUndiscountedExTax)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLine.exportFieldMap, "priceTotalUndiscountedIncTax"), new DataMappingImportField("priceTotalUndiscountedIncTax", esRecordOrderSaleLine.priceTotalUndiscountedIncTax)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLine.exportFieldMap, "priceTotalUndiscountedTax"), new DataMappingImportField("priceTotalUndiscountedTax", esRecordOrderSaleLine.priceTotalUndiscountedTax)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLine.exportFieldMap, "priceUndiscountedExTax"), new DataMappingImportField("priceUndiscountedExTax", esRecordOrderSaleLine.priceUndiscountedExTax)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLine.exportFieldMap, "priceUndiscountedIncTax"), new DataMappingImportField("priceUndiscountedIncTax", esRecordOrderSaleLine.priceUndiscountedIncTax)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLine.exportFieldMap, "priceUndiscountedTax"), new DataMappingImportField("priceUndiscountedTax", esRecordOrderSaleLine.priceUndiscountedTax)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLine.exportFieldMap, "isPriceFree"), new DataMappingImportField("isPriceFree", esRecordOrderSaleLine.isPriceFree)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLine.exportFieldMap, "entitySetPrice"), new DataMappingImportField("entitySetPrice", esRecordOrderSaleLine.entitySetPrice)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLine.exportFieldMap, "keySellUnitID"), new DataMappingImportField("keySellUnitID", esRecordOrderSaleLine.keySellUnitID)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLine.exportFieldMap, "sellUnitBaseQuantity"), new DataMappingImportField("sellUnitBaseQuantity", esRecordOrderSaleLine.sellUnitBaseQuantity)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLine.exportFieldMap, "unitName"), new DataMappingImportField("unitName", esRecordOrderSaleLine.unitName)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLine.exportFieldMap, "priceReferenceCode"), new DataMappingImportField("priceReferenceCode", esRecordOrderSaleLine.priceReferenceCode)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLine.exportFieldMap, "priceReferenceType"), new DataMappingImportField("priceReferenceType", esRecordOrderSaleLine.priceReferenceType)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLine.exportFieldMap, "isKitted"), new DataMappingImportField("isKitted", esRecordOrderSaleLine.isKitted)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLine.exportFieldMap, "kittedProductSetPrice"), new DataMappingImportField("kittedProductSetPrice", esRecordOrderSaleLine.kittedProductSetPrice)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLine.exportFieldMap, "isReserved"), new DataMappingImportField("isReserved", esRecordOrderSaleLine.isReserved)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLine.exportFieldMap, "keyProductID"), new DataMappingImportField("keyProductID", esRecordOrderSaleLine.keyProductID)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLine.exportFieldMap, "productCode"), new DataMappingImportField("productCode", esRecordOrderSaleLine.productCode)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLine.exportFieldMap, "productName"), new DataMappingImportField("productName", esRecordOrderSaleLine.productName)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLine.exportFieldMap, "productDescription"), new DataMappingImportField("productDescription", esRecordOrderSaleLine.productDescription)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLine.exportFieldMap, "purchaseOrderProductCode"), new DataMappingImportField("purchaseOrderProductCode", esRecordOrderSaleLine.purchaseOrderProductCode)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLine.exportFieldMap, "width"), new DataMappingImportField("width", esRecordOrderSaleLine.width)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLine.exportFieldMap, "height"), new DataMappingImportField("height", esRecordOrderSaleLine.height)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLine.exportFieldMap, "depth"), new DataMappingImportField("depth", esRecordOrderSaleLine.depth)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLine.exportFieldMap, "volume"), new DataMappingImportField("volume", esRecordOrderSaleLine.volume)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLine.exportFieldMap, "weight"), new DataMappingImportField("weight", esRecordOrderSaleLine.weight)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLine.exportFieldMap, "widthUnitMeasureCode"), new DataMappingImportField("widthUnitMeasureCode", esRecordOrderSaleLine.widthUnitMeasureCode)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLine.exportFieldMap, "heightUnitMeasureCode"), new DataMappingImportField("heightUnitMeasureCode", esRecordOrderSaleLine.heightUnitMeasureCode)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLine.exportFieldMap, "depthUnitMeasureCode"), new DataMappingImportField("depthUnitMeasureCode", esRecordOrderSaleLine.depthUnitMeasureCode)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLine.exportFieldMap, "volumeUnitMeasureCode"), new DataMappingImportField("volumeUnitMeasureCode", esRecordOrderSaleLine.volumeUnitMeasureCode)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLine.exportFieldMap, "weightUnitMeasureCode"), new DataMappingImportField("weightUnitMeasureCode", esRecordOrderSaleLine.weightUnitMeasureCode)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLine.exportFieldMap, "keyDownloadID"), new DataMappingImportField("keyDownloadID", esRecordOrderSaleLine.keyDownloadID)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLine.exportFieldMap, "downloadCode"), new DataMappingImportField("downloadCode", esRecordOrderSaleLine.downloadCode)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLine.exportFieldMap, "downloadName"), new DataMappingImportField("downloadName", esRecordOrderSaleLine.downloadName)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLine.exportFieldMap, "downloadDescription"), new DataMappingImportField("downloadDescription", esRecordOrderSaleLine.downloadDescription)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLine.exportFieldMap, "purchaseOrderDownloadCode"), new DataMappingImportField("purchaseOrderDownloadCode", esRecordOrderSaleLine.purchaseOrderDownloadCode)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLine.exportFieldMap, "keyLabourID"), new DataMappingImportField("keyLabourID", esRecordOrderSaleLine.keyLabourID)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLine.exportFieldMap, "labourCode"), new DataMappingImportField("labourCode", esRecordOrderSaleLine.labourCode)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLine.exportFieldMap, "labourName"), new DataMappingImportField("labourName", esRecordOrderSaleLine.labourName)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLine.exportFieldMap, "labourDescription"), new DataMappingImportField("labourDescription", esRecordOrderSaleLine.labourDescription)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLine.exportFieldMap, "purchaseOrderLabourCode"), new DataMappingImportField("purchaseOrderLabourCode", esRecordOrderSaleLine.purchaseOrderLabourCode)));
                                // The line's incoming internalID is written as is. It may be
                                // replaced after the insert by the value read back with the line
                                // mapping's record-ID select.
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLine.exportFieldMap, "internalID"), new DataMappingImportField("internalID", esRecordOrderSaleLine.internalID)));

                                // Same helper call as for the header, using the line mapping's
                                // exportFieldMap, so fields missing from that map are handled by
                                // the helper the same way for every line.
                                setOrderedInsertPrepareStatementField(dbCommand, orderSaleImportLine.exportFieldMap, importOrdered, writeDataWithPreparedStatements, ref builtInsertSQLStatement);

                                Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", 108, builtInsertSQLStatement, DATA_SOURCE_INTERNAL_NAME);

                                // Command
                                dbCommand.CommandText = builtInsertSQLStatement;

                                // Prepare
                                dbCommand.Prepare();

                                // Execute
                                rowsUpdated = dbCommand.ExecuteNonQuery();
                                // Removes the parameters attached for this row, because this
                                // command object is reused for the next line. Without the clear,
                                // later rows would carry earlier rows' parameters as well.
                                dbCommand.Parameters.Clear();

                                // check success
                                if (rowsUpdated == 1)
                                {
                                    // Reading the line's stored key back is optional. Without it,
                                    // taxes, deliveries and attributes link to the line through
                                    // whatever internalID the caller supplied.
                                    if (!string.IsNullOrWhiteSpace(orderSaleImportLine.buildDataQuerySelectRecordIDQuery))
                                    {
                                        Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", 108, orderSaleImportLine.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);

                                        // The select runs on the same command within the same
                                        // transaction, straight after the insert.
                                        dbCommand.CommandText = orderSaleImportLine.buildDataQuerySelectRecordIDQuery;
                                        dbCommand.Prepare();

                                        SQLiteDataReader dbCommandDataReader;
                                        dbCommandDataReader = dbCommand.ExecuteReader();
                                        // Cleared again right after the select starts, so the next
                                        // line's insert begins with an empty parameter collection.
                                        dbCommand.Parameters.Clear();

                                        if (dbCommandDataReader.Read())
                                        {
                                            // The stored line key replaces the record's
                                            // internalID. The tax, delivery, profile and attribute
                                            // sections read it back as keySalesOrderLineID, so
                                            // this section must run before them.
                                            esRecordOrderSaleLine.internalID = dbCommandDataReader[0].ToString();
                                        }

                                        dbCommandDataReader.Close();
                                    }
                                }
                                else
                                {
                                    // One line that does not affect exactly one row stops the rest
                                    // of the order. The remaining lines in this loop are still
                                    // attempted, because only the later sections test this flag.
                                    bDataWriteOk = false;
                                }
                            }
                        }
                    }

                    // do the rest
                    if (bDataWriteOk && orderSaleImportLineText != null && orderSaleImportLineText.adaptorDataSource != null && orderSaleImportLineText.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.SQLITE3 && orderSaleImportLineText.adaptorDataSource.adaptorDataSourceID == orderSaleDataSourceID)
                    {
                        // Fresh command for the text-line section, bound to the shared connection
                        // and transaction.
                        dbCommand = new SQLiteCommand();
                        dbCommand.Connection = dbConn;
                        if (orderSaleImportDataSource.writeDataWithTransactions)
                        {
                            dbCommand.Transaction = dbTransaction;
                        }

                        // Restarts at zero and counts every line again, so a text line gets the
                        // same lineNumber it would have had in a single combined pass over the
                        // order.
                        int importLineCount = 0;
                        // Walks the full line list a second time and picks out only the text
                        // lines, leaving the others to the section above.
                        foreach (ESDRecordOrderSaleLine esRecordOrderSaleLine in esRecordSalesOrder.lines)
                        {
                            importLineCount++;

                            // The exact complement of the test in the non-text section, so each
                            // line is written by exactly one of the two sections, provided both
                            // mappings pass their guards.
                            if (esRecordOrderSaleLine.lineType.ToUpper() == "TEXT")
                            {
                                // Save field values for this PreparedStatement
                                builtInsertSQLStatement = orderSaleImportLineText.builtDataQuery;

                                // Set Parameters
                                importOrdered = new List<KeyValuePair<int, DataMappingImportField>>();

                                // lineNumber here matches the order position. For example, a text
                                // line that is third in the list is written with 3 even when it is
                                // the only text line.
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "lineNumber"), new DataMappingImportField("lineNumber", importLineCount)));
                                // Text lines link to the order through the same header key as the
                                // other lines.
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "keySalesOrderID"), new DataMappingImportField("keySalesOrderID", esRecordSalesOrder.keySalesOrderID)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "lineType"), new DataMappingImportField("lineType", esRecordOrderSaleLine.lineType)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "purchaseOrderLineCode"), new DataMappingImportField("purchaseOrderLineCode", esRecordOrderSaleLine.purchaseOrderLineCode)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "purchaseOrderLineNumber"), new DataMappingImportField("purchaseOrderLineNumber", esRecordOrderSaleLine.purchaseOrderLineNumber)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "purchaseOrderUnitName"), new DataMappingImportField("purchaseOrderUnitName", esRecordOrderSaleLine.purchaseOrderUnitName)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "purchaseOrderKeyPurchaseUnitID"), new DataMappingImportField("purchaseOrderKeyPurchaseUnitID", esRecordOrderSaleLine.purchaseOrderKeyPurchaseUnitID)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "purchaseOrderPriceExTax"), new DataMappingImportField("purchaseOrderPriceExTax", esRecordOrderSaleLine.purchaseOrderPriceExTax)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "purchaseOrderPriceIncTax"), new DataMappingImportField("purchaseOrderPriceIncTax", esRecordOrderSaleLine.purchaseOrderPriceIncTax)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "purchaseOrderPriceTax"), new DataMappingImportField("purchaseOrderPriceTax", esRecordOrderSaleLine.purchaseOrderPriceTax)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "purchaseOrderPriceTotalExTax"), new DataMappingImportField("purchaseOrderPriceTotalExTax", esRecordOrderSaleLine.purchaseOrderPriceTotalExTax)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "purchaseOrderPriceTotalIncTax"), new DataMappingImportField("purchaseOrderPriceTotalIncTax", esRecordOrderSaleLine.purchaseOrderPriceTotalIncTax)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "purchaseOrderPriceTotalTax"), new DataMappingImportField("purchaseOrderPriceTotalTax", esRecordOrderSaleLine.purchaseOrderPriceTotalTax)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "locationCode"), new DataMappingImportField("locationCode", esRecordOrderSaleLine.locationCode)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "locationName"), new DataMappingImportField("locationName", esRecordOrderSaleLine.locationName)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "keyLocationID"), new DataMappingImportField("keyLocationID", esRecordOrderSaleLine.keyLocationID)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "UNSPSC"), new DataMappingImportField("UNSPSC", esRecordOrderSaleLine.UNSPSC)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "language"), new DataMappingImportField("language", esRecordOrderSaleLine.language)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "quantity"), new DataMappingImportField("quantity", esRecordOrderSaleLine.quantity)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "priceExTax"), new DataMappingImportField("priceExTax", esRecordOrderSaleLine.priceExTax)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "priceIncTax"), new DataMappingImportField("priceIncTax", esRecordOrderSaleLine.priceIncTax)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "priceTax"), new DataMappingImportField("priceTax", esRecordOrderSaleLine.priceTax)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "priceTotalExTax"), new DataMappingImportField("priceTotalExTax", esRecordOrderSaleLine.priceTotalExTax)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "priceTotalIncTax"), new DataMappingImportField("priceTotalIncTax", esRecordOrderSaleLine.priceTotalIncTax)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "priceTotalTax"), new DataMappingImportField("priceTotalTax", esRecordOrderSaleLine.priceTotalTax)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "priceTotalUndiscountedExTax"), new DataMappingImportField("priceTotalUndiscountedExTax", esRecordOrderSaleLine.priceTotalUndiscountedExTax)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "priceTotalUndiscountedIncTax"), new DataMappingImportField("priceTotalUndiscountedIncTax", esRecordOrderSaleLine.priceTotalUndiscountedIncTax)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "priceTotalUndiscountedTax"), new DataMappingImportField("priceTotalUndiscountedTax", esRecordOrderSaleLine.priceTotalUndiscountedTax)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "priceUndiscountedExTax"), new DataMappingImportField("priceUndiscountedExTax", esRecordOrderSaleLine.priceUndiscountedExTax)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "priceUndiscountedIncTax"), new DataMappingImportField("priceUndiscountedIncTax", esRecordOrderSaleLine.priceUndiscountedIncTax)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "priceUndiscountedTax"), new DataMappingImportField("priceUndiscountedTax", esRecordOrderSaleLine.priceUndiscountedTax)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "isPriceFree"), new DataMappingImportField("isPriceFree", esRecordOrderSaleLine.isPriceFree)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "entitySetPrice"), new DataMappingImportField("entitySetPrice", esRecordOrderSaleLine.entitySetPrice)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "keySellUnitID"), new DataMappingImportField("keySellUnitID", esRecordOrderSaleLine.keySellUnitID)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "sellUnitBaseQuantity"), new DataMappingImportField("sellUnitBaseQuantity", esRecordOrderSaleLine.sellUnitBaseQuantity)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "unitName"), new DataMappingImportField("unitName", esRecordOrderSaleLine.unitName)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "priceReferenceCode"), new DataMappingImportField("priceReferenceCode", esRecordOrderSaleLine.priceReferenceCode)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "priceReferenceType"), new DataMappingImportField("priceReferenceType", esRecordOrderSaleLine.priceReferenceType)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "isKitted"), new DataMappingImportField("isKitted", esRecordOrderSaleLine.isKitted)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "kittedProductSetPrice"), new DataMappingImportField("kittedProductSetPrice", esRecordOrderSaleLine.kittedProductSetPrice)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "isReserved"), new DataMappingImportField("isReserved", esRecordOrderSaleLine.isReserved)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "keyProductID"), new DataMappingImportField("keyProductID", esRecordOrderSaleLine.keyProductID)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "productCode"), new DataMappingImportField("productCode", esRecordOrderSaleLine.productCode)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "productName"), new DataMappingImportField("productName", esRecordOrderSaleLine.productName)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "productDescription"), new DataMappingImportField("productDescription", esRecordOrderSaleLine.productDescription)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "purchaseOrderProductCode"), new DataMappingImportField("purchaseOrderProductCode", esRecordOrderSaleLine.purchaseOrderProductCode)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "width"), new DataMappingImportField("width", esRecordOrderSaleLine.width)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "height"), new DataMappingImportField("height", esRecordOrderSaleLine.height)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "depth"), new DataMappingImportField("depth", esRecordOrderSaleLine.depth)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "volume"), new DataMappingImportField("volume", esRecordOrderSaleLine.volume)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "weight"), new DataMappingImportField("weight", esRecordOrderSaleLine.weight)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "widthUnitMeasureCode"), new DataMappingImportField("widthUnitMeasureCode", esRecordOrderSaleLine.widthUnitMeasureCode)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "heightUnitMeasureCode"), new DataMappingImportField("heightUnitMeasureCode", esRecordOrderSaleLine.heightUnitMeasureCode)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "depthUnitMeasureCode"), new DataMappingImportField("depthUnitMeasureCode", esRecordOrderSaleLine.depthUnitMeasureCode)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "volumeUnitMeasureCode"), new DataMappingImportField("volumeUnitMeasureCode", esRecordOrderSaleLine.volumeUnitMeasureCode)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "weightUnitMeasureCode"), new DataMappingImportField("weightUnitMeasureCode", esRecordOrderSaleLine.weightUnitMeasureCode)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "keyDownloadID"), new DataMappingImportField("keyDownloadID", esRecordOrderSaleLine.keyDownloadID)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "downloadCode"), new DataMappingImportField("downloadCode", esRecordOrderSaleLine.downloadCode)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "downloadName"), new DataMappingImportField("downloadName", esRecordOrderSaleLine.downloadName)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "downloadDescription"), new DataMappingImportField("downloadDescription", esRecordOrderSaleLine.downloadDescription)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "purchaseOrderDownloadCode"), new DataMappingImportField("purchaseOrderDownloadCode", esRecordOrderSaleLine.purchaseOrderDownloadCode)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "keyLabourID"), new DataMappingImportField("keyLabourID", esRecordOrderSaleLine.keyLabourID)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "labourCode"), new DataMappingImportField("labourCode", esRecordOrderSaleLine.labourCode)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "labourName"), new DataMappingImportField("labourName", esRecordOrderSaleLine.labourName)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "labourDescription"), new DataMappingImportField("labourDescription", esRecordOrderSaleLine.labourDescription)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "purchaseOrderLabourCode"), new DataMappingImportField("purchaseOrderLabourCode", esRecordOrderSaleLine.purchaseOrderLabourCode)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "internalID"), new DataMappingImportField("internalID", esRecordOrderSaleLine.internalID)));
                                // The only field not sent in the non-text section. Apart from it,
                                // the field list matches that section's, so one mapping layout can
                                // serve both if desired.
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineText.exportFieldMap, "textDescription"), new DataMappingImportField("textDescription", esRecordOrderSaleLine.textDescription)));

                                // Builds the text line's statement from the text mapping's
                                // exportFieldMap and the value pairs.
                                setOrderedInsertPrepareStatementField(dbCommand, orderSaleImportLineText.exportFieldMap, importOrdered, writeDataWithPreparedStatements, ref builtInsertSQLStatement);

                                Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", 108, builtInsertSQLStatement, DATA_SOURCE_INTERNAL_NAME);

                                // Command
                                dbCommand.CommandText = builtInsertSQLStatement;

                                // Prepare
                                dbCommand.Prepare();

                                // Execute
                                rowsUpdated = dbCommand.ExecuteNonQuery();
                                // Clears this row's parameters before the command is reused for
                                // the next text line or for the record-ID select.
                                dbCommand.Parameters.Clear();

                                // check success
                                if (rowsUpdated == 1)
                                {
                                    // With a configured record-ID query, the text line's stored
                                    // key replaces its internalID before any child section reads
                                    // it.
                                    if (!string.IsNullOrWhiteSpace(orderSaleImportLineText.buildDataQuerySelectRecordIDQuery))
                                    {
                                        Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", 108, orderSaleImportLineText.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);

                                        dbCommand.CommandText = orderSaleImportLineText.buildDataQuerySelectRecordIDQuery;
                                        dbCommand.Prepare();

                                        SQLiteDataReader dbCommandDataReader;
                                        dbCommandDataReader = dbCommand.ExecuteReader();
                                        // Clears parameters again after starting the select,
                                        // keeping the next row's parameter set separate.
                                        dbCommand.Parameters.Clear();

                                        if (dbCommandDataReader.Read())
                                        {
                                            // The stored key from the text table replaces the
                                            // line's internalID, so taxes, deliveries and
                                            // attributes of a text line link to the text table's
                                            // key.
                                            esRecordOrderSaleLine.internalID = dbCommandDataReader[0].ToString();
                                        }

                                        dbCommandDataReader.Close();
                                    }
                                }
                                else
                                {
                                    // A text line that does not affect exactly one row fails the
                                    // order and stops every later section.
                                    bDataWriteOk = false;
                                }
                            }
                        }
                    }

                    // do the rest
                    if (bDataWriteOk && orderSaleImportLineTax != null && orderSaleImportLineTax.adaptorDataSource != null && orderSaleImportLineTax.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.SQLITE3 && orderSaleImportLineTax.adaptorDataSource.adaptorDataSourceID == orderSaleDataSourceID)
                    {
                        // Fresh command for the line-tax section on the shared connection and
                        // transaction.
                        dbCommand = new SQLiteCommand();
                        dbCommand.Connection = dbConn;
                        if (orderSaleImportDataSource.writeDataWithTransactions)
                        {
                            dbCommand.Transaction = dbTransaction;
                        }

                        // Counts every line, including lines with no taxes, so each tax row's
                        // lineNumber names the position of its line. For example, two taxes on the
                        // third line both get lineNumber 3.
                        int importLineCount = 0;
                        // The order's lines are walked in the same order as in the line sections,
                        // which keeps this count in step with the lineNumber values written there.
                        foreach (ESDRecordOrderSaleLine esRecordOrderSaleLine in esRecordSalesOrder.lines)
                        {
                            // Incremented once per line, outside the tax loop, so every tax of the
                            // same line shares the same number.
                            importLineCount++;

                            // A line with an empty taxes collection adds nothing here. A null
                            // collection throws, and the inner catch records it.
                            foreach (ESDRecordOrderLineTax esRecordOrderLineTax in esRecordOrderSaleLine.taxes)
                            {
                                // Save field values for this PreparedStatement
                                builtInsertSQLStatement = orderSaleImportLineTax.builtDataQuery;

                                // Set Parameters
                                importOrdered = new List<KeyValuePair<int, DataMappingImportField>>();

                                // The tax row carries the order key as well as the line key, so it
                                // can be joined to either.
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineTax.exportFieldMap, "keySalesOrderID"), new DataMappingImportField("keySalesOrderID", esRecordSalesOrder.keySalesOrderID)));
                                // keySalesOrderLineID comes from the line's internalID, which the
                                // line sections may have replaced with the stored key. If neither
                                // line mapping ran or read back an ID, the caller's value is used.
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineTax.exportFieldMap, "keySalesOrderLineID"), new DataMappingImportField("keySalesOrderLineID", esRecordOrderSaleLine.internalID)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineTax.exportFieldMap, "keyTaxcodeID"), new DataMappingImportField("keyTaxcodeID", esRecordOrderLineTax.keyTaxcodeID)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineTax.exportFieldMap, "taxcode"), new DataMappingImportField("taxcode", esRecordOrderLineTax.taxcode)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineTax.exportFieldMap, "taxcodeLabel"), new DataMappingImportField("taxcodeLabel", esRecordOrderLineTax.taxcodeLabel)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineTax.exportFieldMap, "taxRate"), new DataMappingImportField("taxRate", esRecordOrderLineTax.taxRate)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineTax.exportFieldMap, "language"), new DataMappingImportField("language", esRecordOrderLineTax.language)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineTax.exportFieldMap, "quantity"), new DataMappingImportField("quantity", esRecordOrderLineTax.quantity)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineTax.exportFieldMap, "priceTax"), new DataMappingImportField("priceTax", esRecordOrderLineTax.priceTax)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineTax.exportFieldMap, "priceTotalTax"), new DataMappingImportField("priceTotalTax", esRecordOrderLineTax.priceTotalTax)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineTax.exportFieldMap, "internalID"), new DataMappingImportField("internalID", esRecordOrderLineTax.internalID)));
                                // Written last in the list, but position in the mapping, not order
                                // of Add calls, decides which column receives it.
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineTax.exportFieldMap, "lineNumber"), new DataMappingImportField("lineNumber", importLineCount)));

                                // Builds the tax insert from the tax mapping's exportFieldMap.
                                setOrderedInsertPrepareStatementField(dbCommand, orderSaleImportLineTax.exportFieldMap, importOrdered, writeDataWithPreparedStatements, ref builtInsertSQLStatement);

                                Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", 108, builtInsertSQLStatement, DATA_SOURCE_INTERNAL_NAME);

                                // Command
                                dbCommand.CommandText = builtInsertSQLStatement;

                                // Prepare
                                dbCommand.Prepare();

                                // Execute
                                rowsUpdated = dbCommand.ExecuteNonQuery();
                                // Clears the tax row's parameters before the select and before the
                                // next tax row reuses the command.
                                dbCommand.Parameters.Clear();

                                // check success
                                if (rowsUpdated == 1)
                                {
                                    // With a record-ID query configured, each tax gets its stored
                                    // key written back into its internalID.
                                    if (!string.IsNullOrWhiteSpace(orderSaleImportLineTax.buildDataQuerySelectRecordIDQuery))
                                    {
                                        Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", 108, orderSaleImportLineTax.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);

                                        dbCommand.CommandText = orderSaleImportLineTax.buildDataQuerySelectRecordIDQuery;
                                        dbCommand.Prepare();

                                        SQLiteDataReader dbCommandDataReader;
                                        // The select runs with an empty parameter collection,
                                        // since the insert's parameters were cleared just above.
                                        dbCommandDataReader = dbCommand.ExecuteReader();

                                        if (dbCommandDataReader.Read())
                                        {
                                            // Only the tax record is updated. No later section
                                            // reads line-tax keys.
                                            esRecordOrderLineTax.internalID = dbCommandDataReader[0].ToString();
                                        }

                                        dbCommandDataReader.Close();
                                    }
                                }
                                else
                                {
                                    // A tax insert that does not affect exactly one row stops all
                                    // later sections. The remaining taxes in this loop are still
                                    // attempted.
                                    bDataWriteOk = false;
                                }
                            }
                        }
                    }

                    // do the rest
                    if (bDataWriteOk && orderSaleImportProductDelivery != null && orderSaleImportProductDelivery.adaptorDataSource != null && orderSaleImportProductDelivery.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.SQLITE3 && orderSaleImportProductDelivery.adaptorDataSource.adaptorDataSourceID == orderSaleDataSourceID)
                    {
                        // Fresh command for the delivery section on the shared connection and
                        // transaction.
                        dbCommand = new SQLiteCommand();
                        dbCommand.Connection = dbConn;
                        if (orderSaleImportDataSource.writeDataWithTransactions)
                        {
                            dbCommand.Transaction = dbTransaction;
                        }

                        // Counts every line so a delivery's lineNumber matches its line's position
                        // in the order, the same scheme the tax section uses.
                        int importLineCount = 0;
                        foreach (ESDRecordOrderSaleLine esRecordOrderSaleLine in esRecordSalesOrder.lines)
                        {
                            // Incremented before the deliveries of the line are visited, so the
                            // first line's deliveries get lineNumber 1.
                            importLineCount++;

                            // Lines with no deliveries write nothing here. Several deliveries on
                            // one line each get their own row sharing the line's number.
                            foreach (ESDRecordOrderProductDelivery esRecordOrderProductDelivery in esRecordOrderSaleLine.productDeliveries)
                            {
                                // Save field values for this PreparedStatement
                                builtInsertSQLStatement = orderSaleImportProductDelivery.builtDataQuery;

                                // Set Parameters
                                importOrdered = new List<KeyValuePair<int, DataMappingImportField>>();

                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportProductDelivery.exportFieldMap, "keySalesOrderID"), new DataMappingImportField("keySalesOrderID", esRecordSalesOrder.keySalesOrderID)));
                                // Links the delivery to its line through the line's internalID,
                                // which may already hold the key read back in a line section.
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportProductDelivery.exportFieldMap, "keySalesOrderLineID"), new DataMappingImportField("keySalesOrderLineID", esRecordOrderSaleLine.internalID)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportProductDelivery.exportFieldMap, "quantity"), new DataMappingImportField("quantity", esRecordOrderProductDelivery.quantity)));
                                // Dates and codes are taken from the delivery record as they are.
                                // Any formatting of them happens in the helper.
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportProductDelivery.exportFieldMap, "deliveryDate"), new DataMappingImportField("deliveryDate", esRecordOrderProductDelivery.deliveryDate)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportProductDelivery.exportFieldMap, "invoiceCode"), new DataMappingImportField("invoiceCode", esRecordOrderProductDelivery.invoiceCode)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportProductDelivery.exportFieldMap, "invoiceLineCode"), new DataMappingImportField("invoiceLineCode", esRecordOrderProductDelivery.invoiceLineCode)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportProductDelivery.exportFieldMap, "deliveryCode"), new DataMappingImportField("deliveryCode", esRecordOrderProductDelivery.deliveryCode)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportProductDelivery.exportFieldMap, "deliveryLineCode"), new DataMappingImportField("deliveryLineCode", esRecordOrderProductDelivery.deliveryLineCode)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportProductDelivery.exportFieldMap, "internalID"), new DataMappingImportField("internalID", esRecordOrderProductDelivery.internalID)));
                                // lineNumber comes from the running line count, not from the
                                // delivery record.
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportProductDelivery.exportFieldMap, "lineNumber"), new DataMappingImportField("lineNumber", importLineCount)));

                                // Builds the delivery insert from the delivery mapping's
                                // exportFieldMap.
                                setOrderedInsertPrepareStatementField(dbCommand, orderSaleImportProductDelivery.exportFieldMap, importOrdered, writeDataWithPreparedStatements, ref builtInsertSQLStatement);

                                Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", 108, builtInsertSQLStatement, DATA_SOURCE_INTERNAL_NAME);

                                // Command
                                dbCommand.CommandText = builtInsertSQLStatement;

                                // Prepare
                                dbCommand.Prepare();

                                // Execute
                                rowsUpdated = dbCommand.ExecuteNonQuery();
                                // Clears the delivery row's parameters before reusing the command.
                                dbCommand.Parameters.Clear();


                                // check success
                                if (rowsUpdated == 1)
                                {
                                    // An optional read-back of the delivery's stored key, using
                                    // the same pattern as the earlier sections.
                                    if (!string.IsNullOrWhiteSpace(orderSaleImportProductDelivery.buildDataQuerySelectRecordIDQuery))
                                    {
                                        Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", 108, orderSaleImportProductDelivery.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);

                                        dbCommand.CommandText = orderSaleImportProductDelivery.buildDataQuerySelectRecordIDQuery;
                                        dbCommand.Prepare();

                                        SQLiteDataReader dbCommandDataReader;
                                        dbCommandDataReader = dbCommand.ExecuteReader();

                                        if (dbCommandDataReader.Read())
                                        {
                                            // Only the delivery record is updated. No later
                                            // section reads delivery keys.
                                            esRecordOrderProductDelivery.internalID = dbCommandDataReader[0].ToString();
                                        }

                                        dbCommandDataReader.Close();
                                    }
                                }
                                else
                                {
                                    // A failed delivery insert stops every later section,
                                    // including profiles, attributes, surcharges and payments.
                                    bDataWriteOk = false;
                                }
                            }
                        }
                    }

                    // do the rest
                    if (bDataWriteOk && orderSaleImportLineAttributeProfile != null && orderSaleImportLineAttributeProfile.adaptorDataSource != null && orderSaleImportLineAttributeProfile.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.SQLITE3 && orderSaleImportLineAttributeProfile.adaptorDataSource.adaptorDataSourceID == orderSaleDataSourceID)
                    {
                        // Fresh command for the attribute-profile section on the shared connection
                        // and transaction.
                        dbCommand = new SQLiteCommand();
                        dbCommand.Connection = dbConn;
                        if (orderSaleImportDataSource.writeDataWithTransactions)
                        {
                            dbCommand.Transaction = dbTransaction;
                        }

                        // Line position counter, the same scheme as the tax and delivery sections,
                        // so profiles can be tied back to their line by number.
                        int importLineCount = 0;
                        // Per-line profile counter. It is reset for every line, so numbering
                        // restarts at one on each line.
                        int importLineAttributeProfileOrderCount = 0;

                        foreach (ESDRecordOrderSaleLine esRecordOrderSaleLine in esRecordSalesOrder.lines)
                        {
                            importLineCount++;
                            // The reset is what makes the profile numbering per line. For example,
                            // a first line with two profiles writes 1 and 2, and a second line
                            // with one profile writes 1 again, not 3.
                            importLineAttributeProfileOrderCount = 0;

                            // The attributes collection of a line holds profiles; their attribute
                            // values are written in the next section.
                            foreach (ESDRecordOrderLineAttributeProfile esRecordOrderLineAttributeProfilet in esRecordOrderSaleLine.attributes)
                            {
                                // Incremented before the row is built, so the first profile of a
                                // line is numbered 1.
                                importLineAttributeProfileOrderCount++;

                                // Save field values for this PreparedStatement
                                builtInsertSQLStatement = orderSaleImportLineAttributeProfile.builtDataQuery;

                                // Set Parameters
                                importOrdered = new List<KeyValuePair<int, DataMappingImportField>>();

                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineAttributeProfile.exportFieldMap, "keySalesOrderID"), new DataMappingImportField("keySalesOrderID", esRecordSalesOrder.keySalesOrderID)));
                                // Links the profile to its line through the line's internalID,
                                // which may be the stored key read back in a line section.
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineAttributeProfile.exportFieldMap, "keySalesOrderLineID"), new DataMappingImportField("keySalesOrderLineID", esRecordOrderSaleLine.internalID)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineAttributeProfile.exportFieldMap, "keyAttributeProfileID"), new DataMappingImportField("keyAttributeProfileID", esRecordOrderLineAttributeProfilet.keyAttributeProfileID)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineAttributeProfile.exportFieldMap, "profileCode"), new DataMappingImportField("profileCode", esRecordOrderLineAttributeProfilet.profileCode)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineAttributeProfile.exportFieldMap, "profileName"), new DataMappingImportField("profileName", esRecordOrderLineAttributeProfilet.profileName)));
                                // attributeProfileLineNumber is the profile's position within its
                                // own line, not within the whole order.
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineAttributeProfile.exportFieldMap, "attributeProfileLineNumber"), new DataMappingImportField("attributeProfileLineNumber", importLineAttributeProfileOrderCount)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineAttributeProfile.exportFieldMap, "internalID"), new DataMappingImportField("internalID", esRecordOrderLineAttributeProfilet.internalID)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineAttributeProfile.exportFieldMap, "lineNumber"), new DataMappingImportField("lineNumber", importLineCount)));

                                // Builds the profile insert from the profile mapping's
                                // exportFieldMap.
                                setOrderedInsertPrepareStatementField(dbCommand, orderSaleImportLineAttributeProfile.exportFieldMap, importOrdered, writeDataWithPreparedStatements, ref builtInsertSQLStatement);

                                Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", 108, builtInsertSQLStatement, DATA_SOURCE_INTERNAL_NAME);

                                // Command
                                dbCommand.CommandText = builtInsertSQLStatement;

                                // Prepare
                                dbCommand.Prepare();

                                // Execute
                                rowsUpdated = dbCommand.ExecuteNonQuery();
                                // Clears the profile row's parameters before the command is
                                // reused.
                                dbCommand.Parameters.Clear();

                                // check success
                                if (rowsUpdated == 1)
                                {
                                    // With a record-ID query configured, the profile's stored key
                                    // is read back so the attribute-value rows can reference it.
                                    if (!string.IsNullOrWhiteSpace(orderSaleImportLineAttributeProfile.buildDataQuerySelectRecordIDQuery))
                                    {
                                        Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", 108, orderSaleImportLineAttributeProfile.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);

                                        dbCommand.CommandText = orderSaleImportLineAttributeProfile.buildDataQuerySelectRecordIDQuery;
                                        dbCommand.Prepare();

                                        SQLiteDataReader dbCommandDataReader;
                                        dbCommandDataReader = dbCommand.ExecuteReader();

                                        if (dbCommandDataReader.Read())
                                        {
                                            // The profile's internalID becomes the stored key. The
                                            // attribute section sends it as
                                            // keySalesOrderLineAttributeProfileID, which is why
                                            // this section comes first.
                                            esRecordOrderLineAttributeProfilet.internalID = dbCommandDataReader[0].ToString();
                                        }

                                        dbCommandDataReader.Close();
                                    }
                                }
                                else
                                {
                                    // A profile insert that does not affect exactly one row stops
                                    // every later section, including all attribute values.
                                    bDataWriteOk = false;
                                }
                            }
                        }
                    }

                    // do the rest
                    if (bDataWriteOk && orderSaleImportLineAttribute != null && orderSaleImportLineAttribute.adaptorDataSource != null && orderSaleImportLineAttribute.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.SQLITE3 && orderSaleImportLineAttribute.adaptorDataSource.adaptorDataSourceID == orderSaleDataSourceID)
                    {
                        // Fresh command for the attribute-value section on the shared connection
                        // and transaction.
                        dbCommand = new SQLiteCommand();
                        dbCommand.Connection = dbConn;
                        if (orderSaleImportDataSource.writeDataWithTransactions)
                        {
                            dbCommand.Transaction = dbTransaction;
                        }

                        // Counts lines exactly as in the profile section, so a value row's
                        // lineNumber matches its profile's lineNumber.
                        int importLineCount = 0;
                        // Per-line profile counter, reset per line as in the profile section, so
                        // each value row repeats its profile's attributeProfileLineNumber.
                        int importLineAttributeProfileOrderCount = 0;

                        foreach (ESDRecordOrderSaleLine esRecordOrderSaleLine in esRecordSalesOrder.lines)
                        {
                            importLineCount++;
                            // Resetting here keeps the numbering identical to the profile section,
                            // so values join to profiles by line and profile number even when no
                            // keys were read back.
                            importLineAttributeProfileOrderCount = 0;

                            foreach (ESDRecordOrderLineAttributeProfile esRecordOrderLineAttributeProfilet in esRecordOrderSaleLine.attributes)
                            {
                                // Counted per profile, not per value. Three values in the second
                                // profile of a line all get attributeProfileLineNumber 2.
                                importLineAttributeProfileOrderCount++;

                                // A profile with no values writes nothing here. A null values
                                // collection throws, and the inner catch records it.
                                foreach (ESDRecordOrderLineAttribute esRecordOrderLineAttributet in esRecordOrderLineAttributeProfilet.values)
                                {
                                    // Save field values for this PreparedStatement
                                    builtInsertSQLStatement = orderSaleImportLineAttribute.builtDataQuery;

                                    // Set Parameters
                                    importOrdered = new List<KeyValuePair<int, DataMappingImportField>>();
                                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineAttribute.exportFieldMap, "keySalesOrderID"), new DataMappingImportField("keySalesOrderID", esRecordSalesOrder.keySalesOrderID)));
                                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineAttribute.exportFieldMap, "keySalesOrderLineID"), new DataMappingImportField("keySalesOrderLineID", esRecordOrderSaleLine.internalID)));
                                    // keyAttributeProfileID is the profile's own key from the
                                    // record, distinct from the stored profile row key sent on the
                                    // next field.
                                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineAttribute.exportFieldMap, "keyAttributeProfileID"), new DataMappingImportField("keyAttributeProfileID", esRecordOrderLineAttributeProfilet.keyAttributeProfileID)));
                                    // The profile's internalID, which holds the stored profile row
                                    // key when the profile section read one back, or the caller's
                                    // value otherwise.
                                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineAttribute.exportFieldMap, "keySalesOrderLineAttributeProfileID"), new DataMappingImportField("keySalesOrderLineAttributeProfileID", esRecordOrderLineAttributeProfilet.internalID)));
                                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineAttribute.exportFieldMap, "keyAttributeID"), new DataMappingImportField("keyAttributeID", esRecordOrderLineAttributet.keyAttributeID)));
                                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineAttribute.exportFieldMap, "attributeCode"), new DataMappingImportField("attributeCode", esRecordOrderLineAttributet.attributeCode)));
                                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineAttribute.exportFieldMap, "attributeName"), new DataMappingImportField("attributeName", esRecordOrderLineAttributet.attributeName)));
                                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineAttribute.exportFieldMap, "attributeValue"), new DataMappingImportField("attributeValue", esRecordOrderLineAttributet.attributeValue)));
                                    // Repeats the profile's position within its line, which is the
                                    // same value the profile section wrote for that profile.
                                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineAttribute.exportFieldMap, "attributeProfileLineNumber"), new DataMappingImportField("attributeProfileLineNumber", importLineAttributeProfileOrderCount)));
                                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineAttribute.exportFieldMap, "internalID"), new DataMappingImportField("internalID", esRecordOrderLineAttributet.internalID)));
                                    // The line's position in the order, matching the lineNumber
                                    // used by every other line child section.
                                    importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportLineAttribute.exportFieldMap, "lineNumber"), new DataMappingImportField("lineNumber", importLineCount)));

                                    // Builds the attribute-value insert from the attribute
                                    // mapping's exportFieldMap.
                                    setOrderedInsertPrepareStatementField(dbCommand, orderSaleImportLineAttribute.exportFieldMap, importOrdered, writeDataWithPreparedStatements, ref builtInsertSQLStatement);

                                    Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", 108, builtInsertSQLStatement, DATA_SOURCE_INTERNAL_NAME);

                                    // Command
                                    dbCommand.CommandText = builtInsertSQLStatement;

                                    // Prepare
                                    dbCommand.Prepare();

                                    // Execute
                                    rowsUpdated = dbCommand.ExecuteNonQuery();
                                    // Clears the value row's parameters before the command is
                                    // reused.
                                    dbCommand.Parameters.Clear();


                                    // check success
                                    if (rowsUpdated == 1)
                                    {
                                        // With a record-ID query configured, each attribute value
                                        // gets its stored key written back.
                                        if (!string.IsNullOrWhiteSpace(orderSaleImportLineAttribute.buildDataQuerySelectRecordIDQuery))
                                        {
                                            Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", 108, orderSaleImportLineAttribute.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);

                                            dbCommand.CommandText = orderSaleImportLineAttribute.buildDataQuerySelectRecordIDQuery;
                                            dbCommand.Prepare();

                                            SQLiteDataReader dbCommandDataReader;
                                            dbCommandDataReader = dbCommand.ExecuteReader();

                                            if (dbCommandDataReader.Read())
                                            {
                                                // Only the attribute value record is updated, since
                                                // no later section reads these keys.
                                                esRecordOrderLineAttributet.internalID = dbCommandDataReader[0].ToString();
                                            }

                                            dbCommandDataReader.Close();
                                        }
                                    }
                                    else
                                    {
                                        // A failed attribute-value insert stops the surcharge,
                                        // surcharge-tax and payment sections.
                                        bDataWriteOk = false;
                                    }
                                }
                            }
                        }
                    }

                    // do the rest
                    if (bDataWriteOk && orderSaleImportSurcharge != null && orderSaleImportSurcharge.adaptorDataSource != null && orderSaleImportSurcharge.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.SQLITE3 && orderSaleImportSurcharge.adaptorDataSource.adaptorDataSourceID == orderSaleDataSourceID)
                    {
                        // Fresh command for the surcharge section on the shared connection and
                        // transaction.
                        dbCommand = new SQLiteCommand();
                        dbCommand.Connection = dbConn;
                        if (orderSaleImportDataSource.writeDataWithTransactions)
                        {
                            dbCommand.Transaction = dbTransaction;
                        }


                        // Surcharges have their own numbering, independent of line numbers. The
                        // first surcharge is 1, the second 2, and so on.
                        int importLineSurchargeCount = 0;
                        // An order with no surcharges writes nothing here. A null surcharges
                        // collection throws, and the inner catch records it.
                        foreach (ESDRecordOrderSurcharge esRecordOrderSurcharge in esRecordSalesOrder.surcharges)
                        {
                            importLineSurchargeCount++;

                            // Save field values for this PreparedStatement
                            builtInsertSQLStatement = orderSaleImportSurcharge.builtDataQuery;

                            // Set Parameters
                            importOrdered = new List<KeyValuePair<int, DataMappingImportField>>();

                            // Surcharges link only to the order, through the header key read back
                            // or supplied by the caller.
                            importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportSurcharge.exportFieldMap, "keySalesOrderID"), new DataMappingImportField("keySalesOrderID", esRecordSalesOrder.keySalesOrderID)));
                            importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportSurcharge.exportFieldMap, "surchargeCode"), new DataMappingImportField("surchargeCode", esRecordOrderSurcharge.surchargeCode)));
                            importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportSurcharge.exportFieldMap, "surchargeLabel"), new DataMappingImportField("surchargeLabel", esRecordOrderSurcharge.surchargeLabel)));
                            importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportSurcharge.exportFieldMap, "surchargeDescription"), new DataMappingImportField("surchargeDescription", esRecordOrderSurcharge.surchargeDescription)));
                            importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportSurcharge.exportFieldMap, "language"), new DataMappingImportField("language", esRecordOrderSurcharge.language)));
                            importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportSurcharge.exportFieldMap, "priceExTax"), new DataMappingImportField("priceExTax", esRecordOrderSurcharge.priceExTax)));
                            importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportSurcharge.exportFieldMap, "priceIncTax"), new DataMappingImportField("priceIncTax", esRecordOrderSurcharge.priceIncTax)));
                            importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportSurcharge.exportFieldMap, "priceTax"), new DataMappingImportField("priceTax", esRecordOrderSurcharge.priceTax)));
                            importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportSurcharge.exportFieldMap, "priceUndiscountedExTax"), new DataMappingImportField("priceUndiscountedExTax", esRecordOrderSurcharge.priceUndiscountedExTax)));
                            importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportSurcharge.exportFieldMap, "priceUndiscountedIncTax"), new DataMappingImportField("priceUndiscountedIncTax", esRecordOrderSurcharge.priceUndiscountedIncTax)));
                            importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportSurcharge.exportFieldMap, "priceUndiscountedTax"), new DataMappingImportField("priceUndiscountedTax", esRecordOrderSurcharge.priceUndiscountedTax)));
                            // The running surcharge count, which the surcharge-tax section
                            // reproduces so tax rows can be tied to their surcharge by number.
                            importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportSurcharge.exportFieldMap, "surchargeLineNumber"), new DataMappingImportField("surchargeLineNumber", importLineSurchargeCount)));
                            // The caller's internalID is written as is and may be replaced after
                            // the insert by the stored key.
                            importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportSurcharge.exportFieldMap, "internalID"), new DataMappingImportField("internalID", esRecordOrderSurcharge.internalID)));

                            // Builds the surcharge insert from the surcharge mapping's
                            // exportFieldMap.
                            setOrderedInsertPrepareStatementField(dbCommand, orderSaleImportSurcharge.exportFieldMap, importOrdered, writeDataWithPreparedStatements, ref builtInsertSQLStatement);

                            Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", 108, builtInsertSQLStatement, DATA_SOURCE_INTERNAL_NAME);

                            // Command
                            dbCommand.CommandText = builtInsertSQLStatement;

                            // Prepare
                            dbCommand.Prepare();

                            // Execute
                            rowsUpdated = dbCommand.ExecuteNonQuery();
                            // Clears the surcharge row's parameters before the command is reused.
                            dbCommand.Parameters.Clear();

                            // check success
                            if (rowsUpdated == 1)
                            {
                                // With a record-ID query configured, the surcharge's stored key is
                                // read back for use by its taxes.
                                if (!string.IsNullOrWhiteSpace(orderSaleImportSurcharge.buildDataQuerySelectRecordIDQuery))
                                {
                                    Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", 108, orderSaleImportSurcharge.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);

                                    dbCommand.CommandText = orderSaleImportSurcharge.buildDataQuerySelectRecordIDQuery;
                                    dbCommand.Prepare();

                                    SQLiteDataReader dbCommandDataReader;
                                    dbCommandDataReader = dbCommand.ExecuteReader();
                                    // Clears parameters again after the select starts, so the next
                                    // surcharge insert begins with none attached.
                                    dbCommand.Parameters.Clear();

                                    if (dbCommandDataReader.Read())
                                    {
                                        // The surcharge's internalID becomes the stored key, which
                                        // the surcharge-tax section sends as
                                        // keySalesOrderSurchargeID.
                                        esRecordOrderSurcharge.internalID = dbCommandDataReader[0].ToString();
                                    }

                                    dbCommandDataReader.Close();
                                }
                            }
                            else
                            {
                                // A failed surcharge insert stops the surcharge-tax and payment
                                // sections.
                                bDataWriteOk = false;
                            }
                        }
                    }

                    // do the rest
                    if (bDataWriteOk && orderSaleImportSurchargeTax != null && orderSaleImportSurchargeTax.adaptorDataSource != null && orderSaleImportSurchargeTax.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.SQLITE3 && orderSaleImportSurchargeTax.adaptorDataSource.adaptorDataSourceID == orderSaleDataSourceID)
                    {
                        // Fresh command for the surcharge-tax section on the shared connection and
                        // transaction.
                        dbCommand = new SQLiteCommand();
                        dbCommand.Connection = dbConn;
                        if (orderSaleImportDataSource.writeDataWithTransactions)
                        {
                            dbCommand.Transaction = dbTransaction;
                        }

                        // Counts surcharges in the same order as the surcharge section, so each
                        // tax gets its surcharge's surchargeLineNumber.
                        int importLineSurchargeCount = 0;
                        foreach (ESDRecordOrderSurcharge esRecordOrderSurcharge in esRecordSalesOrder.surcharges)
                        {
                            // Incremented once per surcharge, outside the tax loop. Two taxes on
                            // the second surcharge both get 2.
                            importLineSurchargeCount++;

                            // Surcharge taxes use the same tax record type as line taxes. A
                            // surcharge with no taxes writes nothing here.
                            foreach (ESDRecordOrderLineTax esRecordOrderSurchargeTax in esRecordOrderSurcharge.taxes)
                            {
                                // Save field values for this PreparedStatement
                                builtInsertSQLStatement = orderSaleImportSurchargeTax.builtDataQuery;

                                // Set Parameters
                                importOrdered = new List<KeyValuePair<int, DataMappingImportField>>();

                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportSurchargeTax.exportFieldMap, "keySalesOrderID"), new DataMappingImportField("keySalesOrderID", esRecordSalesOrder.keySalesOrderID)));
                                // The surcharge's internalID, which holds the stored surcharge key
                                // when the surcharge section read one back, or the caller's value
                                // otherwise.
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportSurchargeTax.exportFieldMap, "keySalesOrderSurchargeID"), new DataMappingImportField("keySalesOrderSurchargeID", esRecordOrderSurcharge.internalID)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportSurchargeTax.exportFieldMap, "keyTaxcodeID"), new DataMappingImportField("keyTaxcodeID", esRecordOrderSurchargeTax.keyTaxcodeID)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportSurchargeTax.exportFieldMap, "taxcode"), new DataMappingImportField("taxcode", esRecordOrderSurchargeTax.taxcode)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportSurchargeTax.exportFieldMap, "taxcodeLabel"), new DataMappingImportField("taxcodeLabel", esRecordOrderSurchargeTax.taxcodeLabel)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportSurchargeTax.exportFieldMap, "taxRate"), new DataMappingImportField("taxRate", esRecordOrderSurchargeTax.taxRate)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportSurchargeTax.exportFieldMap, "language"), new DataMappingImportField("language", esRecordOrderSurchargeTax.language)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportSurchargeTax.exportFieldMap, "quantity"), new DataMappingImportField("quantity", esRecordOrderSurchargeTax.quantity)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportSurchargeTax.exportFieldMap, "priceTax"), new DataMappingImportField("priceTax", esRecordOrderSurchargeTax.priceTax)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportSurchargeTax.exportFieldMap, "priceTotalTax"), new DataMappingImportField("priceTotalTax", esRecordOrderSurchargeTax.priceTotalTax)));
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportSurchargeTax.exportFieldMap, "internalID"), new DataMappingImportField("internalID", esRecordOrderSurchargeTax.internalID)));
                                // The surcharge's position in the order, matching the
                                // surchargeLineNumber the surcharge section wrote.
                                importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportSurchargeTax.exportFieldMap, "surchargeLineNumber"), new DataMappingImportField("surchargeLineNumber", importLineSurchargeCount)));

                                // Builds the surcharge-tax insert from that mapping's
                                // exportFieldMap.
                                setOrderedInsertPrepareStatementField(dbCommand, orderSaleImportSurchargeTax.exportFieldMap, importOrdered, writeDataWithPreparedStatements, ref builtInsertSQLStatement);

                                Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", 108, builtInsertSQLStatement, DATA_SOURCE_INTERNAL_NAME);

                                // Command
                                dbCommand.CommandText = builtInsertSQLStatement;

                                // Prepare
                                dbCommand.Prepare();

                                // Execute
                                rowsUpdated = dbCommand.ExecuteNonQuery();
                                // Clears this row's parameters before the command is reused.
                                dbCommand.Parameters.Clear();

                                // check success
                                if (rowsUpdated == 1)
                                {
                                    // With a record-ID query configured, each surcharge tax gets
                                    // its stored key written back.
                                    if (!string.IsNullOrWhiteSpace(orderSaleImportSurchargeTax.buildDataQuerySelectRecordIDQuery))
                                    {
                                        Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", 108, orderSaleImportSurchargeTax.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);

                                        dbCommand.CommandText = orderSaleImportSurchargeTax.buildDataQuerySelectRecordIDQuery;
                                        dbCommand.Prepare();

                                        SQLiteDataReader dbCommandDataReader;
                                        dbCommandDataReader = dbCommand.ExecuteReader();
                                        if (dbCommandDataReader.Read())
                                        {
                                            // Only the surcharge tax record is updated. No later
                                            // section reads these keys.
                                            esRecordOrderSurchargeTax.internalID = dbCommandDataReader[0].ToString();
                                        }

                                        dbCommandDataReader.Close();
                                    }
                                }
                                else
                                {
                                    // A failed surcharge-tax insert stops the payment section.
                                    bDataWriteOk = false;
                                }
                            }
                        }
                    }

                    // do the rest
                    if (bDataWriteOk && orderSaleImportPayment != null && orderSaleImportPayment.adaptorDataSource != null && orderSaleImportPayment.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.SQLITE3 && orderSaleImportPayment.adaptorDataSource.adaptorDataSourceID == orderSaleDataSourceID)
                    {
                        // Fresh command for the payment section on the shared connection and
                        // transaction.
                        dbCommand = new SQLiteCommand();
                        dbCommand.Connection = dbConn;
                        if (orderSaleImportDataSource.writeDataWithTransactions)
                        {
                            dbCommand.Transaction = dbTransaction;
                        }


                        int importLinePaymentCount = 0;
                        // An order with no payments writes nothing here, and the order can still
                        // succeed. A null payments collection throws, and the inner catch records
                        // it.
                        foreach (ESDRecordOrderPayment esRecordOrderPayment in esRecordSalesOrder.payments)
                        {
                            importLinePaymentCount++;

                            // Save field values for this PreparedStatement
                            builtInsertSQLStatement = orderSaleImportPayment.builtDataQuery;

                            // Set Parameters
                            importOrdered = new List<KeyValuePair<int, DataMappingImportField>>();

                            // Every payment row carries the order key from the header write.
                            importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportPayment.exportFieldMap, "keySalesOrderID"), new DataMappingImportField("keySalesOrderID", esRecordSalesOrder.keySalesOrderID)));
                            // Payment details come from each payment record. The single payment
                            // fields on the header record are written separately, by the header
                            // insert.
                            importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportPayment.exportFieldMap, "paymentMethod"), new DataMappingImportField("paymentMethod", esRecordOrderPayment.paymentMethod)));
                            importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportPayment.exportFieldMap, "paymentAmount"), new DataMappingImportField("paymentAmount", esRecordOrderPayment.paymentAmount)));
                            importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportPayment.exportFieldMap, "paymentReceipt"), new DataMappingImportField("paymentReceipt", esRecordOrderPayment.paymentReceipt)));
                            importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportPayment.exportFieldMap, "paymentProprietaryCode"), new DataMappingImportField("paymentProprietaryCode", esRecordOrderPayment.paymentProprietaryCode)));
                            // The caller's internalID is written and may be replaced by the stored
                            // key read back below.
                            importOrdered.Add(new KeyValuePair<int, DataMappingImportField>(getFieldMappingPos(orderSaleImportPayment.exportFieldMap, "internalID"), new DataMappingImportField("internalID", esRecordOrderPayment.internalID)));

                            // Builds the payment insert from the payment mapping's exportFieldMap.
                            setOrderedInsertPrepareStatementField(dbCommand, orderSaleImportPayment.exportFieldMap, importOrdered, writeDataWithPreparedStatements, ref builtInsertSQLStatement);

                            Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", 108, builtInsertSQLStatement, DATA_SOURCE_INTERNAL_NAME);

                            // Command
                            dbCommand.CommandText = builtInsertSQLStatement;

                            // Prepare
                            dbCommand.Prepare();

                            // Execute
                            rowsUpdated = dbCommand.ExecuteNonQuery();
                            // Clears this payment's parameters before the command is reused.
                            dbCommand.Parameters.Clear();

                            // check success
                            if (rowsUpdated == 1)
                            {
                                // With a record-ID query configured, each payment gets its stored
                                // key written back into the record.
                                if (!string.IsNullOrWhiteSpace(orderSaleImportPayment.buildDataQuerySelectRecordIDQuery))
                                {
                                    Adaptor.setDataImportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Order Sale", 108, orderSaleImportPayment.buildDataQuerySelectRecordIDQuery, DATA_SOURCE_INTERNAL_NAME);

                                    dbCommand.CommandText = orderSaleImportPayment.buildDataQuerySelectRecordIDQuery;
                                    dbCommand.Prepare();

                                    SQLiteDataReader dbCommandDataReader;
                                    dbCommandDataReader = dbCommand.ExecuteReader();
                                    // Clears parameters after the select starts, so the next
                                    // payment insert begins with none attached.
                                    dbCommand.Parameters.Clear();

                                    if (dbCommandDataReader.Read())
                                    {
                                        // Only the payment record is updated. This is the last key
                                        // read back in the method.
                                        esRecordOrderPayment.internalID = dbCommandDataReader[0].ToString();
                                    }

                                    dbCommandDataReader.Close();
                                }
                            }
                            else
                            {
                                // A failed payment insert leaves bIsTransactionCommit false, so
                                // the whole order is rolled back when transactions are on.
                                bDataWriteOk = false;
                            }
                        }
                    }

                    // Reached only when no section threw. The flag is still true only if every
                    // attempted insert affected exactly one row. Skipped sections, because of a
                    // null or foreign mapping, do not count against it.
                    if (bDataWriteOk)
                    {
                        // Setting this inside the try means an exception in any section leaves it
                        // false. That drives the rollback below and withholds the success status.
                        bIsTransactionCommit = true;
                    }
                }
                catch (Exception ex)
                {
                    // The message combines the exception text with the last statement assigned to
                    // builtInsertSQLStatement, so the stored message shows the query that was
                    // being built or run when the failure happened.
                    targetOrderSaleRecord.message = Adaptor.setDataImportMessage(
                        adaptor.CONNECTOR_INTERNAL_NAME,
                        adaptor.CONNECTOR_EXTERNAL_NAME,
                        "Order Sale",
                        3, ex.Message + " Query: " + builtInsertSQLStatement,
                        DATA_SOURCE_INTERNAL_NAME);

                    // Any exception during the inserts is reported with the
                    // incorrect-configuration status.
                    targetOrderSaleRecord.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                }

                // If using transactions decide what to do with transaction before closing.
                if (orderSaleImportDataSource.writeDataWithTransactions)
                {
                    // Commits only when every attempted section succeeded. Otherwise every row
                    // written by this call on this transaction is discarded, header included.
                    if (bIsTransactionCommit == true)
                    {
                        // Commit the transaction
                        dbTransaction.Commit();
                    }
                    else
                    {
                        // Rollback runs both after a caught exception and after a row-count
                        // mismatch, so no partial order stays behind when transactions are on.
                        dbTransaction.Rollback();
                    }
                }

                // The connection is closed on both the success and inner-failure paths. An
                // exception thrown by commit, rollback or close goes to the outer catch.
                dbConn.Close();
            }
            catch (Exception ex)
            {
                // Covers failures outside the inserts: the data source cast, opening the
                // connection, beginning the transaction, commit, rollback and close. The message
                // carries only the exception text, without a query.
                targetOrderSaleRecord.message = Adaptor.setDataImportMessage(
                    adaptor.CONNECTOR_INTERNAL_NAME,
                    adaptor.CONNECTOR_EXTERNAL_NAME,
                    "Order Sale",
                    102, ex.Message, DATA_SOURCE_INTERNAL_NAME);

                // Outer failures get the same incorrect-configuration status as insert failures.
                targetOrderSaleRecord.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                // Needed because the inner code may already have set the flag to true before a
                // commit or close threw. Without the reset, the order would be reported as
                // successful.
                bIsTransactionCommit = false;
            }

            // Success is reported only when all attempted writes succeeded and the connection work
            // finished without an exception. With transactions off, this flag is set the same way
            // even though nothing is committed.
            if (bIsTransactionCommit)
            {
                // Only the status is changed on success. The message keeps the value set when the
                // document was created.
                targetOrderSaleRecord.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            // Returned on every path. The caller also sees the stored keys written into
            // esRecordSalesOrder and its child records, even when the transaction was rolled back.
            return targetOrderSaleRecord;
        }
    }
}
