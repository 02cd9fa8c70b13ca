// Stand-in for SAP Business One's DI API (SAPbobsCOM): one Field of a Recordset row or of a document's user-defined
// fields.
namespace SAPbobsCOM
{
    /// <summary>
    /// A named, typed value.
    /// </summary>
    public class Field
    {
        public string Name { get; }
        public BoFieldTypes Type { get; }
        public object Value { get; set; }

        internal Field(string name, BoFieldTypes type, object value)
        {
            Name = name;
            Type = type;
            Value = value;
        }
    }
}
