namespace ConnectorLibrary
{
    public class AdaptorDataSourceCSV : AdaptorDataSource
    {
    }
}
