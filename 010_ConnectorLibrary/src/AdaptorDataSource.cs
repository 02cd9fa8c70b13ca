using System;
using System.Collections.Generic;
using System.Data.SQLite;

namespace ConnectorLibrary
{
    /// <summary>
    /// A data source of an adaptor: where a Generic1 adaptor reads and writes its data. This holds
    /// the settings common to every kind of data source (table adaptor_data_source); each kind keeps
    /// its own settings in a subclass and its own table (adaptor_data_source_*).
    /// </summary>
    public class AdaptorDataSource
    {
        /// <summary>
        /// The kinds of data source, by their DataSourceType_id in the local database.
        /// </summary>
        public enum DataSourceTypes
        {
            MSSQLSERVER = 1,
            ODBC = 2,
            HTTP_ESD = 3,
            CSV = 4,
            HTTP_WS_JSON = 5,
            SQLITE3 = 6
        }

        /// <summary>
        /// The type ID of a web service (JSON, XML or CSV over HTTP, file or content) data source.
        /// </summary>
        public const int DATA_SOURCE_TYPE_WEB_SERVICE_JSON = (int)DataSourceTypes.HTTP_WS_JSON;

        /// <summary>
        /// The ID of the data source in the local database (AdaptorDataSource_id).
        /// </summary>
        public int adaptorDataSourceID = 0;

        /// <summary>
        /// The name people gave the data source (DataSourceName).
        /// </summary>
        public string dataSourceLabel = "";

        /// <summary>
        /// The kind of data source, one of DataSourceTypes (DataSourceType_id).
        /// </summary>
        public int dataSourceTypeID = 0;

        /// <summary>
        /// Loads one data source, with the settings of its kind, from the local database.
        /// </summary>
        /// <param name="databaseFile">The file path to the local connector database.</param>
        /// <param name="adaptorDataSourceID">The ID of the data source.</param>
        /// <returns>The data source as the subclass of its kind, or null if it is not found, its kind is unknown or it could not be read.</returns>
        public static AdaptorDataSource getAdaptorDataSource(string databaseFile, int adaptorDataSourceID)
        {
            List<AdaptorDataSource> adaptorDataSources;
            if (loadAdaptorDataSources(databaseFile, "AdaptorDataSource_id", adaptorDataSourceID, out adaptorDataSources).result && adaptorDataSources.Count == 1)
            {
                return adaptorDataSources[0];
            }
            return null;
        }

        /// <summary>
        /// Loads all data sources of a connector adaptor, each with the settings of its kind, from the local database.
        /// Data sources of an unknown kind, or without a settings row for their kind, are left out.
        /// </summary>
        /// <param name="databaseFile">The file path to the local connector database.</param>
        /// <param name="connectorAdaptorID">The ID of the connector adaptor.</param>
        /// <param name="adaptorDataSources">The data sources found, ordered by their ID.</param>
        /// <returns>The result of reading the local database.</returns>
        public static dbResult getAdaptorDataSources(string databaseFile, int connectorAdaptorID, out List<AdaptorDataSource> adaptorDataSources)
        {
            return loadAdaptorDataSources(databaseFile, "ConnectorAdaptor_id", connectorAdaptorID, out adaptorDataSources);
        }

        /// <summary>
        /// Reads the data sources whose column keyColumn equals keyValue, then the settings of each from the table of its kind.
        /// </summary>
        private static dbResult loadAdaptorDataSources(string databaseFile, string keyColumn, int keyValue, out List<AdaptorDataSource> adaptorDataSources)
        {
            adaptorDataSources = new List<AdaptorDataSource>();
            dbResult result;

            try
            {
                SQLiteConnection databaseConnection = new SQLiteConnection("Data Source=" + databaseFile);
                databaseConnection.Open();
                try
                {
                    SQLiteCommand sqlCommand = new SQLiteCommand(databaseConnection);
                    // keyColumn is one of two fixed column names, never user data.
                    sqlCommand.CommandText = "SELECT AdaptorDataSource_id, DataSourceName, DataSourceType_id FROM adaptor_data_source WHERE " + keyColumn + " = ? ORDER BY AdaptorDataSource_id";
                    sqlCommand.Parameters.AddWithValue("@param1", keyValue);

                    List<AdaptorDataSource> baseRecords = new List<AdaptorDataSource>();
                    using (SQLiteDataReader reader = sqlCommand.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            AdaptorDataSource baseRecord = new AdaptorDataSource();
                            baseRecord.adaptorDataSourceID = Convert.ToInt32(reader[0]);
                            baseRecord.dataSourceLabel = reader.IsDBNull(1) ? "" : reader[1].ToString();
                            baseRecord.dataSourceTypeID = reader.IsDBNull(2) ? 0 : Convert.ToInt32(reader[2]);
                            baseRecords.Add(baseRecord);
                        }
                    }

                    foreach (AdaptorDataSource baseRecord in baseRecords)
                    {
                        AdaptorDataSource adaptorDataSource = loadDataSourceTypeSettings(sqlCommand, baseRecord);
                        if (adaptorDataSource != null)
                        {
                            adaptorDataSources.Add(adaptorDataSource);
                        }
                    }

                    result = new dbResult(true, null, adaptorDataSources.Count, "The adaptor data sources have been read from the local connector database.");
                }
                finally
                {
                    databaseConnection.Close();
                }
            }
            catch (Exception ex)
            {
                adaptorDataSources = new List<AdaptorDataSource>();
                result = new dbResult(false, null, 0, "Unable to read the adaptor data sources from the local connector database. Error: " + ex.Message);
            }

            return result;
        }

        /// <summary>
        /// Reads the settings row of the data source's kind and returns the subclass for that kind holding them, or null
        /// if the kind is unknown or has no settings row.
        /// </summary>
        private static AdaptorDataSource loadDataSourceTypeSettings(SQLiteCommand sqlCommand, AdaptorDataSource baseRecord)
        {
            AdaptorDataSource adaptorDataSource = null;
            sqlCommand.Parameters.Clear();
            sqlCommand.Parameters.AddWithValue("@param1", baseRecord.adaptorDataSourceID);

            switch (baseRecord.dataSourceTypeID)
            {
                case (int)DataSourceTypes.MSSQLSERVER:
                    sqlCommand.CommandText = "SELECT DataSourceLocation, DataSourceName, DataSourceUserName, DataSourceUserPassword, ConnectionTestingSQLQuery, WriteDataWithTransactions, WriteDataWithPreparedStatements FROM adaptor_data_source_mssql_server WHERE AdaptorDataSource_id = ?";
                    using (SQLiteDataReader reader = sqlCommand.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            AdaptorDataSourceMSSQLServer mssqlDataSource = new AdaptorDataSourceMSSQLServer();
                            mssqlDataSource.dataSourceLocation = readText(reader, 0);
                            mssqlDataSource.dataSourceName = readText(reader, 1);
                            mssqlDataSource.dataSourceUserName = readText(reader, 2);
                            mssqlDataSource.dataSourceUserPassword = readText(reader, 3);
                            mssqlDataSource.connectionTestingSQLQuery = readText(reader, 4);
                            mssqlDataSource.writeDataWithTransactions = readBoolean(reader, 5);
                            mssqlDataSource.writeDataWithPreparedStatements = readBoolean(reader, 6);
                            adaptorDataSource = mssqlDataSource;
                        }
                    }
                    break;

                case (int)DataSourceTypes.ODBC:
                    sqlCommand.CommandText = "SELECT DataSourceName, DataSourceUserName, DataSourceUserPassword, ConnectionTestingSQLQuery, WriteDataWithTransactions, WriteDataWithPreparedStatements FROM adaptor_data_source_odbc WHERE AdaptorDataSource_id = ?";
                    using (SQLiteDataReader reader = sqlCommand.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            AdaptorDataSourceODBC odbcDataSource = new AdaptorDataSourceODBC();
                            odbcDataSource.dataSourceName = readText(reader, 0);
                            odbcDataSource.dataSourceUserName = readText(reader, 1);
                            odbcDataSource.dataSourceUserPassword = readText(reader, 2);
                            odbcDataSource.connectionTestingSQLQuery = readText(reader, 3);
                            odbcDataSource.writeDataWithTransactions = readBoolean(reader, 4);
                            odbcDataSource.writeDataWithPreparedStatements = readBoolean(reader, 5);
                            adaptorDataSource = odbcDataSource;
                        }
                    }
                    break;

                case (int)DataSourceTypes.HTTP_ESD:
                    sqlCommand.CommandText = "SELECT DataSourceHTTPProtocol, DataSourceAddress, DataSourceRequestHeaders, ConnectionTestingURL, ConnectionTimeoutSeconds FROM adaptor_data_source_http_esd WHERE AdaptorDataSource_id = ?";
                    using (SQLiteDataReader reader = sqlCommand.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            AdaptorDataSourceESD esdDataSource = new AdaptorDataSourceESD();
                            esdDataSource.dataSourceHTTPProtocol = readText(reader, 0);
                            esdDataSource.dataSourceAddress = readText(reader, 1);
                            esdDataSource.dataSourceRequestHeaders = readText(reader, 2);
                            esdDataSource.connectionTestingURL = readText(reader, 3);
                            esdDataSource.connectionTimeoutSeconds = readInteger(reader, 4, esdDataSource.connectionTimeoutSeconds);
                            adaptorDataSource = esdDataSource;
                        }
                    }
                    break;

                case (int)DataSourceTypes.CSV:
                    sqlCommand.CommandText = "SELECT FolderLocation, DataFieldDelimiter, DataRowDelimiter, DataFieldEnclosingCharacter, DataFieldEscapingCharacter FROM adaptor_data_source_csv WHERE AdaptorDataSource_id = ?";
                    using (SQLiteDataReader reader = sqlCommand.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            AdaptorDataSourceCSV csvDataSource = new AdaptorDataSourceCSV();
                            csvDataSource.folderLocation = readText(reader, 0);
                            csvDataSource.dataFieldDelimiter = readText(reader, 1);
                            csvDataSource.dataRowDelimiter = readText(reader, 2);
                            csvDataSource.dataFieldEnclosingCharacter = readText(reader, 3);
                            csvDataSource.dataFieldEscapingCharacter = readText(reader, 4);
                            adaptorDataSource = csvDataSource;
                        }
                    }
                    break;

                case (int)DataSourceTypes.HTTP_WS_JSON:
                    sqlCommand.CommandText = "SELECT DataSourceHTTPProtocol, DataSourceAddress, DataSourceRequestHeaders, ConnectionTestingURL, ConnectionTimeoutSeconds, RecordsPerPageCount, DataSourceDataType, " +
                        "DataSourceURLLikeOperator, DataSourceURLWildcardOperator, DataSourceURLInListOperator, DataSourceURLClosingListOperator, DataSourceURLSeparatorListOperator, " +
                        "DataSourceURLOrderAscendingValue, DataSourceURLOrderDescendingValue, DataSourceURLDateFormat, DataSourceURLGreaterThanOperator, DataSourceURLGreaterThanEqualOperator, " +
                        "DataSourceURLLessThanOperator, DataSourceURLLessThanEqualOperator, DataSourceURLEqualOperator, DataSourceURLAndOperator, DataSourceURLValueEncloser, DataSourceURLValueEscaper, " +
                        "DataSourceFilterRecordsAfterRetrieval, DataFieldDelimiter, DataRowDelimiter, DataFieldEnclosingCharacter, DataFieldEscapingCharacter, DataRowFirstIsHeader " +
                        "FROM adaptor_data_source_http_json WHERE AdaptorDataSource_id = ?";
                    using (SQLiteDataReader reader = sqlCommand.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            AdaptorDataSourceWSJSON jsonDataSource = new AdaptorDataSourceWSJSON();
                            jsonDataSource.dataSourceHTTPProtocol = readText(reader, 0);
                            jsonDataSource.dataSourceAddress = readText(reader, 1);
                            jsonDataSource.dataSourceRequestHeaders = readText(reader, 2);
                            jsonDataSource.connectionTestingURL = readText(reader, 3);
                            jsonDataSource.connectionTimeoutSeconds = readInteger(reader, 4, jsonDataSource.connectionTimeoutSeconds);
                            jsonDataSource.recordsPerPageCount = readInteger(reader, 5, jsonDataSource.recordsPerPageCount);
                            jsonDataSource.dataSourceDataType = readText(reader, 6);
                            jsonDataSource.dataSourceURLLikeOperator = readText(reader, 7);
                            jsonDataSource.dataSourceURLWildcardOperator = readText(reader, 8);
                            jsonDataSource.dataSourceURLInListOperator = readText(reader, 9);
                            jsonDataSource.dataSourceURLClosingListOperator = readText(reader, 10);
                            jsonDataSource.dataSourceURLSeparatorListOperator = readText(reader, 11);
                            jsonDataSource.dataSourceURLOrderAscendingValue = readText(reader, 12);
                            jsonDataSource.dataSourceURLOrderDescendingValue = readText(reader, 13);
                            jsonDataSource.dataSourceURLDateFormat = readText(reader, 14);
                            jsonDataSource.dataSourceURLGreaterThanOperator = readText(reader, 15);
                            jsonDataSource.dataSourceURLGreaterThanEqualOperator = readText(reader, 16);
                            jsonDataSource.dataSourceURLLessThanOperator = readText(reader, 17);
                            jsonDataSource.dataSourceURLLessThanEqualOperator = readText(reader, 18);
                            jsonDataSource.dataSourceURLEqualOperator = readText(reader, 19);
                            jsonDataSource.dataSourceURLAndOperator = readText(reader, 20);
                            jsonDataSource.dataSourceURLValueEncloser = readText(reader, 21);
                            jsonDataSource.dataSourceURLValueEscaper = readText(reader, 22);
                            jsonDataSource.dataSourceFilterRecordsAfterRetrieval = readText(reader, 23);
                            jsonDataSource.dataFieldDelimiter = readText(reader, 24);
                            jsonDataSource.dataRowDelimiter = readText(reader, 25);
                            jsonDataSource.dataFieldEnclosingCharacter = readText(reader, 26);
                            jsonDataSource.dataFieldEscapingCharacter = readText(reader, 27);
                            jsonDataSource.dataRowFirstIsHeader = readText(reader, 28);
                            adaptorDataSource = jsonDataSource;
                        }
                    }
                    break;

                case (int)DataSourceTypes.SQLITE3:
                    sqlCommand.CommandText = "SELECT DataSourceFilePath, ConnectionTestingSQLQuery, WriteDataWithTransactions, WriteDataWithPreparedStatements FROM adaptor_data_source_sqlite_db WHERE AdaptorDataSource_id = ?";
                    using (SQLiteDataReader reader = sqlCommand.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            AdaptorDataSourceSQLiteDB sqliteDataSource = new AdaptorDataSourceSQLiteDB();
                            sqliteDataSource.dataSourceFilePath = readText(reader, 0);
                            sqliteDataSource.connectionTestingSQLQuery = readText(reader, 1);
                            sqliteDataSource.writeDataWithTransactions = readBoolean(reader, 2);
                            sqliteDataSource.writeDataWithPreparedStatements = readBoolean(reader, 3);
                            adaptorDataSource = sqliteDataSource;
                        }
                    }
                    break;
            }

            if (adaptorDataSource != null)
            {
                adaptorDataSource.adaptorDataSourceID = baseRecord.adaptorDataSourceID;
                adaptorDataSource.dataSourceLabel = baseRecord.dataSourceLabel;
                adaptorDataSource.dataSourceTypeID = baseRecord.dataSourceTypeID;
            }

            return adaptorDataSource;
        }

        /// <summary>
        /// Reads a text column, giving "" for NULL.
        /// </summary>
        private static string readText(SQLiteDataReader reader, int column)
        {
            return reader.IsDBNull(column) ? "" : reader[column].ToString();
        }

        /// <summary>
        /// Reads a whole number column, giving defaultValue for NULL or text that is not a number.
        /// </summary>
        private static int readInteger(SQLiteDataReader reader, int column, int defaultValue)
        {
            int value;
            if (!reader.IsDBNull(column) && int.TryParse(reader[column].ToString(), out value))
            {
                return value;
            }
            return defaultValue;
        }

        /// <summary>
        /// Reads a yes/no column. Booleans written through SQLite parameters are stored as 1 or 0; "Y" and "true" are read as yes too.
        /// </summary>
        private static bool readBoolean(SQLiteDataReader reader, int column)
        {
            if (reader.IsDBNull(column))
            {
                return false;
            }
            string value = reader[column].ToString().Trim();
            return value == "1" || value.Equals("Y", StringComparison.OrdinalIgnoreCase) || value.Equals("true", StringComparison.OrdinalIgnoreCase);
        }
    }
}
