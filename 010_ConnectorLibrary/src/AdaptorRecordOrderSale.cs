namespace ConnectorLibrary
{
    public class AdaptorRecordOrderSale
    {
    }
}
