namespace ConnectorLibrary
{
    public class AdaptorDataSourceSQLiteDB : AdaptorDataSource
    {
    }
}
