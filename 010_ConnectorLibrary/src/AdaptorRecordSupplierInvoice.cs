namespace ConnectorLibrary
{
    public class AdaptorRecordSupplierInvoice
    {
    }
}
