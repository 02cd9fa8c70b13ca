using ConnectorLibrary;
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace AdaptorEllanor29
{
    public partial class AccountingSettingsForm : Form, IAccountingSettingsForm
    {
        #region Form Load Functions
        /// <summary>
        /// Function to load in the export data fields
        /// </summary>
        /// <param name="exportTypeID"></param>
        private void loadExportDataFields(int exportTypeID)
        {
            // The first SELECT takes rows linked to a data mapping field and labels them from
            // data_mapping_field. The second takes unlinked rows and returns empty FieldName and
            // FieldLabel, which the loop replaces with the destination columns. Both halves must
            // list the same columns in the same order for the UNION to work. UNION also drops rows
            // that are exact duplicates.
            string query = "SELECT AdaptorDataMappingField_id, SourceField, SourceFieldLabel, SetCustomSourceField, CustomSourceField, DestinationField, DestinationFieldLabel, data_mapping_field.DataMappingField_id AS DataMappingField_id, FieldName, FieldLabel, IsUserDefined, IsMandatory, IsEditable, IsActive " +
                      "FROM adaptor_data_mapping_field " +
                      "INNER JOIN adaptor_data_mapping ON (adaptor_data_mapping.AdaptorDataMapping_id = adaptor_data_mapping_field.AdaptorDataMapping_id) " +
                      "LEFT JOIN data_mapping_field ON (adaptor_data_mapping_field.DataMappingField_id = data_mapping_field.DataMappingField_id) " +
                      "WHERE adaptor_data_mapping.AdaptorDataMapping_id = '" + exportTypeID + "' AND adaptor_data_mapping_field.DataMappingField_id IS NOT NULL AND ConnectorAdaptor_id = " + connectorAdaptorID + " " +
                      "UNION " +
                      "SELECT AdaptorDataMappingField_id, SourceField, SourceFieldLabel, SetCustomSourceField, CustomSourceField, DestinationField, DestinationFieldLabel, DataMappingField_id, '' AS FieldName, '' AS FieldLabel, IsUserDefined, IsMandatory, IsEditable, IsActive " +
                      "FROM adaptor_data_mapping_field " +
                      "INNER JOIN adaptor_data_mapping ON (adaptor_data_mapping.AdaptorDataMapping_id = adaptor_data_mapping_field.AdaptorDataMapping_id) " +
                      "WHERE adaptor_data_mapping.AdaptorDataMapping_id = '" + exportTypeID + "' AND DataMappingField_id IS NULL AND ConnectorAdaptor_id = " + connectorAdaptorID + " " +
                      "ORDER BY IsActive DESC, FieldLabel, DestinationFieldLabel ASC";

            // dbResult.result is false when the query itself failed, and message then carries the
            // reason shown to the user.
            dbResult returnedValues = LocalDatabaseConnector.executeQuery(query, databaseFile);
            if (returnedValues.result)
            {
                // If a cast fails partway through, the rows already added stay in the grid and
                // formReady stays false, because the catch does not reset it.
                try
                {
                    //Set the form as not ready and clear the rows
                    formReady = false;
                    dgvExportDataFields.Rows.Clear();

                    //Add the field values in
                    if (returnedValues.resultSet.Rows.Count > 0)
                    {
                        for (int i = 0; i < returnedValues.resultSet.Rows.Count; i++)
                        {
                            //Check if the field is active
                            bool isActive = false;
                            // Only the exact string "Y" counts as true. Any other text, such as
                            // "y" or "N", counts as false. A non-string value, including DBNull,
                            // throws InvalidCastException, which the catch below reports.
                            if ((string)returnedValues.resultSet.Rows[i]["IsActive"] == "Y")
                            {
                                isActive = true;
                            }

                            //Check if the field is editable
                            bool isEditable = true;
                            // Editable is the reverse case: any value other than "Y" makes the row
                            // locked.
                            if ((string)returnedValues.resultSet.Rows[i]["IsEditable"] != "Y")
                            {
                                isEditable = false;
                            }

                            //Check to see if the field is mandatory
                            bool isMandatory = false;
                            if ((string)returnedValues.resultSet.Rows[i]["IsMandatory"] == "Y")
                            {
                                isMandatory = true;
                            }

                            //Check to see if we are setting the custom field or not
                            bool setCustomSourceField = false;
                            if ((string)returnedValues.resultSet.Rows[i]["SetCustomSourceField"] == "Y")
                            {
                                setCustomSourceField = true;
                            }

                            //Get the source field details
                            //NB: Order is source label then source field, but when we change the editable field it swaps back to destination
                            string fieldName = "";
                            string fieldLabel = "";
                            // Rows from the second half of the UNION have a null
                            // DataMappingField_id, so their name and label come from the
                            // destination columns instead of the empty strings.
                            if (returnedValues.resultSet.Rows[i]["DataMappingField_id"] != DBNull.Value)
                            {
                                fieldName = (string)returnedValues.resultSet.Rows[i]["FieldName"];
                                fieldLabel = (string)returnedValues.resultSet.Rows[i]["FieldLabel"];
                            }
                            else
                            {
                                fieldName = (string)returnedValues.resultSet.Rows[i]["DestinationField"];
                                fieldLabel = (string)returnedValues.resultSet.Rows[i]["DestinationFieldLabel"];
                            }

                            //Add in the row
                            dgvExportDataFields.Rows.Add(new object[] {
                    Convert.ToInt32(returnedValues.resultSet.Rows[i]["AdaptorDataMappingField_id"]).ToString(),
                    isActive, //Checkbox Box
                    fieldLabel, //Source Field (Hidden)
                    fieldName, //Destination Field (Set to Editable Text Box)
                    (string)returnedValues.resultSet.Rows[i]["SourceFieldLabel"], //Destination Field (Set to Combo Box)
                    (string)returnedValues.resultSet.Rows[i]["SourceField"], //Source Field (Hidden)
                    setCustomSourceField, //Set to custom source field
                    (string)returnedValues.resultSet.Rows[i]["CustomSourceField"], //Add in the Custom Source Field
                });

                            //Add in the formatting - if the field isn't active
                            if (!isActive)
                            {
                                // Row i of the grid matches row i of the result set, because the
                                // grid was cleared and rows are added in result order. Any
                                // filtering or skipping inside the loop would break this match.
                                dgvExportDataFields.Rows[i].DefaultCellStyle.BackColor = Color.LightGray;
                            }

                            //Change the formatting and lock the cells if the cell is un-editable
                            if (!isEditable)
                            {
                                // Column 1 holds the active checkbox. For a locked field it is
                                // swapped below for an empty read-only text cell, so it cannot be
                                // ticked.
                                dgvExportDataFields[1, i].ReadOnly = true;
                                dgvExportDataFields[1, i].Style.BackColor = Color.MistyRose;

                                //Change the check box to text value
                                DataGridViewTextBoxCell tbc = new DataGridViewTextBoxCell();
                                tbc.Value = "";
                                dgvExportDataFields[1, i] = tbc;
                                tbc.ReadOnly = true;

                                //Set the value to Yes or No
                                tbc = new DataGridViewTextBoxCell();
                                tbc.Value = "";
                                // Column 6 must be read while it still holds the boolean from the
                                // row. After the swap on the next lines it holds a string, and
                                // this cast would throw.
                                if ((bool)dgvExportDataFields[6, i].Value)
                                {
                                    tbc.Value = "yes";
                                }
                                dgvExportDataFields[6, i] = tbc;
                                tbc.ReadOnly = true;

                                //Change the value to readonly
                                ((DataGridViewTextBoxCell)dgvExportDataFields[7, i]).ReadOnly = true;

                            }

                            //Check to see if the field is mandatory and if we need to amend the cell to text only
                            if (isMandatory)
                            {
                                // A mandatory field cannot be switched off. Its checkbox becomes a
                                // blank read-only text cell, even when the field is editable.
                                DataGridViewTextBoxCell tbc = new DataGridViewTextBoxCell();
                                tbc.Value = "";
                                dgvExportDataFields[1, i] = tbc;
                                tbc.ReadOnly = true;
                            }
                        }
                    }

                    //Finally set the form as ready
                    formReady = true;
                }
                catch (InvalidCastException icex)
                {
                    MessageBox.Show("An error has occurred whilst trying to load in the export types for the connector. \n" +
                        "Technical details: " + icex.Message,
                        "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            else
            {
                MessageBox.Show("An error has occurred whilst trying to load in the export types for the connector. \n" +
                    "Technical details: " + returnedValues.message,
                    "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        #endregion

        #region Set Routine Functions

        /// <summary>
        /// Function to load in the routine types in the drop down
        /// </summary>
        private void loadRoutineTypes()
        {
            string query = "SELECT AdaptorRoutineType_id, RoutineTypeLabel, RoutineTypeDescription " +
                           "FROM adaptor_routine_type " +
                           "WHERE ConnectorType_id = " + CONNECTOR_TYPE_ID + " " +
                           "ORDER BY RoutineTypeLabel ASC";
            dbResult returnedValues = LocalDatabaseConnector.executeQuery(query, databaseFile);
            if (returnedValues.result)
            {
                try
                {
                    //Load in the first set of routine entries
                    if (returnedValues.resultSet.Rows.Count > 0)
                    {
                        // The first routine type's routines are loaded before the combo is bound,
                        // so the routine list and fields are filled when the type list first
                        // appears. routineFormLoaded is set only after binding.
                        loadRoutines(Convert.ToInt32(returnedValues.resultSet.Rows[0]["AdaptorRoutineType_id"]));
                    }

                    //Set the datasource and binding to the result set
                    cmbAdaptorRoutineTypes.DataSource = returnedValues.resultSet;
                    cmbAdaptorRoutineTypes.DisplayMember = "RoutineTypeLabel";
                    cmbAdaptorRoutineTypes.ValueMember = "AdaptorRoutineType_id";

                    //Set the form as loaded
                    routineFormLoaded = true;
                }
                catch (InvalidCastException icex)
                {
                    MessageBox.Show("An error has occurred whilst trying to load in the routine types for the connector. \n" +
                        "Technical details: " + icex.Message,
                        "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            else
            {
                MessageBox.Show("An error has occurred whilst trying to load in the routine types for the connector. \n" +
                    "Technical details: " + returnedValues.message,
                    "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }


        /// <summary>
        /// Function to reload the routines
        /// </summary>
        /// <param name="adaptorRoutineTypeID"></param>
        private void loadRoutines(int adaptorRoutineTypeID)
        {
            string query = "SELECT AdaptorRoutine_id, AdaptorRoutineType_id, RoutineLabel " +
                          "FROM adaptor_routine " +
                          "WHERE AdaptorRoutineType_id = " + adaptorRoutineTypeID + " " +
                          "ORDER BY RoutineLabel ASC";
            dbResult returnedValues = LocalDatabaseConnector.executeQuery(query, databaseFile);
            if (returnedValues.result)
            {
                try
                {
                    //Load in the first set of routine entries
                    if (returnedValues.resultSet.Rows.Count > 0)
                    {
                        // The first routine in label order is shown by default, with its label
                        // placed in the edit box.
                        txtAdaptorRoutineLabel.Text = returnedValues.resultSet.Rows[0]["RoutineLabel"].ToString();
                        // The routine type id is taken from the routine row, not from the
                        // argument.
                        loadRoutine(Convert.ToInt32(returnedValues.resultSet.Rows[0]["AdaptorRoutine_id"]), Convert.ToInt32(returnedValues.resultSet.Rows[0]["AdaptorRoutineType_id"]));
                    }

                    //Set the datasource and binding to the result set
                    cmbAdaptorRoutines.DataSource = returnedValues.resultSet;
                    cmbAdaptorRoutines.DisplayMember = "RoutineLabel";
                    cmbAdaptorRoutines.ValueMember = "AdaptorRoutine_id";
                }
                catch (InvalidCastException icex)
                {
                    MessageBox.Show("An error has occurred whilst trying to load in the routine types for the connector. \n" +
                        "Technical details: " + icex.Message,
                        "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            else
            {
                MessageBox.Show("An error has occurred whilst trying to load in the routine types for the connector. \n" +
                    "Technical details: " + returnedValues.message,
                    "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Function to load the routine
        /// </summary>
        /// <param name="adaptorRoutineID"></param>
        private void loadRoutine(int adaptorRoutineID, int adaptorRoutineTypeID)
        {
            //Load the routine data fields
            loadRoutineDataFields(adaptorRoutineID, adaptorRoutineTypeID);

            //Load the routine settings
            loadRoutineSettings(adaptorRoutineID);
        }

        /// <summary>
        /// Function to load the data fields for a connector
        /// </summary>
        /// <param name="adaptorRoutineID"></param>
        private void loadRoutineDataFields(int adaptorRoutineID, int adaptorRoutineTypeID)
        {
            string query = "SELECT AdaptorRoutineField_id, " +
                           "   adaptor_routine_field.SourceField AS SourceField, " +
                           "   adaptor_routine_field.SourceFieldLabel AS SourceFieldLabel, " +
                           "   adaptor_routine_field.DestinationField AS DestinationField, " +
                           "   adaptor_routine_field.DestinationFieldLabel AS DestinationFieldLabel, " +
                           "   adaptor_routine_field.DestinationDataType AS DestinationDataType, " +
                           "   adaptor_routine_field.DestinationDataLength AS DestinationDataLength, " +
                           "   adaptor_routine_field.IsMandatory AS IsMandatory, " +
                           "   adaptor_routine_field.IsEditable AS IsEditable, " +
                           "   adaptor_routine_field.IsActive AS IsActive " +
                           "FROM adaptor_routine_field " +
                           "WHERE AdaptorRoutine_id = " + adaptorRoutineID + " " +
                           "ORDER BY AdaptorRoutineField_id ASC";

            dbResult returnedValues = LocalDatabaseConnector.executeQuery(query, databaseFile);
            if (returnedValues.result)
            {
                try
                {
                    //Set the form as not being loaded and clear the existing properties
                    formReady = false;
                    dgvAdaptorRoutineFields.Rows.Clear();

                    if (returnedValues.resultSet.Rows.Count > 0)
                    {
                        //Add in the values to the properties grid view
                        for (int i = 0; i < returnedValues.resultSet.Rows.Count; i++)
                        {
                            // Holds "Yes" or "No" for rows whose checkbox is replaced by a text
                            // cell. It is set to "No" further down when the field is inactive.
                            string isActiveString = "Yes";

                            //Check if the field is active
                            bool isActive = false;
                            if ((string)returnedValues.resultSet.Rows[i]["IsActive"] == "Y")
                            {
                                isActive = true;
                            }

                            //Check if the field is editable
                            bool isEditable = true;
                            if ((string)returnedValues.resultSet.Rows[i]["IsEditable"] != "Y")
                            {
                                isEditable = false;
                            }

                            //Check to see if the field is mandatory
                            bool isMandatory = false;
                            if ((string)returnedValues.resultSet.Rows[i]["IsMandatory"] == "Y")
                            {
                                isMandatory = true;
                            }

                            //Add in the row
                            dgvAdaptorRoutineFields.Rows.Add(new object[] {
                                Convert.ToInt32(returnedValues.resultSet.Rows[i]["AdaptorRoutineField_id"]).ToString(),
                                isActive, //Checkbox Box
                                (string)returnedValues.resultSet.Rows[i]["SourceFieldLabel"], //Source Field (Hidden)
                                "", //Destination Field (Set to Editable Text Box)
                                (string)returnedValues.resultSet.Rows[i]["DestinationFieldLabel"], //Destination Field (Set to Combo Box)
                                "", //Source Field (Hidden)
                                (string)returnedValues.resultSet.Rows[i]["DestinationDataType"],
                                (string)returnedValues.resultSet.Rows[i]["DestinationDataLength"],
                            });

                            //Set the source order value for the combo box - Source
                            DataGridViewComboBoxCell cmbc = new DataGridViewComboBoxCell();
                            // A DataGridView combo cell only accepts a value found in its Items.
                            // The single stored value is added before Value is set, so the grid
                            // does not raise a data error.
                            cmbc.Items.Add((string)returnedValues.resultSet.Rows[i]["SourceField"]);
                            dgvAdaptorRoutineFields[3, i] = cmbc;
                            dgvAdaptorRoutineFields[3, i].Value = (string)returnedValues.resultSet.Rows[i]["SourceField"];

                            //Set the source order value for the combo box - Destination
                            DataGridViewComboBoxCell cmbc2 = new DataGridViewComboBoxCell();
                            cmbc2.Items.Add((string)returnedValues.resultSet.Rows[i]["DestinationField"]);
                            dgvAdaptorRoutineFields[5, i] = cmbc2;
                            dgvAdaptorRoutineFields[5, i].Value = (string)returnedValues.resultSet.Rows[i]["DestinationField"];
                            /////////
                            //Formatting
                            /////////
                            //Add in the formatting - if the field isn't active
                            if (!isActive)
                            {
                                dgvAdaptorRoutineFields.Rows[i].DefaultCellStyle.BackColor = Color.LightGray;
                                isActiveString = "No";
                            }

                            //Change the formatting and lock the cells if the cell is un-editable
                            if (!isEditable)
                            {
                                // A locked routine field has every column read-only, not only the
                                // checkbox.
                                dgvAdaptorRoutineFields[1, i].ReadOnly = true;
                                dgvAdaptorRoutineFields[1, i].Style.BackColor = Color.MistyRose;
                                dgvAdaptorRoutineFields[2, i].ReadOnly = true;
                                dgvAdaptorRoutineFields[3, i].ReadOnly = true;
                                dgvAdaptorRoutineFields[4, i].ReadOnly = true;
                                dgvAdaptorRoutineFields[5, i].ReadOnly = true;
                                dgvAdaptorRoutineFields[6, i].ReadOnly = true;
                                dgvAdaptorRoutineFields[7, i].ReadOnly = true;

                                //Change the checkbox to a text column and add in the correct value
                                DataGridViewTextBoxCell tbc = new DataGridViewTextBoxCell();
                                tbc.Value = isActiveString;
                                // The replacing text cell shows "Yes" or "No" so the active state
                                // stays visible after the checkbox is removed.
                                dgvAdaptorRoutineFields[1, i] = tbc;
                                tbc.ReadOnly = true;
                            }


                            //Check to see if the field is mandatory and if we need to amend the cell to text only
                            if (isMandatory)
                            {
                                // A mandatory field shows its active state as read-only text, so
                                // it cannot be turned off.
                                DataGridViewTextBoxCell tbc = new DataGridViewTextBoxCell();
                                tbc.Value = isActiveString;
                                dgvAdaptorRoutineFields[1, i] = tbc;
                                tbc.ReadOnly = true;
                            }
                        }
                    }

                    //Set the form as ready
                    formReady = true;
                }
                catch (InvalidCastException icex)
                {
                    MessageBox.Show("An error has occurred whilst trying to load in the routine types for the connector. \n" +
                        "Technical details: " + icex.Message,
                        "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            else
            {
                MessageBox.Show("An error has occurred whilst trying to load in the routine types for the connector. \n" +
                    "Technical details: " + returnedValues.message,
                    "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }


        /// <summary>
        /// Function to load the routine settings
        /// </summary>
        private void loadRoutineSettings(int adaptorRoutineID)
        {
            // Properties are listed by label. Row i of the grid matches row i of the result, as in
            // the field grids.
            string query = "SELECT AdaptorRoutineProperty_id, PropertyLabel, PropertyValue, PropertyDescription, ValueValidationRegex, IsEditable " +
                          "FROM adaptor_routine_property " +
                          "WHERE AdaptorRoutine_id = " + adaptorRoutineID + " " +
                          "ORDER BY PropertyLabel ASC";

            dbResult returnedValues = LocalDatabaseConnector.executeQuery(query, databaseFile);
            if (returnedValues.result)
            {
                try
                {
                    //Set the form as not being loaded and clear the existing properties
                    formReady = false;
                    dgvAdaptorRoutineProperties.Rows.Clear();

                    if (returnedValues.resultSet.Rows.Count > 0)
                    {
                        //Add in the values to the properties grid view
                        for (int i = 0; i < returnedValues.resultSet.Rows.Count; i++)
                        {

                            //Check if the field is editable
                            bool isEditable = true;
                            // Any value other than "Y" marks the property as not editable.
                            if ((string)returnedValues.resultSet.Rows[i]["IsEditable"] != "Y")
                            {
                                isEditable = false;
                            }

                            //Add in the row
                            dgvAdaptorRoutineProperties.Rows.Add(new object[] {
                                Convert.ToInt32(returnedValues.resultSet.Rows[i]["AdaptorRoutineProperty_id"]).ToString(),
                                (string)returnedValues.resultSet.Rows[i]["PropertyLabel"],
                                (string)returnedValues.resultSet.Rows[i]["PropertyValue"],
                                (string)returnedValues.resultSet.Rows[i]["PropertyDescription"],
                                (string)returnedValues.resultSet.Rows[i]["ValueValidationRegex"],
                            });

                            //Check to see if it is editable
                            if (!isEditable)
                            {
                                // Only column 2 (the value) of a non-editable property is shaded and locked;
                                // the other cells keep their settings.
                                dgvAdaptorRoutineProperties[2, i].Style.BackColor = Color.MistyRose;
                                dgvAdaptorRoutineProperties[2, i].ReadOnly = true;
                            }
                        }
                    }

                    //Set the form as ready
                    formReady = true;
                }
                catch (InvalidCastException icex)
                {
                    MessageBox.Show("An error has occurred whilst trying to load in the routine types for the connector. \n" +
                        "Technical details: " + icex.Message,
                        "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            else
            {
                MessageBox.Show("An error has occurred whilst trying to load in the routine types for the connector. \n" +
                    "Technical details: " + returnedValues.message,
                    "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Function to create the routine in the form and database
        /// </summary>
        /// <param name="adaptorRoutineTypeID"></param>
        private void createRoutine(int adaptorRoutineTypeID)
        {
            //Create the routine in the database and add the new entry back in
            bool created = false;

            //Toggle the button visibility
            btnCreateAdaptorRoutine.Text = "Creating Routine";
            // The button is disabled during the insert so a second click cannot start another
            // create.
            btnCreateAdaptorRoutine.Enabled = false;

            //Create the database connection and transaction
            try
            {
                //Create the database object instances
                var conn = new System.Data.SQLite.SQLiteConnection("Data Source=" + databaseFile);
                conn.Open();
                // The routine, its properties and its fields are written in one transaction.
                // Either the whole copy is stored, or nothing is.
                System.Data.SQLite.SQLiteTransaction sqLiteTransaction = conn.BeginTransaction();

                try
                {
                    //Create the command object
                    System.Data.SQLite.SQLiteCommand command = new System.Data.SQLite.SQLiteCommand(conn);

                    //Set the insert command
                    string query = "INSERT INTO adaptor_routine (AdaptorRoutineType_id, RoutineLabel, DestinationEntity, DestinationCondition, IsUserDefined, ConnectorAdaptor_id) " +
                        "VALUES (" + adaptorRoutineTypeID + ", 'New Routine', '', '', 'N', " + connectorAdaptorID + ")";

                    // The new routine always starts with the label 'New Routine', IsUserDefined
                    // 'N' and empty entity and condition.
                    command.CommandText = query;

                    //Run the query
                    int affectedRows = command.ExecuteNonQuery();

                    if (affectedRows == 1)
                    {
                        //Get the last insert id
                        command.CommandText = "select last_insert_rowid()";
                        // last_insert_rowid is read on the same connection right after the insert,
                        // so it returns the id of the row just added.
                        int routineID = Convert.ToInt32(command.ExecuteScalar());

                        if (routineID > 0)
                        {
                            //We need to copy the routine properties to the new table
                            command.CommandText = "INSERT INTO adaptor_routine_property (PropertyName, PropertyLabel, PropertyValue, PropertyDescription, ValueValidationRegex, IsEditable, AdaptorRoutine_id, AdaptorRoutineTypeProperty_id) " +
                                "SELECT PropertyName, PropertyLabel, PropertyValue, PropertyDescription, ValueValidationRegex, IsEditable, " + routineID + ", AdaptorRoutineTypeProperty_id " +
                                "FROM adaptor_routine_type_property " +
                                "WHERE AdaptorRoutineType_id = " + adaptorRoutineTypeID;

                            // A result of zero rows still passes this check, so a routine type
                            // with no template properties still creates a routine.
                            if (command.ExecuteNonQuery() > -1)
                            {
                                //Next copy the fields
                                command.CommandText = "INSERT INTO adaptor_routine_field (AdaptorRoutine_id, SourceField, SourceFieldLabel, DestinationField, DestinationFieldLabel, DestinationDataType, DestinationDataLength, IsUserDefined, IsMandatory, IsEditable, IsActive, AdaptorRoutineTypeField_id) " +
                                    "SELECT " + routineID + ", SourceField, SourceFieldLabel, DestinationField, DestinationFieldLabel, DestinationDataType, DestinationDataLength, 'N', IsMandatory, IsEditable, IsActive, AdaptorRoutineTypeField_id " +
                                    "FROM adaptor_routine_type_field " +
                                    "WHERE ListedByDefault='Y' AND AdaptorRoutineType_id = " + adaptorRoutineTypeID;

                                if (command.ExecuteNonQuery() > -1)
                                {
                                    created = true;

                                    //Commit the transaction
                                    sqLiteTransaction.Commit();
                                }
                            }
                        }
                    }

                    //Rollback if not created
                    if (created == false)
                    {
                        // Reached when the insert did not affect exactly one row or the id was not
                        // positive. Nothing is kept.
                        sqLiteTransaction.Rollback();
                    }
                }
                catch (Exception)
                {
                    //Rollback the transaction
                    sqLiteTransaction.Rollback();
                }
                finally
                {
                    conn.Close();
                }
            }
            catch (Exception)
            {

            }

            //Reset the button visibilty
            if (created)
            {
                //Reload the routines
                loadRoutines(adaptorRoutineTypeID);
            }
            else
            {
                //Show a message box
                MessageBox.Show("Unable to create the routine, please advise us of this issue.",
                    "Unable to create routine.", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            //Reset the button
            btnCreateAdaptorRoutine.Text = "Create Routine";
            btnCreateAdaptorRoutine.Enabled = true;
        }

        /// <summary>
        /// Function to update the adaptor routine, NB only the label currently
        /// </summary>
        private void updateRoutine()
        {

            //Toggle the button visibility
            btnAdaptorRoutineSave.Text = "Saving Routine";
            btnAdaptorRoutineSave.Enabled = false;

            // Single quotes are doubled so a label such as O'Brien stays inside the SQL string
            // literal.
            string query = "UPDATE adaptor_routine SET RoutineLabel = '" + txtAdaptorRoutineLabel.Text.Replace("'", "''") +
                "' WHERE AdaptorRoutine_id = " + Convert.ToInt32(cmbAdaptorRoutines.SelectedValue);

            dbResult returnedValues = LocalDatabaseConnector.executeNonQuery(query, databaseFile);
            // Success needs exactly one updated row. If the id matches no routine, zero rows are
            // affected and the error box is shown.
            if (returnedValues.result && returnedValues.rowsAffected == 1)
            {
                //Update the label in the drop down list
                ((DataTable)cmbAdaptorRoutines.DataSource).Rows[cmbAdaptorRoutines.SelectedIndex]["RoutineLabel"] = txtAdaptorRoutineLabel.Text;
            }
            else
            {
                //Thow up a message box
                MessageBox.Show("An error has occurred whilst trying to update the routine. \n" +
                    "Technical details: " + returnedValues.message,
                    "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            //Reset the button visibilty
            btnAdaptorRoutineSave.Text = "Save Routine";
            btnAdaptorRoutineSave.Enabled = true;
        }


        private void deleteRoutine()
        {
            //Delete the routine from the database and remove the entry from the list
            bool deleted = false;
            // The id is read before the buttons change. It identifies the routine that is
            // currently selected.
            int adaptorRoutineID = Convert.ToInt32(cmbAdaptorRoutines.SelectedValue);

            //Toggle the button visibility
            btnDeleteAdaptorRoutine.Text = "Deleting Routine";
            btnDeleteAdaptorRoutine.Enabled = false;

            //Create the database connection and transaction
            try
            {

                //Create the database object instances
                var conn = new System.Data.SQLite.SQLiteConnection("Data Source=" + databaseFile);
                conn.Open();
                // Properties and fields are deleted before the routine that owns them, inside one
                // transaction. A failure at any step leaves all three tables unchanged.
                System.Data.SQLite.SQLiteTransaction sqLiteTransaction = conn.BeginTransaction();

                try
                {
                    //Create the command object
                    System.Data.SQLite.SQLiteCommand command = new System.Data.SQLite.SQLiteCommand(conn);

                    //Delete the routiner properties entries
                    string query = "DELETE FROM adaptor_routine_property " +
                        "WHERE AdaptorRoutine_id = " + adaptorRoutineID;

                    command.CommandText = query;

                    //Run the query
                    if (command.ExecuteNonQuery() > -1)
                    {
                        //Next remove the fields
                        command.CommandText = "DELETE FROM adaptor_routine_field WHERE AdaptorRoutine_id = " + adaptorRoutineID;

                        if (command.ExecuteNonQuery() > -1)
                        {
                            //Finally delete the routine
                            command.CommandText = "DELETE FROM adaptor_routine WHERE AdaptorRoutine_id = " + adaptorRoutineID;

                            if (command.ExecuteNonQuery() > -1)
                            {
                                deleted = true;

                                //Commit the transaction
                                sqLiteTransaction.Commit();
                            }
                        }
                    }


                    //Rollback if not deleted
                    if (deleted == false)
                    {
                        sqLiteTransaction.Rollback();
                    }
                }
                catch (Exception)
                {
                    //Rollback the transaction
                    sqLiteTransaction.Rollback();
                }
                finally
                {
                    conn.Close();
                }
            }
            catch (Exception)
            {

            }

            //Reset the button visibilty
            if (deleted)
            {
                //Remove the binding to that entry
                ((DataTable)cmbAdaptorRoutines.DataSource).Rows.RemoveAt(cmbAdaptorRoutines.SelectedIndex);

                //Clear the text box
                txtAdaptorRoutineLabel.Text = "";
            }
            else
            {
                //Show a message box
                MessageBox.Show("Unable to delete the routine, please advise us of this issue.",
                    "Unable to delete routine.", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            //Reset the button
            btnDeleteAdaptorRoutine.Text = "Delete Routine";
            btnDeleteAdaptorRoutine.Enabled = true;
        }
        #endregion

        #region Form Level Functions
        /// <summary>
        /// A function that will load the data for the export type
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cmbExportType_SelectedValueChanged(object sender, EventArgs e)
        {
            //Check to see if the form is loaded fully before attempting to load in the data
            if (exportFormLoaded)
            {
                // Changes during the initial binding are ignored until exportFormLoaded is set, so
                // data is not loaded for a half-bound combo.
                loadExportData(Convert.ToInt32(cmbExportType.SelectedValue));
            }
        }

        #endregion

        #region Database Connection Functions
        /// <summary>
        /// Function that tests the accounting system connection
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnTextAccountingConnection_Click(object sender, EventArgs e)
        {
            //Call the test new accounting connection function
            WebResult returnedValue = AdaptorEllanor29.testAccountingSystemConnection(txtDataSourceName.Text, txtDataSourceUser.Text, txtDataSourcePass.Text);
            // Only RESULT_SUCCESS counts as a pass. Any other status is shown as an error together
            // with the returned message.
            if (returnedValue.resultStatus == WebResultConstants.RESULT_SUCCESS)
            {
                MessageBox.Show(returnedValue.message, "Connection Successful", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                MessageBox.Show(returnedValue.message, "Connection Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        #endregion
    }
}
