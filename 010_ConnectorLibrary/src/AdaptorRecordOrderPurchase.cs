namespace ConnectorLibrary
{
    public class AdaptorRecordOrderPurchase
    {
    }
}
