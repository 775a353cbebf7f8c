/*
 * Opens the calibration, configuration and appearance dialogs through host menus, sets their
 * controls by name with HostDriver.Child, and checks the static Measurement.Config and
 * Measurement.Appearance. Modal dialogs are run through HostDriver.Modal, which hands the open
 * dialog to a callback that must close it. These settings are static and outlive the host, so each
 * test ends by restoring the unit, the scale, the configurations, the negative-angle flag and the
 * appearance values that other tests measure against.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PluginMeasurement;
using UnitsNet.Units;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The calibration, configuration and appearance dialogs and the configuration tab's combos,
    /// driven through their own controls.
    /// </summary>
    public class DialogTests
    {
        [Fact]
        public void CalibrationSetsDotsPerUnitAndUnit()
        {
            using (var host = new HostDriver())
            {
                host.ClickMenu("Calibration");
                var dialog = Application.OpenForms.OfType<CalibrationDialog>().Single();
                Assert.IsType<CalibObject>(Measurement.SelectedObjects.Single());
                // Typing 2.56 with Micrometer sets the calibration line's real length.
                HostDriver.Child<MaskedTextBox>(dialog, "txtLength").Text = "2.56";
                HostDriver.Child<ComboBox>(dialog, "cboUnit").SelectedItem = LengthUnit.Micrometer;
                HostDriver.Click(HostDriver.Child<Button>(dialog, "cmdOK"));
                Application.DoEvents();

                // The calibration line spans 80 % of the 640 pixel wide frame: 512 pixels.
                Assert.Equal(LengthUnit.Micrometer, Measurement.Config.SelectedConfiguration.Unit);
                // 512 pixels / 2.56 micrometers = 200 dots per unit, compared to one decimal
                // place.
                Assert.Equal(200f, Measurement.Config.SelectedConfiguration.DotsPerUnit, 1);
                // Confirming the dialog removes the temporary calibration object.
                Assert.Empty(Measurement.Objects);
                // The configuration tab's unit combo follows the newly calibrated unit.
                Assert.Equal(LengthUnit.Micrometer, host.Find<ComboBox>("Unit of Measurement").SelectedItem);
                // Restores Millimeter at 100 dots per unit, which the other tests' expected
                // lengths depend on.
                Measurement.Config.SelectedConfiguration.Unit = LengthUnit.Millimeter;
                Measurement.Config.SelectedConfiguration.DotsPerUnit = 100;
            }
        }

        [Fact]
        public void ConfigurationsDialogAndCombos()
        {
            using (var host = new HostDriver())
            {
                HostDriver.Modal<Configuration.ConfigurationDialog>(() => host.ClickMenu("Configuration"), dialog =>
                {
                    // After one zoom is removed, the selected configuration has a single zoom
                    // value left.
                    HostDriver.Click(HostDriver.Child<Button>(dialog, "cmdRemoveZoom"));
                    Assert.Single(Measurement.Config.SelectedConfiguration.ZoomValues);
                    // A new configuration named Lab gets a second zoom, which is given 250 pixels
                    // per unit. The negative-angle option is set on the shared Config.
                    HostDriver.Click(HostDriver.Child<Button>(dialog, "cmdNew"));
                    HostDriver.Child<TextBox>(dialog, "txtName").Text = "Lab";
                    HostDriver.Click(HostDriver.Child<Button>(dialog, "cmdAddZoom"));
                    HostDriver.Child<TextBox>(dialog, "txtPixelPerUnit").Text = "250";
                    HostDriver.Child<CheckBox>(dialog, "chkNegativeAngles").Checked = true;
                    HostDriver.Click(HostDriver.Child<Button>(dialog, "cmdClose"));
                });
                var lab = Measurement.Config.Configurations.Single(c => c.Name == "Lab");
                // Added zooms are named by position: "1x", then "2x".
                Assert.Equal(new[] { "1x", "2x" }, lab.ZoomValues.Select(z => z.Name));
                Assert.Equal(250f, lab.ZoomValues[1].DotsPerUnit);
                Assert.True(Measurement.Config.NegativeAngles);

                var configs = host.Find<ComboBox>("Configurations");
                Assert.Contains("Lab", configs.Items.Cast<string>());
                // Choosing a name in the Configurations combo makes that configuration the
                // selected one.
                configs.SelectedItem = "Lab";
                Assert.Same(lab, Measurement.Config.SelectedConfiguration);
                var zoom = host.Find<ComboBox>("Zoom");
                zoom.SelectedIndex = 1;
                // Zoom index 1 is the "2x" entry, so Measurement.Dpi becomes its 250.
                Assert.Equal(250f, Measurement.Dpi);

                host.Measure("Line", new PointF(100, 100), new PointF(350, 100));
                var line = (LineObject)Measurement.Objects.Single();
                // A 250 pixel line at 250 dots per unit measures 1 millimeter.
                Assert.Equal(1f, line.Length);
                Assert.StartsWith("Length: 1 Millimeter", line.ToString());
                host.Find<ComboBox>("Unit of Measurement").SelectedItem = LengthUnit.Micrometer;
                // Switching the unit recomputes the existing line's length without measuring it
                // again: 1 millimeter becomes 1000 micrometers, and ToString follows.
                Assert.Equal(1000f, line.Length);
                Assert.StartsWith("Length: 1000 Micrometer", line.ToString());

                float labScale = lab.DotsPerUnit;
                // AddConfiguration returns a separate copy, so changing the copy's scale leaves
                // Lab unchanged.
                var copy = Measurement.Config.AddConfiguration(lab);
                copy.DotsPerUnit = 5;
                Assert.Equal(labScale, lab.DotsPerUnit);

                // Clears the flag and removes both configurations so later tests start from the
                // earlier set.
                Measurement.Config.NegativeAngles = false;
                Measurement.Config.RemoveConfiguration(copy);
                Measurement.Config.RemoveConfiguration(lab);
            }
        }

        [Fact]
        public void AppearanceDialogAppliesToAllObjects()
        {
            using (var host = new HostDriver())
            {
                host.Measure("Line", new PointF(100, 100), new PointF(300, 100));
                // Preset before opening, so the width combo is expected to show the current
                // appearance value, 3.
                Measurement.Appearance.LineWidth = 3;
                HostDriver.Modal<AppearanceDialog>(() => host.ClickMenu("Appearance"), dialog =>
                {
                    Assert.Equal(3, HostDriver.Child<FontDialog.LineWidthComboBox>(dialog, "cboLineWidth").LineWidth);
                    var ok = HostDriver.Child<Button>(dialog, "cmdOK");
                    // Layout checks: the annotation section ends above the OK button, and the
                    // button fits inside the client area.
                    Assert.InRange(HostDriver.Child<Control>(dialog, "annotationConfig").Bottom, 0, ok.Top);
                    Assert.InRange(ok.Bottom, 0, dialog.ClientSize.Height);
                    HostDriver.Child<FontDialog.ColorComboBox>(dialog, "cboLineColor").SelectedColor = Color.Blue;
                    HostDriver.Child<FontDialog.LineWidthComboBox>(dialog, "cboLineWidth").SelectedItem = 4;
                    HostDriver.Child<FontDialog.ColorComboBox>(dialog, "cboTextColor").SelectedColor = Color.Red;
                    HostDriver.Click(HostDriver.Child<Button>(dialog, "cmdOK"));
                });
                // OK applies the chosen line colour, width and text colour to the existing line
                // and stores the colour in Appearance for later objects.
                var line = Measurement.Objects.Single();
                Assert.Equal(Color.Blue.ToArgb(), line.LineColor.ToArgb());
                Assert.Equal(4f, line.LineWidth);
                Assert.Equal(Color.Red.ToArgb(), line.Annotation.Color.ToArgb());
                Assert.Equal(Color.Blue.ToArgb(), Measurement.Appearance.LineColor.ToArgb());
                // Puts back white lines, black annotation text and width 2 for the other tests.
                Measurement.Appearance.LineColor = Color.White;
                Measurement.Appearance.AnnotationTextColor = Color.Black;
                Measurement.Appearance.LineWidth = 2;
            }
        }
    }
}
