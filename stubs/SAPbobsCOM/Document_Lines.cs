// Stand-in for SAP Business One's DI API (SAPbobsCOM): the lines of a document. The properties read and write the
// current line; Add opens a new line and makes it current.
using System.Collections.Generic;

namespace SAPbobsCOM
{
    /// <summary>
    /// The lines of a document.
    /// </summary>
    public class Document_Lines
    {
        /// <summary>
        /// One line's values.
        /// </summary>
        public class Line
        {
            public string ItemCode;
            public double Quantity;
            public double Price;
            public double UnitPrice;
            public double PriceAfterVAT;
            public double LineTotal;
            public double Weight1;
            public double Volume;
        }

        internal readonly List<Line> lines = new List<Line> { new Line() };
        private Line current
        {
            get { return lines[lines.Count - 1]; }
        }

        public string ItemCode { get { return current.ItemCode; } set { current.ItemCode = value; } }
        public double Quantity { get { return current.Quantity; } set { current.Quantity = value; } }
        public double Price { get { return current.Price; } set { current.Price = value; } }
        public double UnitPrice { get { return current.UnitPrice; } set { current.UnitPrice = value; } }
        public double PriceAfterVAT { get { return current.PriceAfterVAT; } set { current.PriceAfterVAT = value; } }
        public double LineTotal { get { return current.LineTotal; } set { current.LineTotal = value; } }
        public double Weight1 { get { return current.Weight1; } set { current.Weight1 = value; } }
        public double Volume { get { return current.Volume; } set { current.Volume = value; } }

        /// <summary>
        /// Opens a new line after the others and makes it the current line.
        /// </summary>
        public void Add()
        {
            lines.Add(new Line());
        }
    }
}
