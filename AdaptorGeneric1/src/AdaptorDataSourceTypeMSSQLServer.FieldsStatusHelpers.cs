/*
 * Holds the MS SQL Server helpers of a generic adaptor. These are a table from numeric type codes
 * to SqlDbType, code that binds or inlines one mapped field's value into an insert statement, a
 * status check that runs a query and looks for an "isAvailable" flag, and a column list builder. A
 * field mapping is keyed by source field name. Its string array holds the parameter name at index
 * 1, a type code (a DB_FIELD_TYPES key or "-1") at index 2, and a size or "precision.scale" at
 * index 3. setInsertPrepareStatementField relies on isDataMappingFieldAText and toSqlLiteral, and
 * it edits the query text through its ref parameter.
 */
using ConnectorLibrary;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace AdaptorGeneric1
{

    public partial class AdaptorDataSourceTypeMSSQLServer
    {

        //Data source    
        public static string DATA_SOURCE_INTERNAL_NAME = "MS SQL Server";

        /// <summary>
        /// Keys are the type codes stored at index 2 of a mapping. Any other code except "-1" makes
        /// the lookups below throw KeyNotFoundException.
        /// </summary>
        public static readonly Dictionary<string, SqlDbType> DB_FIELD_TYPES = new Dictionary<string, SqlDbType> { { "0", SqlDbType.VarChar }, { "1", SqlDbType.Text }, { "2", SqlDbType.Char }, { "3", SqlDbType.Int }, { "4", SqlDbType.BigInt }, { "5", SqlDbType.TinyInt }, { "6", SqlDbType.SmallInt }, { "7", SqlDbType.Decimal }, { "8", SqlDbType.Float }, { "9", SqlDbType.Money }, { "10", SqlDbType.NVarChar }, { "11", SqlDbType.NText }, { "12", SqlDbType.Date }, { "13", SqlDbType.DateTime }, { "14", SqlDbType.SmallDateTime }, { "15", SqlDbType.Time }, { "16", SqlDbType.Timestamp }, { "17", SqlDbType.VarBinary } };
        /// <summary>
        /// Marks a field with no type. In prepared mode such a field is written into the query as a
        /// literal instead of being bound as a parameter.
        /// </summary>
        public static readonly string DB_FIELD_TYPE_NOT_SET = "-1";

        public static DateTime epochDateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Ignores fields absent from the mappings. A mapped field takes one of three routes: a
        /// typed SqlParameter when prepared and typed, an inlined literal when prepared but
        /// untyped, or a quoted or unquoted text replacement when not prepared.
        /// </summary>
        private static void setInsertPrepareStatementField(SqlCommand sqlCommand, Dictionary<string, string[]> dataFieldMappings, string sourceFieldName, object destinationValue, bool writeDataWithPreparedStatements, ref string insertSqlQuery)
        {
            if (dataFieldMappings.ContainsKey(sourceFieldName) == true)
            {
                if (writeDataWithPreparedStatements == true)
                {
                    if (dataFieldMappings[sourceFieldName][2] != DB_FIELD_TYPE_NOT_SET)
                    {
                        SqlDbType dbFieldType = DB_FIELD_TYPES[dataFieldMappings[sourceFieldName][2]];
                        // These defaults matter only for Decimal, Float and Money when index 3
                        // gives no scale. Every other type takes its size from index 3.
                        int dbFieldSize = 30;
                        int dbFieldDecimalSize = 4;
                        if (dbFieldType == SqlDbType.Decimal || dbFieldType == SqlDbType.Float || dbFieldType == SqlDbType.Money)
                        {
                            // For these types index 3 holds "precision.scale". For example, "18.2"
                            // gives precision 18 and scale 2, while "10" gives precision 10 and
                            // keeps the default scale of 4.
                            string[] dbFieldTypeDetails = dataFieldMappings[sourceFieldName][3].ToString().Split('.');
                            if (dbFieldTypeDetails.Length == 2)
                            {
                                dbFieldSize = Convert.ToInt32(dbFieldTypeDetails[0]);
                                dbFieldDecimalSize = Convert.ToInt32(dbFieldTypeDetails[1]);
                            }
                            else
                            {
                                dbFieldSize = Convert.ToInt32(dbFieldTypeDetails[0]);

                            }
                        }
                        else
                        {
                            // Index 3 must be a plain integer here, or Convert.ToInt32 throws
                            // FormatException.
                            dbFieldSize = Convert.ToInt32(dataFieldMappings[sourceFieldName][3]);
                        }
                        // A null value becomes an empty string for text-type columns and
                        // DBNull.Value for all others.
                        sqlCommand.Parameters.Add("@" + dataFieldMappings[sourceFieldName][1], dbFieldType, dbFieldSize).Value = ((destinationValue == null) ? (isDataMappingFieldAText(dataFieldMappings, sourceFieldName) ? (object)"" : DBNull.Value) : destinationValue);


                        if (dbFieldType == SqlDbType.Decimal || dbFieldType == SqlDbType.Float || dbFieldType == SqlDbType.Money)
                        {
                            // Precision and scale are cast to byte, so the sizes in the mapping
                            // must fit in 0 to 255.
                            sqlCommand.Parameters["@" + dataFieldMappings[sourceFieldName][1]].Precision = (byte)dbFieldSize;
                            sqlCommand.Parameters["@" + dataFieldMappings[sourceFieldName][1]].Scale = (byte)dbFieldDecimalSize;
                        }

                    }
                    else
                    {
                        // The search text includes a trailing space, so the query must have a
                        // space after each placeholder, and that space is consumed. For example,
                        // "@amount ," with the value 5 becomes "5,". In this route a null always
                        // becomes NULL, whatever the column type.
                        insertSqlQuery = insertSqlQuery.Replace("@" + dataFieldMappings[sourceFieldName][1] + " ", ((destinationValue == null) ? "NULL" : toSqlLiteral(destinationValue)));
                    }
                }
                else
                {
                    // In this route only int, long, decimal and float values go unquoted. Double,
                    // DateTime and all other values are quoted, with embedded single quotes
                    // doubled, so O'Brien becomes 'O''Brien'. A null becomes '' for text or
                    // untyped columns and NULL otherwise.
                    String valueDelimiter = "'";
                    if (destinationValue != null && (destinationValue is int || destinationValue is long || destinationValue is decimal || destinationValue is float))
                    {
                        valueDelimiter = "";
                    }
                    insertSqlQuery = insertSqlQuery.Replace("@" + dataFieldMappings[sourceFieldName][1] + " ", ((destinationValue == null) ? (isDataMappingFieldAText(dataFieldMappings, sourceFieldName) ? "''" : "NULL") : (valueDelimiter + destinationValue.ToString().Replace("'", "''") + valueDelimiter)));

                }
            }
        }


        /// <summary>
        /// Uses the same quoting rule as the non-prepared route: the four numeric types are written
        /// with ToString, and everything else is quoted with single quotes doubled.
        /// </summary>
        private static string toSqlLiteral(object value)
        {
            if (value is int || value is long || value is decimal || value is float)
            {
                return value.ToString();
            }
            return "'" + value.ToString().Replace("'", "''") + "'";
        }

        /// <summary>
        /// Starts from an unknown-error result and changes it to success only when some row's
        /// "isAvailable" value, trimmed, equals "Y". A later row cannot undo that. Query failures
        /// give a data source processing error, and connection or setup failures give an incorrect
        /// configuration error.
        /// </summary>
        public static WebResult getAdaptorStatus(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport)
        {
            //Set return values
            WebResult adaptorStatus = new WebResult(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Adaptor Status", 5, "", DATA_SOURCE_INTERNAL_NAME));

            Dictionary<String, string> exportDictionary = new Dictionary<String, string>();

            //Check the connection is ok
            try
            {
                // The cast throws if the data source is not the SQL Server type. The outer catch
                // reports that as an incorrect configuration error.
                AdaptorDataSourceMSSQLServer extendedDataSource = (AdaptorDataSourceMSSQLServer)dataExport.adaptorDataSource;

                // Builds a SQL authentication connection string from the data source's location,
                // database name, user name and password.
                SqlConnectionStringBuilder sqlBuilder = new SqlConnectionStringBuilder();
                sqlBuilder.DataSource = extendedDataSource.dataSourceLocation;
                sqlBuilder.InitialCatalog = extendedDataSource.dataSourceName;
                sqlBuilder.UserID = extendedDataSource.dataSourceUserName;
                sqlBuilder.Password = extendedDataSource.dataSourceUserPassword;
                SqlConnection sourceConnection = new SqlConnection(sqlBuilder.ConnectionString);

                //Open the connection
                sourceConnection.Open();

                try
                {
                    SqlCommand sqlCommand = new SqlCommand(dataExport.builtDataQuery, sourceConnection);
                    SqlDataReader sqlReader = sqlCommand.ExecuteReader();
                    // Every row is read. If the field map has no "isAvailable" entry, no row can
                    // change the result, which stays unknown error.
                    while (sqlReader.Read() == true)
                    {
                        if (dataExport.exportFieldMap.ContainsKey("isAvailable") == true) //Check if this query is an available query
                        {
                            if (sqlReader[dataExport.getDataMappingFieldAlias("isAvailable")] != DBNull.Value)
                            {
                                String isAvailable = sqlReader[dataExport.getDataMappingFieldAlias("isAvailable")].ToString().Trim();

                                if (isAvailable == "Y")
                                {
                                    adaptorStatus.resultStatus = WebResultConstants.RESULT_SUCCESS;
                                    adaptorStatus.message = "";
                                }
                            }
                        }
                    }
                }
                catch (Exception executeQueryException)
                {
                    adaptorStatus.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Adaptor Status", 4, executeQueryException.Message, DATA_SOURCE_INTERNAL_NAME);
                    adaptorStatus.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }
                //Close the connection
                sourceConnection.Close();
            }
            catch (Exception exception)
            {
                adaptorStatus.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Adaptor Status", 3, exception.Message, DATA_SOURCE_INTERNAL_NAME);
                adaptorStatus.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            return adaptorStatus;
        }

        /// <summary>
        /// Joins the keys with commas in dictionary enumeration order. Keys a, b and c give
        /// "a,b,c", and an empty dictionary gives an empty string.
        /// </summary>
        public static string generateColumnList(Dictionary<String, String[]> columnDictionary)
        {
            String columnList = "";
            String columnListDelimiter = "";

            foreach (KeyValuePair<string, string[]> columnName in columnDictionary)
            {
                columnList += (columnListDelimiter + columnName.Key);
                columnListDelimiter = ",";
            }
            return columnList;
        }

        // A missing value goes to a text column, or one whose type is not set, as an empty string.
        private static bool isDataMappingFieldAText(Dictionary<string, string[]> dataFieldMappings, string sourceFieldName)
        {
            // Throws KeyNotFoundException when sourceFieldName is not mapped. The caller checks
            // this before it gets here.
            string dbFieldType = dataFieldMappings[sourceFieldName][2];
            return dbFieldType == DB_FIELD_TYPE_NOT_SET || Array.IndexOf(new SqlDbType[] { SqlDbType.VarChar, SqlDbType.Text, SqlDbType.Char, SqlDbType.NVarChar, SqlDbType.NText }, DB_FIELD_TYPES[dbFieldType]) >= 0;
        }

        /// <summary>
        /// Returns true for Int, BigInt, TinyInt and SmallInt. Decimal counts only when
        /// checkIsInteger is false. Float, Money, unmapped fields and untyped fields give false.
        /// </summary>
        private static bool isDataMappingFieldANumber(Dictionary<string, string[]> dataFieldMappings, string sourceFieldName, bool checkIsInteger)
        {
            bool result = false;

            if (dataFieldMappings.ContainsKey(sourceFieldName) == true)
            {

                string dbFieldType = dataFieldMappings[sourceFieldName][2];

                if (dbFieldType != DB_FIELD_TYPE_NOT_SET)
                {
                    switch (DB_FIELD_TYPES[dbFieldType])
                    {
                        case SqlDbType.Int:
                            result = true;
                            break;
                        case SqlDbType.BigInt:
                            result = true;
                            break;
                        case SqlDbType.TinyInt:
                            result = true;
                            break;
                        case SqlDbType.SmallInt:
                            result = true;
                            break;
                        case SqlDbType.Decimal:
                            if (checkIsInteger == false)
                            {
                                result = true;
                            }
                            break;
                    }
                }
            }
            return result;
        }

    }
}
