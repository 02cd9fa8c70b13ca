/*
 * Event handlers for the accounting settings form's routine field grid, routine property grid and
 * a few related controls. Most of them write each change straight to the local SQLite file in
 * databaseFile. Choosing a source or destination field looks up its routine type field definition
 * and fills the neighbouring cells. Finishing an edit then writes the whole row back, deleting a
 * row deletes it, and the add button inserts a row and shows it under its new rowid. Property
 * values are checked against their row's data type before being saved, and the shared
 * routineFieldCellChanging and formReady flags decide when changes are acted on.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SQLite;
using System.Net.Mail;
using System.Windows.Forms;
using System.IO;
using ConnectorLibrary;

namespace AdaptorEllanor29
{
	/// <summary>
	/// Allows the user to peform changes to the routines settings, which is not required in normal operation.
	/// </summary>
	public partial class AccountingSettingsForm : Form, IAccountingSettingsForm
	{
		/// <summary>
		/// Runs when a combo editing control in the routine fields grid changes selection; sender
		/// is cast to DataGridViewComboBoxEditingControl, so it must be one.
		/// </summary>
		private void dgvAdaptorRoutineFields_SelectedIndexChanged(object sender, EventArgs e)
		{
			object value = ((DataGridViewComboBoxEditingControl)sender).SelectedValue;

			// After this handler rewrites the opposite combo cell it sets
			// routineFieldCellChanging, so the next selection change is skipped and only clears
			// the flag; this stops the handler's own change from starting another lookup.
			if (!routineFieldCellChanging)
			{
				// Only Int32 values are taken as a routine type field id; null or any other type
				// is ignored.
				if (value != null && value.GetType().Name == "Int32")
				{
					int routinTypeFieldId = Convert.ToInt32(value);

					// Ids of 0 or less do nothing, and 0 is also the key given to the one-item
					// lists built below, so selecting from such a list never triggers a lookup.
					if (routinTypeFieldId > 0)
					{
						string query = "SELECT SourceField, SourceFieldLabel, DestinationField, DestinationFieldLabel, DestinationDataType, DestinationDataLength, IsMandatory, IsEditable, IsActive FROM adaptor_routine_type_field WHERE AdaptorRoutineTypeField_id = " + routinTypeFieldId;

						dbResult routinTypeFieldResult = LocalDatabaseConnector.executeQuery(query, databaseFile);

						if (routinTypeFieldResult.result)
						{
							foreach (DataRow dr in routinTypeFieldResult.resultSet.Rows)
							{
								DataGridViewRow dgvRow = dgvAdaptorRoutineFields.CurrentRow;
								DataGridViewCell dgvCurrentCell = dgvAdaptorRoutineFields.CurrentCell;

								// Data type and length (cells 6 and 7) are copied for either side,
								// but only when the lookup gives a non-blank value; otherwise the
								// cell keeps what it had.
								if (!string.IsNullOrWhiteSpace(dr["DestinationDataType"].ToString()))
								{
									dgvRow.Cells[6].Value = dr["DestinationDataType"];
								}

								if (!string.IsNullOrWhiteSpace(dr["DestinationDataLength"].ToString()))
								{
									dgvRow.Cells[7].Value = dr["DestinationDataLength"];
								}

								// Cell 3 is the source field combo: choosing a source sets the
								// destination label in cell 4 and replaces the destination combo
								// in cell 5 with a one-item list under key 0, then selects that
								// item.
								if (dgvCurrentCell == dgvRow.Cells[3])
								{
									if (!string.IsNullOrWhiteSpace(dr["DestinationField"].ToString()))
									{
										dgvRow.Cells[4].Value = dr["DestinationFieldLabel"];

										DataGridViewComboBoxCell dgvAdaptorRoutineFieldPart = ((DataGridViewComboBoxCell)dgvRow.Cells[5]);

										Dictionary<int, string> comboBoxDataSource = new Dictionary<int, string>();

										comboBoxDataSource.Add(0, dr["DestinationField"].ToString());

										dgvAdaptorRoutineFieldPart.DataSource = new BindingSource(comboBoxDataSource, null);
										dgvAdaptorRoutineFieldPart.DisplayMember = "Value";
										dgvAdaptorRoutineFieldPart.ValueMember = "Key";

										dgvRow.Cells[5].Value = 0;
									}

									// The source label is set even when the lookup has no
									// destination field.
									dgvRow.Cells[2].Value = dr["SourceFieldLabel"];

									// In this branch the flag is set whether or not the
									// destination combo was rewritten; the cell 5 branch sets it
									// only when it rewrote the source combo.
									routineFieldCellChanging = true;
								}
								else if (dgvCurrentCell == dgvRow.Cells[5])
								{
									// Cell 5 is the destination combo and mirrors the branch
									// above: the source label goes to cell 2 and the source combo
									// in cell 3 becomes a one-item list under key 0.
									if (!string.IsNullOrWhiteSpace(dr["SourceField"].ToString()))
									{
										dgvRow.Cells[2].Value = dr["SourceFieldLabel"];

										DataGridViewComboBoxCell dgvAdaptorRoutineFieldPart = ((DataGridViewComboBoxCell)dgvRow.Cells[3]);

										Dictionary<int, string> comboBoxDataSource = new Dictionary<int, string>();

										comboBoxDataSource.Add(0, dr["SourceField"].ToString());

										dgvAdaptorRoutineFieldPart.DataSource = new BindingSource(comboBoxDataSource, null);
										dgvAdaptorRoutineFieldPart.DisplayMember = "Value";
										dgvAdaptorRoutineFieldPart.ValueMember = "Key";

										dgvRow.Cells[3].Value = 0;

										routineFieldCellChanging = true;
									}

									dgvRow.Cells[4].Value = dr["DestinationFieldLabel"];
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

		/// <summary>
		/// Writes every editable column of the edited row back to adaptor_routine_field; rows whose
		/// id cell is 0 or less are never saved.
		/// </summary>
		private void dgvAdaptorRoutineFields_CellEndEdit(object sender, DataGridViewCellEventArgs e)
		{
			int routineFieldId = Convert.ToInt32(dgvAdaptorRoutineFields.Rows[e.RowIndex].Cells[0].Value);

			if (routineFieldId > 0)
			{
				string active = "N";

				// Column 1 holds either a checkbox cell with a bool or a text cell with "Yes";
				// both map to 'Y' or 'N' for IsActive.
				if (dgvAdaptorRoutineFields.Rows[e.RowIndex].Cells[1].GetType().Name == "DataGridViewCheckBoxCell")
				{
					if ((bool)dgvAdaptorRoutineFields.Rows[e.RowIndex].Cells[1].Value)
					{
						active = "Y";
					}
				}
				else
				{
					if ("Yes".Equals(dgvAdaptorRoutineFields.Rows[e.RowIndex].Cells[1].Value))
					{
						active = "Y";
					}
				}

				// Field names come from the combo cells' FormattedValue, the displayed text,
				// because every list item's key is 0. Labels, type and length come from Value.
				// Single quotes are doubled for the SQL literals. The IsEditable = 'Y' condition
				// makes non-editable rows match nothing, so they update 0 rows and show the error
				// below.
				string changeQuery = "UPDATE adaptor_routine_field " +
					"SET " +
					"SourceField = '" + dgvAdaptorRoutineFields.Rows[e.RowIndex].Cells[3].FormattedValue.ToString().Replace("'", "''") + "', " +
					"SourceFieldLabel = '" + dgvAdaptorRoutineFields.Rows[e.RowIndex].Cells[2].Value.ToString().Replace("'", "''") + "', " +

					"DestinationField = '" + dgvAdaptorRoutineFields.Rows[e.RowIndex].Cells[5].FormattedValue.ToString().Replace("'", "''") + "', " +
					"DestinationFieldLabel = '" + dgvAdaptorRoutineFields.Rows[e.RowIndex].Cells[4].Value.ToString().Replace("'", "''") + "', " +
					"DestinationDataType = '" + dgvAdaptorRoutineFields.Rows[e.RowIndex].Cells[6].Value.ToString().Replace("'", "''") + "', " +
					"DestinationDataLength = '" + dgvAdaptorRoutineFields.Rows[e.RowIndex].Cells[7].Value.ToString().Replace("'", "''") + "', " +
					"IsActive = '" + active +
					"'" +
					"WHERE IsEditable ='Y' AND AdaptorRoutineField_id = " + routineFieldId;

				dbResult changeResult = LocalDatabaseConnector.executeNonQuery(changeQuery, databaseFile);

				// Only exactly one affected row counts as saved; any other count shows the error.
				if (changeResult.rowsAffected == 1)
				{

				}
				else
				{
					MessageBox.Show("Unable to save the routine field changes, please try again later or report this issue.", "Unable to save changes", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		private void dgvAdaptorRoutineFields_DefaultValuesNeeded(object sender, DataGridViewRowEventArgs e)
		{
		}

		/// <summary>
		/// Runs before the grid removes the row. If the database delete does not affect exactly one
		/// row, the removal is cancelled so the grid and table stay in step. On success the id cell
		/// becomes -1, which the &gt; 0 check in CellEndEdit skips.
		/// </summary>
		private void dgvAdaptorRoutineFields_UserDeletingRow(object sender, DataGridViewRowCancelEventArgs e)
		{
			string deleteQuery = "DELETE FROM adaptor_routine_field " +
				"WHERE AdaptorRoutineField_id = " + Convert.ToInt32(e.Row.Cells[0].Value);

			dbResult deleteResult = LocalDatabaseConnector.executeNonQuery(deleteQuery, databaseFile);

			if (deleteResult.rowsAffected == 1)
			{
				e.Row.Cells[0].Value = -1;
			}
			else
			{
				MessageBox.Show("Unable to delete the routine field, please try again later or report this issue.", "Unable to delete", MessageBoxButtons.OK, MessageBoxIcon.Error);

				e.Cancel = true;
			}
		}

		private void dgvAdaptorRoutineFields_UserAddedRow(object sender, DataGridViewRowEventArgs e)
		{
			if (formReady)
			{

			}
		}

		/// <summary>
		/// Checks only column 2, the property value, against the data type in column 4. ErrorText
		/// is cleared first so a corrected value drops the old message. A failure only sets
		/// ErrorText and does not cancel, so the value is still committed, and CellValueChanged
		/// then declines to save it.
		/// </summary>
		private void dgvAdaptorRoutineProperties_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
		{
			if (e.ColumnIndex == 2)
			{
				dgvAdaptorRoutineProperties.Rows[e.RowIndex].Cells[2].ErrorText = "";

				string dataType = dgvAdaptorRoutineProperties.Rows[e.RowIndex].Cells[4].Value.ToString();
				string value = e.FormattedValue.ToString();

				if (!string.IsNullOrWhiteSpace(dataType))
				{
					switch (dataType)
					{
						// STRING, and any type not listed here, accepts every value.
						case "STRING":
							break;

						case "BOOLEAN":
							{
								// The comparison ignores case, so "TRUE" passes but "yes" or "1"
								// fails.
								if (!(value.ToLower() == "true" || value.ToLower() == "false"))
								{
									dgvAdaptorRoutineProperties.Rows[e.RowIndex].Cells[2].ErrorText = "Please enter a value that is either \"true\" or \"false\"";
								}
								break;
							}

						case "EMAIL":
							{
								try
								{
									string[] emailArray = value.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);

									for (var i = 0; i < emailArray.Length; i++)
									{
										var emailCheck = new MailMessage(emailArray[i], emailArray[i]);
									}
								}
								catch (Exception)
								{
									dgvAdaptorRoutineProperties.Rows[e.RowIndex].Cells[2].ErrorText = "Please enter a valid email address";
								}
								break;
							}

						case "FILESYSTEM_DIRECTORY":
							{
								// Only characters invalid in a path are rejected; the directory's
								// existence is not checked.
								if (value.IndexOfAny(Path.GetInvalidPathChars()) != -1)
								{
									dgvAdaptorRoutineProperties.Rows[e.RowIndex].Cells[2].ErrorText = "Please enter a valid directory path";
								}
								break;
							}

						case "FILESYSTEM_FILE":
							{
								if (value.IndexOfAny(Path.GetInvalidPathChars()) != -1)
								{
									dgvAdaptorRoutineProperties.Rows[e.RowIndex].Cells[2].ErrorText = "Please enter a valid file path";
								}
								break;
							}

						case "DECIMAL":
							{
								decimal decimalCheck = new decimal();

								// TryParse uses the current culture's number format.
								if (!decimal.TryParse(value, out decimalCheck))
								{
									dgvAdaptorRoutineProperties.Rows[e.RowIndex].Cells[2].ErrorText = "Please enter a value that is a decimal number";
								}
								break;
							}

						case "INTEGER":
							{
								int intCheck = 0;

								if (!int.TryParse(value, out intCheck))
								{
									dgvAdaptorRoutineProperties.Rows[e.RowIndex].Cells[2].ErrorText = "Please enter a value that is a whole number";
								}
								break;
							}

						case "DATE":
							{
								DateTime dateCheck;

								// Requires exactly four-digit year, two-digit month and two-digit
								// day; an impossible date such as the 30th of February also fails.
								if (!DateTime.TryParseExact(value, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out dateCheck))
								{
									dgvAdaptorRoutineProperties.Rows[e.RowIndex].Cells[2].ErrorText = "Please enter a value that uses the \"YYYY-MM-DD\" date format";
								}
								break;
							}

						case "DATETIME":
							{
								DateTime dateTimeCheck;

								// Hours use the 24-hour HH pattern and seconds are required.
								if (!DateTime.TryParseExact(value, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out dateTimeCheck))
								{
									dgvAdaptorRoutineProperties.Rows[e.RowIndex].Cells[2].ErrorText = "Please enter a value that uses the \"YYYY-MM-DD HH:MM:SS\" date time format";
								}
								break;
							}
					}
				}
			}
		}

		/// <summary>
		/// Saves only after formReady is set and only if validation left no ErrorText on the
		/// changed cell.
		/// </summary>
		private void dgvAdaptorRoutineProperties_CellValueChanged(object sender, DataGridViewCellEventArgs e)
		{
			if (formReady)
			{
				if (string.IsNullOrWhiteSpace(dgvAdaptorRoutineProperties.Rows[e.RowIndex].Cells[e.ColumnIndex].ErrorText))
				{
					int propertyId = Convert.ToInt32(dgvAdaptorRoutineProperties.Rows[e.RowIndex].Cells[0].Value);

					// Unlike routine fields, a property id of 0 is still saved here.
					if (propertyId > -1)
					{
						string value = "";

						// A null value is stored as an empty string.
						if (dgvAdaptorRoutineProperties.Rows[e.RowIndex].Cells[2].Value != null)
						{
							value = dgvAdaptorRoutineProperties.Rows[e.RowIndex].Cells[2].Value.ToString();
						}

						string changeQuery = "UPDATE adaptor_routine_property " +
							"SET PropertyValue = '" + value.Replace("'", "''") + "' " +
							"WHERE AdaptorRoutineProperty_id = " + propertyId;

						dbResult changeResult = LocalDatabaseConnector.executeNonQuery(changeQuery, databaseFile);

						if (changeResult.rowsAffected == 1)
						{
						}
						else
						{
							MessageBox.Show("Unable to save the routine property, please try again later or report this issue.", "Unable to save changes", MessageBoxButtons.OK, MessageBoxIcon.Error);
						}
					}
				}
			}
		}

		private void btnRoutineDataFieldAdd_Click(object sender, EventArgs e)
		{
			try
			{
				// Uses its own connection instead of LocalDatabaseConnector because
				// last_insert_rowid() reports the last insert on the same SQLite connection, so
				// the INSERT and the query must share it.
				SQLiteConnection dbCon = new SQLiteConnection("Data Source=" + databaseFile);
				dbCon.Open();

				try
				{
					SQLiteCommand dbCmd = new SQLiteCommand(dbCon);

					// The new row gets only the selected routine's id; the grid row added below
					// starts active with blank text cells. Any exception leaves the grid unchanged
					// and shows no message.
					string query = "INSERT INTO adaptor_routine_field (AdaptorRoutine_id) " +
						"VALUES(" + Convert.ToInt32(cmbAdaptorRoutines.SelectedValue) + ")";

					dbCmd.CommandText = query;
					int rowsUpdated = dbCmd.ExecuteNonQuery();

					if (rowsUpdated == 1)
					{
						dbCmd.CommandText = "select last_insert_rowid()";
						int lastInsertRowID = Convert.ToInt32(dbCmd.ExecuteScalar());

						if (lastInsertRowID > 0)
						{
							dgvAdaptorRoutineFields.Rows.Add(new object[] { lastInsertRowID, true, "", "", "", "", "", "" });
						}
					}
				}
				catch (Exception)
				{
				}
				finally
				{
					// Closed in finally so the connection is released even when the insert or the
					// rowid query throws.
					dbCon.Close();
				}
			}
			catch (Exception)
			{
			}
		}

		private void cmbDataConnectFileType_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The fourth entry in the file type list disables the backorder, receipt and
			// tax-inclusive pricing controls and enables sale rounding recalculation; every other
			// entry does the reverse.
			if(cmbDataConnectFileType.SelectedIndex == 3)
			{
				cmbOrderBackorder.Enabled = false;
				txtOrderDataConnectReceipt.Enabled = false;
				cmbOrderPricingIncTax.Enabled = false;
				cmbOrderSaleRoundingRecalculate.Enabled = true;
			}
			else
			{
				cmbOrderBackorder.Enabled = true;
				txtOrderDataConnectReceipt.Enabled = true;
				cmbOrderPricingIncTax.Enabled = true;
				cmbOrderSaleRoundingRecalculate.Enabled = false;
			}
		}

		private void btnExportTestQuery_Click(object sender, EventArgs e)
		{
			// Builds the data mapping for the selected export type and opens its built query in a
			// query browser with the form's data source name and user; nothing opens if no mapping
			// is found.
			AdaptorDataMapping mapping = AdaptorDataMapping.getAdaptorDataMapping(databaseFile, this.connectorAdaptorID, Convert.ToInt32(cmbExportType.SelectedValue));

			if (mapping != null)
			{
				QueryBrowserODBC queryBrowser = new QueryBrowserODBC(this.txtDataSourceName.Text, this.txtDataSourceUser.Text, mapping.builtDataQuery);

				queryBrowser.Show();
			}
		}

		private void chkSettingProductGetPOArrivalDates_CheckedChanged(object sender, EventArgs e)
		{
			toggleProductPurchaseOrderArrivalDateFields();
		}

		/// <summary>
		/// The three purchase order arrival date controls are enabled only while the checkbox is
		/// ticked.
		/// </summary>
		private void toggleProductPurchaseOrderArrivalDateFields()
		{
			if (chkSettingProductGetPOArrivalDates.Checked)
			{
				txtProductPOArrivalFromDateTime.Enabled = true;
				cmbProductPOArrivalWebField.Enabled = true;
				txtProductPOArrivalDateFormat.Enabled = true;
			}
			else
			{
				txtProductPOArrivalFromDateTime.Enabled = false;
				cmbProductPOArrivalWebField.Enabled = false;
				txtProductPOArrivalDateFormat.Enabled = false;
			}
		}

		private void pasteClipboardDataintoDataGridView(DataGridView dataGridView, DataGridViewCell selectedCell, Boolean allowNewRows)
		{
			try
			{
				DataObject dataFromClipboard = (DataObject)Clipboard.GetDataObject();

				//if this is true then it sounds like its is from excel, this format is a Tab delimited file so handle the same as a CSV.
				if (dataFromClipboard.GetDataPresent(DataFormats.Text))
				{
					// Trailing CR/LF characters are trimmed so the final line break does not
					// produce an empty row; rows are split on CRLF and cells on tabs.
					string[] pastedRowsCollection = System.Text.RegularExpressions.Regex.Split(dataFromClipboard.GetData(DataFormats.Text).ToString().TrimEnd("\r\n".ToCharArray()), "\r\n");

					int rowIndex = selectedCell.RowIndex;
					int currentCellColumnIndex = selectedCell.ColumnIndex;

					int rowCount = dataGridView.Rows.Count;

					foreach (string pastedRowString in pastedRowsCollection)
					{
						string[] pastedRowCells = pastedRowString.Split('\t');

						//if a single value was copied, paste it into every currently selected cell
						if (pastedRowsCollection.Length == 1 && pastedRowCells.Length == 1)
						{
							foreach (DataGridViewCell currentCell in dataGridView.SelectedCells)
							{
								currentCell.Value = pastedRowCells[0];
							}
							break;
						}
						else
						{
							// Pasting stops at the grid's last row and drops cells past its last
							// column. For example, three values per row pasted at column 6 of an
							// 8-column grid fill columns 6 and 7 and drop the third.
							if (rowIndex < dataGridView.Rows.Count)
							{
								for (int i = 0; i < pastedRowCells.Length; i++)
								{
									if ((i + currentCellColumnIndex) < dataGridView.Columns.Count)
									{
										dataGridView.Rows[rowIndex].Cells[i + currentCellColumnIndex].Value = pastedRowCells[i];
									}
								}
							}
							else
							{
								break;
							}
						}

						rowIndex++;
					}
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Ctrl+V looks only at the first selected cell because the loop always breaks after it;
		/// pasting starts from that cell only when it is in column 7.
		/// </summary>
		private void dgvExportDataFields_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.V && e.Control)
			{
				foreach (DataGridViewCell currentCell in dgvExportDataFields.SelectedCells)
				{
					if (currentCell.ColumnIndex == 7)
					{
						this.pasteClipboardDataintoDataGridView(dgvExportDataFields, currentCell, true);
					}
					
					break;
				}
			}
		}

		/// <summary>
		/// Disposes the form's designer components container before the base form's own disposal.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}
	}
}
