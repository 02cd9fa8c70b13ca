/*
 * Provides SQLite helpers for a generic adaptor: it builds date-range filter fragments from epoch
 * milliseconds, checks adaptor availability by running a prepared query, joins column names, and
 * fills placeholders in insert SQL. Field mappings are string arrays. Index 1 holds a position
 * used in placeholder names, index 2 holds a key into DB_FIELD_TYPES or the "-1" sentinel, and
 * index 3 holds a size or precision spec. setOrderedInsertPrepareStatementField sorts pending
 * fields by their integer key before it substitutes each one, either as a typed command parameter
 * or as literal text.
 */
using ConnectorLibrary;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;

namespace AdaptorGeneric1
{
    partial class AdaptorDataSourceTypeSQLiteDB
    {
        /// <summary>
        /// Passed as the data source name to every status message built in getAdaptorStatus.
        /// </summary>
        public static string DATA_SOURCE_INTERNAL_NAME = "SQLiteDB";
        /// <summary>
        /// Maps the type code in mapping index 2 to a DbType, and several codes share one DbType.
        /// Indexing with a code that is neither listed nor the "-1" sentinel throws
        /// KeyNotFoundException.
        /// </summary>
        public static readonly Dictionary<string, DbType> DB_FIELD_TYPES = new Dictionary<string, DbType> {          
                                    { "0", DbType.String },           { "1", DbType.String }, { "2", DbType.String }, 
                                    { "3", DbType.Int32 },            { "4", DbType.Int64 }, { "5", DbType.Int16 },
                                    { "6", DbType.Int32 },            { "7", DbType.Decimal }, { "8", DbType.Double },
                                    { "9", DbType.Currency },         { "10", DbType.VarNumeric }, { "11", DbType.String },
                                    { "12", DbType.Date },            { "13", DbType.DateTime }, { "14", DbType.DateTime },
                                    { "15", DbType.Time }, { "16", DbType.Time }, { "17", DbType.Binary } 
                                    };

        /// <summary>
        /// Marks a mapping with no declared type; such fields skip typed parameters and are inlined
        /// as literal text.
        /// </summary>
        public static readonly string DB_FIELD_TYPE_NOT_SET = "-1";
        /// <summary>
        /// Unix epoch in UTC; the begin and end arguments are milliseconds added to it.
        /// </summary>
        public static DateTime epochDateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Zero means a bound is absent, and both zero gives "". Example: beginDate 86400000 gives
        /// 1970-01-02 00:00:00 UTC, which in a UTC+2 local zone yields " AND col &gt;= '1970-01-02
        /// 02:00:00'". The leading " AND " assumes the caller appends this after an existing
        /// condition.
        /// </summary>
        public static string setRecordDateStringClause(long beginDate, long endDate, string columnName)
        {
            string recordDateStringClause = "";
            string dateFormat = "yyyy-MM-dd HH:mm:ss";

            // Both bounds are inclusive. Only zero is treated as unset, so negative values still
            // produce a bound.
            if (beginDate != 0 && endDate != 0)
            {
                recordDateStringClause = " AND " + columnName + " >= '" + epochDateTime.AddMilliseconds(beginDate).ToLocalTime().ToString(dateFormat)
                + "' AND " + columnName + " <= '" + epochDateTime.AddMilliseconds(endDate).ToLocalTime().ToString(dateFormat) + "'";
            }
            else if (beginDate != 0)
            {
                recordDateStringClause = " AND " + columnName + " >= '" + epochDateTime.AddMilliseconds(beginDate).ToLocalTime().ToString(dateFormat) + "'";
            }
            else if (endDate != 0)
            {
                recordDateStringClause = " AND " + columnName + " <= '" + epochDateTime.AddMilliseconds(endDate).ToLocalTime().ToString(dateFormat) + "'";
            }

            return recordDateStringClause;
        }

        /// <summary>
        /// Starts from an unknown-error result with message code 5 and turns to success only when a
        /// row's mapped isAvailable value, trimmed, equals "Y". Later rows never reset the status,
        /// so one matching row is enough. Without an isAvailable mapping the result stays
        /// unknown-error.
        /// </summary>
        public static WebResult getAdaptorStatus(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport)
        {
            WebResult webResult = new WebResult(WebResultConstants.RESULT_ERROR_UNKNOWN,
                                                                                        Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Adaptor Status", 5, "", AdaptorDataSourceTypeSQLiteDB.DATA_SOURCE_INTERNAL_NAME));

            try
            {
                // A data source of another type makes this cast throw, and the outer catch then
                // reports incorrect configuration with code 3.
                AdaptorDataSourceSQLiteDB dataSourceFile = (AdaptorDataSourceSQLiteDB)dataExport.adaptorDataSource;
                SQLiteConnection SQLiteConn = new SQLiteConnection(getDatabaseConnectionString(dataSourceFile.dataSourceFilePath));
                SQLiteCommand SQLiteComm = new SQLiteCommand(dataExport.builtDataQuery, SQLiteConn);
                // Exceptions from building or opening the connection also reach the outer catch.
                SQLiteConn.Open();

                try
                {
                    // Failures while executing or reading are reported as data source processing
                    // errors with code 4. Because they are caught here, execution still reaches
                    // the Close call below.
                    SQLiteDataReader SQLiteReader = SQLiteComm.ExecuteReader();
                    while (SQLiteReader.Read())
                    {
                        // The ContainsKey check avoids looking up an alias for an unmapped field,
                        // and the DBNull check skips null values before ToString.
                        if (dataExport.exportFieldMap.ContainsKey("isAvailable")
                                        && SQLiteReader[dataExport.getDataMappingFieldAlias("isAvailable")] != DBNull.Value)
                        {
                            string adaptorAvailableFlag = SQLiteReader[dataExport.getDataMappingFieldAlias("isAvailable")].ToString().Trim();
                            if (adaptorAvailableFlag == "Y")
                            {
                                webResult.resultStatus = WebResultConstants.RESULT_SUCCESS;
                                webResult.message = "";
                            }
                        }
                    }
                }
                catch (Exception retrieveException)
                {
                    webResult.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Adaptor Status", 4, retrieveException.Message, AdaptorDataSourceTypeSQLiteDB.DATA_SOURCE_INTERNAL_NAME);
                    webResult.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }

                SQLiteConn.Close();
            }
            catch (Exception exportException)
            {
                webResult.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Adaptor Status", 3, exportException.Message, AdaptorDataSourceTypeSQLiteDB.DATA_SOURCE_INTERNAL_NAME);
                webResult.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            return webResult;
        }

        //UTIL functions
        public static string generateColumnList(Dictionary<string, string[]> columnDictionary)
        {
            // Joins keys in dictionary enumeration order; for example, keys id and name give
            // "id,name", and an empty dictionary gives "". The delimiter is empty only before the
            // first key.
            string columnList = "";
            string delimiter = "";

            foreach (KeyValuePair<string, string[]> column in columnDictionary)
            {
                columnList = columnList + delimiter + column.Key;
                delimiter = ",";
            }

            return columnList;
        }
        /// <summary>
        /// Returns mapping index 1 as an int, or -1 when the field has no mapping; non-numeric text
        /// makes Convert.ToInt32 throw FormatException.
        /// </summary>
        private static int getFieldMappingPos(Dictionary<string, string[]> dataFieldMappings, string sourceFieldName)
        {
            if (dataFieldMappings.ContainsKey(sourceFieldName)) 
            {
                return Convert.ToInt32(dataFieldMappings[sourceFieldName][1]);
            }
            return -1;
        }
        private static void setOrderedInsertPrepareStatementField(SQLiteCommand SQLiteCommand, Dictionary<string, string[]> dataFieldMappings,
             List<KeyValuePair<int, DataMappingImportField>> unorderedFieldMappings, bool writeDataWithPreparedStatements, ref string insertSqlQuery)
        {
            // Sorts the caller's list in place by key, which sets the order in which parameters
            // are added.
            unorderedFieldMappings.Sort(Compare);
            foreach (KeyValuePair<int, DataMappingImportField> fieldMapping in unorderedFieldMappings)
            {
                object sourceFieldValue = fieldMapping.Value.destinationFieldValue;
                string sourceFieldName = fieldMapping.Value.sourceFieldName;

                if (dataFieldMappings.ContainsKey(sourceFieldName))
                {
                    if (writeDataWithPreparedStatements)
                    {
                        if (dataFieldMappings[sourceFieldName][2] != DB_FIELD_TYPE_NOT_SET)
                        {
                            DbType destinationFieldDBType = DB_FIELD_TYPES[dataFieldMappings[sourceFieldName][2]];
                            // These defaults remain when index 3 does not supply a scale.
                            int destinationFieldP = 30;
                            int destinationFieldS = 4;

                            if ((destinationFieldDBType == DbType.Decimal) | (destinationFieldDBType == DbType.Double)) //account for P,S data declarations
                            {   
                                // Index 3 "10.2" gives P=10 and S=2, while "10" gives P=10 with S
                                // left at 4.
                                string[] precision = dataFieldMappings[sourceFieldName][3].ToString().Split('.');
                                if (precision.Length == 2) 
                                {
                                    destinationFieldP = Convert.ToInt32(precision[0]);
                                    destinationFieldS = Convert.ToInt32(precision[1]);
                                }
                                else
                                {
                                    destinationFieldP = Convert.ToInt32(precision[0]);
                                }
                            }
                            else
                            {
                                // For non-decimal types, index 3 is parsed as the parameter size.
                                destinationFieldP = Convert.ToInt32(dataFieldMappings[sourceFieldName][3]);
                            }

                            // The parameter is named "?ID" plus the position, and a null value is
                            // bound as an empty string.
                            SQLiteCommand.Parameters.Add("?ID" + dataFieldMappings[sourceFieldName][1], destinationFieldDBType, destinationFieldP).Value = sourceFieldValue != null ? sourceFieldValue : "";

                            if ((destinationFieldDBType == DbType.Decimal) | (destinationFieldDBType == DbType.Double)) //account for P,S data declarations
                            {
                                SQLiteCommand.Parameters["?ID" + dataFieldMappings[sourceFieldName][1]].Precision = (Byte)destinationFieldP;
                                SQLiteCommand.Parameters["?ID" + dataFieldMappings[sourceFieldName][1]].Scale = (Byte)destinationFieldS;
                            }

                            // "@3 " becomes a bare "?" marker, so the SQL text itself names no
                            // parameter.
                            insertSqlQuery = insertSqlQuery.Replace("@" + dataFieldMappings[sourceFieldName][1] + " ", "?");
                        }
                        else
                        {
                            // Untyped fields are inlined with single quotes doubled, so O'Neil
                            // becomes 'O''Neil', and null becomes NULL.
                            insertSqlQuery = insertSqlQuery.Replace("@" + dataFieldMappings[sourceFieldName][1] + " ", (sourceFieldValue != null ? "'" + sourceFieldValue.ToString().Replace("'", "''") + "'" : "NULL") );
                        }
                    }
                    else
                    {
                        // Int32, Int64, Decimal and float values are written unquoted, while
                        // Double and every other type are quoted. Null becomes '' here, not NULL
                        // as in the prepared branch.
                        string fieldPrefix = "'";
                        if (sourceFieldValue != null && ((sourceFieldValue is Int32) || (sourceFieldValue is Int64) || (sourceFieldValue is Decimal) || (sourceFieldValue is float)))
                        {
                            fieldPrefix = "";
                        }
                        
                        insertSqlQuery = insertSqlQuery.Replace("@" + dataFieldMappings[sourceFieldName][1] + " ", fieldPrefix + (sourceFieldValue != null ? sourceFieldValue.ToString().Replace("'", "''") : "") + fieldPrefix );
                    }
                }
            }
        }
        /// <summary>
        /// Returns true for Int16, Int32, Int64, Double and VarNumeric. Decimal and Currency count
        /// only when checkIsInteger is false, so code "7" with checkIsInteger true returns false.
        /// An unmapped field, an unset type or any other type returns false.
        /// </summary>
        private static bool isDataMappingFieldANumber(Dictionary<string, string[]> dataFieldMappings, string sourceFieldName, bool checkIsInteger)
        {
            bool fieldIsANumber = false;
            if (dataFieldMappings.ContainsKey(sourceFieldName))
            {
                string destinationFieldType = dataFieldMappings[sourceFieldName][2];
                if (destinationFieldType != DB_FIELD_TYPE_NOT_SET)
                {
                    switch (DB_FIELD_TYPES[destinationFieldType])
                    {
                        case DbType.Int16:
                            fieldIsANumber = true;
                            break;
                        case DbType.Int32:
                            fieldIsANumber = true;
                            break;
                        case DbType.Int64:
                            fieldIsANumber = true;
                            break;
                        case DbType.Double:
                            fieldIsANumber = true;
                            break;
                        case DbType.Decimal:
                            if (!checkIsInteger) { fieldIsANumber = true; }
                            break;
                        case DbType.Currency:
                            if (!checkIsInteger) { fieldIsANumber = true; }
                            break;
                        case DbType.VarNumeric:
                            fieldIsANumber = true;
                            break;
                        case DbType.Date:
                            break;
                        case DbType.DateTime:
                            break;
                        case DbType.Guid:
                            break;
                        default:
                            break;
                    }
                }
            }

            return fieldIsANumber;
        }

        /// <summary>
        /// The path is inserted as given, with no quoting or further options.
        /// </summary>
        public static string getDatabaseConnectionString(string dataSourceFilePath)
        {
            return "Data Source=" + dataSourceFilePath;
        }

        /// <summary>
        /// Orders pairs by ascending key and is used by the Sort in
        /// setOrderedInsertPrepareStatementField.
        /// </summary>
        private static int Compare(KeyValuePair<int, DataMappingImportField> a, KeyValuePair<int, DataMappingImportField> b)
        {
            return a.Key.CompareTo(b.Key);
        }
    }
}
