using System;
using System.Data;
using System.Data.Odbc;
using System.Drawing;
using System.Windows.Forms;

namespace AdaptorEllanor29
{
    /// <summary>
    /// A window that runs an SQL query against an ODBC data source and shows the rows it returns,
    /// so that the query built for a data export can be tested. The query can be edited and run again.
    /// </summary>
    public class QueryBrowserODBC : Form
    {
        private string dataSourceName = "";
        private string dataSourceUser = "";
        private RichTextBox rtbQuery;
        private TextBox txtDataSourcePass;
        private Button btnRunQuery;
        private Label lblResult;
        private DataGridView dgvResults;

        /// <summary>
        /// Creates the window for the ODBC data source (DSN) and user, showing the query to test.
        /// </summary>
        /// <param name="dataSourceName">The name of the ODBC data source.</param>
        /// <param name="dataSourceUser">The user that connects to the data source.</param>
        /// <param name="query">The SQL query to test.</param>
        public QueryBrowserODBC(string dataSourceName, string dataSourceUser, string query)
        {
            this.dataSourceName = dataSourceName;
            this.dataSourceUser = dataSourceUser;
            InitializeComponent();
            rtbQuery.Text = query;
            this.Text = "Query Browser - " + dataSourceName;
        }

        /// <summary>
        /// Runs the query and fills the grid with the rows returned, or shows the error.
        /// </summary>
        public void runQuery()
        {
            string connectionString = "dsn=" + dataSourceName + ";UID=" + dataSourceUser + ";PWD=" + txtDataSourcePass.Text;
            try
            {
                using (OdbcConnection connection = new OdbcConnection(connectionString))
                {
                    connection.Open();
                    OdbcDataAdapter adapter = new OdbcDataAdapter(rtbQuery.Text, connection);
                    DataTable resultTable = new DataTable();
                    adapter.Fill(resultTable);
                    dgvResults.DataSource = resultTable;
                    lblResult.Text = resultTable.Rows.Count + " rows returned.";
                }
            }
            catch (Exception ex)
            {
                dgvResults.DataSource = null;
                lblResult.Text = "The query could not be run: " + ex.Message;
            }
        }

        private void btnRunQuery_Click(object sender, EventArgs e)
        {
            runQuery();
        }

        private void InitializeComponent()
        {
            Label lblPass = new Label();
            this.rtbQuery = new RichTextBox();
            this.txtDataSourcePass = new TextBox();
            this.btnRunQuery = new Button();
            this.lblResult = new Label();
            this.dgvResults = new DataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.dgvResults)).BeginInit();
            this.SuspendLayout();

            this.rtbQuery.Location = new Point(12, 12);
            this.rtbQuery.Size = new Size(760, 120);
            this.rtbQuery.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

            lblPass.Text = "Password:";
            lblPass.Location = new Point(12, 143);
            lblPass.Size = new Size(70, 20);

            this.txtDataSourcePass.Location = new Point(85, 140);
            this.txtDataSourcePass.Size = new Size(150, 20);
            this.txtDataSourcePass.UseSystemPasswordChar = true;

            this.btnRunQuery.Text = "Run Query";
            this.btnRunQuery.Location = new Point(250, 138);
            this.btnRunQuery.Size = new Size(100, 24);
            this.btnRunQuery.Click += new EventHandler(this.btnRunQuery_Click);

            this.lblResult.Location = new Point(365, 143);
            this.lblResult.Size = new Size(400, 20);
            this.lblResult.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

            this.dgvResults.Location = new Point(12, 170);
            this.dgvResults.Size = new Size(760, 380);
            this.dgvResults.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.dgvResults.ReadOnly = true;
            this.dgvResults.AllowUserToAddRows = false;

            this.ClientSize = new Size(784, 562);
            this.Controls.Add(this.rtbQuery);
            this.Controls.Add(lblPass);
            this.Controls.Add(this.txtDataSourcePass);
            this.Controls.Add(this.btnRunQuery);
            this.Controls.Add(this.lblResult);
            this.Controls.Add(this.dgvResults);
            this.Name = "QueryBrowserODBC";
            ((System.ComponentModel.ISupportInitialize)(this.dgvResults)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
