// Stand-in for SAP Business One's DI API (SAPbobsCOM): the database server types a Company connects to (only those
// AdaptorSAPB185 names). The stand-in's company database is always an SQLite file, whatever type is chosen.
namespace SAPbobsCOM
{
    /// <summary>
    /// SAP Business One database server types.
    /// </summary>
    public enum BoDataServerTypes
    {
        dst_MSSQL,
        dst_MSSQL2005,
        dst_MSSQL2008,
        dst_MSSQL2012,
        dst_MSSQL2014,
        dst_MSSQL2016
    }
}
