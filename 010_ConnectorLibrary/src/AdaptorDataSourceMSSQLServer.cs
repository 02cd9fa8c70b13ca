namespace ConnectorLibrary
{
    public class AdaptorDataSourceMSSQLServer : AdaptorDataSource
    {
    }
}
