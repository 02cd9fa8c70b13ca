using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;

namespace ConnectorLibrary
{
    /// <summary>
    /// Runs SQL against the connector's local SQLite database files (the connector database, the
    /// adaptor cache databases) and knows where those files live. Every call opens its own
    /// connection and closes it again, so calls from several threads do not share state.
    /// </summary>
    public static class LocalDatabaseConnector
    {
        /// <summary>
        /// The folder of the connector's database, ending with a directory separator. It sits under
        /// the machine-wide application data folder so that the service and the settings windows of
        /// every user share one database.
        /// </summary>
        public static string LOCALDBFOLDERPATH = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "AccountingConnector") + Path.DirectorySeparatorChar;

        /// <summary>
        /// The file name of the connector's database inside LOCALDBFOLDERPATH.
        /// </summary>
        public static string LOCALDBFILENAME = "connector.db";

        /// <summary>
        /// The file name of the schema that createDatabaseIfMissing builds a new database from. The
        /// file is copied next to the program's assemblies.
        /// </summary>
        public const string LOCALDBSCHEMAFILENAME = "connector_schema.sql";

        /// <summary>
        /// The suffix of an adaptor cache database. A cache file is named
        /// "{connectorAdaptorID}-{ecommerceSystemID}" followed by this suffix.
        /// </summary>
        public static string LOCALDBADAPTORCACHESUFFIXNAME = "-cache.db";

        /// <summary>
        /// The file name of the empty adaptor cache database that new cache files are copied from.
        /// </summary>
        public static string LOCALDBADAPTORCACHETEMPLATEFILENAME = "adaptor_cache_template.db";

        /// <summary>
        /// The folder of the adaptor cache databases, ending with a directory separator.
        /// </summary>
        public static string LOCALDBADAPTORCACHEFOLDERPATH
        {
            get { return LOCALDBFOLDERPATH + "adaptor_cache" + Path.DirectorySeparatorChar; }
        }

        /// <summary>
        /// The folder of the adaptor cache template, ending with a directory separator.
        /// </summary>
        public static string LOCALDBADAPTORCACHETEMPLATEFOLDERPATH
        {
            get { return LOCALDBFOLDERPATH; }
        }

        /// <summary>
        /// Runs a query on the given database file and returns its rows in resultSet. Values of the
        /// optional parameters are bound to the named parameters ("@name") in the query.
        /// </summary>
        public static dbResult executeQuery(string sqlQuery, string databaseFile, Dictionary<string, object> parameters = null)
        {
            dbResult queryResult = executeCommand(sqlQuery, databaseFile, parameters, (command, result) =>
            {
                using (SQLiteDataAdapter dataAdapter = new SQLiteDataAdapter(command))
                {
                    DataTable resultSet = new DataTable();
                    dataAdapter.Fill(resultSet);
                    result.resultSet = resultSet;
                }
            });
            if (!queryResult.result)
            {
                queryResult.resultSet = new DataTable();
            }
            return queryResult;
        }

        /// <summary>
        /// Runs an insert, update, delete or other statement on the given database file and returns
        /// the number of rows it changed in rowsAffected.
        /// </summary>
        public static dbResult executeNonQuery(string sqlQuery, string databaseFile, Dictionary<string, object> parameters = null)
        {
            return executeCommand(sqlQuery, databaseFile, parameters, (command, result) => result.rowsAffected = command.ExecuteNonQuery());
        }

        /// <summary>
        /// Opens the given database file, binds the parameters to the statement and runs it, putting what it gives into the
        /// result. On an error the result is false with the error's message.
        /// </summary>
        private static dbResult executeCommand(string sqlQuery, string databaseFile, Dictionary<string, object> parameters, Action<SQLiteCommand, dbResult> runCommand)
        {
            dbResult queryResult = new dbResult();
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(getConnectionString(databaseFile)))
                {
                    connection.Open();
                    using (SQLiteCommand command = new SQLiteCommand(sqlQuery, connection))
                    {
                        setParameters(command, parameters);
                        runCommand(command, queryResult);
                        queryResult.result = true;
                    }
                }
            }
            catch (Exception e)
            {
                queryResult.result = false;
                queryResult.message = e.Message;
            }
            return queryResult;
        }

        /// <summary>
        /// Creates the connector database from the schema file when the database file does not exist:
        /// the tables, the connector properties (row 1) and one connector type per adaptor. It also
        /// creates the adaptor cache folder and the cache template when they are missing. Returns true
        /// when the database exists afterwards.
        /// </summary>
        public static bool createDatabaseIfMissing(string databaseFile)
        {
            createAdaptorCacheTemplateIfMissing();

            if (File.Exists(databaseFile))
            {
                return true;
            }

            bool created = false;
            try
            {
                string databaseFolder = Path.GetDirectoryName(Path.GetFullPath(databaseFile));
                if (!String.IsNullOrEmpty(databaseFolder))
                {
                    Directory.CreateDirectory(databaseFolder);
                }

                string schemaSQL = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, LOCALDBSCHEMAFILENAME));

                using (SQLiteConnection connection = new SQLiteConnection(new SQLiteConnectionStringBuilder { DataSource = databaseFile }.ToString()))
                {
                    connection.Open();
                    using (SQLiteTransaction transaction = connection.BeginTransaction())
                    {
                        using (SQLiteCommand command = new SQLiteCommand(schemaSQL, connection, transaction))
                        {
                            command.ExecuteNonQuery();
                        }

                        using (SQLiteCommand command = new SQLiteCommand("INSERT INTO connector_properties (ConnectorProperties_id, ConnectorVersion, NetworkHost, NetworkPort, SavedLogMessageTypes, BoardcastLogMessageTypes) VALUES (1, @connectorVersion, @networkHost, @networkPort, @savedLogMessageTypes, @boardcastLogMessageTypes)", connection, transaction))
                        {
                            command.Parameters.AddWithValue("@connectorVersion", ConnectorHostConfig.HOST_VERSION);
                            command.Parameters.AddWithValue("@networkHost", "localhost");
                            command.Parameters.AddWithValue("@networkPort", "8080");
                            command.Parameters.AddWithValue("@savedLogMessageTypes", MessageLogEvent.DEFAULT_SAVED_LOG_MESSAGE_TYPES);
                            command.Parameters.AddWithValue("@boardcastLogMessageTypes", MessageLogEvent.DEFAULT_BOARDCAST_LOG_MESSAGE_TYPES);
                            command.ExecuteNonQuery();
                        }

                        // One connector type per adaptor DLL: the host loads the class named here
                        // from the DLL next to its own assemblies.
                        Dictionary<int, string> connectorTypes = new Dictionary<int, string>
                        {
                            {ConnectorHostConfig.CONNECTOR_TYPE_SAPB185, "AdaptorSAPB185"},
                            {ConnectorHostConfig.CONNECTOR_TYPE_ATTACHE7, "AdaptorAttache7"},
                            {ConnectorHostConfig.CONNECTOR_TYPE_MYOBRM12, "AdaptorMYOBRM12"},
                            {ConnectorHostConfig.CONNECTOR_TYPE_MYOBPREM185, "AdaptorMYOBPrem195"},
                            {ConnectorHostConfig.CONNECTOR_TYPE_ELLANOR29, "AdaptorEllanor29"},
                            {ConnectorHostConfig.CONNECTOR_TYPE_MYOBEXO86, "AdaptorMYOBEXO86"},
                            {ConnectorHostConfig.CONNECTOR_TYPE_WELBEDEXWMS9, "AdaptorWelbedexWMS9"},
                            {ConnectorHostConfig.CONNECTOR_TYPE_GENERIC1, "AdaptorGeneric1"},
                            {ConnectorHostConfig.CONNECTOR_TYPE_MYOBACCOUNTRIGHT2016, "AdaptorMYOBAccountRight2016"}
                        };
                        using (SQLiteCommand command = new SQLiteCommand("INSERT INTO connector_type (ConnectorType_id, ClassName, DLLName) VALUES (@connectorTypeID, @className, @dllName)", connection, transaction))
                        {
                            foreach (KeyValuePair<int, string> connectorType in connectorTypes)
                            {
                                command.Parameters.Clear();
                                command.Parameters.AddWithValue("@connectorTypeID", connectorType.Key);
                                command.Parameters.AddWithValue("@className", connectorType.Value + "." + connectorType.Value);
                                command.Parameters.AddWithValue("@dllName", connectorType.Value + ".dll");
                                command.ExecuteNonQuery();
                            }
                        }

                        transaction.Commit();
                        created = true;
                    }
                }
            }
            catch (Exception e)
            {
                MessageLogEvent.addMessage("Accounting Connector", "Unable to create the connector's database.", "Database file: " + databaseFile + " Error: " + e.Message, MessageLogEvent.ERROR_SEVERE);
            }

            // A half-built file would be taken for a working database on the next start.
            if (!created && File.Exists(databaseFile))
            {
                try
                {
                    SQLiteConnection.ClearAllPools();
                    File.Delete(databaseFile);
                }
                catch (Exception)
                {
                }
            }

            return created;
        }

        /// <summary>
        /// Creates the adaptor cache folder and the empty cache database that AdaptorESDCacher copies
        /// for each adaptor and ecommerce system, when they are missing. The template holds the cache
        /// tables and one not-clean document cache row per cached document type.
        /// </summary>
        private static void createAdaptorCacheTemplateIfMissing()
        {
            string templateFile = LOCALDBADAPTORCACHETEMPLATEFOLDERPATH + LOCALDBADAPTORCACHETEMPLATEFILENAME;
            try
            {
                Directory.CreateDirectory(LOCALDBADAPTORCACHEFOLDERPATH);
                Directory.CreateDirectory(LOCALDBADAPTORCACHETEMPLATEFOLDERPATH);
                if (File.Exists(templateFile))
                {
                    return;
                }

                // Built under a temporary name and moved into place, so a failed build never
                // leaves a template behind.
                string buildFile = templateFile + ".tmp";
                if (File.Exists(buildFile))
                {
                    File.Delete(buildFile);
                }
                using (SQLiteConnection connection = new SQLiteConnection(new SQLiteConnectionStringBuilder { DataSource = buildFile }.ToString()))
                {
                    connection.Open();
                    using (SQLiteTransaction transaction = connection.BeginTransaction())
                    {
                        foreach (string tableDefinition in AdaptorCacheDBDefinitions.TABLE_DEFINITIONS)
                        {
                            using (SQLiteCommand command = new SQLiteCommand(tableDefinition, connection, transaction))
                            {
                                command.ExecuteNonQuery();
                            }
                        }
                        using (SQLiteCommand command = new SQLiteCommand("INSERT INTO " + AdaptorCacheDBDefinitions.TABLE_ES_DOCUMENT_CACHE + " (" + AdaptorCacheDBDefinitions.FIELD_ESDOCUMENT_TYPE_ID + ", " + AdaptorCacheDBDefinitions.FIELD_IS_CLEAN + ") VALUES (@esDocumentTypeID, @isClean)", connection, transaction))
                        {
                            foreach (int esDocumentTypeID in AdaptorCacheDBDefinitions.CACHED_ESDOCUMENT_TYPE_IDS)
                            {
                                command.Parameters.Clear();
                                command.Parameters.AddWithValue("@esDocumentTypeID", esDocumentTypeID);
                                command.Parameters.AddWithValue("@isClean", AdaptorCacheDBDefinitions.FIELDVALUE_N);
                                command.ExecuteNonQuery();
                            }
                        }
                        transaction.Commit();
                    }
                }
                SQLiteConnection.ClearAllPools();
                File.Move(buildFile, templateFile);
            }
            catch (Exception e)
            {
                MessageLogEvent.addMessage("Accounting Connector", "Unable to create the adaptor cache database template.", "Template file: " + templateFile + " Error: " + e.Message, MessageLogEvent.ERROR);
            }
        }

        /// <summary>
        /// The connection string of an existing database file. A missing file is an error rather
        /// than a new empty database.
        /// </summary>
        private static string getConnectionString(string databaseFile)
        {
            SQLiteConnectionStringBuilder connectionString = new SQLiteConnectionStringBuilder();
            connectionString.DataSource = databaseFile;
            connectionString.FailIfMissing = true;
            return connectionString.ToString();
        }

        /// <summary>
        /// Binds each named value to the command; a null value is bound as a database NULL.
        /// </summary>
        private static void setParameters(SQLiteCommand command, Dictionary<string, object> parameters)
        {
            if (parameters != null)
            {
                foreach (KeyValuePair<string, object> parameter in parameters)
                {
                    command.Parameters.AddWithValue(parameter.Key, parameter.Value ?? DBNull.Value);
                }
            }
        }
    }
}
