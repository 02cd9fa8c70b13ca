/*
 * Drives the query browser forms the way a user would. Each test builds a form on TestHost's
 * window thread, shows it, clicks Run Query where the form needs it, and copies the visible grid
 * or labels into plain strings. The strings are set inside the callback and asserted after
 * OnWindowThread returns, which relies on the callback having finished by then. The SQLite browser
 * fills its grid as it is shown, without any button press.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ConnectorLibrary;
using Xunit;

namespace ConnectorTests
{
    /// <summary>
    /// The query browsers as the settings windows' Test Query buttons open them: QueryBrowserJSONXML reading
    /// data/querybrowser/products.json through its File data location and Run Query button, and QueryBrowserSQLiteDB
    /// running a data mapping's query on an SQLite file.
    /// </summary>
    public class QueryBrowserTests
    {
        /// <summary>
        /// Folder of fixed input files, found from the binaries' parent folder.
        /// </summary>
        private static readonly string DataFolder = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../tests/ConnectorTests/data/querybrowser"));

        [Fact]
        public void RunQuery_JSONFile_ShowsTheRecordsInTheResultSet()
        {
            List<string> rows = null;
            TestHost.OnWindowThread(() =>
            {
                // Three data fields, the last one typed as decimal so the price column holds
                // numbers.
                List<Tuple<string, string, string>> dataFields = new List<Tuple<string, string, string>>
                {
                    Tuple.Create("productCode", "Code", QueryBrowserJSONXML.DATA_FIELD_TYPE_STRING),
                    Tuple.Create("name", "Name", QueryBrowserJSONXML.DATA_FIELD_TYPE_STRING),
                    Tuple.Create("price", "Price", QueryBrowserJSONXML.DATA_FIELD_TYPE_DECIMAL)
                };
                // dataRecords[*] selects each element of the file's dataRecords array as one row.
                using (QueryBrowserJSONXML form = new QueryBrowserJSONXML(QueryBrowserJSONXML.DATA_SOURCE_TYPE_JSON_FILE, Path.Combine(DataFolder, "products.json"), "", "", "GET", "", 15, "dataRecords[*]", dataFields))
                {
                    form.Show();
                    ((Button)form.Controls.Find("btnRunQuery", true).Single()).PerformClick();
                    // IsNewRow skips the grid's blank entry row. Cells are read in the order of
                    // dataFields, and the price is converted back to decimal.
                    rows = ((DataGridView)form.Controls.Find("dgvResultSet", true).Single()).Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow)
                        .Select(r => r.Cells[0].Value + "|" + r.Cells[1].Value + "|" + Convert.ToDecimal(r.Cells[2].Value)).ToList();
                    form.Close();
                }
            });
            // The expected prices are built from decimal literals so they format under the same
            // culture as the converted cells.
            Assert.Equal(new[] { "WIDGET-01|Blue Widget|" + 12.5m, "WIDGET-02|Red Widget|" + 14.75m, "GADGET-01|Small Gadget|" + 3m }, rows);
        }

        [Fact]
        public void RunQuery_CSVFileWithNoDataFields_ShowsItsColumnsAsTheFields()
        {
            string file = Path.Combine(TestHost.Folder, "querybrowser-products.csv");
            // Has a header row and a quoted value that holds the delimiter, so a pass shows the
            // quotes are honoured.
            File.WriteAllText(file, "code,name\r\nP1,Widget\r\nP2,\"Gadget, large\"\r\n");
            List<string> rows = null;
            TestHost.OnWindowThread(() =>
            {
                // The data fields are null, so the grid's columns come from the CSV itself.
                using (QueryBrowserJSONXML form = new QueryBrowserJSONXML(QueryBrowserJSONXML.DATA_SOURCE_TYPE_CSV_FILE, file, "", "", "GET", "", 15, "", null, ",", "\\r\\n", "\"", "\"", true))
                {
                    form.Show();
                    ((Button)form.Controls.Find("btnRunQuery", true).Single()).PerformClick();
                    rows = ((DataGridView)form.Controls.Find("dgvResultSet", true).Single()).Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow)
                        .Select(r => r.Cells[0].Value + "|" + r.Cells[1].Value).ToList();
                    form.Close();
                }
            });
            // The comma inside the quotes stays part of the value.
            Assert.Equal(new[] { "P1|Widget", "P2|Gadget, large" }, rows);
        }

        [Fact]
        public void SQLiteQueryBrowser_ShowsTheRowsOfTheQueryOrItsError()
        {
            string database = Path.Combine(TestHost.Folder, "querybrowser.db");
            // The schema and two rows are written through a separate connection, closed before the
            // form opens the file.
            using (System.Data.SQLite.SQLiteConnection connection = new System.Data.SQLite.SQLiteConnection("Data Source=" + database))
            {
                connection.Open();
                new System.Data.SQLite.SQLiteCommand("CREATE TABLE product (code TEXT, name TEXT); INSERT INTO product VALUES ('P1', 'Widget'), ('P2', 'Gadget');", connection).ExecuteNonQuery();
            }
            List<string> rows = null;
            string error = null;
            TestHost.OnWindowThread(() =>
            {
                // ORDER BY fixes the row order the comparison expects.
                using (QueryBrowserSQLiteDB form = new QueryBrowserSQLiteDB(database, "SELECT code, name FROM product ORDER BY code"))
                {
                    form.Show();
                    rows = form.Controls.OfType<DataGridView>().Single().Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).Select(r => r.Cells[0].Value + "|" + r.Cells[1].Value).ToList();
                    form.Close();
                }
                // A query naming a missing column shows the SQLite error in the form's labels. All
                // label texts are joined, so the check does not depend on which label holds it.
                using (QueryBrowserSQLiteDB form = new QueryBrowserSQLiteDB(database, "SELECT missing FROM product"))
                {
                    form.Show();
                    error = string.Join(" ", form.Controls.OfType<Label>().Select(l => l.Text));
                    form.Close();
                }
            });
            Assert.Equal(new[] { "P1|Widget", "P2|Gadget" }, rows);
            Assert.Contains("no such column: missing", error);
        }
    }
}
