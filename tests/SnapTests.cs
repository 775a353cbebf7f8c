/*
 * Checks that holding Shift while clicking with the Line tool snaps the point to the nearest edge
 * of the generated frame. The Shift key is pressed without release and stays down for both clicks.
 * The first click is far from any edge and is kept, while the second, four pixels inside the left
 * edge at x 200, moves onto it.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PluginMeasurement;
using Xunit;

namespace Tests
{
    public class SnapTests
    {
        /// <summary>
        /// The generated frame has a dark rectangle from (200,140) to (440,340) on a light ground.
        /// </summary>
        [Fact]
        public void ShiftClickSnapsToTheNearestEdge()
        {
            using (var host = new HostDriver())
            {
                host.ClickMenu("Line");
                host.Key(Keys.ShiftKey | Keys.Shift, up: false);
                host.Click(new PointF(60, 420));
                host.Click(new PointF(204, 250));
                // Releasing Shift after both clicks leaves the line with its snapped end.
                host.Key(Keys.ShiftKey);
                var line = (LineObject)Measurement.Objects.Single();
                Assert.Equal(new PointF(60, 420), line.A);
                Assert.InRange(line.B.X, 198.5f, 200.5f);
                Assert.Equal(250, line.B.Y, 0);
            }
        }
    }
}
