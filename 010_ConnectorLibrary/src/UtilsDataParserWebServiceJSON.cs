namespace ConnectorLibrary
{
    public class UtilsDataParserWebServiceJSON
    {
    }
}
