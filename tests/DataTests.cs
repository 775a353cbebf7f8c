/*
 * Drives the measurement plug-in through HostDriver to check the measured-values grid, CSV export,
 * and saving and loading objects. Each test opens a host in a using block, measures lines through
 * the Lines helper, and then works the menus. HostDriver.FileDialog answers the file dialog a menu
 * opens with a path made by TempFile. Results are read straight from the static
 * Measurement.Objects and SelectedObjects. The grid's protected mouse and key handlers and its
 * private context menu are reached by reflection to simulate a right-click and the Delete key.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PluginMeasurement;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The measured-values table, CSV export and saving and loading objects, through the host's
    /// menus and the file dialogs.
    /// </summary>
    public class DataTests
    {
        static string TempFile(string name)
        {
            // Every file goes under one dedicated temp folder. The folder is created if needed,
            // and any file left by an earlier run is deleted, so the existence checks and line
            // counts only see this run's output.
            string path = Path.Combine(Path.GetTempPath(), "measurement-data-tests", name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.Delete(path);
            return path;
        }

        static void Lines(HostDriver host)
        {
            // Lines of 200 and 300 pixels show up as 2 and 3 Millimeter, so the tests rely on the
            // default scale of 100 pixels per millimeter.
            host.Measure("Line", new PointF(100, 100), new PointF(300, 100));
            host.Measure("Line", new PointF(100, 200), new PointF(400, 200));
        }

        [Fact]
        public void MeasuredValuesTable()
        {
            using (var host = new HostDriver())
            {
                Lines(host);
                host.ClickMenu("Measured Values");
                var view = Application.OpenForms.OfType<DataView>().Single();
                var rows = view.DataGrid.Rows.Cast<DataGridViewRow>().ToList();
                // The value cells hold strings, one row per measured object, in measuring order.
                Assert.Equal(new[] { "2", "3" }, rows.Select(r => r.Cells["columnValue"].Value));
                Assert.Equal("Millimeter", rows[0].Cells["columnUnits"].Value);

                // Clicking the first line on the image selects its grid row. Moving the grid's
                // CurrentCell to row 1 selects the second object. Selection follows in both
                // directions.
                host.Click(new PointF(200, 100));
                Assert.True(view.DataGrid.Rows[0].Selected);
                view.DataGrid.CurrentCell = view.DataGrid.Rows[1].Cells[0];
                Assert.Equal(new[] { Measurement.Objects[1] }, Measurement.SelectedObjects);

                string csv = TempFile("table.csv");
                // Calling the protected OnMouseClick raises a right-click on the grid. The menu is
                // then read from the private contextMenuStrip1 field, and its first item writes
                // the CSV through the answered file dialog.
                typeof(Control).GetMethod("OnMouseClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                    .Invoke(view.DataGrid, new object[] { new MouseEventArgs(MouseButtons.Right, 1, 5, 5, 0) });
                var menu = (ContextMenuStrip)typeof(DataView).GetField("contextMenuStrip1", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(view);
                HostDriver.FileDialog(() => menu.Items[0].PerformClick(), csv);
                Assert.StartsWith("\"Object Type\",\"Measurand\",", File.ReadLines(csv).First());
                // Three lines: one header plus one row for each of the two lines.
                Assert.Equal(3, File.ReadAllLines(csv).Length);

                // Delete removes the current row's object from Measurement.Objects and from the
                // grid.
                typeof(Control).GetMethod("OnKeyDown", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                    .Invoke(view.DataGrid, new object[] { new KeyEventArgs(Keys.Delete) });
                Assert.Single(Measurement.Objects);
                Assert.Single(view.DataGrid.Rows);
                view.Close();
            }
        }

        [Fact]
        public void TableScrollsAndKeepsASelectionMadeOnTheImage()
        {
            using (var host = new HostDriver())
            {
                Lines(host);
                host.Measure("Rectangle", new PointF(100, 300), new PointF(300, 400));
                host.Measure("Circle", new PointF(400, 300), new PointF(500, 300));
                host.ClickMenu("Measured Values");
                var view = Application.OpenForms.OfType<DataView>().Single();
                // DoEvents lets the grid lay out its four rows, so the vertical scroll bar becomes
                // visible.
                Application.DoEvents();
                Assert.True(view.DataGrid.Controls.OfType<VScrollBar>().Single().Visible);

                host.Click(new PointF(200, 100));
                // Ctrl is pressed but not released (up: false), so the second click adds to the
                // selection. Key(Keys.ControlKey) then releases it.
                host.Key(Keys.ControlKey | Keys.Control, up: false);
                host.Click(new PointF(200, 200));
                host.Key(Keys.ControlKey);
                Assert.Equal(2, Measurement.SelectedObjects.Count);
                view.Close();
            }
        }

        [Fact]
        public void ExportCsv()
        {
            using (var host = new HostDriver())
            {
                Lines(host);
                string csv = TempFile("export.csv");
                HostDriver.FileDialog(() => host.ClickMenu("Export .CSV"), csv);
                var lines = File.ReadAllLines(csv);
                Assert.Equal(3, lines.Length);
                // Fields are quoted, with the object type and measurand first and the value and
                // unit last. The 200 pixel line gives "2".
                Assert.StartsWith("\"Line\",\"Length\",", lines[1]);
                Assert.EndsWith(",\"2\",\"Millimeter\"", lines[1]);
            }
        }

        [Fact]
        public void SaveAndLoadObjects()
        {
            using (var host = new HostDriver())
            {
                Lines(host);
                host.Measure("Angle", new PointF(300, 300), new PointF(100, 300), new PointF(100, 450));
                string xml = TempFile("objects.xml");
                var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
                // Saving under de-DE, which writes decimals with a comma, is still expected to
                // produce a file that loads back to 3 and 90 below. The finally block restores the
                // thread culture even if the save throws.
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
                try
                {
                    HostDriver.FileDialog(() => host.ClickMenu("Save Objects"), xml);
                }
                finally
                {
                    System.Threading.Thread.CurrentThread.CurrentCulture = culture;
                }
                Assert.True(File.Exists(xml));
                // Saving into a read-only, zero-length stream must throw some exception.
                Assert.ThrowsAny<Exception>(() => Measurement.SaveObjects(new MemoryStream(new byte[0], false)));

                host.ClickMenu("Delete Objects");
                Assert.Empty(Measurement.Objects);
                // The extra answer "No" is passed to a prompt that follows the file dialog during
                // loading.
                HostDriver.FileDialog(() => host.ClickMenu("Load Objects"), xml, "No");
                Assert.Equal(new[] { typeof(LineObject), typeof(LineObject), typeof(AngularObject) }, Measurement.Objects.Select(o => o.GetType()));
                Assert.Equal(3f, ((LineObject)Measurement.Objects[1]).Length);
                // The angle's rays from (100,300) run to (300,300) and to (100,450), the vectors
                // (200,0) and (0,150), which gives 90 degrees.
                Assert.Equal(90f, ((AngularObject)Measurement.Objects[2]).Angle);
                Assert.NotEqual(Color.Red.ToArgb(), Measurement.Objects[2].Annotation.BorderColor.ToArgb());
            }
        }
    }
}
