namespace ConnectorLibrary
{
    /// <summary>
    /// The settings of a SQLite database data source (table adaptor_data_source_sqlite_db).
    /// </summary>
    public class AdaptorDataSourceSQLiteDB : AdaptorDataSourceSQL
    {
        /// <summary>
        /// The file path of the SQLite database.
        /// </summary>
        public string dataSourceFilePath = "";

        public AdaptorDataSourceSQLiteDB()
        {
            dataSourceTypeID = (int)DataSourceTypes.SQLITE3;
        }
    }
}
