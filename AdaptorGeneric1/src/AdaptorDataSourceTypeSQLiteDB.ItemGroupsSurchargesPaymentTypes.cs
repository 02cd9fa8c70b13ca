/*
 * Exports item groups, surcharges, payment types and purchasers from SQLite database files as
 * ecommerce standards documents. Each method opens a connection to the mapping's data source file,
 * runs the mapping's prebuilt query and turns each row whose mapped key column is not null into a
 * record; other mapped, non-null columns are copied across as trimmed strings. Item groups need
 * two queries in order: an optional group-products query builds a lookup of product keys per
 * group, then the main query attaches those keys to each group. Records, the "dataFields" config
 * and a success status are set on the result only when the whole main read completes; otherwise
 * the result keeps the error status and message set by the catch that ran.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Windows.Forms;
using System.Linq;
using Newtonsoft.Json.Linq;
using ConnectorLibrary;
using EcommerceStandardsDocuments;

namespace AdaptorGeneric1
{
	partial class AdaptorDataSourceTypeSQLiteDB
	{
        /// <summary>
        /// Returns the item groups read by dataExport's query, with product keys from
        /// groupProductsExport's query attached when that mapping is usable. If the group-products
        /// read throws, the main query is never run and the result keeps the data-source-processing
        /// status. If the data source cast, connection string or open throws, the outer catch sets
        /// the incorrect-configuration status with message code 2. The returned document carries
        /// records only when success is reached.
        /// </summary>
        public static ESDocumentItemGroup getItemGroups(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport, AdaptorDataMapping groupProductsExport)
        {
            // The starting status and message code 5 are what the caller gets when no step changes
            // them, for example when the group-products read fails and the main read is skipped.
            ESDocumentItemGroup result = new ESDocumentItemGroup(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Item Groups", 5, "", AdaptorDataSourceTypeSQLiteDB.DATA_SOURCE_INTERNAL_NAME), null, null);
            List<ESDRecordItemGroup> itemGroups = new List<ESDRecordItemGroup>();
            ESDRecordItemGroup newItemGroup = null;
            bool success = false;
            // Starts true so a missing or unusable group-products mapping does not block the
            // export; only a failing group-products read sets it false.
            bool haveGroupProducts = true;
            Dictionary<String, String> configs = new Dictionary<String, String>();
            Dictionary<String, int> dataFields = new Dictionary<String, int>();
            // Maps each trimmed group key to its product keys in the order the query returned
            // them. Lookups use the default ordinal, case-sensitive string comparison.
            Dictionary<String, List<String>> groupProducts = new Dictionary<String, List<String>>();

            try
            {
                // The group-products step runs only when that mapping exists, points at a SQLite
                // source and maps both key fields. Otherwise it is skipped silently and groups are
                // exported without product keys.
                if (groupProductsExport != null && groupProductsExport.adaptorDataSource != null && groupProductsExport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.SQLITE3 && groupProductsExport.exportFieldMap.ContainsKey("keyItemGroupID") && groupProductsExport.exportFieldMap.ContainsKey("keyProductID"))
                {
                    // The type ID check above is what lets this cast hold for the group-products
                    // source.
                    AdaptorDataSourceSQLiteDB adaptorDataSource = (AdaptorDataSourceSQLiteDB)groupProductsExport.adaptorDataSource;
                    SQLiteConnection dataSourceDBConnection = new SQLiteConnection(getDatabaseConnectionString(adaptorDataSource.dataSourceFilePath));
                    SQLiteCommand dataSourceCommand = new SQLiteCommand(groupProductsExport.builtDataQuery, dataSourceDBConnection);
                    dataSourceDBConnection.Open();
                    try
                    {
                        SQLiteDataReader dataSourceReader = dataSourceCommand.ExecuteReader();
                        while (dataSourceReader.Read())
                        {
                            // A row is used only when both key columns are non-null. Example: a
                            // row with a group key and a null product key adds nothing.
                            if (dataSourceReader[groupProductsExport.getDataMappingFieldAlias("keyItemGroupID")] != DBNull.Value && dataSourceReader[groupProductsExport.getDataMappingFieldAlias("keyProductID")] != DBNull.Value)
                            {
                                string igk = dataSourceReader[groupProductsExport.getDataMappingFieldAlias("keyItemGroupID")].ToString().Trim();
                                string pk = dataSourceReader[groupProductsExport.getDataMappingFieldAlias("keyProductID")].ToString().Trim();

                                // Keys that are empty or all whitespace after trimming are also
                                // dropped. This filter is stricter than the one the main query
                                // applies to group keys.
                                if (!string.IsNullOrWhiteSpace(igk) && !string.IsNullOrWhiteSpace(pk))
                                {
                                    List<string> productCodes;
                                    // Repeated rows append again, so the same product key can
                                    // appear more than once for a group. Example: rows
                                    // (G1,P1),(G1,P2),(G1,P1) give G1 → [P1,P2,P1].
                                    if (groupProducts.TryGetValue(igk, out productCodes))
                                    {
                                        productCodes.Add(pk);
                                    }
                                    else
                                    {
                                        groupProducts.Add(igk, new List<String> { pk });
                                    }
                                }
                            }
                        }
                        // The reader is closed before the connection. The main query below opens
                        // its own separate connection.
                        dataSourceReader.Close();
                    }
                    catch (Exception e)
                    {
                        // The catch reports the exception text with message code 4, the same code
                        // the main read uses on failure.
                        result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Item Groups", 4, e.Message, AdaptorDataSourceTypeSQLiteDB.DATA_SOURCE_INTERNAL_NAME);
                        result.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        // Clearing this flag skips the main query, so no item groups are exported
                        // when the product lookup cannot be built.
                        haveGroupProducts = false;
                    }
                    // This close runs after both the success path and the caught-failure path of
                    // the inner try.
                    dataSourceDBConnection.Close();
                }

                // This block is reached when the lookup was built, or when its step was skipped.
                if (haveGroupProducts)
                {
                    // This cast is not guarded by a type check. A non-SQLite data source throws
                    // here, and the outer catch reports it as an incorrect configuration.
                    var adaptorDataSource = (AdaptorDataSourceSQLiteDB)dataExport.adaptorDataSource;
                    SQLiteConnection dataSourceDBConnection = new SQLiteConnection(getDatabaseConnectionString(adaptorDataSource.dataSourceFilePath));
                    SQLiteCommand dataSourceCommand = new SQLiteCommand(dataExport.builtDataQuery, dataSourceDBConnection);
                    dataSourceDBConnection.Open();
                    try
                    {
                        // The command is built again from the same query inside the try, so a
                        // failure from here on is caught by the data-processing catch.
                        dataSourceCommand = new SQLiteCommand(dataExport.builtDataQuery, dataSourceDBConnection);
                        var dataSourceReader = dataSourceCommand.ExecuteReader();
                        while (dataSourceReader.Read())
                        {
                            // The key mapping is checked on every row. If keyItemGroupID is not
                            // mapped, every row is skipped and the export still succeeds with an
                            // empty array.
                            if (dataExport.exportFieldMap.ContainsKey("keyItemGroupID"))
                            {
                                // Rows with a null group key are skipped. An empty-string key is
                                // accepted here even though the products pass rejects it.
                                if (dataSourceReader[dataExport.getDataMappingFieldAlias("keyItemGroupID")] != DBNull.Value)
                                {
                                    newItemGroup = new ESDRecordItemGroup();
                                    // The key is trimmed the same way as in the products pass, so
                                    // " G1 " here matches "G1" from the lookup.
                                    newItemGroup.keyItemGroupID = dataSourceReader[dataExport.getDataMappingFieldAlias("keyItemGroupID")].ToString().Trim();

                                    // Each optional field follows the same rule: it is copied only
                                    // if it is in the field map and the row value is not null.
                                    // Otherwise the record property keeps its default.
                                    if (dataExport.exportFieldMap.ContainsKey("groupCode"))
                                    {
                                        if (dataSourceReader[dataExport.getDataMappingFieldAlias("groupCode")] != DBNull.Value)
                                        {
                                            newItemGroup.groupCode = dataSourceReader[dataExport.getDataMappingFieldAlias("groupCode")].ToString().Trim();
                                        }
                                    }

                                    if (dataExport.exportFieldMap.ContainsKey("groupLabel"))
                                    {
                                        if (dataSourceReader[dataExport.getDataMappingFieldAlias("groupLabel")] != DBNull.Value)
                                        {
                                            newItemGroup.groupLabel = dataSourceReader[dataExport.getDataMappingFieldAlias("groupLabel")].ToString().Trim();
                                        }
                                    }

                                    if (dataExport.exportFieldMap.ContainsKey("groupDescription"))
                                    {
                                        if (dataSourceReader[dataExport.getDataMappingFieldAlias("groupDescription")] != DBNull.Value)
                                        {
                                            newItemGroup.groupDescription = dataSourceReader[dataExport.getDataMappingFieldAlias("groupDescription")].ToString().Trim();
                                        }
                                    }

                                    // Default product, download and labour keys are copied as
                                    // trimmed strings without any check against other data.
                                    if (dataExport.exportFieldMap.ContainsKey("keyDefaultProductID"))
                                    {
                                        if (dataSourceReader[dataExport.getDataMappingFieldAlias("keyDefaultProductID")] != DBNull.Value)
                                        {
                                            newItemGroup.keyDefaultProductID = dataSourceReader[dataExport.getDataMappingFieldAlias("keyDefaultProductID")].ToString().Trim();
                                        }
                                    }

                                    if (dataExport.exportFieldMap.ContainsKey("keyDefaultDownloadID"))
                                    {
                                        if (dataSourceReader[dataExport.getDataMappingFieldAlias("keyDefaultDownloadID")] != DBNull.Value)
                                        {
                                            newItemGroup.keyDefaultDownloadID = dataSourceReader[dataExport.getDataMappingFieldAlias("keyDefaultDownloadID")].ToString().Trim();
                                        }
                                    }

                                    if (dataExport.exportFieldMap.ContainsKey("keyDefaultLabourID"))
                                    {
                                        if (dataSourceReader[dataExport.getDataMappingFieldAlias("keyDefaultLabourID")] != DBNull.Value)
                                        {
                                            newItemGroup.keyDefaultLabourID = dataSourceReader[dataExport.getDataMappingFieldAlias("keyDefaultLabourID")].ToString().Trim();
                                        }
                                    }

                                    List<string> products = null;
                                    // Groups with no lookup entry keep keyProductIDs at its
                                    // default. Lookup entries for group keys the main query never
                                    // returns are dropped.
                                    if (groupProducts.TryGetValue(newItemGroup.keyItemGroupID, out products))
                                    {
                                        // The array is a snapshot of the list at this point. If
                                        // two main rows share a key, each of those records gets
                                        // its own array of the same product keys.
                                        newItemGroup.keyProductIDs = products.ToArray();
                                    }

                                    // Groups are added in reader order. Duplicate group keys
                                    // produce duplicate records.
                                    itemGroups.Add(newItemGroup);
                                }
                            }
                        }

                        // Records the exported column list built from the field map so the result
                        // can describe which fields were sent. Add would throw on a second
                        // "dataFields" key, but configs is fresh on each call.
                        configs.Add("dataFields", AdaptorDataSourceTypeSQLiteDB.generateColumnList(dataExport.exportFieldMap));
                        // Success is set only after every row has been read, so an exception
                        // mid-read leaves it false and discards the records collected so far.
                        success = true;
                        // On success the message uses code 1 and carries the query text instead of
                        // an error.
                        result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Item Groups", 1, dataExport.builtDataQuery, AdaptorDataSourceTypeSQLiteDB.DATA_SOURCE_INTERNAL_NAME);
                    }
                    catch (Exception e)
                    {
                        // Row-reading or field-access errors, such as a mapped alias missing from
                        // the query's columns, land here with code 4.
                        result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Item Groups", 4, e.Message, AdaptorDataSourceTypeSQLiteDB.DATA_SOURCE_INTERNAL_NAME);
                        result.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }
                    dataSourceDBConnection.Close();
                }
            }
            catch (Exception e)
            {
                // This catch handles failures outside the two inner tries, such as the cast,
                // connection string building or Open.
                result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Item Groups", 2, e.Message, AdaptorDataSourceTypeSQLiteDB.DATA_SOURCE_INTERNAL_NAME);
                result.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            // Records and configs are attached only on full success. Every failure path returns
            // null records with whatever status its catch set.
            if (success)
            {
                result.dataRecords = itemGroups.ToArray();
                result.configs = configs;
                result.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }

            return result;
        }
    
        /// <summary>
        /// Exports surcharges from the mapping's query in a single pass, one record per row with a
        /// non-null keySurchargeID. It uses the same status and message flow as the other exports,
        /// except that the outer catch uses message code 3.
        /// </summary>
        public static ESDocumentSurcharge getSurcharges(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport)
		{
			// The result starts at the unknown-error status with message code 5 until a later step
			// sets it.
			ESDocumentSurcharge result = new ESDocumentSurcharge(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Surcharges", 5, "", AdaptorDataSourceTypeSQLiteDB.DATA_SOURCE_INTERNAL_NAME), null, null);
			List<ESDRecordSurcharge> surcharges = new List<ESDRecordSurcharge>();
			ESDRecordSurcharge newSurcharge = null;
			bool success = false;
			Dictionary<String, String> configs = new Dictionary<String, String>();
            Dictionary<String, int> dataFields = new Dictionary<String, int>();

			try
			{
				// The cast sits inside the outer try, so a non-SQLite data source is reported as
				// an incorrect configuration instead of escaping to the caller.
				var adaptorDataSource = (AdaptorDataSourceSQLiteDB)dataExport.adaptorDataSource;                
				SQLiteConnection dataSourceDBConnection = new SQLiteConnection(getDatabaseConnectionString(adaptorDataSource.dataSourceFilePath));
				SQLiteCommand dataSourceCommand = new SQLiteCommand(dataExport.builtDataQuery, dataSourceDBConnection);
				dataSourceDBConnection.Open();
				try
				{
					var dataSourceReader = dataSourceCommand.ExecuteReader();
					while (dataSourceReader.Read())
                    {
                        // If keySurchargeID is not mapped, no row produces a record and the method
                        // still reports success with an empty array.
                        if (dataExport.exportFieldMap.ContainsKey("keySurchargeID"))
                        {
                            if (dataSourceReader[dataExport.getDataMappingFieldAlias("keySurchargeID")] != DBNull.Value)
                            {
                                newSurcharge = new ESDRecordSurcharge();
                                // Only the key decides whether a row becomes a record. The
                                // remaining fields are optional and left at their defaults when
                                // unmapped or null.
                                newSurcharge.keySurchargeID = dataSourceReader[dataExport.getDataMappingFieldAlias("keySurchargeID")].ToString().Trim();

                                if (dataExport.exportFieldMap.ContainsKey("surchargeCode"))
                                {
                                    if (dataSourceReader[dataExport.getDataMappingFieldAlias("surchargeCode")] != DBNull.Value)
                                    {
                                        newSurcharge.surchargeCode = dataSourceReader[dataExport.getDataMappingFieldAlias("surchargeCode")].ToString().Trim();
                                    }
                                }

                                if (dataExport.exportFieldMap.ContainsKey("surchargeLabel"))
                                {
                                    if (dataSourceReader[dataExport.getDataMappingFieldAlias("surchargeLabel")] != DBNull.Value)
                                    {
                                        newSurcharge.surchargeLabel = dataSourceReader[dataExport.getDataMappingFieldAlias("surchargeLabel")].ToString().Trim();
                                    }
                                }

                                if (dataExport.exportFieldMap.ContainsKey("description"))
                                {
                                    if (dataSourceReader[dataExport.getDataMappingFieldAlias("description")] != DBNull.Value)
                                    {
                                        newSurcharge.description = dataSourceReader[dataExport.getDataMappingFieldAlias("description")].ToString().Trim();
                                    }
                                }

                                if (dataExport.exportFieldMap.ContainsKey("surchargeType"))
                                {
                                    if (dataSourceReader[dataExport.getDataMappingFieldAlias("surchargeType")] != DBNull.Value)
                                    {
                                        newSurcharge.surchargeType = dataSourceReader[dataExport.getDataMappingFieldAlias("surchargeType")].ToString().Trim();
                                    }
                                }

                                // The tax code key is copied as text without any lookup against
                                // tax code data.
                                if (dataExport.exportFieldMap.ContainsKey("keyTaxcodeID"))
                                {
                                    if (dataSourceReader[dataExport.getDataMappingFieldAlias("keyTaxcodeID")] != DBNull.Value)
                                    {
                                        newSurcharge.keyTaxcodeID = dataSourceReader[dataExport.getDataMappingFieldAlias("keyTaxcodeID")].ToString().Trim();
                                    }
                                }
                                if (dataExport.exportFieldMap.ContainsKey("alwaysShowInOrders"))
                                {
                                    if (dataSourceReader[dataExport.getDataMappingFieldAlias("alwaysShowInOrders")] != DBNull.Value)
                                    {
                                        var tempValue = dataSourceReader[dataExport.getDataMappingFieldAlias("alwaysShowInOrders")].ToString().Trim();
                                        // The flag is normalised to "Y" or "N". Only an exact
                                        // trimmed "Y" gives "Y", so "y", "Yes" or "1" all become
                                        // "N". A null column leaves the property unset rather than
                                        // "N".
                                        newSurcharge.alwaysShowInOrders = "N";
                                        if (tempValue == "Y")
                                        {
                                            newSurcharge.alwaysShowInOrders = "Y";
                                        }
                                    }
                                }

                                // Surcharges are added in reader order, and duplicate keys are
                                // kept.
                                surcharges.Add(newSurcharge);
                            }
                        }
                    }
                    // The column list comes from the field map, not from the columns the query
                    // actually returned.
                    configs.Add("dataFields", AdaptorDataSourceTypeSQLiteDB.generateColumnList(dataExport.exportFieldMap));
                    success = true;
                    // The success message uses code 1 and includes the executed query text.
                    result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Surcharges", 1, dataExport.builtDataQuery, AdaptorDataSourceTypeSQLiteDB.DATA_SOURCE_INTERNAL_NAME);
				}
				catch (Exception e)
				{
					// Reader or column-access failures are reported with code 4 and the
					// data-source-processing status. Records read before the failure are
					// discarded.
					result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Surcharges", 4, e.Message, AdaptorDataSourceTypeSQLiteDB.DATA_SOURCE_INTERNAL_NAME);
					result.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
				}
				// The connection is closed after both the success path and the caught-failure path
				// of the inner try.
				dataSourceDBConnection.Close();
			}
			catch (Exception e)
			{
				// Setup failures, meaning the cast, connection string or Open, are reported with
				// code 3 and the incorrect-configuration status.
				result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Surcharges", 3, e.Message, AdaptorDataSourceTypeSQLiteDB.DATA_SOURCE_INTERNAL_NAME);
				result.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
			}

			if (success)
			{
				// Records are attached only after the full read has succeeded.
				result.dataRecords = surcharges.ToArray();
				result.configs = configs;
				result.resultStatus = WebResultConstants.RESULT_SUCCESS;
			}

			return result;
		}
		
        /// <summary>
        /// Exports payment types in a single pass, one record per row with a non-null
        /// keyPaymentTypeID. Code, label, description and method are copied as trimmed text when
        /// mapped and not null.
        /// </summary>
        public static ESDocumentPaymentType getPaymentTypes(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport)
		{
			// The unknown-error status and code 5 remain in place if neither the success path nor
			// a catch overwrites them.
			ESDocumentPaymentType result = new ESDocumentPaymentType(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Payment Types", 5, "", AdaptorDataSourceTypeSQLiteDB.DATA_SOURCE_INTERNAL_NAME), null, null);
			List<ESDRecordPaymentType> paymentTypes = new List<ESDRecordPaymentType>();
			ESDRecordPaymentType newPaymentType = null;
			bool success = false;
			Dictionary<String, String> configs = new Dictionary<String, String>();
			Dictionary<String, int> dataFields = new Dictionary<String, int>();

			try
			{
				// An unexpected data source type throws inside the outer try and is reported as a
				// configuration error.
				var adaptorDataSource = (AdaptorDataSourceSQLiteDB)dataExport.adaptorDataSource;
				SQLiteConnection dataSourceDBConnection = new SQLiteConnection(getDatabaseConnectionString(adaptorDataSource.dataSourceFilePath));
				SQLiteCommand dataSourceCommand = new SQLiteCommand(dataExport.builtDataQuery, dataSourceDBConnection);
				dataSourceDBConnection.Open();
				try
				{
					var dataSourceReader = dataSourceCommand.ExecuteReader();
					while (dataSourceReader.Read())
					{
                        // Without a mapped keyPaymentTypeID, every row is skipped and an empty,
                        // successful result is returned.
                        if (dataExport.exportFieldMap.ContainsKey("keyPaymentTypeID"))
                        {
                            if (dataSourceReader[dataExport.getDataMappingFieldAlias("keyPaymentTypeID")] != DBNull.Value)
                            {
                                newPaymentType = new ESDRecordPaymentType();
                                newPaymentType.keyPaymentTypeID = dataSourceReader[dataExport.getDataMappingFieldAlias("keyPaymentTypeID")].ToString().Trim();

                                if (dataExport.exportFieldMap.ContainsKey("paymentTypeCode"))
                                {
                                    if (dataSourceReader[dataExport.getDataMappingFieldAlias("paymentTypeCode")] != DBNull.Value)
                                    {
                                        newPaymentType.paymentTypeCode = dataSourceReader[dataExport.getDataMappingFieldAlias("paymentTypeCode")].ToString().Trim();
                                    }
                                }

                                if (dataExport.exportFieldMap.ContainsKey("paymentTypeLabel"))
                                {
                                    if (dataSourceReader[dataExport.getDataMappingFieldAlias("paymentTypeLabel")] != DBNull.Value)
                                    {
                                        newPaymentType.paymentTypeLabel = dataSourceReader[dataExport.getDataMappingFieldAlias("paymentTypeLabel")].ToString().Trim();
                                    }
                                }

                                if (dataExport.exportFieldMap.ContainsKey("description"))
                                {
                                    if (dataSourceReader[dataExport.getDataMappingFieldAlias("description")] != DBNull.Value)
                                    {
                                        newPaymentType.description = dataSourceReader[dataExport.getDataMappingFieldAlias("description")].ToString().Trim();
                                    }
                                }

                                if (dataExport.exportFieldMap.ContainsKey("paymentMethod"))
                                {
                                    if (dataSourceReader[dataExport.getDataMappingFieldAlias("paymentMethod")] != DBNull.Value)
                                    {
                                        // paymentMethod is passed through as free text, with no
                                        // check against a fixed set of values.
                                        newPaymentType.paymentMethod = dataSourceReader[dataExport.getDataMappingFieldAlias("paymentMethod")].ToString().Trim();
                                    }
                                }

                                // Payment types keep their query order, and duplicate keys are not
                                // merged.
                                paymentTypes.Add(newPaymentType);
                            }
                        }
                    }
                    // Column list and success are set only after the loop finishes without
                    // throwing.
                    configs.Add("dataFields", AdaptorDataSourceTypeSQLiteDB.generateColumnList(dataExport.exportFieldMap));
					success = true;
					result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Payment Types", 1, dataExport.builtDataQuery, AdaptorDataSourceTypeSQLiteDB.DATA_SOURCE_INTERNAL_NAME);
				}
				catch (Exception e)
				{
					// A failure while reading rows uses code 4, and the partly built list is
					// discarded.
					result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Payment Types", 4, e.Message, AdaptorDataSourceTypeSQLiteDB.DATA_SOURCE_INTERNAL_NAME);
					result.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
				}
				dataSourceDBConnection.Close();
			}
			catch (Exception e)
			{
				// A setup failure uses code 3 with the exception text.
				result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Payment Types", 3, e.Message, AdaptorDataSourceTypeSQLiteDB.DATA_SOURCE_INTERNAL_NAME);
				result.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
			}

			if (success)
			{
				// On success the array replaces the null dataRecords the result was created with.
				result.dataRecords = paymentTypes.ToArray();
				result.configs = configs;
				result.resultStatus = WebResultConstants.RESULT_SUCCESS;
			}

			return result;
		}

        /// <summary>
        /// Exports purchasers in a single pass, one record per row with a non-null keyPurchaserID.
        /// Code, name and contact are copied as trimmed strings, and isIndividual is converted from
        /// a "Y" flag into a bool.
        /// </summary>
        public static ESDocumentPurchaser getPurchasers(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport)
		{
			// Until the read completes, the result reports the unknown-error status with message
			// code 5.
			ESDocumentPurchaser result = new ESDocumentPurchaser(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Purchasers", 5, "", AdaptorDataSourceTypeSQLiteDB.DATA_SOURCE_INTERNAL_NAME), null, null);
			List<ESDRecordPurchaser> purchasers = new List<ESDRecordPurchaser>();
			ESDRecordPurchaser newPurchaser = null;
			bool success = false;
			Dictionary<String, String> configs = new Dictionary<String, String>();
            Dictionary<String, int> dataFields = new Dictionary<String, int>();
			
			try
			{
				// The cast and connection setup sit inside the outer try, so their failures become
				// configuration errors with code 3.
				var adaptorDataSource = (AdaptorDataSourceSQLiteDB)dataExport.adaptorDataSource;                
				SQLiteConnection dataSourceDBConnection = new SQLiteConnection(getDatabaseConnectionString(adaptorDataSource.dataSourceFilePath));
				SQLiteCommand dataSourceCommand = new SQLiteCommand(dataExport.builtDataQuery, dataSourceDBConnection);
				dataSourceDBConnection.Open();
				try
				{
					var dataSourceReader = dataSourceCommand.ExecuteReader();
					while (dataSourceReader.Read())
                    {
                        // An unmapped keyPurchaserID means no records are produced, but the export
                        // still succeeds.
                        if (dataExport.exportFieldMap.ContainsKey("keyPurchaserID"))
                        {
                            if (dataSourceReader[dataExport.getDataMappingFieldAlias("keyPurchaserID")] != DBNull.Value)
                            {
                                newPurchaser = new ESDRecordPurchaser();
                                newPurchaser.keyPurchaserID = dataSourceReader[dataExport.getDataMappingFieldAlias("keyPurchaserID")].ToString().Trim();

                                if (dataExport.exportFieldMap.ContainsKey("purchaserCode"))
                                {
                                    if (dataSourceReader[dataExport.getDataMappingFieldAlias("purchaserCode")] != DBNull.Value)
                                    {
                                        newPurchaser.purchaserCode = dataSourceReader[dataExport.getDataMappingFieldAlias("purchaserCode")].ToString().Trim();
                                    }
                                }

                                if (dataExport.exportFieldMap.ContainsKey("name"))
                                {
                                    if (dataSourceReader[dataExport.getDataMappingFieldAlias("name")] != DBNull.Value)
                                    {
                                        newPurchaser.name = dataSourceReader[dataExport.getDataMappingFieldAlias("name")].ToString().Trim();
                                    }
                                }

                                if (dataExport.exportFieldMap.ContainsKey("contact"))
                                {
                                    if (dataSourceReader[dataExport.getDataMappingFieldAlias("contact")] != DBNull.Value)
                                    {
                                        newPurchaser.contact = dataSourceReader[dataExport.getDataMappingFieldAlias("contact")].ToString().Trim();
                                    }
                                }

                                if (dataExport.exportFieldMap.ContainsKey("isIndividual"))
                                {
                                    if (dataSourceReader[dataExport.getDataMappingFieldAlias("isIndividual")] != DBNull.Value)
                                    {
										var tempValue = dataSourceReader[dataExport.getDataMappingFieldAlias("isIndividual")].ToString().Trim();
										// Any non-null value other than an exact trimmed "Y" gives
										// false. Example: " Y " trims to "Y" and gives true, while
										// "y" or "1" gives false. A null column leaves the default
										// value.
										newPurchaser.isIndividual = false;
										if (tempValue == "Y")
                                        {
											newPurchaser.isIndividual = true;
                                        }
                                    }
                                }

                                // Purchasers are kept in reader order, duplicates included.
                                purchasers.Add(newPurchaser);
                            }
                        }
                    }
                    // The config lists the mapped columns, which the caller receives alongside the
                    // records.
                    configs.Add("dataFields", AdaptorDataSourceTypeSQLiteDB.generateColumnList(dataExport.exportFieldMap));
					success = true;
					result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Purchasers", 1, dataExport.builtDataQuery, AdaptorDataSourceTypeSQLiteDB.DATA_SOURCE_INTERNAL_NAME);
				}
				catch (Exception e)
				{
					// A row-reading failure reports code 4 and the data-source-processing status,
					// and no records are returned.
					result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Purchasers", 4, e.Message, AdaptorDataSourceTypeSQLiteDB.DATA_SOURCE_INTERNAL_NAME);
					result.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
				}
				dataSourceDBConnection.Close();
			}
			catch (Exception e)
			{
				// A setup failure reports code 3 and the incorrect-configuration status.
				result.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Purchasers", 3, e.Message, AdaptorDataSourceTypeSQLiteDB.DATA_SOURCE_INTERNAL_NAME);
				result.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
			}

			if (success)
			{
				// Records, configs and the success status are set together, so a successful result
				// always carries all three.
				result.dataRecords = purchasers.ToArray();
				result.configs = configs;
				result.resultStatus = WebResultConstants.RESULT_SUCCESS;
			}

			return result;
		}
	}
}
