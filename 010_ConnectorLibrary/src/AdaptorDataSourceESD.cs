namespace ConnectorLibrary
{
    public class AdaptorDataSourceESD : AdaptorDataSource
    {
    }
}
