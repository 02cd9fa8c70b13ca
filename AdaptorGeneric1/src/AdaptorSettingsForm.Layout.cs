/*
 * Builds and runs the settings window of one adaptor. The constructor keeps the database file,
 * adaptor ID, key and name and builds the tabs in code; initialiseForm must then be called to fill
 * them from the local database. Data sources fill a grid and two lists that hold the same rows
 * shifted by one, because each list starts with "(none)". The export and import lists are bound to
 * query results whose values are mapping IDs, so choosing an entry reloads that mapping's fields.
 * Field cell edits and the Save Settings buttons write straight to the database and then call
 * requestAdaptorUpdate, so that the running host reloads the change. The formReady flag, together
 * with unhooking handlers while rows are added, keeps loading from being written back as edits.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using ConnectorLibrary;

namespace AdaptorGeneric1
{
    /// <summary>
    /// The settings window's construction: its fields, the IAccountingSettingsForm members, the controls (one tab each
    /// for the adaptor's settings, data sources, data exports, data imports, routines and presets), the loading of
    /// the adaptor's rows from the local database into them and the saving of the data mapping edits.
    /// </summary>
    public partial class AdaptorSettingsForm : Form, IAccountingSettingsForm
    {
        /// <summary>
        /// The connector type of this adaptor: presets and routine types are kept per connector type.
        /// </summary>
        public static readonly int ADAPTOR_TYPE_ID = ConnectorHostConfig.CONNECTOR_TYPE_GENERIC1;

        /// <summary>
        /// Mapping type values as stored in adaptor_data_mapping.DataMappingType. The methods below
        /// compare against these to pick the export controls or the import controls, and anything
        /// other than the import value is treated as export.
        /// </summary>
        private const string DATA_MAPPING_TYPE_EXPORT = AdaptorDataMapping.DATA_MAPPING_TYPE_EXPORT;
        private const string DATA_MAPPING_TYPE_IMPORT = AdaptorDataMapping.DATA_MAPPING_TYPE_IMPORT;

        /// <summary>
        /// Data source grid columns: ID, label, type ID, type name.
        /// </summary>
        private const int DATA_SOURCE_COLUMN_ID = 0;
        private const int DATA_SOURCE_COLUMN_LABEL = 1;
        private const int DATA_SOURCE_COLUMN_TYPE_ID = 2;

        /// <summary>
        /// The adaptor_data_mapping_field column that each column of the export and import field grids saves (see
        /// loadDataMapping), or "" for a column that is only shown; ticks are saved as Y or N.
        /// </summary>
        private static readonly string[] DATA_FIELD_COLUMNS = { "", "IsActive", "", "", "SourceField", "", "SetCustomSourceField", "CustomSourceField" };

        /// <summary>
        /// Set once by the constructor and read by every query and update request below.
        /// databaseFile is the file handed to each LocalDatabaseConnector call, and
        /// connectorAdaptorID filters the rows to this adaptor.
        /// </summary>
        private string databaseFile = "";
        private int connectorAdaptorID = 0;
        private string adaptorKey = "";
        private string adaptorName = "";

        /// <summary>
        /// The folder that bundled presets (adaptor_preset.IsBundled = 'Y') sit under, in AdaptorPreset.APP_DATA_PRESET_DIRECTORY_NAME:
        /// the folder of the connector's database.
        /// </summary>
        private string appDeploymentDataDirectory = "";

        /// <summary>
        /// False while the window is being built and filled, so that the grids' change handlers write nothing.
        /// </summary>
        private bool formReady = false;
        /// <summary>
        /// Set to false only while AdaptorRoutine.loadRoutineTypesForm fills the routine controls
        /// in initialiseForm, and to true after it returns.
        /// </summary>
        private bool routinesFormLoaded = false;
        private bool routineFieldCellChanging = false;
        private AdaptorPresetDataHooksForm dataHookForm = null;

        private IContainer components = null;
        private TabControl tbcSettings;
        private TabPage tabGeneral;
        private TabPage tabDataSources;
        private TabPage tabDataExports;
        private TabPage tabDataImports;
        private TabPage tabDataRoutines;
        private TabPage tabAdaptorPresets;
        private DataGridView dgvAdaptorSettings;
        private Button btnGenerateAdaptorDocumentation;
        private DataGridView dgvDataSources;
        private Button btnDataSourceEdit;
        private ComboBox cmbExportType;
        private ComboBox cmbDataExportDataSource;
        private ComboBox cmbExportJSONXMLRequestMethod;
        private RichTextBox rtbExportContent;
        private TextBox txtDataExportSourceJSONXMLResponseFolderLocation;
        private Button btnDataExportSourceJSONXMLResponseFolderLocation;
        private Button btnExportTestQuery;
        private Button btnUpdateExportSettings;
        private DataGridView dgvExportDataFields;
        private ComboBox cmbImportType;
        private ComboBox cmbDataImportDataSource;
        private Button btnImportTestQuery;
        private Button btnUpdateImportSettings;
        private DataGridView dgvImportDataFields;
        private ComboBox cmbAdaptorRoutineTypes;
        private ComboBox cmbAdaptorRoutines;
        private TextBox txtAdaptorRoutineLabel;
        private Button btnCreateAdaptorRoutine;
        private Button btnAdaptorRoutineSave;
        private Button btnDeleteAdaptorRoutine;
        private Button btnRoutineDataFieldAdd;
        private DataGridView dgvAdaptorRoutineFields;
        private DataGridView dgvAdaptorRoutineProperties;
        private ComboBox cmbAdaptorPresets;
        private Button btnAdaptorPresetLoad;
        private Button btnAdaptorPresetAdd;
        private Button btnAdaptorPresetRemove;
        private Button btnAdaptorPresetSave;

        /// <summary>
        /// Creates the settings window of the adaptor and fills it from the local database.
        /// </summary>
        /// <param name="databaseFile">The connector's local database file</param>
        /// <param name="connectorAdaptorID">ID of the adaptor (connector_adaptor row)</param>
        /// <param name="adaptorKey">The adaptor's connector key</param>
        /// <param name="adaptorName">The adaptor's name</param>
        public AdaptorSettingsForm(string databaseFile, int connectorAdaptorID, string adaptorKey, string adaptorName)
        {
            this.databaseFile = databaseFile;
            this.connectorAdaptorID = connectorAdaptorID;
            this.adaptorKey = adaptorKey;
            this.adaptorName = adaptorName;
            // GetFullPath first resolves a relative database path against the current directory,
            // and then the folder is taken. For example, with a working directory of C:\App,
            // "data\connector.db" gives C:\App\data.
            this.appDeploymentDataDirectory = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(databaseFile));

            // The controls must exist before anything else touches them. The window is still empty
            // after construction; only initialiseForm fills it.
            InitializeComponent();
            this.Text = "Adaptor Settings - " + adaptorName;
        }

        /// <summary>
        /// Loads the adaptor's settings, data sources, data mappings, routines and presets into the window.
        /// </summary>
        public bool initialiseForm()
        {
            // The order of these steps matters. loadDataSources clears the data source lists and
            // resets them to "(none)". loadDataMapping then looks up each mapping's data source in
            // the data source grid to choose its list entry, so the mappings must be loaded after
            // the data sources or their selection would be lost.
            formReady = false;
            loadAdaptorSettings();
            loadDataSources();
            loadDataMappingTypes(DATA_MAPPING_TYPE_EXPORT);
            loadDataMappingTypes(DATA_MAPPING_TYPE_IMPORT);
            // This flag brackets the routine loading, so it reads false only while the routine
            // type, routine, label and both routine grids are being filled.
            routinesFormLoaded = false;
            AdaptorRoutine.loadRoutineTypesForm(connectorAdaptorID, ADAPTOR_TYPE_ID, databaseFile, cmbAdaptorRoutineTypes, cmbAdaptorRoutines, txtAdaptorRoutineLabel, dgvAdaptorRoutineFields, dgvAdaptorRoutineProperties);
            routinesFormLoaded = true;
            loadAdaptorPresets();
            // Only from here on do the field grid handlers save cell changes. Any change raised
            // during the loading above is ignored by dgvDataFields_CellValueChanged.
            formReady = true;
            return true;
        }

        /// <summary>
        /// The window can be shown: the caller shows it.
        /// </summary>
        public bool showForm()
        {
            // Nothing is shown here; the method only reports that the window is ready.
            return true;
        }

        public bool closeForm()
        {
            // Close is called on the window itself, and the method reports success whatever the
            // window does on closing.
            Close();
            return true;
        }

        /// <summary>
        /// Shows the adaptor's properties (adaptor_properties_Generic1) in the settings grid.
        /// </summary>
        private void loadAdaptorSettings()
        {
            Dictionary<string, string> adaptorProperties;
            // The settings grid shows whatever pairs the dictionary holds, one row per key, in the
            // dictionary's enumeration order.
            dbResult propertiesResult = AdaptorPropertiesGeneric1.getAdaptorProperties(databaseFile, connectorAdaptorID, out adaptorProperties);
            dgvAdaptorSettings.Rows.Clear();
            foreach (KeyValuePair<string, string> property in adaptorProperties)
            {
                dgvAdaptorSettings.Rows.Add(property.Key, property.Value);
            }
            // The error box is shown when the read fails, and also when it succeeds but returns no
            // properties. In the second case the message may be empty.
            if (!propertiesResult.result || adaptorProperties.Count == 0)
            {
                MessageBox.Show("Unable to load the settings of the adaptor.\n\nError: " + propertiesResult.message, "Unable To Load Settings", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Fills the data source grid with the adaptor's data sources, and the export and import data source lists with
        /// "(none)" followed by the same data sources in the same order (the test buttons read the grid row at the list's
        /// index - 1).
        /// </summary>
        private void loadDataSources()
        {
            // Rows are ordered by ID, so the grid and both lists are filled in the same order. Row
            // i of the grid is therefore list item i + 1 in each list.
            dbResult dataSourcesResult = LocalDatabaseConnector.executeQuery("SELECT AdaptorDataSource_id, DataSourceName, DataSourceType_id FROM adaptor_data_source WHERE ConnectorAdaptor_id = @connectorAdaptorID ORDER BY AdaptorDataSource_id ASC", databaseFile, new Dictionary<string, object> { { "@connectorAdaptorID", connectorAdaptorID } });
            dgvDataSources.Rows.Clear();
            cmbDataExportDataSource.Items.Clear();
            cmbDataImportDataSource.Items.Clear();
            cmbDataExportDataSource.Items.Add("(none)");
            cmbDataImportDataSource.Items.Add("(none)");

            if (dataSourcesResult.result)
            {
                foreach (DataRow row in dataSourcesResult.resultSet.Rows)
                {
                    int dataSourceTypeID = Convert.ToInt32(row["DataSourceType_id"]);
                    // A type ID that the DataSourceTypes enum does not define is shown as its
                    // number. For example, an undefined 99 is shown as "99" instead of a type
                    // name.
                    string dataSourceTypeName = Enum.IsDefined(typeof(AdaptorDataSource.DataSourceTypes), dataSourceTypeID) ? ((AdaptorDataSource.DataSourceTypes)dataSourceTypeID).ToString() : dataSourceTypeID.ToString();
                    dgvDataSources.Rows.Add(Convert.ToInt32(row["AdaptorDataSource_id"]), row["DataSourceName"].ToString(), dataSourceTypeID, dataSourceTypeName);
                    cmbDataExportDataSource.Items.Add(row["DataSourceName"].ToString());
                    cmbDataImportDataSource.Items.Add(row["DataSourceName"].ToString());
                }
            }
            else
            {
                MessageBox.Show("Unable to load the data sources of the adaptor.\n\nError: " + dataSourcesResult.message, "Unable To Load Data Sources", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // Index 0 always exists, because "(none)" is added even when the query fails. Both
            // lists therefore start on "(none)" until loadDataMapping picks a data source.
            cmbDataExportDataSource.SelectedIndex = 0;
            cmbDataImportDataSource.SelectedIndex = 0;
        }

        /// <summary>
        /// Sets the label of a data source in the grid and the data source lists, after its settings window saved it, and
        /// hands the saved data source to the running host.
        /// </summary>
        /// <param name="dataSourceRowIndex">The data source's row in the data source grid</param>
        /// <param name="dataSourceLabel">The new label</param>
        public void updateDataSourceLabel(int dataSourceRowIndex, string dataSourceLabel)
        {
            // An index outside the grid is ignored, so no label changes. The update request below
            // is still sent.
            if (dataSourceRowIndex >= 0 && dataSourceRowIndex < dgvDataSources.Rows.Count)
            {
                dgvDataSources.Rows[dataSourceRowIndex].Cells[DATA_SOURCE_COLUMN_LABEL].Value = dataSourceLabel;
                // The + 1 skips the leading "(none)". For example, grid row 0 is list item 1 in
                // both lists.
                cmbDataExportDataSource.Items[dataSourceRowIndex + 1] = dataSourceLabel;
                cmbDataImportDataSource.Items[dataSourceRowIndex + 1] = dataSourceLabel;
            }
            // Passing 0 means no data mapping, so requestAdaptorUpdate asks the host to reload the
            // whole adaptor's settings.
            requestAdaptorUpdate(0);
        }

        /// <summary>
        /// Fills the export (or import) list with the adaptor's data mappings of that type; the list's values are the
        /// AdaptorDataMapping_id of each mapping. The first mapping is then shown.
        /// </summary>
        /// <param name="dataMappingType">DATA_MAPPING_TYPE_EXPORT or DATA_MAPPING_TYPE_IMPORT</param>
        private void loadDataMappingTypes(string dataMappingType)
        {
            // The same method serves both tabs: the import value picks cmbImportType, and any
            // other value picks cmbExportType.
            ComboBox cmbDataMappings = dataMappingType == DATA_MAPPING_TYPE_IMPORT ? cmbImportType : cmbExportType;
            // A mapping with an empty DataMappingLabel is listed under its DataMappingName
            // instead.
            dbResult mappingsResult = LocalDatabaseConnector.executeQuery("SELECT AdaptorDataMapping_id, CASE DataMappingLabel WHEN '' THEN DataMappingName ELSE DataMappingLabel END AS DataMappingLabel FROM adaptor_data_mapping WHERE ConnectorAdaptor_id = @connectorAdaptorID AND DataMappingType = @dataMappingType ORDER BY DataMappingLabel ASC", databaseFile, new Dictionary<string, object> { { "@connectorAdaptorID", connectorAdaptorID }, { "@dataMappingType", dataMappingType } });
            if (mappingsResult.result)
            {
                // The handler is unhooked while the list is rebound, so the intermediate selection
                // changes raised by setting DataSource and the members do not each load a mapping.
                // It is hooked again afterwards, and the first mapping is then loaded once below.
                cmbDataMappings.SelectedValueChanged -= cmbDataMapping_SelectedValueChanged;
                cmbDataMappings.DataSource = mappingsResult.resultSet;
                cmbDataMappings.DisplayMember = "DataMappingLabel";
                cmbDataMappings.ValueMember = "AdaptorDataMapping_id";
                cmbDataMappings.SelectedValueChanged += cmbDataMapping_SelectedValueChanged;
                loadDataMapping(dataMappingType);
            }
            else
            {
                MessageBox.Show("Unable to load the data mappings of the adaptor.\n\nError: " + mappingsResult.message, "Unable To Load Data Mappings", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void cmbDataMapping_SelectedValueChanged(object sender, EventArgs e)
        {
            // The sender tells which tab's list changed, and any list other than cmbImportType is
            // handled as the export list.
            loadDataMapping(sender == cmbImportType ? DATA_MAPPING_TYPE_IMPORT : DATA_MAPPING_TYPE_EXPORT);
        }

        /// <summary>
        /// Shows the selected export (or import) mapping: its data source, its request settings and its fields. Field grid
        /// columns: ID, active, field, source field label, source field, data type, custom source set, custom source field.
        /// </summary>
        private void loadDataMapping(string dataMappingType)
        {
            bool isImport = dataMappingType == DATA_MAPPING_TYPE_IMPORT;
            ComboBox cmbDataMappings = isImport ? cmbImportType : cmbExportType;
            ComboBox cmbDataSource = isImport ? cmbDataImportDataSource : cmbDataExportDataSource;
            DataGridView dgvDataFields = isImport ? dgvImportDataFields : dgvExportDataFields;

            // The field grid and the data source list are reset first. An empty mapping list, or a
            // mapping that cannot be read, therefore leaves a blank grid with "(none)" selected.
            dgvDataFields.Rows.Clear();
            cmbDataSource.SelectedIndex = 0;
            // SelectedValue is null when nothing is selected. It is the whole DataRowView when the
            // list is bound but its ValueMember is not yet in effect. Neither case holds a mapping
            // ID.
            if (cmbDataMappings.SelectedValue == null || cmbDataMappings.SelectedValue is DataRowView)
            {
                return;
            }

            AdaptorDataMapping mapping = AdaptorDataMapping.getAdaptorDataMapping(databaseFile, connectorAdaptorID, Convert.ToInt32(cmbDataMappings.SelectedValue));
            if (mapping == null)
            {
                return;
            }

            // Grid row i maps to list item i + 1. A mapping whose data source ID matches no row
            // keeps "(none)".
            for (int i = 0; i < dgvDataSources.Rows.Count; i++)
            {
                if (Convert.ToInt32(dgvDataSources.Rows[i].Cells[DATA_SOURCE_COLUMN_ID].Value) == mapping.adaptorDataSourceID)
                {
                    cmbDataSource.SelectedIndex = i + 1;
                }
            }
            if (!isImport)
            {
                // FindStringExact returns -1 when the stored method is not one of the listed five.
                // A SelectedIndex of -1 leaves no method selected. These request controls exist
                // only on the export tab.
                cmbExportJSONXMLRequestMethod.SelectedIndex = cmbExportJSONXMLRequestMethod.FindStringExact(mapping.sourceMethod);
                rtbExportContent.Text = mapping.sourceContent;
                txtDataExportSourceJSONXMLResponseFolderLocation.Text = mapping.sourceResponseStorageLocation;
            }

            // The LEFT JOIN keeps fields that have no data_mapping_field row. Such fields are
            // labelled with their own DestinationFieldLabel, and the others with the joined
            // FieldLabel.
            dbResult fieldsResult = LocalDatabaseConnector.executeQuery("SELECT AdaptorDataMappingField_id, IsActive, CASE WHEN data_mapping_field.FieldLabel IS NULL THEN adaptor_data_mapping_field.DestinationFieldLabel ELSE data_mapping_field.FieldLabel END AS FieldLabel, SourceFieldLabel, SourceField, DestinationFieldDataType, SetCustomSourceField, CustomSourceField FROM adaptor_data_mapping_field LEFT JOIN data_mapping_field ON (adaptor_data_mapping_field.DataMappingField_id = data_mapping_field.DataMappingField_id) WHERE AdaptorDataMapping_id = @adaptorDataMappingID ORDER BY AdaptorDataMappingField_id ASC", databaseFile, new Dictionary<string, object> { { "@adaptorDataMappingID", Convert.ToInt32(cmbDataMappings.SelectedValue) } });
            if (fieldsResult.result)
            {
                // the rows added are not edits to save
                dgvDataFields.CellValueChanged -= dgvDataFields_CellValueChanged;
                // Unhooking the handler matters once formReady is true, because switching mappings
                // would otherwise save every added cell. Rows are added in field ID order.
                foreach (DataRow row in fieldsResult.resultSet.Rows)
                {
                    string dataTypeLabel = "";
                    if (row["DestinationFieldDataType"] != DBNull.Value)
                    {
                        // A null data type keeps "". A type missing from DB_FIELD_TYPE_LABELS
                        // makes TryGetValue set the label to null, which leaves the cell empty.
                        DB_FIELD_TYPE_LABELS.TryGetValue(Convert.ToInt32(row["DestinationFieldDataType"]), out dataTypeLabel);
                    }
                    // Values are added in the column order of addDataFieldColumns, which
                    // DATA_FIELD_COLUMNS also follows. IsActive and SetCustomSourceField are
                    // ticked only for "Y".
                    dgvDataFields.Rows.Add(Convert.ToInt32(row["AdaptorDataMappingField_id"]), row["IsActive"].ToString() == "Y", row["FieldLabel"].ToString(), row["SourceFieldLabel"].ToString(), row["SourceField"].ToString(), dataTypeLabel, row["SetCustomSourceField"].ToString() == "Y", row["CustomSourceField"].ToString());
                }
                // The handler is hooked again only on a successful read. After a failed read it
                // stays as it was, which is hooked by InitializeComponent.
                dgvDataFields.CellValueChanged += dgvDataFields_CellValueChanged;
            }
        }

        /// <summary>
        /// Saves the data source of the shown export (or import) and, for an export, its request method, response file and
        /// request content, then hands the mapping to the running host.
        /// </summary>
        private void btnUpdateDataMappingSettings_Click(object sender, EventArgs e)
        {
            // Both Save Settings buttons share this handler. Any sender other than the import
            // button is handled as the export tab.
            bool isImport = sender == btnUpdateImportSettings;
            ComboBox cmbDataMappings = isImport ? cmbImportType : cmbExportType;
            ComboBox cmbDataSource = isImport ? cmbDataImportDataSource : cmbDataExportDataSource;
            if (cmbDataMappings.SelectedValue == null || cmbDataMappings.SelectedValue is DataRowView)
            {
                return;
            }
            // Only the selected mapping's row is updated; its fields are saved cell by cell
            // elsewhere.
            int adaptorDataMappingID = Convert.ToInt32(cmbDataMappings.SelectedValue);
            // The request method, response file and content columns are added to the statement
            // only for an export. The data source is the grid ID at list index - 1, or DBNull for
            // "(none)". For example, list item 2 stores the ID in grid row 1.
            dbResult saveResult = LocalDatabaseConnector.executeNonQuery("UPDATE adaptor_data_mapping SET AdaptorDataSource_id = @adaptorDataSourceID" + (isImport ? "" : ", SourceMethod = @sourceMethod, SourceResponseStorageLocation = @sourceResponseStorageLocation, SourceContent = @sourceContent") + " WHERE AdaptorDataMapping_id = @adaptorDataMappingID", databaseFile, new Dictionary<string, object> {
                { "@adaptorDataSourceID", cmbDataSource.SelectedIndex > 0 ? dgvDataSources.Rows[cmbDataSource.SelectedIndex - 1].Cells[DATA_SOURCE_COLUMN_ID].Value : DBNull.Value },
                { "@sourceMethod", cmbExportJSONXMLRequestMethod.Text },
                { "@sourceResponseStorageLocation", txtDataExportSourceJSONXMLResponseFolderLocation.Text },
                { "@sourceContent", rtbExportContent.Text },
                { "@adaptorDataMappingID", adaptorDataMappingID } });
            // The change counts as saved only when exactly one row changed. Only then is the host
            // asked to reload the mapping; otherwise an error is shown and the host is not asked.
            if (saveResult.result && saveResult.rowsAffected == 1)
            {
                requestAdaptorUpdate(adaptorDataMappingID);
            }
            else
            {
                MessageBox.Show("Unable to save the settings of the data mapping.\n\nError: " + saveResult.message, "Unable To Save Settings", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Saves an edited cell of the export (or import) field grid to its field (DATA_FIELD_COLUMNS), then hands the
        /// field's mapping to the running host.
        /// </summary>
        private void dgvDataFields_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            DataGridView dgvDataFields = (DataGridView)sender;
            // Nothing is saved while the window is loading or for the header row (index -1).
            // Nothing is saved either for a column whose DATA_FIELD_COLUMNS entry is "", which
            // covers the hidden ID, the field, the source label and the data type.
            if (!formReady || e.RowIndex < 0 || DATA_FIELD_COLUMNS[e.ColumnIndex] == "")
            {
                return;
            }
            object fieldValue = dgvDataFields.Rows[e.RowIndex].Cells[e.ColumnIndex].Value;
            // Tick boxes are stored as text. For example, ticking Active saves IsActive = 'Y', and
            // clearing it saves 'N'.
            if (fieldValue is bool)
            {
                fieldValue = (bool)fieldValue ? "Y" : "N";
            }
            // The column name comes only from the fixed DATA_FIELD_COLUMNS array, while the value
            // is passed as a parameter. An emptied cell (null) is saved as "". The row is found by
            // the hidden ID in cell 0.
            dbResult saveResult = LocalDatabaseConnector.executeNonQuery("UPDATE adaptor_data_mapping_field SET " + DATA_FIELD_COLUMNS[e.ColumnIndex] + " = @fieldValue WHERE AdaptorDataMappingField_id = @adaptorDataMappingFieldID", databaseFile, new Dictionary<string, object> {
                { "@fieldValue", fieldValue ?? "" },
                { "@adaptorDataMappingFieldID", dgvDataFields.Rows[e.RowIndex].Cells[0].Value } });
            if (saveResult.result && saveResult.rowsAffected == 1)
            {
                // The mapping to reload is the one selected in the list of the same tab as the
                // edited grid.
                requestAdaptorUpdate(Convert.ToInt32((dgvDataFields == dgvImportDataFields ? cmbImportType : cmbExportType).SelectedValue));
            }
            else
            {
                MessageBox.Show("Unable to save the field of the data mapping.\n\nError: " + saveResult.message, "Unable To Save Field", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Hands a saved change to the running host as the settings windows of 004 and 005 do: the host reloads the data
        /// mapping, or else (for 0, or when that fails) the adaptor's settings with all its data mappings and data sources.
        /// </summary>
        private void requestAdaptorUpdate(int adaptorDataMappingID)
        {
            // The outer try reports only the case where no request can be sent. Either way, the
            // database already holds the change.
            try
            {
                // An ID above 0 first asks for that one mapping, passing the adaptor ID and the
                // mapping ID as text. For example, adaptor 3 and mapping 12 send {"3", "12"}.
                if (adaptorDataMappingID > 0)
                {
                    try
                    {
                        UpdateRequestEvent.requestUpdate(UpdateRequestEvent.ADAPTOR_DATA_MAPPING_UPDATE, new string[] { connectorAdaptorID.ToString(), adaptorDataMappingID.ToString() });
                        // The mapping reload is sent, so the fuller reload below is skipped.
                        return;
                    }
                    catch (Exception)
                    {
                        // the adaptor's settings are reloaded instead
                    }
                }
                // This request is reached for ID 0 or after the mapping request threw. It is keyed
                // by the adaptor's connector key, not its ID.
                UpdateRequestEvent.requestUpdate(UpdateRequestEvent.CONNECTOR_PROPERTIES_UPDATE, new string[] { adaptorKey });
            }
            catch (Exception)
            {
                MessageBox.Show("The settings have been saved but the connector service could not be reloaded with the changes. Please restart the service for the changes to take effect.", "Settings saved but not reloaded.", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Fills the preset list with the presets kept for this connector type.
        /// </summary>
        private void loadAdaptorPresets()
        {
            // Presets are shared by every adaptor of this connector type, so the list is filtered
            // by ADAPTOR_TYPE_ID and not by connectorAdaptorID.
            dbResult presetsResult = LocalDatabaseConnector.executeQuery("SELECT AdaptorPreset_id, PresetName FROM adaptor_preset WHERE ConnectorType_id = @connectorTypeID ORDER BY AdaptorPreset_id ASC", databaseFile, new Dictionary<string, object> { { "@connectorTypeID", ADAPTOR_TYPE_ID } });
            if (presetsResult.result)
            {
                cmbAdaptorPresets.DataSource = presetsResult.resultSet;
                cmbAdaptorPresets.DisplayMember = "PresetName";
                cmbAdaptorPresets.ValueMember = "AdaptorPreset_id";
            }
            else
            {
                MessageBox.Show("Unable to load the adaptor presets.\n\nError: " + presetsResult.message, "Unable To Load Presets", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // Load and Remove are enabled only when the list has at least one preset. After a
            // failed query, the list keeps whatever items it already had.
            bool presetSelected = cmbAdaptorPresets.Items.Count > 0;
            btnAdaptorPresetLoad.Enabled = presetSelected;
            btnAdaptorPresetRemove.Enabled = presetSelected;
        }

        /// <summary>
        /// Opens the settings window of the selected data source (CSV data sources).
        /// </summary>
        private void btnDataSourceEdit_Click(object sender, EventArgs e)
        {
            // With no current row in the grid, nothing happens.
            if (dgvDataSources.CurrentRow == null)
            {
                return;
            }
            int dataSourceRowIndex = dgvDataSources.CurrentRow.Index;
            // The type is read from the hidden-from-code type ID column
            // (DATA_SOURCE_COLUMN_TYPE_ID), not from the shown type name. Only the CSV type opens
            // a window.
            if (Convert.ToInt32(dgvDataSources.Rows[dataSourceRowIndex].Cells[DATA_SOURCE_COLUMN_TYPE_ID].Value) == (int)AdaptorDataSource.DataSourceTypes.CSV)
            {
                // The CSV window receives the data source ID, this window and the grid row index.
                // ShowDialog blocks until that window is closed.
                AdaptorDataSourceCSVForm dataSourceForm = new AdaptorDataSourceCSVForm(Convert.ToInt32(dgvDataSources.Rows[dataSourceRowIndex].Cells[DATA_SOURCE_COLUMN_ID].Value), this, dataSourceRowIndex, databaseFile);
                dataSourceForm.ShowDialog();
            }
            else
            {
                MessageBox.Show("Only CSV data sources have a settings window here.", "No Data Source Settings Window", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Combo cells of the routine field grid are given their values before their items (see AdaptorRoutine), which
        /// the grid reports as data errors; the values are kept.
        /// </summary>
        private void dgvAdaptorRoutineFields_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            // Setting ThrowException to false stops the grid from raising the error. The grid
            // shows no error dialog and the cell keeps its value.
            e.ThrowException = false;
        }

        /// <summary>
        /// Builds every control in code. Column add order is what the index constants rely on: the
        /// data source columns must match DATA_SOURCE_COLUMN_*, the field grids must match
        /// DATA_FIELD_COLUMNS through addDataFieldColumns, and the routine settings columns must
        /// match the AdaptorRoutine.PROPERTIES_TABLE_COLUMN_* indexes used to hide and lock them.
        /// Layout is suspended until every tab is filled.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.tbcSettings = new TabControl();
            this.tabGeneral = new TabPage();
            this.tabDataSources = new TabPage();
            this.tabDataExports = new TabPage();
            this.tabDataImports = new TabPage();
            this.tabDataRoutines = new TabPage();
            this.tabAdaptorPresets = new TabPage();
            this.dgvAdaptorSettings = new DataGridView();
            this.btnGenerateAdaptorDocumentation = new Button();
            this.dgvDataSources = new DataGridView();
            this.btnDataSourceEdit = new Button();
            this.cmbExportType = new ComboBox();
            this.cmbDataExportDataSource = new ComboBox();
            this.cmbExportJSONXMLRequestMethod = new ComboBox();
            this.rtbExportContent = new RichTextBox();
            this.txtDataExportSourceJSONXMLResponseFolderLocation = new TextBox();
            this.btnDataExportSourceJSONXMLResponseFolderLocation = new Button();
            this.btnExportTestQuery = new Button();
            this.btnUpdateExportSettings = new Button();
            this.dgvExportDataFields = new DataGridView();
            this.cmbImportType = new ComboBox();
            this.cmbDataImportDataSource = new ComboBox();
            this.btnImportTestQuery = new Button();
            this.btnUpdateImportSettings = new Button();
            this.dgvImportDataFields = new DataGridView();
            this.cmbAdaptorRoutineTypes = new ComboBox();
            this.cmbAdaptorRoutines = new ComboBox();
            this.txtAdaptorRoutineLabel = new TextBox();
            this.btnCreateAdaptorRoutine = new Button();
            this.btnAdaptorRoutineSave = new Button();
            this.btnDeleteAdaptorRoutine = new Button();
            this.btnRoutineDataFieldAdd = new Button();
            this.dgvAdaptorRoutineFields = new DataGridView();
            this.dgvAdaptorRoutineProperties = new DataGridView();
            this.cmbAdaptorPresets = new ComboBox();
            this.btnAdaptorPresetLoad = new Button();
            this.btnAdaptorPresetAdd = new Button();
            this.btnAdaptorPresetRemove = new Button();
            this.btnAdaptorPresetSave = new Button();
            this.SuspendLayout();

            // --- Tabs --- //
            this.tbcSettings.Location = new Point(8, 8);
            this.tbcSettings.Size = new Size(968, 648);
            this.tabGeneral.Text = "Settings";
            this.tabDataSources.Text = "Data Sources";
            this.tabDataExports.Text = "Data Exports";
            this.tabDataImports.Text = "Data Imports";
            this.tabDataRoutines.Text = "Routines";
            this.tabAdaptorPresets.Text = "Presets";
            this.tabDataRoutines.Enter += new EventHandler(this.tabDataRoutines_Enter);
            this.tbcSettings.TabPages.AddRange(new TabPage[] { this.tabGeneral, this.tabDataSources, this.tabDataExports, this.tabDataImports, this.tabDataRoutines, this.tabAdaptorPresets });

            // --- Settings --- //
            setupGrid(this.dgvAdaptorSettings, new Point(8, 8), new Size(940, 560), true);
            this.dgvAdaptorSettings.Columns.Add("colSettingName", "Setting");
            this.dgvAdaptorSettings.Columns.Add("colSettingValue", "Value");
            setupButton(this.btnGenerateAdaptorDocumentation, "Generate Documentation", new Point(8, 578), 180, this.btnGenerateAdaptorDocumentation_Click);
            this.tabGeneral.Controls.AddRange(new Control[] { this.dgvAdaptorSettings, this.btnGenerateAdaptorDocumentation });

            // --- Data sources --- //
            setupGrid(this.dgvDataSources, new Point(8, 8), new Size(940, 560), true);
            this.dgvDataSources.Columns.Add("colDataSourceID", "ID");
            this.dgvDataSources.Columns.Add("colDataSourceLabel", "Data Source");
            this.dgvDataSources.Columns.Add("colDataSourceTypeID", "Type ID");
            this.dgvDataSources.Columns.Add("colDataSourceType", "Type");
            this.dgvDataSources.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            setupButton(this.btnDataSourceEdit, "Edit Data Source", new Point(8, 578), 140, this.btnDataSourceEdit_Click);
            this.tabDataSources.Controls.AddRange(new Control[] { this.dgvDataSources, this.btnDataSourceEdit });

            // --- Data exports --- //
            this.tabDataExports.Controls.Add(createLabel("Export:", new Point(8, 11)));
            setupList(this.cmbExportType, new Point(110, 8), 300);
            this.tabDataExports.Controls.Add(createLabel("Data Source:", new Point(430, 11)));
            setupList(this.cmbDataExportDataSource, new Point(530, 8), 250);
            setupButton(this.btnExportTestQuery, "Test Query", new Point(800, 6), 120, this.btnExportTestQuery_Click);
            this.tabDataExports.Controls.Add(createLabel("Request Method:", new Point(8, 41)));
            setupList(this.cmbExportJSONXMLRequestMethod, new Point(110, 38), 100);
            this.cmbExportJSONXMLRequestMethod.Items.AddRange(new object[] { "GET", "POST", "PUT", "PATCH", "DELETE" });
            this.cmbExportJSONXMLRequestMethod.SelectedIndexChanged += new EventHandler(this.cmbExportJSONXMLRequestMethod_SelectedIndexChanged);
            this.tabDataExports.Controls.Add(createLabel("Response File:", new Point(230, 41)));
            this.txtDataExportSourceJSONXMLResponseFolderLocation.Location = new Point(330, 38);
            this.txtDataExportSourceJSONXMLResponseFolderLocation.Size = new Size(500, 20);
            setupButton(this.btnDataExportSourceJSONXMLResponseFolderLocation, "Browse...", new Point(840, 36), 80, this.btnDataExportSourceJSONXMLResponseFolderLocation_Click);
            this.tabDataExports.Controls.Add(createLabel("Request Content:", new Point(8, 68)));
            this.rtbExportContent.Location = new Point(110, 66);
            this.rtbExportContent.Size = new Size(838, 80);
            setupGrid(this.dgvExportDataFields, new Point(8, 156), new Size(940, 412), false);
            addDataFieldColumns(this.dgvExportDataFields);
            this.dgvExportDataFields.KeyDown += new KeyEventHandler(this.dgvExportDataFields_KeyDown);
            this.dgvExportDataFields.CellValueChanged += new DataGridViewCellEventHandler(this.dgvDataFields_CellValueChanged);
            setupButton(this.btnUpdateExportSettings, "Save Settings", new Point(8, 578), 140, this.btnUpdateDataMappingSettings_Click);
            this.tabDataExports.Controls.AddRange(new Control[] { this.cmbExportType, this.cmbDataExportDataSource, this.btnExportTestQuery, this.cmbExportJSONXMLRequestMethod, this.txtDataExportSourceJSONXMLResponseFolderLocation, this.btnDataExportSourceJSONXMLResponseFolderLocation, this.rtbExportContent, this.dgvExportDataFields, this.btnUpdateExportSettings });

            // --- Data imports --- //
            this.tabDataImports.Controls.Add(createLabel("Import:", new Point(8, 11)));
            setupList(this.cmbImportType, new Point(110, 8), 300);
            this.tabDataImports.Controls.Add(createLabel("Data Source:", new Point(430, 11)));
            setupList(this.cmbDataImportDataSource, new Point(530, 8), 250);
            setupButton(this.btnImportTestQuery, "Test Query", new Point(800, 6), 120, this.btnImportTestQuery_Click);
            setupGrid(this.dgvImportDataFields, new Point(8, 40), new Size(940, 528), false);
            addDataFieldColumns(this.dgvImportDataFields);
            this.dgvImportDataFields.KeyDown += new KeyEventHandler(this.dgvImportDataFields_KeyDown);
            this.dgvImportDataFields.CellValueChanged += new DataGridViewCellEventHandler(this.dgvDataFields_CellValueChanged);
            setupButton(this.btnUpdateImportSettings, "Save Settings", new Point(8, 578), 140, this.btnUpdateDataMappingSettings_Click);
            this.tabDataImports.Controls.AddRange(new Control[] { this.cmbImportType, this.cmbDataImportDataSource, this.btnImportTestQuery, this.dgvImportDataFields, this.btnUpdateImportSettings });

            // --- Routines --- //
            this.tabDataRoutines.Controls.Add(createLabel("Routine Type:", new Point(8, 11)));
            setupList(this.cmbAdaptorRoutineTypes, new Point(110, 8), 330);
            this.cmbAdaptorRoutineTypes.SelectedValueChanged += new EventHandler(this.cmbAdaptorRoutineTypes_SelectedValueChanged);
            setupButton(this.btnCreateAdaptorRoutine, "Create Routine", new Point(450, 6), 120, this.btnCreateAdaptorRoutine_Click);
            this.tabDataRoutines.Controls.Add(createLabel("Routine:", new Point(8, 41)));
            setupList(this.cmbAdaptorRoutines, new Point(110, 38), 330);
            this.cmbAdaptorRoutines.SelectedValueChanged += new EventHandler(this.cmbAdaptorRoutines_SelectedValueChanged);
            setupButton(this.btnDeleteAdaptorRoutine, "Delete Routine", new Point(450, 36), 120, this.btnDeleteAdaptorRoutine_Click);
            this.tabDataRoutines.Controls.Add(createLabel("Label:", new Point(8, 71)));
            this.txtAdaptorRoutineLabel.Location = new Point(110, 68);
            this.txtAdaptorRoutineLabel.Size = new Size(330, 20);
            setupButton(this.btnAdaptorRoutineSave, "Save Routine", new Point(450, 66), 120, this.btnAdaptorRoutineSave_Click);
            this.tabDataRoutines.Controls.Add(createLabel("Settings:", new Point(8, 100)));
            setupGrid(this.dgvAdaptorRoutineProperties, new Point(8, 120), new Size(940, 230), false);
            this.dgvAdaptorRoutineProperties.AllowUserToAddRows = false;
            this.dgvAdaptorRoutineProperties.AllowUserToDeleteRows = false;
            this.dgvAdaptorRoutineProperties.Columns.Add("colPropertyID", "ID");
            this.dgvAdaptorRoutineProperties.Columns.Add("colPropertyLabel", "Setting");
            this.dgvAdaptorRoutineProperties.Columns.Add("colPropertyValue", "Value");
            this.dgvAdaptorRoutineProperties.Columns.Add("colPropertyDescription", "Description");
            this.dgvAdaptorRoutineProperties.Columns.Add("colPropertyValidation", "Validation");
            this.dgvAdaptorRoutineProperties.Columns[AdaptorRoutine.PROPERTIES_TABLE_COLUMN_SETTING_ID].Visible = false;
            this.dgvAdaptorRoutineProperties.Columns[AdaptorRoutine.PROPERTIES_TABLE_COLUMN_VALIDATION].Visible = false;
            this.dgvAdaptorRoutineProperties.Columns[AdaptorRoutine.PROPERTIES_TABLE_COLUMN_SETTING_LABEL].ReadOnly = true;
            this.dgvAdaptorRoutineProperties.CellValidating += new DataGridViewCellValidatingEventHandler(this.dgvAdaptorRoutineProperties_CellValidating);
            this.dgvAdaptorRoutineProperties.CellValueChanged += new DataGridViewCellEventHandler(this.dgvAdaptorRoutineProperties_CellValueChanged);
            this.tabDataRoutines.Controls.Add(createLabel("Data Fields:", new Point(8, 360)));
            setupButton(this.btnRoutineDataFieldAdd, "Add Field", new Point(110, 355), 100, this.btnRoutineDataFieldAdd_Click);
            setupGrid(this.dgvAdaptorRoutineFields, new Point(8, 386), new Size(940, 210), false);
            this.dgvAdaptorRoutineFields.AllowUserToAddRows = false;
            this.dgvAdaptorRoutineFields.Columns.AddRange(new DataGridViewColumn[] {
                new DataGridViewTextBoxColumn() { Name = "colRoutineFieldID", HeaderText = "ID" },
                new DataGridViewCheckBoxColumn() { Name = "colRoutineFieldActive", HeaderText = "Active" },
                new DataGridViewTextBoxColumn() { Name = "colRoutineSourceFieldLabel", HeaderText = "Source Label" },
                new DataGridViewComboBoxColumn() { Name = "colRoutineSourceField", HeaderText = "Source Field" },
                new DataGridViewTextBoxColumn() { Name = "colRoutineDestinationFieldLabel", HeaderText = "Destination Label" },
                new DataGridViewComboBoxColumn() { Name = "colRoutineDestinationField", HeaderText = "Destination Field" },
                new DataGridViewTextBoxColumn() { Name = "colRoutineDestinationDataType", HeaderText = "Data Type" },
                new DataGridViewTextBoxColumn() { Name = "colRoutineDestinationDataLength", HeaderText = "Data Length" } });
            this.dgvAdaptorRoutineFields.Columns[0].Visible = false;
            this.dgvAdaptorRoutineFields.DataError += new DataGridViewDataErrorEventHandler(this.dgvAdaptorRoutineFields_DataError);
            this.dgvAdaptorRoutineFields.CellBeginEdit += new DataGridViewCellCancelEventHandler(this.dgvAdaptorRoutineFields_CellBeginEdit);
            this.dgvAdaptorRoutineFields.CellEndEdit += new DataGridViewCellEventHandler(this.dgvAdaptorRoutineFields_CellEndEdit);
            this.dgvAdaptorRoutineFields.CellValidating += new DataGridViewCellValidatingEventHandler(this.dgvAdaptorRoutineFields_CellValidating);
            this.dgvAdaptorRoutineFields.EditingControlShowing += new DataGridViewEditingControlShowingEventHandler(this.dgvAdaptorRoutineFields_EditingControlShowing);
            this.dgvAdaptorRoutineFields.UserDeletingRow += new DataGridViewRowCancelEventHandler(this.dgvAdaptorRoutineFields_UserDeletingRow);
            this.tabDataRoutines.Controls.AddRange(new Control[] { this.cmbAdaptorRoutineTypes, this.btnCreateAdaptorRoutine, this.cmbAdaptorRoutines, this.btnDeleteAdaptorRoutine, this.txtAdaptorRoutineLabel, this.btnAdaptorRoutineSave, this.dgvAdaptorRoutineProperties, this.btnRoutineDataFieldAdd, this.dgvAdaptorRoutineFields });

            // --- Presets --- //
            this.tabAdaptorPresets.Controls.Add(createLabel("Preset:", new Point(8, 11)));
            setupList(this.cmbAdaptorPresets, new Point(110, 8), 400);
            setupButton(this.btnAdaptorPresetLoad, "Load Preset", new Point(110, 40), 120, this.btnAdaptorPresetLoad_Click);
            setupButton(this.btnAdaptorPresetAdd, "Add Preset File", new Point(240, 40), 120, this.btnAdaptorPresetAdd_Click);
            setupButton(this.btnAdaptorPresetRemove, "Remove Preset", new Point(370, 40), 120, this.btnAdaptorPresetRemove_Click);
            setupButton(this.btnAdaptorPresetSave, "Save Adaptor As Preset", new Point(110, 80), 170, this.btnAdaptorPresetSave_Click);
            this.tabAdaptorPresets.Controls.AddRange(new Control[] { this.cmbAdaptorPresets, this.btnAdaptorPresetLoad, this.btnAdaptorPresetAdd, this.btnAdaptorPresetRemove, this.btnAdaptorPresetSave });

            this.ClientSize = new Size(984, 664);
            this.Controls.Add(this.tbcSettings);
            this.Name = "AdaptorSettingsForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Every label gets the same 100 by 20 size, whatever its text.
        /// </summary>
        private static Label createLabel(string text, Point location)
        {
            return new Label() { Text = text, Location = location, Size = new Size(100, 20) };
        }

        /// <summary>
        /// Every button is 25 high. The click handler is added, not replaced, so a second call
        /// would hook it twice.
        /// </summary>
        private void setupButton(Button button, string text, Point location, int width, EventHandler clickHandler)
        {
            button.Text = text;
            button.Location = location;
            button.Size = new Size(width, 25);
            button.Click += clickHandler;
        }

        /// <summary>
        /// DropDownList lets the user only pick listed items and never type a value.
        /// </summary>
        private static void setupList(ComboBox list, Point location, int width)
        {
            list.Location = location;
            list.Size = new Size(width, 21);
            list.DropDownStyle = ComboBoxStyle.DropDownList;
        }

        /// <summary>
        /// A read-only grid also gets no new or deleted user rows. An editable grid allows both
        /// unless a later line turns them off, as the routine and field grids do for adding.
        /// </summary>
        private static void setupGrid(DataGridView grid, Point location, Size size, bool readOnly)
        {
            grid.Location = location;
            grid.Size = size;
            grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
            grid.ReadOnly = readOnly;
            grid.AllowUserToAddRows = !readOnly;
            grid.AllowUserToDeleteRows = !readOnly;
        }

        /// <summary>
        /// The columns of the export and import field grids; column 7 is the custom source field that pasting fills. The
        /// cells of DATA_FIELD_COLUMNS can be edited; a click on a tick box sets its value at once, so that it is saved at
        /// once, as in the settings windows of 004 and 005.
        /// </summary>
        private static void addDataFieldColumns(DataGridView grid)
        {
            // Field rows come only from loadDataMapping, so users cannot add rows. Deleting rows
            // stays allowed from setupGrid.
            grid.AllowUserToAddRows = false;
            grid.Columns.AddRange(new DataGridViewColumn[] {
                new DataGridViewTextBoxColumn() { Name = "colFieldID", HeaderText = "ID" },
                new DataGridViewCheckBoxColumn() { Name = "colFieldActive", HeaderText = "Active" },
                new DataGridViewTextBoxColumn() { Name = "colFieldLabel", HeaderText = "Field", ReadOnly = true },
                new DataGridViewTextBoxColumn() { Name = "colSourceFieldLabel", HeaderText = "Source Label", ReadOnly = true },
                new DataGridViewTextBoxColumn() { Name = "colSourceField", HeaderText = "Source Field" },
                new DataGridViewTextBoxColumn() { Name = "colDataType", HeaderText = "Data Type", ReadOnly = true },
                new DataGridViewCheckBoxColumn() { Name = "colSetCustomSourceField", HeaderText = "Custom" },
                new DataGridViewTextBoxColumn() { Name = "colCustomSourceField", HeaderText = "Custom Source Field" } });
            // The ID column is hidden but stays in place, because dgvDataFields_CellValueChanged
            // reads it from cell 0 to find the row to update.
            grid.Columns[0].Visible = false;
            // A click on a tick box flips its value directly, and setting Value raises
            // CellValueChanged, so the tick is saved at once. Convert.ToBoolean of an empty (null)
            // cell gives false, so the first click on an empty cell ticks it.
            grid.CellContentClick += (sender, e) =>
            {
                if (e.RowIndex >= 0 && grid.Columns[e.ColumnIndex] is DataGridViewCheckBoxColumn)
                {
                    grid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = !Convert.ToBoolean(grid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value);
                }
            };
        }
    }
}
