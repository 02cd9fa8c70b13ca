// Stand-in for SAP Business One's DI API (SAPbobsCOM): the user-defined fields of a document, as the company defines
// them for the document's table in CUFD (TableID, AliasID, TypeID); each field is named U_<AliasID>.
using System;
using System.Data;

namespace SAPbobsCOM
{
    /// <summary>
    /// The user-defined fields of a document.
    /// </summary>
    public class UserFields
    {
        public Fields Fields { get; } = new Fields();

        internal UserFields(Company company, string tableName)
        {
            foreach (DataRow definition in company.query("SELECT AliasID, TypeID FROM CUFD WHERE TableID = @table", "@table", tableName).Rows)
            {
                Fields.add(new Field("U_" + definition["AliasID"], fieldType(Convert.ToString(definition["TypeID"])), null));
            }
        }

        /// <summary>
        /// The field type of a CUFD TypeID: A alphanumeric, M memo, N numeric, D date, B amounts (float).
        /// </summary>
        private static BoFieldTypes fieldType(string typeID)
        {
            switch (typeID)
            {
                case "M": return BoFieldTypes.db_Memo;
                case "N": return BoFieldTypes.db_Numeric;
                case "D": return BoFieldTypes.db_Date;
                case "B": return BoFieldTypes.db_Float;
                default: return BoFieldTypes.db_Alpha;
            }
        }
    }
}
