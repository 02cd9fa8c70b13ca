namespace ConnectorLibrary
{
    public class ESDL
    {
    }
}
