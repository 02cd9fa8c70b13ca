/*
 * Reads supplier accounts, their addresses and their contacts from a SQL Server database and packs
 * each result set into the matching ESDocument for export. Each of the three static methods opens
 * its own connection from the data source settings on the mapping and runs the mapping's prebuilt
 * query. It then copies only the columns named in the mapping's export field map into records. A
 * document starts in an unknown-error state and is switched to success, with its records and a
 * dataFields configuration, only after every row has been read without an exception. A failure
 * while casting the data source or opening the connection is reported as a configuration error,
 * and a failure during the query or row reading is reported as a data source processing error; in
 * both cases any rows collected so far are dropped.
 */
using System;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using EcommerceStandardsDocuments;

using ConnectorLibrary;

namespace AdaptorGeneric1
{
    public partial class AdaptorDataSourceTypeMSSQLServer
    {
        //
        // EXPORT DATA SOURCE METHODS
        //
        #region export

        public static ESDocumentSupplierAccount getSupplierAccounts (AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport)
        {
            // Builds a supplier account document from the rows returned by the mapping's query.
            // The document starts with RESULT_ERROR_UNKNOWN and a message built with code 5 and an
            // empty detail, and the later success or failure branches overwrite this starting
            // state.
            ESDocumentSupplierAccount dataDocument = new ESDocumentSupplierAccount(WebResultConstants.RESULT_ERROR_UNKNOWN,
                Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Accounts",
                    5, "", DATA_SOURCE_INTERNAL_NAME));
            // Collects one record per accepted row. It becomes the document's dataRecords only
            // when the read completes, so a failure part way through leaves the document without
            // any of these records.
            List<ESDRecordSupplierAccount> dataRecordsESD = new List<ESDRecordSupplierAccount>();
            // Reused across loop iterations, but a fresh instance is created for each accepted row
            // before any field is written, so values never carry over from the previous row.
            ESDRecordSupplierAccount dataRecord = null;

            // Set only after the reader loop and the dataFields configuration both finish. It
            // alone decides whether records, configs and RESULT_SUCCESS are applied at the end.
            bool dataDocumentValid = false;

            // Becomes the document's configs; the only entry written to it is dataFields, built
            // from the export field map.
            Dictionary<string, string> dataDocumentConfigurations = new Dictionary<string, string>();
            Dictionary<string, int> fieldMapCategories = new Dictionary<string, int>();
            // The outer try covers the data source cast, the connection string and opening the
            // connection. A failure there is reported with code 3 and
            // RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION, for example an InvalidCastException
            // when the data source is not an AdaptorDataSourceMSSQLServer, or a server that
            // refuses the login.
            try
            {
                // load up the sql data source
                AdaptorDataSourceMSSQLServer dataSourceMSSQLServer = (AdaptorDataSourceMSSQLServer) dataExport.adaptorDataSource;

                // build out sql connection string
                SqlConnectionStringBuilder databaseConnectionStringBuilder = new SqlConnectionStringBuilder();
                // Server location, database name and SQL login credentials all come from the data
                // source object. The builder quotes them as needed, so values containing
                // semicolons do not break the connection string syntax.
                databaseConnectionStringBuilder.DataSource = dataSourceMSSQLServer.dataSourceLocation;
                databaseConnectionStringBuilder.InitialCatalog = dataSourceMSSQLServer.dataSourceName;
                databaseConnectionStringBuilder.UserID = dataSourceMSSQLServer.dataSourceUserName;
                databaseConnectionStringBuilder.Password = dataSourceMSSQLServer.dataSourceUserPassword;

                // build and open the sql connection
                SqlConnection databaseConnection = new SqlConnection(databaseConnectionStringBuilder.ConnectionString);
                // Opened before the inner try, so an open failure falls to the outer catch and is
                // classed as a configuration error rather than a processing error.
                databaseConnection.Open();
                // The inner try covers running the query and mapping rows. Any exception here is
                // reported with code 4, the exception text as detail, and
                // RESULT_ERROR_DATA_SOURCE_PROCESSING.
                try
                {
                    // builtDataQuery is executed unchanged as the command text. The column names
                    // it returns must match what getDataMappingFieldAlias gives for each mapped
                    // field.
                    SqlCommand databaseCommand = new SqlCommand(dataExport.builtDataQuery, databaseConnection);

                    // Read advances one row at a time. A query that returns no rows never enters
                    // the loop and still ends in success with an empty record array.
                    SqlDataReader databaseReader = databaseCommand.ExecuteReader();
                    while (databaseReader.Read())
                    {
                        // A row is accepted only when keySupplierAccountID is in the export map
                        // and its column is not DBNull; otherwise the row is skipped silently, and
                        // if the map lacks that key every row is skipped. ContainsKey is tested
                        // first and && short-circuits, so the reader is never indexed for an
                        // unmapped field. A mapped field whose alias is absent from the result set
                        // makes the indexer throw IndexOutOfRangeException, which ends the whole
                        // read.
                        if (dataExport.exportFieldMap.ContainsKey("keySupplierAccountID") && !databaseReader[dataExport.getDataMappingFieldAlias("keySupplierAccountID")].Equals(System.DBNull.Value))
                        {
                            dataRecord = new ESDRecordSupplierAccount();
                            // Values are converted with ToString and trimmed, so a padded CHAR(10)
                            // value 'AC01      ' becomes 'AC01'.
                            dataRecord.keySupplierAccountID = databaseReader[dataExport.getDataMappingFieldAlias("keySupplierAccountID")].ToString().Trim();

                            // write in the fields defined to be mapped
                            if (dataExport.exportFieldMap.ContainsKey("keyPriceLevelID") && !databaseReader[dataExport.getDataMappingFieldAlias("keyPriceLevelID")].Equals(System.DBNull.Value))
                            {
                                // Each optional field follows the same pattern: it is written only
                                // when mapped and not DBNull, so an unmapped or null column leaves
                                // the record's property at its default.
                                dataRecord.keyPriceLevelID = databaseReader[dataExport.getDataMappingFieldAlias("keyPriceLevelID")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("supplierAccountCode") && !databaseReader[dataExport.getDataMappingFieldAlias("supplierAccountCode")].Equals(System.DBNull.Value))
                            {
                                dataRecord.supplierAccountCode = databaseReader[dataExport.getDataMappingFieldAlias("supplierAccountCode")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("accountName") && !databaseReader[dataExport.getDataMappingFieldAlias("accountName")].Equals(System.DBNull.Value))
                            {
                                dataRecord.accountName = databaseReader[dataExport.getDataMappingFieldAlias("accountName")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("contactName") && !databaseReader[dataExport.getDataMappingFieldAlias("contactName")].Equals(System.DBNull.Value))
                            {
                                dataRecord.contactName = databaseReader[dataExport.getDataMappingFieldAlias("contactName")].ToString().Trim();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("orgName") && !databaseReader[dataExport.getDataMappingFieldAlias("orgName")].Equals(System.DBNull.Value))
                            {
                                dataRecord.orgName = databaseReader[dataExport.getDataMappingFieldAlias("orgName")].ToString().Trim();
                            }

                            // The authority number fields each read a single column and wrap its
                            // value in a one-element array, so a row can supply at most one
                            // authority number, one label and one type.
                            if (dataExport.exportFieldMap.ContainsKey("authorityNumbers") &&
                                !databaseReader[dataExport.getDataMappingFieldAlias("authorityNumbers")].Equals(System.DBNull.Value))
                            {
                                dataRecord.authorityNumbers = new string[] { databaseReader[dataExport.getDataMappingFieldAlias("authorityNumbers")].ToString().Trim() };
                            }
                            if (dataExport.exportFieldMap.ContainsKey("authorityNumberLabels") &&
                                !databaseReader[dataExport.getDataMappingFieldAlias("authorityNumberLabels")].Equals(System.DBNull.Value))
                            {
                                dataRecord.authorityNumberLabels = new string[] { databaseReader[dataExport.getDataMappingFieldAlias("authorityNumberLabels")].ToString().Trim() };
                            }
                            if (dataExport.exportFieldMap.ContainsKey("authorityNumberTypes") &&
                                !databaseReader[dataExport.getDataMappingFieldAlias("authorityNumberTypes")].Equals(System.DBNull.Value))
                            {
                                try
                                {
                                    // The type is parsed from the column's text. A value of '2'
                                    // gives [2], while a non-integer such as 'ABN' or an
                                    // out-of-range number throws, and the empty catch then leaves
                                    // authorityNumberTypes unset instead of failing the row.
                                    dataRecord.authorityNumberTypes = new int[] { Convert.ToInt32(databaseReader[dataExport.getDataMappingFieldAlias("authorityNumberTypes")].ToString()) };
                                }
                                catch
                                {
                                }
                            }

                            if (dataExport.exportFieldMap.ContainsKey("email") && !databaseReader[dataExport.getDataMappingFieldAlias("email")].Equals(System.DBNull.Value))
                            {
                                dataRecord.email = databaseReader[dataExport.getDataMappingFieldAlias("email")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("phone") && !databaseReader[dataExport.getDataMappingFieldAlias("phone")].Equals(System.DBNull.Value))
                            {
                                dataRecord.phone = databaseReader[dataExport.getDataMappingFieldAlias("phone")].ToString().Trim();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("accountClass") && !databaseReader[dataExport.getDataMappingFieldAlias("accountClass")].Equals(System.DBNull.Value))
                            {
                                dataRecord.accountClass = databaseReader[dataExport.getDataMappingFieldAlias("accountClass")].ToString().Trim();
                            }
                            // paymentTypes is copied as one trimmed string; it is not split into
                            // separate values.
                            if (dataExport.exportFieldMap.ContainsKey("paymentTypes") && !databaseReader[dataExport.getDataMappingFieldAlias("paymentTypes")].Equals(System.DBNull.Value))
                            {
                                dataRecord.paymentTypes = databaseReader[dataExport.getDataMappingFieldAlias("paymentTypes")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("keyPurchaserID") && !databaseReader[dataExport.getDataMappingFieldAlias("keyPurchaserID")].Equals(System.DBNull.Value))
                            {
                                dataRecord.keyPurchaserID = databaseReader[dataExport.getDataMappingFieldAlias("keyPurchaserID")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("territory") && !databaseReader[dataExport.getDataMappingFieldAlias("territory")].Equals(System.DBNull.Value))
                            {
                                dataRecord.territory = databaseReader[dataExport.getDataMappingFieldAlias("territory")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("shippingMethod") && !databaseReader[dataExport.getDataMappingFieldAlias("shippingMethod")].Equals(System.DBNull.Value))
                            {
                                dataRecord.shippingMethod = databaseReader[dataExport.getDataMappingFieldAlias("shippingMethod")].ToString().Trim();
                            }

                            // Flag columns are normalised to exactly 'Y' or 'N'. After trimming,
                            // only an exact uppercase 'Y' gives 'Y', so 'y', '1', 'true' or 'Yes'
                            // all become 'N'. A DBNull column skips this block and leaves the flag
                            // unset rather than 'N'.
                            if (dataExport.exportFieldMap.ContainsKey("isOnHold") && !databaseReader[dataExport.getDataMappingFieldAlias("isOnHold")].Equals(System.DBNull.Value))
                            {
                                string x = databaseReader[dataExport.getDataMappingFieldAlias("isOnHold")].ToString().Trim();
                                // Defaulting to 'N' before the test means the branch below can
                                // only raise the value to 'Y'.
                                dataRecord.isOnHold = "N";
                                if (x == "Y")
                                {
                                    dataRecord.isOnHold = "Y";
                                }
                            }
                            // Same 'Y'/'N' normalisation as isOnHold, with DBNull leaving the flag
                            // unset.
                            if (dataExport.exportFieldMap.ContainsKey("isOutsideBalance") && !databaseReader[dataExport.getDataMappingFieldAlias("isOutsideBalance")].Equals(System.DBNull.Value))
                            {
                                string x = databaseReader[dataExport.getDataMappingFieldAlias("isOutsideBalance")].ToString().Trim();
                                dataRecord.isOutsideBalance = "N";
                                if (x == "Y")
                                {
                                    dataRecord.isOutsideBalance = "Y";
                                }
                            }
                            if (dataExport.exportFieldMap.ContainsKey("isOutsideTerms") && !databaseReader[dataExport.getDataMappingFieldAlias("isOutsideTerms")].Equals(System.DBNull.Value))
                            {
                                string x = databaseReader[dataExport.getDataMappingFieldAlias("isOutsideTerms")].ToString().Trim();
                                dataRecord.isOutsideTerms = "N";
                                if (x == "Y")
                                {
                                    dataRecord.isOutsideTerms = "Y";
                                }
                            }

                            // Money columns go through Convert.ToDecimal on the raw value, so
                            // numeric SQL types convert directly and string columns are parsed
                            // with the current culture. For example '1250.50' gives 1250.50m,
                            // while 'n/a' throws and is replaced by 0.0m, so an unparseable
                            // balance is exported as zero.
                            if (dataExport.exportFieldMap.ContainsKey("balance") && !databaseReader[dataExport.getDataMappingFieldAlias("balance")].Equals(System.DBNull.Value))
                            {
                                try
                                {
                                    dataRecord.balance = Convert.ToDecimal(databaseReader[dataExport.getDataMappingFieldAlias("balance")]);
                                }
                                catch (Exception e)
                                {
                                    dataRecord.balance = 0.0m;
                                }
                            }
                            // limit uses the same conversion and zero fallback as balance; a
                            // DBNull limit is left unset rather than zero.
                            if (dataExport.exportFieldMap.ContainsKey("limit") && !databaseReader[dataExport.getDataMappingFieldAlias("limit")].Equals(System.DBNull.Value))
                            {
                                try
                                {
                                    dataRecord.limit = Convert.ToDecimal(databaseReader[dataExport.getDataMappingFieldAlias("limit")]);
                                }
                                catch (Exception e)
                                {
                                    dataRecord.limit = 0.0m;
                                }
                            }
                            // termsType is kept only if it equals one of the five listed
                            // payment-terms constants, compared exactly after trimming. Any other
                            // text, including the same word in a different case, is replaced with
                            // ACCOUNT_PAYMENT_TERMS_NA. A DBNull column leaves termsType unset
                            // rather than NA.
                            if (dataExport.exportFieldMap.ContainsKey("termsType") && !databaseReader[dataExport.getDataMappingFieldAlias("termsType")].Equals(System.DBNull.Value))
                            {
                                dataRecord.termsType = databaseReader[dataExport.getDataMappingFieldAlias("termsType")].ToString().Trim();
                                // The constants come from ESDRecordCustomerAccount, and the empty
                                // branch means a matching value is kept as read.
                                if (dataRecord.termsType == ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_CASH_ON_DELIVERY ||
                                    dataRecord.termsType == ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_DAY_OF_MONTH ||
                                    dataRecord.termsType == ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_DAY_OF_MONTH_AFTER_DAY_OF_MONTH ||
                                    dataRecord.termsType == ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_GIVEN_NO_DAYS ||
                                    dataRecord.termsType == ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_NO_DAYS_AFTER_END_OF_MONTH)
                                {
                                }
                                else
                                {
                                    dataRecord.termsType = ESDRecordCustomerAccount.ACCOUNT_PAYMENT_TERMS_NA;
                                }
                            }
                            if (dataExport.exportFieldMap.ContainsKey("termsDescription") && !databaseReader[dataExport.getDataMappingFieldAlias("termsDescription")].Equals(System.DBNull.Value))
                            {
                                dataRecord.termsDescription = databaseReader[dataExport.getDataMappingFieldAlias("termsDescription")].ToString().Trim();
                            }
                            // termsValue1 and termsValue2 are carried as trimmed strings with no
                            // numeric check, whatever termsType resolved to.
                            if (dataExport.exportFieldMap.ContainsKey("termsValue1") && !databaseReader[dataExport.getDataMappingFieldAlias("termsValue1")].Equals(System.DBNull.Value))
                            {
                                dataRecord.termsValue1 = databaseReader[dataExport.getDataMappingFieldAlias("termsValue1")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("termsValue2") && !databaseReader[dataExport.getDataMappingFieldAlias("termsValue2")].Equals(System.DBNull.Value))
                            {
                                dataRecord.termsValue2 = databaseReader[dataExport.getDataMappingFieldAlias("termsValue2")].ToString().Trim();
                            }

                            // Added only inside the key check, so each accepted row produces
                            // exactly one record. Records keep reader order, and repeated keys are
                            // kept as separate records.
                            dataRecordsESD.Add(dataRecord);
                        }
                    }

                    // Runs after the loop, so the entry is added once per call. The dictionary
                    // starts empty on each call, so Add cannot hit a duplicate key.
                    dataDocumentConfigurations.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
                    dataDocumentValid = true;
                    // On success the message is rebuilt with code 1 and the query text as its
                    // detail.
                    dataDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Accounts",
                        1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                }
                catch (Exception e0)
                {
                    // e0.Message becomes the detail text. Records read before the failure stay in
                    // the list but are never attached, because dataDocumentValid is still false.
                    dataDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Accounts",
                        4, e0.Message, DATA_SOURCE_INTERNAL_NAME);
                    dataDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }
                // Reached after the inner block finishes or after its catch runs. Closing the
                // connection also closes the reader bound to it.
                databaseConnection.Close();
            }
            catch (Exception e)
            {
                // Code 3 with the exception text. This catch also receives any exception thrown by
                // Close.
                dataDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Accounts",
                    3, e.Message, DATA_SOURCE_INTERNAL_NAME);
                dataDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // adjust the finalized data document accordingly if its valid and has data
            if (dataDocumentValid)
            {
                // ToArray copies the collected list into the array the document exposes, and
                // configs carries the dataFields entry.
                dataDocument.dataRecords = dataRecordsESD.ToArray();
                dataDocument.configs = dataDocumentConfigurations;
                // Success is set last, replacing the initial unknown-error status.
                dataDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            // return the assembled data document
            return dataDocument;
        }

        /// <summary>
        /// Builds a supplier account address document with the same connection handling, status
        /// codes and message flow as getSupplierAccounts, under the 'Supplier Account Addresses'
        /// label.
        /// </summary>
        public static ESDocumentSupplierAccountAddress getSupplierAccountAddresses(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport)
        {
            ESDocumentSupplierAccountAddress dataDocument = new ESDocumentSupplierAccountAddress(WebResultConstants.RESULT_ERROR_UNKNOWN,
                Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Addresses",
                    5, "", DATA_SOURCE_INTERNAL_NAME));
            // Filled row by row and attached to the document only when the whole read succeeds.
            List<ESDRecordSupplierAccountAddress> dataRecordsESD = new List<ESDRecordSupplierAccountAddress>();
            ESDRecordSupplierAccountAddress dataRecord = null;

            bool dataDocumentValid = false;

            Dictionary<string, string> dataDocumentConfigurations = new Dictionary<string, string>();
            Dictionary<string, int> fieldMapCategories = new Dictionary<string, int>();
            // As in getSupplierAccounts, failures before the connection is open are configuration
            // errors, and the cast requires an AdaptorDataSourceMSSQLServer.
            try
            {
                // load up the sql data source
                AdaptorDataSourceMSSQLServer dataSourceMSSQLServer = (AdaptorDataSourceMSSQLServer)dataExport.adaptorDataSource;

                // build out sql connection string
                SqlConnectionStringBuilder databaseConnectionStringBuilder = new SqlConnectionStringBuilder();
                databaseConnectionStringBuilder.DataSource = dataSourceMSSQLServer.dataSourceLocation;
                databaseConnectionStringBuilder.InitialCatalog = dataSourceMSSQLServer.dataSourceName;
                databaseConnectionStringBuilder.UserID = dataSourceMSSQLServer.dataSourceUserName;
                databaseConnectionStringBuilder.Password = dataSourceMSSQLServer.dataSourceUserPassword;

                // build and open the sql connection
                SqlConnection databaseConnection = new SqlConnection(databaseConnectionStringBuilder.ConnectionString);
                databaseConnection.Open();
                try
                {
                    // Runs the mapping's prebuilt query text unchanged.
                    SqlCommand databaseCommand = new SqlCommand(dataExport.builtDataQuery, databaseConnection);

                    SqlDataReader databaseReader = databaseCommand.ExecuteReader();
                    while (databaseReader.Read())
                    {
                        // An address row needs both keys: keyAddressID and keySupplierAccountID
                        // must each be mapped and non-null, or the row is dropped. The
                        // keyAddressID test uses != against DBNull.Value, which works because
                        // DBNull.Value is a single shared instance. The other tests use Equals to
                        // the same effect.
                        if (dataExport.exportFieldMap.ContainsKey("keyAddressID") && databaseReader[dataExport.getDataMappingFieldAlias("keyAddressID")] != System.DBNull.Value &&
                            dataExport.exportFieldMap.ContainsKey("keySupplierAccountID") && !databaseReader[dataExport.getDataMappingFieldAlias("keySupplierAccountID")].Equals(System.DBNull.Value))
                        {
                            dataRecord = new ESDRecordSupplierAccountAddress();
                            dataRecord.keyAddressID = databaseReader[dataExport.getDataMappingFieldAlias("keyAddressID")].ToString().Trim();
                            // Both keys are trimmed, the same treatment getSupplierAccounts gives
                            // keySupplierAccountID, so a padded key column yields the same value
                            // in both documents.
                            dataRecord.keySupplierAccountID = databaseReader[dataExport.getDataMappingFieldAlias("keySupplierAccountID")].ToString().Trim();

                            // write in the fields defined to be mapped
                            if (dataExport.exportFieldMap.ContainsKey("description") && !databaseReader[dataExport.getDataMappingFieldAlias("description")].Equals(System.DBNull.Value))
                            {
                                // Remaining fields follow the mapped-and-not-null rule, leaving
                                // unmapped or null columns at their defaults.
                                dataRecord.description = databaseReader[dataExport.getDataMappingFieldAlias("description")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("orgName") && !databaseReader[dataExport.getDataMappingFieldAlias("orgName")].Equals(System.DBNull.Value))
                            {
                                dataRecord.orgName = databaseReader[dataExport.getDataMappingFieldAlias("orgName")].ToString().Trim();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("contact") && !databaseReader[dataExport.getDataMappingFieldAlias("contact")].Equals(System.DBNull.Value))
                            {
                                dataRecord.contact = databaseReader[dataExport.getDataMappingFieldAlias("contact")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("phone") && !databaseReader[dataExport.getDataMappingFieldAlias("phone")].Equals(System.DBNull.Value))
                            {
                                dataRecord.phone = databaseReader[dataExport.getDataMappingFieldAlias("phone")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("fax") && !databaseReader[dataExport.getDataMappingFieldAlias("fax")].Equals(System.DBNull.Value))
                            {
                                dataRecord.fax = databaseReader[dataExport.getDataMappingFieldAlias("fax")].ToString().Trim();
                            }

                            // Address lines, region, country and postcode are taken as trimmed
                            // text with no validation or reformatting.
                            if (dataExport.exportFieldMap.ContainsKey("address1") && !databaseReader[dataExport.getDataMappingFieldAlias("address1")].Equals(System.DBNull.Value))
                            {
                                dataRecord.address1 = databaseReader[dataExport.getDataMappingFieldAlias("address1")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("address2") && !databaseReader[dataExport.getDataMappingFieldAlias("address2")].Equals(System.DBNull.Value))
                            {
                                dataRecord.address2 = databaseReader[dataExport.getDataMappingFieldAlias("address2")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("address3") && !databaseReader[dataExport.getDataMappingFieldAlias("address3")].Equals(System.DBNull.Value))
                            {
                                dataRecord.address3 = databaseReader[dataExport.getDataMappingFieldAlias("address3")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("region") && !databaseReader[dataExport.getDataMappingFieldAlias("region")].Equals(System.DBNull.Value))
                            {
                                dataRecord.region = databaseReader[dataExport.getDataMappingFieldAlias("region")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("country") && !databaseReader[dataExport.getDataMappingFieldAlias("country")].Equals(System.DBNull.Value))
                            {
                                dataRecord.country = databaseReader[dataExport.getDataMappingFieldAlias("country")].ToString().Trim();
                            }
                            if (dataExport.exportFieldMap.ContainsKey("postcode") && !databaseReader[dataExport.getDataMappingFieldAlias("postcode")].Equals(System.DBNull.Value))
                            {
                                dataRecord.postcode = databaseReader[dataExport.getDataMappingFieldAlias("postcode")].ToString().Trim();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("freightCode") && !databaseReader[dataExport.getDataMappingFieldAlias("freightCode")].Equals(System.DBNull.Value))
                            {
                                dataRecord.freightCode = databaseReader[dataExport.getDataMappingFieldAlias("freightCode")].ToString().Trim();
                            }
                            // isPrimary and isDelivery follow the same rule as the account flags:
                            // a trimmed 'Y' gives 'Y', any other non-null value gives 'N', and
                            // DBNull leaves the flag unset.
                            if (dataExport.exportFieldMap.ContainsKey("isPrimary") && !databaseReader[dataExport.getDataMappingFieldAlias("isPrimary")].Equals(System.DBNull.Value))
                            {
                                string x = databaseReader[dataExport.getDataMappingFieldAlias("isPrimary")].ToString().Trim();
                                dataRecord.isPrimary = "N";
                                if (x == "Y")
                                {
                                    dataRecord.isPrimary = "Y";
                                }
                            }
                            if (dataExport.exportFieldMap.ContainsKey("isDelivery") && !databaseReader[dataExport.getDataMappingFieldAlias("isDelivery")].Equals(System.DBNull.Value))
                            {
                                string x = databaseReader[dataExport.getDataMappingFieldAlias("isDelivery")].ToString().Trim();
                                dataRecord.isDelivery = "N";
                                if (x == "Y")
                                {
                                    dataRecord.isDelivery = "Y";
                                }
                            }

                            // One record per row that passed both key checks, in reader order.
                            dataRecordsESD.Add(dataRecord);
                        }
                    }

                    // dataFields lists the mapped columns and is built from the export field map
                    // after all rows are read.
                    dataDocumentConfigurations.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
                    dataDocumentValid = true;
                    dataDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Addresses",
                        1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                }
                catch (Exception e0)
                {
                    // Processing failure: code 4 with the exception text, and every address
                    // collected so far is discarded.
                    dataDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Addresses",
                        4, e0.Message, DATA_SOURCE_INTERNAL_NAME);
                    dataDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }
                databaseConnection.Close();
            }
            catch (Exception e)
            {
                // Configuration failure: code 3 with the exception text, the same handling as the
                // account export.
                dataDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Addresses",
                    3, e.Message, DATA_SOURCE_INTERNAL_NAME);
                dataDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // adjust the finalized data document accordingly if its valid and has data
            if (dataDocumentValid)
            {
                // Records and configs are attached, and success set, only when the read finished.
                dataDocument.dataRecords = dataRecordsESD.ToArray();
                dataDocument.configs = dataDocumentConfigurations;
                dataDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            // return the assembled data document
            return dataDocument;
        }

        /// <summary>
        /// Builds a supplier account contact document. Unlike the other two methods it does no
        /// field mapping itself: each row is handed to getESDContactRecord, which decides how
        /// fields are read and whether the row becomes a record.
        /// </summary>
        public static ESDocumentSupplierAccountContact getSupplierAccountContacts(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport)
        {
            ESDocumentSupplierAccountContact dataDocument = new ESDocumentSupplierAccountContact(WebResultConstants.RESULT_ERROR_UNKNOWN,
                Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Contacts",
                    5, "", DATA_SOURCE_INTERNAL_NAME));
            // Typed as ESDRecordContact rather than a supplier-specific record type.
            List<ESDRecordContact> dataRecordsESD = new List<ESDRecordContact>();

            bool dataDocumentValid = false;

            Dictionary<string, string> dataDocumentConfigurations = new Dictionary<string, string>();
            Dictionary<string, int> fieldMapCategories = new Dictionary<string, int>();
            try
            {
                // load up the sql data source
                AdaptorDataSourceMSSQLServer dataSourceMSSQLServer = (AdaptorDataSourceMSSQLServer)dataExport.adaptorDataSource;

                // build out sql connection string
                SqlConnectionStringBuilder databaseConnectionStringBuilder = new SqlConnectionStringBuilder();
                databaseConnectionStringBuilder.DataSource = dataSourceMSSQLServer.dataSourceLocation;
                databaseConnectionStringBuilder.InitialCatalog = dataSourceMSSQLServer.dataSourceName;
                databaseConnectionStringBuilder.UserID = dataSourceMSSQLServer.dataSourceUserName;
                databaseConnectionStringBuilder.Password = dataSourceMSSQLServer.dataSourceUserPassword;

                // build and open the sql connection
                SqlConnection databaseConnection = new SqlConnection(databaseConnectionStringBuilder.ConnectionString);
                // Opened before the inner try, so, as in the other methods, an open failure is a
                // configuration error.
                databaseConnection.Open();
                try
                {
                    SqlCommand databaseCommand = new SqlCommand(dataExport.builtDataQuery, databaseConnection);
                    // The reader is created inside the inner try, so a query that fails to run is
                    // reported as a processing error.
                    SqlDataReader databaseReader = databaseCommand.ExecuteReader();

                    // Each Read moves the reader to the next row before the helper inspects it.
                    while (databaseReader.Read())
                    {
                        // The list is passed by ref, so the helper works on the same list this
                        // method later converts to an array. The reader is passed positioned on
                        // the current row, and the constant 48 is passed through unchanged on
                        // every call.
                        getESDContactRecord(dataExport, databaseReader, 48, ref dataRecordsESD);
                    }

                    // Same dataFields configuration as the other two exports.
                    dataDocumentConfigurations.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
                    dataDocumentValid = true;
                    dataDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Contacts",
                        1, dataExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                }
                catch (Exception e0)
                {
                    // An exception thrown inside getESDContactRecord also lands here, ending the
                    // read and discarding every contact collected.
                    dataDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Contacts",
                        4, e0.Message, DATA_SOURCE_INTERNAL_NAME);
                    dataDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }
                databaseConnection.Close();
            }
            catch (Exception e)
            {
                dataDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Supplier Account Contacts",
                    3, e.Message, DATA_SOURCE_INTERNAL_NAME);
                dataDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // adjust the finalized data document accordingly if its valid and has data
            if (dataDocumentValid)
            {
                // The list the helper filled becomes the record array, but only when the read
                // succeeded.
                dataDocument.dataRecords = dataRecordsESD.ToArray();
                dataDocument.configs = dataDocumentConfigurations;
                dataDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            // return the assembled data document
            return dataDocument;
        }

        #endregion export
    }
}
