namespace ConnectorLibrary
{
    public class ESDConstants
    {
    }
}
