using System;
using System.Data;
using System.Data.Odbc;
using System.Drawing;
using System.Windows.Forms;

namespace ConnectorLibrary
{
    /// <summary>
    /// Window that runs an SQL query on an ODBC data source (DSN) and shows the rows it returns, or the error, so that
    /// the query of a data export or import can be tested. The query runs when the window opens and again on Run Query,
    /// with the password typed in.
    /// </summary>
    public class QueryBrowserODBC : Form
    {
        private string dataSourceName = "";
        private string dataSourceUserName = "";
        private RichTextBox rtbQuery;
        private TextBox txtDataSourcePassword;
        private Button btnRunQuery;
        private Label lblQueryResult;
        private DataGridView dgvQueryResults;

        /// <summary>
        /// Creates the window for the data source name and user, holding the query to test.
        /// </summary>
        public QueryBrowserODBC(string dataSourceName, string dataSourceUserName, string query)
        {
            this.dataSourceName = dataSourceName;
            this.dataSourceUserName = dataSourceUserName;
            InitializeComponent();
            this.Text = "Query Browser - ODBC: " + dataSourceName;
            rtbQuery.Text = query;
            this.Shown += (sender, e) => runQuery();
        }

        /// <summary>
        /// Runs the query in the query box and shows the rows returned in the grid, or the error in the result label.
        /// </summary>
        public void runQuery()
        {
            string connectionString = "DSN=" + dataSourceName + (string.IsNullOrEmpty(dataSourceUserName) ? "" : ";UID=" + dataSourceUserName) + (string.IsNullOrEmpty(txtDataSourcePassword.Text) ? "" : ";PWD=" + txtDataSourcePassword.Text);
            try
            {
                using (OdbcConnection connection = new OdbcConnection(connectionString))
                {
                    connection.Open();
                    DataTable resultTable = new DataTable();
                    using (OdbcDataAdapter adapter = new OdbcDataAdapter(rtbQuery.Text, connection))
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
            Label lblPassword = new Label();
            this.rtbQuery = new RichTextBox();
            this.txtDataSourcePassword = new TextBox();
            this.btnRunQuery = new Button();
            this.lblQueryResult = new Label();
            this.dgvQueryResults = new DataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.dgvQueryResults)).BeginInit();
            this.SuspendLayout();

            this.rtbQuery.Location = new Point(12, 12);
            this.rtbQuery.Size = new Size(760, 120);
            this.rtbQuery.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

            lblPassword.Text = "Password:";
            lblPassword.Location = new Point(12, 143);
            lblPassword.Size = new Size(70, 20);

            this.txtDataSourcePassword.Location = new Point(85, 140);
            this.txtDataSourcePassword.Size = new Size(150, 20);
            this.txtDataSourcePassword.UseSystemPasswordChar = true;

            this.btnRunQuery.Text = "Run Query";
            this.btnRunQuery.Location = new Point(250, 138);
            this.btnRunQuery.Size = new Size(100, 24);
            this.btnRunQuery.Click += new EventHandler(this.btnRunQuery_Click);

            this.lblQueryResult.Location = new Point(365, 143);
            this.lblQueryResult.Size = new Size(405, 20);
            this.lblQueryResult.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

            this.dgvQueryResults.Location = new Point(12, 170);
            this.dgvQueryResults.Size = new Size(760, 380);
            this.dgvQueryResults.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.dgvQueryResults.ReadOnly = true;
            this.dgvQueryResults.AllowUserToAddRows = false;

            this.ClientSize = new Size(784, 562);
            this.Controls.Add(this.rtbQuery);
            this.Controls.Add(lblPassword);
            this.Controls.Add(this.txtDataSourcePassword);
            this.Controls.Add(this.btnRunQuery);
            this.Controls.Add(this.lblQueryResult);
            this.Controls.Add(this.dgvQueryResults);
            this.Name = "QueryBrowserODBC";
            ((System.ComponentModel.ISupportInitialize)(this.dgvQueryResults)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
