// Stand-in for SAP Business One's DI API (SAPbobsCOM): the languages of a Company session (only the one
// AdaptorSAPB185 names).
namespace SAPbobsCOM
{
    /// <summary>
    /// SAP Business One session languages.
    /// </summary>
    public enum BoSuppLangs
    {
        ln_English
    }
}
