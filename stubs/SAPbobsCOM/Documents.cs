// Stand-in for SAP Business One's DI API (SAPbobsCOM): a marketing document (here the sales order, table ORDR). Add
// checks the customer and the items against the company database (OCRD, OITM) and keeps the document as JSON in the
// company's folder (see Company), where it can be read back.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace SAPbobsCOM
{
    /// <summary>
    /// A document with its header, user-defined fields and lines.
    /// </summary>
    public class Documents
    {
        private readonly Company company;
        private readonly string tableName;

        public string CardCode;
        public BoDocumentTypes DocType;
        public double DocTotal;
        public DateTime DocDate;
        public DateTime DocDueDate;
        public string NumAtCard;
        public string PaymentReference;
        public string Reference1;
        public string Comments;
        public int TransportationCode = -1;
        public int SalesPersonCode = -1;
        public string Address;
        public string Address2;

        public UserFields UserFields { get; }
        public Document_Lines Lines { get; } = new Document_Lines();

        internal Documents(Company company, string tableName)
        {
            this.company = company;
            this.tableName = tableName;
            UserFields = new UserFields(company, tableName);
        }

        /// <summary>
        /// Adds the document to the company. Lines never given an item code (the one the last Lines.Add opened) are left
        /// out. Returns 0 when added, else a negative error code whose text Company.GetLastErrorDescription gives.
        /// </summary>
        public int Add()
        {
            if (company.query("SELECT CardCode FROM OCRD WHERE CardCode = @cardCode", "@cardCode", CardCode).Rows.Count == 0)
            {
                return company.setError(-10, "Invalid BP code '" + CardCode + "'.");
            }
            List<Document_Lines.Line> lines = Lines.lines.Where(line => !String.IsNullOrEmpty(line.ItemCode)).ToList();
            if (lines.Count == 0)
            {
                return company.setError(-5002, "The document has no lines.");
            }
            foreach (Document_Lines.Line line in lines)
            {
                if (company.query("SELECT ItemCode FROM OITM WHERE ItemCode = @itemCode", "@itemCode", line.ItemCode).Rows.Count == 0)
                {
                    return company.setError(-10, "Invalid item code '" + line.ItemCode + "' in line " + (lines.IndexOf(line) + 1) + ".");
                }
            }

            Dictionary<string, object> userFieldValues = new Dictionary<string, object>();
            foreach (Field userField in UserFields.Fields)
            {
                userFieldValues.Add(userField.Name, userField.Value);
            }

            string folder = company.documentFolder(tableName);
            Directory.CreateDirectory(folder);
            int docEntry = Directory.GetFiles(folder, "*.json").Length + 1;
            Dictionary<string, object> document = new Dictionary<string, object>
            {
                {"DocEntry", docEntry},
                {"CardCode", CardCode},
                {"DocType", DocType.ToString()},
                {"DocTotal", DocTotal},
                {"DocDate", DocDate},
                {"DocDueDate", DocDueDate},
                {"NumAtCard", NumAtCard},
                {"PaymentReference", PaymentReference},
                {"Reference1", Reference1},
                {"Comments", Comments},
                {"TransportationCode", TransportationCode},
                {"SalesPersonCode", SalesPersonCode},
                {"Address", Address},
                {"Address2", Address2},
                {"UserFields", userFieldValues},
                {"Lines", lines}
            };
            File.WriteAllText(Path.Combine(folder, docEntry + ".json"), JsonConvert.SerializeObject(document, Formatting.Indented));
            return 0;
        }
    }
}
