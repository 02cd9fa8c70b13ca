/*
 * Backs the adaptor's settings window. The constructor fills the general tabs from this adaptor's
 * row in adaptor_properties_MYOBAccountRight2016, and the Update button writes every control back
 * to that row as Y/N flags and short codes, then asks the connector service to reload. The Data
 * Exports tab loads on first entry: it binds the export types to a combo box and fills the
 * field-mapping grid for the chosen export, whose activeExportID then becomes the target of the
 * export save buttons. Grid edits to the Active, Set Custom Field and custom definition columns
 * are written one value at a time through updateExportDataField. formReady guards these writes so
 * that filling the grid from code is never saved. Other buttons test the live API connection, open
 * a query browser on a sample export request and open the cloud access dialog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SQLite;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using ConnectorLibrary;
using EcommerceStandardsDocuments;

namespace AdaptorMYOBAccountRight2016
{
    /// <summary>
    /// Class used to control the actions of the UI that allows adaptor owners to change aspects of there adaptor.
    /// </summary>
    public partial class AdaptorSettingsForm : Form, IAccountingSettingsForm
    {
        /// <summary>
        /// Public constants
        /// </summary>
        public const int DATA_EXPORT_COLUMN_INDEX_CUSTOM_DEFINITION = 7;

        /// <summary>
        /// Path of the local SQLite adaptor database; every query, update and mapping lookup in
        /// this class runs against it.
        /// </summary>
        string databaseFile = "";
        /// <summary>
        /// Becomes true only after loadExportDataTypes has bound the export combo box. Until then,
        /// entering the tab triggers that load and combo selection changes are ignored.
        /// </summary>
        bool exportFormLoaded = false;
        /// <summary>
        /// AdaptorDataMapping_id of the export last loaded by loadExportData; the export settings
        /// save, the interval save and the reload requests target it. Stays 0 until an export row
        /// is found.
        /// </summary>
        int activeExportID = 0;
        /// <summary>
        /// While false, the grid's CellValueChanged and CellContentClick handlers do nothing.
        /// loadExportDataFields clears it while filling the grid so the values it adds are not
        /// written back to the database.
        /// </summary>
        public bool formReady = false;
        /// <summary>
        /// Row key of this adaptor in the local tables; every select in this class filters on
        /// ConnectorAdaptor_id with it, as does the general settings update.
        /// </summary>
        int connectorAdaptorID = 0;
        /// <summary>
        /// Key passed to the connector service when asking it to reload this adaptor's whole
        /// property set, including as the fallback when a mapping reload request fails.
        /// </summary>
        string adaptorKey = "";
        string adaptorName = "";

        /// <summary>
        /// Constructor for the settings form
        /// </summary>
        /// <param name="databaseFile">Local adaptor database file</param>
        /// <param name="connectorAdaptorID">ID of the connector setup</param>
        public AdaptorSettingsForm(string databaseFile, int connectorAdaptorID, string adaptorKey, string adaptorName)
        {
            // InitializeComponent must run first so the controls exist before
            // loadAdaptorProperties copies stored values into them. formReady is set only after
            // that load, so nothing filled here counts as a user edit.
            InitializeComponent();
            this.databaseFile = databaseFile;
            this.connectorAdaptorID = connectorAdaptorID;
            this.adaptorKey = adaptorKey;
            this.adaptorName = adaptorName;
            // Fills only the general tabs now; the export tab stays empty until it is first
            // entered.
            loadAdaptorProperties();
            formReady = true;
        }

        /// <summary>
        /// These three IAccountingSettingsForm members report success and do nothing else; the
        /// form's work happens in its constructor and event handlers.
        /// </summary>
        public bool showForm()
        {
            return true;
        }

        public bool initialiseForm()
        {
            return true;
        }

        public bool closeForm()
        {
            return true;
        }

        /// <summary>
        /// Function used to update the general settings of the adaptor
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnUpdateGeneralSettings_Click(object sender, EventArgs e)
        {
            // The button is disabled during the save so a second click cannot start another
            // update. Each validation failure below restores its text and enables it before
            // returning, and so does the normal end of the method.
            btnUpdateGeneralSettings.Text = "Updating";
            btnUpdateGeneralSettings.Enabled = false;

            // Payment term values are parsed from the text boxes below; each starting value is
            // either replaced by a successful parse or the method returns before it is used.
            int PaymentTermsDiscountDays = 0;
            int PaymentTermsDueDays = 30;
            decimal PaymentTermsEarlyDiscount = 0;
            decimal PaymentTermsLateCharge = 0;
            // Combo indexes are 0-based but the stored rule is 1-based. Index 2 ("In A Given # Of
            // Days") is saved as 3, and loadAdaptorProperties subtracts 1 to get back to 2. With
            // nothing selected, index -1 is saved as 0.
            int PaymentTermsRule = cmbPaymentDueRule.SelectedIndex + 1;

            try
            {
                // Convert.ToInt32 parses in the current culture and throws on empty or non-integer
                // text such as "7.5". The catch shows the message and aborts the save before the
                // database is touched.
                PaymentTermsDiscountDays = Convert.ToInt32(txtPaymentDiscountDays.Text);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Please ensure that the \"Discount Days\" setting is whole number", "Incorrect Value", MessageBoxButtons.OK, MessageBoxIcon.Error);
                btnUpdateGeneralSettings.Text = "Update";
                btnUpdateGeneralSettings.Enabled = true;
                return;
            }

            try
            {
                // Same whole-number check for the balance due value: "30" passes, while "30 days"
                // shows the error and aborts the save.
                PaymentTermsDueDays = Convert.ToInt32(txtPaymentBalanceDueDays.Text);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Please ensure that the \"Balance Due Days/Date\" setting is whole number", "Incorrect Value", MessageBoxButtons.OK, MessageBoxIcon.Error);
                btnUpdateGeneralSettings.Text = "Update";
                btnUpdateGeneralSettings.Enabled = true;
                return;
            }

            try
            {
                // Accepts any decimal the current culture can parse that is below 100. The
                // explicit throw sends 100 or more down the same error path as unparseable text,
                // so "2.5" passes and "100" is rejected.
                PaymentTermsEarlyDiscount = Convert.ToDecimal(txtPaymentEarlyDiscount.Text);
                if (PaymentTermsEarlyDiscount >= 100)
                {
                    throw new Exception();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Please ensure that the \"% Discount For Early Payments\" setting is decimal number between 0.01 and 100", "Incorrect Value", MessageBoxButtons.OK, MessageBoxIcon.Error);
                btnUpdateGeneralSettings.Text = "Update";
                btnUpdateGeneralSettings.Enabled = true;
                return;
            }

            try
            {
                // The late charge follows the same rule: it must parse as a decimal and be under
                // 100, or the save stops here with the error box.
                PaymentTermsLateCharge = Convert.ToDecimal(txtPaymentPercentageLate.Text);
                if (PaymentTermsLateCharge >= 100)
                {
                    throw new Exception();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Please ensure that the \"% Monthly Change For Late Payment\" setting is decimal number between 0.01 and 100", "Incorrect Value", MessageBoxButtons.OK, MessageBoxIcon.Error);
                btnUpdateGeneralSettings.Text = "Update";
                btnUpdateGeneralSettings.Enabled = true;
                return;
            }

            // Validation has passed, so the button now shows the saving stage; it stays disabled
            // until the end of the method.
            btnUpdateGeneralSettings.Text = "Saving";
            btnUpdateGeneralSettings.Enabled = false;
            // Check boxes are stored as "Y" or "N" strings. loadAdaptorProperties reads each flag
            // back with a matching default, so both methods must keep using the same letters.
            string descriptionLines = "N";
            if (chkUseWebOrderProdDesc.Checked)
            {
                descriptionLines = "Y";
            }

            // This flag starts as "Y", and only an unchecked box gives "N". This mirrors the
            // loader, which treats any stored value other than "N" as checked.
            string displayTaxIncOrders = "Y";
            if (chkOrdersDisplayTaxInc.Checked == false)
            {
                displayTaxIncOrders = "N";
            }
            string setPaymentTerms = "N";
            if (chkSetPaymentTerms.Checked)
            {
                setPaymentTerms = "Y";
            }

            // Delivery status is saved as a word, not an index: 0 gives "Print", 1 "Email", 2
            // "PrintAndEmail" and 3 "Nothing". With no selection (-1) no case matches and "Print"
            // stays.
            string orderDelStatus = "Print";
            switch (cmbOrderDeliveryStatus.SelectedIndex)
            {
                case 0:
                    orderDelStatus = "Print";
                    break;

                case 1:
                    orderDelStatus = "Email";
                    break;

                case 2:
                    orderDelStatus = "PrintAndEmail";
                    break;

                case 3:
                    orderDelStatus = "Nothing";
                    break;
            }

            // The sales rep comment defaults to shown ("Y"), while the user comment in the next
            // step defaults to hidden ("N"); the loader uses the same two defaults.
            string showSalesRepCommentShow = "Y";
            if (chkSalesOrderSalesRepCommentShow.Checked == false)
            {
                showSalesRepCommentShow = "N";
            }
            string showUserCommentShow = "N";
            if (chkSalesOrderEcommerceUserCommentShow.Checked)
            {
                showUserCommentShow = "Y";
            }

            // Sale status is one letter: index 1 ("Invoice") saves "I", and any other index saves
            // "O".
            string importOrderStatus = "O";
            if (cmbSalesOrderImportSaleStatus.SelectedIndex == 1)
            {
                importOrderStatus = "I";
            }

            // Purchase order delivery status uses the same index-to-word table as sales orders,
            // with "Print" again kept when nothing is selected.
            string poOrderDelStatus = "Print";
            switch (cmbPODeliveryStatus.SelectedIndex)
            {
                case 0:
                    poOrderDelStatus = "Print";
                    break;

                case 1:
                    poOrderDelStatus = "Email";
                    break;

                case 2:
                    poOrderDelStatus = "PrintAndEmail";
                    break;

                case 3:
                    poOrderDelStatus = "Nothing";
                    break;
            }

            // Index 1 of the environment list saves "CLOUD" and any other index saves "SELF". The
            // same index decides whether the connection test fetches an OAuth token first.
            string environmentType = "SELF";
            if (cmbAccountRightEnvironment.SelectedIndex == 1)
            {
                environmentType = "CLOUD";
            }

            // Saved as the list text itself, "Account" or "UndepositedFunds", which is exactly
            // what the loader compares against.
            string cloudDepositGLAccountType = "Account";

            if (cmbPaymentGLAccountDespositType.SelectedIndex == 1)
            {
                cloudDepositGLAccountType = "UndepositedFunds";
            }

            // Each free-text value has its single quotes doubled so it stays inside its SQL string
            // literal; for example O'Brien becomes O''Brien. Flags and numbers come from code and
            // are inserted directly, with decimals written by ToString in the current culture. The
            // row is chosen by connectorAdaptorID.
            string updateQuery = "UPDATE adaptor_properties_MYOBAccountRight2016 SET " +
                        "AccountRightAPIURI = '" + txtAccountRightAPIURI.Text.Replace("'", "''") + "', " +
                        "AccountRightCompanyFileGUID = '" + txtAccountRightCompanyFileGUID.Text.Replace("'", "''") + "', " +
                        "AccountRightUserName = '" + txtAccountRightUserName.Text.Replace("'", "''") + "', " +
                        "AccountRightUserPassword = '" + txtAccountRightUserPassword.Text.Replace("'", "''") + "', " +
                        "MYOBDeveloperKey = '" + txtMYOBDeveloperKey.Text.Replace("'", "''") + "', " +
                        "DepositGLAccount = '" + txtOrderGLAccount.Text.Replace("'", "''") + "', " +
                        "OrderCategory = '" + txtOrderCategory.Text.Replace("'", "''") + "', " +
                        "OrderDeliveryStatus = '" + orderDelStatus + "', " +
                        "UseOrderProductDesc = '" + descriptionLines + "', " +
                        "OrdersDisplayTaxInclusive = '" + displayTaxIncOrders + "', " +
                        "SetPaymentTerms = '" + setPaymentTerms + "', " +
                        "PaymentTermsRule = '" + PaymentTermsRule + "', " +
                        "PaymentTermsDiscountDays = '" + PaymentTermsDiscountDays.ToString() + "', " +
                        "PaymentTermsDueDays = '" + PaymentTermsDueDays.ToString() + "', " +
                        "PaymentTermsEarlyDiscount = '" + PaymentTermsEarlyDiscount.ToString() + "', " +
                        "PaymentTermsLateCharge = '" + PaymentTermsLateCharge.ToString() + "', " +
                        "OrderDescriptionPrefix = '" + txtOrderCommentPrefix.Text.Replace("'", "''") + "', " +
                        "SalesOrderSalesRepPrefix = '" + txtSalesOrderSalesRepPrefix.Text.Replace("'", "''") + "', " +
                        "SalesOrderSalesRepCommentShow = '" + showSalesRepCommentShow + "', " +
                        "SalesOrderEcommerceUserPrefix = '" + txtSalesOrderEcommerceUserPrefix.Text.Replace("'", "''") + "', " +
                        "SalesOrderEcommerceUserCommentShow = '" + showUserCommentShow + "', " +
                        "SalesOrderImportSaleStatus = '" + importOrderStatus + "', " +
                        "PODescriptionPrefix ='" + txtPODescriptionPrefix.Text.Replace("'", "''") + "'," +
                        "POPurchaserPrefix ='" + txtPOPurchaserPrefix.Text.Replace("'", "''") + "', " +
                        "POPurchaserCommentShow ='" + (chkPOPurchaserCommentShow.Checked ? "Y" : "N") + "', " +
                        "POEcommerceUserPrefix ='" + txtPOEcommerceUserPrefix.Text.Replace("'", "''") + "', " +
                        "POEcommerceUserCommentShow ='" + (chkPOEcommerceUserCommentShow.Checked ? "Y" : "N") + "', " +
                        "POImportPurchaseStatus ='" + (cmbPOImportPurchaseStatus.SelectedIndex == 1 ? "B" : "O") + "', " +
                        "POFreightSurchargeCode ='" + txtPOFreightSurchargeCode.Text.Replace("'", "''") + "', " +
                        "POCategory ='" + txtPOCategory.Text.Replace("'", "''") + "', " +
                        "POUseOrderProductDesc ='" + (chkPOUseOrderProductDesc.Checked ? "Y" : "N") + "', " +
                        "PODisplayTaxInclusive ='" + (chkPODisplayTaxInclusive.Checked ? "Y" : "N") + "', " +
                        "PODeliveryStatus ='" + poOrderDelStatus + "', " +
                        "OrderLineTextProductUID ='" + txtOrderLineTextProductUID.Text.Replace("'", "''") + "', " +
                        "TaxcodeTaxFreeUID ='" + txtTaxcodeTaxFreeUID.Text.Replace("'", "''") + "', " +
                        "AccountRightEnvironment ='" + environmentType + "', " +
                        "CloudOAuthRefreshToken ='" + txtCloudOAuthRefreshToken.Text.Replace("'", "''") + "', " +
                        "CloudAppRedirectURL ='" + txtCloudAppRedirectURL.Text.Replace("'", "''") + "', " +
                        "MYOBDeveloperPass ='" + txtMYOBDeveloperPass.Text.Replace("'", "''") + "', " +
                        "CloudAuthenticationURI ='" + txtCloudAuthenticationURI.Text.Replace("'", "''") + "', " +
                        "PaymentGLAccountDespositType ='" + cloudDepositGLAccountType + "' " +
                        "WHERE ConnectorAdaptor_id = " + connectorAdaptorID;

            // The finished statement and database path go to executeNonQuery; its dbResult carries
            // the success flag, row count and error message checked next.
            dbResult result = LocalDatabaseConnector.executeNonQuery(updateQuery, databaseFile);

            // The save counts only when the statement succeeded and changed exactly one row. A
            // missing adaptor row gives 0 rows and shows the error box with result.message.
            if (result.result & result.rowsAffected == 1)
            {
                try
                {
                    // Asks the running connector service to reload this adaptor's properties. The
                    // data is already saved at this point, so if the request throws, only a
                    // warning is shown.
                    UpdateRequestEvent.requestUpdate(UpdateRequestEvent.CONNECTOR_PROPERTIES_UPDATE, new string[] { adaptorKey });
                }
                catch (Exception ex)
                {
                    MessageBox.Show("The settings have been saved but the connector service could not be reloaded with the changes. Please reload the service for the changes to take affect.", "Settings saved but not reloaded.", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            else
            {
                MessageBox.Show("An error has occurred whilst trying to save the credentials. \nTechnical details: " + result.message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            // Restores the button after both the success and the error branches.
            btnUpdateGeneralSettings.Text = "Update";
            btnUpdateGeneralSettings.Enabled = true;
        }

        /// <summary>
        /// Function used to load the adaptor properties into the config UI
        /// </summary>
        public void loadAdaptorProperties()
        {
            // Selects this adaptor's stored settings. Columns are read by name below, so the order
            // of this list does not matter to the loader.
            string query = "SELECT `AccountRightAPIURI`, `AccountRightCompanyFileGUID`, `AccountRightUserName`, `AccountRightUserPassword`, `MYOBDeveloperKey`, `OrderCategory`, `OrderDeliveryStatus`, `OrdersDisplayTaxInclusive`, `SetPaymentTerms`, `PaymentTermsRule`, `PaymentTermsDiscountDays`, `PaymentTermsDueDays`, `PaymentTermsEarlyDiscount`, `PaymentTermsLateCharge`, `SalesOrderSalesRepPrefix`, `SalesOrderSalesRepCommentShow`, `SalesOrderEcommerceUserPrefix`, `SalesOrderEcommerceUserCommentShow`, `SalesOrderImportSaleStatus`, `SalesOrderFreightSurchargeCode`, `DepositGLAccount`, `UseOrderProductDesc`, `OrderDescriptionPrefix`, `PODescriptionPrefix`, `POPurchaserPrefix`, `POPurchaserCommentShow`, `POEcommerceUserPrefix`, `POEcommerceUserCommentShow`, `POImportPurchaseStatus`, `POFreightSurchargeCode`, `POSetPaymentTerms`, `POPaymentTermsRule`, `POPaymentTermsDiscountDays`, `POPaymentTermsDueDays`, `POPaymentTermsEarlyDiscount`, `POCategory`, `POUseOrderProductDesc`, `PODisplayTaxInclusive`, `PODeliveryStatus`, `OrderLineTextProductUID`, `TaxcodeTaxFreeUID`, `AccountRightEnvironment`, `CloudOAuthRefreshToken`, `CloudAppRedirectURL`, `MYOBDeveloperPass`, `CloudAuthenticationURI`, `PaymentGLAccountDespositType` FROM adaptor_properties_MYOBAccountRight2016 WHERE ConnectorAdaptor_id = " + connectorAdaptorID;

            dbResult result = LocalDatabaseConnector.executeQuery(query, databaseFile);

            if (result.result)
            {
                // Exactly one row is expected. Zero or several rows both show the installation
                // message and leave the controls unchanged.
                if (result.resultSet.Rows.Count == 1)
                {
                    try
                    {
                        // Each (string) cast throws InvalidCastException when the column holds
                        // NULL or a non-text value, and the catch then reports it. Controls set
                        // before the failing column keep their new values; later ones are not
                        // filled.
                        txtAccountRightAPIURI.Text = (string)result.resultSet.Rows[0]["AccountRightAPIURI"];
                        txtAccountRightCompanyFileGUID.Text = (string)result.resultSet.Rows[0]["AccountRightCompanyFileGUID"];
                        txtAccountRightUserName.Text = (string)result.resultSet.Rows[0]["AccountRightUserName"];
                        txtAccountRightUserPassword.Text = (string)result.resultSet.Rows[0]["AccountRightUserPassword"];
                        txtMYOBDeveloperKey.Text = (string)result.resultSet.Rows[0]["MYOBDeveloperKey"];
                        txtOrderGLAccount.Text = (string)result.resultSet.Rows[0]["DepositGLAccount"];
                        txtOrderCategory.Text = (string)result.resultSet.Rows[0]["OrderCategory"];
                        // Numeric columns go through Convert, so either integer or real storage
                        // works. They are then turned back into text in the current culture for
                        // editing.
                        txtPaymentDiscountDays.Text = Convert.ToInt32(result.resultSet.Rows[0]["PaymentTermsDiscountDays"]).ToString();
                        txtPaymentBalanceDueDays.Text = Convert.ToInt32(result.resultSet.Rows[0]["PaymentTermsDueDays"]).ToString();
                        txtPaymentEarlyDiscount.Text = Convert.ToDecimal(result.resultSet.Rows[0]["PaymentTermsEarlyDiscount"]).ToString();
                        txtPaymentPercentageLate.Text = Convert.ToDecimal(result.resultSet.Rows[0]["PaymentTermsLateCharge"]).ToString();
                        // Stored rules are 1-based, so a stored 3 selects index 2 and a stored 0
                        // gives -1, which clears the selection. A stored value above 6 would point
                        // past the six list items; SelectedIndex throws
                        // ArgumentOutOfRangeException for that, which the InvalidCastException
                        // catch does not handle.
                        cmbPaymentDueRule.SelectedIndex = Convert.ToInt32(result.resultSet.Rows[0]["PaymentTermsRule"]) - 1;
                        txtOrderCommentPrefix.Text = (string)result.resultSet.Rows[0]["OrderDescriptionPrefix"];
                        txtSalesOrderSalesRepPrefix.Text = (string)result.resultSet.Rows[0]["SalesOrderSalesRepPrefix"];
                        txtSalesOrderEcommerceUserPrefix.Text = (string)result.resultSet.Rows[0]["SalesOrderEcommerceUserPrefix"];
                        txtSalesOrderFreightSurchargeCode.Text = (string)result.resultSet.Rows[0]["SalesOrderFreightSurchargeCode"];
                        txtPOCategory.Text = (string)result.resultSet.Rows[0]["POCategory"];
                        txtPODescriptionPrefix.Text = (string)result.resultSet.Rows[0]["PODescriptionPrefix"];
                        txtPOPurchaserPrefix.Text = (string)result.resultSet.Rows[0]["POPurchaserPrefix"];
                        txtPOEcommerceUserPrefix.Text = (string)result.resultSet.Rows[0]["POEcommerceUserPrefix"];
                        txtPOFreightSurchargeCode.Text = (string)result.resultSet.Rows[0]["POFreightSurchargeCode"];
                        txtOrderLineTextProductUID.Text = (string)result.resultSet.Rows[0]["OrderLineTextProductUID"];
                        txtTaxcodeTaxFreeUID.Text = (string)result.resultSet.Rows[0]["TaxcodeTaxFreeUID"];
                        txtCloudOAuthRefreshToken.Text = (string)result.resultSet.Rows[0]["CloudOAuthRefreshToken"];
                        txtCloudAppRedirectURL.Text = (string)result.resultSet.Rows[0]["CloudAppRedirectURL"];
                        txtMYOBDeveloperPass.Text = (string)result.resultSet.Rows[0]["MYOBDeveloperPass"];
                        txtCloudAuthenticationURI.Text = (string)result.resultSet.Rows[0]["CloudAuthenticationURI"];

                        // Tax-inclusive defaults to checked, and only a stored "N" clears it,
                        // matching how the update method writes this flag.
                        chkOrdersDisplayTaxInc.Checked = true;
                        if ((string)result.resultSet.Rows[0]["OrdersDisplayTaxInclusive"] == "N") { chkOrdersDisplayTaxInc.Checked = false; }

                        // These two flags are only ever switched on here, so any value other than
                        // "Y" leaves the box in its current state.
                        if ((string)result.resultSet.Rows[0]["UseOrderProductDesc"] == "Y") { chkUseWebOrderProdDesc.Checked = true; }

                        if ((string)result.resultSet.Rows[0]["SetPaymentTerms"] == "Y") { chkSetPaymentTerms.Checked = true; }

                        // The sales rep comment is shown unless the stored flag is exactly "N".
                        chkSalesOrderSalesRepCommentShow.Checked = true;
                        if ((string)result.resultSet.Rows[0]["SalesOrderSalesRepCommentShow"] == "N") { chkSalesOrderSalesRepCommentShow.Checked = false; }

                        // The user comment is hidden unless the stored flag is exactly "Y".
                        chkSalesOrderEcommerceUserCommentShow.Checked = false;
                        if ((string)result.resultSet.Rows[0]["SalesOrderEcommerceUserCommentShow"] == "Y") { chkSalesOrderEcommerceUserCommentShow.Checked = true; }

                        // "I" selects Invoice; any other letter falls back to Sales Order.
                        cmbSalesOrderImportSaleStatus.SelectedIndex = 0;
                        if ((string)result.resultSet.Rows[0]["SalesOrderImportSaleStatus"] == "I") { cmbSalesOrderImportSaleStatus.SelectedIndex = 1; }

                        // "CLOUD" selects the cloud environment; any other stored text selects
                        // self hosted.
                        cmbAccountRightEnvironment.SelectedIndex = 0;
                        if ((string)result.resultSet.Rows[0]["AccountRightEnvironment"] == "CLOUD") { cmbAccountRightEnvironment.SelectedIndex = 1; }

                        // Words map back to list positions in the same order the update method
                        // uses. An unknown word matches no case and leaves the current selection.
                        switch ((string)result.resultSet.Rows[0]["OrderDeliveryStatus"])
                        {
                            case "Print":
                                cmbOrderDeliveryStatus.SelectedIndex = 0;
                                break;

                            case "Email":
                                cmbOrderDeliveryStatus.SelectedIndex = 1;
                                break;

                            case "PrintAndEmail":
                                cmbOrderDeliveryStatus.SelectedIndex = 2;
                                break;

                            case "Nothing":
                                cmbOrderDeliveryStatus.SelectedIndex = 3;
                                break;
                        }

                        // Purchase order flags follow the same defaults as their sales order
                        // counterparts: tax inclusive and purchaser comment unless "N", product
                        // description and user comment only on "Y".
                        chkPODisplayTaxInclusive.Checked = true;
                        if ((string)result.resultSet.Rows[0]["PODisplayTaxInclusive"] == "N") { chkPODisplayTaxInclusive.Checked = false; }

                        if ((string)result.resultSet.Rows[0]["POUseOrderProductDesc"] == "Y") { chkPOUseOrderProductDesc.Checked = true; }

                        chkPOPurchaserCommentShow.Checked = true;
                        if ((string)result.resultSet.Rows[0]["POPurchaserCommentShow"] == "N") { chkPOPurchaserCommentShow.Checked = false; }

                        chkPOEcommerceUserCommentShow.Checked = false;
                        if ((string)result.resultSet.Rows[0]["POEcommerceUserCommentShow"] == "Y") { chkPOEcommerceUserCommentShow.Checked = true; }

                        cmbPOImportPurchaseStatus.SelectedIndex = 0;
                        // "B" selects Bill; any other letter selects Purchase Order.
                        if ((string)result.resultSet.Rows[0]["POImportPurchaseStatus"] == "B") { cmbPOImportPurchaseStatus.SelectedIndex = 1; }

                        // Sets the sales order delivery status from the same OrderDeliveryStatus
                        // column again, which produces the same index as the switch above.
                        switch ((string)result.resultSet.Rows[0]["OrderDeliveryStatus"])
                        {
                            case "Print":
                                cmbOrderDeliveryStatus.SelectedIndex = 0;
                                break;

                            case "Email":
                                cmbOrderDeliveryStatus.SelectedIndex = 1;
                                break;

                            case "PrintAndEmail":
                                cmbOrderDeliveryStatus.SelectedIndex = 2;
                                break;

                            case "Nothing":
                                cmbOrderDeliveryStatus.SelectedIndex = 3;
                                break;
                        }

                        // Purchase order delivery status is read from its own column using the
                        // same word-to-index table.
                        switch ((string)result.resultSet.Rows[0]["PODeliveryStatus"])
                        {
                            case "Print":
                                cmbPODeliveryStatus.SelectedIndex = 0;
                                break;

                            case "Email":
                                cmbPODeliveryStatus.SelectedIndex = 1;
                                break;

                            case "PrintAndEmail":
                                cmbPODeliveryStatus.SelectedIndex = 2;
                                break;

                            case "Nothing":
                                cmbPODeliveryStatus.SelectedIndex = 3;
                                break;
                        }

                        // "UndepositedFunds" selects index 1; any other value selects Account.
                        cmbPaymentGLAccountDespositType.SelectedIndex = 0;
                        if ((string)result.resultSet.Rows[0]["PaymentGLAccountDespositType"] == "UndepositedFunds") { cmbPaymentGLAccountDespositType.SelectedIndex = 1; }
                    }
                    catch (System.InvalidCastException ex)
                    {
                        MessageBox.Show("An error has occurred whilst trying to load in the adaptor properties. \nTechnical details: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                else
                {
                    MessageBox.Show("An error has occurred whilst trying to load in the adaptor properties. \nTechnical details: The adaptor properties could not be found most likely due to a installation or upgrade issue.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            else
            {
                MessageBox.Show("An error has occurred whilst trying to load in the adaptor properties. \nTechnical details: " + result.message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Load in the export data from the database based on the ID of the export
        /// </summary>
        /// <param name="connectorExportID"></param>
        private void loadExportData(int connectorExportID)
        {
            // Looks up one export by its id and also by connectorAdaptorID, so an id that belongs
            // to another adaptor returns no rows.
            string query = "SELECT AdaptorDataMapping_id, DataMappingName, DataMappingLabel, IntervalTable, IntervalField, IntervalDataType, IntervalSize, IntervalRefreshMode, IntervalCache, SourceTable, SourceTableJoins, SourceCondition, SourceURILocation FROM adaptor_data_mapping WHERE AdaptorDataMapping_id = " + connectorExportID + " AND ConnectorAdaptor_id = " + connectorAdaptorID;

            dbResult result = LocalDatabaseConnector.executeQuery(query, databaseFile);

            if (result.result)
            {
                try
                {
                    // When no row is found, the text boxes keep their previous values and
                    // activeExportID is unchanged, but the field grid is still reloaded for the
                    // requested id.
                    if (result.resultSet.Rows.Count > 0)
                    {
                        txtExportDBTable.Text = (string)result.resultSet.Rows[0]["SourceTable"];
                        rtbDBTableJoins.Text = (string)result.resultSet.Rows[0]["SourceTableJoins"];
                        rtbDBConditions.Text = (string)result.resultSet.Rows[0]["SourceCondition"];
                        txtExportIntervalDataTable.Text = (string)result.resultSet.Rows[0]["IntervalTable"];
                        txtExportIntervalDataField.Text = (string)result.resultSet.Rows[0]["IntervalField"];
                        // The interval data type combo box has no fixed item list, so the stored
                        // text is set directly.
                        cmbExportIntervalDataType.Text = (string)result.resultSet.Rows[0]["IntervalDataType"];
                        // IntervalSize goes through ToString rather than a string cast, so a
                        // numeric column value is accepted.
                        txtExportIntervalSize.Text = result.resultSet.Rows[0]["IntervalSize"].ToString();
                        txtDataExportSourceURILocation.Text = (string)result.resultSet.Rows[0]["SourceURILocation"];
                        // From here on, the save buttons on the export tabs write to this export.
                        activeExportID = connectorExportID;
                    }
                    loadExportDataFields(connectorExportID);
                }
                catch (System.InvalidCastException ex)
                {
                    MessageBox.Show("An error has occurred whilst trying to load in the export types for the adaptor. \nTechnical details: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            else
            {
                MessageBox.Show("An error has occurred whilst trying to load in the export types for the adaptor. \nTechnical details: " + result.message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Load in the export data fields based on the ID of the export
        /// Also changes the colours of fields that cant be manipluated
        /// </summary>
        /// <param name="exportTypeID">ID of the export to load</param>
        private void loadExportDataFields(int exportTypeID)
        {
            // The UNION combines two kinds of field rows. Rows linked to a data_mapping_field
            // entry take FieldName and FieldLabel from it; unlinked rows get empty names, so the
            // loop falls back to their own DestinationField columns. IsActive DESC puts "Y" rows
            // before "N" rows, then rows sort by label.
            string query = "SELECT AdaptorDataMappingField_id, SourceField, SourceFieldLabel, SetCustomSourceField, CustomSourceField, DestinationField, DestinationFieldLabel, data_mapping_field.DataMappingField_id AS DataMappingField_id, FieldName, FieldLabel, IsUserDefined, IsMandatory, IsEditable, IsActive FROM adaptor_data_mapping_field INNER JOIN adaptor_data_mapping ON (adaptor_data_mapping.AdaptorDataMapping_id = adaptor_data_mapping_field.AdaptorDataMapping_id) LEFT JOIN data_mapping_field ON (adaptor_data_mapping_field.DataMappingField_id = data_mapping_field.DataMappingField_id) WHERE adaptor_data_mapping.AdaptorDataMapping_id = '" + exportTypeID + "' AND adaptor_data_mapping_field.DataMappingField_id IS NOT NULL AND ConnectorAdaptor_id = " + connectorAdaptorID +
                            " UNION SELECT AdaptorDataMappingField_id, SourceField, SourceFieldLabel, SetCustomSourceField, CustomSourceField, DestinationField, DestinationFieldLabel, DataMappingField_id, '' AS FieldName, '' AS FieldLabel, IsUserDefined, IsMandatory, IsEditable, IsActive FROM adaptor_data_mapping_field INNER JOIN adaptor_data_mapping ON (adaptor_data_mapping.AdaptorDataMapping_id = adaptor_data_mapping_field.AdaptorDataMapping_id) WHERE adaptor_data_mapping.AdaptorDataMapping_id = '" + exportTypeID + "' AND DataMappingField_id IS NULL AND ConnectorAdaptor_id = " + connectorAdaptorID + " ORDER BY IsActive DESC, FieldLabel, DestinationFieldLabel ASC";

            dbResult result = LocalDatabaseConnector.executeQuery(query, databaseFile);

            if (result.result)
            {
                try
                {
                    // Cleared while the grid is rebuilt so CellValueChanged ignores every value
                    // added or replaced below, then set again after the loop. If a cast throws,
                    // the catch runs without resetting it, so grid edits are not saved until a
                    // later load completes.
                    formReady = false;
                    // The grid has AllowUserToAddRows off, so after clearing, grid row i is result
                    // row i. The per-row styling and cell replacement below rely on that.
                    dgvExportDataFields.Rows.Clear();
                    if (result.resultSet.Rows.Count > 0)
                    {
                        for (int i = 0; i < result.resultSet.Rows.Count; i++)
                        {
                            //Set proper boolean value for the disabled field
                            bool active = false;
                            // Flag columns hold "Y"/"N" strings; only an exact "Y" counts as true
                            // for IsActive, IsMandatory and SetCustomSourceField.
                            if ((string)result.resultSet.Rows[i]["IsActive"] == "Y") { active = true; }

                            //Set proper boolean value for the editable field
                            bool setEnabled = true;
                            // Editable works the other way round: any value other than "Y", not
                            // just "N", marks the row as not editable.
                            if ((string)result.resultSet.Rows[i]["IsEditable"] != "Y") { setEnabled = false; }

                            //Set mandatory field
                            bool isMandatory = false;
                            if ((string)result.resultSet.Rows[i]["IsMandatory"] == "Y")
                            {
                                isMandatory = true;
                            }

                            //Set if we use the SourceField or CustomSourceField to refer on export
                            bool setCustomSource = false;
                            if ((string)result.resultSet.Rows[i]["SetCustomSourceField"] == "Y")
                            {
                                setCustomSource = true;
                            }

                            string destinationField = "";
                            string destinationText = "";
                            // A non-null DataMappingField_id means the first half of the UNION
                            // supplied the row, so the catalogue name and label are used.
                            // Otherwise the row's own destination columns are used.
                            if (result.resultSet.Rows[i]["DataMappingField_id"] != DBNull.Value)
                            {
                                destinationField = (string)result.resultSet.Rows[i]["FieldName"];
                                destinationText = (string)result.resultSet.Rows[i]["FieldLabel"];
                            }
                            else
                            {
                                destinationField = (string)result.resultSet.Rows[i]["DestinationField"];
                                destinationText = (string)result.resultSet.Rows[i]["DestinationFieldLabel"];
                            }

                            //Populate the grid view and apply colouration to readonly fields
                            dgvExportDataFields.Rows.Add(new Object[] { Convert.ToInt32(result.resultSet.Rows[i]["AdaptorDataMappingField_id"]).ToString(), active, destinationText, destinationField, (string)result.resultSet.Rows[i]["SourceFieldLabel"], (string)result.resultSet.Rows[i]["SourceField"], setCustomSource, (string)result.resultSet.Rows[i]["CustomSourceField"] });
                            // Row values follow the grid's column order: 0 hidden id, 1 Active, 2
                            // destination label, 3 destination name, 4 source label, 5 source
                            // field, 6 custom flag, 7 custom definition. Inactive rows are shaded
                            // grey.
                            if (!active) { dgvExportDataFields.Rows[i].DefaultCellStyle.BackColor = Color.LightGray; }

                            // For non-editable rows, the check boxes in columns 1 and 6 are
                            // swapped for read-only text cells so they cannot be ticked. Column 6
                            // shows "yes" when a custom source was set and stays blank otherwise.
                            // CellValueChanged later recognises these rows because column 6 is no
                            // longer a check box cell.
                            if (!setEnabled)
                            {
                                dgvExportDataFields[1, i].ReadOnly = true;
                                dgvExportDataFields[1, i].Style.BackColor = Color.MistyRose;

                                DataGridViewTextBoxCell cell = new DataGridViewTextBoxCell();
                                cell.Value = "";
                                dgvExportDataFields[1, i] = cell;
                                cell.ReadOnly = true;

                                cell = new DataGridViewTextBoxCell();
                                cell.Value = "";
                                // The old check box value must be read here, before the cell is
                                // replaced in the next step.
                                if ((bool)dgvExportDataFields[6, i].Value)
                                {
                                    cell.Value = "yes";
                                }
                                dgvExportDataFields[6, i] = cell;
                                cell.ReadOnly = true;
                                ((DataGridViewTextBoxCell)dgvExportDataFields[7, i]).ReadOnly = true;
                            }

                            // Mandatory rows lose only their Active check box, so their active
                            // state cannot be changed from the grid, while their custom source
                            // cells stay editable.
                            if (isMandatory)
                            {
                                DataGridViewTextBoxCell cell = new DataGridViewTextBoxCell();
                                cell.Value = "";
                                dgvExportDataFields[1, i] = cell;
                                cell.ReadOnly = true;
                            }
                        }
                    }
                    formReady = true;
                }
                catch (System.InvalidCastException ex)
                {
                    MessageBox.Show("An error has occurred whilst trying to load in the export types for the adaptor. \nTechnical details: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            else
            {
                MessageBox.Show("An error has occurred whilst trying to load in the export types for the adaptor. \nTechnical details: " + result.message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void cmbExportType_SelectedValueChanged(object sender, EventArgs e)
        {
            // Binding DataSource in loadExportDataTypes can raise this event before ValueMember is
            // set, while SelectedValue is not yet an id. The flag keeps those early events away
            // from Convert.ToInt32.
            if (exportFormLoaded)
            {
                loadExportData(Convert.ToInt32(cmbExportType.SelectedValue));
            }
        }

        /// <summary>
        /// Click event for the test connection button for the data export tab
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnTestReadingDatasourceConnection_Click(object sender, EventArgs e)
        {
        }

        private void btnUpdateExportSettings_Click(object sender, EventArgs e)
        {
            int mySqlResult = 0;

            // The ? placeholders are filled in the order the parameters are added, so the
            // AddWithValue calls must follow the SET list and end with the export id.
            string mySqlQuery = "UPDATE adaptor_data_mapping SET SourceTable=?, SourceTableJoins=?, SourceCondition=?, SourceURILocation=? WHERE AdaptorDataMapping_id = ?";

            try
            {
                SQLiteConnection mySQLiteConnection = new SQLiteConnection("Data Source=" + databaseFile);
                // If Open throws, the outer catch reports it. Once the connection is open, the
                // finally block closes it whether the update succeeds or throws.
                mySQLiteConnection.Open();

                try
                {
                    SQLiteCommand myCommand = new SQLiteCommand(mySQLiteConnection);
                    myCommand.CommandText = mySqlQuery;

                    myCommand.Parameters.AddWithValue("@param1", txtExportDBTable.Text);
                    myCommand.Parameters.AddWithValue("@param2", rtbDBTableJoins.Text);
                    myCommand.Parameters.AddWithValue("@param3", rtbDBConditions.Text);
                    myCommand.Parameters.AddWithValue("@param4", txtDataExportSourceURILocation.Text);
                    // Uses activeExportID, the export last loaded, not a value read from the combo
                    // box here. With 0, no row matches and the "unable to save" message is shown.
                    myCommand.Parameters.AddWithValue("@param5", activeExportID);

                    mySqlResult = myCommand.ExecuteNonQuery();

                    // Exactly one updated row counts as success; any other count shows the error
                    // message and sends no reload request.
                    if (mySqlResult == 1)
                    {
                        //Tell the connector service to reload the adaptor settings
                        try
                        {
                            // Asks the service to reload only this export mapping. If that request
                            // throws, the next step falls back to reloading the whole adaptor by
                            // key, and the user is warned only when both fail.
                            UpdateRequestEvent.requestUpdate(UpdateRequestEvent.ADAPTOR_DATA_MAPPING_UPDATE, new string[] { connectorAdaptorID.ToString(), activeExportID.ToString() });
                        }
                        catch (Exception ex)
                        {
                            try
                            {
                                UpdateRequestEvent.requestUpdate(UpdateRequestEvent.CONNECTOR_PROPERTIES_UPDATE, new string[] { adaptorKey });
                            }
                            catch (Exception ex1)
                            {
                                MessageBox.Show("The settings have been saved but the connector service could not be reloaded with the changes. Please restart the service for the changes to take affect.", "Settings saved but not reloaded.", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            }
                        }
                    }
                    else
                    {
                        MessageBox.Show("Unable to save the export settings, please try again later", "Unable to save settings correctly", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Unable to save the export settings.\nTechnical details: " + ex.Message, "Unable to save export settings", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                finally
                {
                    mySQLiteConnection.Close();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unable to save the export settings.\nTechnical details: " + ex.Message, "Unable to save export settings", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void chkExportShowTechDataFields_CheckedChanged(object sender, EventArgs e)
        {
            // Columns 3, 5 and 7 hold the field names and the custom definition. They are hidden
            // by default and shown or hidden together with this box.
            if (chkExportShowTechDataFields.Checked)
            {
                dgvExportDataFields.Columns[3].Visible = true;
                dgvExportDataFields.Columns[5].Visible = true;
                dgvExportDataFields.Columns[7].Visible = true;
            }
            else
            {
                dgvExportDataFields.Columns[3].Visible = false;
                dgvExportDataFields.Columns[5].Visible = false;
                dgvExportDataFields.Columns[7].Visible = false;
            }
        }

        /// <summary>
        /// Click event to detect the user clicking on the yes/no button in the export fields grid view
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dgvExportDataFields_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Only user edits are saved: formReady is false before the constructor finishes and
            // while loadExportDataFields fills the grid.
            if (formReady)
            {
                string exportField = "";
                string exportFieldValue = "";
                string exportFieldID = "";
                //Is Active
                if (e.ColumnIndex == 1)
                {
                    // Column 1 is the Active check box; a read-only cell returns at once, so
                    // nothing is written for it.
                    DataGridViewCheckBoxCell cell = (DataGridViewCheckBoxCell)dgvExportDataFields.Rows[e.RowIndex].Cells[e.ColumnIndex];
                    if (cell.ReadOnly) { return; }

                    // Column 0 holds the AdaptorDataMappingField_id, which is the key of the
                    // single row updated.
                    exportFieldID = dgvExportDataFields.Rows[e.RowIndex].Cells[0].Value.ToString();
                    exportField = "IsActive";
                    exportFieldValue = "N";

                    // Convert.ToBoolean turns the cell value into the stored flag: true gives "Y",
                    // and false or null gives "N".
                    if (Convert.ToBoolean(cell.Value))
                    {
                        exportFieldValue = "Y";
                    }

                    // The row colour changes only when the database update succeeded, so the grey
                    // shading keeps matching the stored IsActive value.
                    if (updateExportDataField(exportField, exportFieldValue, exportFieldID))
                    {
                        if (exportFieldValue != "Y")
                        {
                            dgvExportDataFields.Rows[e.RowIndex].DefaultCellStyle.BackColor = Color.LightGray;
                        }
                        else
                        {
                            dgvExportDataFields.Rows[e.RowIndex].DefaultCellStyle.BackColor = Color.White;
                        }
                    }
                }
                //Set Custom Source Field
                else if (e.ColumnIndex == 6)
                {
                    // In non-editable rows, column 6 is a text cell, so the as-cast gives null and
                    // nothing is saved.
                    bool isSet = dgvExportDataFields.Rows[e.RowIndex].Cells[e.ColumnIndex] as DataGridViewCheckBoxCell != null;
                    if (!isSet) { return; }

                    DataGridViewCheckBoxCell cell = (DataGridViewCheckBoxCell)dgvExportDataFields.Rows[e.RowIndex].Cells[e.ColumnIndex];

                    exportFieldID = dgvExportDataFields.Rows[e.RowIndex].Cells[0].Value.ToString();
                    exportField = "SetCustomSourceField";
                    exportFieldValue = "N";

                    if (Convert.ToBoolean(cell.Value))
                    {
                        exportFieldValue = "Y";
                    }

                    // Writes "Y" or "N" to SetCustomSourceField for this row; a failure is
                    // reported inside updateExportDataField.
                    updateExportDataField(exportField, exportFieldValue, exportFieldID);
                }
                //Set Custom Source Field
                else if (e.ColumnIndex == 7)
                {
                    // The custom definition is saved only for rows whose column 6 is still a check
                    // box, that is, editable rows.
                    bool isSet = dgvExportDataFields.Rows[e.RowIndex].Cells[6] as DataGridViewCheckBoxCell != null;
                    if (!isSet) { return; }

                    exportFieldID = dgvExportDataFields.Rows[e.RowIndex].Cells[0].Value.ToString();
                    exportField = "CustomSourceField";
                    // An emptied cell has a null value, which is stored as an empty string.
                    if (dgvExportDataFields.Rows[e.RowIndex].Cells[e.ColumnIndex].Value != null)
                    {
                        exportFieldValue = dgvExportDataFields.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString();
                    }
                    else
                    {
                        exportFieldValue = "";
                    }
                    updateExportDataField(exportField, exportFieldValue, exportFieldID);
                }
            }
        }

        private void dgvExportDataFields_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            if (formReady)
            {
                // Check box clicks on Active (1) or Set Custom Field (6) are toggled here in code.
                // Setting Value raises CellValueChanged, which does the database write.
                if ((e.ColumnIndex == 6 || e.ColumnIndex == 1) && !dgvExportDataFields.Rows[e.RowIndex].Cells[e.ColumnIndex].ReadOnly)
                {
                    // Convert.ToBoolean treats a null value as false, so an unset box becomes true
                    // on the first click.
                    if (Convert.ToBoolean(dgvExportDataFields.Rows[e.RowIndex].Cells[e.ColumnIndex].Value) == false)
                    {
                        dgvExportDataFields.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = true;
                    }
                    else
                    {
                        dgvExportDataFields.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = false;
                    }

                    //Unhide the custom field settings
                    if (e.ColumnIndex == 6 && (bool)dgvExportDataFields.Rows[e.RowIndex].Cells[e.ColumnIndex].Value)
                    {
                        // Ticking Set Custom Field reveals the custom definition column so a value
                        // can be typed in; unticking does not hide it again.
                        dgvExportDataFields.Columns[7].Visible = true;
                    }
                }
            }
        }

        /// <summary>
        /// Generic function to update a single database value in the export fields table
        /// </summary>
        /// <param name="exportFieldName">The export constant to update</param>
        /// <param name="exportFieldValue">Value to set</param>
        /// <param name="exportFieldID">Unqiue ID of the export field</param>
        /// <returns></returns>
        private bool updateExportDataField(string exportFieldName, string exportFieldValue, string exportFieldID)
        {
            bool valueChanged = false;
            int mySqlResult = 0;

            // The column name is put into the SQL text, while the value and id are bound as
            // positional parameters. The callers pass only IsActive, SetCustomSourceField and
            // CustomSourceField.
            string mySqlQuery = "UPDATE adaptor_data_mapping_field SET " + exportFieldName + "=? WHERE AdaptorDataMappingField_id = ?";

            try
            {
                SQLiteConnection mySQLiteConnection = new SQLiteConnection("Data Source=" + databaseFile);
                mySQLiteConnection.Open();

                try
                {
                    SQLiteCommand myCommand = new SQLiteCommand(mySQLiteConnection);
                    myCommand.CommandText = mySqlQuery;

                    myCommand.Parameters.AddWithValue("@param1", exportFieldValue);
                    myCommand.Parameters.AddWithValue("@param2", exportFieldID);

                    mySqlResult = myCommand.ExecuteNonQuery();

                    // Success means exactly one row changed. Zero rows, for example an unknown id,
                    // shows a message and leaves the result false.
                    if (mySqlResult == 1)
                    {
                        valueChanged = true;
                    }
                    else
                    {
                        MessageBox.Show("Unable to save the export field value, please try again later", "Unable to save export field", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Unable to save the export field value.\nTechnical details: " + ex.Message, "Unable to save export field", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                finally
                {
                    mySQLiteConnection.Close();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unable to save the export field value.\nTechnical details: " + ex.Message, "Unable to save export field", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            // This method sends no reload request to the service; btnReloadDBFields and the export
            // save buttons send one.
            return valueChanged;
        }

        private void btnDBExportInterval_Click(object sender, EventArgs e)
        {
            int mySqlResult = 0;

            // Follows the same save-then-reload sequence as the export settings button, for the
            // interval columns. IntervalSize is bound as the raw text box string.
            string mySqlQuery = "UPDATE adaptor_data_mapping SET IntervalTable=?, IntervalField=?, IntervalDataType=?, IntervalSize=? WHERE AdaptorDataMapping_id = ?";

            try
            {
                SQLiteConnection mySQLiteConnection = new SQLiteConnection("Data Source=" + databaseFile);
                mySQLiteConnection.Open();

                try
                {
                    SQLiteCommand myCommand = new SQLiteCommand(mySQLiteConnection);
                    myCommand.CommandText = mySqlQuery;

                    myCommand.Parameters.AddWithValue("@param1", txtExportIntervalDataTable.Text);
                    myCommand.Parameters.AddWithValue("@param2", txtExportIntervalDataField.Text);
                    myCommand.Parameters.AddWithValue("@param3", cmbExportIntervalDataType.Text);
                    myCommand.Parameters.AddWithValue("@param4", txtExportIntervalSize.Text);
                    // Targets activeExportID, the export last loaded; with 0, no row matches and
                    // the save error is shown.
                    myCommand.Parameters.AddWithValue("@param5", activeExportID);

                    mySqlResult = myCommand.ExecuteNonQuery();

                    if (mySqlResult == 1)
                    {
                        //Tell the connector service to reload the adaptor settings
                        try
                        {
                            UpdateRequestEvent.requestUpdate(UpdateRequestEvent.ADAPTOR_DATA_MAPPING_UPDATE, new string[] { connectorAdaptorID.ToString(), activeExportID.ToString() });
                        }
                        catch (Exception ex)
                        {
                            try
                            {
                                UpdateRequestEvent.requestUpdate(UpdateRequestEvent.CONNECTOR_PROPERTIES_UPDATE, new string[] { adaptorKey });
                            }
                            catch (Exception ex1)
                            {
                                MessageBox.Show("The settings have been saved but the connector service could not be reloaded with the changes. Please restart the service for the changes to take affect.", "Settings saved but not reloaded.", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            }
                        }
                    }
                    else
                    {
                        MessageBox.Show("Unable to save the export settings, please try again later", "Unable to save settings correctly", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Unable to save the export settings.\n\nTechnical details: " + ex.Message, "Unable to save export settings", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                finally
                {
                    mySQLiteConnection.Close();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Unable to save the export settings.\n\nTechnical details: " + ex.Message, "Unable to save export settings", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void btnReloadDBFields_Click(object sender, EventArgs e)
        {
            try
            {
                // Requests a reload of the current export mapping, falling back to a full adaptor
                // reload by key when that throws; the warning appears only if both requests fail.
                UpdateRequestEvent.requestUpdate(UpdateRequestEvent.ADAPTOR_DATA_MAPPING_UPDATE, new string[] { connectorAdaptorID.ToString(), activeExportID.ToString() });
            }
            catch (Exception ex)
            {
                try
                {
                    UpdateRequestEvent.requestUpdate(UpdateRequestEvent.CONNECTOR_PROPERTIES_UPDATE, new string[] { adaptorKey });
                }
                catch (Exception ex1)
                {
                    MessageBox.Show("The settings have been saved but the connector service could not be reloaded with the changes. Please restart the service for the changes to take affect.", "Settings saved but not reloaded.", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }

        private void tbcExports_Enter(object sender, EventArgs e)
        {
            if (!exportFormLoaded)
            {
                loadExportDataTypes();
            }
        }

        /// <summary>
        /// Load in the different export form types from the database and set the forms active ID to the first one found
        /// </summary>
        private void loadExportDataTypes()
        {
            // Reads all exports of this adaptor sorted by label; this ordering also decides which
            // export is shown first.
            string query = "SELECT AdaptorDataMapping_id, DataMappingName, DataMappingLabel, IntervalTable, IntervalField, IntervalDataType, IntervalSize, IntervalRefreshMode, IntervalCache, SourceTable, SourceCondition FROM adaptor_data_mapping WHERE ConnectorAdaptor_id = " + connectorAdaptorID + " ORDER BY DataMappingLabel ASC";

            dbResult result = LocalDatabaseConnector.executeQuery(query, databaseFile);

            if (result.result)
            {
                try
                {
                    // The first export is loaded before the combo is bound, so the fields and grid
                    // already match the combo's first item. exportFormLoaded is still false, so
                    // the SelectedValueChanged raised by binding is ignored.
                    if (result.resultSet.Rows.Count > 0)
                    {
                        loadExportData(Convert.ToInt32(result.resultSet.Rows[0]["AdaptorDataMapping_id"]));
                    }

                    // DisplayMember and ValueMember make SelectedValue the AdaptorDataMapping_id
                    // that cmbExportType_SelectedValueChanged converts to an int.
                    cmbExportType.DataSource = result.resultSet;
                    cmbExportType.DisplayMember = "DataMappingLabel";
                    cmbExportType.ValueMember = "AdaptorDataMapping_id";

                    // Set only after binding. An InvalidCastException leaves it false, so the next
                    // tab entry tries the load again.
                    exportFormLoaded = true;
                }
                catch (System.InvalidCastException ex)
                {
                    MessageBox.Show("An error has occurred whilst trying to load in the export types for the adaptor. \nTechnical details: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            else
            {
                MessageBox.Show("An error has occurred whilst trying to load in the export types for the adaptor. \nTechnical details: " + result.message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Click event for the test query export button that shows the maped dataset fields to ensure they function
        /// This function can help pinpoint issues with both the field query value when they have problems running the export from the service
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnExportTestQuery_Click(object sender, EventArgs e)
        {
            // Uses the combo's current id. This normally matches activeExportID because each
            // selection change reloads the export.
            int selectedExportID = Convert.ToInt32(cmbExportType.SelectedValue);
            // getAdaptorDataMapping reads the stored mapping; a null result makes the button do
            // nothing.
            AdaptorDataMapping mySelectedMapping = AdaptorDataMapping.getAdaptorDataMapping(databaseFile, connectorAdaptorID, selectedExportID);

            if (mySelectedMapping != null)
            {
                // The request URL joins the API URL text box, a slash, the company file GUID and
                // the stored source location. {recordsPerPage} is replaced with
                // API_RECORDS_PER_PAGE and {pageOffset} with 0, so the request starts at the first
                // record.
                string myURLAddress = (txtAccountRightAPIURI.Text + "/" + txtAccountRightCompanyFileGUID.Text) + mySelectedMapping.sourceURILocation.Replace("{recordsPerPage}", Convert.ToString(AdaptorMYOBAccountRight2016.API_RECORDS_PER_PAGE)).Replace("{pageOffset}", "0");

                // The 60-second timeout and the record path are handed to the query browser; the
                // record path is the value stored from the JSON Record Set Path box.
                int connectTimeout = 60;
                string myRecordPath = mySelectedMapping.sourceTable;

                List<Tuple<string, string, string>> myDataFields = new List<Tuple<string, string, string>>();

                //Setup the authentication header values for connecting to the source API
                string myHeaders = (cmbAccountRightEnvironment.SelectedIndex == 1 ? "Authorization: Bearer [Set Oauth Access Token]\n" : "") +
                    "x-myobapi-cftoken: [Set Base64[" + txtAccountRightUserName.Text + ":MYOBUserPassword]]\n" +
                    "x-myobapi-version: v2\n" +
                    "x-myobapi-key: " + txtMYOBDeveloperKey.Text;

                //Query to get the data fields for the browser export
                string query = "SELECT SourceFieldLabel, CASE SetCustomSourceField WHEN 'Y' THEN CustomSourceField ELSE SourceField END AS DataField, DestinationFieldLabel, FieldLabel, FieldName AS DestinationFieldName FROM adaptor_data_mapping_field INNER JOIN adaptor_data_mapping ON (adaptor_data_mapping.AdaptorDataMapping_id = adaptor_data_mapping_field.AdaptorDataMapping_id) LEFT JOIN data_mapping_field ON (adaptor_data_mapping_field.DataMappingField_id = data_mapping_field.DataMappingField_id) WHERE adaptor_data_mapping.AdaptorDataMapping_id = '" + selectedExportID + "' AND adaptor_data_mapping_field.DataMappingField_id IS NOT NULL AND IsActive='Y' AND ConnectorAdaptor_id = " + connectorAdaptorID +
                            " UNION SELECT  SourceFieldLabel, CASE SetCustomSourceField WHEN 'Y' THEN CustomSourceField ELSE SourceField END AS DataField, DestinationFieldLabel, '' AS FieldLabel, DestinationField AS DestinationFieldName FROM adaptor_data_mapping_field INNER JOIN adaptor_data_mapping ON (adaptor_data_mapping.AdaptorDataMapping_id = adaptor_data_mapping_field.AdaptorDataMapping_id) WHERE adaptor_data_mapping.AdaptorDataMapping_id = '" + selectedExportID + "' AND DataMappingField_id IS NULL AND IsActive='Y' AND ConnectorAdaptor_id = " + connectorAdaptorID + " ORDER BY FieldLabel, DestinationFieldLabel ASC";

                //Obtain the data field information
                dbResult result = LocalDatabaseConnector.executeQuery(query, databaseFile);

                // Only active fields are queried. Each takes CustomSourceField when
                // SetCustomSourceField is "Y" and SourceField otherwise, and is passed on as a
                // STRING tuple of source field and destination name.
                if (result.result)
                {
                    foreach (DataRow row in result.resultSet.Rows)
                    {
                        myDataFields.Add(new Tuple<string, string, string>(row["DataField"].ToString(), row["DestinationFieldName"].ToString(), "STRING"));
                    }

                    // The headers are one newline-separated block. The Authorization line is
                    // included only for the cloud environment, and the cftoken line carries the
                    // user name text as written instead of an encoded value.
                    QueryBrowserJSONXML myBrowser = new QueryBrowserJSONXML(1, "", myURLAddress, myHeaders, "GET", "", connectTimeout, myRecordPath, myDataFields);
                    myBrowser.Show();
                }
                else
                {
                    MessageBox.Show("Unable to obtain the details of the data source.\nTechnical details: " + result.message, "Unable To Obtain Data Source Details", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        private void tabExports_Enter(object sender, EventArgs e)
        {
            // Export types are loaded the first time the Data Exports tab is entered; after a
            // successful load, the flag stops reloads on later visits.
            if (!exportFormLoaded)
            {
                loadExportDataTypes();
            }
        }

        /// <summary>
        /// Test the connection to the MYOB datasource
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnTestConnection_Click(object sender, EventArgs e)
        {
            // Starts as a failure result, so any path that does not reach the success assignment
            // ends in the error box with the last message set.
            WebResultHTTPResponse retVal = new WebResultHTTPResponse(WebResultConstants.RESULT_ERROR_CONNECTOR_PROCESSING, "Unable to connect to the MYOB AccountRight API with the given credentials.");
            {
                string oAuthToken = "";

                try
                {
                    // For the cloud environment, an OAuth access token is fetched from the refresh
                    // token first. A failure shows its message and ends the test before any API
                    // call.
                    if (cmbAccountRightEnvironment.SelectedIndex == 1)
                    {
                        WebResultHTTPResponse oAuthResponse = AdaptorMYOBAccountRight2016.getOAuthToken(txtCloudAuthenticationURI.Text, txtMYOBDeveloperKey.Text, txtMYOBDeveloperPass.Text, txtCloudOAuthRefreshToken.Text, out oAuthToken);

                        if (oAuthResponse.resultStatus != WebResultConstants.RESULT_SUCCESS)
                        {
                            MessageBox.Show("Unable to successful connect and access the MYOB cloud. Check that your internet connection is working, that the \"MYOB Cloud Refresh Token\" is valid, and all other cloud settings are correct.\n\nError: " + oAuthResponse.message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return;
                        }
                    }

                    //Setup the variables used to retrieve data from the webservice
                    HttpWebRequest request = null;
                    HttpWebResponse response = null;
                    StreamReader reader = null;
                    Stream responseStream = null;

                    //Create a URI for the webservice, authentication and method to use
                    string url = txtAccountRightAPIURI.Text + "/" + txtAccountRightCompanyFileGUID.Text + "/GeneralLedger/TaxCode";
                    // The test reads the GeneralLedger/TaxCode resource under the company file
                    // URL. The 30 seconds become 30000 ms on the request timeout.
                    int requestTimoutConfig = 30;

                    try
                    {
                        request = (HttpWebRequest)WebRequest.Create(url);
                        // Accepts gzip or deflate compressed responses and decompresses them
                        // automatically before they are read.
                        request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
                        request.Timeout = requestTimoutConfig * 1000;
                        WebHeaderCollection headers = request.Headers;

                        //Handle the authentication
                        if (!String.IsNullOrWhiteSpace(oAuthToken))
                        {
                            // The bearer token is URL-encoded before going into the header. It is
                            // added only when a token was obtained, which happens only in the
                            // cloud case.
                            headers.Add("Authorization: Bearer " + System.Net.WebUtility.UrlEncode(oAuthToken));
                        }

                        // The company file token is the Base64 of the user name and password
                        // joined by a colon, using the system default encoding; for example, Admin
                        // and pw give "QWRtaW46cHc=".
                        headers.Add("x-myobapi-cftoken: " + System.Convert.ToBase64String(System.Text.Encoding.Default.GetBytes(txtAccountRightUserName.Text + ":" + txtAccountRightUserPassword.Text)));
                        headers.Add("x-myobapi-version: v2");
                        headers.Add("x-myobapi-key: " + txtMYOBDeveloperKey.Text);

                        //Firing the request
                        response = (HttpWebResponse)request.GetResponse();
                        // The response body is read in full as UTF-8.
                        reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8);

                        retVal.responseBodyRaw = reader.ReadToEnd();

                        // Success needs both a response that GetResponse did not reject and a body
                        // that parses as JSON. Error status codes make GetResponse throw, and the
                        // catch reports them.
                        if (retVal.parseResponse(WebResultConstants.RESULT_RESPONSE_TYPE_JSON))
                        {
                            retVal.resultStatus = WebResultConstants.RESULT_SUCCESS;
                        }
                        else
                        {
                            retVal.message = "A Connection was made the MYOB AccountRight API however the response it returned was unable to be understood correctly.";
                        }
                    }
                    catch (Exception ex)
                    {
                        retVal.message = "An error occurred when trying to connect to the MYOB AccountRight API. Error: " + ex.Message;
                        retVal.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    }
                    finally
                    {
                        //Close the http test req off
                        if (request != null)
                        {
                            // The finally block aborts the request and closes the response and
                            // reader whether the call worked or threw.
                            request.Abort();
                            request = null;
                        }

                        if (response != null)
                        {
                            response.Close();
                            response = null;
                        }

                        if (reader != null)
                        {
                            reader.Close();
                            reader = null;
                        }

                        if (responseStream != null)
                        {
                            responseStream = null;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Catches failures outside the HTTP block, such as an exception thrown while
                    // getting the OAuth token.
                    retVal.resultStatus = WebResultConstants.RESULT_ERROR_DATA_SOURCE_PROCESSING;
                    retVal.message = "An error occurred when trying to connect to the MYOB AccountRight API. Error: " + ex.Message;
                }
            }

            if (retVal.resultStatus == WebResultConstants.RESULT_SUCCESS)
            {
                MessageBox.Show("A connection has been successfully made to the MYOB AccountRight API.", "Successful Connection", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                MessageBox.Show(retVal.message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Handle pasting data into the datagridview from the clipboard
        /// </summary>
        /// <param name="dataGridView">The datagridview to paste the data into</param>
        /// <param name="selectedCell">The cell to start the paste from</param>
        /// <param name="allowNewRows">Allow the user to add new rows when pasting the data and run out of available rows</param>
        private void pasteClipboardDataintoDataGridView(DataGridView dataGridView, DataGridViewCell selectedCell, bool allowNewRows)
        {
            try
            {
                // Any exception, such as a clipboard object that is not a DataObject, ends the
                // paste silently through the empty catch.
                DataObject doj = (DataObject)Clipboard.GetDataObject();
                if (doj.GetDataPresent(DataFormats.Text))
                {
                    // This code works fine with tab separated text where it will look something like this for example:
                    //    123\t456\t238\t234\r\n
                    //    345\t654\t234\t123\r\n
                    // In this example we end up adding the four object into a cell collection
                    //    Column1,   Column2,   Column3,  Column4 
                    //    123           456       238      234 
                    //    345-second    654-second  234-second 123-second  
                    string[] pastedRows = Regex.Split(doj.GetData(DataFormats.Text).ToString().TrimEnd("\r\n".ToCharArray()), "\r\n");

                    // The text is trimmed of trailing CR/LF characters, split into rows on CRLF
                    // and each row split on tabs. Pasting starts at the given cell and moves down
                    // one grid row per pasted row.
                    int rowIndex = selectedCell.RowIndex;
                    int colIndex = selectedCell.ColumnIndex;
                    int rowCount = dataGridView.Rows.Count;

                    foreach (string pastedRow in pastedRows)
                    {
                        string[] pastedRowCells = pastedRow.Split(new char[] { '\t' });
                        // A single value with no tabs or line breaks is copied into every selected
                        // cell instead, and then pasting stops.
                        if (pastedRows.Length == 1 && pastedRowCells.Length == 1)
                        {
                            foreach (DataGridViewCell oCell in dataGridView.SelectedCells)
                            {
                                oCell.Value = pastedRowCells[0];
                            }
                            break;
                        }
                        else
                        {
                            // Rows past the end of the grid end the paste; no new rows are added.
                            if (rowIndex < dataGridView.Rows.Count)
                            {
                                for (int i = 0; i < pastedRowCells.Length; i++)
                                {
                                    // Values past the last column are dropped. Starting at column
                                    // 7 of the 8-column export grid, "x", tab, "y" puts "x" in
                                    // column 7 and discards "y".
                                    if (i + colIndex < dataGridView.Columns.Count)
                                    {
                                        dataGridView.Rows[rowIndex].Cells[i + colIndex].Value = pastedRowCells[i];
                                    }
                                    else
                                    {
                                        break;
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
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Paste event handling
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dgvExportDataFields_KeyDown(object sender, KeyEventArgs e)
        {
            // Ctrl+V starts a paste only when the first selected cell is in column 7, the custom
            // definition column; the loop always stops after that first cell.
            if (e.KeyCode == Keys.V && e.Control == true)
            {
                foreach (DataGridViewCell oCell in dgvExportDataFields.SelectedCells)
                {
                    if (oCell.ColumnIndex == 7)
                    {
                        pasteClipboardDataintoDataGridView(dgvExportDataFields, oCell, true);
                    }
                    break;
                }
            }
        }

        private void btnMYOBCloudAccessUtility_Click(object sender, EventArgs e)
        {
            // The dialog receives the current text box values, not the saved ones, and ShowDialog
            // blocks until it closes; this method reads nothing back from it.
            CloudAccessForm cloudForm = new CloudAccessForm(txtCloudAuthenticationURI.Text, txtCloudAppRedirectURL.Text, txtMYOBDeveloperKey.Text, txtMYOBDeveloperPass.Text, txtCloudOAuthRefreshToken.Text);
            cloudForm.ShowDialog();
        }
    }
}
