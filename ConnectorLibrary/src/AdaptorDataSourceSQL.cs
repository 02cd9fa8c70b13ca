namespace ConnectorLibrary
{
    /// <summary>
    /// The settings common to the data sources that are SQL databases: Microsoft SQL Server, ODBC and SQLite.
    /// </summary>
    public abstract class AdaptorDataSourceSQL : AdaptorDataSource
    {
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
    }
}
