using System.Data.SQLite;

namespace ConnectorLibrary
{
    /// <summary>
    /// Window that runs an SQL query on an SQLite database file and shows the rows it returns, or the error, so that
    /// the query of a data export or import can be tested. The query runs when the window opens and again on Run Query.
    /// </summary>
    public class QueryBrowserSQLiteDB : QueryBrowserDataTable
    {
        private string dataSourceFilePath = "";

        /// <summary>
        /// Creates the window for the database file, holding the query to test.
        /// </summary>
        public QueryBrowserSQLiteDB(string dataSourceFilePath, string query)
            : base(SQLiteFactory.Instance, "Query Browser - SQLite: " + dataSourceFilePath, false, query)
        {
            this.dataSourceFilePath = dataSourceFilePath;
        }

        /// <summary>
        /// The connection string to the database file, opened read only.
        /// </summary>
        protected override string buildConnectionString()
        {
            return "Data Source=" + dataSourceFilePath + ";Read Only=True";
        }
    }
}
