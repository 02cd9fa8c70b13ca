using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ConnectorLibrary;

namespace AdaptorGeneric1
{
	partial class AdaptorSettingsForm
	{
		private void loadAdaptorPreset( Dictionary<string, AdaptorPresetDataHook> dataHooks )
		{
			dbResult presetResult = AdaptorPresetGeneric1.loadPresetIntoAdaptor( databaseFile, Convert.ToInt32( cmbAdaptorPresets.SelectedValue.ToString() ), ADAPTOR_TYPE_ID, connectorAdaptorID, dataHooks, appDeploymentDataDirectory );
			if( presetResult.result )
			{
				if( dataHookForm != null )
				{
					dataHookForm.Close();
				}
				MessageBox.Show( "The preset was successfully loaded and configured the adaptor's settings, data sources, data exports and data imports.", "Preset Successfully Loaded", MessageBoxButtons.OK, MessageBoxIcon.Asterisk );
				// The preset rewrites settings, data sources, exports and imports, so every view
				// is reloaded from the database.
				loadAdaptorSettings();
				loadDataSources();
				loadDataMappingTypes( DATA_MAPPING_TYPE_EXPORT );
				loadDataMappingTypes( DATA_MAPPING_TYPE_IMPORT );
				requestAdaptorUpdate( 0 );
			}
			else
			{
				MessageBox.Show( "Unable to load the preset and configure the adaptor.\n\nError: " + presetResult.message, "Unable To Load Preset", MessageBoxButtons.OK, MessageBoxIcon.Hand );
			}
		}

		private void cmbExportJSONXMLRequestMethod_SelectedIndexChanged( object sender, EventArgs e )
		{
			if( cmbExportJSONXMLRequestMethod.Text == "GET" )
			{
				// Only the colour changes for GET. The box stays editable.
				rtbExportContent.BackColor = Color.LightGray;
			}
			else
			{
				rtbExportContent.BackColor = Color.White;
			}
		}

		private void btnGenerateAdaptorDocumentation_Click( object sender, EventArgs e )
		{
			SaveFileDialog saveDialog = new SaveFileDialog();
			saveDialog.Filter = "Webpage files (*.html)|*.html";
			saveDialog.FilterIndex = 0;
			saveDialog.RestoreDirectory = true;
			if( saveDialog.ShowDialog() == DialogResult.OK )
			{
				AdaptorDocGenerator docGenerator = new AdaptorDocGenerator( connectorAdaptorID, adaptorName, databaseFile );
				try
				{
					docGenerator.generateAdaptorDocumentHTML();
					docGenerator.saveAdaptorDocumentHTML( saveDialog.FileName );
					// This opens the saved file with its default handler. Any failure there is
					// reported with the generation errors.
					System.Diagnostics.Process.Start( saveDialog.FileName );
				}
				catch( Exception ex )
				{
					MessageBox.Show( "Unable to generate or save the documentation for the adaptor.\n\nError: " + ex.Message, "Unable To Create Documentation", MessageBoxButtons.OK, MessageBoxIcon.Hand );
				}
			}
		}

		private void btnCreateAdaptorRoutine_Click( object sender, EventArgs e )
		{
			// The button is disabled while the routine is created so repeated clicks cannot start
			// a second create. Both outcomes restore it below.
			btnCreateAdaptorRoutine.Text = "Creating Routine";
			btnCreateAdaptorRoutine.Enabled = false;
			string errorMessage = "";
			if( AdaptorRoutine.createRoutine( connectorAdaptorID, Convert.ToInt32( cmbAdaptorRoutineTypes.SelectedValue ), databaseFile, out errorMessage ) )
			{
				// The combos are refilled here, so the change handlers are held off until loading
				// finishes.
				routinesFormLoaded = false;
				AdaptorRoutine.loadRoutineTypesForm( connectorAdaptorID, Convert.ToInt32( cmbAdaptorRoutineTypes.SelectedValue ), databaseFile, cmbAdaptorRoutines, txtAdaptorRoutineLabel, dgvAdaptorRoutineFields, dgvAdaptorRoutineProperties );
				routinesFormLoaded = true;
			}
			else
			{
				MessageBox.Show( "Unable to create the routine, please advise us of this issue.", "Unable to create routine.", MessageBoxButtons.OK, MessageBoxIcon.Hand );
			}
			btnCreateAdaptorRoutine.Text = "Create Routine";
			btnCreateAdaptorRoutine.Enabled = true;
		}

		private void cmbAdaptorRoutineTypes_SelectedValueChanged( object sender, EventArgs e )
		{
			if( routinesFormLoaded )
			{
				AdaptorRoutine.loadRoutineTypesForm( connectorAdaptorID, Convert.ToInt32( cmbAdaptorRoutineTypes.SelectedValue ), databaseFile, cmbAdaptorRoutines, txtAdaptorRoutineLabel, dgvAdaptorRoutineFields, dgvAdaptorRoutineProperties );
			}
		}

		private void cmbAdaptorRoutines_SelectedValueChanged( object sender, EventArgs e )
		{
			if( routinesFormLoaded )
			{
				txtAdaptorRoutineLabel.Text = cmbAdaptorRoutines.Text;
				AdaptorRoutine.loadRoutineFormDetail( Convert.ToInt32( cmbAdaptorRoutines.SelectedValue ), Convert.ToInt32( cmbAdaptorRoutineTypes.SelectedValue ), databaseFile, dgvAdaptorRoutineFields, dgvAdaptorRoutineProperties );
			}
		}

		private void btnAdaptorRoutineSave_Click( object sender, EventArgs e )
		{
			// With no routines, SelectedValue has no routine to update or delete.
			if( cmbAdaptorRoutines.Items.Count > 0 )
			{
				AdaptorRoutine.updateRoutine( connectorAdaptorID, Convert.ToInt32( cmbAdaptorRoutines.SelectedValue ), txtAdaptorRoutineLabel.Text, databaseFile, cmbAdaptorRoutines, txtAdaptorRoutineLabel, btnAdaptorRoutineSave );
			}
		}

		private void btnDeleteAdaptorRoutine_Click( object sender, EventArgs e )
		{
			if( cmbAdaptorRoutines.Items.Count > 0 )
			{
				AdaptorRoutine.deleteRoutine( connectorAdaptorID, Convert.ToInt32( cmbAdaptorRoutines.SelectedValue ), databaseFile, cmbAdaptorRoutines, txtAdaptorRoutineLabel, btnDeleteAdaptorRoutine );
			}
		}

		private void dgvAdaptorRoutineProperties_CellValidating( object sender, DataGridViewCellValidatingEventArgs e )
		{
			AdaptorRoutine.validatingAdaptorRoutinePropertiesFormCell( dgvAdaptorRoutineProperties, e.RowIndex, e.ColumnIndex, e.FormattedValue );
		}

		private void dgvAdaptorRoutineProperties_CellValueChanged( object sender, DataGridViewCellEventArgs e )
		{
			// formReady keeps the initial filling of the grid from being saved back as edits.
			if( formReady )
			{
				AdaptorRoutine.adaptorRoutinePropertiesFormCellValueChanged( dgvAdaptorRoutineProperties, databaseFile, e.RowIndex, e.ColumnIndex );
			}
		}

		private void tabDataRoutines_Enter( object sender, EventArgs e )
		{
			if( formReady )
			{
				// Clearing routinesFormLoaded stops the SelectedValueChanged handlers from
				// reloading while the combos are refilled.
				routinesFormLoaded = false;
				AdaptorRoutine.loadRoutineTypesForm( connectorAdaptorID, 8, databaseFile, cmbAdaptorRoutineTypes, cmbAdaptorRoutines, txtAdaptorRoutineLabel, dgvAdaptorRoutineFields, dgvAdaptorRoutineProperties );
				routinesFormLoaded = true;
			}
		}

		private void dgvAdaptorRoutineFields_CellBeginEdit( object sender, DataGridViewCellCancelEventArgs e )
		{
			if( formReady )
			{
				DataGridViewRow currentRow = dgvAdaptorRoutineFields.CurrentRow;
				DataGridViewCell currentCell = dgvAdaptorRoutineFields.CurrentCell;
				// Columns 3 and 5 are the source and destination field combos, filled from
				// adaptor_routine_type_field.
				if( currentCell == currentRow.Cells[3] || currentCell == currentRow.Cells[5] )
				{
					DataGridViewComboBoxCell comboCell = (DataGridViewComboBoxCell)dgvAdaptorRoutineFields.Rows[e.RowIndex].Cells[e.ColumnIndex];
					Dictionary<int, string> fieldOptions = new Dictionary<int, string>();
					// Key 0 keeps the cell's current text as an option. Database ids are added
					// after it, so an AdaptorRoutineTypeField_id of 0 would make Add throw on the
					// duplicate key.
					fieldOptions.Add( 0, comboCell.FormattedValue.ToString() );
					// This clears any skip left pending by
					// dgvAdaptorRoutineFields_SelectedIndexChanged, so the first pick in this edit
					// is handled.
					routineFieldCellChanging = false;
					string fieldFilter = "";
					if( currentCell == currentRow.Cells[3] )
					{
						// Both filters end with a space so the ORDER BY appended next still forms
						// valid SQL.
						fieldFilter = "AND SourceField != '' ";
					}
					else
					{
						fieldFilter = "AND DestinationField != '' ";
					}
					string query = "SELECT SourceField, DestinationField, AdaptorRoutineTypeField_id FROM adaptor_routine_type_field WHERE AdaptorRoutineType_id = " + Convert.ToInt32( cmbAdaptorRoutineTypes.SelectedValue ) + " " + fieldFilter + "ORDER BY SourceFieldLabel ASC";
					dbResult queryResult = LocalDatabaseConnector.executeQuery( query, databaseFile );
					if( queryResult.result )
					{
						foreach( DataRow dataRow in queryResult.resultSet.Rows )
						{
							if( currentCell == currentRow.Cells[3] )
							{
								fieldOptions.Add( Convert.ToInt32( dataRow["AdaptorRoutineTypeField_id"] ), dataRow["SourceField"].ToString() );
							}
							else
							{
								fieldOptions.Add( Convert.ToInt32( dataRow["AdaptorRoutineTypeField_id"] ), dataRow["DestinationField"].ToString() );
							}
						}
					}
					comboCell.DataSource = new BindingSource( fieldOptions, null );
					comboCell.DisplayMember = "Value";
					comboCell.ValueMember = "Key";
					// After the list is swapped, 0 reselects the current text rather than leaving
					// the cell blank.
					currentCell.Value = 0;
				}
			}
		}

		private void dgvAdaptorRoutineFields_CellEndEdit( object sender, DataGridViewCellEventArgs e )
		{
			DataGridViewRow row = dgvAdaptorRoutineFields.Rows[e.RowIndex];
			int routineFieldID = Convert.ToInt32( row.Cells[0].Value );
			// Ids of 0 or less are skipped, including rows marked -1 after a delete.
			if( routineFieldID > 0 )
			{
				string isActive = "N";
				// Column 1 may be a checkbox cell holding a bool or a text cell holding "Yes".
				// Either way it is stored as Y or N.
				if( row.Cells[1].GetType().Name == "DataGridViewCheckBoxCell" )
				{
					if( (bool)row.Cells[1].Value )
					{
						isActive = "Y";
					}
				}
				else
				{
					if( row.Cells[1].Value != null && row.Cells[1].Value.ToString() == "Yes" )
					{
						isActive = "Y";
					}
				}
				// For the combo columns, FormattedValue is the shown field name. Value is only the
				// key, often 0.
				string sourceField = row.Cells[3].FormattedValue != null ? row.Cells[3].FormattedValue.ToString() : "";
				string sourceFieldLabel = row.Cells[2].Value != null ? row.Cells[2].Value.ToString() : "";
				string destinationField = row.Cells[5].FormattedValue != null ? row.Cells[5].FormattedValue.ToString() : "";
				string destinationFieldLabel = row.Cells[4].Value != null ? row.Cells[4].Value.ToString() : "";
				string destinationDataType = row.Cells[6].Value != null ? row.Cells[6].Value.ToString() : "";
				string destinationDataLength = row.Cells[7].Value != null ? row.Cells[7].Value.ToString() : "";
				string updateQuery = "UPDATE adaptor_routine_field SET SourceField = '" + sourceField.Replace( "'", "''" ) +
					"', SourceFieldLabel = '" + sourceFieldLabel.Replace( "'", "''" ) +
					"', DestinationField = '" + destinationField.Replace( "'", "''" ) +
					"', DestinationFieldLabel = '" + destinationFieldLabel.Replace( "'", "''" ) +
					"', DestinationDataType = '" + destinationDataType.Replace( "'", "''" ) +
					"', DestinationDataLength = '" + destinationDataLength.Replace( "'", "''" ) +
					"', IsActive = '" + isActive +
					"'WHERE IsEditable ='Y' AND AdaptorRoutineField_id = " + routineFieldID;
				if( LocalDatabaseConnector.executeNonQuery( updateQuery, databaseFile ).rowsAffected != 1 )
				{
					MessageBox.Show( "Unable to save the routine field changes, please try again later or report this issue.", "Unable to save changes", MessageBoxButtons.OK, MessageBoxIcon.Hand );
				}
			}
		}

		private void dgvAdaptorRoutineFields_CellValidating( object sender, DataGridViewCellValidatingEventArgs e )
		{
			DataGridViewRow currentRow = dgvAdaptorRoutineFields.CurrentRow;
			DataGridViewCell currentCell = dgvAdaptorRoutineFields.CurrentCell;
			// Because && binds tighter than ||, the routineFieldCellChanging check only applies to
			// column 5. Column 3 is rebuilt on every validation.
			if( currentCell == currentRow.Cells[3] || currentCell == currentRow.Cells[5] && !routineFieldCellChanging )
			{
				DataGridViewComboBoxEditingControl editingControl = (DataGridViewComboBoxEditingControl)dgvAdaptorRoutineFields.EditingControl;
				if( editingControl != null )
				{
					DataGridViewComboBoxCell comboCell = (DataGridViewComboBoxCell)dgvAdaptorRoutineFields.Rows[e.RowIndex].Cells[e.ColumnIndex];
					Dictionary<int, string> fieldOptions = new Dictionary<int, string>();
					// Whatever was typed becomes the only list entry, under key 0. Without this,
					// free text missing from the list would be rejected as an invalid combo value
					// when the cell commits.
					fieldOptions.Add( 0, editingControl.Text.ToString() );
					comboCell.DataSource = new BindingSource( fieldOptions, null );
					comboCell.DisplayMember = "Value";
					comboCell.ValueMember = "Key";
					currentCell.Value = 0;
				}
			}
		}

		private void dgvAdaptorRoutineFields_EditingControlShowing( object sender, DataGridViewEditingControlShowingEventArgs e )
		{
			DataGridViewRow currentRow = dgvAdaptorRoutineFields.CurrentRow;
			DataGridViewCell currentCell = dgvAdaptorRoutineFields.CurrentCell;
			if( currentCell == currentRow.Cells[3] || currentCell == currentRow.Cells[5] )
			{
				DataGridViewComboBoxEditingControl editingControl = (DataGridViewComboBoxEditingControl)e.Control;
				if( editingControl != null )
				{
					// DropDown lets the user type a field name that is not in the list.
					editingControl.DropDownStyle = ComboBoxStyle.DropDown;
					// The grid reuses one editing control, so the handler is detached before it is
					// attached again. Otherwise each edit would add one more subscription.
					editingControl.SelectedIndexChanged -= new EventHandler( dgvAdaptorRoutineFields_SelectedIndexChanged );
					editingControl.SelectedIndexChanged += new EventHandler( dgvAdaptorRoutineFields_SelectedIndexChanged );
				}
			}
		}

		private void dgvAdaptorRoutineFields_UserDeletingRow( object sender, DataGridViewRowCancelEventArgs e )
		{
			if( LocalDatabaseConnector.executeNonQuery( "DELETE FROM adaptor_routine_field WHERE AdaptorRoutineField_id = " + Convert.ToInt32( e.Row.Cells[0].Value ), databaseFile ).rowsAffected == 1 )
			{
				// This marks the row as gone so a later CellEndEdit on it sends no update.
				e.Row.Cells[0].Value = -1;
			}
			else
			{
				MessageBox.Show( "Unable to delete the routine field, please try again later or report this issue.", "Unable to delete", MessageBoxButtons.OK, MessageBoxIcon.Hand );
				// Cancelling keeps the row in the grid when the database delete did not remove
				// exactly one row.
				e.Cancel = true;
			}
		}

		private void dgvAdaptorRoutineFields_SelectedIndexChanged( object sender, EventArgs e )
		{
			object selectedValue = ( (DataGridViewComboBoxEditingControl)sender ).SelectedValue;
			if( !routineFieldCellChanging )
			{
				// Only bound keys are looked up. Key 0, the placeholder for the current or typed
				// text, fails the > 0 test below.
				if( selectedValue is int )
				{
					int routineTypeFieldID = Convert.ToInt32( selectedValue );
					if( routineTypeFieldID > 0 )
					{
						string query = "SELECT SourceField, SourceFieldLabel, DestinationField, DestinationFieldLabel, DestinationDataType, DestinationDataLength, IsMandatory, IsEditable, IsActive FROM adaptor_routine_type_field WHERE AdaptorRoutineTypeField_id = " + routineTypeFieldID;
						dbResult queryResult = LocalDatabaseConnector.executeQuery( query, databaseFile );
						if( queryResult.result )
						{
							foreach( DataRow dataRow in queryResult.resultSet.Rows )
							{
								DataGridViewRow currentRow = dgvAdaptorRoutineFields.CurrentRow;
								DataGridViewCell currentCell = dgvAdaptorRoutineFields.CurrentCell;
								// The row's type and length are overwritten only when the type
								// field defines them, so user-entered values survive otherwise.
								if( !string.IsNullOrWhiteSpace( dataRow["DestinationDataType"].ToString() ) )
								{
									currentRow.Cells[6].Value = dataRow["DestinationDataType"];
								}
								if( !string.IsNullOrWhiteSpace( dataRow["DestinationDataLength"].ToString() ) )
								{
									currentRow.Cells[7].Value = dataRow["DestinationDataLength"];
								}
								if( currentCell == currentRow.Cells[3] )
								{
									if( !string.IsNullOrWhiteSpace( dataRow["DestinationField"].ToString() ) )
									{
										currentRow.Cells[4].Value = dataRow["DestinationFieldLabel"];
										// The opposite combo gets a one-entry list so the matched
										// field name can be shown without a full list.
										DataGridViewComboBoxCell destinationCell = (DataGridViewComboBoxCell)currentRow.Cells[5];
										Dictionary<int, string> destinationOptions = new Dictionary<int, string>();
										destinationOptions.Add( 0, dataRow["DestinationField"].ToString() );
										destinationCell.DataSource = new BindingSource( destinationOptions, null );
										destinationCell.DisplayMember = "Value";
										destinationCell.ValueMember = "Key";
										currentRow.Cells[5].Value = 0;
									}
									currentRow.Cells[2].Value = dataRow["SourceFieldLabel"];
									// The programmatic changes above can raise
									// SelectedIndexChanged again. The flag makes the next call
									// skip the lookup and clear the flag instead.
									routineFieldCellChanging = true;
								}
								else if( currentCell == currentRow.Cells[5] )
								{
									if( !string.IsNullOrWhiteSpace( dataRow["SourceField"].ToString() ) )
									{
										currentRow.Cells[2].Value = dataRow["SourceFieldLabel"];
										DataGridViewComboBoxCell sourceCell = (DataGridViewComboBoxCell)currentRow.Cells[3];
										Dictionary<int, string> sourceOptions = new Dictionary<int, string>();
										sourceOptions.Add( 0, dataRow["SourceField"].ToString() );
										sourceCell.DataSource = new BindingSource( sourceOptions, null );
										sourceCell.DisplayMember = "Value";
										sourceCell.ValueMember = "Key";
										currentRow.Cells[3].Value = 0;
										routineFieldCellChanging = true;
									}
									currentRow.Cells[4].Value = dataRow["DestinationFieldLabel"];
								}
							}
						}
					}
				}
			}
			else
			{
				routineFieldCellChanging = false;
			}
		}

		private void btnRoutineDataFieldAdd_Click( object sender, EventArgs e )
		{
			try
			{
				// A dedicated connection is used because last_insert_rowid() only reports inserts
				// made on the same connection.
				SQLiteConnection connection = new SQLiteConnection( "Data Source=" + databaseFile );
				connection.Open();
				try
				{
					try
					{
						SQLiteCommand command = new SQLiteCommand( connection );
						string insertQuery = "INSERT INTO adaptor_routine_field (AdaptorRoutine_id) VALUES(" + Convert.ToInt32( cmbAdaptorRoutines.SelectedValue ) + ")";
						command.CommandText = insertQuery;
						int rowsInserted = command.ExecuteNonQuery();
						if( rowsInserted == 1 )
						{
							command.CommandText = "select last_insert_rowid()";
							int newFieldID = Convert.ToInt32( command.ExecuteScalar() );
							// The row is added only when a positive id comes back, so the grid
							// never shows a row the database lacks.
							if( newFieldID > 0 )
							{
								// The eight values match columns 0 to 7: the new id, active, then
								// empty text fields.
								dgvAdaptorRoutineFields.Rows.Add( new object[] { newFieldID, true, "", "", "", "", "", "" } );
							}
						}
					}
					catch( Exception )
					{
					}
				}
				finally
				{
					connection.Close();
				}
			}
			catch( Exception )
			{
			}
		}

		private void btnDataExportSourceJSONXMLResponseFolderLocation_Click( object sender, EventArgs e )
		{
			SaveFileDialog saveDialog = new SaveFileDialog();
			saveDialog.Filter = "Any File Type(*.*)|*.*";
			saveDialog.Title = "Set Folder To Response Data To File";
			// The path does not have to exist yet, so a new file name can be chosen.
			saveDialog.CheckFileExists = false;
			saveDialog.CheckPathExists = true;
			if( !string.IsNullOrEmpty( txtDataExportSourceJSONXMLResponseFolderLocation.Text ) )
			{
				// The dialog starts at the previously chosen file.
				saveDialog.InitialDirectory = Path.GetDirectoryName( txtDataExportSourceJSONXMLResponseFolderLocation.Text );
				saveDialog.FileName = Path.GetFileName( txtDataExportSourceJSONXMLResponseFolderLocation.Text );
			}
			if( saveDialog.ShowDialog() == DialogResult.OK )
			{
				txtDataExportSourceJSONXMLResponseFolderLocation.Text = saveDialog.FileName;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose( bool disposing )
		{
			if( disposing && ( components != null ) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}
	}
}
