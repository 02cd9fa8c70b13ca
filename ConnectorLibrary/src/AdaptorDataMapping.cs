using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Runtime.Serialization;

namespace ConnectorLibrary
{
    /// <summary>
    /// A data mapping of an adaptor (a row of adaptor_data_mapping with its fields in
    /// adaptor_data_mapping_field): where an export reads its data from, or where an import writes
    /// its data to, in the adaptor's data source, and which source field each ecommerce standards
    /// document field maps to. Loading a mapping also builds its SQL: a SELECT for an export and an
    /// INSERT for an import.
    /// The members marked DataMember are the ones an adaptor preset file keeps.
    /// </summary>
    [DataContract]
    public class AdaptorDataMapping
    {
        #region constants

        public const string DATA_MAPPING_TYPE_EXPORT = "EXPORT";
        public const string DATA_MAPPING_TYPE_IMPORT = "IMPORT";

        /// <summary>
        /// The data type stored for an import field whose data type has not been set.
        /// </summary>
        public const string DB_FIELD_TYPE_NOT_SET = "-1";

        // names of the document fields that several data exports share
        public const string DATA_KEY_NAME_KEY_PRODUCT_ID = "keyProductID";
        public const string DATA_KEY_NAME_KEY_LOCATION_ID = "keyLocationID";
        public const string DATA_KEY_NAME_KEY_ATTRIBUTE_PROFILE_ID = "keyAttributeProfileID";
        public const string DATA_KEY_NAME_KEY_ATTRIBUTE_ID = "keyAttributeID";
        public const string DATA_KEY_NAME_QTY_AVAILABLE = "qtyAvailable";
        public const string DATA_KEY_NAME_NUMBER_VALUE = "numberValue";
        public const string DATA_KEY_NAME_STRING_VALUE = "stringValue";
        public const string DATA_KEY_NAME_ADDRESS_1 = "address1";
        public const string DATA_KEY_NAME_ADDRESS_2 = "address2";
        public const string DATA_KEY_NAME_ADDRESS_3 = "address3";
        public const string DATA_KEY_NAME_CONTACT = "contact";
        public const string DATA_KEY_NAME_COUNTRY = "country";
        public const string DATA_KEY_NAME_IS_ACTIVE = "isActive";
        public const string DATA_KEY_NAME_LATITUDE = "latitude";
        public const string DATA_KEY_NAME_LONGITUDE = "longitude";
        public const string DATA_KEY_NAME_LOCATION_CODE = "locationCode";
        public const string DATA_KEY_NAME_LOCATION_NAME = "locationName";
        public const string DATA_KEY_NAME_LOCATION_TYPE = "locationType";
        public const string DATA_KEY_NAME_PHONE = "phone";
        public const string DATA_KEY_NAME_POSTCODE = "postcode";
        public const string DATA_KEY_NAME_REGION = "region";
        public const string DATA_KEY_NAME_FAX = "fax";
        public const string DATA_KEY_NAME_EMAIL = "email";
        public const string DATA_KEY_NAME_WEBSITE = "website";
        public const string DATA_KEY_NAME_IS_GEOGRAPHIC = "isGeographic";

        #endregion

        #region mapping settings

        /// <summary>
        /// The data mapping's name (such as "productstock"), the key adaptors look the mapping up by.
        /// </summary>
        [DataMember] public string exportType = "";
        [DataMember] public string dataMappingLabel = "";

        /// <summary>
        /// DATA_MAPPING_TYPE_EXPORT or DATA_MAPPING_TYPE_IMPORT.
        /// </summary>
        [DataMember] public string dataMappingType = DATA_MAPPING_TYPE_EXPORT;

        /// <summary>
        /// The template the mapping was created from; a preset is applied to the adaptor's mapping
        /// of the same template.
        /// </summary>
        [DataMember] public int adaptorDataMappingTemplateID = 0;

        /// <summary>
        /// The ID of the data source the mapping reads from or writes to, 0 when none is assigned.
        /// </summary>
        [DataMember] public int adaptorDataSourceID = 0;

        /// <summary>
        /// The data source the mapping reads from or writes to, null when none is assigned.
        /// </summary>
        public AdaptorDataSource adaptorDataSource = null;

        /// <summary>
        /// The table (or the record set path of a web service response) of the data.
        /// </summary>
        [DataMember] public string sourceTable = "";
        [DataMember] public string sourceTableJoins = "";

        /// <summary>
        /// An export's WHERE condition (without the WHERE keyword). For an import, the query that
        /// obtains the ID of the record just inserted.
        /// </summary>
        [DataMember] public string sourceCondition = "";
        [DataMember] public string sourceFileLocation = "";
        [DataMember] public string sourceURILocation = "";
        [DataMember] public string sourceContent = "";
        [DataMember] public string sourceHeaders = "";
        [DataMember] public string sourceMethod = "";
        [DataMember] public string sourceResult = "";
        [DataMember] public string sourceResponseStorageLocation = "";
        [DataMember] public string intervalTable = "";
        [DataMember] public string intervalField = "";

        /// <summary>
        /// The mapping's fields.
        /// </summary>
        [DataMember] public List<AdaptorDataMappingField> dataMappingFields = new List<AdaptorDataMappingField>();

        #endregion

        #region built mapping

        /// <summary>
        /// The active fields that have a source, keyed by document field name, in field order. Each
        /// value holds the source field, then the field's position in builtDataQuery (export: the
        /// column's ordinal from 0, which is also its alias; import: its placeholder number from 1),
        /// then the field's data type (a key of AdaptorDataMappingField.DB_FIELD_TYPE_LABELS, or
        /// DB_FIELD_TYPE_NOT_SET) and the field's data size.
        /// </summary>
        public Dictionary<string, string[]> exportFieldMap = new Dictionary<string, string[]>();

        /// <summary>
        /// Every field of the mapping, active or not, keyed by document field name, with the same
        /// values as exportFieldMap (the second value is the field name).
        /// </summary>
        public Dictionary<string, string[]> allFieldsMap = new Dictionary<string, string[]>();

        /// <summary>
        /// An export: "SELECT source AS "0", ... FROM table [joins] [WHERE condition]" (each alias
        /// the column's position, in [ ] on SQL Server), the text after the table always ending
        /// with the where clause (a space when there is none). An
        /// import: "INSERT INTO table (source, ...) VALUES (@1 , @2 , ...)", where "@N " is the
        /// placeholder of the field at position N. Empty when the mapping has no active fields.
        /// </summary>
        public string builtDataQuery = "";

        /// <summary>
        /// The "SELECT ..." part of an export's builtDataQuery, up to the space before FROM.
        /// </summary>
        public string builtDataQueryFields = "";

        /// <summary>
        /// "WHERE condition" of an export, empty without a condition.
        /// </summary>
        public string builtDataQueryWhereClause = "";

        /// <summary>
        /// The query an import runs after inserting a record to obtain the new record's ID.
        /// </summary>
        public string buildDataQuerySelectRecordIDQuery = "";

        #endregion

        /// <summary>
        /// The column name under which an export's query returns the document field.
        /// </summary>
        public string getDataMappingFieldAlias(string fieldName)
        {
            string[] fieldMapping;
            if (exportFieldMap.TryGetValue(fieldName, out fieldMapping))
            {
                return fieldMapping[1];
            }
            return fieldName;
        }

        /// <summary>
        /// The source field (column, expression or data path) of an active document field, empty when
        /// the field is not mapped.
        /// </summary>
        public string getDataMappingSourceField(string fieldName)
        {
            string[] fieldMapping;
            if (exportFieldMap.TryGetValue(fieldName, out fieldMapping))
            {
                return fieldMapping[0];
            }
            return "";
        }

        /// <summary>
        /// The source field of any field of the mapping, active or not, empty when the mapping has no
        /// such field.
        /// </summary>
        public string getMappingAllSourceField(string fieldName)
        {
            string[] fieldMapping;
            if (allFieldsMap.TryGetValue(fieldName, out fieldMapping))
            {
                return fieldMapping[0];
            }
            return "";
        }

        /// <summary>
        /// Loads data mappings from the connector database, grouped by connector adaptor ID and keyed
        /// by data mapping name within each adaptor.
        /// </summary>
        /// <param name="databaseFile">The connector database file</param>
        /// <param name="connectorAdaptorID">The adaptor whose mappings are loaded, 0 for all adaptors</param>
        /// <param name="adaptorDataMappingID">The one mapping to load, 0 for all mappings</param>
        /// <param name="includeInactiveFields">Whether dataMappingFields also holds the inactive fields
        /// (an adaptor preset keeps every field with its active flag)</param>
        /// <returns>The mappings; empty when they could not be read</returns>
        public static Dictionary<int, Dictionary<string, AdaptorDataMapping>> getAdaptorsDataMappings(string databaseFile, int connectorAdaptorID, int adaptorDataMappingID, bool includeInactiveFields)
        {
            Dictionary<int, Dictionary<string, AdaptorDataMapping>> adaptorsDataMappings = new Dictionary<int, Dictionary<string, AdaptorDataMapping>>();
            Dictionary<string, object> queryParameters = new Dictionary<string, object>
            {
                {"@connectorAdaptorID", connectorAdaptorID},
                {"@adaptorDataMappingID", adaptorDataMappingID}
            };

            dbResult mappingsResult = LocalDatabaseConnector.executeQuery("SELECT AdaptorDataMapping_id, ConnectorAdaptor_id, DataMappingName, DataMappingLabel, DataMappingType, AdaptorDataMappingTemplate_id, AdaptorDataSource_id, SourceTable, SourceTableJoins, SourceCondition, SourceFileLocation, SourceURILocation, SourceContent, SourceHeaders, SourceMethod, SourceResult, SourceResponseStorageLocation, IntervalTable, IntervalField" +
                " FROM adaptor_data_mapping" +
                " WHERE (@connectorAdaptorID = 0 OR ConnectorAdaptor_id = @connectorAdaptorID) AND (@adaptorDataMappingID = 0 OR AdaptorDataMapping_id = @adaptorDataMappingID)" +
                " ORDER BY ConnectorAdaptor_id, AdaptorDataMapping_id", databaseFile, queryParameters);

            dbResult fieldsResult = LocalDatabaseConnector.executeQuery("SELECT adaptor_data_mapping_field.AdaptorDataMapping_id, adaptor_data_mapping_field.DataMappingField_id, FieldName, FieldLabel, SourceField, SetCustomSourceField, CustomSourceField, DestinationField, DestinationFieldLabel, DestinationFieldDataType, DestinationFieldSize, IsActive" +
                " FROM adaptor_data_mapping_field" +
                " INNER JOIN adaptor_data_mapping ON (adaptor_data_mapping.AdaptorDataMapping_id = adaptor_data_mapping_field.AdaptorDataMapping_id)" +
                " LEFT JOIN data_mapping_field ON (adaptor_data_mapping_field.DataMappingField_id = data_mapping_field.DataMappingField_id)" +
                " WHERE (@connectorAdaptorID = 0 OR adaptor_data_mapping.ConnectorAdaptor_id = @connectorAdaptorID) AND (@adaptorDataMappingID = 0 OR adaptor_data_mapping.AdaptorDataMapping_id = @adaptorDataMappingID)" +
                " ORDER BY adaptor_data_mapping_field.AdaptorDataMapping_id, adaptor_data_mapping_field.AdaptorDataMappingField_id", databaseFile, queryParameters);

            if (!mappingsResult.result || !fieldsResult.result)
            {
                MessageLogEvent.addMessage("Config Host Config", "Unable to load the data mappings of the adaptors.", "Adaptor ID: " + connectorAdaptorID + " Data Mapping ID: " + adaptorDataMappingID + " Error: " + mappingsResult.message + " " + fieldsResult.message, MessageLogEvent.ERROR_SEVERE);
                return adaptorsDataMappings;
            }

            // The data sources of every adaptor that has mappings, keyed by data source ID.
            Dictionary<int, AdaptorDataSource> dataSourcesByID = new Dictionary<int, AdaptorDataSource>();
            HashSet<int> mappingAdaptorIDs = new HashSet<int>();
            foreach (DataRow mappingRow in mappingsResult.resultSet.Rows)
            {
                mappingAdaptorIDs.Add(getInt(mappingRow["ConnectorAdaptor_id"]));
            }
            foreach (int mappingAdaptorID in mappingAdaptorIDs)
            {
                List<AdaptorDataSource> dataSources;
                WebResult dataSourcesResult = getAdaptorDataSources(databaseFile, mappingAdaptorID, out dataSources);
                if (dataSourcesResult.resultStatus != WebResultConstants.RESULT_SUCCESS)
                {
                    MessageLogEvent.addMessage("Config Host Config", "Unable to load the data sources of the adaptor's data mappings.", "Adaptor ID: " + mappingAdaptorID + " " + dataSourcesResult.message, MessageLogEvent.ERROR);
                }
                foreach (AdaptorDataSource dataSource in dataSources)
                {
                    dataSourcesByID[dataSource.adaptorDataSourceID] = dataSource;
                }
            }

            Dictionary<int, AdaptorDataMapping> mappingsByID = new Dictionary<int, AdaptorDataMapping>();
            foreach (DataRow mappingRow in mappingsResult.resultSet.Rows)
            {
                AdaptorDataMapping dataMapping = new AdaptorDataMapping();
                int mappingAdaptorID = getInt(mappingRow["ConnectorAdaptor_id"]);
                dataMapping.exportType = getString(mappingRow["DataMappingName"]);
                dataMapping.dataMappingLabel = getString(mappingRow["DataMappingLabel"]);
                dataMapping.dataMappingType = getString(mappingRow["DataMappingType"]).Trim().ToUpper() == DATA_MAPPING_TYPE_IMPORT ? DATA_MAPPING_TYPE_IMPORT : DATA_MAPPING_TYPE_EXPORT;
                dataMapping.adaptorDataMappingTemplateID = getInt(mappingRow["AdaptorDataMappingTemplate_id"]);
                dataMapping.adaptorDataSourceID = getInt(mappingRow["AdaptorDataSource_id"]);
                dataSourcesByID.TryGetValue(dataMapping.adaptorDataSourceID, out dataMapping.adaptorDataSource);
                dataMapping.sourceTable = getString(mappingRow["SourceTable"]);
                dataMapping.sourceTableJoins = getString(mappingRow["SourceTableJoins"]);
                dataMapping.sourceCondition = getString(mappingRow["SourceCondition"]);
                dataMapping.sourceFileLocation = getString(mappingRow["SourceFileLocation"]);
                dataMapping.sourceURILocation = getString(mappingRow["SourceURILocation"]);
                dataMapping.sourceContent = getString(mappingRow["SourceContent"]);
                dataMapping.sourceHeaders = getString(mappingRow["SourceHeaders"]);
                dataMapping.sourceMethod = getString(mappingRow["SourceMethod"]);
                dataMapping.sourceResult = getString(mappingRow["SourceResult"]);
                dataMapping.sourceResponseStorageLocation = getString(mappingRow["SourceResponseStorageLocation"]);
                dataMapping.intervalTable = getString(mappingRow["IntervalTable"]);
                dataMapping.intervalField = getString(mappingRow["IntervalField"]);

                mappingsByID[getInt(mappingRow["AdaptorDataMapping_id"])] = dataMapping;

                Dictionary<string, AdaptorDataMapping> adaptorDataMappings;
                if (!adaptorsDataMappings.TryGetValue(mappingAdaptorID, out adaptorDataMappings))
                {
                    adaptorDataMappings = new Dictionary<string, AdaptorDataMapping>();
                    adaptorsDataMappings.Add(mappingAdaptorID, adaptorDataMappings);
                }
                adaptorDataMappings[dataMapping.exportType] = dataMapping;
            }

            foreach (DataRow fieldRow in fieldsResult.resultSet.Rows)
            {
                AdaptorDataMapping dataMapping;
                if (mappingsByID.TryGetValue(getInt(fieldRow["AdaptorDataMapping_id"]), out dataMapping))
                {
                    dataMapping.addDataMappingField(fieldRow, includeInactiveFields);
                }
            }

            foreach (AdaptorDataMapping dataMapping in mappingsByID.Values)
            {
                dataMapping.buildDataQuery();
            }

            return adaptorsDataMappings;
        }

        /// <summary>
        /// Loads one data mapping of an adaptor by its ID (AdaptorDataMapping_id), or returns null.
        /// </summary>
        public static AdaptorDataMapping getAdaptorDataMapping(string databaseFile, int connectorAdaptorID, int adaptorDataMappingID)
        {
            if (adaptorDataMappingID > 0)
            {
                Dictionary<string, AdaptorDataMapping> adaptorDataMappings;
                if (getAdaptorsDataMappings(databaseFile, connectorAdaptorID, adaptorDataMappingID, false).TryGetValue(connectorAdaptorID, out adaptorDataMappings))
                {
                    foreach (AdaptorDataMapping dataMapping in adaptorDataMappings.Values)
                    {
                        return dataMapping;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Loads the data sources of an adaptor, each as the subclass of its type, in the order they
        /// were added (see AdaptorDataSource.getAdaptorDataSources).
        /// </summary>
        public static WebResult getAdaptorDataSources(string databaseFile, int connectorAdaptorID, out List<AdaptorDataSource> dataSources)
        {
            dbResult dataSourcesResult = AdaptorDataSource.getAdaptorDataSources(databaseFile, connectorAdaptorID, out dataSources);
            if (dataSourcesResult.result)
            {
                return new WebResult(WebResultConstants.RESULT_SUCCESS, "");
            }
            return new WebResult(WebResultConstants.RESULT_ERROR, dataSourcesResult.message);
        }

        /// <summary>
        /// Adds a field row (adaptor_data_mapping_field joined to data_mapping_field) to the mapping.
        /// A field linked to a data mapping template field takes that field's name and label.
        /// </summary>
        private void addDataMappingField(DataRow fieldRow, bool includeInactiveField)
        {
            AdaptorDataMappingField dataMappingField = new AdaptorDataMappingField();
            dataMappingField.dataMappingFieldID = getString(fieldRow["DataMappingField_id"]);
            dataMappingField.destinationField = getString(fieldRow["DestinationField"]);
            dataMappingField.destinationFieldName = getString(fieldRow["FieldName"]);
            if (dataMappingField.dataMappingFieldID == "" || dataMappingField.destinationFieldName == "")
            {
                dataMappingField.destinationFieldName = dataMappingField.destinationField;
            }
            dataMappingField.destinationFieldLabel = getString(fieldRow["FieldLabel"]);
            if (dataMappingField.destinationFieldLabel == "")
            {
                dataMappingField.destinationFieldLabel = getString(fieldRow["DestinationFieldLabel"]);
            }
            dataMappingField.setCustomSourceField = getString(fieldRow["SetCustomSourceField"]);
            dataMappingField.customSourceField = getString(fieldRow["CustomSourceField"]);
            dataMappingField.sourceField = dataMappingField.setCustomSourceField == "Y" ? dataMappingField.customSourceField : getString(fieldRow["SourceField"]);
            dataMappingField.isActive = getString(fieldRow["IsActive"]) == "Y" ? "Y" : "N";
            dataMappingField.destinationFieldDataType = getInt(fieldRow["DestinationFieldDataType"]);
            dataMappingField.destinationFieldSize = fieldRow["DestinationFieldSize"] == DBNull.Value ? 0 : Convert.ToDecimal(fieldRow["DestinationFieldSize"], CultureInfo.InvariantCulture);

            string fieldName = dataMappingField.destinationFieldName;
            if (fieldName == "")
            {
                return;
            }

            if (includeInactiveField || dataMappingField.isActive == "Y")
            {
                dataMappingFields.Add(dataMappingField);
            }

            string fieldDataType = fieldRow["DestinationFieldDataType"] == DBNull.Value ? DB_FIELD_TYPE_NOT_SET : dataMappingField.destinationFieldDataType.ToString();
            string fieldSize = dataMappingField.destinationFieldSize.ToString(CultureInfo.InvariantCulture);
            allFieldsMap[fieldName] = new string[] { dataMappingField.sourceField, fieldName, fieldDataType, fieldSize };

            if (dataMappingField.isActive == "Y" && !String.IsNullOrWhiteSpace(dataMappingField.sourceField))
            {
                // An export names each column after its position in the SELECT, from 0 (the
                // reader's ordinal); an import numbers its fields from 1 in the order they are added.
                string fieldPosition = (dataMappingType == DATA_MAPPING_TYPE_IMPORT ? exportFieldMap.Count + 1 : exportFieldMap.Count).ToString();
                exportFieldMap[fieldName] = new string[] { dataMappingField.sourceField, fieldPosition, fieldDataType, fieldSize };
            }
        }

        /// <summary>
        /// Builds the mapping's query from its active fields: a SELECT for an export, an INSERT for an
        /// import.
        /// </summary>
        private void buildDataQuery()
        {
            builtDataQuery = "";
            builtDataQueryFields = "";
            builtDataQueryWhereClause = "";
            buildDataQuerySelectRecordIDQuery = "";

            if (exportFieldMap.Count == 0)
            {
                return;
            }

            List<string> sourceFields = new List<string>();
            List<string> destinationFields = new List<string>();
            foreach (string[] fieldMapping in exportFieldMap.Values)
            {
                sourceFields.Add(fieldMapping[0]);
                destinationFields.Add(dataMappingType == DATA_MAPPING_TYPE_IMPORT ? "@" + fieldMapping[1] + " " : fieldMapping[0] + " AS " + quoteAlias(fieldMapping[1]));
            }

            if (dataMappingType == DATA_MAPPING_TYPE_IMPORT)
            {
                builtDataQuery = "INSERT INTO " + sourceTable + " (" + String.Join(", ", sourceFields) + ") VALUES (" + String.Join(", ", destinationFields) + ")";
                buildDataQuerySelectRecordIDQuery = sourceCondition;
            }
            else
            {
                builtDataQueryFields = "SELECT " + String.Join(", ", destinationFields);
                if (!String.IsNullOrWhiteSpace(sourceCondition))
                {
                    builtDataQueryWhereClause = "WHERE " + sourceCondition;
                }
                builtDataQuery = builtDataQueryFields + " FROM " + sourceTable + (String.IsNullOrWhiteSpace(sourceTableJoins) ? "" : " " + sourceTableJoins) + " " + builtDataQueryWhereClause;
            }
        }

        /// <summary>
        /// An export column's alias (its position) quoted for the mapping's data source, so that
        /// the number stands as a column name: [alias] on SQL Server, "alias" elsewhere (ODBC, SQLite).
        /// </summary>
        private string quoteAlias(string alias)
        {
            return adaptorDataSource is AdaptorDataSourceMSSQLServer ? "[" + alias + "]" : "\"" + alias + "\"";
        }

        private static string getString(object value)
        {
            return value == null || value == DBNull.Value ? "" : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static int getInt(object value)
        {
            int intValue = 0;
            if (value != null && value != DBNull.Value)
            {
                Int32.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Integer, CultureInfo.InvariantCulture, out intValue);
            }
            return intValue;
        }

    }
}
