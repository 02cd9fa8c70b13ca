namespace ConnectorLibrary
{
    public class AdaptorDataSourceODBC : AdaptorDataSource
    {
    }
}
