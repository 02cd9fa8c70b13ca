namespace ConnectorLibrary
{
    public class AdaptorDataSourceWSJSON : AdaptorDataSource
    {
    }
}
