/*
 * Exports two product-related documents from the ODBC data source. Each is driven by one named
 * data mapping whose built query runs over a connection built from the DataSourceName,
 * DataSourceUser and DataSourcePass adaptor properties. The flag export splits a comma-separated
 * flag list on each row into one product–flag mapping per flag, and gathers the distinct flag IDs
 * into flag records. The kit export turns each row into one kit component. Both start from an
 * unknown-error document, replace its status on configuration, connection or processing failures,
 * and attach records and the dataFields config only when the read loop completes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Odbc;

using ConnectorLibrary;
using EcommerceStandardsDocuments;

namespace AdaptorMYOBRM12
{
    /// <summary>
    /// Adaptor extending the Adaptor class, to give the AdaptorMYOBRM12 Adaptor
    /// </summary>
    public partial class AdaptorMYOBRM12: Adaptor
    {
        /// <summary>
        /// Obtains the Flag - Product Mappings from the MYOB accounting system
        /// </summary>
        /// <returns>Mappings and members of the Flagging system. Populated from the Adaptor.</returns>
        public override ESDocumentFlag getProductFlagMappings()
        {
            //notify of adaptor request to log
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get Product Flags in " + CONNECTOR_INTERNAL_NAME + ".", "", MessageLogEvent.DEBUG);

            //define the resultant entity
            ESDocumentFlag flagDocument = new ESDocumentFlag(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain Product Flags from the accounting system. Please inform us of this issue.", new ESDRecordFlagMapping[] { }, null);

            //define the resultant recordset required by the document
            List<ESDRecordFlagMapping> flagMappingEntities = new List<ESDRecordFlagMapping>();
            // Holds the distinct flags found across all rows; filled only after the reader
            // finishes.
            List<ESDRecordFlag> flagMemberEntities = new List<ESDRecordFlag>();
            ESDRecordFlagMapping flagMappingEntity = null;

            bool flagExportSuccess = false;
            Dictionary<string, string> flagConfigs = new Dictionary<string, string>();
            // Set of flag IDs already seen, so each flag yields one flag record; key and value are
            // the same case-sensitive string.
            Dictionary<string, string> existingFlagMemberID = new Dictionary<string, string>();

            //ontain the adaptor data mapping required for the export
            AdaptorDataMapping dataMapping = null;
            // Without this mapping dataMapping stays null and the configuration error branch below
            // is taken.
            if (adaptorDataMappingList.ContainsKey("productflag"))
            {
                dataMapping = adaptorDataMappingList["productflag"];
            }

            //obtain the flag mappings
            if (dataMapping != null && dataMapping.builtDataQuery.Length > 0 && dataMapping.exportFieldMap.ContainsKey("keyProductID") && dataMapping.exportFieldMap.ContainsKey("keyFlagIDs"))
            {
                try
                {
                    //define the odbc connection and query
                    var dataSource = "DSN=" + properties.getAdaptorProperty("DataSourceName")
                        + ";UID=" + properties.getAdaptorProperty("DataSourceUser")
                        + ";PWD=" + properties.getAdaptorProperty("DataSourcePass") + ";";

                    OdbcConnection dataSourceConnection = new OdbcConnection(dataSource);

                    OdbcCommand queryCommand = new OdbcCommand(dataMapping.builtDataQuery, dataSourceConnection);

                    dataSourceConnection.Open();

                    try
                    {
                        //initiate the odbc data reader command
                        OdbcDataReader queryDataReader = queryCommand.ExecuteReader();

                        while (queryDataReader.Read())
                        {
                            // Read once per row as trimmed text; a row whose flag list is empty
                            // produces no mappings.
                            var flagIDs = queryDataReader[dataMapping.getDataMappingFieldAlias("keyFlagIDs")].ToString().Trim();

                            // Empty pieces are dropped but the rest are not trimmed, so
                            // "SALE,,NEW" gives "SALE" and "NEW", while "SALE, NEW" gives "SALE"
                            // and " NEW".
                            string[] flags = flagIDs.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                            for (int i = 0; i < flags.Length; i++)
                            {
                                flagMappingEntity = new ESDRecordFlagMapping();
                                // The product ID is read again for each flag, so a row with three
                                // flags produces three mappings sharing one product.
                                flagMappingEntity.keyProductID = queryDataReader[dataMapping.getDataMappingFieldAlias("keyProductID")].ToString().Trim();
                                flagMappingEntity.keyFlagID = flags[i];

                                // Only the first sighting of a flag ID is recorded; repeats across
                                // rows or within one row still each get a mapping.
                                if (!existingFlagMemberID.ContainsKey(flags[i]))
                                {
                                    existingFlagMemberID.Add(flags[i], flags[i]);
                                }

                                flagMappingEntities.Add(flagMappingEntity);
                            }
                        }//end while data reader

                        // Only the flag ID is read from the data source, so it fills the key, code
                        // and name of each flag record.
                        foreach (KeyValuePair<string, string> entry in existingFlagMemberID)
                        {
                           ESDRecordFlag memberEntity = new ESDRecordFlag();
                           memberEntity.keyFlagID = entry.Key;
                           memberEntity.flagCode = entry.Value;
                           memberEntity.flagName = entry.Value;
                           flagMemberEntities.Add(memberEntity);
                        }

                        // A fixed list, because each mapping carries only the product and flag
                        // IDs.
                        flagConfigs.Add("dataFields", "keyProductID,keyFlagID");

                        // Reached only when the whole read and the flag record build raised
                        // nothing.
                        flagExportSuccess = true;
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Product Flag data obtained from " + CONNECTOR_EXTERNAL_NAME + " data source.", dataMapping.builtDataQuery, MessageLogEvent.DEBUG);
                    }
                    catch (Exception e)
                    {
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain Product Flags data from " + CONNECTOR_INTERNAL_NAME + " data source.", e.Message + " Query: " + dataMapping.builtDataQuery, MessageLogEvent.ERROR);
                        flagDocument.message = "An error occurred whilst trying to obtain Product Flags data from " + CONNECTOR_EXTERNAL_NAME + ". Either " + CONNECTOR_EXTERNAL_NAME + "'s data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting system and lastly inform us of the issue if it still occurs.";
                        flagDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }

                    // Runs after success and after a processing error alike; an exception while
                    // closing goes to the outer catch.
                    dataSourceConnection.Close();
                }
                catch (Exception e)
                {
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to " + CONNECTOR_EXTERNAL_NAME + " datasource or close its connection.", e.Message, MessageLogEvent.ERROR);
                    flagDocument.message = "The Product Flags could not be retrived from " + CONNECTOR_EXTERNAL_NAME + " due to Accounting connector application being unable to connect to " + CONNECTOR_EXTERNAL_NAME + ". Please review the credentials of " + CONNECTOR_EXTERNAL_NAME + " within the Accounting Connector application.";
                    flagDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                }//end trycatch connect to datasource
            } //end if flag mapping is defined corrently
            else
            {
                // Covers a missing mapping, an empty query, or an unmapped keyProductID or
                // keyFlagIDs.
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to obtain Product Flags since the export has not been configured.", "", MessageLogEvent.ERROR);
                flagDocument.message = "The Product Flags could not be retrived from " + CONNECTOR_EXTERNAL_NAME + " since the export has not been configured. Please review the credentials of " + CONNECTOR_EXTERNAL_NAME + " within the Accounting Connector application.";
                flagDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }//end flag mappings null check

            //attach the records to the result
            if (flagExportSuccess == true)
            {
                //flag node is always required - even if its empty
                flagDocument.dataRecords = flagMappingEntities.ToArray();
                // Holds one record per distinct flag ID collected during the read.
                flagDocument.flagRecords = flagMemberEntities.ToArray();
                flagDocument.configs = flagConfigs;
                flagDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
                flagDocument.message = "Data successfully obtained.";
            }
           
            return flagDocument;
        }// end getProductFlagMappings

        /// <summary>
        /// Obtains the Product Kit components from MYOB accounting system
        /// </summary>
        /// <returns>Export of Product Kits from the Adaptor.</returns>
        public override ESDocumentKit getProductKits()
        {
            //notify of adaptor request to log
            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Request called to get Product Kit Components in " + CONNECTOR_INTERNAL_NAME + ".", "", MessageLogEvent.DEBUG);

            //define the resultant entity
            ESDocumentKit kitDocument = new ESDocumentKit(WebResultConstants.RESULT_ERROR_UNKNOWN, "An unknown error occurred whilst try to obtain Product Kit Components from the accounting system. Please inform us of this issue.", new ESDRecordKitComponent[] { }, null);

            //define the resultant recordset required by the document
            List<ESDRecordKitComponent> kitEntities = new List<ESDRecordKitComponent>();
            ESDRecordKitComponent kitEntity = null;

            bool kitExportSuccess = false;
            // Receives only the dataFields list once every row has been read.
            Dictionary<string, string> kitConfigs = new Dictionary<string, string>();

            //check the adaptor has the required data mapping for the export
            AdaptorDataMapping dataMapping = null;

            if (adaptorDataMappingList.ContainsKey("productkit"))
            {
                dataMapping = adaptorDataMappingList["productkit"];
            }

            // A missing mapping or an empty query fails before the mandatory field check below.
            if (dataMapping != null && dataMapping.builtDataQuery.Length > 0)
            {
                //check mandatory fields on the documents
                if (dataMapping.exportFieldMap.ContainsKey("keyKitProductID") && dataMapping.exportFieldMap.ContainsKey("keyComponentProductID") && dataMapping.exportFieldMap.ContainsKey("quantity"))
                {
                    try
                    {
                        //define odbc query based upon data mapping
                        var dataSource = "DSN=" + properties.getAdaptorProperty("DataSourceName")
                            + ";UID=" + properties.getAdaptorProperty("DataSourceUser")
                            + ";PWD=" + properties.getAdaptorProperty("DataSourcePass") + ";";

                        OdbcConnection dataSourceConnection = new OdbcConnection(dataSource);

                        OdbcCommand queryCommand = new OdbcCommand(dataMapping.builtDataQuery, dataSourceConnection);

                        dataSourceConnection.Open();

                        try
                        {
                            //initiate the odbc command
                            OdbcDataReader queryDataReader = queryCommand.ExecuteReader();
                            while (queryDataReader.Read())
                            {
                                kitEntity = new ESDRecordKitComponent();
                                kitEntity.keyKitProductID = queryDataReader[dataMapping.getDataMappingFieldAlias("keyKitProductID")].ToString().Trim();
                                kitEntity.keyComponentProductID = queryDataReader[dataMapping.getDataMappingFieldAlias("keyComponentProductID")].ToString().Trim();
                                // Convert.ToDecimal throws on a value it cannot convert; the catch
                                // below then fails the whole export and no components are
                                // returned, since there is no per-row catch here.
                                kitEntity.quantity = Convert.ToDecimal(queryDataReader[dataMapping.getDataMappingFieldAlias("quantity")]);

                                //optional
                                if (dataMapping.exportFieldMap.ContainsKey("ordering"))
                                {
                                    // Mapping ordering is optional, but once mapped, a value that
                                    // cannot be converted fails the export the same way quantity
                                    // does.
                                    kitEntity.ordering = Convert.ToInt32(queryDataReader[dataMapping.getDataMappingFieldAlias("ordering")]);
                                }

                                kitEntities.Add(kitEntity);
                            }//end while data reader

                            //flag the export as successful - we have received no errors so far
                            kitConfigs.Add("dataFields", generateColumnList(dataMapping.exportFieldMap));
                            kitExportSuccess = true;
                            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Salesrep data obtained from " + CONNECTOR_INTERNAL_NAME + " data source.", dataMapping.builtDataQuery, MessageLogEvent.DEBUG);
                        }
                        catch (Exception e)
                        {
                            MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Error whilst trying to obtain Product Kit data from " + CONNECTOR_INTERNAL_NAME + " data source.", e.Message, MessageLogEvent.ERROR);
                            kitDocument.message = "An error occurred whilst trying to obtain Product Kit data from " + CONNECTOR_EXTERNAL_NAME + ". Either " + CONNECTOR_EXTERNAL_NAME + "'s data source has become unresponsive or a data error has occurred. Try running the export again, check your accounting system and lastly inform us of the issue if it still occurs.";
                            kitDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        }

                        // Runs after success and after a processing error alike; an exception
                        // while closing goes to the outer catch.
                        dataSourceConnection.Close();
                    }
                    catch (Exception e)
                    {
                        MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Unable to connect to accounting system datasource or close its connection.", e.Message, MessageLogEvent.ERROR);
                        kitDocument.message = "The Product Kits could not be retrived from " + CONNECTOR_EXTERNAL_NAME + " due to Accounting connector application being unable to connect to " + CONNECTOR_EXTERNAL_NAME + ". Please review the credentials of the accounting system within the Accounting Connector application.";
                        kitDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_CONNECTION_MISSING;
                    }//end trycatch connect to data source
                }
                else
                {
                    MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "The Product Kits export does not have the mandatory fields configured.", "Fields Required: kitAccountingProductID, componentAccountingProductID and quantity", MessageLogEvent.ERROR);
                    // The mandatory fields are checked by the keys keyKitProductID,
                    // keyComponentProductID and quantity in the export field map.
                    kitDocument.message = "The Product Kits export does not have the mandatory fields configured. These are kitAccountingProductID, componentAccountingProductID and quantity";
                    kitDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                }//end mandatory field check
            }
            else
            {
                MessageLogEvent.addMessage(CONNECTOR_INTERNAL_NAME, "Export query was not generated.", "The generated export query was empty.", MessageLogEvent.ERROR);
                kitDocument.message = "The Product Kits could not be retrives from " + CONNECTOR_EXTERNAL_NAME + " due to the Product Kits Export not being configured correctly. Please review the Accounting Connector application's Product Kits export.";
                kitDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }//end if this.properties.adaptorDataMappings.ContainsKey(kitMapping)


            // Components are attached only if the read completed; after any earlier failure the
            // document keeps its empty array and the error set above.
            if(kitExportSuccess == true)
            {
                kitDocument.dataRecords = kitEntities.ToArray();
                kitDocument.configs = kitConfigs;
                kitDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
                kitDocument.message = "Data successfully obtained.";
            }

            return kitDocument;
        }// end getProductKits
    }// end class
}//end namespace
