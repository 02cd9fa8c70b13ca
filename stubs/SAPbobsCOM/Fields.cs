// Stand-in for SAP Business One's DI API (SAPbobsCOM): the Fields collection of a Recordset row or of a document's
// user-defined fields.
using System.Collections;
using System.Collections.Generic;

namespace SAPbobsCOM
{
    /// <summary>
    /// The fields of a row or of a document's user-defined fields, in order.
    /// </summary>
    public class Fields : IEnumerable
    {
        private readonly List<Field> fields = new List<Field>();

        /// <summary>
        /// The field at the index.
        /// </summary>
        public Field Item(int index)
        {
            return fields[index];
        }

        public IEnumerator GetEnumerator()
        {
            return fields.GetEnumerator();
        }

        internal void add(Field field)
        {
            fields.Add(field);
        }
    }
}
