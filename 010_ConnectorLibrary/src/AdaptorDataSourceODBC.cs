namespace ConnectorLibrary
{
    /// <summary>
    /// The settings of an ODBC data source (table adaptor_data_source_odbc).
    /// </summary>
    public class AdaptorDataSourceODBC : AdaptorDataSource
    {
        /// <summary>
        /// The ODBC data source name (DSN).
        /// </summary>
        public string dataSourceName = "";

        /// <summary>
        /// The user name to log in to the data source with.
        /// </summary>
        public string dataSourceUserName = "";

        /// <summary>
        /// The password to log in to the data source with.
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

        public AdaptorDataSourceODBC()
        {
            dataSourceTypeID = (int)DataSourceTypes.ODBC;
        }
    }
}
