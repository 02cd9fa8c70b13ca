/*
 * Reads customer account addresses and customer account contacts from a SQLite database file into
 * standards documents. Both public methods start with an unknown-error document, open a connection
 * on the data source's file path, run the mapping's prebuilt query and turn rows into records
 * through the export field map and its column aliases. Failures setting up or opening the
 * connection land in an outer catch, and failures while reading land in an inner one, each with
 * its own status. Only a fully read result marks the document successful. Contacts hand the
 * per-row checks and mapping to a private helper selected by a document type number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SQLite;
using ConnectorLibrary;
using EcommerceStandardsDocuments;

namespace AdaptorGeneric1
{
    partial class AdaptorDataSourceTypeSQLiteDB
    {
        /// <summary>
        /// Returns an address document built from the rows of the mapping's query. The status is
        /// success only when the query ran and every row was read. An empty result set still counts
        /// as success, with a zero-length record array. On any failure dataRecords and configs stay
        /// null, so callers must check resultStatus before using them.
        /// </summary>
        public static ESDocumentCustomerAccountAddress getCustomerAccountAddresses(
            AdaptorGeneric1 adaptor,
            AdaptorDataMapping dataExport
            )
        {
            // Starting state of status and message; the success path and both catch blocks each
            // overwrite both of them before returning.
            ESDocumentCustomerAccountAddress esdDocument = new ESDocumentCustomerAccountAddress(
                WebResultConstants.RESULT_ERROR_UNKNOWN,
                Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME,
                    adaptor.CONNECTOR_EXTERNAL_NAME,
                    "Customer Account Address",
                    5,
                    "",
                    DATA_SOURCE_INTERNAL_NAME),
                null,
                null
                );

            // Rows collect here and are copied into the document only once the whole read
            // succeeds, so a failure partway through discards the rows already read.
            List<ESDRecordCustomerAccountAddress> esdRecords = new List<ESDRecordCustomerAccountAddress>();
            // Reused across rows, but a fresh instance is assigned before each row is filled, so
            // no values carry over from one row to the next.
            ESDRecordCustomerAccountAddress esdRecord = null;

            // Set only after the read loop and the configs step finish without throwing; it gates
            // writing the records, the configs and the success status.
            bool documentValid = false;
            Dictionary<String, String> documentConfigs = new Dictionary<String, String>();
            Dictionary<String, int> qDataFieldTypes = new Dictionary<String, int>();

            try
            {
                // The cast throws if the mapping's data source is not the SQLite kind; that, a bad
                // connection string or a failed Open all fall to the outer catch and are reported
                // as an incorrect configuration.
                AdaptorDataSourceSQLiteDB ds = (AdaptorDataSourceSQLiteDB)(dataExport.adaptorDataSource);
                SQLiteConnection conn = new SQLiteConnection(getDatabaseConnectionString(ds.dataSourceFilePath));
                // The query text arrives already built from the mapping and runs as is, with no
                // parameters added here.
                SQLiteCommand dataQuery = new SQLiteCommand(dataExport.builtDataQuery, conn);

                conn.Open();

                try
                {
                    // Anything thrown from executing the query through the success message below
                    // is caught by the inner catch and reported as a data source processing error.
                    SQLiteDataReader queryReader = dataQuery.ExecuteReader();

                    while (queryReader.Read())
                    {
                        // A row becomes a record only when keyAddressID is mapped and its value is
                        // not NULL; other rows are skipped silently. The ContainsKey test
                        // short-circuits, so a field missing from the map is never looked up in
                        // the reader. Rows sharing a key are not merged; each one yields its own
                        // record.
                        if (
                            dataExport.exportFieldMap.ContainsKey("keyAddressID") &&
                            queryReader[dataExport.getDataMappingFieldAlias("keyAddressID")] != System.DBNull.Value
                            )
                        {
                            esdRecord = new ESDRecordCustomerAccountAddress();

                            // Values go through ToString and Trim, so numeric keys become text and
                            // surrounding spaces are dropped; an all-space key becomes an empty
                            // string rather than causing the row to be skipped.
                            esdRecord.keyAddressID = queryReader[dataExport.getDataMappingFieldAlias("keyAddressID")].ToString().Trim();

                            // Unlike keyAddressID, the customer account key is optional here: a
                            // NULL or unmapped value leaves it unset and the record is still
                            // added.
                            if (dataExport.exportFieldMap.ContainsKey("keyCustomerAccountID") &&
                                queryReader[dataExport.getDataMappingFieldAlias("keyCustomerAccountID")] != System.DBNull.Value
                                )
                            {
                                esdRecord.keyCustomerAccountID = queryReader[dataExport.getDataMappingFieldAlias("keyCustomerAccountID")].ToString().Trim();
                            }

                            // Each optional field below follows the same pattern: it is copied and
                            // trimmed only when mapped and not NULL, and is otherwise left at the
                            // record's default.
                            if (dataExport.exportFieldMap.ContainsKey("description") &&
                                queryReader[dataExport.getDataMappingFieldAlias("description")] != System.DBNull.Value
                                )
                            {
                                esdRecord.description = queryReader[dataExport.getDataMappingFieldAlias("description")].ToString().Trim();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("contact") &&
                                queryReader[dataExport.getDataMappingFieldAlias("contact")] != System.DBNull.Value
                                )
                            {
                                esdRecord.contact = queryReader[dataExport.getDataMappingFieldAlias("contact")].ToString().Trim();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("orgName") &&
                                queryReader[dataExport.getDataMappingFieldAlias("orgName")] != System.DBNull.Value
                                )
                            {
                                esdRecord.orgName = queryReader[dataExport.getDataMappingFieldAlias("orgName")].ToString().Trim();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("phone") &&
                                queryReader[dataExport.getDataMappingFieldAlias("phone")] != System.DBNull.Value
                                )
                            {
                                esdRecord.phone = queryReader[dataExport.getDataMappingFieldAlias("phone")].ToString().Trim();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("fax") &&
                                queryReader[dataExport.getDataMappingFieldAlias("fax")] != System.DBNull.Value
                                )
                            {
                                esdRecord.fax = queryReader[dataExport.getDataMappingFieldAlias("fax")].ToString().Trim();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("address1") &&
                                queryReader[dataExport.getDataMappingFieldAlias("address1")] != System.DBNull.Value
                                )
                            {
                                esdRecord.address1 = queryReader[dataExport.getDataMappingFieldAlias("address1")].ToString().Trim();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("address2") &&
                                queryReader[dataExport.getDataMappingFieldAlias("address2")] != System.DBNull.Value
                                )
                            {
                                esdRecord.address2 = queryReader[dataExport.getDataMappingFieldAlias("address2")].ToString().Trim();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("address3") &&
                                queryReader[dataExport.getDataMappingFieldAlias("address3")] != System.DBNull.Value
                                )
                            {
                                esdRecord.address3 = queryReader[dataExport.getDataMappingFieldAlias("address3")].ToString().Trim();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("region") &&
                                queryReader[dataExport.getDataMappingFieldAlias("region")] != System.DBNull.Value
                                )
                            {
                                esdRecord.region = queryReader[dataExport.getDataMappingFieldAlias("region")].ToString().Trim();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("country") &&
                                queryReader[dataExport.getDataMappingFieldAlias("country")] != System.DBNull.Value
                                )
                            {
                                esdRecord.country = queryReader[dataExport.getDataMappingFieldAlias("country")].ToString().Trim();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("postcode") &&
                                queryReader[dataExport.getDataMappingFieldAlias("postcode")] != System.DBNull.Value
                                )
                            {
                                esdRecord.postcode = queryReader[dataExport.getDataMappingFieldAlias("postcode")].ToString().Trim();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("freightCode") &&
                                queryReader[dataExport.getDataMappingFieldAlias("freightCode")] != System.DBNull.Value
                                )
                            {
                                esdRecord.freightCode = queryReader[dataExport.getDataMappingFieldAlias("freightCode")].ToString().Trim();
                            }

                            if (dataExport.exportFieldMap.ContainsKey("isDelivery") &&
                                queryReader[dataExport.getDataMappingFieldAlias("isDelivery")] != System.DBNull.Value
                                )
                            {
                                esdRecord.isDelivery = queryReader[dataExport.getDataMappingFieldAlias("isDelivery")].ToString().Trim();
                                // Normalised to a strict flag: only an exact, case-sensitive "Y"
                                // after trimming survives, so "y", "1" or "" all become "N". A
                                // NULL or unmapped column leaves the field at its default rather
                                // than "N".
                                if (esdRecord.isDelivery != "Y")
                                {
                                    esdRecord.isDelivery = "N";
                                }
                            }

                            if (dataExport.exportFieldMap.ContainsKey("isPrimary") &&
                                queryReader[dataExport.getDataMappingFieldAlias("isPrimary")] != System.DBNull.Value
                                )
                            {
                                esdRecord.isPrimary = queryReader[dataExport.getDataMappingFieldAlias("isPrimary")].ToString().Trim();
                                // Same normalisation as isDelivery: for example " Y " trims to "Y"
                                // and stays, while "Yes" becomes "N".
                                if (esdRecord.isPrimary != "Y")
                                {
                                    esdRecord.isPrimary = "N";
                                }
                            }

                            // Added after every mapped field has been set.
                            esdRecords.Add(esdRecord);
                        }
                    }

                    // The configs entry lists the mapped columns via generateColumnList; if this
                    // throws, documentValid stays false and the inner catch reports the failure.
                    documentConfigs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
                    documentValid = true;
                    // On success the message carries the query text as its detail.
                    esdDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME,
                        adaptor.CONNECTOR_EXTERNAL_NAME,
                        "Customer Account Address",
                        1,
                        dataExport.builtDataQuery,
                        DATA_SOURCE_INTERNAL_NAME
                        );
                }
                catch (Exception ex)
                {
                    // The exception message becomes the detail. Because documentValid is still
                    // false, no partial rows or configs reach the document.
                    esdDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME,
                        adaptor.CONNECTOR_EXTERNAL_NAME,
                        "Customer Account Address",
                        4,
                        ex.Message,
                        DATA_SOURCE_INTERNAL_NAME
                        );
                    // Status for failures that happen after the connection opened.
                    esdDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }

                // Reached after both the success path and the inner catch, because the inner catch
                // absorbs its exception; failures before or during Open skip it.
                conn.Close();
            }
            catch (Exception ex)
            {
                // Covers failures before the query runs, such as the cast, the connection string
                // or opening the file, and also an exception from Close, with the exception text
                // as detail.
                esdDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME,
                    adaptor.CONNECTOR_EXTERNAL_NAME,
                    "Customer Account Address",
                    3,
                    ex.Message,
                    DATA_SOURCE_INTERNAL_NAME);
                esdDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Records and configs are attached only here, after all connection handling, so a
            // document that failed never exposes a partial record list.
            if (documentValid)
            {
                esdDocument.dataRecords = esdRecords.ToArray();
                esdDocument.configs = documentConfigs;
                esdDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            return esdDocument;
        }

        /// <summary>
        /// Builds a customer account contact document with the same connect, read and status flow
        /// as the address export, but leaves per-row mapping to getESDContactRecord. Rows lacking a
        /// contact key or a customer account key are dropped there, so the record count can be
        /// lower than the row count.
        /// </summary>
        public static ESDocumentCustomerAccountContact getCustomerAccountContacts(
            AdaptorGeneric1 adaptor,
            AdaptorDataMapping dataExport
            )
        {
            // Starting state; it is overwritten by whichever outcome follows, as in the address
            // export.
            ESDocumentCustomerAccountContact esdDocument = new ESDocumentCustomerAccountContact(
                WebResultConstants.RESULT_ERROR_UNKNOWN,
                Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME,
                    adaptor.CONNECTOR_EXTERNAL_NAME,
                    "Customer Account Contact",
                    5,
                    "",
                    DATA_SOURCE_INTERNAL_NAME),
                null,
                null
                );

            // Filled in place by getESDContactRecord across all rows.
            List<ESDRecordContact> esdRecords = new List<ESDRecordContact>();

            bool documentValid = false;
            Dictionary<String, String> documentConfigs = new Dictionary<String, String>();
            Dictionary<String, int> qDataFieldTypes = new Dictionary<String, int>();

            try
            {
                AdaptorDataSourceSQLiteDB ds = (AdaptorDataSourceSQLiteDB)(dataExport.adaptorDataSource);
                SQLiteConnection conn = new SQLiteConnection(getDatabaseConnectionString(ds.dataSourceFilePath));
                SQLiteCommand dataQuery = new SQLiteCommand(dataExport.builtDataQuery, conn);

                conn.Open();

                try
                {
                    SQLiteDataReader queryReader = dataQuery.ExecuteReader();

                    while (queryReader.Read())
                    {
                        // The value 47 selects the helper's branch that requires
                        // keyCustomerAccountID. The helper's 48 and 49 branches would require a
                        // supplier or location key instead, and any other value would add no
                        // records at all.
                        getESDContactRecord(dataExport, queryReader, 47, ref esdRecords);
                    }

                    // Same configs entry and success message as the address export, labelled for
                    // contacts.
                    documentConfigs.Add("dataFields", generateColumnList(dataExport.exportFieldMap));
                    documentValid = true;
                    esdDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME,
                        adaptor.CONNECTOR_EXTERNAL_NAME,
                        "Customer Account Contact",
                        1,
                        dataExport.builtDataQuery,
                        DATA_SOURCE_INTERNAL_NAME
                        );
                }
                catch (Exception ex)
                {
                    // Contacts collected before the failure are discarded, because documentValid
                    // stays false.
                    esdDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME,
                        adaptor.CONNECTOR_EXTERNAL_NAME,
                        "Customer Account Contact",
                        4,
                        ex.Message,
                        DATA_SOURCE_INTERNAL_NAME
                        );
                    esdDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }

                // Also runs after the inner catch, since that catch does not rethrow.
                conn.Close();
            }
            catch (Exception ex)
            {
                // Setup or connection failures are reported as an incorrect configuration, with
                // the exception text as detail.
                esdDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME,
                    adaptor.CONNECTOR_EXTERNAL_NAME,
                    "Customer Account Contact",
                    3,
                    ex.Message,
                    DATA_SOURCE_INTERNAL_NAME);
                esdDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // With zero qualifying rows the document still succeeds, with an empty array.
            if (documentValid)
            {
                esdDocument.dataRecords = esdRecords.ToArray();
                esdDocument.configs = documentConfigs;
                esdDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            return esdDocument;
        }

        /// <summary>
        /// Turns the reader's current row into a contact and appends it to contacts only when the
        /// row has a contact key and the owning key that esdDocumentType demands. The reader must
        /// already be positioned on a row by Read. Fields are mapped through the export field map
        /// and its aliases, as in the address export.
        /// </summary>
        private static void getESDContactRecord(
            AdaptorDataMapping dataExport,
            SQLiteDataReader queryReader,
            int esdDocumentType,
            ref List<ESDRecordContact> contacts 
            )
        {
            ESDRecordContact esdContact = new ESDRecordContact();
            // Stays false unless a switch branch finds a non-blank owning key; it gates the whole
            // record.
            bool isRequiredFieldAdded = false;

            // Without a mapped, non-NULL keyContactID the switch is skipped and the row is
            // dropped.
            if (dataExport.exportFieldMap.ContainsKey("keyContactID") &&
                queryReader[dataExport.getDataMappingFieldAlias("keyContactID")] != System.DBNull.Value
                )
            {
                esdContact.keyContactID = queryReader[dataExport.getDataMappingFieldAlias("keyContactID")].ToString().Trim();

                // Each case reads a different owning key into its own field; an unlisted type
                // leaves isRequiredFieldAdded false, so no contact is added.
                switch (esdDocumentType)
                {
                    case 47:
                        if (dataExport.exportFieldMap.ContainsKey("keyCustomerAccountID") &&
                            queryReader[dataExport.getDataMappingFieldAlias("keyCustomerAccountID")] != System.DBNull.Value
                            )
                        {
                            esdContact.keyCustomerAccountID = queryReader[dataExport.getDataMappingFieldAlias("keyCustomerAccountID")].ToString().Trim();
                        }
                        // Tested on the already trimmed value: a column holding "  " trims to ""
                        // and rejects the row, as does a NULL that left the field unset.
                        isRequiredFieldAdded = !String.IsNullOrWhiteSpace(esdContact.keyCustomerAccountID);
                        break;
                    // Same rule as 47, applied to the supplier account key.
                    case 48:
                        if (dataExport.exportFieldMap.ContainsKey("keySupplierAccountID") &&
                            queryReader[dataExport.getDataMappingFieldAlias("keySupplierAccountID")] != System.DBNull.Value
                            )
                        {
                            esdContact.keySupplierAccountID = queryReader[dataExport.getDataMappingFieldAlias("keySupplierAccountID")].ToString().Trim();
                        }
                        isRequiredFieldAdded = !String.IsNullOrWhiteSpace(esdContact.keySupplierAccountID);
                        break;
                    // Same rule, applied to the location key.
                    case 49:
                        if (dataExport.exportFieldMap.ContainsKey("keyLocationID") &&
                            queryReader[dataExport.getDataMappingFieldAlias("keyLocationID")] != System.DBNull.Value
                            )
                        {
                            esdContact.keyLocationID = queryReader[dataExport.getDataMappingFieldAlias("keyLocationID")].ToString().Trim();
                        }
                        isRequiredFieldAdded = !String.IsNullOrWhiteSpace(esdContact.keyLocationID);
                        break;
                }
            }


            // keyContactID was trimmed, so an all-space key is empty here and the row is dropped.
            // For example, contact "C1" with account "A9" passes, while "C1" with a NULL account
            // key does not.
            if (isRequiredFieldAdded && !String.IsNullOrEmpty(esdContact.keyContactID))
            {
                // The remaining fields are optional: each is copied and trimmed only when mapped
                // and not NULL, and its absence never rejects the row.
                if (dataExport.exportFieldMap.ContainsKey("contactCode") &&
                    queryReader[dataExport.getDataMappingFieldAlias("contactCode")] != System.DBNull.Value
                    )
                {
                    esdContact.contactCode = queryReader[dataExport.getDataMappingFieldAlias("contactCode")].ToString().Trim();
                }

                if (dataExport.exportFieldMap.ContainsKey("title") &&
                    queryReader[dataExport.getDataMappingFieldAlias("title")] != System.DBNull.Value
                    )
                {
                    esdContact.title = queryReader[dataExport.getDataMappingFieldAlias("title")].ToString().Trim();
                }

                if (dataExport.exportFieldMap.ContainsKey("name1") &&
                    queryReader[dataExport.getDataMappingFieldAlias("name1")] != System.DBNull.Value
                    )
                {
                    esdContact.name1 = queryReader[dataExport.getDataMappingFieldAlias("name1")].ToString().Trim();
                }

                if (dataExport.exportFieldMap.ContainsKey("name2") &&
                    queryReader[dataExport.getDataMappingFieldAlias("name2")] != System.DBNull.Value
                    )
                {
                    esdContact.name2 = queryReader[dataExport.getDataMappingFieldAlias("name2")].ToString().Trim();
                }

                if (dataExport.exportFieldMap.ContainsKey("name3") &&
                    queryReader[dataExport.getDataMappingFieldAlias("name3")] != System.DBNull.Value
                    )
                {
                    esdContact.name3 = queryReader[dataExport.getDataMappingFieldAlias("name3")].ToString().Trim();
                }

                if (dataExport.exportFieldMap.ContainsKey("email") &&
                    queryReader[dataExport.getDataMappingFieldAlias("email")] != System.DBNull.Value
                    )
                {
                    esdContact.email = queryReader[dataExport.getDataMappingFieldAlias("email")].ToString().Trim();
                }

                if (dataExport.exportFieldMap.ContainsKey("phone1") &&
                    queryReader[dataExport.getDataMappingFieldAlias("phone1")] != System.DBNull.Value
                    )
                {
                    esdContact.phone1 = queryReader[dataExport.getDataMappingFieldAlias("phone1")].ToString().Trim();
                }

                if (dataExport.exportFieldMap.ContainsKey("phone2") &&
                    queryReader[dataExport.getDataMappingFieldAlias("phone2")] != System.DBNull.Value
                    )
                {
                    esdContact.phone2 = queryReader[dataExport.getDataMappingFieldAlias("phone2")].ToString().Trim();
                }

                if (dataExport.exportFieldMap.ContainsKey("phone3") &&
                    queryReader[dataExport.getDataMappingFieldAlias("phone3")] != System.DBNull.Value
                    )
                {
                    esdContact.phone3 = queryReader[dataExport.getDataMappingFieldAlias("phone3")].ToString().Trim();
                }

                // Fax is shared with the address export, but here it is read for the contact
                // record.
                if (dataExport.exportFieldMap.ContainsKey("fax") &&
                    queryReader[dataExport.getDataMappingFieldAlias("fax")] != System.DBNull.Value
                    )
                {
                    esdContact.fax = queryReader[dataExport.getDataMappingFieldAlias("fax")].ToString().Trim();
                }

                if (dataExport.exportFieldMap.ContainsKey("website") &&
                    queryReader[dataExport.getDataMappingFieldAlias("website")] != System.DBNull.Value
                    )
                {
                    esdContact.website = queryReader[dataExport.getDataMappingFieldAlias("website")].ToString().Trim();
                }

                if (dataExport.exportFieldMap.ContainsKey("orgName") &&
                    queryReader[dataExport.getDataMappingFieldAlias("orgName")] != System.DBNull.Value
                    )
                {
                    esdContact.orgName = queryReader[dataExport.getDataMappingFieldAlias("orgName")].ToString().Trim();
                }

                if (dataExport.exportFieldMap.ContainsKey("orgPosition") &&
                    queryReader[dataExport.getDataMappingFieldAlias("orgPosition")] != System.DBNull.Value
                    )
                {
                    esdContact.orgPosition = queryReader[dataExport.getDataMappingFieldAlias("orgPosition")].ToString().Trim();
                }

                if (dataExport.exportFieldMap.ContainsKey("authCode") &&
                    queryReader[dataExport.getDataMappingFieldAlias("authCode")] != System.DBNull.Value
                    )
                {
                    esdContact.authCode = queryReader[dataExport.getDataMappingFieldAlias("authCode")].ToString().Trim();
                }

                if (dataExport.exportFieldMap.ContainsKey("isPrimary") &&
                    queryReader[dataExport.getDataMappingFieldAlias("isPrimary")] != System.DBNull.Value
                    )
                {
                    esdContact.isPrimary = queryReader[dataExport.getDataMappingFieldAlias("isPrimary")].ToString().Trim();
                    // Same strict Y/N normalisation as the address flags; a NULL or unmapped
                    // column leaves isPrimary unset.
                    if (esdContact.isPrimary != "Y")
                    {
                        esdContact.isPrimary = "N";
                    }
                }

                // Appended to the caller's list, which getCustomerAccountContacts turns into the
                // record array only when the whole read succeeds.
                contacts.Add(esdContact);
            }
        }
    }
}
