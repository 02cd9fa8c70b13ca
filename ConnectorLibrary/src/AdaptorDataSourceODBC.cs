namespace ConnectorLibrary
{
    /// <summary>
    /// The settings of an ODBC data source (table adaptor_data_source_odbc).
    /// </summary>
    public class AdaptorDataSourceODBC : AdaptorDataSourceSQL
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

        public AdaptorDataSourceODBC()
        {
            dataSourceTypeID = (int)DataSourceTypes.ODBC;
        }
    }
}
