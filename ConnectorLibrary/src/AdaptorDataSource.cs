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
                    adaptorDataSource = readTypeSettings(sqlCommand, "SELECT DataSourceLocation, DataSourceName, DataSourceUserName, DataSourceUserPassword, ConnectionTestingSQLQuery, WriteDataWithTransactions, WriteDataWithPreparedStatements FROM adaptor_data_source_mssql_server WHERE AdaptorDataSource_id = ?", reader =>
                    {
                        AdaptorDataSourceMSSQLServer mssqlDataSource = new AdaptorDataSourceMSSQLServer();
                        mssqlDataSource.dataSourceLocation = readText(reader, 0);
                        mssqlDataSource.dataSourceName = readText(reader, 1);
                        mssqlDataSource.dataSourceUserName = readText(reader, 2);
                        mssqlDataSource.dataSourceUserPassword = readText(reader, 3);
                        return readSQLSettings(reader, 4, mssqlDataSource);
                    });
                    break;

                case (int)DataSourceTypes.ODBC:
                    adaptorDataSource = readTypeSettings(sqlCommand, "SELECT DataSourceName, DataSourceUserName, DataSourceUserPassword, ConnectionTestingSQLQuery, WriteDataWithTransactions, WriteDataWithPreparedStatements FROM adaptor_data_source_odbc WHERE AdaptorDataSource_id = ?", reader =>
                    {
                        AdaptorDataSourceODBC odbcDataSource = new AdaptorDataSourceODBC();
                        odbcDataSource.dataSourceName = readText(reader, 0);
                        odbcDataSource.dataSourceUserName = readText(reader, 1);
                        odbcDataSource.dataSourceUserPassword = readText(reader, 2);
                        return readSQLSettings(reader, 3, odbcDataSource);
                    });
                    break;

                case (int)DataSourceTypes.HTTP_ESD:
                    adaptorDataSource = readTypeSettings(sqlCommand, "SELECT DataSourceHTTPProtocol, DataSourceAddress, DataSourceRequestHeaders, ConnectionTestingURL, ConnectionTimeoutSeconds FROM adaptor_data_source_http_esd WHERE AdaptorDataSource_id = ?",
                        reader => readHTTPSettings(reader, new AdaptorDataSourceESD()));
                    break;

                case (int)DataSourceTypes.CSV:
                    adaptorDataSource = readTypeSettings(sqlCommand, "SELECT FolderLocation, DataFieldDelimiter, DataRowDelimiter, DataFieldEnclosingCharacter, DataFieldEscapingCharacter FROM adaptor_data_source_csv WHERE AdaptorDataSource_id = ?", reader =>
                    {
                        AdaptorDataSourceCSV csvDataSource = new AdaptorDataSourceCSV();
                        csvDataSource.folderLocation = readText(reader, 0);
                        csvDataSource.dataFieldDelimiter = readText(reader, 1);
                        csvDataSource.dataRowDelimiter = readText(reader, 2);
                        csvDataSource.dataFieldEnclosingCharacter = readText(reader, 3);
                        csvDataSource.dataFieldEscapingCharacter = readText(reader, 4);
                        return csvDataSource;
                    });
                    break;

                case (int)DataSourceTypes.HTTP_WS_JSON:
                    adaptorDataSource = readTypeSettings(sqlCommand, "SELECT DataSourceHTTPProtocol, DataSourceAddress, DataSourceRequestHeaders, ConnectionTestingURL, ConnectionTimeoutSeconds, RecordsPerPageCount, DataSourceDataType, " +
                        "DataSourceURLLikeOperator, DataSourceURLWildcardOperator, DataSourceURLInListOperator, DataSourceURLClosingListOperator, DataSourceURLSeparatorListOperator, " +
                        "DataSourceURLOrderAscendingValue, DataSourceURLOrderDescendingValue, DataSourceURLDateFormat, DataSourceURLGreaterThanOperator, DataSourceURLGreaterThanEqualOperator, " +
                        "DataSourceURLLessThanOperator, DataSourceURLLessThanEqualOperator, DataSourceURLEqualOperator, DataSourceURLAndOperator, DataSourceURLValueEncloser, DataSourceURLValueEscaper, " +
                        "DataSourceFilterRecordsAfterRetrieval, DataFieldDelimiter, DataRowDelimiter, DataFieldEnclosingCharacter, DataFieldEscapingCharacter, DataRowFirstIsHeader " +
                        "FROM adaptor_data_source_http_json WHERE AdaptorDataSource_id = ?", reader =>
                    {
                        AdaptorDataSourceWSJSON jsonDataSource = readHTTPSettings(reader, new AdaptorDataSourceWSJSON());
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
                        return jsonDataSource;
                    });
                    break;

                case (int)DataSourceTypes.SQLITE3:
                    adaptorDataSource = readTypeSettings(sqlCommand, "SELECT DataSourceFilePath, ConnectionTestingSQLQuery, WriteDataWithTransactions, WriteDataWithPreparedStatements FROM adaptor_data_source_sqlite_db WHERE AdaptorDataSource_id = ?", reader =>
                    {
                        AdaptorDataSourceSQLiteDB sqliteDataSource = new AdaptorDataSourceSQLiteDB();
                        sqliteDataSource.dataSourceFilePath = readText(reader, 0);
                        return readSQLSettings(reader, 1, sqliteDataSource);
                    });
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
        /// Runs the query for the settings row of a data source's kind and reads the row, or gives null if there is none.
        /// </summary>
        private static AdaptorDataSource readTypeSettings(SQLiteCommand sqlCommand, string sqlSelect, Func<SQLiteDataReader, AdaptorDataSource> readSettings)
        {
            sqlCommand.CommandText = sqlSelect;
            using (SQLiteDataReader reader = sqlCommand.ExecuteReader())
            {
                return reader.Read() ? readSettings(reader) : null;
            }
        }

        /// <summary>
        /// Reads the settings every SQL database data source has from the columns ConnectionTestingSQLQuery, WriteDataWithTransactions
        /// and WriteDataWithPreparedStatements, from firstColumn on.
        /// </summary>
        private static T readSQLSettings<T>(SQLiteDataReader reader, int firstColumn, T sqlDataSource) where T : AdaptorDataSourceSQL
        {
            sqlDataSource.connectionTestingSQLQuery = readText(reader, firstColumn);
            sqlDataSource.writeDataWithTransactions = readBoolean(reader, firstColumn + 1);
            sqlDataSource.writeDataWithPreparedStatements = readBoolean(reader, firstColumn + 2);
            return sqlDataSource;
        }

        /// <summary>
        /// Reads the settings every web service data source has from its first columns: DataSourceHTTPProtocol, DataSourceAddress,
        /// DataSourceRequestHeaders, ConnectionTestingURL and ConnectionTimeoutSeconds.
        /// </summary>
        private static T readHTTPSettings<T>(SQLiteDataReader reader, T httpDataSource) where T : AdaptorDataSourceHTTP
        {
            httpDataSource.dataSourceHTTPProtocol = readText(reader, 0);
            httpDataSource.dataSourceAddress = readText(reader, 1);
            httpDataSource.dataSourceRequestHeaders = readText(reader, 2);
            httpDataSource.connectionTestingURL = readText(reader, 3);
            httpDataSource.connectionTimeoutSeconds = readInteger(reader, 4, httpDataSource.connectionTimeoutSeconds);
            return httpDataSource;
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
