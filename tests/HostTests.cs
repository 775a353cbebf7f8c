/*
 * Drives the example host through HostDriver and checks the measurement plug-in from outside. The
 * tests cover the plug-in's loading and localised controls, where focus goes after a menu click,
 * and the preload filter hook. They also check a measured line and the settings file round trip.
 * Settings persist in HostDriver.AppData for the whole run, so a test that changes them sets them
 * back before it ends.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PluginInterface;
using PluginMeasurement;
using Xunit;

namespace Tests
{
    public class HostTests
    {
        [Fact]
        public void PluginLoadsWithLocalizedMenus()
        {
            using (var host = new HostDriver())
            {
                Assert.IsType<PluginMeasurement.PluginMeasurement>(PluginManager.EnabledPlugins.Single());
                var tabs = host.Form.Controls.OfType<TabControl>().Single().TabPages.Cast<TabPage>().Select(t => t.Text);
                Assert.Equal(new[] { "Measurement", "Configuration" }, tabs);
                // Find matches the control's Name, while Text is the localised caption shown to
                // the user.
                Assert.Equal("Measure Dialog", host.Find<Control>("Measured Values").Text);
                Assert.Equal("Clear", host.Find<Control>("Delete Objects").Text);
                // The tool button's grandparent is enabled while a device is present.
                Assert.True(host.Find<Control>("Line").Parent.Parent.Enabled);
            }
        }

        [Fact]
        public void KeysGoToTheLiveViewAfterAMenuButton()
        {
            using (var host = new HostDriver())
            {
                // Focus is put on the button first, so the assertion shows that the click hands
                // focus back to the live view.
                host.Find<ButtonBase>("Line").Focus();
                host.ClickMenu("Line");
                Assert.True(host.LiveView.Focused);
            }
        }

        [Fact]
        public void PreloadFiltersSeeEachNewPlugin()
        {
            var seen = new System.Collections.Generic.List<IPlugin>();
            // The filter is registered before the host loads plug-ins, and it is cleared in
            // finally so later tests load without it.
            PluginManager.PreloadFilters[typeof(Plugin)] = seen.Add;
            try
            {
                using (var host = new HostDriver())
                    Assert.Equal(PluginManager.EnabledPlugins, seen);
            }
            finally
            {
                PluginManager.PreloadFilters.Clear();
            }
        }

        [Fact]
        public void LineIsMeasuredByTwoClicks()
        {
            using (var host = new HostDriver())
            {
                host.Measure("Line", new PointF(100, 50), new PointF(400, 450));
                var line = Assert.IsType<LineObject>(Measurement.Objects.Single());
                // The clicks are 300 by 400 pixels apart, which is 500 pixels; divided by Dpi this
                // gives the length, checked to two decimals.
                Assert.Equal(500f / Measurement.Dpi, line.Length, 2);
            }
        }

        [Fact]
        public void SettingsAreSavedOnCloseAndReadOnStart()
        {
            using (var host = new HostDriver())
            {
                Measurement.Config.AddConfiguration().Name = "Saved";
                Measurement.Appearance.LineColor = Color.Blue;
            }
            // Disposing the first host closes its form, and that is when both XML files must
            // exist.
            Assert.True(File.Exists(Path.Combine(HostDriver.AppData, "measurement.xml")));
            Assert.True(File.Exists(Path.Combine(HostDriver.AppData, "measurement_annotations.xml")));
            using (var host = new HostDriver())
            {
                Assert.Contains(Measurement.Config.Configurations, c => c.Name == "Saved");
                Assert.Equal(Color.Blue.ToArgb(), Measurement.Appearance.LineColor.ToArgb());
                // Undoes the changes, because AppData is emptied only once per run and later hosts
                // would read them.
                Measurement.Config.RemoveConfiguration(Measurement.Config.Configurations.Single(c => c.Name == "Saved"));
                Measurement.Appearance.LineColor = Color.White;
            }
        }
    }
}
