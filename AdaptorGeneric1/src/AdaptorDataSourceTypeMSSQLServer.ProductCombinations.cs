/*
 * Reads product combination data from up to five SQL Server queries and assembles it into a single
 * combination document. The stages run in a fixed order: combination profiles, then their fields,
 * then the field values, then parent products, then each parent's child product combinations. Each
 * stage attaches its rows to records built by an earlier stage, found through shared dictionaries
 * keyed by trimmed IDs, so a row whose referenced ID was never loaded is silently dropped. A stage
 * runs only when its mapping points at a SQL Server source and maps the key fields it needs, and a
 * failure in any of the first four stages stops the stages after it. Records are copied into the
 * returned document only when the parent-product stage finished reading and the child stage did
 * not fail afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using EcommerceStandardsDocuments;
using ConnectorLibrary;

namespace AdaptorGeneric1
{
    public partial class AdaptorDataSourceTypeMSSQLServer
    {
        /// <summary>
        /// Gets the combination profiles and product combinations from the SQL Server data sources
        /// </summary>
        public static ESDocumentProductCombination getProductCombinations(AdaptorGeneric1 adaptor, AdaptorDataMapping combinationProfileProductParentsExport, AdaptorDataMapping combinationProfileExport,
            AdaptorDataMapping combinationProfileFieldExport, AdaptorDataMapping combinationProfileFieldValueExport, AdaptorDataMapping combinationProfileProductsExport)
        {
            // The document starts with an unknown-error status and an initial message with no
            // records. Only the final transfer step sets success, so any path that never completes
            // the parent-product stage returns this starting state with its arrays still null.
            ESDocumentProductCombination doc = new ESDocumentProductCombination(WebResultConstants.RESULT_ERROR_UNKNOWN,
                Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Combination", 5, "", DATA_SOURCE_INTERNAL_NAME),
                null, null, null
                );

            // Container for the product records
            List<ESDRecordProductCombinationParent> docRecords = new List<ESDRecordProductCombinationParent>();
            // Container for combination profile record
            List<ESDRecordCombinationProfile> docCombinationProfileRecords = new List<ESDRecordCombinationProfile>();
            // Maps each trimmed profile ID to its record so the field stage can attach fields to
            // it. Keys compare case-sensitively and exactly. A repeated profile ID leaves the
            // dictionary pointing at the last record read, while the list keeps every record.
            Dictionary<string, ESDRecordCombinationProfile> mapComboProfileIDs = new Dictionary<string, ESDRecordCombinationProfile>();
            // Maps each trimmed profile field ID to its field record. The field stage fills it and
            // the value stage reads it. Field IDs are keyed across all profiles, so the same field
            // ID under two profiles resolves to whichever was read last.
            Dictionary<string, ESDRecordCombinationProfileField> mapProfileFieldIDs = new Dictionary<string, ESDRecordCombinationProfileField>();
            // Maps a parent's trimmed keyProductID to its record, so that child rows can find
            // their parent through their keyParentProductID column.
            Dictionary<string, ESDRecordProductCombinationParent> mapLoadedParents = new Dictionary<string, ESDRecordProductCombinationParent>();
            ESDRecordProductCombinationParent currentParentRecord = null;
            // Holds the child combination that the current child row extends. It is reassigned on
            // every accepted child row, either to an existing combination of the parent or to a
            // newly appended one.
            ESDRecordProductCombination currentChildRecord = null;
            // Set true only after the parent-product query is fully read. The child stage can
            // reset it to false. It alone decides whether the gathered records are copied into the
            // document.
            bool completedSuccessfully = false;

            // Configuration entries returned with the document. Only the parent stage adds to it,
            // recording the parent mapping's column list.
            Dictionary<string, string> docConfigs = new Dictionary<string, string>();
            // A failure in any of the first four stages clears this flag, so every later stage is
            // skipped. A child-stage failure leaves it alone and clears completedSuccessfully
            // instead.
            bool allOK = true;

            // Wraps every stage. Anything that escapes a stage's own try, such as a failed cast, a
            // failed connection open or an error in a mapping lookup in a stage condition, lands
            // in the outer catch and is reported as a configuration error.
            try
            {
                // Load the Combinaton Profile
                if (combinationProfileExport.adaptorDataSource != null && combinationProfileExport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER && combinationProfileExport.exportFieldMap.ContainsKey("keyComboProfileID"))
                {
                    // The cast relies on the dataSourceTypeID check in the condition above. A
                    // source whose type ID says SQL Server but whose class differs would raise
                    // InvalidCastException into the outer catch.
                    AdaptorDataSourceMSSQLServer ds = (AdaptorDataSourceMSSQLServer)combinationProfileExport.adaptorDataSource;
                    // The connection string is built from the data source's location, database
                    // name and SQL login. Each stage builds its own string from its own mapping,
                    // so the five queries may target different servers or databases.
                    SqlConnectionStringBuilder connBuilder = new SqlConnectionStringBuilder();
                    connBuilder.DataSource = ds.dataSourceLocation;
                    connBuilder.InitialCatalog = ds.dataSourceName;
                    connBuilder.UserID = ds.dataSourceUserName;
                    connBuilder.Password = ds.dataSourceUserPassword;
                    SqlConnection connection = new SqlConnection(connBuilder.ConnectionString);
                    // The connection is opened outside this stage's try, so a failure to connect
                    // skips the stage catch and goes straight to the outer catch, which reports a
                    // configuration error.
                    connection.Open();
                    try
                    {
                        // builtDataQuery is the prepared SQL for this mapping. Its result columns
                        // are read through getDataMappingFieldAlias, which gives the column alias
                        // for a document field name.
                        SqlCommand command = new SqlCommand(combinationProfileExport.builtDataQuery, connection);
                        SqlDataReader dr = command.ExecuteReader();
                        while (dr.Read())
                        {
                            // Rows with a null profile ID are skipped here. Rows whose ID trims to
                            // blank are skipped just below.
                            if (dr[combinationProfileExport.getDataMappingFieldAlias("keyComboProfileID")] != DBNull.Value)
                            {
                                string keyComboProfileID = dr[combinationProfileExport.getDataMappingFieldAlias("keyComboProfileID")].ToString().Trim();
                                if (!String.IsNullOrWhiteSpace(keyComboProfileID))
                                {
                                    ESDRecordCombinationProfile docRecord = new ESDRecordCombinationProfile();
                                    docRecord.keyComboProfileID = keyComboProfileID;
                                    // The name is optional. It is read only when the mapping
                                    // includes it and the column is not null; otherwise
                                    // profileName stays unset.
                                    if (combinationProfileExport.exportFieldMap.ContainsKey("name") && dr[combinationProfileExport.getDataMappingFieldAlias("name")] != DBNull.Value)
                                    {
                                        docRecord.profileName = dr[combinationProfileExport.getDataMappingFieldAlias("name")].ToString().Trim();
                                    }
                                    // Starts empty so that the field stage can read Length and
                                    // grow the array without a null check.
                                    docRecord.combinationFields = new ESDRecordCombinationProfileField[0];
                                    docCombinationProfileRecords.Add(docRecord);
                                    // Add this combo profile to the dictionary
                                    mapComboProfileIDs[keyComboProfileID] = docRecord;
                                }
                            }
                        }
                        dr.Close();
                    }
                    catch (Exception exc1)
                    {
                        // On any read error the message is replaced with the exception text and
                        // the status becomes a data-source processing error. Clearing allOK stops
                        // the remaining stages, and completedSuccessfully stays false, so no
                        // records are returned.
                        doc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Combination", 4, exc1.Message, DATA_SOURCE_INTERNAL_NAME);
                        doc.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        allOK = false;
                    }
                    connection.Close();
                }

                // Load the Combinaton Profile Fields
                if (allOK && combinationProfileFieldExport.adaptorDataSource != null && combinationProfileFieldExport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER && combinationProfileFieldExport.exportFieldMap.ContainsKey("keyComboProfileID") && combinationProfileFieldExport.exportFieldMap.ContainsKey("keyComboProfileFieldID"))
                {
                    // This stage needs both keyComboProfileID and keyComboProfileFieldID mapped.
                    // If the profile stage was skipped, mapComboProfileIDs is empty and every row
                    // here is ignored.
                    AdaptorDataSourceMSSQLServer ds = (AdaptorDataSourceMSSQLServer)combinationProfileFieldExport.adaptorDataSource;
                    SqlConnectionStringBuilder connBuilder = new SqlConnectionStringBuilder();
                    connBuilder.DataSource = ds.dataSourceLocation;
                    connBuilder.InitialCatalog = ds.dataSourceName;
                    connBuilder.UserID = ds.dataSourceUserName;
                    connBuilder.Password = ds.dataSourceUserPassword;
                    SqlConnection connection = new SqlConnection(connBuilder.ConnectionString);
                    connection.Open();
                    try
                    {
                        SqlCommand command = new SqlCommand(combinationProfileFieldExport.builtDataQuery, connection);
                        SqlDataReader dr = command.ExecuteReader();
                        while (dr.Read())
                        {
                            // Both keys must be non-null. A field is kept only if its profile was
                            // loaded by the previous stage, so fields of unknown profiles are
                            // dropped without any error.
                            if ((dr[combinationProfileFieldExport.getDataMappingFieldAlias("keyComboProfileID")] != DBNull.Value) && (dr[combinationProfileFieldExport.getDataMappingFieldAlias("keyComboProfileFieldID")] != DBNull.Value))
                            {
                                string keyComboProfileID = dr[combinationProfileFieldExport.getDataMappingFieldAlias("keyComboProfileID")].ToString().Trim();
                                string keyComboProfileFieldID = dr[combinationProfileFieldExport.getDataMappingFieldAlias("keyComboProfileFieldID")].ToString().Trim();
                                ESDRecordCombinationProfile docRecord = null;
                                if (!String.IsNullOrWhiteSpace(keyComboProfileID) && !String.IsNullOrWhiteSpace(keyComboProfileFieldID) && mapComboProfileIDs.TryGetValue(keyComboProfileID, out docRecord))
                                {
                                    ESDRecordCombinationProfileField docFieldRecord = new ESDRecordCombinationProfileField();
                                    docFieldRecord.keyComboProfileFieldID = keyComboProfileFieldID;
                                    // Both arrays start empty and the value stage grows them
                                    // together. This keeps index i of fieldValueIDs paired with
                                    // index i of fieldValues.
                                    docFieldRecord.fieldValueIDs = new string[0];
                                    docFieldRecord.fieldValues = new string[0];
                                    if (combinationProfileFieldExport.exportFieldMap.ContainsKey("fieldName") && dr[combinationProfileFieldExport.getDataMappingFieldAlias("fieldName")] != DBNull.Value)
                                    {
                                        docFieldRecord.fieldName = dr[combinationProfileFieldExport.getDataMappingFieldAlias("fieldName")].ToString().Trim();
                                    }
                                    if (combinationProfileFieldExport.exportFieldMap.ContainsKey("ordering") && dr[combinationProfileFieldExport.getDataMappingFieldAlias("ordering")] != DBNull.Value)
                                    {
                                        try
                                        {
                                            // Convert.ToInt32 accepts numeric types and numeric
                                            // strings and rounds fractions. For example, 2.6
                                            // becomes 3, while a value such as "abc" throws and is
                                            // caught below.
                                            docFieldRecord.ordering = Convert.ToInt32(dr[combinationProfileFieldExport.getDataMappingFieldAlias("ordering")]);
                                        }
                                        catch (Exception exc2)
                                        {
                                            // A value that cannot be converted gives ordering 0
                                            // instead of failing the whole stage.
                                            docFieldRecord.ordering = 0;
                                        }
                                    }
                                    // Add the field to the parent profile
                                    ESDRecordCombinationProfileField[] combinationFields = docRecord.combinationFields;
                                    // The array grows by one per field, copying on each step; a
                                    // profile with three fields passes through lengths 1, 2 and 3.
                                    // The result must be stored back because Array.Resize replaces
                                    // the array reference rather than extending it in place.
                                    Array.Resize(ref combinationFields, combinationFields.Length + 1);
                                    combinationFields[combinationFields.Length - 1] = docFieldRecord;
                                    docRecord.combinationFields = combinationFields;
                                    // Add the field to the dictionary
                                    mapProfileFieldIDs[keyComboProfileFieldID] = docFieldRecord;
                                }
                            }
                        }
                        dr.Close();
                    }
                    catch (Exception exc1)
                    {
                        doc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Combination", 4, exc1.Message, DATA_SOURCE_INTERNAL_NAME);
                        doc.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        allOK = false;
                    }
                    connection.Close();
                }

                // Load the Combinaton Values for each profile field
                if (allOK && combinationProfileFieldValueExport.adaptorDataSource != null && combinationProfileFieldValueExport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER && combinationProfileFieldValueExport.exportFieldMap.ContainsKey("keyFieldValueID") && combinationProfileFieldValueExport.exportFieldMap.ContainsKey("keyComboProfileFieldID"))
                {
                    // This stage needs keyFieldValueID and keyComboProfileFieldID mapped. It only
                    // adds to field records created earlier, so when no fields were loaded every
                    // row is ignored.
                    AdaptorDataSourceMSSQLServer ds = (AdaptorDataSourceMSSQLServer)combinationProfileFieldValueExport.adaptorDataSource;
                    SqlConnectionStringBuilder connBuilder = new SqlConnectionStringBuilder();
                    connBuilder.DataSource = ds.dataSourceLocation;
                    connBuilder.InitialCatalog = ds.dataSourceName;
                    connBuilder.UserID = ds.dataSourceUserName;
                    connBuilder.Password = ds.dataSourceUserPassword;
                    SqlConnection connection = new SqlConnection(connBuilder.ConnectionString);
                    connection.Open();
                    try
                    {
                        SqlCommand command = new SqlCommand(combinationProfileFieldValueExport.builtDataQuery, connection);
                        SqlDataReader dr = command.ExecuteReader();
                        while (dr.Read())
                        {
                            if ((dr[combinationProfileFieldValueExport.getDataMappingFieldAlias("keyFieldValueID")] != DBNull.Value) && (dr[combinationProfileFieldValueExport.getDataMappingFieldAlias("keyComboProfileFieldID")] != DBNull.Value))
                            {
                                string keyFieldValueID = dr[combinationProfileFieldValueExport.getDataMappingFieldAlias("keyFieldValueID")].ToString().Trim();
                                string keyComboProfileFieldID = dr[combinationProfileFieldValueExport.getDataMappingFieldAlias("keyComboProfileFieldID")].ToString().Trim();
                                ESDRecordCombinationProfileField docFieldRecord = null;
                                // If fieldValueID not blank and mapped profile field ID exist
                                if (!String.IsNullOrWhiteSpace(keyComboProfileFieldID) && !String.IsNullOrWhiteSpace(keyFieldValueID) && mapProfileFieldIDs.TryGetValue(keyComboProfileFieldID, out docFieldRecord))
                                {
                                    // The value defaults to an empty string when the fieldValue
                                    // column is unmapped or null. An ID is still recorded with a
                                    // blank value, so both arrays keep the same length.
                                    string value = "";
                                    if (combinationProfileFieldValueExport.exportFieldMap.ContainsKey("fieldValue") && dr[combinationProfileFieldValueExport.getDataMappingFieldAlias("fieldValue")] != DBNull.Value)
                                    {
                                        value = dr[combinationProfileFieldValueExport.getDataMappingFieldAlias("fieldValue")].ToString().Trim();
                                    }
                                    // Store the value ID on the profile field
                                    string[] fieldValueIDs = docFieldRecord.fieldValueIDs;
                                    // Worked example: rows (F1, V1, "Red") and then (F1, V2,
                                    // "Blue") leave field F1 with fieldValueIDs [V1, V2] and
                                    // fieldValues [Red, Blue], kept in row order.
                                    Array.Resize(ref fieldValueIDs, fieldValueIDs.Length + 1);
                                    fieldValueIDs[fieldValueIDs.Length - 1] = keyFieldValueID;
                                    docFieldRecord.fieldValueIDs = fieldValueIDs;

                                    // Store the profile value on the profile field
                                    string[] fieldValues = docFieldRecord.fieldValues;
                                    Array.Resize(ref fieldValues, fieldValues.Length + 1);
                                    fieldValues[fieldValues.Length - 1] = value;
                                    docFieldRecord.fieldValues = fieldValues;
                                }
                            }
                        }
                        dr.Close();
                    }
                    catch (Exception exc1)
                    {
                        doc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Combination", 4, exc1.Message, DATA_SOURCE_INTERNAL_NAME);
                        doc.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        allOK = false;
                    }
                    connection.Close();
                }

                // Load the parent products of the combination profiles
                if (allOK && combinationProfileProductParentsExport.adaptorDataSource != null && combinationProfileProductParentsExport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER && combinationProfileProductParentsExport.exportFieldMap.ContainsKey("keyComboProfileID") && combinationProfileProductParentsExport.exportFieldMap.ContainsKey("keyProductID"))
                {
                    // This stage runs when earlier stages succeeded or were skipped. It is the
                    // only place that sets completedSuccessfully, so without a usable parent
                    // mapping the document is returned without records.
                    AdaptorDataSourceMSSQLServer ds = (AdaptorDataSourceMSSQLServer)combinationProfileProductParentsExport.adaptorDataSource;
                    SqlConnectionStringBuilder connBuilder = new SqlConnectionStringBuilder();
                    connBuilder.DataSource = ds.dataSourceLocation;
                    connBuilder.InitialCatalog = ds.dataSourceName;
                    connBuilder.UserID = ds.dataSourceUserName;
                    connBuilder.Password = ds.dataSourceUserPassword;
                    SqlConnection connection = new SqlConnection(connBuilder.ConnectionString);
                    connection.Open();
                    try
                    {
                        SqlCommand command = new SqlCommand(combinationProfileProductParentsExport.builtDataQuery, connection);
                        SqlDataReader dr = command.ExecuteReader();
                        while (dr.Read())
                        {
                            // Only null is rejected here. The profile ID is not checked against
                            // loaded profiles, and parents are recorded even when a trimmed value
                            // is blank.
                            if ((dr[combinationProfileProductParentsExport.getDataMappingFieldAlias("keyComboProfileID")] != DBNull.Value) && (dr[combinationProfileProductParentsExport.getDataMappingFieldAlias("keyProductID")] != DBNull.Value))
                            {
                                currentParentRecord = new ESDRecordProductCombinationParent();
                                currentParentRecord.keyComboProfileID = dr[combinationProfileProductParentsExport.getDataMappingFieldAlias("keyComboProfileID")].ToString().Trim();
                                currentParentRecord.keyProductID = dr[combinationProfileProductParentsExport.getDataMappingFieldAlias("keyProductID")].ToString().Trim();
                                currentParentRecord.productCombinations = new ESDRecordProductCombination[0];
                                // A repeated keyProductID adds another parent record to the list
                                // while mapLoadedParents keeps only the last one. Later child rows
                                // therefore attach only to that last record.
                                docRecords.Add(currentParentRecord);
                                // Dictionary entry for child record matching
                                mapLoadedParents[currentParentRecord.keyProductID] = currentParentRecord;
                            }
                        }
                        dr.Close();
                        // docConfigs is created fresh for each call, so this single Add cannot
                        // meet an existing key.
                        docConfigs.Add("dataFields", generateColumnList(combinationProfileProductParentsExport.exportFieldMap));

                        // On success the message carries the parent query text, replacing the
                        // initial message.
                        doc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Combination", 1, combinationProfileProductParentsExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                        // Set before the child stage runs, so a configuration with no usable child
                        // mapping still returns parents, each with an empty productCombinations
                        // array.
                        completedSuccessfully = true;
                    }
                    catch (Exception exc2)
                    {
                        doc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Combination", 4, exc2.Message, DATA_SOURCE_INTERNAL_NAME);
                        doc.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        allOK = false;
                    }
                    connection.Close();
                }

                // Load the product combinations of the parent products
                if (allOK && combinationProfileProductsExport.adaptorDataSource != null && combinationProfileProductsExport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.MSSQLSERVER && combinationProfileProductsExport.exportFieldMap.ContainsKey("keyComboProfileFieldID") && combinationProfileProductsExport.exportFieldMap.ContainsKey("keyFieldValueID") && combinationProfileProductsExport.exportFieldMap.ContainsKey("keyParentProductID") && combinationProfileProductsExport.exportFieldMap.ContainsKey("keyProductID"))
                {
                    // The child stage needs keyComboProfileFieldID, keyFieldValueID,
                    // keyParentProductID and keyProductID all mapped. Its rows attach only to
                    // parents loaded by the previous stage.
                    AdaptorDataSourceMSSQLServer ds = (AdaptorDataSourceMSSQLServer)combinationProfileProductsExport.adaptorDataSource;
                    SqlConnectionStringBuilder connBuilder = new SqlConnectionStringBuilder();
                    connBuilder.DataSource = ds.dataSourceLocation;
                    connBuilder.InitialCatalog = ds.dataSourceName;
                    connBuilder.UserID = ds.dataSourceUserName;
                    connBuilder.Password = ds.dataSourceUserPassword;
                    SqlConnection connection = new SqlConnection(connBuilder.ConnectionString);
                    connection.Open();
                    try
                    {
                        SqlCommand command = new SqlCommand(combinationProfileProductsExport.builtDataQuery, connection);
                        SqlDataReader dr = command.ExecuteReader();
                        while (dr.Read())
                        {
                            // All four columns must be non-null. Blank field or value IDs are
                            // dropped below, and a row whose parent ID was not loaded earlier is
                            // discarded.
                            if (dr[combinationProfileProductsExport.getDataMappingFieldAlias("keyComboProfileFieldID")] != DBNull.Value && dr[combinationProfileProductsExport.getDataMappingFieldAlias("keyFieldValueID")] != DBNull.Value && dr[combinationProfileProductsExport.getDataMappingFieldAlias("keyParentProductID")] != DBNull.Value && dr[combinationProfileProductsExport.getDataMappingFieldAlias("keyProductID")] != DBNull.Value)
                            {
                                string keyComboProfileFieldID = dr[combinationProfileProductsExport.getDataMappingFieldAlias("keyComboProfileFieldID")].ToString().Trim();
                                string keyFieldValueID = dr[combinationProfileProductsExport.getDataMappingFieldAlias("keyFieldValueID")].ToString().Trim();
                                string keyParentProductID = dr[combinationProfileProductsExport.getDataMappingFieldAlias("keyParentProductID")].ToString().Trim();
                                string keyProductID = dr[combinationProfileProductsExport.getDataMappingFieldAlias("keyProductID")].ToString().Trim();
                                ESDRecordProductCombinationParent currentLoadedParents = null;
                                if (!String.IsNullOrWhiteSpace(keyComboProfileFieldID) && !String.IsNullOrWhiteSpace(keyFieldValueID) && mapLoadedParents.TryGetValue(keyParentProductID, out currentLoadedParents))
                                {
                                    bool productCombinationFound = false;
                                    // Counts the combinations passed before a match. After the
                                    // loop it holds the matched combination's index or, when
                                    // nothing matches, the current length, which is exactly the
                                    // index the new combination takes after the resize.
                                    int currentDefaultCounter = 0;
                                    // A linear search on every row, so rows for the same child
                                    // product need not be adjacent. Rows (P1, Size, S, A) and (P1,
                                    // Colour, Red, A) both land on child A of parent P1.
                                    foreach (ESDRecordProductCombination productCombination in currentLoadedParents.productCombinations)
                                    {
                                        if (productCombination.keyProductID == keyProductID)
                                        {
                                            currentChildRecord = productCombination;
                                            productCombinationFound = true;
                                            break;
                                        }
                                        currentDefaultCounter++;
                                    }
                                    // Product combination for combination profile in parent document not exist
                                    if (!productCombinationFound)
                                    {
                                        // No combination for this product exists under the parent
                                        // yet, so a new one is appended with an empty list of
                                        // field/value pairs.
                                        currentChildRecord = new ESDRecordProductCombination();
                                        // Setup array for keeping combinations for the product
                                        currentChildRecord.fieldValueCombinations = new string[0][];
                                        // Store the child record in parent record
                                        ESDRecordProductCombination[] productCombinations = currentLoadedParents.productCombinations;
                                        Array.Resize(ref productCombinations, productCombinations.Length + 1);
                                        productCombinations[productCombinations.Length - 1] = currentChildRecord;
                                        currentLoadedParents.productCombinations = productCombinations;
                                    }
                                    // Add field value to child record
                                    currentChildRecord.keyProductID = keyProductID;
                                    string[][] fieldValueCombinations = currentChildRecord.fieldValueCombinations;
                                    Array.Resize(ref fieldValueCombinations, fieldValueCombinations.Length + 1);
                                    // Each row appends one [keyComboProfileFieldID,
                                    // keyFieldValueID] pair. The rows traced above leave child A
                                    // with [[Size, S], [Colour, Red]].
                                    fieldValueCombinations[fieldValueCombinations.Length - 1] = new string[] { keyComboProfileFieldID, keyFieldValueID };
                                    currentChildRecord.fieldValueCombinations = fieldValueCombinations;
                                    // Check if default
                                    if (combinationProfileProductsExport.exportFieldMap.ContainsKey("isDefault") && dr[combinationProfileProductsExport.getDataMappingFieldAlias("isDefault")] != DBNull.Value)
                                    {
                                        // Only an exact uppercase "Y" after trimming marks a
                                        // default; "y" or "Yes" do not.
                                        string isDefault = dr[combinationProfileProductsExport.getDataMappingFieldAlias("isDefault")].ToString().Trim();
                                        if (isDefault == "Y")
                                        {
                                            // defaultCombination takes the child's index within
                                            // productCombinations, so marking the third child
                                            // gives 2. When rows mark different children, the last
                                            // one read wins.
                                            currentLoadedParents.defaultCombination = currentDefaultCounter;
                                        }
                                    }
                                }                                
                            }
                        }
                        dr.Close();
                    }
                    catch (Exception exc3)
                    {
                        // A child-stage failure replaces the message and status and clears
                        // completedSuccessfully. The parents already loaded are then discarded
                        // along with the children.
                        doc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Combination", 4, exc3.Message, DATA_SOURCE_INTERNAL_NAME);
                        doc.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        completedSuccessfully = false;
                    }
                    connection.Close();
                }
            }
            catch (Exception exc)
            {
                // The outer catch reports a configuration error with the exception text and
                // withholds all records, whichever stage was running.
                doc.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Product Combination", 3, exc.Message, DATA_SOURCE_INTERNAL_NAME);
                doc.resultStatus = ConnectorLibrary.WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                completedSuccessfully = false;
            }

            // Transfer data to document
            if (completedSuccessfully)
            {
                // The lists hold the same record objects that were later extended through the
                // dictionaries. The fields, values and child combinations added afterwards are
                // therefore already present when the lists are converted to arrays.
                doc.dataRecords = docRecords.ToArray();
                doc.configs = docConfigs;
                doc.combinationProfiles = docCombinationProfileRecords.ToArray();
                doc.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }
            // A document is always returned. Callers tell success from failure by its resultStatus
            // and message.
            return doc;
        }



    }
}
