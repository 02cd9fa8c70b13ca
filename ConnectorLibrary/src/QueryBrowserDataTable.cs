using System;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.Windows.Forms;

namespace ConnectorLibrary
{
    /// <summary>
    /// Window that runs an SQL query on a database and shows the rows it returns, or the error, so that the query of a
    /// data export or import can be tested. The query runs when the window opens and again on Run Query. Each kind of
    /// database has its own window, which gives the provider and the connection string to the database.
    /// </summary>
    public abstract class QueryBrowserDataTable : Form
    {
        private readonly DbProviderFactory providerFactory;
        private RichTextBox rtbQuery;
        private Button btnRunQuery;
        private Label lblQueryResult;
        private DataGridView dgvQueryResults;

        /// <summary>
        /// The box the password to the database is typed in, or null if the window asks for none.
        /// </summary>
        protected TextBox txtDataSourcePassword;

        /// <summary>
        /// Creates the window, holding the query to test.
        /// </summary>
        /// <param name="providerFactory">Creates the connections and data adapters of the kind of database.</param>
        /// <param name="title">The window's title.</param>
        /// <param name="hasPassword">True if the window asks for the password to the database.</param>
        /// <param name="query">The query to test.</param>
        protected QueryBrowserDataTable(DbProviderFactory providerFactory, string title, bool hasPassword, string query)
        {
            this.providerFactory = providerFactory;
            InitializeComponent(hasPassword);
            this.Text = title;
            rtbQuery.Text = query;
            this.Shown += (sender, e) => runQuery();
        }

        /// <summary>
        /// The connection string to the database, with the password typed in if the window asks for one.
        /// </summary>
        protected abstract string buildConnectionString();

        /// <summary>
        /// Runs the query in the query box and shows the rows returned in the grid, or the error in the result label.
        /// </summary>
        public void runQuery()
        {
            string connectionString = buildConnectionString();
            try
            {
                using (DbConnection connection = providerFactory.CreateConnection())
                {
                    connection.ConnectionString = connectionString;
                    connection.Open();
                    DataTable resultTable = new DataTable();
                    using (DbDataAdapter adapter = providerFactory.CreateDataAdapter())
                    {
                        adapter.SelectCommand = connection.CreateCommand();
                        adapter.SelectCommand.CommandText = rtbQuery.Text;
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

        private void InitializeComponent(bool hasPassword)
        {
            Label lblPassword = null;
            this.rtbQuery = new RichTextBox();
            this.btnRunQuery = new Button();
            this.lblQueryResult = new Label();
            this.dgvQueryResults = new DataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.dgvQueryResults)).BeginInit();
            this.SuspendLayout();

            this.rtbQuery.Location = new Point(12, 12);
            this.rtbQuery.Size = new Size(760, 120);
            this.rtbQuery.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

            // The password box and its label stand left of the Run Query button; without them the button and the result move left.
            int runQueryLeft = 12;
            int queryResultLeft = 125;
            if (hasPassword)
            {
                lblPassword = new Label();
                this.txtDataSourcePassword = new TextBox();

                lblPassword.Text = "Password:";
                lblPassword.Location = new Point(12, 143);
                lblPassword.Size = new Size(70, 20);

                this.txtDataSourcePassword.Location = new Point(85, 140);
                this.txtDataSourcePassword.Size = new Size(150, 20);
                this.txtDataSourcePassword.UseSystemPasswordChar = true;
                runQueryLeft = 250;
                queryResultLeft = 365;
            }

            this.btnRunQuery.Text = "Run Query";
            this.btnRunQuery.Location = new Point(runQueryLeft, 138);
            this.btnRunQuery.Size = new Size(100, 24);
            this.btnRunQuery.Click += new EventHandler(this.btnRunQuery_Click);

            this.lblQueryResult.Location = new Point(queryResultLeft, 143);
            this.lblQueryResult.Size = new Size(770 - queryResultLeft, 20);
            this.lblQueryResult.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

            this.dgvQueryResults.Location = new Point(12, 170);
            this.dgvQueryResults.Size = new Size(760, 380);
            this.dgvQueryResults.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.dgvQueryResults.ReadOnly = true;
            this.dgvQueryResults.AllowUserToAddRows = false;

            this.ClientSize = new Size(784, 562);
            this.Controls.Add(this.rtbQuery);
            if (hasPassword)
            {
                this.Controls.Add(lblPassword);
                this.Controls.Add(this.txtDataSourcePassword);
            }
            this.Controls.Add(this.btnRunQuery);
            this.Controls.Add(this.lblQueryResult);
            this.Controls.Add(this.dgvQueryResults);
            this.Name = GetType().Name;
            ((System.ComponentModel.ISupportInitialize)(this.dgvQueryResults)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
