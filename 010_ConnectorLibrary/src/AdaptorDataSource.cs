namespace ConnectorLibrary
{
    public class AdaptorDataSource
    {
    }
}
