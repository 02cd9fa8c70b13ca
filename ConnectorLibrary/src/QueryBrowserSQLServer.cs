using System.Data.SqlClient;

namespace ConnectorLibrary
{
    /// <summary>
    /// Window that runs an SQL query on a Microsoft SQL Server database and shows the rows it returns, or the error, so that
    /// the query of a data export or import can be tested. The query runs when the window opens and again on Run Query,
    /// with the password typed in.
    /// </summary>
    public class QueryBrowserSQLServer : QueryBrowserDataTable
    {
        private string dataSourceLocation = "";
        private string dataSourceName = "";
        private string dataSourceUserName = "";

        /// <summary>
        /// Creates the window for the server (location), database name and user, holding the query to test.
        /// </summary>
        public QueryBrowserSQLServer(string dataSourceLocation, string dataSourceName, string dataSourceUserName, string query)
            : base(SqlClientFactory.Instance, "Query Browser - SQL Server: " + dataSourceLocation + " " + dataSourceName, true, query)
        {
            this.dataSourceLocation = dataSourceLocation;
            this.dataSourceName = dataSourceName;
            this.dataSourceUserName = dataSourceUserName;
        }

        /// <summary>
        /// The connection string to the server and database, with the user and the password typed in.
        /// </summary>
        protected override string buildConnectionString()
        {
            SqlConnectionStringBuilder connectionString = new SqlConnectionStringBuilder();
            connectionString.DataSource = dataSourceLocation;
            connectionString.InitialCatalog = dataSourceName;
            connectionString.UserID = dataSourceUserName;
            connectionString.Password = txtDataSourcePassword.Text;
            return connectionString.ConnectionString;
        }
    }
}
