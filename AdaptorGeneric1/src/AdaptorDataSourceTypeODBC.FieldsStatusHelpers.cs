/*
 * Provides ODBC helpers for an adaptor. A status check opens a DSN connection from the stored
 * credentials, runs the mapping's built query and reports success when a row's mapped isAvailable
 * value is "Y". Other helpers put mapped field values into an insert statement, either as typed
 * ODBC parameters chosen through the DB_FIELD_TYPES code table or as literals written over "@n "
 * placeholders. Field mappings are string arrays: index 1 holds the placeholder number, index 2
 * the type code or "-1", and index 3 the size. Fields are sorted by key before binding because
 * ODBC binds "?" markers by position.
 */
using System;
using System.Data.Odbc;
using ConnectorLibrary;
using System.Collections.Generic;

namespace AdaptorGeneric1
{
    public partial class AdaptorDataSourceTypeODBC
    {
        //------------------------------------------------------------------------
        // This Class handles a connection to an OBDC database
        //------------------------------------------------------------------------

        public static string DATA_SOURCE_INTERNAL_NAME = "ODBC";
        //ODBC Field types
     
        public static readonly Dictionary<string, OdbcType> DB_FIELD_TYPES = new Dictionary<string, OdbcType>
        {
            {"0", OdbcType.VarChar},
            {"1", OdbcType.Text},
            {"2", OdbcType.Char},
            {"3", OdbcType.Int},
            {"4", OdbcType.BigInt},
            {"5", OdbcType.TinyInt},
            {"6", OdbcType.SmallInt},
            {"7", OdbcType.Decimal},
            {"8", OdbcType.Double},
            {"9", OdbcType.Decimal},
            {"10", OdbcType.NVarChar},
            {"11", OdbcType.NText},
            {"12", OdbcType.Date},
            {"13", OdbcType.DateTime},
            {"14", OdbcType.SmallDateTime},
            {"15", OdbcType.Time},
            {"16", OdbcType.Timestamp},
            {"17", OdbcType.VarBinary}
        };

        /// <summary>
        /// Marks a mapping whose column type code is unset. Such fields are never looked up in
        /// DB_FIELD_TYPES, which has no "-1" key and would throw.
        /// </summary>
        public static readonly string DB_FIELD_TYPE_NOT_SET = "-1";

        public static DateTime epochDateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// The result starts as an unknown error and becomes success only when a row's isAvailable
        /// value reads "Y". Later rows never reset it, so one matching row is enough. An empty
        /// result set or a missing isAvailable mapping leaves the initial error.
        /// </summary>
        public static WebResult getAdaptorStatus(AdaptorGeneric1 adaptor, AdaptorDataMapping dataExport)
        {
            WebResult webResult = new WebResult(WebResultConstants.RESULT_ERROR_UNKNOWN, Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Adaptor Status", 5, "", DATA_SOURCE_INTERNAL_NAME));

            Dictionary<string, string> responseDictionary = new Dictionary<string, string>();

            try
            {
                // If the data source is not ODBC, this cast throws, and the outer catch reports an
                // incorrect configuration.
                AdaptorDataSourceODBC adaptorDataSource = (AdaptorDataSourceODBC)dataExport.adaptorDataSource;

                OdbcConnection conn = new OdbcConnection(getODBCConnectionString(adaptorDataSource.dataSourceName, adaptorDataSource.dataSourceUserName, adaptorDataSource.dataSourceUserPassword));

                OdbcCommand cmd = new OdbcCommand(dataExport.builtDataQuery, conn);

                conn.Open();
                // This inner try covers only running and reading the query, so failures there are
                // reported as data-source processing errors rather than configuration errors.
                // Because it swallows them, the Close below still runs.
                try
                {
                    OdbcDataReader reader = cmd.ExecuteReader();

                    while (reader.Read())
                    {
                        // The ContainsKey test guards the alias lookup. Rows where the column is
                        // DBNull are skipped.
                        if (dataExport.exportFieldMap.ContainsKey("isAvailable") && reader[dataExport.getDataMappingFieldAlias("isAvailable")] != DBNull.Value)
                        {
                            string isAvailable = reader[dataExport.getDataMappingFieldAlias("isAvailable")].ToString().Trim();

                            // The comparison is case-sensitive after trimming, so " Y " counts but
                            // "y" does not.
                            if (isAvailable == "Y")
                            {
                                webResult.resultStatus = WebResultConstants.RESULT_SUCCESS;
                                webResult.message = "";
                            }
                        }
                    }
                }
                catch (Exception excLoop)
                {
                    webResult.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Adaptor Status", 4, excLoop.Message, DATA_SOURCE_INTERNAL_NAME);
                    webResult.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                }
                conn.Close();
            }
            catch (Exception exc)
            {
                webResult.message = Adaptor.setDataExportMessage(adaptor.CONNECTOR_INTERNAL_NAME, adaptor.CONNECTOR_EXTERNAL_NAME, "Adaptor Status", 3, exc.Message, DATA_SOURCE_INTERNAL_NAME);
                webResult.resultStatus = WebResultConstants.RESULT_ERROR_CONNECTOR_INCORRECT_CONFIGURATION;
            }

            return webResult;
        }

        /// <summary>
        /// Joins the dictionary keys with bare commas in enumeration order and ignores the values.
        /// For example, keys id and name give "id,name", and an empty dictionary gives "".
        /// </summary>
        public static string generateColumnList(Dictionary<string, string[]> columnDictionary)
        {
            string columnList = "";
            string columnSeperator = "";
            foreach (KeyValuePair<string, string[]> columnItem in columnDictionary)
            {
                columnList += columnSeperator + columnItem.Key;
                columnSeperator = ",";
            }
            return columnList;
        }

        /// <summary>
        /// Parses index 1 of the mapping as an int, so a non-numeric value throws FormatException.
        /// For example, {"name": [.., "3", ..]} gives 3 for "name" and -1 for any absent field.
        /// </summary>
        private static int getFieldMappingPos(Dictionary<string, string[]> dataFieldMappings, string sourceFieldName)
        {
            //Check if field exisit
            if (dataFieldMappings.ContainsKey(sourceFieldName))
            {
                //Return the field position
                return Convert.ToInt32(dataFieldMappings[sourceFieldName][1]);
            }

            //Return -1 if not found
            return -1;
        }

        private static void setOrderedInsertPrepareStatementField(OdbcCommand OdbcCommand, Dictionary<string, string[]> dataFieldMappings, List<KeyValuePair<int, DataMappingImportField>> unorderedFieldMappings, bool writeDataWithPreparedStatements, ref string insertSqlQuery)
        {
            //Order the Key-Value pair
            unorderedFieldMappings.Sort(Compare);

            //Loop thur each field parameter in the order of it's index
            foreach (KeyValuePair<int, DataMappingImportField> dataMappingImportField_kvp in unorderedFieldMappings)
            {
                //Get the field value
                object destinationFieldValue = dataMappingImportField_kvp.Value.destinationFieldValue;

                //Get the source field
                string sourceFieldName = dataMappingImportField_kvp.Value.sourceFieldName;

                //Set value
                try
                {
                    if (dataFieldMappings.ContainsKey(sourceFieldName))
                    {
                        if (writeDataWithPreparedStatements)
                        {
                            //Check if DB field type has been set
                            if (dataFieldMappings[sourceFieldName][2] != DB_FIELD_TYPE_NOT_SET)
                            {
                                //Get the DB Field Type
                                OdbcType paramType = DB_FIELD_TYPES[dataFieldMappings[sourceFieldName][2]];

                                // Create an OdbcParameter with the parameter's name, ODBC Data Type,
                                // column length, parameter value, and whether is nullable.
                                //Get the DB field size
                                int paramSize = 30;
                                // These are the defaults for when the size string lacks a part.
                                // For Decimal or Double, "10.2" gives precision 10 and scale 2,
                                // while "10" keeps scale 4.
                                int paramDecimalTotal = 4;
                                if(paramType == OdbcType.Decimal || paramType == OdbcType.Double)
                                {
                                    string[] sizeArray = dataFieldMappings[sourceFieldName][3].ToString().Split('.');
                                    if (sizeArray.Length == 2)
                                    {
                                        paramSize = Convert.ToInt32(sizeArray[0]);
                                        paramDecimalTotal = Convert.ToInt32(sizeArray[1]);
                                    }
                                    else
                                    {
                                        paramSize = Convert.ToInt32(sizeArray[0]);
                                    }
                                }
                                else
                                {
                                    // Non-decimal types need a plain integer size, so "10.2" here
                                    // throws FormatException, which the catch below rethrows with
                                    // the field name.
                                    paramSize = Convert.ToInt32(dataFieldMappings[sourceFieldName][3]);
                                }
                                // A null value is bound as an empty string, not as DBNull.
                                OdbcCommand.Parameters.Add("?ID" + dataFieldMappings[sourceFieldName][1], paramType, paramSize).Value = destinationFieldValue == null ? "" : destinationFieldValue;
                                
                                //Check if numeric
                                if (paramType == OdbcType.Decimal || paramType == OdbcType.Double)
                                {
                                    // The byte casts keep only the low 8 bits in the default
                                    // unchecked context, so a size of 300 becomes 44.
                                    OdbcCommand.Parameters["?ID" + dataFieldMappings[sourceFieldName][1]].Precision = (byte)paramSize;
                                    OdbcCommand.Parameters["?ID" + dataFieldMappings[sourceFieldName][1]].Scale = (byte)paramDecimalTotal;
                                }

                                //Find the prepare statement field and replace
                                insertSqlQuery = insertSqlQuery.Replace("@" + dataFieldMappings[sourceFieldName][1] + " ", "?");
                            }
                            else
                            {
                                //DB Field type is no set, need to replace the prepared field with the actual field value instead
                                insertSqlQuery = insertSqlQuery.Replace("@" + dataFieldMappings[sourceFieldName][1] + " ", (destinationFieldValue == null ? "NULL" : "'" + destinationFieldValue.ToString().Replace("'", "''") + "'"));
                            }
                        }
                        else
                        {
                            //Find the prepare statement field and replace with the actual field value 
                            // Omit the quotes if this a numeric data type
                            string dataIdentifier = "'";
                            // Only int, long, decimal and float values go in unquoted. Values such
                            // as double, short or DateTime are quoted, so 5 gives 5 but 5.0 (a
                            // double) gives '5'. Single quotes are doubled, as in 'O''Brien'. A
                            // null becomes '' here, whereas the unset-type branch above writes
                            // NULL.
                            if (destinationFieldValue != null && (destinationFieldValue is int || destinationFieldValue is long || destinationFieldValue is decimal || destinationFieldValue is float))
                            {
                                dataIdentifier = "";
                            }
                            insertSqlQuery = insertSqlQuery.Replace("@" + dataFieldMappings[sourceFieldName][1] + " ", dataIdentifier + (destinationFieldValue == null ? "" : destinationFieldValue.ToString().Replace("'", "''")) + dataIdentifier);
                        }
                    }
                }
                catch (Exception exc)
                {
                    // The new exception carries only the original message and the field name, not
                    // the original exception type.
                    throw new Exception("Unable to set value for field: " + sourceFieldName + " in insert query. Error: " + exc.Message);
                }
            }
        }

        /// <summary>
        /// Returns true for the Int, BigInt, TinyInt and SmallInt codes in every case. Decimal and
        /// Double codes (7, 8 and 9) give true only when checkIsInteger is false. A missing field
        /// or the "-1" code gives false, and any other code not in DB_FIELD_TYPES throws
        /// KeyNotFoundException.
        /// </summary>
        private static bool isDataMappingFieldANumber(Dictionary<string, string[]> dataFieldMappings, string sourceFieldName, bool checkIsInteger)
        {
            bool isNumeric = false;

            //Check if field exisit
            if (dataFieldMappings.ContainsKey(sourceFieldName))
            {
                //Get the DB Field type
                string fieldTypeId = dataFieldMappings[sourceFieldName][2];

                //Check if DB field type has been set
                if (fieldTypeId != DB_FIELD_TYPE_NOT_SET)
                {
                    //Check if it is a number type
                    switch (DB_FIELD_TYPES[fieldTypeId])
                    {
                        case OdbcType.Int:
                            isNumeric = true;
                            break;

                        case OdbcType.BigInt:
                            isNumeric = true;
                            break;

                        case OdbcType.TinyInt:
                            isNumeric = true;
                            break;

                        case OdbcType.SmallInt:
                            isNumeric = true;
                            break;

                        case OdbcType.Decimal:
                            if (!checkIsInteger) { isNumeric = true; }
                            break;

                        case OdbcType.Double:
                            if (!checkIsInteger) { isNumeric = true; }
                            break;
                    }
                }
            }
            return isNumeric;
        }

        public static string getODBCConnectionString(string dataSourceName, string dataSourceUser, string dataSourcePassword)
        {
            // The values are joined as given, so a semicolon inside any of them would begin a new
            // keyword in the ODBC connection string.
            return "dsn=" + dataSourceName + ";UID=" + dataSourceUser + ";PWD=" + dataSourcePassword;
        }

        /// <summary>
        /// Orders the pairs by ascending integer key. List.Sort is not stable, so pairs with equal
        /// keys may come out in either order.
        /// </summary>
        private static int Compare(KeyValuePair<int, DataMappingImportField> a, KeyValuePair<int, DataMappingImportField> b)
        {
            return a.Key.CompareTo(b.Key);
        }
    }
}
