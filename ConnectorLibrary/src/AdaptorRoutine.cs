/*
 * Creates, loads, edits and deletes connector adaptor routines in a local SQLite database, mirrors
 * them into Windows Forms controls, and sends HTML email notifications over SMTP. A new routine is
 * inserted and its settings and default data fields are copied from its routine type's template
 * rows, all in one transaction; deletion removes the same three tables' rows in one transaction.
 * Loading runs as a chain: the routine types for an adaptor type fill one combo box, the first
 * type's routines fill the routine combo box, and the first routine's fields and settings fill two
 * grids. The settings grid's column layout is fixed by the PROPERTIES_TABLE_COLUMN constants,
 * which the validating and value-changed handlers also use to find a row's value, id and
 * validation type. Single queries go through LocalDatabaseConnector, whose dbResult carries a
 * success flag, rows, row count and message, while multi-step changes open their own connection
 * and transaction.
 */
using System;
using System.Windows.Forms;
using System.Data.SQLite;
using System.Data;
using System.Collections.Generic;
using System.Net.Mail;
using System.Net;
using System.Drawing;
using System.IO;

namespace ConnectorLibrary
{
    /**
     * Class containing all the back-end code relating to a connector adaptor routine
     */
    public class AdaptorRoutine
    {
        /// <summary>
        /// Column indexes of the settings grid filled by loadRoutineFormSettings: 0 holds the
        /// setting id, 1 the label, 2 the value, 3 the description and 4 the validation type name.
        /// The values passed to Rows.Add must keep this order so the validation and save handlers
        /// read the right cells.
        /// </summary>
        public const int PROPERTIES_TABLE_COLUMN_SETTING_ID = 0;
        public const int PROPERTIES_TABLE_COLUMN_SETTING_LABEL = 1;
        public const int PROPERTIES_TABLE_COLUMN_SETTING_VALUE = 2;
        public const int PROPERTIES_TABLE_COLUMN_SETTING_DESC = 3;
        /// <summary>
        /// Column 4 holds the ValueValidationRegex text, which
        /// validatingAdaptorRoutinePropertiesFormCell treats as a type name such as STRING, INTEGER
        /// or DATE rather than as a pattern.
        /// </summary>
        public const int PROPERTIES_TABLE_COLUMN_VALIDATION = 4;
        /**
         * Create an adaptor routine of a routine type for the connector adaptor
         */
        public static bool createRoutine(int connectorAdaptorID, int adaptorRoutineTypeID, String databaseFile, out String message)
        {
            // Stays false until all three inserts pass, and decides both the return value and
            // whether the transaction is rolled back below.
            bool success = false;
            message = "";
            try
            {
                // A direct connection is used here instead of LocalDatabaseConnector because the
                // routine row, its settings and its fields must share one transaction and one
                // connection, which last_insert_rowid also depends on.
                using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + databaseFile))
                {
                    conn.Open();
                    using (SQLiteTransaction transaction = conn.BeginTransaction())
                    {
                        try
                        {
                            SQLiteCommand command = new SQLiteCommand(conn);
                            int createRoutineRows = 0;
                            // Holds -1 until the new row's id is read back; a value that is not
                            // positive stops the copying of settings and fields.
                            int adaptorRoutineID = -1;

                            /*=====ADAPTOR ROUTINE - START=====*/
                            string createRoutineQuery = "INSERT INTO adaptor_routine (AdaptorRoutineType_id, RoutineLabel, DestinationEntity, DestinationCondition, IsUserDefined, ConnectorAdaptor_id) VALUES (" + adaptorRoutineTypeID + ", 'New Routine', '', '', 'N', " + connectorAdaptorID + ")";
                            // The new routine is created with the label 'New Routine', a blank
                            // destination entity and condition, and IsUserDefined 'N';
                            // updateRoutine is what renames it later.
                            command.CommandText = createRoutineQuery;
                            createRoutineRows = command.ExecuteNonQuery();

                            // Exactly one inserted row is required; any other count skips every
                            // later step, sets the failure message and leads to the rollback.
                            if (createRoutineRows == 1)
                            {
                                // last_insert_rowid is per connection, so it returns the id of the
                                // row just inserted through this command's connection.
                                command.CommandText = "select last_insert_rowid()";
                                adaptorRoutineID = Convert.ToInt32(command.ExecuteScalar());

                                if (adaptorRoutineID > 0)
                                {
                                    /*=====ADAPTOR ROUTINE PROPERTIES - START=====*/
                                    command.CommandText = "INSERT INTO adaptor_routine_property (PropertyName, PropertyLabel, PropertyValue, PropertyDescription, ValueValidationRegex, IsEditable, AdaptorRoutine_id, AdaptorRoutineTypeProperty_id) SELECT PropertyName, PropertyLabel, PropertyValue, PropertyDescription, ValueValidationRegex, IsEditable, " + adaptorRoutineID + ", AdaptorRoutineTypeProperty_id FROM adaptor_routine_type_property WHERE AdaptorRoutineType_id = " + adaptorRoutineTypeID;

                                    // Settings are copied from the routine type's template rows
                                    // with the new routine id put in their place. ExecuteNonQuery
                                    // returns the number of inserted rows, so a type with no
                                    // template settings returns 0 and still passes the > -1 check.
                                    if (command.ExecuteNonQuery() > -1)
                                    {
                                        /*=====ADAPTOR ROUTINE PROPERTIES - END=====*/
                                        /*=====ADAPTOR ROUTINE DATA FIELDS - START=====*/
                                        command.CommandText = "INSERT INTO adaptor_routine_field (AdaptorRoutine_id, SourceField, SourceFieldLabel, DestinationField, DestinationFieldLabel, DestinationDataType, DestinationDataLength, IsUserDefined, IsMandatory, IsEditable, IsActive, AdaptorRoutineTypeField_id) SELECT "+adaptorRoutineID+", SourceField, SourceFieldLabel, DestinationField, DestinationFieldLabel, DestinationDataType, DestinationDataLength, 'N', IsMandatory, IsEditable, IsActive, AdaptorRoutineTypeField_id FROM adaptor_routine_type_field WHERE ListedByDefault='Y' AND AdaptorRoutineType_id = " + adaptorRoutineTypeID;

                                        // Only template fields marked ListedByDefault='Y' are
                                        // copied, each with IsUserDefined forced to 'N'; as with
                                        // the settings, zero copied fields still counts as
                                        // success.
                                        if (command.ExecuteNonQuery() > -1)
                                        {
                                            /*=====ADAPTOR ROUTINE DATA FIELDS - END=====*/
                                            success = true;
                                            // Commit happens only on this path, after all three
                                            // inserts; e.g. a type with two template settings and
                                            // three default fields commits one routine row, two
                                            // settings and three fields, six rows in all.
                                            transaction.Commit();
                                        }
                                        else
                                        {
                                            message = "Routine's fields failed to be created in the Connector's database.";
                                        }
                                    }
                                    else
                                    {
                                        message = "Routine's settings failed to be created in the Connector's database.";
                                    }
                                }
                                else
                                {
                                    message = "Routine failed to be created in the Connector's database.";
                                }
                            }
                            else
                            {
                                message = "Routine failed to be created in the Connector's database.";
                            }
                            /*=====ADAPTOR ROUTINE - END=====*/

                            if (!success)
                            {
                                // Rolls back the routine row inserted above when a later step
                                // failed, so a routine with missing settings or fields is not left
                                // in the database.
                                transaction.Rollback();
                            }
                        }
                        catch (Exception e)
                        {
                            // The full exception text, including its stack trace, is handed back
                            // through message for the caller to show.
                            message = e.ToString();
                            transaction.Rollback();
                        }
                        finally
                        {
                            // Runs after Commit or Rollback; the enclosing using blocks also
                            // dispose the transaction and connection.
                            conn.Close();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Catches failures outside the inner try, such as the connection failing to open
                // or BeginTransaction throwing; success is still false then.
                message = e.ToString();
            }
            return success;
        }

        /**
         * Start loading in the connector's routine types into the form
         */
        public static void loadRoutineTypesForm(int connectorAdaptorID, int adaptorTypeID, String databaseFile, ComboBox cmbAdaptorRoutineTypes, ComboBox cmbAdaptorRoutines, TextBox txtAdaptorRoutineLabel, DataGridView dgvAdaptorRoutineFields, DataGridView dgvAdaptorRoutineProperties)
        {
            // Routine types are filtered by connector type id and sorted by label, so the first
            // row, which decides the routines loaded next, is the alphabetically first type.
            String loadRoutineTypesQuery = "SELECT AdaptorRoutineType_id, RoutineTypeLabel, RoutineTypeDescription FROM adaptor_routine_type WHERE ConnectorType_id = " + adaptorTypeID + " ORDER BY RoutineTypeLabel ASC";
            dbResult loadRoutineTypesResult = LocalDatabaseConnector.executeQuery(loadRoutineTypesQuery, databaseFile);

            // A failed query shows the dbResult message and leaves every control untouched.
            if (loadRoutineTypesResult.result)
            {
                try
                {
                    // With at least one type, the seven-argument overload below is called for the
                    // first type before this combo box is bound, filling the routine combo box,
                    // label box and both grids; with no types those controls keep their previous
                    // contents.
                    if (loadRoutineTypesResult.resultSet.Rows.Count > 0)
                    {
                        /*
                         * Attempt to load in the routine assigned to the first routine type provided in the resultset we just created
                         */
                        loadRoutineTypesForm(connectorAdaptorID, Convert.ToInt32(loadRoutineTypesResult.resultSet.Rows[0]["AdaptorRoutineType_id"]), databaseFile, cmbAdaptorRoutines, txtAdaptorRoutineLabel, dgvAdaptorRoutineFields, dgvAdaptorRoutineProperties);
                    }

                    // Binding the whole DataTable lets the combo show RoutineTypeLabel while
                    // SelectedValue returns AdaptorRoutineType_id.
                    cmbAdaptorRoutineTypes.DataSource = loadRoutineTypesResult.resultSet;
                    cmbAdaptorRoutineTypes.DisplayMember = "RoutineTypeLabel";
                    cmbAdaptorRoutineTypes.ValueMember = "AdaptorRoutineType_id";
                }
                catch (InvalidCastException exc)
                {
                    // Only InvalidCastException is caught here, e.g. Convert.ToInt32 on a DBNull
                    // id; other exceptions reach the caller.
                    MessageBox.Show("An error has occurred whilst trying to load in the routine types for the connector. \nTechnical details: " + exc.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            else
            {
                MessageBox.Show("An error has occurred whilst trying to load in the routine types for the connector. \nTechnical details: " + loadRoutineTypesResult.message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /**
         * Start loading in routines for a routine type
         **/
        public static void loadRoutineTypesForm(int connectorAdaptorID, int adaptorRoutineTypeID, String databaseFile, ComboBox cmbAdaptorRoutines, TextBox txtAdaptorRoutineLabel, DataGridView dgvAdaptorRoutineFields, DataGridView dgvAdaptorRoutineProperties)
        {
            // Routines are limited to both the routine type and the connector adaptor and sorted
            // by label, so the routine shown first is the alphabetically first one of this type.
            String loadRoutineTypeRoutinesQuery = "SELECT AdaptorRoutine_id, AdaptorRoutineType_id, RoutineLabel FROM adaptor_routine WHERE AdaptorRoutineType_id = " + adaptorRoutineTypeID + " AND ConnectorAdaptor_id = " + connectorAdaptorID + " ORDER BY RoutineLabel ASC";
            dbResult loadRoutineTypeRoutinesResult = LocalDatabaseConnector.executeQuery(loadRoutineTypeRoutinesQuery, databaseFile);

            if (loadRoutineTypeRoutinesResult.result)
            {
                try
                {
                    // The label box and both grids are filled from the first routine only; with no
                    // routines they are not cleared here and keep what an earlier load put in
                    // them.
                    if (loadRoutineTypeRoutinesResult.resultSet.Rows.Count > 0)
                    {
                        txtAdaptorRoutineLabel.Text = loadRoutineTypeRoutinesResult.resultSet.Rows[0]["RoutineLabel"].ToString();
                        /*
                         * Attempt to load in the routine's details provided in the resultset we just created
                         */
                        loadRoutineFormDetail(Convert.ToInt32(loadRoutineTypeRoutinesResult.resultSet.Rows[0]["AdaptorRoutine_id"]), Convert.ToInt32(loadRoutineTypeRoutinesResult.resultSet.Rows[0]["AdaptorRoutineType_id"]), databaseFile, dgvAdaptorRoutineFields, dgvAdaptorRoutineProperties);
                    }

                    // The combo is bound after the detail load, the same order as for routine
                    // types; its SelectedValue is what updateRoutine later uses as the routine id.
                    cmbAdaptorRoutines.DataSource = loadRoutineTypeRoutinesResult.resultSet;
                    cmbAdaptorRoutines.DisplayMember = "RoutineLabel";
                    cmbAdaptorRoutines.ValueMember = "AdaptorRoutine_id";
                }
                catch (InvalidCastException exc)
                {
                    MessageBox.Show("An error has occurred whilst trying to load in the routine types for the connector. \nTechnical details: " + exc.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            else
            {
                MessageBox.Show("An error has occurred whilst trying to load in the routine types for the connector. \nTechnical details: " + loadRoutineTypeRoutinesResult.message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /**
         * Load in the details of the routine into the form
         **/
        public static void loadRoutineFormDetail(int adaptorRoutineID, int adaptorRoutineTypeID, String databaseFile, DataGridView dgvAdaptorRoutineFields, DataGridView dgvAdaptorRoutineProperties)
        {
            // Fields and settings load independently: a failed query or cast error in the fields
            // step shows its own message box and the settings step still runs.
            loadRoutineFormDataFields(adaptorRoutineID, adaptorRoutineTypeID, databaseFile, dgvAdaptorRoutineFields);
            loadRoutineFormSettings(adaptorRoutineID, databaseFile, dgvAdaptorRoutineProperties);
        }

        /**
         * Load in the data fields related to this routine
         **/
        private static void loadRoutineFormDataFields(int adaptorRoutineID, int adaptorRoutineTypeID, String databaseFile, DataGridView dgvAdaptorRoutineFields)
        {
            // Each column is aliased to its bare name so rows can be read by those names below;
            // fields come back ordered by their id.
            String loadRoutineFormDataFieldsQuery = "SELECT AdaptorRoutineField_id, adaptor_routine_field.SourceField AS SourceField, adaptor_routine_field.SourceFieldLabel AS SourceFieldLabel, adaptor_routine_field.DestinationField AS DestinationField, adaptor_routine_field.DestinationFieldLabel AS DestinationFieldLabel, adaptor_routine_field.DestinationDataType AS DestinationDataType, adaptor_routine_field.DestinationDataLength AS DestinationDataLength, adaptor_routine_field.IsMandatory AS IsMandatory, adaptor_routine_field.IsEditable AS IsEditable, adaptor_routine_field.IsActive AS IsActive FROM adaptor_routine_field WHERE AdaptorRoutine_id = " + adaptorRoutineID + " ORDER BY AdaptorRoutineField_id ASC";
            dbResult loadRoutineFormDataFieldsResult = LocalDatabaseConnector.executeQuery(loadRoutineFormDataFieldsQuery, databaseFile);

            if (loadRoutineFormDataFieldsResult.result)
            {
                try
                {
                    // The grid is cleared before any row is added, so an empty result leaves it
                    // empty instead of showing the previous routine's fields.
                    dgvAdaptorRoutineFields.Rows.Clear();
                    if (loadRoutineFormDataFieldsResult.resultSet.Rows.Count > 0)
                    {
                        for (int currentIndex = 0; currentIndex < loadRoutineFormDataFieldsResult.resultSet.Rows.Count; currentIndex++)
                        {
                            // Text for the active column when it is replaced by a read-only text
                            // cell below; it becomes "No" once the row is known to be inactive.
                            String isActiveString = "Yes";

                            bool isActive = false;
                            // Only the exact text "Y" counts as active. A DBNull in any of these
                            // (String) casts throws InvalidCastException, which ends the loop and
                            // keeps the rows already added.
                            if ((String)loadRoutineFormDataFieldsResult.resultSet.Rows[currentIndex]["IsActive"] == "Y")
                            {
                                isActive = true;
                            }

                            // Any IsEditable value other than "Y", including lower-case "y", makes
                            // the row read-only.
                            bool isEditable = true;
                            if ((String)loadRoutineFormDataFieldsResult.resultSet.Rows[currentIndex]["IsEditable"] != "Y")
                            {
                                isEditable = false;
                            }

                            bool isMandatory = false;
                            if ((String)loadRoutineFormDataFieldsResult.resultSet.Rows[currentIndex]["IsMandatory"] == "Y")
                            {
                                isMandatory = true;
                            }

                            // Grid column order is 0 field id, 1 active check box, 2 source label,
                            // 3 source field, 4 destination label, 5 destination field, 6 data
                            // type, 7 data length; columns 3 and 5 get empty placeholders that the
                            // combo box cells below replace.
                            dgvAdaptorRoutineFields.Rows.Add(Convert.ToInt32(loadRoutineFormDataFieldsResult.resultSet.Rows[currentIndex]["AdaptorRoutineField_id"]).ToString(), isActive, (String)loadRoutineFormDataFieldsResult.resultSet.Rows[currentIndex]["SourceFieldLabel"], "", (String)loadRoutineFormDataFieldsResult.resultSet.Rows[currentIndex]["DestinationFieldLabel"], "", (String)loadRoutineFormDataFieldsResult.resultSet.Rows[currentIndex]["DestinationDataType"], (String)loadRoutineFormDataFieldsResult.resultSet.Rows[currentIndex]["DestinationDataLength"]);

                            // Each combo cell is given a single item, the stored field name,
                            // before its Value is set, so the value matches an entry in the cell's
                            // list.
                            DataGridViewComboBoxCell sourceComboCell = new DataGridViewComboBoxCell();
                            sourceComboCell.Items.Add((String)loadRoutineFormDataFieldsResult.resultSet.Rows[currentIndex]["SourceField"]);
                            dgvAdaptorRoutineFields[3, currentIndex] = sourceComboCell;
                            dgvAdaptorRoutineFields[3, currentIndex].Value = (String)loadRoutineFormDataFieldsResult.resultSet.Rows[currentIndex]["SourceField"];

                            // Same single-item pattern for the destination field in column 5.
                            DataGridViewComboBoxCell destinationComboCell = new DataGridViewComboBoxCell();
                            destinationComboCell.Items.Add((String)loadRoutineFormDataFieldsResult.resultSet.Rows[currentIndex]["DestinationField"]);
                            dgvAdaptorRoutineFields[5, currentIndex] = destinationComboCell;
                            dgvAdaptorRoutineFields[5, currentIndex].Value = (String)loadRoutineFormDataFieldsResult.resultSet.Rows[currentIndex]["DestinationField"];

                            // Inactive rows get a light grey background across all cells; e.g.
                            // IsActive 'N' gives a grey row and sets isActiveString to "No".
                            if (!isActive)
                            {
                                dgvAdaptorRoutineFields.Rows[currentIndex].DefaultCellStyle.BackColor = Color.LightGray;
                                isActiveString = "No";
                            }

                            // Non-editable rows lock columns 1 to 7, leaving only the id column
                            // unlocked, and then swap column 1's check box for a read-only text
                            // cell showing Yes or No.
                            if (!isEditable)
                            {
                                dgvAdaptorRoutineFields[1, currentIndex].ReadOnly = true;
                                dgvAdaptorRoutineFields[1, currentIndex].Style.BackColor = Color.MistyRose;
                                dgvAdaptorRoutineFields[2, currentIndex].ReadOnly = true;
                                dgvAdaptorRoutineFields[3, currentIndex].ReadOnly = true;
                                dgvAdaptorRoutineFields[4, currentIndex].ReadOnly = true;
                                dgvAdaptorRoutineFields[5, currentIndex].ReadOnly = true;
                                dgvAdaptorRoutineFields[6, currentIndex].ReadOnly = true;
                                dgvAdaptorRoutineFields[7, currentIndex].ReadOnly = true;

                                DataGridViewTextBoxCell activeCell = new DataGridViewTextBoxCell();
                                activeCell.Value = isActiveString;
                                // The new text cell replaces the check box cell placed by
                                // Rows.Add, so the active flag can no longer be toggled in this
                                // row.
                                dgvAdaptorRoutineFields[1, currentIndex] = activeCell;
                                activeCell.ReadOnly = true;
                            }

                            // Mandatory rows also get the read-only Yes/No text cell in column 1,
                            // so the field cannot be switched off, while their other columns stay
                            // editable when IsEditable is 'Y'. A row that is both mandatory and
                            // non-editable has column 1 replaced twice with the same text.
                            if(isMandatory)
                            {
                                DataGridViewTextBoxCell activeCell = new DataGridViewTextBoxCell();
                                activeCell.Value = isActiveString;
                                dgvAdaptorRoutineFields[1, currentIndex] = activeCell;
                                activeCell.ReadOnly = true;
                            }
                        }
                    }
                }
                catch (InvalidCastException exc)
                {
                    MessageBox.Show("An error has occurred whilst trying to load in the routine types for the connector. \nTechnical details: " + exc.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            else
            {
                MessageBox.Show("An error has occurred whilst trying to load in the routine types for the connector. \nTechnical details: " + loadRoutineFormDataFieldsResult.message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /**
         * Load in the settings related to this routine
         **/
        private static void loadRoutineFormSettings(int adaptorRoutineID, String databaseFile, DataGridView dgvAdaptorRoutineProperties)
        {
            // Settings are sorted by label, so a grid row index does not follow the setting id;
            // that is why the id is kept in column 0 for later saves.
            String loadRoutineFormSettingsQuery = "SELECT AdaptorRoutineProperty_id, PropertyLabel, PropertyValue, PropertyDescription, ValueValidationRegex, IsEditable FROM adaptor_routine_property WHERE AdaptorRoutine_id = " + adaptorRoutineID + " ORDER BY PropertyLabel ASC";
            dbResult loadRoutineFormSettingsResult = LocalDatabaseConnector.executeQuery(loadRoutineFormSettingsQuery, databaseFile);
            
            if (loadRoutineFormSettingsResult.result)
            {
                try
                {
                    // Cleared first so an empty result leaves no settings from a previously shown
                    // routine.
                    dgvAdaptorRoutineProperties.Rows.Clear();
                    if (loadRoutineFormSettingsResult.resultSet.Rows.Count > 0)
                    {
                        for (int currentIndex = 0; currentIndex < loadRoutineFormSettingsResult.resultSet.Rows.Count; currentIndex++)
                        {
                            // Only "Y" leaves a setting editable; any other value locks its value
                            // and description cells below.
                            bool isEditable = true;
                            if ((string)loadRoutineFormSettingsResult.resultSet.Rows[currentIndex]["IsEditable"] != "Y")
                            {
                                isEditable = false;
                            }

                            // Values go in the order fixed by the PROPERTIES_TABLE_COLUMN
                            // constants; the id is stored as text and converted back with
                            // Convert.ToInt32 when a value is saved. A DBNull in any text column
                            // throws InvalidCastException here.
                            dgvAdaptorRoutineProperties.Rows.Add(Convert.ToInt32(loadRoutineFormSettingsResult.resultSet.Rows[currentIndex]["AdaptorRoutineProperty_id"]).ToString(), (String)loadRoutineFormSettingsResult.resultSet.Rows[currentIndex]["PropertyLabel"], (String)loadRoutineFormSettingsResult.resultSet.Rows[currentIndex]["PropertyValue"], (String)loadRoutineFormSettingsResult.resultSet.Rows[currentIndex]["PropertyDescription"], (String)loadRoutineFormSettingsResult.resultSet.Rows[currentIndex]["ValueValidationRegex"]);
                            if (!isEditable)
                            {
                                // This locks column 3, the description, and column 2, the value,
                                // for non-editable settings.
                                dgvAdaptorRoutineProperties[AdaptorRoutine.PROPERTIES_TABLE_COLUMN_SETTING_DESC, currentIndex].Style.BackColor = Color.MistyRose;
                                dgvAdaptorRoutineProperties[AdaptorRoutine.PROPERTIES_TABLE_COLUMN_SETTING_DESC, currentIndex].ReadOnly = true;
                                dgvAdaptorRoutineProperties[AdaptorRoutine.PROPERTIES_TABLE_COLUMN_SETTING_VALUE, currentIndex].Style.BackColor = Color.MistyRose;
                                dgvAdaptorRoutineProperties[AdaptorRoutine.PROPERTIES_TABLE_COLUMN_SETTING_VALUE, currentIndex].ReadOnly = true;
                            }
                        }
                    }
                }
                catch (InvalidCastException exc)
                {
                    MessageBox.Show("An error has occurred whilst trying to load in the routine types for the connector. \nTechnical details: " + exc.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            else
            {
                MessageBox.Show("An error has occurred whilst trying to load in the routine types for the connector. \nTechnical details: " + loadRoutineFormSettingsResult.message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /**
         * Update an adaptor routine
         */
        public static void updateRoutine(int connectorAdaptorID, int adaptorRoutineID, string routineLabel, String databaseFile, ComboBox cmbAdaptorRoutines, TextBox txtAdaptorRoutineLabel, Button btnAdaptorRoutineSave)
        {
            // The button is disabled and relabelled while saving and restored afterwards on both
            // the success and error paths.
            btnAdaptorRoutineSave.Text = "Saving Routine";
            btnAdaptorRoutineSave.Enabled = false;
            // Single quotes are doubled for the SQL literal, e.g. Routine's copy becomes
            // 'Routine''s copy'.
            string updateRoutineQuery = "UPDATE adaptor_routine SET RoutineLabel = '" + routineLabel.Replace("'", "''") + "'";
            // The row to update is taken from the routine combo's SelectedValue and must also
            // belong to the given connector adaptor, so a routine of another adaptor matches zero
            // rows.
            updateRoutineQuery += " WHERE AdaptorRoutine_id = " + Convert.ToInt32(cmbAdaptorRoutines.SelectedValue) + " AND ConnectorAdaptor_id = " + connectorAdaptorID;
            dbResult updateRoutineResult = LocalDatabaseConnector.executeNonQuery(updateRoutineQuery, databaseFile);

            // Success needs exactly one updated row; the bound DataTable row at SelectedIndex then
            // gets the text box text, so the combo shows the new name without a reload.
            if (updateRoutineResult.result && updateRoutineResult.rowsAffected == 1)
            {
                ((DataTable)cmbAdaptorRoutines.DataSource).Rows[cmbAdaptorRoutines.SelectedIndex]["RoutineLabel"] = txtAdaptorRoutineLabel.Text;
            }
            else
            {
                // A query that ran but matched no row also ends up here.
                MessageBox.Show("An error has occurred whilst trying to update the routine. \nTechnical details: " + updateRoutineResult.message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            btnAdaptorRoutineSave.Text = "Save Routine";
            btnAdaptorRoutineSave.Enabled = true;
        }

        /**
         * Delete an adaptor routine
         **/
        public static void deleteRoutine(int connectorAdaptorID, int adaptorRoutineID, String databaseFile, ComboBox cmbAdaptorRoutines, TextBox txtAdaptorRoutineLabel, Button btnDeleteAdaptorRoutine)
        {
            // Stays false unless all three deletes run; it decides both the rollback and whether
            // the combo row is removed.
            bool success = false;
            btnDeleteAdaptorRoutine.Text = "Deleting Routine";
            btnDeleteAdaptorRoutine.Enabled = false;

            try
            {
                using (SQLiteConnection conn = new SQLiteConnection("Data Source=" + databaseFile))
                {
                    conn.Open();
                    using (SQLiteTransaction transaction = conn.BeginTransaction())
                    {
                        try
                        {
                            SQLiteCommand command = new SQLiteCommand(conn);

                            // Settings and fields are deleted before the routine row they refer
                            // to, all in one transaction so they go together or not at all.
                            string deletePropertiesQuery = "DELETE FROM adaptor_routine_property WHERE AdaptorRoutine_id = " + adaptorRoutineID;
                            command.CommandText = deletePropertiesQuery;
                            if (command.ExecuteNonQuery() > -1)
                            {
                                command.CommandText = "DELETE FROM adaptor_routine_field WHERE AdaptorRoutine_id = " + adaptorRoutineID;
                                if (command.ExecuteNonQuery() > -1)
                                {
                                    command.CommandText = "DELETE FROM adaptor_routine WHERE AdaptorRoutine_id = " + adaptorRoutineID;
                                    // The > -1 checks also pass when zero rows are deleted, so an
                                    // id with no matching rows still commits and counts as
                                    // success.
                                    if (command.ExecuteNonQuery() > -1)
                                    {
                                        success = true;
                                        transaction.Commit();
                                    }
                                }
                            }

                            if (!success)
                            {
                                transaction.Rollback();
                            }
                        }
                        catch (Exception)
                        {
                            // Any database error rolls back all three deletes; the exception is
                            // discarded and only the generic message box below reports the
                            // failure.
                            transaction.Rollback();
                        }
                        finally
                        {
                            conn.Close();
                        }
                    }
                }
            }
            catch (Exception) { }

            // The row removed is taken from the combo's SelectedIndex rather than found by id, so
            // the caller must pass the id of the currently selected routine; the label box is
            // cleared as well.
            if(success)
            {
                ((DataTable)cmbAdaptorRoutines.DataSource).Rows.RemoveAt(cmbAdaptorRoutines.SelectedIndex);
                txtAdaptorRoutineLabel.Text = "";
            }
            else
            {
                MessageBox.Show("Unable to delete the routine, please advise us of this issue.", "Unable to delete routine.", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            btnDeleteAdaptorRoutine.Text = "Delete Routine";
            btnDeleteAdaptorRoutine.Enabled = true;
        }

        /**
         * Validate a cell value when it's trying to validate
         **/
        public static void validatingAdaptorRoutinePropertiesFormCell(DataGridView dgvAdaptorRoutineProperties, int rowIndex, int columnIndex, object formattedCellValue)
        {
            // Only edits to the value column are checked; other columns pass without any error
            // text.
            if (columnIndex == AdaptorRoutine.PROPERTIES_TABLE_COLUMN_SETTING_VALUE)
            {
                // Clearing first means a previously rejected value loses its error as soon as a
                // valid one is entered.
                dgvAdaptorRoutineProperties.Rows[rowIndex].Cells[AdaptorRoutine.PROPERTIES_TABLE_COLUMN_SETTING_VALUE].ErrorText = String.Empty;

                // The validation type is read from column 4 of the same row, which was filled from
                // ValueValidationRegex.
                String validationType = dgvAdaptorRoutineProperties.Rows[rowIndex].Cells[AdaptorRoutine.PROPERTIES_TABLE_COLUMN_VALIDATION].Value.ToString();
                // formattedCellValue is the text being committed, so the check uses the new value
                // rather than the cell's stored one.
                String value = formattedCellValue.ToString();

                if (!String.IsNullOrWhiteSpace(validationType))
                {
                    // Matching is case-sensitive, and a name not listed here, like a blank one,
                    // adds no error.
                    switch (validationType)
                    {
                        case "STRING":
                            break;
                        // Compared in lower case, so "TRUE" and "False" pass while "yes" or "1"
                        // get the error.
                        case "BOOLEAN":
                            if (value.ToLower() != "true" && value.ToLower() != "false")
                            {
                                dgvAdaptorRoutineProperties.Rows[rowIndex].Cells[AdaptorRoutine.PROPERTIES_TABLE_COLUMN_SETTING_VALUE].ErrorText = "Please enter a value that is either \"true\" or \"false\"";
                            }
                            break;
                        // Each comma-separated entry must be accepted as an address by the
                        // MailMessage constructor, which throws on a malformed address; the
                        // messages are built only for this check. Empty entries are dropped, so a
                        // blank value or ",," passes.
                        case "EMAIL":
                            try
                            {
                                String[] emailRecipients = value.Split(new String[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                                for(int currentIndex = 0; currentIndex < emailRecipients.Length; currentIndex++)
                                {
                                    MailMessage mailTest = new MailMessage(emailRecipients[currentIndex], emailRecipients[currentIndex]);
                                }
                            }
                            catch (Exception)
                            {
                                dgvAdaptorRoutineProperties.Rows[rowIndex].Cells[AdaptorRoutine.PROPERTIES_TABLE_COLUMN_SETTING_VALUE].ErrorText = "Please enter a valid email address";
                            }
                            break;
                        // Only characters reported by Path.GetInvalidPathChars are checked; the
                        // directory does not have to exist.
                        case "FILESYSTEM_DIRECTORY":
                            if (value.IndexOfAny(Path.GetInvalidPathChars()) != -1)
                            {
                                dgvAdaptorRoutineProperties.Rows[rowIndex].Cells[AdaptorRoutine.PROPERTIES_TABLE_COLUMN_SETTING_VALUE].ErrorText = "Please enter a valid directory path";
                            }
                            break;
                        // Same character check as for directories; the file does not have to
                        // exist.
                        case "FILESYSTEM_FILE":
                            if (value.IndexOfAny(Path.GetInvalidPathChars()) != -1)
                            {
                                dgvAdaptorRoutineProperties.Rows[rowIndex].Cells[AdaptorRoutine.PROPERTIES_TABLE_COLUMN_SETTING_VALUE].ErrorText = "Please enter a valid file path";
                            }
                            break;
                        // Decimal.TryParse uses the current culture, so the accepted decimal
                        // separator follows the machine's settings.
                        case "DECIMAL":
                            decimal dec = 0;
                            if (!Decimal.TryParse(value, out dec))
                            {
                                dgvAdaptorRoutineProperties.Rows[rowIndex].Cells[AdaptorRoutine.PROPERTIES_TABLE_COLUMN_SETTING_VALUE].ErrorText = "Please enter a value that is a decimal number";
                            }
                            break;
                        // Values outside the Int32 range, such as 2147483648, and fractions such
                        // as 3.5 fail TryParse and get the error.
                        case "INTEGER":
                            int integer = 0;
                            if (!Int32.TryParse(value, out integer))
                            {
                                dgvAdaptorRoutineProperties.Rows[rowIndex].Cells[AdaptorRoutine.PROPERTIES_TABLE_COLUMN_SETTING_VALUE].ErrorText = "Please enter a value that is a whole number";
                            }
                            break;
                        // A four-digit year, two-digit month and two-digit day separated by
                        // hyphens are required; a trailing time part or a single-digit month
                        // fails.
                        case "DATE":
                            DateTime date;
                            if (!DateTime.TryParseExact(value, @"yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out date))
                            {
                                dgvAdaptorRoutineProperties.Rows[rowIndex].Cells[AdaptorRoutine.PROPERTIES_TABLE_COLUMN_SETTING_VALUE].ErrorText = "Please enter a value that uses the \"YYYY-MM-DD\" date format";
                            }
                            break;
                        // Needs a 24-hour time with seconds after a single space; a value without
                        // the seconds part fails.
                        case "DATETIME":
                            DateTime dateTime;
                            if (!DateTime.TryParseExact(value, @"yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out dateTime))
                            {
                                dgvAdaptorRoutineProperties.Rows[rowIndex].Cells[AdaptorRoutine.PROPERTIES_TABLE_COLUMN_SETTING_VALUE].ErrorText = "Please enter a value that uses the \"YYYY-MM-DD HH:MM:SS\" date time format";
                            }
                            break;
                    }
                }
            }
        }

        /**
         * Handle a "cell value changed" event for the adaptor routine properties form
         */
        public static void adaptorRoutinePropertiesFormCellValueChanged(DataGridView dgvAdaptorRoutineProperties, String databaseFile, int rowIndex, int columnIndex)
        {
            // A value is saved only when the changed cell carries no error text from the
            // validating handler; otherwise the edit stays in the grid and is not written to the
            // database.
            if (String.IsNullOrWhiteSpace(dgvAdaptorRoutineProperties.Rows[rowIndex].Cells[columnIndex].ErrorText))
            {
                // The setting id is read back from column 0, where it was stored as text;
                // whichever column changed, the value saved comes from column 2.
                int settingID = Convert.ToInt32(dgvAdaptorRoutineProperties.Rows[rowIndex].Cells[AdaptorRoutine.PROPERTIES_TABLE_COLUMN_SETTING_ID].Value);
                if(settingID > -1)
                {
                    String settingValue = "";
                    // A null cell value is saved as an empty string.
                    if(dgvAdaptorRoutineProperties.Rows[rowIndex].Cells[AdaptorRoutine.PROPERTIES_TABLE_COLUMN_SETTING_VALUE].Value != null)
                    {
                        settingValue = dgvAdaptorRoutineProperties.Rows[rowIndex].Cells[AdaptorRoutine.PROPERTIES_TABLE_COLUMN_SETTING_VALUE].Value.ToString();
                    }
                    // Quotes are doubled, as in updateRoutine, before the value goes into the SQL
                    // literal.
                    String updateSettingQueryString = "UPDATE adaptor_routine_property SET PropertyValue = '" + settingValue.Replace("'", "''") + "' WHERE AdaptorRoutineProperty_id = " + settingID;
                    dbResult updateSettingResult = LocalDatabaseConnector.executeNonQuery(updateSettingQueryString, databaseFile);

                    // Only an update touching exactly one row counts as saved; the grid is not
                    // reverted on failure, so it can then differ from the database.
                    if (updateSettingResult.rowsAffected == 1)
                    {
                    }
                    else
                    {
                        MessageBox.Show("Unable to save the routine property, please try again later or report this issue.", "Unable to save changes", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }

        /**
         * Send an email
         */
        public static WebResult sendEmailNotification(string outgoingSMTP, string outgoingSMTPUser, string outgoingSMTPPass, string emailSMTPEnableSSL, string emailSMTPPort, string emailSMTPTimeoutSeconds, string toEmailAddresses, string fromEmailAddress, string subject, string messageBody)
        {
            // Passes an empty attachment list so both overloads share one send path.
            return sendEmailNotification(outgoingSMTP, outgoingSMTPUser, outgoingSMTPPass, emailSMTPEnableSSL, emailSMTPPort, emailSMTPTimeoutSeconds, toEmailAddresses, fromEmailAddress, subject, messageBody, new List<Attachment>());
        }
        public static WebResult sendEmailNotification(string outgoingSMTP, string outgoingSMTPUser, string outgoingSMTPPass, string emailSMTPEnableSSL, string emailSMTPPort, string emailSMTPTimeoutSeconds, string toEmailAddresses, string fromEmailAddress, string subject, string messageBody, List<Attachment> attachments)
        {
            // The result starts as a failure and is switched to success only after Send returns,
            // so any exception leaves the fail status.
            WebResult result = new WebResult(WebResult.WEB_RESULT_STATUS_FAIL, "Email could not be sent out");
            try
            {
                // Recipients are split on commas with empty entries dropped; the first becomes the
                // MailMessage's To address and the rest are added after it. An empty list makes
                // emailRecipients[0] throw, which the catch turns into a failed result.
                String[] emailRecipients = toEmailAddresses.Split(new String[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                SmtpClient client = new SmtpClient(outgoingSMTP);
                MailMessage mailMsg = new MailMessage(fromEmailAddress, emailRecipients[0]);
                for (int currentIndex = 1; currentIndex < emailRecipients.Length; currentIndex++)
                {
                    mailMsg.To.Add(emailRecipients[currentIndex]);
                }

                // Credentials are set when either the user or the password is non-blank; with both
                // blank the client keeps its default credential settings.
                if (!String.IsNullOrWhiteSpace(outgoingSMTPUser) || !String.IsNullOrWhiteSpace(outgoingSMTPPass))
                {
                    NetworkCredential basicAuthenticationInfo = new NetworkCredential(outgoingSMTPUser, outgoingSMTPPass);
                    client.UseDefaultCredentials = false;
                    client.Credentials = basicAuthenticationInfo;
                }

                // Only the exact text "Y" enables SSL; "y" or "true" leaves it off.
                client.EnableSsl = emailSMTPEnableSSL == "Y" ? true : false;

                if (!String.IsNullOrWhiteSpace(emailSMTPPort))
                {
                    try
                    {
                        // A port that does not parse is ignored and the client's default port is
                        // kept.
                        client.Port = Convert.ToInt32(emailSMTPPort);
                    }
                    catch { }
                }

                // The caller's body is wrapped in this XHTML page with Arial 12px styling, so
                // messageBody is expected to be an HTML fragment; IsBodyHtml is set to match
                // below.
                String messageBodyPrepend = "<!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\" \"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\"><html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\" /><style>body{font-family: arial; font-size: 12px;}</style></head><body style=\"margin: 0;padding: 0; background-color: #ececec; font-family: arial; font-size: 12px; text-align: justify;\">";
                String messageBodyAppend = "</body></html>";

                //Set a timeout for transmitting this email, falling back to 20 seconds. If there is no timeout, it means that the email won't error out if it can't be sent out for whatever reason
                try
                {
                    // The setting is in seconds while SmtpClient.Timeout is in milliseconds, e.g.
                    // "30" gives 30000; text that does not parse, such as "abc", falls back to
                    // 20000.
                    client.Timeout = Convert.ToInt32(emailSMTPTimeoutSeconds) * 1000;
                }
                catch { client.Timeout = 20000; }

                mailMsg.Subject = subject;
                mailMsg.Body = messageBodyPrepend + messageBody + messageBodyAppend;
                mailMsg.IsBodyHtml = true;

                // A null list is allowed and just sends no attachments.
                if (attachments != null && attachments.Count > 0)
                {
                    foreach (Attachment attachment in attachments)
                    {
                        mailMsg.Attachments.Add(attachment);
                    }
                }

                // Send blocks until the server accepts the message or the timeout set above runs
                // out.
                client.Send(mailMsg);
                result.resultStatus = WebResult.WEB_RESULT_STATUS_SUCCESS;
            }
            catch (Exception e)
            {
                // Only the exception's Message is kept, and the status stays at the fail value set
                // at the start.
                result.message = "Unable to send out an email notification. Error: " + e.Message;
            }

            return result;
        }
    }
}
