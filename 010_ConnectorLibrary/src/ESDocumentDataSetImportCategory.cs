namespace ConnectorLibrary
{
    public class ESDocumentDataSetImportCategory : ESDocumentDataSetImport
    {
    }
}
