namespace ConnectorLibrary
{
    public class ESDocumentDataSetImport
    {
    }
}
