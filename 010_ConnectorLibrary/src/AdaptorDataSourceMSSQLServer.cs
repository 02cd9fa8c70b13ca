namespace ConnectorLibrary
{
    /// <summary>
    /// The settings of a Microsoft SQL Server data source (table adaptor_data_source_mssql_server).
    /// </summary>
    public class AdaptorDataSourceMSSQLServer : AdaptorDataSource
    {
        /// <summary>
        /// The server (host and instance) of the database.
        /// </summary>
        public string dataSourceLocation = "";

        /// <summary>
        /// The name of the database.
        /// </summary>
        public string dataSourceName = "";

        /// <summary>
        /// The user name to log in to the database with.
        /// </summary>
        public string dataSourceUserName = "";

        /// <summary>
        /// The password to log in to the database with.
        /// </summary>
        public string dataSourceUserPassword = "";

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

        public AdaptorDataSourceMSSQLServer()
        {
            dataSourceTypeID = (int)DataSourceTypes.MSSQLSERVER;
        }
    }
}
