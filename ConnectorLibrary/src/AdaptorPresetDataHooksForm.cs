using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ConnectorLibrary
{
    /// <summary>
    /// Window that asks for the values of an adaptor preset's data hooks before the preset is loaded into an adaptor.
    /// Each hook is a row of the grid (name, value); Load Preset raises dataHooksSavedEvent, and the caller then reads the
    /// values with getDataHooks and closes the window.
    /// </summary>
    public class AdaptorPresetDataHooksForm : Form
    {
        /// <summary>
        /// Raised when the user confirms the data hook values.
        /// </summary>
        public event Action dataHooksSavedEvent;

        private Dictionary<string, AdaptorPresetDataHook> dataHooks;
        private Label lblDataHooks;
        private DataGridView dgvDataHooks;
        private Button btnLoadPreset;
        private Button btnCancel;

        public AdaptorPresetDataHooksForm(Dictionary<string, AdaptorPresetDataHook> dataHooks)
        {
            this.dataHooks = dataHooks != null ? dataHooks : new Dictionary<string, AdaptorPresetDataHook>();
            InitializeComponent();
            showDataHooks(dgvDataHooks, this.dataHooks);
        }

        /// <summary>
        /// Returns the data hooks, by name, with the values typed into the grid.
        /// </summary>
        public Dictionary<string, AdaptorPresetDataHook> getDataHooks()
        {
            return readDataHooks(dgvDataHooks);
        }

        /// <summary>
        /// Adds a row (name, value) to a data hooks grid for each data hook.
        /// </summary>
        internal static void showDataHooks(DataGridView dgvDataHooks, Dictionary<string, AdaptorPresetDataHook> dataHooks)
        {
            foreach (AdaptorPresetDataHook dataHook in dataHooks.Values)
            {
                dgvDataHooks.Rows.Add(dataHook.hookName, dataHook.hookValue);
            }
        }

        /// <summary>
        /// Reads the data hooks, by name, with the values typed into a data hooks grid. Rows without a name are left out.
        /// </summary>
        internal static Dictionary<string, AdaptorPresetDataHook> readDataHooks(DataGridView dgvDataHooks)
        {
            Dictionary<string, AdaptorPresetDataHook> enteredDataHooks = new Dictionary<string, AdaptorPresetDataHook>();
            foreach (DataGridViewRow row in dgvDataHooks.Rows)
            {
                string hookName = Convert.ToString(row.Cells[0].Value);
                if (hookName.Length > 0)
                {
                    enteredDataHooks[hookName] = new AdaptorPresetDataHook { hookName = hookName, hookValue = Convert.ToString(row.Cells[1].Value) };
                }
            }
            return enteredDataHooks;
        }

        private void btnLoadPreset_Click(object sender, EventArgs e)
        {
            dgvDataHooks.EndEdit();
            if (dataHooksSavedEvent != null)
            {
                dataHooksSavedEvent();
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void InitializeComponent()
        {
            this.lblDataHooks = new Label();
            this.dgvDataHooks = new DataGridView();
            this.btnLoadPreset = new Button();
            this.btnCancel = new Button();
            ((System.ComponentModel.ISupportInitialize)(this.dgvDataHooks)).BeginInit();
            this.SuspendLayout();

            this.lblDataHooks.Text = "Set the values that replace the preset's data hooks:";
            this.lblDataHooks.Location = new Point(12, 12);
            this.lblDataHooks.Size = new Size(560, 20);

            this.dgvDataHooks.Location = new Point(12, 36);
            this.dgvDataHooks.Size = new Size(560, 280);
            this.dgvDataHooks.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.dgvDataHooks.AllowUserToAddRows = false;
            this.dgvDataHooks.AllowUserToDeleteRows = false;
            this.dgvDataHooks.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.dgvDataHooks.Columns.Add("colHookName", "Data Hook");
            this.dgvDataHooks.Columns.Add("colHookValue", "Value");
            this.dgvDataHooks.Columns[0].ReadOnly = true;

            this.btnLoadPreset.Text = "Load Preset";
            this.btnLoadPreset.Location = new Point(366, 326);
            this.btnLoadPreset.Size = new Size(100, 26);
            this.btnLoadPreset.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnLoadPreset.Click += new EventHandler(this.btnLoadPreset_Click);

            this.btnCancel.Text = "Cancel";
            this.btnCancel.Location = new Point(472, 326);
            this.btnCancel.Size = new Size(100, 26);
            this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);

            this.ClientSize = new Size(584, 362);
            this.Controls.Add(this.lblDataHooks);
            this.Controls.Add(this.dgvDataHooks);
            this.Controls.Add(this.btnLoadPreset);
            this.Controls.Add(this.btnCancel);
            this.Name = "AdaptorPresetDataHooksForm";
            this.Text = "Adaptor Preset Data Hooks";
            ((System.ComponentModel.ISupportInitialize)(this.dgvDataHooks)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
