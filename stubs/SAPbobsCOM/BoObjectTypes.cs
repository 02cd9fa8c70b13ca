// Stand-in for SAP Business One's DI API (SAPbobsCOM): the business object types Company.GetBusinessObject makes (only
// those AdaptorSAPB185 asks for).
namespace SAPbobsCOM
{
    /// <summary>
    /// SAP Business One business object types.
    /// </summary>
    public enum BoObjectTypes
    {
        /// <summary>
        /// A sales order document (Documents, kept in table ORDR).
        /// </summary>
        oOrders,

        /// <summary>
        /// A Recordset that runs queries on the company database.
        /// </summary>
        BoRecordset
    }
}
