using System;
using System.Collections.Generic;
using System.Data.Odbc;
using ConnectorLibrary;
using EcommerceStandardsDocuments;

namespace AdaptorGeneric1
{
    /// <summary>
    /// Handle data exports done from a data ODBC data source for the Adaptor CS class
    /// </summary>
    public partial class AdaptorDataSourceTypeODBC
    {
        /// <summary>
        /// Perform builtDataQuery with ODBC type AdaptorDataMappings (combinationProfileProductParentsExport,
        /// combinationProfileExport, combinationProfileFieldExport, combinationProfileFieldValueExport and 
        /// combinationProfileProductsExport)
        /// </summary>
        /// <param name="adaptor"> a valid instance of the base Adaptor class </param>
        /// <param name="combinationProfileProductParentsExport"> the AdaptorDataMapping DM_DIY_PRODUCT_COMBINATION_PARENTS_1 </param>
        /// <param name="combinationProfileExport"> the AdaptorDataMapping DM_DIY_COMBINATION_PROFILE_1 </param>
        /// <param name="combinationProfileFieldExport"> the AdaptorDataMapping DM_DIY_COMBINATION_PROFILE_FIELD_1 </param>
        /// <param name="combinationProfileFieldValueExport"> the AdaptorDataMapping DM_DIY_COMBINATION_PROFILE_FIELD_VALUE_1 </param>
        /// <param name="combinationProfileProductsExport"> the AdaptorDataMapping DM_DIY_PRODUCT_COMBINATION_PRODUCTS_1 </param>
        /// <returns> the valid ESDocumentProductCombination </returns>
        static public ESDocumentProductCombination getProductCombinations(AdaptorGeneric1 adaptor,
            AdaptorDataMapping combinationProfileProductParentsExport, AdaptorDataMapping combinationProfileExport,
            AdaptorDataMapping combinationProfileFieldExport, AdaptorDataMapping combinationProfileFieldValueExport,
            AdaptorDataMapping combinationProfileProductsExport)
        {
            // Five steps run in a fixed order, and each later step attaches rows to records built
            // by an earlier one. Profiles come first, then profile fields by profile ID, then
            // field values by field ID, then parent products, then child products by parent
            // product ID. The document starts as an unknown error and is switched to success only
            // at the end.
            ESDocumentProductCombination esDocument = new ESDocumentProductCombination(
                WebResultConstants.RESULT_ERROR_UNKNOWN,
                Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, 
                "Product Combination", 5, "", DATA_SOURCE_INTERNAL_NAME),
                null, null, null);
            // Holds parent products in the order the parent query returns them, and this order is
            // kept in the output.
            List<ESDRecordProductCombinationParent> recordsList = new List<ESDRecordProductCombinationParent>();
            List<ESDRecordCombinationProfile> combinationProfilesList = new List<ESDRecordCombinationProfile>();
            Dictionary<string, ESDRecordCombinationProfile> combinationProfilesDictionary 
                = new Dictionary<string, ESDRecordCombinationProfile>();
            Dictionary<string, ESDRecordCombinationProfileField> combinationProfileFieldDictionary
                = new Dictionary<string, ESDRecordCombinationProfileField>();
            Dictionary<string, ESDRecordProductCombinationParent> parentRecordDictionary
                = new Dictionary<string, ESDRecordProductCombinationParent>();
            // This is reassigned on every accepted child product row before use, so its value
            // never carries meaning from one row to the next.
            ESDRecordProductCombination lastCombinationRecord = null;
            ESDRecordProductCombinationParent lastCombinationParentRecord = null;
            bool exportsCompleted = false;
            Dictionary<string, string> configValuesDictionary = new Dictionary<string, string>();
            // Once a step fails, this stays false and every later step is skipped. A step skipped
            // for a missing data source or key field does not clear it; later steps then find
            // nothing to attach to and drop their rows.
            bool exportStepsCompleted = true;

            try
            {
                OdbcCommand command;
                OdbcDataReader reader;

                // COMBO PROFILE EXPORT
                // perform export only if the keyComboProfileID field is referred in this DM
                if ((combinationProfileExport.adaptorDataSource != null) &&
                    (combinationProfileExport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.ODBC) &&
                    (combinationProfileExport.exportFieldMap.ContainsKey("keyComboProfileID")))
                {
                    // Each step opens its own connection from its own DM's data source, so the
                    // five DMs may read from different ODBC sources. The cast relies on the ODBC
                    // type check above.
                    AdaptorDataSourceODBC adaptorODBC = (AdaptorDataSourceODBC)combinationProfileExport.adaptorDataSource;
                    // create the connection using the parameterized data source info
                    // and determine the database connection type to figure out how to parse the datasource name field
                    OdbcConnection connection = new OdbcConnection(getODBCConnectionString(adaptorODBC.dataSourceName,
                        adaptorODBC.dataSourceUserName, adaptorODBC.dataSourceUserPassword));
                    command = new OdbcCommand(combinationProfileExport.builtDataQuery, connection);
                    // open the connection
                    connection.Open();
                    try
                    {
                        // perform the query
                        command = new OdbcCommand(combinationProfileExport.builtDataQuery, connection);
                        reader = command.ExecuteReader();
                        // loop on all combo profile records found (one record per combo profile)
                        while (reader.Read())
                        {
                            // check if this keyComboProfileID is set at all
                            if (reader[combinationProfileExport.getDataMappingFieldAlias("keyComboProfileID")] != DBNull.Value)
                            {
                                // Keys are trimmed, so " P1 " and "P1" are the same profile. Every
                                // later lookup trims its keys the same way.
                                string keyComboProfileID = reader[combinationProfileExport.getDataMappingFieldAlias("keyComboProfileID")].ToString().Trim();
                                // and proceed only if the keyComboProfileID is set 
                                if (!String.IsNullOrWhiteSpace(keyComboProfileID))
                                {
                                    ESDRecordCombinationProfile esdCombinationProfile = new ESDRecordCombinationProfile();
                                    esdCombinationProfile.keyComboProfileID = keyComboProfileID;
                                    // profile name is an optional field
                                    if (combinationProfileExport.exportFieldMap.ContainsKey("name"))
                                    {
                                        // and proceed only if the name is set
                                        if (reader[combinationProfileExport.getDataMappingFieldAlias("name")] != DBNull.Value)
                                        {
                                            esdCombinationProfile.profileName
                                                = reader[combinationProfileExport.getDataMappingFieldAlias("name")].ToString().Trim();
                                        }
                                    }
                                    // create a combinationFields array to hold values that will be exported 
                                    // shortly later in the Combo Profile Field export, and at output to
                                    // the data target file
                                    esdCombinationProfile.combinationFields = new ESDRecordCombinationProfileField[0];
                                    combinationProfilesList.Add(esdCombinationProfile);
                                    // and create an internal dictionary for quick access later when adding combination fields                      
                                    combinationProfilesDictionary[keyComboProfileID] = esdCombinationProfile;
                                }
                            }
                        }
                        reader.Close();
                    }
                    catch (Exception ex)
                    {
                        // A query or read failure is reported as a data source processing error.
                        // The catch does not rethrow, so the connection below is still closed.
                        esDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME,
                            adaptor.CONNECTOR_EXTERNAL_NAME, "Product Combination", 4, 
                            ex.Message, DATA_SOURCE_INTERNAL_NAME);
                        esDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                        exportStepsCompleted = false;
                    }
                    connection.Close();
                }

                // RECORDS COMBO PROFILE FIELD EXPORT
                // Combination Profile Fields export
                // perform export only if ok in previous steps and the DM is present and if keyComboProfileID and keyComboProfileFieldID fields are referred in this DM
                if (exportStepsCompleted)
                {
                    if ((combinationProfileFieldExport.adaptorDataSource != null) &&
                        (combinationProfileFieldExport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.ODBC) &&
                        (combinationProfileFieldExport.exportFieldMap.ContainsKey("keyComboProfileID")) &&
                        (combinationProfileFieldExport.exportFieldMap.ContainsKey("keyComboProfileFieldID")))
                    {
                        AdaptorDataSourceODBC adaptorODBC = (AdaptorDataSourceODBC)combinationProfileFieldExport.adaptorDataSource;
                        // create the connection using the parameterized data source info
                        // and determine the database connection type to figure out how to parse the datasource name field
                        OdbcConnection connection = new OdbcConnection(getODBCConnectionString(adaptorODBC.dataSourceName,
                            adaptorODBC.dataSourceUserName, adaptorODBC.dataSourceUserPassword));
                        command = new OdbcCommand(combinationProfileFieldExport.builtDataQuery, connection);
                        // open the connection
                        connection.Open();
                        try
                        {
                            // perform the query
                            command = new OdbcCommand(combinationProfileFieldExport.builtDataQuery, connection);
                            reader = command.ExecuteReader();
                            // loop on all combo profile field records found (one record per combo profile field)
                            while (reader.Read())
                            {
                                // check if both keyComboProfileID and keyComboProfileFieldID are set at all
                                if ((reader[combinationProfileFieldExport.getDataMappingFieldAlias("keyComboProfileID")] != DBNull.Value) &&
                                    (reader[combinationProfileFieldExport.getDataMappingFieldAlias("keyComboProfileFieldID")] != DBNull.Value))
                                {
                                    string keyComboProfileID =
                                        reader[combinationProfileFieldExport.getDataMappingFieldAlias("keyComboProfileID")].ToString().Trim();
                                    string keyComboProfileFieldID =
                                        reader[combinationProfileFieldExport.getDataMappingFieldAlias("keyComboProfileFieldID")].ToString().Trim();
                                    // check to see if this keyComboProfileID was already encountered earlier in the Adaptor
                                    ESDRecordCombinationProfile esdCombinationProfile = null;
                                    // and proceed only if the keyComboProfileID is set and 
                                    // if this keyComboProfileID was found in the previous DM export
                                    // which is always to be done first (the Combo Profile Field DM is not mandatory if there are no combo profile fields)
                                    if ((!String.IsNullOrWhiteSpace(keyComboProfileID)) &&
                                        (!String.IsNullOrWhiteSpace(keyComboProfileFieldID)) &&
                                        (combinationProfilesDictionary.TryGetValue(keyComboProfileID, out esdCombinationProfile)))
                                    {
                                        // A field row is kept only when its profile was read in
                                        // the first step. Rows for unknown profile IDs are
                                        // dropped.
                                        ESDRecordCombinationProfileField esdCombinationField = new ESDRecordCombinationProfileField();
                                        esdCombinationField.keyComboProfileFieldID = keyComboProfileFieldID;
                                        // Start both arrays empty so the value step can append by
                                        // resizing without a null check.
                                        esdCombinationField.fieldValueIDs = new string[0];
                                        esdCombinationField.fieldValues = new string[0];
                                        // fieldName is an optional field
                                        if (combinationProfileFieldExport.exportFieldMap.ContainsKey("fieldName"))
                                        {
                                            // and proceed only if the fieldName is set
                                            if (reader[combinationProfileFieldExport.getDataMappingFieldAlias("fieldName")] != DBNull.Value)
                                            {
                                                esdCombinationField.fieldName
                                                    = reader[combinationProfileFieldExport.getDataMappingFieldAlias("fieldName")].ToString().Trim();
                                            }
                                        }
                                        // ordering is an optional field but must be an integer
                                        if (combinationProfileFieldExport.exportFieldMap.ContainsKey("ordering"))
                                        {
                                            // and proceed only if the ordering is set and convert it, if not possible, default to 0 
                                            if (reader[combinationProfileFieldExport.getDataMappingFieldAlias("ordering")] != DBNull.Value)
                                            {
                                                try
                                                {
                                                    // Convert.ToInt32 rounds a numeric column to the
                                                    // nearest integer, with ties to even: 2.5 gives 2
                                                    // and 3.5 gives 4. It parses strings such as "7". It
                                                    // throws on text like "abc" or on values outside the
                                                    // Int32 range, and those fall back to 0 below.
                                                    esdCombinationField.ordering = Convert.ToInt32(reader[combinationProfileFieldExport.getDataMappingFieldAlias("ordering")]);
                                                }
                                                catch (Exception)
                                                {
                                                    esdCombinationField.ordering = 0;
                                                }
                                            }
                                        }
                                        // add the current combinationField to the combination's list of fields
                                        ESDRecordCombinationProfileField[] combinationFields = esdCombinationProfile.combinationFields;
                                        // Array.Resize allocates a new array and copies the old
                                        // one into it. The result must therefore be assigned back
                                        // to the record, as the following lines do.
                                        Array.Resize<ESDRecordCombinationProfileField>(ref combinationFields, combinationFields.Length + 1);
                                        combinationFields[combinationFields.Length - 1] = esdCombinationField;
                                        esdCombinationProfile.combinationFields = combinationFields;

                                        // and create an internal dictionary for quick access later when setting combination field value IDs and values
                                        combinationProfileFieldDictionary[keyComboProfileFieldID] = esdCombinationField;
                                    }
                                }
                            }
                            reader.Close();
                        }
                        catch (Exception ex)
                        {
                            esDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME,
                                adaptor.CONNECTOR_EXTERNAL_NAME, "Product Combination", 4, 
                                ex.Message, DATA_SOURCE_INTERNAL_NAME);
                            esDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                            exportStepsCompleted = false;
                        }
                        connection.Close();
                    }
                }

                // COMBO PROFILE FIELD VALUES EXPORT
                // perform export only if ok in previous steps and the DM is present and if keyFieldValueID and keyComboProfileFieldID fields are referred in this DM
                if (exportStepsCompleted)
                {
                    if ((combinationProfileFieldValueExport.adaptorDataSource != null) &&
                        (combinationProfileFieldValueExport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.ODBC) &&
                        (combinationProfileFieldValueExport.exportFieldMap.ContainsKey("keyFieldValueID")) &&
                        (combinationProfileFieldValueExport.exportFieldMap.ContainsKey("keyComboProfileFieldID")))
                    {
                        AdaptorDataSourceODBC adaptorODBC = (AdaptorDataSourceODBC)combinationProfileFieldValueExport.adaptorDataSource;
                        // create the connection using the parameterized data source info
                        // and determine the database connection type to figure out how to parse the datasource name field
                        OdbcConnection connection = new OdbcConnection(getODBCConnectionString(adaptorODBC.dataSourceName,
                            adaptorODBC.dataSourceUserName, adaptorODBC.dataSourceUserPassword));
                        command = new OdbcCommand(combinationProfileFieldValueExport.builtDataQuery, connection);
                        // open the connection
                        connection.Open();
                        try
                        {
                            // perform the query
                            command = new OdbcCommand(combinationProfileFieldValueExport.builtDataQuery, connection);
                            reader = command.ExecuteReader();
                            // loop on all combo profile field value records found (one record per combo profile field value combination)
                            while (reader.Read())
                            {
                                // check if both keyFieldValueID and keyComboProfileFieldID are set at all
                                if ((reader[combinationProfileFieldValueExport.getDataMappingFieldAlias("keyFieldValueID")] != DBNull.Value) &&
                                    (reader[combinationProfileFieldValueExport.getDataMappingFieldAlias("keyComboProfileFieldID")] != DBNull.Value))
                                {
                                    string keyFieldValueID =
                                        reader[combinationProfileFieldValueExport.getDataMappingFieldAlias("keyFieldValueID")].ToString().Trim();
                                    string keyComboProfileFieldID =
                                        reader[combinationProfileFieldValueExport.getDataMappingFieldAlias("keyComboProfileFieldID")].ToString().Trim();
                                    // check to see if this keyComboProfileFieldID was already encountered earlier in the Adaptor
                                    ESDRecordCombinationProfileField esdCombinationField = null;
                                    // and proceed only if the keyComboProfileFieldID and keyFieldValueID are set and if this keyComboProfileFieldID was found 
                                    // in the previous DM export which is always to be performed first 
                                    // (the Combo Profile Field Value DM is not mandatory if there are no combo profile field values)
                                    if ((!String.IsNullOrWhiteSpace(keyComboProfileFieldID)) &&
                                        (!String.IsNullOrWhiteSpace(keyFieldValueID)) &&
                                        (combinationProfileFieldDictionary.TryGetValue(keyComboProfileFieldID, out esdCombinationField)))
                                    {
                                        // The value falls back to an empty string when the column
                                        // is unmapped or null. This keeps fieldValues growing in
                                        // step with fieldValueIDs.
                                        string fieldValue = "";
                                        if (combinationProfileFieldValueExport.exportFieldMap.ContainsKey("fieldValue"))
                                        {
                                            // and proceed only if the fieldValue is set
                                            if (reader[combinationProfileFieldValueExport.getDataMappingFieldAlias("fieldValue")] != DBNull.Value)
                                            {
                                                fieldValue
                                                    = reader[combinationProfileFieldValueExport.getDataMappingFieldAlias("fieldValue")].ToString().Trim();
                                            }
                                        }
                                        // add the current fieldValueID to the fieldValueID combination's list of fieldValueIDs
                                        string[] fieldValueIDs = esdCombinationField.fieldValueIDs;
                                        Array.Resize<string>(ref fieldValueIDs, fieldValueIDs.Length + 1);
                                        // fieldValueIDs and fieldValues are parallel arrays, so
                                        // index i of one belongs to index i of the other.
                                        fieldValueIDs[fieldValueIDs.Length - 1] = keyFieldValueID;
                                        esdCombinationField.fieldValueIDs = fieldValueIDs;

                                        // add the current fieldValue to the fieldValueID combination's list of fieldValues                                        
                                        string[] fieldValues = esdCombinationField.fieldValues;
                                        Array.Resize<string>(ref fieldValues, fieldValues.Length + 1);
                                        fieldValues[fieldValues.Length - 1] = fieldValue;
                                        esdCombinationField.fieldValues = fieldValues;
                                    }
                                }
                            }
                            reader.Close();
                        }
                        catch (Exception ex)
                        {
                            esDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME,
                                adaptor.CONNECTOR_EXTERNAL_NAME, "Product Combination", 4,
                                ex.Message, DATA_SOURCE_INTERNAL_NAME);
                            esDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                            exportStepsCompleted = false;
                        }
                        connection.Close();
                    }
                }

                // RECORDS COMBO PARENT PRODUCTS EXPORT
                // perform export only if ok in previous steps, the fields keyComboProfileID, keyProductID are referred in this DM and the data source is of type ODBC
                if (exportStepsCompleted)
                {
                    if ((combinationProfileProductParentsExport.adaptorDataSource != null) &&
                        (combinationProfileProductParentsExport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.ODBC) &&
                        (combinationProfileProductParentsExport.exportFieldMap.ContainsKey("keyComboProfileID")) &&
                        (combinationProfileProductParentsExport.exportFieldMap.ContainsKey("keyProductID")))
                    {
                        AdaptorDataSourceODBC adaptorODBC = (AdaptorDataSourceODBC) combinationProfileProductParentsExport.adaptorDataSource;
                        // create the connection using the parameterized data source info
                        // and determine the database connection type to figure out how to parse the datasource name field
                        OdbcConnection connection = new OdbcConnection(getODBCConnectionString(adaptorODBC.dataSourceName,
                            adaptorODBC.dataSourceUserName, adaptorODBC.dataSourceUserPassword));
                        command = new OdbcCommand(combinationProfileProductParentsExport.builtDataQuery, connection);
                        // open the connection
                        connection.Open();
                        try
                        {
                            // perform the query
                            command = new OdbcCommand(combinationProfileProductParentsExport.builtDataQuery, connection);
                            reader = command.ExecuteReader();
                            // loop on all parent product records found                  
                            while (reader.Read())
                            {
                                // check if the keyComboProfileID and keyProductID are not empty dare records to be added
                                // as this will be used to set combination values when the children's product combination records are exported
                                if ((reader[combinationProfileProductParentsExport.getDataMappingFieldAlias("keyComboProfileID")] != DBNull.Value) &&
                                    (reader[combinationProfileProductParentsExport.getDataMappingFieldAlias("keyProductID")] != DBNull.Value))
                                {
                                    // Parent keys are only checked for null, not for blank, so a
                                    // parent whose IDs trim to empty is still kept. Its
                                    // keyComboProfileID is not matched against the profiles read
                                    // earlier.
                                    lastCombinationParentRecord = new ESDRecordProductCombinationParent();
                                    lastCombinationParentRecord.keyComboProfileID =
                                        reader[combinationProfileProductParentsExport.getDataMappingFieldAlias("keyComboProfileID")].ToString().Trim();
                                    lastCombinationParentRecord.keyProductID =
                                        reader[combinationProfileProductParentsExport.getDataMappingFieldAlias("keyProductID")].ToString().Trim();
                                    // Starts empty so the child product step can append
                                    // combinations to it.
                                    lastCombinationParentRecord.productCombinations = new ESDRecordProductCombination[0];
                                    recordsList.Add(lastCombinationParentRecord);
                                    // add this parent product to the dictionary
                                    // (a duplicate parent product ID replaces the earlier entry, it never should happen)
                                    parentRecordDictionary[lastCombinationParentRecord.keyProductID] = lastCombinationParentRecord;                                 
                                }
                            }
                            reader.Close();
                            // The dataFields config lists the columns of the parent product DM
                            // only. Add runs at most once per call, since the dictionary is
                            // created fresh for each call.
                            configValuesDictionary.Add("dataFields", generateColumnList(combinationProfileProductParentsExport.exportFieldMap));

                            // Only this step sets exportsCompleted. The document can therefore
                            // report success only when the parent product DM is ODBC, maps
                            // keyComboProfileID and keyProductID, and its query runs. Otherwise
                            // the result stays at the initial unknown error, even if the other
                            // steps worked.
                            exportsCompleted = true;
                            // On success, the message carries the built parent query as a status
                            // entry in place of the initial error message.
                            esDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, 
                                adaptor.CONNECTOR_EXTERNAL_NAME, "Product Combination", 
                                1, combinationProfileProductParentsExport.builtDataQuery, DATA_SOURCE_INTERNAL_NAME);
                        }
                        catch (Exception ex)
                        {
                            esDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, 
                                adaptor.CONNECTOR_EXTERNAL_NAME, "Product Combination", 
                                4, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                            esDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                            exportStepsCompleted = false;
                        }
                        connection.Close();
                    }
                }

                // RECORDS COMBO PRODUCTS EXPORT
                // perform export only if ok in previous steps (product parent export done first), the fields keyComboProfileFieldID, keyFieldValueID, keyParentProductID, 
                // keyProductID are referred in this DM and the data source is of type ODBC
                if (exportStepsCompleted)
                {
                    if ((combinationProfileProductsExport.adaptorDataSource != null) &&
                        (combinationProfileProductsExport.adaptorDataSource.dataSourceTypeID == (int)AdaptorDataSource.DataSourceTypes.ODBC) &&
                        (combinationProfileProductsExport.exportFieldMap.ContainsKey("keyComboProfileFieldID")) &&
                        (combinationProfileProductsExport.exportFieldMap.ContainsKey("keyFieldValueID")) &&
                        (combinationProfileProductsExport.exportFieldMap.ContainsKey("keyParentProductID")) &&
                        (combinationProfileProductsExport.exportFieldMap.ContainsKey("keyProductID")))
                    {
                        AdaptorDataSourceODBC adaptorODBC = (AdaptorDataSourceODBC)combinationProfileProductsExport.adaptorDataSource;
                        // create the connection using the parameterized data source info
                        // and determine the database connection type to figure out how to parse the datasource name field
                        OdbcConnection connection = new OdbcConnection(getODBCConnectionString(adaptorODBC.dataSourceName,
                            adaptorODBC.dataSourceUserName, adaptorODBC.dataSourceUserPassword));
                        command = new OdbcCommand(combinationProfileProductsExport.builtDataQuery, connection);
                        // open the connection
                        connection.Open();
                        try
                        {
                            // perform the query
                            command = new OdbcCommand(combinationProfileProductsExport.builtDataQuery, connection);
                            reader = command.ExecuteReader();
                            // loop on all product combination records found                  
                            while (reader.Read())
                            {
                                // There must be keyComboProfileFieldID and keyFieldValueID defined for a product to be added in this DM 
                                // To be able to add products, there must also be a parent product defined in the parent product export with keyParentProductID value too
                                // if all this conditions are met, it will be added to the parent record's productCombinations array
                                if ((reader[combinationProfileProductsExport.getDataMappingFieldAlias("keyComboProfileFieldID")] != DBNull.Value) &&
                                    (reader[combinationProfileProductsExport.getDataMappingFieldAlias("keyFieldValueID")] != DBNull.Value) &&
                                    (reader[combinationProfileProductsExport.getDataMappingFieldAlias("keyParentProductID")] != DBNull.Value) &&
                                    (reader[combinationProfileProductsExport.getDataMappingFieldAlias("keyProductID")] != DBNull.Value))
                                {
                                    string keyComboProfileFieldID =
                                        reader[combinationProfileProductsExport.getDataMappingFieldAlias("keyComboProfileFieldID")].ToString().Trim();
                                    string keyFieldValueID =
                                        reader[combinationProfileProductsExport.getDataMappingFieldAlias("keyFieldValueID")].ToString().Trim();
                                    string keyParentProductID =
                                        reader[combinationProfileProductsExport.getDataMappingFieldAlias("keyParentProductID")].ToString().Trim();
                                    string keyProductID =
                                        reader[combinationProfileProductsExport.getDataMappingFieldAlias("keyProductID")].ToString().Trim();
                                    ESDRecordProductCombinationParent esdParentRecord = null;
                                    // check to see if this keyParentProductID was exported as a parent product
                                    if ((!String.IsNullOrWhiteSpace(keyComboProfileFieldID)) &&
                                        (!String.IsNullOrWhiteSpace(keyFieldValueID)) &&
                                        (parentRecordDictionary.TryGetValue(keyParentProductID, out esdParentRecord)))
                                    {
                                        bool recordFoundFlag = false;
                                        int recordOrder = 0;
                                        // Because the parent's products are searched linearly,
                                        // rows for the same child product need not be adjacent.
                                        // Every row for that product under this parent extends the
                                        // same record.
                                        foreach (ESDRecordProductCombination esdCombinationRecord in esdParentRecord.productCombinations)
                                        {
                                            // The match is an exact, case sensitive string
                                            // comparison on the trimmed product ID.
                                            if (esdCombinationRecord.keyProductID == keyProductID)
                                            {
                                                lastCombinationRecord = esdCombinationRecord;
                                                recordFoundFlag = true;
                                                break;
                                            }
                                            recordOrder++;
                                        }
                                        if (!recordFoundFlag)
                                        {
                                            lastCombinationRecord = new ESDRecordProductCombination();
                                            // A new product starts with no pairs; each matching
                                            // row appends one below.
                                            lastCombinationRecord.fieldValueCombinations = new string[0][];
                                            // add the current combination record to the parent record's combination product list
                                            ESDRecordProductCombination[] combinationRecords = esdParentRecord.productCombinations;
                                            Array.Resize<ESDRecordProductCombination>(ref combinationRecords, combinationRecords.Length + 1);
                                            combinationRecords[combinationRecords.Length - 1] = lastCombinationRecord;
                                            // Without this assignment, the resized copy would be
                                            // lost and the parent would not hold the new record.
                                            esdParentRecord.productCombinations = combinationRecords;                                     
                                        }

                                        // For a found record this rewrites the same value. For a
                                        // new record it sets the key that later rows are matched
                                        // against.
                                        lastCombinationRecord.keyProductID = keyProductID;

                                        // add the current keyComboProfileFieldID, keyFieldValueID pair of values to the fieldValueCombinations array
                                        string[][] fieldValueCombinations = lastCombinationRecord.fieldValueCombinations;
                                        Array.Resize<string[]>(ref fieldValueCombinations, fieldValueCombinations.Length + 1);
                                        // Each row contributes one field and value pair. A product
                                        // that varies by two fields, such as colour and size,
                                        // needs two rows and ends up with two pairs.
                                        fieldValueCombinations[fieldValueCombinations.Length - 1] = new String[] { keyComboProfileFieldID, keyFieldValueID };
                                        lastCombinationRecord.fieldValueCombinations = fieldValueCombinations;

                                        // isDefault is an optional field 
                                        if (combinationProfileProductsExport.exportFieldMap.ContainsKey("isDefault"))
                                        {
                                            // and proceed only if the isDefault value is set
                                            if (reader[combinationProfileProductsExport.getDataMappingFieldAlias("isDefault")] != DBNull.Value)
                                            {
                                                string isDefaultFlag = reader[combinationProfileProductsExport.getDataMappingFieldAlias("isDefault")].ToString().Trim();
                                                // set as default member of this combination if Y
                                                if (isDefaultFlag == "Y")
                                                {
                                                    // recordOrder is the product's index in the parent's
                                                    // productCombinations array. When the product is
                                                    // found, it is the matching record's position. When
                                                    // the product is new, it is the old array length,
                                                    // which is where the new record was just appended.
                                                    // For example, with two products already stored, a
                                                    // new third product gets index 2. If several rows
                                                    // for the same parent are flagged, the last one read
                                                    // sets the default.
                                                    esdParentRecord.defaultCombination = recordOrder;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            reader.Close();
                        }
                        catch (Exception ex)
                        {
                            esDocument.message = Adaptor.setDataExportMessage(
                                adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, 
                                "Product Combination", 4, 
                                ex.Message, DATA_SOURCE_INTERNAL_NAME);
                            esDocument.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                            // A failure here clears exportsCompleted rather than
                            // exportStepsCompleted. The parent and profile records already
                            // gathered are dropped, and the document returns with only the error
                            // status and message.
                            exportsCompleted = false;
                        }
                        connection.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                // This catch is reached for failures outside the inner try blocks, such as the
                // data source cast, building the connection or opening it. Those are reported as
                // configuration errors rather than data source processing errors.
                esDocument.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, 
                    adaptor.CONNECTOR_EXTERNAL_NAME, "Product Combination", 
                    3, ex.Message, DATA_SOURCE_INTERNAL_NAME);
                esDocument.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
                exportsCompleted = false;
            }
            // send final response back to caller
            if (exportsCompleted)
            {
                // Profiles are emitted in profile query order, with their fields in field query
                // order. A profile without fields still appears, with an empty array.
                esDocument.dataRecords = recordsList.ToArray();
                esDocument.configs = configValuesDictionary;
                esDocument.combinationProfiles = combinationProfilesList.ToArray();
                esDocument.resultStatus = WebResultConstants.RESULT_SUCCESS;
            }
            return esDocument;
        }
    }
}
