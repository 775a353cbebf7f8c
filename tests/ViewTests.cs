/*
 * Checks what the host view shows and how measurement objects follow changes to the frame.
 * Snapshots with the overlay are saved to a file, read back and compared pixel by pixel while
 * overlay check boxes are toggled. Rotations and flips are checked against the object coordinates
 * and against the pixels of a drawn bar. A device change and a lost device are also tested.
 * Settings changed here are set back, because they persist across hosts.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PluginInterface;
using PluginMeasurement;
using UnitsNet.Units;
using Xunit;

namespace Tests
{
    /// <summary>
    /// What the view shows and how objects follow it: overlay check boxes and the snapshot with
    /// overlay, external values, rotation and flips, device changes.
    /// </summary>
    public class ViewTests
    {
        /// <summary>
        /// The snapshot always goes to the same temp file; it is copied into a new Bitmap so the
        /// file lock is released before the next snapshot overwrites it.
        /// </summary>
        static Bitmap Snapshot(HostDriver host)
        {
            string path = Path.Combine(Path.GetTempPath(), "measurement-snapshot.png");
            host.Form.SaveSnapshot(path);
            using (var image = Image.FromFile(path))
                return new Bitmap(image);
        }

        /// <summary>
        /// Compares only every second pixel in each direction, a quarter of all pixels, using a's
        /// size for both bitmaps.
        /// </summary>
        static int Differences(Bitmap a, Bitmap b)
        {
            int n = 0;
            for (int y = 0; y < a.Height; y += 2)
                for (int x = 0; x < a.Width; x += 2)
                    if (a.GetPixel(x, y) != b.GetPixel(x, y))
                        n++;
            return n;
        }

        [Fact]
        public void OverlayCheckBoxesAndSnapshot()
        {
            using (var host = new HostDriver())
            using (var frame = host.Form.SnapImage())
            {
                host.Measure("Line", new PointF(100, 100), new PointF(500, 100));
                using (var withText = Snapshot(host))
                {
                    Assert.Equal(frame.Size, withText.Size);
                    // (300,100) lies on the line drawn from x 100 to 500, so it differs from the
                    // bare frame.
                    Assert.NotEqual(frame.GetPixel(300, 100), withText.GetPixel(300, 100));

                    host.Find<CheckBox>("Text Annotations").Checked = false;
                    using (var noText = Snapshot(host))
                    {
                        Assert.NotEqual(0, Differences(withText, noText));
                        host.Find<CheckBox>("Scaling").Checked = true;
                        using (var scaling = Snapshot(host))
                            Assert.NotEqual(0, Differences(noText, scaling));
                    }
                }
                host.Find<CheckBox>("Overlay").Checked = false;
                using (var none = Snapshot(host))
                    Assert.Equal(0, Differences(frame, none));
                var controller = (IMeasurementController)PluginManager.EnabledPlugins.Single();
                controller.OverlayVisible = true;
                Assert.True(controller.OverlayVisible);
            }
        }

        [Fact]
        public void ExternalValuesFollowTheConfiguration()
        {
            using (var host = new HostDriver())
            {
                // 100 dots per millimetre times 25.4 millimetres per inch gives 2540 dots per
                // inch.
                Assert.Equal(2540f, (float)host.Form.GetExternalValue("PluginMeasurement.CurrentDPI"), 1);
                host.Find<ComboBox>("Unit of Measurement").SelectedItem = LengthUnit.Inch;
                // Changing the unit to inches keeps the same calibration, so DPI stays 2540, and
                // dots per unit now equals it.
                Assert.Equal(2540f, (float)host.Form.GetExternalValue("PluginMeasurement.CurrentDPI"), 1);
                Assert.Equal(2540f, (float)host.Form.GetExternalValue("PluginMeasurement.CurrentDotsPerUnit"), 1);
                Assert.Equal("Inch", host.Form.GetExternalValue("PluginMeasurement.CurrentUnit"));
                // The unit is set back to millimetres, because the setting persists into later
                // tests.
                host.Find<ComboBox>("Unit of Measurement").SelectedItem = LengthUnit.Millimeter;
            }
        }

        [Fact]
        public void ObjectsFollowRotationAndFlips()
        {
            // A black bar under the line, off every axis of symmetry, shows where the frame went.
            string image = Path.Combine(Path.GetTempPath(), "measurement-bar.png");
            using (var bar = new Bitmap(640, 480))
            {
                using (var g = Graphics.FromImage(bar))
                {
                    g.Clear(Color.White);
                    // The bar covers x 80 to 420 and y 40 to 60, so the line measured at y 50 lies
                    // on it.
                    g.FillRectangle(Brushes.Black, 80, 40, 340, 20);
                }
                bar.Save(image);
            }
            using (var host = new HostDriver(image))
            {
                host.Measure("Line", new PointF(100, 50), new PointF(400, 50));
                var line = (LineObject)Measurement.Objects.Single();

                host.ClickMenu("Rotate right");
                Assert.Equal(new Size(480, 640), Measurement.DataSize);
                // Rotating right maps (x,y) to (480 minus y, x), so (100,50) becomes (430,100).
                Assert.Equal(new PointF(430, 100), line.A);
                Assert.Equal(new PointF(430, 400), line.B);
                host.ClickMenu("Flip H");
                // Flip H maps x to 480 minus x, so 430 becomes 50; Flip V then maps y 100 to 640
                // minus 100, which is 540.
                Assert.Equal(new PointF(50, 100), line.A);
                host.ClickMenu("Flip V");
                Assert.Equal(new PointF(50, 540), line.A);
                host.ClickMenu("Rotate left");
                // After the final rotation the frame is back to 640 by 480, and the line still
                // measures 300 pixels, which is 3 units.
                Assert.Equal(3f, line.Length);
                Assert.Equal(new Size(640, 480), Measurement.DataSize);

                foreach (var step in new[] { "Flip H", "Rotate right", "Flip V", "Rotate left", "Rotate left", "Flip H", "Rotate right" })
                {
                    host.ClickMenu(step);
                    using (var frame = host.Form.SnapImage())
                        foreach (var p in new[] { line.A, line.B })
                            Assert.Equal(Color.Black.ToArgb(), frame.GetPixel((int)p.X, (int)p.Y).ToArgb());
                }
            }
        }

        [Fact]
        public void DeviceChangeKeepsObjectsAndDeviceLostClearsThem()
        {
            using (var host = new HostDriver())
            {
                host.Measure("Line", new PointF(100, 50), new PointF(400, 50));
                var line = (LineObject)Measurement.Objects.Single();
                Assert.StartsWith("Length: 3 Millimeter", line.ToString());
                string image = Path.Combine(Path.GetTempPath(), "measurement-large.png");
                using (var large = new Bitmap(1280, 960))
                    large.Save(image);
                host.Form.ChangeDevice(image);
                // The new image is twice as large, so the point doubles from (100,50) to (200,100)
                // and the length doubles from 3 to 6 millimetres.
                Assert.Equal(new PointF(200, 100), line.A);
                Assert.StartsWith("Length: 6 Millimeter", line.ToString());

                host.Form.Device.Lose();
                // Losing the device removes every object and disables the tool buttons'
                // grandparent.
                Assert.Empty(Measurement.Objects);
                Assert.False(host.Find<CheckBox>("Line").Parent.Parent.Enabled);
            }
        }
    }
}
