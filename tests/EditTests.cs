/*
 * Edits measured lines through the host's mouse and keyboard: selecting by click, Ctrl-click and
 * rubber-band drag, moving whole objects and single vertices, erasing, deleting, and undo and
 * redo. The Line helper measures through the host and returns the newest entry of the static
 * Measurement.Objects, so later assertions can check that exact object.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PluginMeasurement;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Selecting, moving, erasing, deleting and undoing measured objects from the host.
    /// </summary>
    public class EditTests
    {
        static LineObject Line(HostDriver host, PointF a, PointF b)
        {
            host.Measure("Line", a, b);
            // Depends on a new measurement being appended at the end of Measurement.Objects.
            return (LineObject)Measurement.Objects.Last();
        }

        [Fact]
        public void SelectMoveAndDragVertex()
        {
            using (var host = new HostDriver())
            {
                var first = Line(host, new PointF(100, 100), new PointF(300, 100));
                var second = Line(host, new PointF(100, 300), new PointF(300, 300));

                host.Click(new PointF(200, 100));
                Assert.Equal(new[] { first }, Measurement.SelectedObjects);

                host.Key(Keys.ControlKey | Keys.Control, up: false);
                host.Click(new PointF(200, 300));
                host.Key(Keys.ControlKey);
                Assert.Equal(2, Measurement.SelectedObjects.Count);

                // A click on empty image clears the selection. The drag rectangle from (50,50) to
                // (350,150) then encloses only the first line.
                host.Click(new PointF(500, 450));
                Assert.Empty(Measurement.SelectedObjects);
                host.Drag(new PointF(50, 50), new PointF(350, 150));
                Assert.Equal(new[] { first }, Measurement.SelectedObjects);

                // Dragging the middle of the selected line moves both ends by (20,30): (100,100)
                // becomes (120,130) and (300,100) becomes (320,130).
                host.Drag(new PointF(200, 100), new PointF(220, 130));
                Assert.Equal(new PointF(120, 130), first.A);
                Assert.Equal(new PointF(320, 130), first.B);

                // Dragging an end point moves only that vertex. A stays at (100,300).
                host.Drag(new PointF(300, 300), new PointF(300, 400));
                Assert.InRange(second.B.Y, 399, 401); // whole window pixels, half a pixel off centre
                Assert.Equal(300, second.B.X);
                Assert.Equal(new PointF(100, 300), second.A);

                // Assigning null leaves an empty selection rather than a null collection.
                Measurement.SelectedObjects = null;
                Assert.Empty(Measurement.SelectedObjects);
            }
        }

        [Fact]
        public void EraserDeleteAndClearAll()
        {
            using (var host = new HostDriver())
            {
                var first = Line(host, new PointF(100, 100), new PointF(300, 100));
                Line(host, new PointF(100, 200), new PointF(300, 200));
                Line(host, new PointF(100, 300), new PointF(300, 300));
                Line(host, new PointF(100, 400), new PointF(300, 400));

                host.ClickMenu("Eraser");
                var second = Measurement.Objects[1];
                // In eraser mode, hovering over the second line and repainting must not change the
                // colour set on it. Only a click erases, and here it erases the first line.
                second.LineColor = Color.Blue;
                host.Move(new PointF(200, 200));
                host.LiveView.Refresh();
                Assert.Equal(Color.Blue, second.LineColor);
                host.Click(new PointF(200, 100));
                Assert.DoesNotContain(first, Measurement.Objects);
                Assert.Equal(3, Measurement.Objects.Count);

                host.ClickMenu("Select");
                host.Click(new PointF(200, 200));
                // Delete and Back both remove the selected object.
                host.Key(Keys.Delete);
                Assert.Equal(2, Measurement.Objects.Count);
                host.Click(new PointF(200, 300));
                host.Key(Keys.Back);
                Assert.Single(Measurement.Objects);

                // Delete Objects clears every remaining object at once.
                host.ClickMenu("Delete Objects");
                Assert.Empty(Measurement.Objects);
            }
        }

        [Fact]
        public void UndoAndRedoByButtonsAndKeys()
        {
            using (var host = new HostDriver())
            {
                var undo = host.Find<Control>("Undo");
                // With no history, Undo starts disabled and becomes enabled after the first
                // measurement.
                Assert.False(undo.Enabled);
                Line(host, new PointF(100, 100), new PointF(300, 100));
                Line(host, new PointF(100, 200), new PointF(300, 200));
                Assert.True(undo.Enabled);

                host.ClickMenu("Undo");
                Assert.Single(Measurement.Objects);
                // Ctrl+Z works like the Undo button and Ctrl+Y like Redo. The redone line keeps
                // its coordinates, which are compared after rounding.
                host.Key(Keys.Z | Keys.Control);
                Assert.Empty(Measurement.Objects);
                host.ClickMenu("Redo");
                Assert.Single(Measurement.Objects);
                host.Key(Keys.Y | Keys.Control);
                Assert.Equal(2, Measurement.Objects.Count);
                Assert.Equal(new Point(100, 200), Point.Round(((LineObject)Measurement.Objects[1]).A));
            }
        }
    }
}
