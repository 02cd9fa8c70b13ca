// Stand-in for SAP Business One's DI API (SAPbobsCOM): the Recordset that runs a query on the company database (here the
// company's SQLite file, see Company) and walks its rows.
using System.Data;

namespace SAPbobsCOM
{
    /// <summary>
    /// The rows of a query on the company database, read one at a time.
    /// </summary>
    public class Recordset
    {
        private readonly Company company;
        private DataTable rows = new DataTable();
        private int position;

        internal Recordset(Company company)
        {
            this.company = company;
        }

        /// <summary>
        /// Runs the query and moves to its first row.
        /// </summary>
        public void DoQuery(string queryStr)
        {
            rows = company.query(queryStr);
            position = 0;
        }

        /// <summary>
        /// True past the last row.
        /// </summary>
        public bool EoF
        {
            get { return position >= rows.Rows.Count; }
        }

        /// <summary>
        /// Moves to the next row.
        /// </summary>
        public void MoveNext()
        {
            position++;
        }

        /// <summary>
        /// The columns of the current row.
        /// </summary>
        public Fields Fields
        {
            get
            {
                Fields fields = new Fields();
                foreach (DataColumn column in rows.Columns)
                {
                    fields.add(new Field(column.ColumnName, BoFieldTypes.db_Alpha, EoF ? null : rows.Rows[position][column]));
                }
                return fields;
            }
        }
    }
}
