using System.Data;

namespace ConnectorLibrary
{
    /// <summary>
    /// The outcome of a statement run against a local SQLite database by LocalDatabaseConnector:
    /// whether it ran, the rows it returned, the rows it changed and the error message when it failed.
    /// </summary>
    public class dbResult
    {
        /// <summary>
        /// True when the statement ran without an error.
        /// </summary>
        public bool result = false;

        /// <summary>
        /// The rows a query returned. A failed query leaves an empty table; statements that return no
        /// rows may leave it null.
        /// </summary>
        public DataTable resultSet = new DataTable();

        /// <summary>
        /// The number of rows a non-query statement inserted, updated or deleted.
        /// </summary>
        public int rowsAffected = 0;

        /// <summary>
        /// The error message when the statement failed, otherwise empty.
        /// </summary>
        public string message = "";

        public dbResult()
        {
        }

        public dbResult(bool result, DataTable resultSet, int rowsAffected, string message)
        {
            this.result = result;
            this.resultSet = resultSet;
            this.rowsAffected = rowsAffected;
            this.message = message;
        }
    }
}
