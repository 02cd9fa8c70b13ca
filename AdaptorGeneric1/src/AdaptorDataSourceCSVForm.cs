/*
 * Shows a dialog that loads one CSV data source's settings from a local SQLite database file into
 * text boxes, lets the user edit them or browse for a folder, and writes them back. The
 * constructor stores the ids, parent form, grid row index and database path before loading,
 * because the load query needs the data source id. Loading also keeps the CSV record's own id in a
 * field, and the save handler later uses it to pick which row to update. Saving updates both the
 * CSV table and the parent data source table in one transaction. Only when each update touches
 * exactly one row does it commit, push the new label to the parent form's row and close.
 */
using ConnectorLibrary;
using System;
using System.ComponentModel;
using System.Data.SQLite;
using System.Drawing;
using System.Windows.Forms;

namespace AdaptorGeneric1
{
    public class AdaptorDataSourceCSVForm : Form
    {
        private AdaptorSettingsForm adaptorSettingsForm;
        private TextBox txtDataFieldEnclosingCharacter;
        private Label label4;
        private Button btnCancel;
        private Button btnSaveSettings;
        private TextBox txtDataRowDelimiter;
        private TextBox txtDataFieldDelimiter;
        private TextBox txtFolderLocation;
        private Label label3;
        private Label label2;
        private Label label1;
        private Label label17;
        private TextBox txtDataSourceLabel;
        private Label label6;
        private TextBox txtDataFieldEscapingCharacter;
        private Label label5;
        private Button btnFolderLocationLocate;
        private int adaptorDataSourceID = 0;
        private int dataSourceRowIndex = -1;
        private string databaseFile = "";
        /// <summary>
        /// Stays 0 unless loading finds a row. Save uses it as the key of the CSV row to update.
        /// </summary>
        private int adaptorDataSourceCSVID = 0;
        private IContainer components = null;

        public AdaptorDataSourceCSVForm(int adaptorDataSourceID, AdaptorSettingsForm adaptorSettingsForm, int dataSourceRowIndex, string databaseFile)
        {
            this.adaptorDataSourceID = adaptorDataSourceID;
            this.adaptorSettingsForm = adaptorSettingsForm;
            this.dataSourceRowIndex = dataSourceRowIndex;
            this.databaseFile = databaseFile;

            // Must run before loading, because loading writes into text boxes that are null until
            // they are created here.
            InitializeComponent();

            loadDataSourceSettings();
        }

        public void loadDataSourceSettings()
        {
            // The join pulls the display name from the parent table, so one query fills every box.
            // The integer id is concatenated straight into the SQL.
            dbResult result = LocalDatabaseConnector.executeQuery("SELECT AdaptorDataSourceCSV_id, adaptor_data_source.DataSourceName AS AdaptorDataSourceName, FolderLocation, DataFieldDelimiter, DataRowDelimiter, DataFieldEnclosingCharacter, DataFieldEscapingCharacter FROM adaptor_data_source_csv INNER JOIN adaptor_data_source ON (adaptor_data_source.AdaptorDataSource_id = adaptor_data_source_csv.AdaptorDataSource_id) WHERE adaptor_data_source_csv.AdaptorDataSource_id="+adaptorDataSourceID, databaseFile);

            // Only the first row is used. If the query fails or returns nothing, the boxes keep
            // their empty text and the CSV id stays 0.
            if ((result.result) && (result.resultSet.Rows.Count > 0))
            {
                // The value is read as text and then parsed back to an integer.
                adaptorDataSourceCSVID = Convert.ToInt32(result.resultSet.Rows[0]["AdaptorDataSourceCSV_id"].ToString());

                txtDataSourceLabel.Text = result.resultSet.Rows[0]["AdaptorDataSourceName"].ToString();
                txtFolderLocation.Text = result.resultSet.Rows[0]["FolderLocation"].ToString();
                txtDataFieldDelimiter.Text = result.resultSet.Rows[0]["DataFieldDelimiter"].ToString();
                txtDataRowDelimiter.Text = result.resultSet.Rows[0]["DataRowDelimiter"].ToString();
                txtDataFieldEnclosingCharacter.Text = result.resultSet.Rows[0]["DataFieldEnclosingCharacter"].ToString();
                txtDataFieldEscapingCharacter.Text = result.resultSet.Rows[0]["DataFieldEscapingCharacter"].ToString();
            }
            else
            {
                MessageBox.Show("Unable to load settings for the data source.", "Unable To Load Data Source Settings", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Logs the connector's own message as the technical detail. The dialog still opens
                // with empty fields.
                MessageLogEvent.addMessage("Connector", "Unable to load settings for the data source.", "Data source settings could not be obtained from the Connector's database. Technical Message: "+ result.message, MessageLogEvent.ERROR);
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void btnSaveSettings_Click(object sender, EventArgs e)
        {
            try
            {
                // Opens its own connection instead of going through LocalDatabaseConnector, so
                // that both updates can share one transaction.
                SQLiteConnection dbConnection = new SQLiteConnection("Data Source=" + databaseFile);
                dbConnection.Open();

                SQLiteTransaction dbTransaction = dbConnection.BeginTransaction();

                try
                {
                    SQLiteCommand myCommand = new SQLiteCommand(dbConnection);
                    myCommand.CommandText = "UPDATE adaptor_data_source_csv SET FolderLocation=?,DataFieldDelimiter=?,DataRowDelimiter=?,DataFieldEnclosingCharacter=?,DataFieldEscapingCharacter=? WHERE AdaptorDataSourceCSV_id=?";

                    // The placeholders are positional "?" marks, so the AddWithValue calls must
                    // follow their order. The parameter names are not matched against the SQL.
                    myCommand.Prepare();

                    myCommand.Parameters.Clear();
                    myCommand.Parameters.AddWithValue("@param1", txtFolderLocation.Text);
                    myCommand.Parameters.AddWithValue("@param2", txtDataFieldDelimiter.Text);
                    myCommand.Parameters.AddWithValue("@param3", txtDataRowDelimiter.Text);
                    myCommand.Parameters.AddWithValue("@param4", txtDataFieldEnclosingCharacter.Text);
                    myCommand.Parameters.AddWithValue("@param5", txtDataFieldEscapingCharacter.Text);
                    myCommand.Parameters.AddWithValue("@param6", adaptorDataSourceCSVID);

                    int result1 = myCommand.ExecuteNonQuery();

                    // A new command on the same connection, so it runs inside the transaction
                    // already begun.
                    myCommand = new SQLiteCommand(dbConnection);
                    myCommand.CommandText = "UPDATE adaptor_data_source SET DataSourceName=? WHERE AdaptorDataSource_id=?";

                    myCommand.Prepare();

                    myCommand.Parameters.Clear();
                    myCommand.Parameters.AddWithValue("@param1", txtDataSourceLabel.Text);
                    myCommand.Parameters.AddWithValue("@param2", adaptorDataSourceID);

                    int result2 = myCommand.ExecuteNonQuery();

                    // Each update must hit exactly one row. For example, if the label update
                    // returns 1 but the CSV update returns 0, both are rolled back.
                    if((result1 == 1) && (result2 == 1))
                    {
                        dbTransaction.Commit();

                        // The parent form is told only after the commit succeeds, so its row shows
                        // only a label that is stored.
                        adaptorSettingsForm.updateDataSourceLabel(dataSourceRowIndex, txtDataSourceLabel.Text);

                        this.Close();
                    }
                    else
                    {
                        dbTransaction.Rollback();

                        MessageBox.Show("Unable to update the data source settings.", "Unable To Update Settings.", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        // Only the CSV update's count is reported, even when the label update
                        // caused the failure.
                        MessageLogEvent.addMessage("Connector", "Unable to update the data source settings.", "The data failed to be saved to the Connector database. Technical Error: Record update incorrectly returned " + result1, MessageLogEvent.ERROR);
                    }
                }
                catch (Exception error)
                {
                    // An exception in either update or in the commit lands here. The dialog stays
                    // open with the user's edits intact.
                    dbTransaction.Rollback();

                    MessageBox.Show("Unable to update the data source settings.", "Unable To Update Settings.", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    MessageLogEvent.addMessage("Connector", "Unable to update the data source settings.", "The data failed to be saved to the Connector database. Technical Error: " + error.Message, MessageLogEvent.ERROR);
                }
                finally
                {
                    // Runs after commit, rollback or exception, so the connection is closed on
                    // every path out of the inner try.
                    dbConnection.Close();
                }
            }
            catch (Exception error)
            {
                MessageBox.Show("Unable to update the data source settings.", "Unable To Update Settings.", MessageBoxButtons.OK, MessageBoxIcon.Error);
                MessageLogEvent.addMessage("Connector", "Unable to update the data source settings.", "The data failed to be saved to the Connector database. Technical Error: " + error.Message, MessageLogEvent.ERROR);
            }
        }

        private void btnFolderLocationLocate_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog folderDialog = new FolderBrowserDialog();
            // Starts the browser at the current text. Cancelling leaves the box unchanged, and
            // nothing reaches the database until Save.
            folderDialog.SelectedPath = txtFolderLocation.Text;

            if (folderDialog.ShowDialog() == DialogResult.OK)
            {
                txtFolderLocation.Text = folderDialog.SelectedPath;
            }
        }

        /// <summary>
        /// Disposes the designer's component container only when called from Dispose, not from the
        /// finalizer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds and positions the controls. Only the three buttons get handlers, so typed edits
        /// stay in the form until Save reads them.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(AdaptorDataSourceCSVForm));
            this.txtDataFieldEnclosingCharacter = new TextBox();
            this.label4 = new Label();
            this.btnCancel = new Button();
            this.btnSaveSettings = new Button();
            this.txtDataRowDelimiter = new TextBox();
            this.txtDataFieldDelimiter = new TextBox();
            this.txtFolderLocation = new TextBox();
            this.label3 = new Label();
            this.label2 = new Label();
            this.label1 = new Label();
            this.label17 = new Label();
            this.txtDataSourceLabel = new TextBox();
            this.label6 = new Label();
            this.txtDataFieldEscapingCharacter = new TextBox();
            this.label5 = new Label();
            this.btnFolderLocationLocate = new Button();
            this.SuspendLayout();

            this.txtDataFieldEnclosingCharacter.Location = new Point(209, 175);
            this.txtDataFieldEnclosingCharacter.Name = "txtDataFieldEnclosingCharacter";
            this.txtDataFieldEnclosingCharacter.Size = new Size(191, 20);
            this.txtDataFieldEnclosingCharacter.TabIndex = 22;

            this.label4.AutoSize = true;
            this.label4.Location = new Point(44, 178);
            this.label4.Name = "label4";
            this.label4.Size = new Size(156, 13);
            this.label4.TabIndex = 21;
            this.label4.Text = "Data Field Enclosing Character:";

            this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnCancel.Location = new Point(406, 244);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 23);
            this.btnCancel.TabIndex = 19;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);

            this.btnSaveSettings.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnSaveSettings.Location = new Point(325, 244);
            this.btnSaveSettings.Name = "btnSaveSettings";
            this.btnSaveSettings.Size = new Size(75, 23);
            this.btnSaveSettings.TabIndex = 18;
            this.btnSaveSettings.Text = "Save";
            this.btnSaveSettings.UseVisualStyleBackColor = true;
            this.btnSaveSettings.Click += new EventHandler(this.btnSaveSettings_Click);

            this.txtDataRowDelimiter.Location = new Point(209, 149);
            this.txtDataRowDelimiter.Name = "txtDataRowDelimiter";
            this.txtDataRowDelimiter.Size = new Size(191, 20);
            this.txtDataRowDelimiter.TabIndex = 17;

            this.txtDataFieldDelimiter.Location = new Point(209, 123);
            this.txtDataFieldDelimiter.Name = "txtDataFieldDelimiter";
            this.txtDataFieldDelimiter.Size = new Size(191, 20);
            this.txtDataFieldDelimiter.TabIndex = 16;

            this.txtFolderLocation.Location = new Point(209, 97);
            this.txtFolderLocation.Name = "txtFolderLocation";
            this.txtFolderLocation.Size = new Size(191, 20);
            this.txtFolderLocation.TabIndex = 15;

            this.label3.AutoSize = true;
            this.label3.Location = new Point(99, 152);
            this.label3.Name = "label3";
            this.label3.Size = new Size(101, 13);
            this.label3.TabIndex = 14;
            this.label3.Text = "Data Row Delimiter:";

            this.label2.AutoSize = true;
            this.label2.Location = new Point(99, 126);
            this.label2.Name = "label2";
            this.label2.Size = new Size(101, 13);
            this.label2.TabIndex = 13;
            this.label2.Text = "Data Field Delimiter:";

            this.label1.AutoSize = true;
            this.label1.Location = new Point(69, 100);
            this.label1.Name = "label1";
            this.label1.Size = new Size(131, 13);
            this.label1.TabIndex = 12;
            this.label1.Text = "CSV Files Folder Location:";

            this.label17.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.label17.BackColor = Color.FromArgb(120, 192, 241);
            this.label17.Font = new Font("Trebuchet MS", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.label17.ForeColor = Color.White;
            this.label17.Location = new Point(12, 9);
            this.label17.Name = "label17";
            this.label17.Padding = new Padding(5, 6, 5, 6);
            this.label17.Size = new Size(469, 31);
            this.label17.TabIndex = 23;
            this.label17.Text = "Enter settings to obtain data from a CSV Text File.";

            this.txtDataSourceLabel.Location = new Point(209, 53);
            this.txtDataSourceLabel.Name = "txtDataSourceLabel";
            this.txtDataSourceLabel.Size = new Size(191, 20);
            this.txtDataSourceLabel.TabIndex = 35;

            this.label6.AutoSize = true;
            this.label6.Location = new Point(101, 56);
            this.label6.Name = "label6";
            this.label6.Size = new Size(99, 13);
            this.label6.TabIndex = 36;
            this.label6.Text = "Data Source Label:";

            this.txtDataFieldEscapingCharacter.Location = new Point(209, 201);
            this.txtDataFieldEscapingCharacter.Name = "txtDataFieldEscapingCharacter";
            this.txtDataFieldEscapingCharacter.Size = new Size(191, 20);
            this.txtDataFieldEscapingCharacter.TabIndex = 38;

            this.label5.AutoSize = true;
            this.label5.Location = new Point(49, 204);
            this.label5.Name = "label5";
            this.label5.Size = new Size(154, 13);
            this.label5.TabIndex = 37;
            this.label5.Text = "Data Field Escaping Character:";

            this.btnFolderLocationLocate.Location = new Point(406, 95);
            this.btnFolderLocationLocate.Name = "btnFolderLocationLocate";
            this.btnFolderLocationLocate.Size = new Size(75, 23);
            this.btnFolderLocationLocate.TabIndex = 39;
            this.btnFolderLocationLocate.Text = "Locate";
            this.btnFolderLocationLocate.UseVisualStyleBackColor = true;
            this.btnFolderLocationLocate.Click += new EventHandler(this.btnFolderLocationLocate_Click);

            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(493, 279);
            this.Controls.Add(this.btnFolderLocationLocate);
            this.Controls.Add(this.txtDataFieldEscapingCharacter);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.txtDataSourceLabel);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label17);
            this.Controls.Add(this.txtDataFieldEnclosingCharacter);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnSaveSettings);
            this.Controls.Add(this.txtDataRowDelimiter);
            this.Controls.Add(this.txtDataFieldDelimiter);
            this.Controls.Add(this.txtFolderLocation);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.Name = "AdaptorDataSourceCSVForm";
            this.Text = "CSV Text File Settings";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
