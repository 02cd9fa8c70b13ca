/*
 * Gathers a preset's name, description, destination file and data hook values for the caller. The
 * constructor fills the grid from the given hooks through
 * AdaptorPresetDataHooksForm.showDataHooks, and getPresetDataHooks reads it back with
 * readDataHooks. Save Preset checks the name and file path and commits any pending grid edit
 * before raising presetSavedEvent; the form itself writes nothing to disk.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ConnectorLibrary
{
    /// <summary>
    /// Window that configures an adaptor preset before it is saved: its name, description, the file it is saved to, and
    /// the default values of its data hooks (each {{hook}} found in the adaptor's settings is a row; its value is used
    /// when the preset is loaded without other values). Save Preset raises presetSavedEvent, and the caller then reads the entries and closes the window.
    /// </summary>
    public class AdaptorPresetForm : Form
    {
        /// <summary>
        /// Raised when the user asks to save the preset.
        /// </summary>
        public event Action presetSavedEvent;

        private Dictionary<string, AdaptorPresetDataHook> dataHooks;
        private TextBox txtPresetName;
        private TextBox txtPresetDescription;
        private TextBox txtPresetFilePath;
        private Button btnPresetFilePathLocate;
        private DataGridView dgvDataHooks;
        private Button btnSavePreset;
        private Button btnCancel;

        public AdaptorPresetForm(Dictionary<string, AdaptorPresetDataHook> dataHooks)
        {
            // A null collection becomes empty so showDataHooks can loop over it without a null
            // check.
            this.dataHooks = dataHooks != null ? dataHooks : new Dictionary<string, AdaptorPresetDataHook>();
            InitializeComponent();
            // Has to run after InitializeComponent, which creates the grid and the two columns the
            // rows fill.
            AdaptorPresetDataHooksForm.showDataHooks(dgvDataHooks, this.dataHooks);
        }

        public string getPresetName()
        {
            return txtPresetName.Text;
        }

        public string getPresetDescription()
        {
            return txtPresetDescription.Text;
        }

        public string getPresetFilePath()
        {
            return txtPresetFilePath.Text;
        }

        /// <summary>
        /// Returns the data hooks, by name, with the values typed into the grid.
        /// </summary>
        public Dictionary<string, AdaptorPresetDataHook> getPresetDataHooks()
        {
            // Builds new hook objects on each call, leaving the constructor's dictionary
            // unchanged. This grid allows added rows and editable names, so a row the user adds
            // with a name is returned too, while the blank new-row placeholder is skipped.
            return AdaptorPresetDataHooksForm.readDataHooks(dgvDataHooks);
        }

        private void btnPresetFilePathLocate_Click(object sender, EventArgs e)
        {
            SaveFileDialog saveDialog = new SaveFileDialog();
            saveDialog.Filter = "json files (*.json)|*.json";
            saveDialog.FilterIndex = 0;
            saveDialog.RestoreDirectory = true;
            if (saveDialog.ShowDialog() == DialogResult.OK)
            {
                txtPresetFilePath.Text = saveDialog.FileName;
            }
        }

        private void btnSavePreset_Click(object sender, EventArgs e)
        {
            // Whitespace-only text counts as missing; the description may stay empty.
            if (string.IsNullOrWhiteSpace(txtPresetName.Text) || string.IsNullOrWhiteSpace(txtPresetFilePath.Text))
            {
                MessageBox.Show("Set the preset's name and the file to save it to.", "Preset Name And File Needed", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // Commits a cell still being edited so the caller's read of the grid includes it.
            dgvDataHooks.EndEdit();
            if (presetSavedEvent != null)
            {
                presetSavedEvent();
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void InitializeComponent()
        {
            Label lblPresetName = new Label();
            Label lblPresetDescription = new Label();
            Label lblPresetFilePath = new Label();
            Label lblDataHooks = new Label();
            this.txtPresetName = new TextBox();
            this.txtPresetDescription = new TextBox();
            this.txtPresetFilePath = new TextBox();
            this.btnPresetFilePathLocate = new Button();
            this.dgvDataHooks = new DataGridView();
            this.btnSavePreset = new Button();
            this.btnCancel = new Button();
            ((System.ComponentModel.ISupportInitialize)(this.dgvDataHooks)).BeginInit();
            this.SuspendLayout();

            lblPresetName.Text = "Preset Name:";
            lblPresetName.Location = new Point(12, 15);
            lblPresetName.Size = new Size(100, 20);
            this.txtPresetName.Location = new Point(115, 12);
            this.txtPresetName.Size = new Size(457, 20);

            lblPresetDescription.Text = "Description:";
            lblPresetDescription.Location = new Point(12, 41);
            lblPresetDescription.Size = new Size(100, 20);
            this.txtPresetDescription.Location = new Point(115, 38);
            this.txtPresetDescription.Size = new Size(457, 60);
            this.txtPresetDescription.Multiline = true;

            lblPresetFilePath.Text = "Save To File:";
            lblPresetFilePath.Location = new Point(12, 107);
            lblPresetFilePath.Size = new Size(100, 20);
            this.txtPresetFilePath.Location = new Point(115, 104);
            this.txtPresetFilePath.Size = new Size(371, 20);
            this.btnPresetFilePathLocate.Text = "Browse...";
            this.btnPresetFilePathLocate.Location = new Point(492, 102);
            this.btnPresetFilePathLocate.Size = new Size(80, 24);
            this.btnPresetFilePathLocate.Click += new EventHandler(this.btnPresetFilePathLocate_Click);

            lblDataHooks.Text = "Data hooks found in the adaptor's settings, with their default values:";
            lblDataHooks.Location = new Point(12, 134);
            lblDataHooks.Size = new Size(560, 20);

            this.dgvDataHooks.Location = new Point(12, 156);
            this.dgvDataHooks.Size = new Size(560, 200);
            this.dgvDataHooks.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.dgvDataHooks.AllowUserToDeleteRows = false;
            this.dgvDataHooks.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.dgvDataHooks.Columns.Add("colHookName", "Data Hook");
            this.dgvDataHooks.Columns.Add("colHookValue", "Value");

            this.btnSavePreset.Text = "Save Preset";
            this.btnSavePreset.Location = new Point(366, 366);
            this.btnSavePreset.Size = new Size(100, 26);
            this.btnSavePreset.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnSavePreset.Click += new EventHandler(this.btnSavePreset_Click);

            this.btnCancel.Text = "Cancel";
            this.btnCancel.Location = new Point(472, 366);
            this.btnCancel.Size = new Size(100, 26);
            this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);

            this.ClientSize = new Size(584, 402);
            this.Controls.Add(lblPresetName);
            this.Controls.Add(this.txtPresetName);
            this.Controls.Add(lblPresetDescription);
            this.Controls.Add(this.txtPresetDescription);
            this.Controls.Add(lblPresetFilePath);
            this.Controls.Add(this.txtPresetFilePath);
            this.Controls.Add(this.btnPresetFilePathLocate);
            this.Controls.Add(lblDataHooks);
            this.Controls.Add(this.dgvDataHooks);
            this.Controls.Add(this.btnSavePreset);
            this.Controls.Add(this.btnCancel);
            this.Name = "AdaptorPresetForm";
            this.Text = "Save Adaptor Preset";
            ((System.ComponentModel.ISupportInitialize)(this.dgvDataHooks)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
