namespace ConnectorLibrary
{
    public class WebDataAccountRecordLine
    {
    }
}
