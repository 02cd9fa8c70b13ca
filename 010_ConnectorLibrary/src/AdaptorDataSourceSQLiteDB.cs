namespace ConnectorLibrary
{
    /// <summary>
    /// The settings of a SQLite database data source (table adaptor_data_source_sqlite_db).
    /// </summary>
    public class AdaptorDataSourceSQLiteDB : AdaptorDataSource
    {
        /// <summary>
        /// The file path of the SQLite database.
        /// </summary>
        public string dataSourceFilePath = "";

        /// <summary>
        /// The SQL query run to test the connection.
        /// </summary>
        public string connectionTestingSQLQuery = "";

        /// <summary>
        /// States whether data is written inside transactions.
        /// </summary>
        public bool writeDataWithTransactions = false;

        /// <summary>
        /// States whether data is written with prepared statements.
        /// </summary>
        public bool writeDataWithPreparedStatements = false;

        public AdaptorDataSourceSQLiteDB()
        {
            dataSourceTypeID = (int)DataSourceTypes.SQLITE3;
        }
    }
}
