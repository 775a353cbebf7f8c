/*
 * Builds a configuration editor in code that writes each change straight into the shared
 * Measurement.Config. A combo box picks a configuration, a list picks one of its zoom levels, and
 * the calibration fields edit that zoom level. Selection flows from cboConfig through ShowConfig
 * and RefreshZooms to lstZoom and ShowZoom, which fill the editors. The _updating flag is raised
 * while the code itself repopulates lists or text boxes. This keeps change handlers from writing
 * those values back or re-entering the refresh chain.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using PluginMeasurement;
using UnitsNet.Units;
using Util;
using Config = PluginMeasurement.Configuration.Config;
using ConfigValues = PluginMeasurement.Configuration.ConfigValues;

namespace Configuration
{
    /// <summary>
    /// Edits Measurement.Config in place: the configurations, their zoom levels with dots per unit
    /// and unit, and the shared settings. Changes apply at once; Close only closes.
    /// </summary>
    public class ConfigurationDialog : Form
    {
        private GroupBox grpConfig = new GroupBox { Name = "grpConfig", Text = "Config", Location = new Point(8, 8), Size = new Size(300, 110) };
        private ComboBox cboConfig = new ComboBox { Name = "cboConfig", DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(8, 20), Size = new Size(284, 21) };
        private Label lblConfigName = new Label { Name = "lblConfigName", Text = "Name", Location = new Point(8, 50), Size = new Size(80, 20) };
        private TextBox txtName = new TextBox { Name = "txtName", Location = new Point(92, 48), Size = new Size(200, 20) };
        private Button cmdNew = new Button { Name = "cmdNew", Text = "New", Location = new Point(8, 78) };
        private Button cmdRemove = new Button { Name = "cmdRemove", Text = "Remove", Location = new Point(92, 78) };

        private GroupBox grpMagnification = new GroupBox { Name = "grpMagnification", Text = "Magnification", Location = new Point(8, 124), Size = new Size(300, 130) };
        private ListBox lstZoom = new ListBox { Name = "lstZoom", Location = new Point(8, 20), Size = new Size(120, 100) };
        private TextBox txtZoomName = new TextBox { Name = "txtZoomName", Location = new Point(136, 20), Size = new Size(156, 20) };
        private Button cmdAddZoom = new Button { Name = "cmdAddZoom", Text = "Add", Location = new Point(136, 50) };
        private Button cmdRemoveZoom = new Button { Name = "cmdRemoveZoom", Text = "Remove", Location = new Point(136, 80) };

        private GroupBox grpCalibration = new GroupBox { Name = "grpCalibration", Text = "Calibration", Location = new Point(8, 260), Size = new Size(300, 80) };
        private Label lblPixelPerUnit = new Label { Name = "lblPixelPerUnit", Text = "Pixel/Unit", Location = new Point(8, 22), Size = new Size(100, 20) };
        private TextBox txtPixelPerUnit = new TextBox { Name = "txtPixelPerUnit", Location = new Point(112, 20), Size = new Size(180, 20) };
        private Label lblUnit = new Label { Name = "lblUnit", Text = "Unit", Location = new Point(8, 50), Size = new Size(100, 20) };
        private ComboBox cboUnit = new ComboBox { Name = "cboUnit", DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(112, 48), Size = new Size(180, 21) };

        private Label lblDecimal = new Label { Name = "lblDecimal", Text = "Decimal places", Location = new Point(8, 350), Size = new Size(120, 20) };
        /// <summary>
        /// Setting Value outside 2 to 10 makes NumericUpDown throw, so the loaded DecimalPlaces
        /// must already lie in that range.
        /// </summary>
        private NumericUpDown numDecimal = new NumericUpDown { Name = "numDecimal", Minimum = 2, Maximum = 10, Location = new Point(136, 348) };
        private Label lblScalingWidth = new Label { Name = "lblScalingWidth", Text = "Scaling [%]", Location = new Point(8, 378), Size = new Size(120, 20) };
        private NumericUpDown numScalingWidth = new NumericUpDown { Name = "numScalingWidth", Minimum = 0, Maximum = 100, Location = new Point(136, 376) };
        private CheckBox chkNegativeAngles = new CheckBox { Name = "chkNegativeAngles", Text = "Allow negative Angles", Location = new Point(8, 404), Size = new Size(290, 20) };
        private Button cmdClose = new Button { Name = "cmdClose", Text = "Close", DialogResult = DialogResult.OK, Location = new Point(232, 432) };

        /// <summary>
        /// Holds the same object as Measurement.Config, so every edit is live and there is nothing
        /// to revert on Close.
        /// </summary>
        private PluginMeasurement.Configuration _config;
        /// <summary>
        /// True while code fills lists or text boxes; each handler and Show method checks it before
        /// acting.
        /// </summary>
        private bool _updating;

        public ConfigurationDialog(bool showConfigControls, bool showMagnificationControls, Config selected)
        {
            _config = Measurement.Config;
            grpConfig.Controls.AddRange(new Control[] { cboConfig, lblConfigName, txtName, cmdNew, cmdRemove });
            grpMagnification.Controls.AddRange(new Control[] { lstZoom, txtZoomName, cmdAddZoom, cmdRemoveZoom });
            grpCalibration.Controls.AddRange(new Control[] { lblPixelPerUnit, txtPixelPerUnit, lblUnit, cboUnit });
            Controls.AddRange(new Control[] { grpConfig, grpMagnification, grpCalibration, lblDecimal, numDecimal, lblScalingWidth, numScalingWidth, chkNegativeAngles, cmdClose });
            grpConfig.Enabled = showConfigControls;
            grpMagnification.Visible = showMagnificationControls;
            AcceptButton = CancelButton = cmdClose;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new Size(316, 464);
            Name = "ConfigurationDialog";
            Text = "Configuration Dialog";
            LocalizationManager.Resource = Localization.ResourceManager;
            LocalizationManager.UpdateControl(this);

            // Items are boxed LengthUnit values, so ShowZoom can select by a unit value and the
            // unit handler can unbox SelectedItem back into one.
            cboUnit.Items.AddRange(Array.ConvertAll((LengthUnit[])Enum.GetValues(typeof(LengthUnit)), u => (object)u));
            numDecimal.Value = _config.DecimalPlaces;
            // Clamped into the control's range, e.g. a stored 150 shows as 100 and -5 as 0.
            numScalingWidth.Value = Math.Max(0, Math.Min(100, _config.MaxScalingWidth));
            chkNegativeAngles.Checked = _config.NegativeAngles;

            // The handlers are attached only after the initial values above are set, so loading
            // those values writes nothing back.
            cboConfig.SelectedIndexChanged += (s, e) => ShowConfig();
            // Rebuilds the combo so the new name shows at once; RefreshConfigs keeps the renamed
            // item selected.
            txtName.TextChanged += (s, e) => { if (!_updating && SelectedConfig != null) { SelectedConfig.Name = txtName.Text; RefreshConfigs(); } };
            // AddConfiguration's result is passed in, so the new set becomes the selection.
            cmdNew.Click += (s, e) => { RefreshConfigs(_config.AddConfiguration()); };
            // One set is kept (Mono lets a focused, disabled button be pressed).
            cmdRemove.Click += (s, e) => { if (_config.Configurations.Count > 1) _config.RemoveConfiguration(SelectedConfig); RefreshConfigs(_config.SelectedConfiguration); };
            lstZoom.SelectedIndexChanged += (s, e) => ShowZoom();
            // Rebuilds the list so the new name shows; RefreshZooms restores the caret that
            // ShowZoom's text reset would otherwise move.
            txtZoomName.TextChanged += (s, e) => { if (!_updating && SelectedZoom != null) { SelectedZoom.Name = txtZoomName.Text; RefreshZooms(SelectedZoom); } };
            cmdAddZoom.Click += (s, e) =>
            {
                // Built from the selected zoom level, or the first one if none is selected, and
                // named from the new count, e.g. with two levels it becomes "3x".
                var zoom = new ConfigValues(SelectedZoom ?? SelectedConfig.ZoomValues[0]) { Name = (SelectedConfig.ZoomValues.Count + 1) + "x" };
                SelectedConfig.AddZoomFactor(zoom);
                RefreshZooms(zoom);
            };
            // A set keeps at least one zoom level (Mono lets a focused, disabled button be pressed).
            cmdRemoveZoom.Click += (s, e) => { if (SelectedConfig.ZoomValues.Count > 1) SelectedConfig.RemoveZoomFactor(SelectedZoom); RefreshZooms(SelectedConfig.SelectedZoomFactor); };
            txtPixelPerUnit.TextChanged += (s, e) =>
            {
                float value;
                // Parses with the current culture and accepts only positive numbers, e.g. "0" or
                // "abc" turn the box red and are not stored. The colour updates even while
                // _updating is set, so ShowZoom's fill is checked too.
                bool valid = float.TryParse(txtPixelPerUnit.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out value) && value > 0;
                txtPixelPerUnit.BackColor = valid ? SystemColors.Window : Color.Red;
                if (!_updating && valid && SelectedZoom != null)
                    SelectedZoom.DotsPerUnit = value;
            };
            cboUnit.SelectedIndexChanged += (s, e) => { if (!_updating && SelectedZoom != null) SelectedZoom.Unit = (LengthUnit)cboUnit.SelectedItem; };
            // These three write straight through with no _updating check, since code never sets
            // them after the handlers are attached.
            numDecimal.ValueChanged += (s, e) => _config.DecimalPlaces = (int)numDecimal.Value;
            numScalingWidth.ValueChanged += (s, e) => _config.MaxScalingWidth = (int)numScalingWidth.Value;
            chkNegativeAngles.CheckedChanged += (s, e) => _config.NegativeAngles = chkNegativeAngles.Checked;

            // Runs last so the selection chain fills every editor; a null or unknown selected
            // falls back to the first configuration.
            RefreshConfigs(selected);
        }

        /// <summary>
        /// The as-cast yields null when nothing is selected, which the handlers check before
        /// writing.
        /// </summary>
        private Config SelectedConfig { get { return cboConfig.SelectedItem as Config; } }

        private ConfigValues SelectedZoom { get { return lstZoom.SelectedItem as ConfigValues; } }

        private void RefreshConfigs(Config select = null)
        {
            // With no argument, the current selection is kept across the rebuild.
            select = select ?? SelectedConfig;
            // Clear and AddRange change the selected index, and the raised flag makes ShowConfig
            // ignore those events.
            _updating = true;
            cboConfig.Items.Clear();
            cboConfig.Items.AddRange(_config.Configurations.ToArray());
            _updating = false;
            // Set after the flag drops so ShowConfig runs. After Clear the index is -1, so this
            // always raises a change when select is in the list.
            cboConfig.SelectedItem = _config.Configurations.Contains(select) ? select : null;
            // Falls back to the first configuration when select was removed or null.
            if (cboConfig.SelectedItem == null && cboConfig.Items.Count > 0)
                cboConfig.SelectedIndex = 0;
            cmdRemove.Enabled = _config.Configurations.Count > 1;
        }

        private void ShowConfig()
        {
            if (_updating || SelectedConfig == null)
                return;
            _updating = true;
            txtName.Text = SelectedConfig.Name;
            _updating = false;
            // When no zoom factor is marked selected, the first one is used, so a configuration
            // must hold at least one.
            RefreshZooms(SelectedConfig.SelectedZoomFactor ?? SelectedConfig.ZoomValues[0]);
        }

        private void RefreshZooms(ConfigValues select)
        {
            _updating = true;
            // Saved because ShowZoom, reached through the selection below, resets the zoom name
            // text and with it the caret.
            int caret = txtZoomName.SelectionStart;
            lstZoom.Items.Clear();
            lstZoom.Items.AddRange(SelectedConfig.ZoomValues.ToArray());
            _updating = false;
            // Set after the flag drops so ShowZoom fills the name, pixel and unit editors.
            lstZoom.SelectedItem = select;
            txtZoomName.SelectionStart = caret;
            // Keeps one zoom level per configuration at all times.
            cmdRemoveZoom.Enabled = SelectedConfig.ZoomValues.Count > 1;
        }

        private void ShowZoom()
        {
            if (_updating || SelectedZoom == null)
                return;
            // The three assignments below fire their change handlers, and the flag stops those
            // handlers from writing the same values back into SelectedZoom.
            _updating = true;
            txtZoomName.Text = SelectedZoom.Name;
            txtPixelPerUnit.Text = SelectedZoom.DotsPerUnit.ToString(CultureInfo.CurrentCulture);
            cboUnit.SelectedItem = SelectedZoom.Unit;
            _updating = false;
        }
    }
}
