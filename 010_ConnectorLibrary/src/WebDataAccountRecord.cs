namespace ConnectorLibrary
{
    public class WebDataAccountRecord
    {
    }
}
