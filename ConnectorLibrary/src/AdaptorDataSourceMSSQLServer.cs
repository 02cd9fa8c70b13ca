namespace ConnectorLibrary
{
    /// <summary>
    /// The settings of a Microsoft SQL Server data source (table adaptor_data_source_mssql_server).
    /// </summary>
    public class AdaptorDataSourceMSSQLServer : AdaptorDataSourceSQL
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

        public AdaptorDataSourceMSSQLServer()
        {
            dataSourceTypeID = (int)DataSourceTypes.MSSQLSERVER;
        }
    }
}
