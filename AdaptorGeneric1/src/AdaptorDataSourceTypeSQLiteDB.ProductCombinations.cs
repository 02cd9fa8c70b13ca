/*
 * Builds a product-combination export document by running up to five SQLite queries in a fixed
 * order: combination profiles, their fields, the fields' values, parent-product assignments, and
 * child product combinations. Each stage turns its rows into records and stores them in
 * dictionaries keyed by ID. Later stages attach their rows to earlier records only through those
 * dictionaries, so a row whose owning key was never loaded is dropped. An exception inside a stage
 * writes an error message and status and clears a flag that skips the remaining stages. The
 * records are copied into the document only if the parent-assignment stage completed and nothing
 * after it threw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ConnectorLibrary;
using EcommerceStandardsDocuments;
using System.Windows.Forms;
using System.Data.SQLite;

namespace AdaptorGeneric1
{
    partial class AdaptorDataSourceTypeSQLiteDB
    {
        /// <summary>
        /// The five mappings are read in the order profiles, fields, field values, parents,
        /// products, not in parameter order. Each stage runs only if its mapping has a data source,
        /// the source type is SQLite, and the required key fields are in exportFieldMap. Otherwise
        /// that stage is skipped without an error, and later stages still run against whatever the
        /// lookups hold. A null mapping throws inside the outer try and is reported as a
        /// configuration error.
        /// </summary>
        public static ESDocumentProductCombination getProductCombinations(AdaptorGeneric1 adaptor, AdaptorDataMapping combinationProfileProductParentsExport, AdaptorDataMapping combinationProfileExport, AdaptorDataMapping combinationProfileFieldExport, AdaptorDataMapping combinationProfileFieldValueExport, AdaptorDataMapping combinationProfileProductsExport)
        {
            // The document starts with an unknown-error status and message code 5. If the parent
            // stage is skipped by its configuration checks, the document is returned in this state
            // with no records.
            ESDocumentProductCombination document = new ESDocumentProductCombination(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Combination", 5, "", AdaptorDataSourceTypeSQLiteDB.DATA_SOURCE_INTERNAL_NAME), null, null, null);

            //create lists for the data to go into
            List<ESDRecordProductCombinationParent> records = new List<ESDRecordProductCombinationParent>();
            // This list holds every profile row read, including duplicates. The lookup below keeps
            // only the last profile for each ID, so when IDs repeat, only that profile receives
            // fields.
            List<ESDRecordCombinationProfile> combinationProfiles = new List<ESDRecordCombinationProfile>();
            // Maps a profile ID to its profile, so that field rows can be attached to the profile.
            Dictionary<string, ESDRecordCombinationProfile> profileLookup = new Dictionary<string, ESDRecordCombinationProfile>();
            // Keyed by field ID alone, across all profiles. If two profiles share a field ID,
            // field values attach only to the field registered last.
            Dictionary<string, ESDRecordCombinationProfileField> fieldLookup = new Dictionary<string, ESDRecordCombinationProfileField>();
            // Keyed by the parent's keyProductID. Repeated product IDs leave several entries in
            // records, but only the last one receives combinations.
            Dictionary<string, ESDRecordProductCombinationParent> parentLookup = new Dictionary<string, ESDRecordProductCombinationParent>();

            //create the temp objects to hold the data as we process the source
            ESDRecordProductCombination combination = null;
            // These temporaries are shared across loop iterations. In the products stage,
            // combination points either to an existing child or to a newly appended one.
            ESDRecordProductCombinationParent parent = null;

            // This becomes true only at the end of a successful parent-assignment stage. A failure
            // in the products stage or the outer catch sets it back to false.
            bool isValid = false;

            // This gets its single entry, "dataFields", in the parent stage, and is attached to
            // the document only on success.
            Dictionary<string, string> documentConfigs = new Dictionary<string, string>();
            // Each inner catch clears this flag, so one failed stage stops all later stages from
            // querying.
            bool nextStage = true;

            // The outer handler catches exceptions raised outside the inner try blocks, such as a
            // bad cast, a failed connection.Open or a null mapping. These are reported as a
            // configuration error, not a data-processing error.
            try
            {
                //combination profile
                if (combinationProfileExport.adaptorDataSource != null && combinationProfileExport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.SQLITE3 && combinationProfileExport.exportFieldMap.ContainsKey("keyComboProfileID"))
                {
                    // The cast relies on the SQLite type-ID check above. A mismatched object would
                    // throw here and reach the outer handler.
                    AdaptorDataSourceSQLiteDB combinationProfileDataSourceDB = (AdaptorDataSourceSQLiteDB)combinationProfileExport.adaptorDataSource;

                    SQLiteConnection connection = new SQLiteConnection(getDatabaseConnectionString(combinationProfileDataSourceDB.dataSourceFilePath));
                    SQLiteCommand command = new SQLiteCommand(combinationProfileExport.builtDataQuery, connection);


                    // Open sits outside the inner try, so a file or connection failure goes to the
                    // outer catch and ends all stages.
                    connection.Open();

                    try
                    {
                        command = new SQLiteCommand(combinationProfileExport.builtDataQuery, connection);

                        SQLiteDataReader dataSource = command.ExecuteReader();

                        while (dataSource.Read())
                        {
                            // A row counts only if its profile ID is non-null and not blank after
                            // trimming, because the trimmed ID becomes the dictionary key.
                            if (dataSource[combinationProfileExport.getDataMappingFieldAlias("keyComboProfileID")] != DBNull.Value && !string.IsNullOrWhiteSpace(dataSource[combinationProfileExport.getDataMappingFieldAlias("keyComboProfileID")].ToString().Trim()))
                            {
                                string keyComboProfileID = dataSource[combinationProfileExport.getDataMappingFieldAlias("keyComboProfileID")].ToString().Trim();

                                ESDRecordCombinationProfile combinationProfile = new ESDRecordCombinationProfile();
                                combinationProfile.keyComboProfileID = keyComboProfileID;
                                // The name column is optional. It is read only when the mapping
                                // defines it and the value is not null; otherwise profileName
                                // stays unset.
                                if (combinationProfileExport.exportFieldMap.ContainsKey("name") && dataSource[combinationProfileExport.getDataMappingFieldAlias("name")] != DBNull.Value)
                                {
                                    combinationProfile.profileName = dataSource[combinationProfileExport.getDataMappingFieldAlias("name")].ToString().Trim();
                                }
                                // This starts as an empty array so the field stage can grow it
                                // with Array.Resize. A profile with no matching field rows is
                                // exported with zero fields.
                                combinationProfile.combinationFields = new ESDRecordCombinationProfileField[0] { };
                                //add the combination to the group of combinations for the document
                                combinationProfiles.Add(combinationProfile);
                                // The indexer assignment replaces an existing key instead of
                                // throwing. A repeated ID therefore points the lookup at the
                                // newest profile.
                                profileLookup[keyComboProfileID] = combinationProfile;
                            }
                        }

                        // The reader is closed before the connection. An exception skips this, but
                        // the connection is still closed after the catch.
                        dataSource.Close();
                    }
                    catch (Exception e)
                    {
                        // Message code 4 carries the exception text. Because isValid is still
                        // false, no records will be attached to the document.
                        document.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Combination", 4, e.Message, AdaptorDataSourceTypeSQLiteDB.DATA_SOURCE_INTERNAL_NAME);
                        document.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        nextStage = false;
                    }
                    // Runs after both a successful read and a caught failure within the inner try.
                    connection.Close();
                }

                //combination profile fields
                if (nextStage && combinationProfileFieldExport.adaptorDataSource != null && combinationProfileFieldExport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.SQLITE3 && combinationProfileFieldExport.exportFieldMap.ContainsKey("keyComboProfileID") && combinationProfileFieldExport.exportFieldMap.ContainsKey("keyComboProfileFieldID"))
                {
                    // This stage needs the profile lookup filled above. It reads a separate
                    // mapping that must supply both the profile ID and the field ID.
                    AdaptorDataSourceSQLiteDB combinationProfileFieldDataSourceDB = (AdaptorDataSourceSQLiteDB)combinationProfileFieldExport.adaptorDataSource;

                    SQLiteConnection connection = new SQLiteConnection(getDatabaseConnectionString(combinationProfileFieldDataSourceDB.dataSourceFilePath));
                    SQLiteCommand command = new SQLiteCommand(combinationProfileFieldExport.builtDataQuery, connection);


                    connection.Open();

                    try
                    {
                        command = new SQLiteCommand(combinationProfileFieldExport.builtDataQuery, connection);

                        SQLiteDataReader dataSource = command.ExecuteReader();

                        while (dataSource.Read())
                        {
                            // The null check is done before trimming, and the blank check follows
                            // after trimming in the next condition.
                            if (dataSource[combinationProfileFieldExport.getDataMappingFieldAlias("keyComboProfileID")] != DBNull.Value && dataSource[combinationProfileFieldExport.getDataMappingFieldAlias("keyComboProfileFieldID")] != DBNull.Value)
                            {
                                string keyComboProfileID = dataSource[combinationProfileFieldExport.getDataMappingFieldAlias("keyComboProfileID")].ToString().Trim();
                                string keyComboProfileFieldID = dataSource[combinationProfileFieldExport.getDataMappingFieldAlias("keyComboProfileFieldID")].ToString().Trim();

                                ESDRecordCombinationProfile combinationProfile = null;


                                // Rows whose profile ID was not loaded in the previous stage are
                                // silently discarded, as are rows with a blank ID.
                                if (!string.IsNullOrWhiteSpace(keyComboProfileID) && !string.IsNullOrWhiteSpace(keyComboProfileFieldID) && profileLookup.TryGetValue(keyComboProfileID, out combinationProfile))
                                {
                                    ESDRecordCombinationProfileField combinationProfileField = new ESDRecordCombinationProfileField();
                                    combinationProfileField.keyComboProfileFieldID = keyComboProfileFieldID;

                                    // Both arrays start empty and grow together in the value
                                    // stage, which keeps their indexes aligned.
                                    combinationProfileField.fieldValueIDs = new string[0];
                                    combinationProfileField.fieldValues = new string[0];

                                    if (combinationProfileFieldExport.exportFieldMap.ContainsKey("fieldName") && dataSource[combinationProfileFieldExport.getDataMappingFieldAlias("fieldName")] != DBNull.Value)
                                    {
                                        combinationProfileField.fieldName = dataSource[combinationProfileFieldExport.getDataMappingFieldAlias("fieldName")].ToString().Trim();
                                    }
                                    // The ordering field is optional. If it is absent or null,
                                    // ordering keeps the record's default value.
                                    if (combinationProfileFieldExport.exportFieldMap.ContainsKey("ordering") && dataSource[combinationProfileFieldExport.getDataMappingFieldAlias("ordering")] != DBNull.Value)
                                    {
                                        try
                                        {
                                            // Convert.ToInt32 accepts numeric or numeric-text
                                            // values. For example, "3" becomes 3, while "abc"
                                            // throws and falls back to 0 in the catch below.
                                            combinationProfileField.ordering = Convert.ToInt32(dataSource[combinationProfileFieldExport.getDataMappingFieldAlias("ordering")]);
                                        }
                                        catch (Exception)
                                        {
                                            combinationProfileField.ordering = 0;
                                        }
                                    }

                                    //add the combination to the group of combinations for the document
                                    ESDRecordCombinationProfileField[] combinationFields = combinationProfile.combinationFields;
                                    // Array.Resize allocates a new array one slot longer and
                                    // copies the old contents into it. Because of this, the
                                    // resized array has to be assigned back to the profile;
                                    // otherwise the new field would be lost.
                                    Array.Resize<ESDRecordCombinationProfileField>(ref combinationFields, combinationFields.Length + 1);
                                    combinationFields[combinationFields.Length - 1] = combinationProfileField;
                                    combinationProfile.combinationFields = combinationFields;

                                    // The field is registered for the value stage. The same ID
                                    // seen again overwrites the entry, but the earlier field
                                    // object stays in its profile's array.
                                    fieldLookup[keyComboProfileFieldID] = combinationProfileField;
                                }
                            }
                        }

                        dataSource.Close();
                    }
                    catch (Exception e)
                    {
                        document.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Combination", 4, e.Message, AdaptorDataSourceTypeSQLiteDB.DATA_SOURCE_INTERNAL_NAME);
                        document.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        nextStage = false;
                    }
                    connection.Close();
                }

                //combination profile field values
                if (nextStage && combinationProfileFieldValueExport.adaptorDataSource != null && combinationProfileFieldValueExport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.SQLITE3 && combinationProfileFieldValueExport.exportFieldMap.ContainsKey("keyFieldValueID") && combinationProfileFieldValueExport.exportFieldMap.ContainsKey("keyComboProfileFieldID"))
                {
                    // This stage attaches values to fields found through fieldLookup. It requires
                    // the mapping to define both the value ID and the field ID.
                    AdaptorDataSourceSQLiteDB combinationProfileFieldValueDataSourceDB = (AdaptorDataSourceSQLiteDB)combinationProfileFieldValueExport.adaptorDataSource;

                    SQLiteConnection connection = new SQLiteConnection(getDatabaseConnectionString(combinationProfileFieldValueDataSourceDB.dataSourceFilePath));
                    SQLiteCommand command = new SQLiteCommand(combinationProfileFieldValueExport.builtDataQuery, connection);


                    connection.Open();

                    try
                    {
                        command = new SQLiteCommand(combinationProfileFieldValueExport.builtDataQuery, connection);

                        SQLiteDataReader dataSource = command.ExecuteReader();

                        while (dataSource.Read())
                        {
                            // Rows with a null value ID or a null field ID are skipped before any
                            // lookup takes place.
                            if (dataSource[combinationProfileFieldValueExport.getDataMappingFieldAlias("keyFieldValueID")] != DBNull.Value && dataSource[combinationProfileFieldValueExport.getDataMappingFieldAlias("keyComboProfileFieldID")] != DBNull.Value)
                            {
                                string keyFieldValueID = dataSource[combinationProfileFieldValueExport.getDataMappingFieldAlias("keyFieldValueID")].ToString().Trim();
                                string keyComboProfileFieldID = dataSource[combinationProfileFieldValueExport.getDataMappingFieldAlias("keyComboProfileFieldID")].ToString().Trim();


                                ESDRecordCombinationProfileField combinationProfileField = null;

                                // Values for unknown or blank field IDs are dropped. Values for a
                                // known field are appended in the order the query returns them.
                                if (!string.IsNullOrWhiteSpace(keyComboProfileFieldID) && !string.IsNullOrWhiteSpace(keyFieldValueID) && fieldLookup.TryGetValue(keyComboProfileFieldID, out combinationProfileField))
                                {
                                    // The value text defaults to an empty string when it is
                                    // unmapped or null. This ensures every appended ID gets a
                                    // matching entry in fieldValues.
                                    string combinationProfileFieldValue = "";

                                    if (combinationProfileFieldValueExport.exportFieldMap.ContainsKey("fieldValue") && dataSource[combinationProfileFieldValueExport.getDataMappingFieldAlias("fieldValue")] != DBNull.Value)
                                    {
                                        combinationProfileFieldValue = dataSource[combinationProfileFieldValueExport.getDataMappingFieldAlias("fieldValue")].ToString().Trim();
                                    }
                                    string[] fieldValueIDs = combinationProfileField.fieldValueIDs;
                                    // The ID and the value text are appended as a pair. For
                                    // example, after two rows, fieldValueIDs[1] and fieldValues[1]
                                    // describe the second value.
                                    Array.Resize<string>(ref fieldValueIDs, fieldValueIDs.Length + 1);
                                    fieldValueIDs[fieldValueIDs.Length - 1] = keyFieldValueID;
                                    combinationProfileField.fieldValueIDs = fieldValueIDs;

                                    // Same resize-and-assign-back pattern as above, applied to the
                                    // parallel value-text array.
                                    string[] fieldValues = combinationProfileField.fieldValues;
                                    Array.Resize<string>(ref fieldValues, fieldValues.Length + 1);
                                    fieldValues[fieldValues.Length - 1] = combinationProfileFieldValue;
                                    combinationProfileField.fieldValues = fieldValues;
                                }

                            }
                        }

                        dataSource.Close();
                    }
                    catch (Exception e)
                    {
                        document.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Combination", 4, e.Message, AdaptorDataSourceTypeSQLiteDB.DATA_SOURCE_INTERNAL_NAME);
                        document.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        nextStage = false;
                    }
                    connection.Close();
                }

                //product combination profile parent assignment
                if (nextStage && combinationProfileProductParentsExport.adaptorDataSource != null && combinationProfileProductParentsExport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.SQLITE3 && combinationProfileProductParentsExport.exportFieldMap.ContainsKey("keyComboProfileID") && combinationProfileProductParentsExport.exportFieldMap.ContainsKey("keyProductID"))
                {
                    // This is the stage that decides success: it fills records and the parent
                    // lookup that the products stage depends on.
                    AdaptorDataSourceSQLiteDB combinationProfileProductParentsDataSourceDB = (AdaptorDataSourceSQLiteDB)combinationProfileProductParentsExport.adaptorDataSource;

                    SQLiteConnection connection = new SQLiteConnection(getDatabaseConnectionString(combinationProfileProductParentsDataSourceDB.dataSourceFilePath));
                    SQLiteCommand command = new SQLiteCommand(combinationProfileProductParentsExport.builtDataQuery, connection);


                    connection.Open();

                    try
                    {
                        command = new SQLiteCommand(combinationProfileProductParentsExport.builtDataQuery, connection);

                        SQLiteDataReader dataSource = command.ExecuteReader();

                        while (dataSource.Read())
                        {
                            // Only nulls are rejected here. A blank ID after trimming is kept, and
                            // the profile ID is not checked against the profiles loaded earlier.
                            if (dataSource[combinationProfileProductParentsExport.getDataMappingFieldAlias("keyComboProfileID")] != DBNull.Value && dataSource[combinationProfileProductParentsExport.getDataMappingFieldAlias("keyProductID")] != DBNull.Value)
                            {

                                parent = new ESDRecordProductCombinationParent();
                                parent.keyComboProfileID = dataSource[combinationProfileProductParentsExport.getDataMappingFieldAlias("keyComboProfileID")].ToString().Trim();
                                parent.keyProductID = dataSource[combinationProfileProductParentsExport.getDataMappingFieldAlias("keyProductID")].ToString().Trim();
                                // Starts empty so the products stage can append children. A parent
                                // with no product rows is still exported.
                                parent.productCombinations = new ESDRecordProductCombination[0] { };

                                //add the product to the group of products for the document
                                records.Add(parent);
                                // The lookup is keyed by the parent's own product ID, which the
                                // products stage matches against its keyParentProductID column.
                                parentLookup[parent.keyProductID] = parent;

                            }
                        }

                        dataSource.Close();

                        //set the data fields passed back to the adaptor document
                        documentConfigs.Add("dataFields", generateColumnList(combinationProfileProductParentsExport.exportFieldMap));

                        // Marks the export as successful so far. Message code 1 carries the parent
                        // query text instead of an error.
                        isValid = true;
                        document.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Combination", 1, combinationProfileProductParentsExport.builtDataQuery, AdaptorDataSourceTypeSQLiteDB.DATA_SOURCE_INTERNAL_NAME);
                    }
                    catch (Exception e)
                    {
                        document.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Combination", 4, e.Message, AdaptorDataSourceTypeSQLiteDB.DATA_SOURCE_INTERNAL_NAME);
                        document.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        // A failure here leaves isValid false and skips the products stage.
                        nextStage = false;
                    }
                    connection.Close();
                }

                //product combinations
                if (nextStage && combinationProfileProductsExport.adaptorDataSource != null && combinationProfileProductsExport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.SQLITE3 && combinationProfileProductsExport.exportFieldMap.ContainsKey("keyComboProfileFieldID") && combinationProfileProductsExport.exportFieldMap.ContainsKey("keyFieldValueID") && combinationProfileProductsExport.exportFieldMap.ContainsKey("keyParentProductID") && combinationProfileProductsExport.exportFieldMap.ContainsKey("keyProductID"))
                {
                    // This stage requires four keys and links each row to a parent through
                    // parentLookup. It does not check the field or value IDs against the field
                    // lookups.
                    AdaptorDataSourceSQLiteDB combinationProfileProductsDataSourceDB = (AdaptorDataSourceSQLiteDB)combinationProfileProductsExport.adaptorDataSource;

                    SQLiteConnection connection = new SQLiteConnection(getDatabaseConnectionString(combinationProfileProductsDataSourceDB.dataSourceFilePath));
                    SQLiteCommand command = new SQLiteCommand(combinationProfileProductsExport.builtDataQuery, connection);


                    connection.Open();

                    try
                    {
                        command = new SQLiteCommand(combinationProfileProductsExport.builtDataQuery, connection);

                        SQLiteDataReader dataSource = command.ExecuteReader();

                        while (dataSource.Read())
                        {
                            // All four keys must be non-null. Only the field ID and value ID are
                            // later checked for blank text.
                            if (dataSource[combinationProfileProductsExport.getDataMappingFieldAlias("keyComboProfileFieldID")] != DBNull.Value && dataSource[combinationProfileProductsExport.getDataMappingFieldAlias("keyFieldValueID")] != DBNull.Value && dataSource[combinationProfileProductsExport.getDataMappingFieldAlias("keyParentProductID")] != DBNull.Value && dataSource[combinationProfileProductsExport.getDataMappingFieldAlias("keyProductID")] != DBNull.Value)
                            {
                                string keyComboProfileFieldID = dataSource[combinationProfileProductsExport.getDataMappingFieldAlias("keyComboProfileFieldID")].ToString().Trim();
                                string keyFieldValueID = dataSource[combinationProfileProductsExport.getDataMappingFieldAlias("keyFieldValueID")].ToString().Trim();
                                string keyParentProductID = dataSource[combinationProfileProductsExport.getDataMappingFieldAlias("keyParentProductID")].ToString().Trim();
                                string keyProductID = dataSource[combinationProfileProductsExport.getDataMappingFieldAlias("keyProductID")].ToString().Trim();

                                ESDRecordProductCombinationParent parentObj = null;

                                // Rows whose parent product was not loaded by the parent stage are
                                // dropped. A blank keyProductID is not rejected.
                                if (!string.IsNullOrWhiteSpace(keyComboProfileFieldID) && !string.IsNullOrWhiteSpace(keyFieldValueID) && parentLookup.TryGetValue(keyParentProductID,out parentObj))
                                {
                                    //if an existing combination with the product exists we want to update it
                                    bool comboFound = false;
                                    // After the search, this holds the index of the matching
                                    // child. If no child matched, it equals the number of
                                    // children, which is exactly the slot where the new child will
                                    // be appended.
                                    int currentComboIndex = 0;
                                    // This is a linear search over existing children. For example,
                                    // with children [A, B], a row for B yields index 1, while a
                                    // row for C yields index 2 and C is appended at position 2.
                                    foreach (ESDRecordProductCombination comboChild in parentObj.productCombinations)
                                    {
                                        if (comboChild.keyProductID == keyProductID)
                                        {
                                            combination = comboChild;

                                            comboFound = true;
                                            break;
                                        }
                                        currentComboIndex++;
                                    }

                                    //if it doesnt exist we need to create a new combination
                                    if (!comboFound)
                                    {

                                        // A child is created on the first row for a product. Later
                                        // rows for the same product add pairs to this child
                                        // instead of creating duplicates.
                                        combination = new ESDRecordProductCombination();
                                        // Starts as an empty jagged array, so every row, including
                                        // the first one, appends through the same resize code
                                        // below.
                                        combination.fieldValueCombinations = new string[0][] { };

                                        //add the product to the group of products for the document
                                        ESDRecordProductCombination[] productCombinations = parentObj.productCombinations;
                                        Array.Resize<ESDRecordProductCombination>(ref productCombinations, productCombinations.Length + 1);
                                        productCombinations[productCombinations.Length - 1] = combination;
                                        parentObj.productCombinations = productCombinations;
                                    }


                                    //add the combination to the group of combinations for the document
                                    combination.keyProductID = keyProductID;

                                    // Each row adds one [fieldID, valueID] pair. For example, a
                                    // product with one row for a colour field and one row for a
                                    // size field ends up with two pairs.
                                    string[][] fieldValueCombinations = combination.fieldValueCombinations;
                                    Array.Resize<string[]>(ref fieldValueCombinations, fieldValueCombinations.Length + 1);
                                    fieldValueCombinations[fieldValueCombinations.Length - 1] = new string[] { keyComboProfileFieldID, keyFieldValueID };
                                    combination.fieldValueCombinations = fieldValueCombinations;

                                    // The isDefault column is optional and is read per row. A flag
                                    // on any row of a child selects that child.
                                    if (combinationProfileProductsExport.exportFieldMap.ContainsKey("isDefault") && dataSource[combinationProfileProductsExport.getDataMappingFieldAlias("isDefault")] != DBNull.Value)
                                    {
                                        string isDefault = dataSource[combinationProfileProductsExport.getDataMappingFieldAlias("isDefault")].ToString().Trim();

                                        // The comparison is exact and case-sensitive after
                                        // trimming, so "y" or "Yes" are ignored. A later "Y" row
                                        // for the same parent overwrites an earlier choice.
                                        if (isDefault == "Y")
                                        {
                                            // The value stored is the child's index in
                                            // productCombinations, as computed by the search
                                            // above.
                                            parentObj.defaultCombination = currentComboIndex;
                                        }
                                    }


                                }
                            }
                        }

                        dataSource.Close();
                    }
                    catch (Exception e)
                    {
                        document.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Combination", 4, e.Message, AdaptorDataSourceTypeSQLiteDB.DATA_SOURCE_INTERNAL_NAME);
                        document.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        // A failure in this last stage cancels the success set by the parent
                        // stage, so no records are returned at all.
                        isValid = false;
                    }
                    connection.Close();
                }

            }
            catch (Exception e)
            {
                // Message code 3 with the configuration-error status. This path covers exceptions
                // outside every inner handler.
                document.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Combination", 3, e.Message, AdaptorDataSourceTypeSQLiteDB.DATA_SOURCE_INTERNAL_NAME);
                document.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                isValid = false;
            }

            // The assembled data is attached only when the parent stage completed and nothing
            // after it failed; otherwise the error message and status already set are returned.
            if (isValid)
            {
                // Includes every parent row read, whether or not any combinations were attached to
                // it.
                document.dataRecords = records.ToArray();
                document.configs = documentConfigs;
                // Includes every profile read, including duplicates that never received fields
                // because the lookup pointed to a later copy.
                document.combinationProfiles = combinationProfiles.ToArray();
                document.resultStatus = WebResultConstants.RESULT_SUCCESS;

            }

            // Returned from both the success path and all failure paths handled above.
            return document;

        }
    }
}
