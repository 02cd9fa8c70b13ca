namespace ConnectorLibrary
{
    public class AdaptorPresetDataHook
    {
    }
}
