using System;
using System.Data;
using System.Data.SQLite;
using System.Drawing;
using System.Windows.Forms;

namespace ConnectorLibrary
{
    /// <summary>
    /// Window that runs an SQL query on an SQLite database file and shows the rows it returns, or the error, so that
    /// the query of a data export or import can be tested. The query runs when the window opens and again on Run Query.
    /// </summary>
    public class QueryBrowserSQLiteDB : Form
    {
        private string dataSourceFilePath = "";
        private RichTextBox rtbQuery;
        private Button btnRunQuery;
        private Label lblQueryResult;
        private DataGridView dgvQueryResults;

        /// <summary>
        /// Creates the window for the database file, holding the query to test.
        /// </summary>
        public QueryBrowserSQLiteDB(string dataSourceFilePath, string query)
        {
            this.dataSourceFilePath = dataSourceFilePath;
            InitializeComponent();
            this.Text = "Query Browser - SQLite: " + dataSourceFilePath;
            rtbQuery.Text = query;
            this.Shown += (sender, e) => runQuery();
        }

        /// <summary>
        /// Runs the query in the query box and shows the rows returned in the grid, or the error in the result label.
        /// </summary>
        public void runQuery()
        {
            string connectionString = "Data Source=" + dataSourceFilePath + ";Read Only=True";
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection(connectionString))
                {
                    connection.Open();
                    DataTable resultTable = new DataTable();
                    using (SQLiteDataAdapter adapter = new SQLiteDataAdapter(rtbQuery.Text, connection))
                    {
                        adapter.Fill(resultTable);
                    }
                    dgvQueryResults.DataSource = resultTable;
                    lblQueryResult.Text = resultTable.Rows.Count + " rows returned.";
                }
            }
            catch (Exception ex)
            {
                dgvQueryResults.DataSource = null;
                lblQueryResult.Text = "The query could not be run. Error: " + ex.Message;
            }
        }

        private void btnRunQuery_Click(object sender, EventArgs e)
        {
            runQuery();
        }

        private void InitializeComponent()
        {
            this.rtbQuery = new RichTextBox();
            this.btnRunQuery = new Button();
            this.lblQueryResult = new Label();
            this.dgvQueryResults = new DataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.dgvQueryResults)).BeginInit();
            this.SuspendLayout();

            this.rtbQuery.Location = new Point(12, 12);
            this.rtbQuery.Size = new Size(760, 120);
            this.rtbQuery.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

            this.btnRunQuery.Text = "Run Query";
            this.btnRunQuery.Location = new Point(12, 138);
            this.btnRunQuery.Size = new Size(100, 24);
            this.btnRunQuery.Click += new EventHandler(this.btnRunQuery_Click);

            this.lblQueryResult.Location = new Point(125, 143);
            this.lblQueryResult.Size = new Size(645, 20);
            this.lblQueryResult.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

            this.dgvQueryResults.Location = new Point(12, 170);
            this.dgvQueryResults.Size = new Size(760, 380);
            this.dgvQueryResults.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.dgvQueryResults.ReadOnly = true;
            this.dgvQueryResults.AllowUserToAddRows = false;

            this.ClientSize = new Size(784, 562);
            this.Controls.Add(this.rtbQuery);
            this.Controls.Add(this.btnRunQuery);
            this.Controls.Add(this.lblQueryResult);
            this.Controls.Add(this.dgvQueryResults);
            this.Name = "QueryBrowserSQLiteDB";
            ((System.ComponentModel.ISupportInitialize)(this.dgvQueryResults)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
