using System.Data.Odbc;

namespace ConnectorLibrary
{
    /// <summary>
    /// Window that runs an SQL query on an ODBC data source (DSN) and shows the rows it returns, or the error, so that
    /// the query of a data export or import can be tested. The query runs when the window opens and again on Run Query,
    /// with the password typed in.
    /// </summary>
    public class QueryBrowserODBC : QueryBrowserDataTable
    {
        private string dataSourceName = "";
        private string dataSourceUserName = "";

        /// <summary>
        /// Creates the window for the data source name and user, holding the query to test.
        /// </summary>
        public QueryBrowserODBC(string dataSourceName, string dataSourceUserName, string query)
            : base(OdbcFactory.Instance, "Query Browser - ODBC: " + dataSourceName, true, query)
        {
            this.dataSourceName = dataSourceName;
            this.dataSourceUserName = dataSourceUserName;
        }

        /// <summary>
        /// The connection string to the data source, with the user and the password typed in if there are any.
        /// </summary>
        protected override string buildConnectionString()
        {
            return "DSN=" + dataSourceName + (string.IsNullOrEmpty(dataSourceUserName) ? "" : ";UID=" + dataSourceUserName) + (string.IsNullOrEmpty(txtDataSourcePassword.Text) ? "" : ";PWD=" + txtDataSourcePassword.Text);
        }
    }
}
