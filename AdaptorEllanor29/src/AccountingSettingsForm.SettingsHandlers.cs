/*
 * Saves the adaptor's settings from this form to a local SQLite database, and asks the running
 * connector service to reload them. The general settings are built into one UPDATE of the adaptor
 * properties table. Export mappings, their interval settings and single export fields are saved
 * with parameterised SQLite commands. Each successful save then sends a targeted reload request,
 * falling back to a full properties reload if that request throws. The formReady and
 * routineFormLoaded flags keep grid and combo handlers from writing while the form is still
 * filling its controls. The routine grid's combo cells are rebuilt on each edit from the selected
 * routine type's field list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Data.SQLite;
using ConnectorLibrary;

namespace AdaptorEllanor29
{
    public partial class AccountingSettingsForm : Form, IAccountingSettingsForm
    {
        /// <summary>
        /// Turns each combo's selected index into the stored code. Index 0, or any index not
        /// listed, keeps the default assigned first. Then it checks the two numeric text fields and
        /// writes every general setting in one UPDATE for this connectorAdaptorID.
        /// </summary>
        private void btnUpdateGeneralSettings_Click(object sender, EventArgs e)
        {
            string backordersSetting = "Y";
            if (cmbOrderBackorder.SelectedIndex == 1)
                backordersSetting = "N";
            // Stays 0 until the text field is parsed further down. The two numeric checks return
            // before any SQL runs, so a bad number saves nothing.
            int numPOWeekssetting = 0;

            // Maps the index to a code: 0 gives "Type 3", 1 "Type 4", 2 "V,B,1" and 3 "CSV". The
            // SQL writes the resulting string as it stands.
            string fileTypeSetting = "Type 3";
            if (cmbDataConnectFileType.SelectedIndex == 1)
                fileTypeSetting = "Type 4";
            else if (cmbDataConnectFileType.SelectedIndex == 2)
                fileTypeSetting = "V,B,1";
            else if (cmbDataConnectFileType.SelectedIndex == 3)
                fileTypeSetting = "CSV";

            // Index 0 or no selection gives "P", 1 gives "H" and 2 gives "S".
            string orderModeSetting = "P";
            if (cmbOrderMode.SelectedIndex == 1)
                orderModeSetting = "H";
            else if (cmbOrderMode.SelectedIndex == 2)
                orderModeSetting = "S";

            string warehouseSetting = "OFF";
            if (cmbOrderWarehousing.SelectedIndex == 1)
                warehouseSetting = "ON";

            string orderLinePricingSetting = "Y";
            if (cmbOrderSetPricing.SelectedIndex == 1)
                orderLinePricingSetting = "N";

            string orderPricingTaxFormatSetting = "Ex";
            if (cmbOrderPricingIncTax.SelectedIndex == 1)
                orderPricingTaxFormatSetting = "Inc";

            decimal taxRateAmount = 0;
            try
            {
                // Convert.ToDecimal parses with the current culture. The value is later written
                // with the invariant culture, so "12,5" typed under a comma-decimal culture
                // reaches the SQL as 12.5.
                taxRateAmount = Convert.ToDecimal(txtDocumentXCBL3InvoiceTaxRate.Text);
            }
            catch (Exception)
            {
                MessageBox.Show("The \"xCBL3.0 Invoice Tax Rate\" field must be a decimal number, please change the value in the field.", "Invalid Number", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Returning here leaves the database untouched, and the button-reset lines at the
                // end of the method are not reached.
                return;
            }

            string productStorePriceSetting = "UNIT";
            if (cmbProductPricingStoredFor.SelectedIndex == 1)
                productStorePriceSetting = "PACK";

            string exportContractProductPricingSetting = "Y";
            if (cmbExportContractProductPricing.SelectedIndex == 1)
                exportContractProductPricingSetting = "N";

            // This setting has three states rather than Y/N: 0 gives "Y", 1 gives
            // "GROUP_PRICING_BY_DISCOUNT_CATEGORY" and 2 gives "N".
            string exportContractCategoryPriceSetting = "Y";
            if (cmbExportCategoryDiscountMatrixProductPricing.SelectedIndex == 1)
                exportContractCategoryPriceSetting = "GROUP_PRICING_BY_DISCOUNT_CATEGORY";
            else if (cmbExportCategoryDiscountMatrixProductPricing.SelectedIndex == 2)
                exportContractCategoryPriceSetting = "N";

            // Comes from a checkbox rather than a combo, so it depends on the Checked state
            // instead of an index.
            string productGetPOStockArrivalSetting = "N";
            if (chkSettingProductGetPOArrivalDates.Checked)
                productGetPOStockArrivalSetting = "Y";

            string orderSalePaymentCommentLineShowSetting = "Y";
            if (cmbOrderSalePaymentCommentLineShow.SelectedIndex == 1)
                orderSalePaymentCommentLineShowSetting = "N";

            string orderSaleSurchargeLinesShowSetting = "Y";
            if (cmbOrderSaleSurchargeLinesShow.SelectedIndex == 1)
                orderSaleSurchargeLinesShowSetting = "N";

            // Here the default is "N" and index 1 gives "Y", the reverse of most of the
            // neighbouring Y/N combos.
            string orderSaleRoundingRecalculateSetting = "N";
            if(cmbOrderSaleRoundingRecalculate.SelectedIndex == 1)
                orderSaleRoundingRecalculateSetting = "Y";

            string accountEnquiryRecordLineIsUnitPriceIncTax = "Y";
            if (cmbAccountEnquiryRecordLineIsUnitPriceIncTax.SelectedIndex == 1)
                    accountEnquiryRecordLineIsUnitPriceIncTax = "N";

            string groupContractCategoryDiscountPricing = "Y";
            if (cmbGroupContractCategoryDiscountPricing.SelectedIndex == 1)
                groupContractCategoryDiscountPricing = "N";

            try
            {
                // Must be a whole number, because it is written into the SQL unquoted as the
                // ProductPOStockArrivalFromDateTime column.
                numPOWeekssetting = Convert.ToInt32(txtProductPOArrivalFromDateTime.Text);
            } catch (Exception)
            {
                MessageBox.Show("Please ensure that the \"Look At Purchase Orders From\" setting is a whole number", "Incorrect Value", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // Every free-text field has each single quote doubled so that its text stays inside
            // its SQL string literal. Numbers go in unquoted. OrderSaleRoundingDecimalPlaces
            // stores the combo's index itself, so index 2 is saved as 2. Convert.ToString on a
            // null SelectedItem gives an empty string.
            string updateAdaptorCredentialsSQL = "UPDATE adaptor_properties_Ellanor29 SET DataSourceName = '" + txtDataSourceName.Text.Replace("'", "''") + "', DataSourceUser = '" + txtDataSourceUser.Text.Replace("'", "''") + "', DataSourcePass = '" + txtDataSourcePass.Text.Replace("'", "''") +
                "', DocumentFolderLocationXCBL3PO = '" + txtDocumentFolderLocationXCBL3PO.Text.Replace("'", "''") + "', DocumentFolderLocationXCBL3Invoice = '" + txtDocumentFolderLocationXCBL3Invoice.Text.Replace("'", "''") + "', DocumentXCBL3InvoicePostURL = '" +
                txtDocumentXCBL3InvoicePostURL.Text.Replace("'", "''") + "', DocumentXCBL3InvoicePostUser = '" + txtDocumentXCBL3InvoicePostUser.Text.Replace("'", "''") + "', DocumentXCBL3InvoicePostPass = '" + txtDocumentXCBL3InvoicePostPass.Text.Replace("'", "''") +
                "', dataConnectReceipt = '" + txtOrderDataConnectReceipt.Text.Replace("'", "''") + "', dataConnectFileFullPath = '" + txtOrderDataConnectFolder.Text.Replace("'", "''") + "', orderAllowBackorder = '" + backordersSetting + "', orderDataConnectFileType = '" + fileTypeSetting + "', orderMode = '" + orderModeSetting +
                "', multiWarehousing = '" + warehouseSetting + "', orderAddLinePrices = '" + orderLinePricingSetting + "', orderPricesTaxFormat = '" + orderPricingTaxFormatSetting + "', DocumentXCBL3InvoiceTaxCategoryCode = '" + txtDocumentXCBL3InvoiceTaxCategoryCode.Text.Replace("'", "''") +
                "', DocumentXCBL3InvoiceTaxCode = '" + txtDocumentXCBL3InvoiceTaxCode.Text.Replace("'", "''") + "', DocumentXCBL3InvoiceTaxRate = " + taxRateAmount.ToString(System.Globalization.CultureInfo.InvariantCulture) + ", CompanyCurrencyISOCode = '" + txtEllanorCurrencyCode.Text.Replace("'", "''") +
                "', CompanyAccountingCode = '" + txtEllanorCompanyNumber.Text.Replace("'", "''") + "', CompanyName = '" + txtCompanyName.Text.Replace("'", "''") + "', CompanyBusinessNumber = '" + txtCompanyBusinessNumber.Text.Replace("'", "''") +
                "', ProductPricingStoredFor = '" + productStorePriceSetting + "', ExportContractProductPricing = '" + exportContractProductPricingSetting + "', ExportCategoryDiscountMatrixProductPricing = '" + exportContractCategoryPriceSetting +
                "', GetProductPOStockArrivalDates = '" + productGetPOStockArrivalSetting + "', ProductPOStockArrivalFromDateTime = " + numPOWeekssetting + ", ProductPOStockArrivalWebField = '" + Convert.ToString(cmbProductPOArrivalWebField.SelectedItem).Replace("'", "''") +
                "', ProductPOStockArrivalDateFormat = '" + txtProductPOArrivalDateFormat.Text.Replace("'", "''") + "', OrderSalePaymentCommentLineShow = '" + orderSalePaymentCommentLineShowSetting + "', OrderSaleSurchargeLinesShow = '" + orderSaleSurchargeLinesShowSetting +
                "', OrderSaleRoundingRecalculate = '" + orderSaleRoundingRecalculateSetting + "', OrderSaleRoundingDecimalPlaces = " + cmbOrderSaleRoundingDecimalPlaces.SelectedIndex + ", AccountEnquiryRecordLineIsUnitPriceIncTax = '" + accountEnquiryRecordLineIsUnitPriceIncTax +
                "', AccountEnquiryInvoiceLineReferenceLineCodeField = '" + txtAccountEnquiryInvoiceLineReferenceLineCodeField.Text.Replace("'", "''") + "', GroupContractCategoryDiscountPricing = '" + groupContractCategoryDiscountPricing + "' WHERE ConnectorAdaptor_id = " + connectorAdaptorID;
            // Runs the statement through the shared connector library. The result reports success,
            // the affected row count and a message.
            dbResult returnedResult = LocalDatabaseConnector.executeNonQuery(updateAdaptorCredentialsSQL, this.databaseFile);
            // Counts as saved only when exactly one row changed. If no row matches
            // connectorAdaptorID, the error box below shows the returned message.
            if (returnedResult.result && returnedResult.rowsAffected == 1)
            {
                try
                {
                    // The settings are already written by this point, so a failure to send the
                    // reload request only raises a warning.
                    UpdateRequestEvent.requestUpdate(UpdateRequestEvent.CONNECTOR_PROPERTIES_UPDATE, new string[] { this.adaptorKey });
                }
                catch (Exception)
                {
                    MessageBox.Show("The settings have been saved but the connector service could not be reloaded with the changes. Please reload the service for the changes to take affect.", "Settings saved but not reloaded.", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            else 
            {
                MessageBox.Show("An error has occurred whilst trying to save the credentials. \nTechnical details: " + returnedResult.message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            // Runs after both a successful and a failed save and restores the button's caption and
            // enabled state.
            this.btnUpdateGeneralSettings.Text = "Update Settings";
            this.btnUpdateGeneralSettings.Enabled = true;

        }

        
        /// <summary>
        /// Saves the selected export mapping's source table, joins and condition for the row
        /// identified by activeExportID. On success it asks the service to reload that mapping.
        /// </summary>
        private void btnUpdateExportSettings_Click(object sender, EventArgs e)
        {
            int rowsAffect = 0;
            // The values are added below in the same order as the ? placeholders, and that order
            // has to be kept if columns are added or moved.
            string sql = "UPDATE adaptor_data_mapping SET SourceTable=?, SourceTableJoins=?, SourceCondition=? WHERE AdaptorDataMapping_id = ?";
            try
            {
                // Opening happens outside the inner try. A failure to create or open the
                // connection lands in the outer catch, and the finally that closes the connection
                // runs only once the open has succeeded.
                SQLiteConnection dbConn = new SQLiteConnection("Data Source=" + this.databaseFile);
                dbConn.Open();

                try
                {
                    SQLiteCommand insertEmployee = new SQLiteCommand(dbConn);
                    insertEmployee.CommandText = sql;
                    insertEmployee.Parameters.AddWithValue("@param1", txtExportDBTable.Text);
                    insertEmployee.Parameters.AddWithValue("@param2", rtbDBTableJoins.Text);
                    insertEmployee.Parameters.AddWithValue("@param3", rtbDBConditions.Text);
                    insertEmployee.Parameters.AddWithValue("@param4", this.activeExportID);
                    rowsAffect = insertEmployee.ExecuteNonQuery();
                    // Any count other than one, including zero when activeExportID matches no row,
                    // is reported as a failed save.
                    if (rowsAffect == 1)
                    {
                        try
                        {
                            // First asks for a reload of just this mapping, passing the adaptor id
                            // and export id. If that throws, it falls back to reloading all
                            // connector properties by adaptorKey. The warning shows only when both
                            // attempts throw.
                            try
                            {
                                UpdateRequestEvent.requestUpdate(UpdateRequestEvent.ADAPTOR_DATA_MAPPING_UPDATE, new string[] { this.connectorAdaptorID.ToString(), this.activeExportID.ToString() });
                            }
                            catch (Exception)
                            {
                                UpdateRequestEvent.requestUpdate(UpdateRequestEvent.CONNECTOR_PROPERTIES_UPDATE, new string[] { this.adaptorKey });
                            }
                        }
                        catch (Exception)
                        {
                            MessageBox.Show("The settings have been saved but the connector service could not be reloaded with the changes. Please restart the service for the changes to take affect.", "Settings saved but not reloaded.", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                    }
                    else
                    {
                        MessageBox.Show("Unable to save the export settings, please try again later", "Unable to save settings correctly", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                catch (Exception exc)
                {
                    MessageBox.Show("Unable to save the export settings.\nTechnical details: " + exc.Message, "Unable to save export settings", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                finally
                {
                    dbConn.Close();
                }
            }
            catch (Exception excD)
            {
                MessageBox.Show("Unable to save the export settings.\nTechnical details: " + excD.Message, "Unable to save export settings", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Shows or hides grid columns 3, 5 and 7 together, following the checkbox.
        /// </summary>
        private void chkExportShowTechDataFields_CheckedChanged(object sender, EventArgs e)
        {
            if (chkExportShowTechDataFields.Checked)
            {
                this.dgvExportDataFields.Columns[3].Visible = true;
                this.dgvExportDataFields.Columns[5].Visible = true;
                this.dgvExportDataFields.Columns[7].Visible = true;
            } else {
                this.dgvExportDataFields.Columns[3].Visible = false;
                this.dgvExportDataFields.Columns[5].Visible = false;
                this.dgvExportDataFields.Columns[7].Visible = false;
            }
        }

        /// <summary>
        /// Saves a change in the export field grid at once, one field per edit. Column 1 stores
        /// IsActive, column 6 stores SetCustomSourceField, and column 7 stores CustomSourceField
        /// text. The row id is read from column 0. Edits to any other column are not saved.
        /// </summary>
        private void dgvExportDataFields_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // formReady blocks saves while the grid is being filled, since setting cell values
            // then also raises this event.
            if (this.formReady)
            {
                string fieldName = "";
                string fieldValue = "";
                string fieldID = "";

                if (e.ColumnIndex == 1)
                {
                    DataGridViewCheckBoxCell currentActiveCell = (DataGridViewCheckBoxCell)dgvExportDataFields.Rows[e.RowIndex].Cells[e.ColumnIndex];
                    //if the checkbox is disabled then don't perform actions on any details
                    if (currentActiveCell.ReadOnly)
                        return;

                    // Column 0 holds the AdaptorDataMappingField_id that updateExportDataField
                    // uses in its WHERE clause.
                    fieldID = dgvExportDataFields.Rows[e.RowIndex].Cells[0].Value.ToString();
                    fieldName = "IsActive";
                    fieldValue = "N";
                    if (Convert.ToBoolean(currentActiveCell.Value))
                        fieldValue = "Y";

                    // The row colour changes only after the database accepted the change. Inactive
                    // rows turn light grey and active rows white.
                    if (this.updateExportDataField(fieldName, fieldValue, fieldID))
                    {
                        if (fieldValue != "Y"){
                            dgvExportDataFields.Rows[e.RowIndex].DefaultCellStyle.BackColor = Color.LightGray;
                        } else {
                            dgvExportDataFields.Rows[e.RowIndex].DefaultCellStyle.BackColor = Color.White;
                        }
                    }
                }
                else if (e.ColumnIndex == 6)
                {
                    //cell must be checkboxcell type otherwise ignore
                    if (!(dgvExportDataFields.Rows[e.RowIndex].Cells[e.ColumnIndex] is DataGridViewCheckBoxCell))
                        return;

                    DataGridViewCheckBoxCell currentActiveCell = (DataGridViewCheckBoxCell)dgvExportDataFields.Rows[e.RowIndex].Cells[e.ColumnIndex];

                    // Some rows in column 6 may hold a cell type other than a checkbox. The type
                    // test above returns early for those rows, so nothing is saved for them.
                    fieldID = dgvExportDataFields.Rows[e.RowIndex].Cells[0].Value.ToString();
                    fieldName = "SetCustomSourceField";
                    fieldValue = "N";
                    if (Convert.ToBoolean(currentActiveCell.Value))
                        fieldValue = "Y";

                    updateExportDataField(fieldName, fieldValue, fieldID);
                }
                else if (e.ColumnIndex == 7)
                {
                    //cell must be checkboxcell type otherwise ignore
                    if (!(dgvExportDataFields.Rows[e.RowIndex].Cells[6] is DataGridViewCheckBoxCell))
                        return;

                    // The custom field text is saved only when the same row's column 6 is a
                    // checkbox cell. A null cell value is stored as an empty string.
                    fieldID = dgvExportDataFields.Rows[e.RowIndex].Cells[0].Value.ToString();
                    fieldName = "CustomSourceField";
                    if (dgvExportDataFields.Rows[e.RowIndex].Cells[e.ColumnIndex].Value != null)
                        fieldValue = dgvExportDataFields.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString();
                    else
                        fieldValue = "";

                    updateExportDataField(fieldName, fieldValue, fieldID);

                }
            }

        }

        /// <summary>
        /// Flips the checkbox value in code as soon as column 1 or 6 is clicked. Read-only cells
        /// are left alone. Setting Value raises CellValueChanged, so the handler above performs the
        /// save.
        /// </summary>
        private void dgvExportDataFields_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            if (this.formReady)
            {
                if ((e.ColumnIndex == 6 || e.ColumnIndex == 1) && !dgvExportDataFields.Rows[e.RowIndex].Cells[e.ColumnIndex].ReadOnly)
                {
                    if (!Convert.ToBoolean(dgvExportDataFields.Rows[e.RowIndex].Cells[e.ColumnIndex].Value))
                        dgvExportDataFields.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = true;
                    else
                        dgvExportDataFields.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = false;

                    // Checking column 6 makes column 7 visible so the custom source field can be
                    // typed in. Unchecking does not hide it again.
                    if (e.ColumnIndex == 6 && (bool)dgvExportDataFields.Rows[e.RowIndex].Cells[e.ColumnIndex].Value)
                    {
                        dgvExportDataFields.Columns[7].Visible = true;
                    }
                }
            }

        }

        /// <summary>
        /// Writes one column of one adaptor_data_mapping_field row. The column name is joined into
        /// the SQL text, while the value and the row id are bound as parameters. It returns true
        /// only when exactly one row changed, and it shows its own error box otherwise, so callers
        /// only branch on the result.
        /// </summary>
        private bool updateExportDataField(string exportFieldName, string exportFieldValue, string exportFieldID)
        {
            bool saveResult = false;
            int rowsAffect = 0;
            // Callers in this form pass only "IsActive", "SetCustomSourceField" or
            // "CustomSourceField" as the column name.
            string sql = "UPDATE adaptor_data_mapping_field SET " + exportFieldName + "=? WHERE AdaptorDataMappingField_id = ?";
            try
            {
                SQLiteConnection dbConn = new SQLiteConnection("Data Source=" + this.databaseFile);
                dbConn.Open();

                try
                {
                    SQLiteCommand insertEmployee = new SQLiteCommand(dbConn);
                    insertEmployee.CommandText = sql;
                    insertEmployee.Parameters.AddWithValue("@param1", exportFieldValue);
                    insertEmployee.Parameters.AddWithValue("@param2", exportFieldID);
                    rowsAffect = insertEmployee.ExecuteNonQuery();
                    // Zero rows, for example an id no longer in the table, returns false after a
                    // message box.
                    if (rowsAffect == 1)
                    {
                        saveResult = true;
                    } else {
                        MessageBox.Show("Unable to save the export field value, please try again later", "Unable to save export field", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                catch (Exception exc)
                {
                    MessageBox.Show("Unable to save the export field value.\nTechnical details: " + exc.Message, "Unable to save export field", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                finally
                {
                    dbConn.Close();
                }
            }
            catch (Exception excD)
            {
                MessageBox.Show("Unable to save the export field value.\nTechnical details: " + excD.Message, "Unable to save export field", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // Stays false on every failure path, including when the connection cannot be opened.
            return saveResult;
        }

        /// <summary>
        /// Saves the interval table, field, data type and size for the mapping identified by
        /// activeExportID. It uses the same open, update and reload-request sequence as the export
        /// settings button.
        /// </summary>
        private void btnDBExportInterval_Click(object sender, EventArgs e)
        {
            int rowsAffect = 0;
            string sql = "UPDATE adaptor_data_mapping SET IntervalTable=?, IntervalField=?, IntervalDataType=?, IntervalSize=? WHERE AdaptorDataMapping_id = ?";
            try
            {
                SQLiteConnection dbConn = new SQLiteConnection("Data Source=" + this.databaseFile);
                dbConn.Open();

                try
                {
                    SQLiteCommand insertEmployee = new SQLiteCommand(dbConn);
                    insertEmployee.CommandText = sql;
                    insertEmployee.Parameters.AddWithValue("@param1", this.txtExportIntervalDataTable.Text);
                    insertEmployee.Parameters.AddWithValue("@param2", this.txtExportIntervalDataField.Text);
                    insertEmployee.Parameters.AddWithValue("@param3", this.cmbExportIntervalDataType.Text);
                    // The interval size is bound as the raw text-box string, so nothing here
                    // checks that it is numeric.
                    insertEmployee.Parameters.AddWithValue("@param4", this.txtExportIntervalSize.Text);
                    insertEmployee.Parameters.AddWithValue("@param5", this.activeExportID);
                    rowsAffect = insertEmployee.ExecuteNonQuery();
                    if (rowsAffect == 1)
                    {
                        try
                        {
                            try
                            {
                                // The same two-step reload as the other export saves: this mapping
                                // first, then the whole adaptor by adaptorKey if that throws.
                                UpdateRequestEvent.requestUpdate(UpdateRequestEvent.ADAPTOR_DATA_MAPPING_UPDATE, new string[] { this.connectorAdaptorID.ToString(), this.activeExportID.ToString() });
                            }
                            catch (Exception)
                            {
                                UpdateRequestEvent.requestUpdate(UpdateRequestEvent.CONNECTOR_PROPERTIES_UPDATE, new string[] { this.adaptorKey });
                            }
                        }
                        catch (Exception)
                        {
                            MessageBox.Show("The settings have been saved but the connector service could not be reloaded with the changes. Please restart the service for the changes to take affect.", "Settings saved but not reloaded.", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                    }
                    else
                    {
                        MessageBox.Show("Unable to save the export settings, please try again later", "Unable to save settings correctly", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                catch (Exception exc)
                {
                    MessageBox.Show("Unable to save the export settings.\nTechnical details: " + exc.Message, "Unable to save export settings", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                finally
                {
                    dbConn.Close();
                }
            }
            catch (Exception excD)
            {
                MessageBox.Show("Unable to save the export settings.\nTechnical details: " + excD.Message, "Unable to save export settings", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Sends only the reload request, with no database write, using the same mapping-first then
        /// adaptorKey fallback.
        /// </summary>
        private void btnReloadDBFields_Click(object sender, EventArgs e)
        {
            try
            {
                try
                {
                    UpdateRequestEvent.requestUpdate(UpdateRequestEvent.ADAPTOR_DATA_MAPPING_UPDATE, new string[] { this.connectorAdaptorID.ToString(), this.activeExportID.ToString() });
                }
                catch (Exception)
                {
                    UpdateRequestEvent.requestUpdate(UpdateRequestEvent.CONNECTOR_PROPERTIES_UPDATE, new string[] { this.adaptorKey });
                }
            }
            catch (Exception)
            {
                MessageBox.Show("The settings have been saved but the connector service could not be reloaded with the changes. Please restart the service for the changes to take affect.", "Settings saved but not reloaded.", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Loads the export data types when the tab is entered, as long as exportFormLoaded is
        /// false.
        /// </summary>
        private void tabExports_Enter(object sender, EventArgs e)
        {
            if (!this.exportFormLoaded)
                this.loadExportDataTypes();
        }

        /// <summary>
        /// Reloads the routine types every time the tab is entered, unlike the export tab.
        /// </summary>
        private void tabRoutines_Enter(object sender, EventArgs e)
        {
            this.loadRoutineTypes();
        }

        /// <summary>
        /// Opens the folder picker at the current path when one is set. The text box changes only
        /// when the user confirms with OK.
        /// </summary>
        private void btnFolderLocationXCBML3PO_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog folderDialog = new FolderBrowserDialog();
            folderDialog.Description = "Select the directory where xCBL 3.0 purchase order files are saved to for Data.Connect.";
            folderDialog.ShowNewFolderButton = false;
            // An empty text box leaves SelectedPath at the dialog's default.
            if (!String.IsNullOrEmpty(txtDocumentFolderLocationXCBL3PO.Text))
            {
                folderDialog.SelectedPath = txtDocumentFolderLocationXCBL3PO.Text;
            }
            DialogResult userSelection = folderDialog.ShowDialog();
            if (userSelection == DialogResult.OK)
            {
                this.txtDocumentFolderLocationXCBL3PO.Text = folderDialog.SelectedPath;
            }
        }

        private void btnFolderLocationXCBML3Invoice_Click(object sender, EventArgs e)
        {
            // Same flow as the purchase order folder picker, applied to the invoice folder field.
            FolderBrowserDialog folderDialog = new FolderBrowserDialog();
            folderDialog.Description = "Select the directory where xCBL 3.0 invoice files are saved to from Ellanor.";
            folderDialog.ShowNewFolderButton = false;
            if (!String.IsNullOrEmpty(txtDocumentFolderLocationXCBL3Invoice.Text))
            {
                folderDialog.SelectedPath = txtDocumentFolderLocationXCBL3Invoice.Text;
            }
            DialogResult userSelection = folderDialog.ShowDialog();
            if (userSelection == DialogResult.OK)
            {
                this.txtDocumentFolderLocationXCBL3Invoice.Text = folderDialog.SelectedPath;
            }
        }

        private void btnDataConnectFolder_Click(object sender, EventArgs e)
        {
            // Same flow again, applied to the DataConnect order folder field.
            FolderBrowserDialog folderDialog = new FolderBrowserDialog();
            folderDialog.Description = "Select the directory where Ellanor DataConnect order files are saved to.";
            folderDialog.ShowNewFolderButton = false;
            if (!String.IsNullOrEmpty(txtOrderDataConnectFolder.Text))
            {
                folderDialog.SelectedPath = txtOrderDataConnectFolder.Text;
            }
            DialogResult userSelection = folderDialog.ShowDialog();
            if (userSelection == DialogResult.OK)
            {
                this.txtOrderDataConnectFolder.Text = folderDialog.SelectedPath;
            }
        }

        private void btnCreateAdaptorRoutine_Click(object sender, EventArgs e)
        {
            // Convert.ToInt32 turns a null SelectedValue into 0, so createRoutine receives 0 when
            // no routine type is selected.
            this.createRoutine(Convert.ToInt32(cmbAdaptorRoutineTypes.SelectedValue));
        }

        private void btnAdaptorRoutineSave_Click(object sender, EventArgs e)
        {
            // Skips the update when the routine list is empty, so there is always an entry to work
            // on.
            if (cmbAdaptorRoutines.Items.Count > 0)
                this.updateRoutine();
        }

        private void btnDeleteAdaptorRoutine_Click(object sender, EventArgs e)
        {
            // Has the same empty-list guard as saving, so delete runs only when at least one
            // routine is listed.
            if (cmbAdaptorRoutines.Items.Count > 0)
                this.deleteRoutine();
        }

        private void cmbAdaptorRoutineTypes_SelectedValueChanged(object sender, EventArgs e)
        {
            // While routineFormLoaded is false, selection changes made while filling the combos do
            // not trigger loads.
            if (this.routineFormLoaded)
                this.loadRoutines(Convert.ToInt32(cmbAdaptorRoutineTypes.SelectedValue));
        }

        private void cmbAdaptorRoutines_SelectedValueChanged(object sender, EventArgs e)
        {
            // Loads the chosen routine using both its id and the currently selected routine type
            // id.
            if (routineFormLoaded)
                this.loadRoutine(Convert.ToInt32(cmbAdaptorRoutines.SelectedValue), Convert.ToInt32(cmbAdaptorRoutineTypes.SelectedValue));
        }

        /// <summary>
        /// For routine grid columns 3 and 5, switches the combo editor to DropDown style, so the
        /// user can type a value as well as pick one from the list.
        /// </summary>
        private void dgvAdaptorRoutineFields_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            DataGridViewRow row = dgvAdaptorRoutineFields.CurrentRow;
            DataGridViewCell cell = dgvAdaptorRoutineFields.CurrentCell;
            if (cell == row.Cells[3] || cell == row.Cells[5])
            {
                // This cast is reached only for columns 3 and 5, whose editing control is a combo
                // box editor.
                DataGridViewComboBoxEditingControl comboControl = (DataGridViewComboBoxEditingControl)e.Control;
                if (comboControl != null)
                {
                    comboControl.DropDownStyle = ComboBoxStyle.DropDown;
                    comboControl.SelectedIndexChanged += new EventHandler(dgvAdaptorRoutineFields_SelectedIndexChanged);

                }
            }
        }

        /// <summary>
        /// Rebuilds the item list of a column 3 or column 5 combo cell as editing starts. Key 0
        /// holds the cell's current displayed text, and each other key is an
        /// AdaptorRoutineTypeField_id from the selected routine type. Column 3 lists non-empty
        /// source fields, column 5 lists non-empty destination fields, and both are sorted by
        /// SourceFieldLabel.
        /// </summary>
        private void dgvAdaptorRoutineFields_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            if (this.formReady) { 
                DataGridViewRow row = dgvAdaptorRoutineFields.CurrentRow;
                DataGridViewCell cell = dgvAdaptorRoutineFields.CurrentCell;
                if (cell == row.Cells[3] || cell == row.Cells[5])
                {
                    DataGridViewComboBoxCell comboCell = (DataGridViewComboBoxCell)dgvAdaptorRoutineFields.Rows[e.RowIndex].Cells[e.ColumnIndex];
                    Dictionary<int, string> allowedFields = new Dictionary<int, string>();
                    // Keeps the existing value as a choice. With current text "CustomerCode" and
                    // field rows 4 and 9, the list becomes {0: "CustomerCode", 4: ..., 9: ...}.
                    allowedFields.Add(0, comboCell.FormattedValue.ToString());
                    routineFieldCellChanging = false;
                    string extraWhereCondition = "";
                    if (cell == row.Cells[3])
                        extraWhereCondition = "AND SourceField != '' ";
                    else
                        extraWhereCondition = "AND DestinationField != '' ";
                    string sql = "SELECT SourceField, DestinationField, AdaptorRoutineTypeField_id FROM adaptor_routine_type_field WHERE AdaptorRoutineType_id = " + Convert.ToInt32(cmbAdaptorRoutineTypes.SelectedValue) + " " + extraWhereCondition + "ORDER BY SourceFieldLabel ASC";
                    dbResult result = LocalDatabaseConnector.executeQuery(sql, this.databaseFile);
                    // If the query fails, the list holds only the current value under key 0.
                    if (result.result)
                    {
                        foreach (DataRow resultRow in result.resultSet.Rows)
                        {
                            if (cell == row.Cells[3])
                            {
                                allowedFields.Add(Convert.ToInt32(resultRow["AdaptorRoutineTypeField_id"]), resultRow["SourceField"].ToString());
                            }
                            else
                            {
                                allowedFields.Add(Convert.ToInt32(resultRow["AdaptorRoutineTypeField_id"]), resultRow["DestinationField"].ToString());
                            }
                        }
                    }
                    // Binding the dictionary makes each entry's Value the shown text and its Key
                    // the cell value. Setting Value to 0 then keeps the current text selected.
                    comboCell.DataSource = new BindingSource(allowedFields, null);
                    comboCell.DisplayMember = "Value";
                    comboCell.ValueMember = "Key";
                    cell.Value = 0;
                }
            }
        }

        /// <summary>
        /// When a combo cell in column 3 or 5 is validated, replaces its list with a single entry
        /// holding the editor's text under key 0. Text typed freely in the DropDown editor is then
        /// a valid item, and the cell value 0 points to it.
        /// </summary>
        private void dgvAdaptorRoutineFields_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            DataGridViewRow row = dgvAdaptorRoutineFields.CurrentRow;
            DataGridViewCell cell = dgvAdaptorRoutineFields.CurrentCell;
            if (cell == row.Cells[3] || (cell == row.Cells[5]) && !routineFieldCellChanging)
            {
                DataGridViewComboBoxEditingControl comboControl = (DataGridViewComboBoxEditingControl)dgvAdaptorRoutineFields.EditingControl;
                if (comboControl != null)
                {
                    DataGridViewComboBoxCell comboCell = (DataGridViewComboBoxCell)dgvAdaptorRoutineFields.Rows[e.RowIndex].Cells[e.ColumnIndex];
                    Dictionary<int, string> allowedFields = new Dictionary<int, string>();
                    // The typed text becomes the only item, so the field list loaded at begin-edit
                    // is rebuilt the next time editing starts.
                    allowedFields.Add(0, comboControl.Text.ToString());
                    comboCell.DataSource = new BindingSource(allowedFields, null);
                    comboCell.DisplayMember = "Value";
                    comboCell.ValueMember = "Key";
                    cell.Value = 0;
                }
            }
        }
    }

}
