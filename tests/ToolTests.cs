/*
 * Uses each measurement tool through the host and checks the finished object's values in units of
 * 100 pixels. Measure finishes a tool by its clicks alone, while MeasureMultiPoint also needs a
 * right click at the last point. Each helper call opens and closes its own host and returns the
 * single object in Measurement.Objects. Each example below is traced from pixel distances.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PluginMeasurement;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each measurement tool used from the host as a user does: its button, then clicks on the
    /// live view. Positions are image pixels; the configuration's 100 dots per unit give units.
    /// </summary>
    public class ToolTests
    {
        /// <summary>
        /// The object must be the only one and must be selected as soon as the last click completes
        /// it.
        /// </summary>
        static T Measure<T>(string button, params PointF[] clicks) where T : BaseMeasurementObject
        {
            using (var host = new HostDriver())
            {
                host.Measure(button, clicks);
                var obj = Assert.IsType<T>(Measurement.Objects.Single());
                Assert.Contains(obj, Measurement.SelectedObjects);
                return obj;
            }
        }

        /// <summary>
        /// Until the right click nothing is in Objects, because the shape is still open.
        /// </summary>
        static T MeasureMultiPoint<T>(string button, params PointF[] clicks) where T : BaseMeasurementObject
        {
            using (var host = new HostDriver())
            {
                host.Measure(button, clicks);
                Assert.Empty(Measurement.Objects);
                host.Click(clicks.Last(), MouseButtons.Right);
                return Assert.IsType<T>(Measurement.Objects.Single());
            }
        }

        [Fact]
        public void MultilineEndsWithRightButton()
        {
            // The line runs 100 plus 100 pixels, so its length is 2 units.
            var obj = MeasureMultiPoint<MultilineObject>("Multiline", new PointF(50, 50), new PointF(150, 50), new PointF(150, 150));
            Assert.Equal(2f, obj.Length);
        }

        [Fact]
        public void PolygonClosesNearFirstPointOrWithRightButton()
        {
            // The fourth click lands within a few pixels of the first and closes the triangle, so
            // it adds no vertex. Its legs are 2 units, so the area is 2 and the perimeter is 2
            // plus 2 plus 2.83.
            var closed = Measure<PolygonObject>("Polygon", new PointF(100, 100), new PointF(300, 100), new PointF(300, 300), new PointF(102, 101));
            Assert.Equal(3, closed.Vertices.Count());
            Assert.Equal(2f, closed.Area);
            Assert.Equal(6.83f, closed.Perimeter);
            Assert.Contains("Area: 2 Millimeter²", closed.ToString());
            // A right click ends the shape as a 2 by 2 square, with area 4 and perimeter 8.
            var ended = MeasureMultiPoint<PolygonObject>("Polygon", new PointF(100, 100), new PointF(300, 100), new PointF(300, 300), new PointF(100, 300));
            Assert.Equal(4f, ended.Area);
            Assert.Equal(8f, ended.Perimeter);
        }

        [Fact]
        public void RectangleFromTwoCorners()
        {
            var obj = Measure<RectangleObject>("Rectangle", new PointF(100, 100), new PointF(400, 300));
            // Corners 300 by 200 pixels apart give 3 by 2 units and an area of 6.
            Assert.Equal(new[] { 6f, 3f, 2f }, new[] { obj.Area, obj.Width, obj.Height });
        }

        [Fact]
        public void LinePointDistance()
        {
            var obj = Measure<LinePointDistanceObject>("Line-Point", new PointF(100, 100), new PointF(100, 350));
            // The two clicks are 250 pixels apart vertically, which is 2.5 units.
            Assert.Equal(2.5f, obj.Length);
        }

        [Fact]
        public void CircleByDiameterAndByThreePoints()
        {
            // A 200-pixel diameter is 2 units, and the perimeter is 2π, about 6.28.
            var circle = Measure<CircleObject>("Circle", new PointF(100, 200), new PointF(300, 200));
            Assert.Equal(new[] { 2f, 6.28f }, new[] { circle.Diameter, circle.Perimeter });
            // The three points lie on a circle with centre (200,200) and radius 100 pixels, so its
            // area is π times 1 squared.
            var circle3 = Measure<Circle3PointObject>("3-Point-Circle", new PointF(100, 200), new PointF(200, 100), new PointF(300, 200));
            Assert.Equal(new[] { 2f, 3.14f }, new[] { circle3.Diameter, circle3.Area });
        }

        [Fact]
        public void AngleAtMiddlePoint()
        {
            // The middle click is the vertex, with one arm running right and one running down.
            var obj = Measure<AngularObject>("Angle", new PointF(300, 100), new PointF(100, 100), new PointF(100, 300));
            Assert.Equal(90f, obj.Angle);
            // The text ends with a space after the degree sign.
            Assert.Equal("Angle: 90° ", obj.ToString());
        }

        [Fact]
        public void ArcThroughThreePoints()
        {
            // The same three points make a half circle of radius 1, so its length is π.
            var obj = Measure<Arc3PointObject>("3-Point-Arc", new PointF(100, 200), new PointF(200, 100), new PointF(300, 200));
            Assert.Equal(new[] { 180f, 3.14f, 1f }, new[] { obj.Angle, obj.Length, obj.Radius });
        }

        [Fact]
        public void DrawnBackwardsOrWithARepeatedPoint()
        {
            // The middle point lies below the chord this time; the centre is (300,240) with radius
            // 0.8, so the half arc is 0.8π, about 2.51.
            var arc = Measure<Arc3PointObject>("3-Point-Arc", new PointF(220, 240), new PointF(300, 320), new PointF(380, 240));
            Assert.Equal(new[] { 180f, 2.51f }, new[] { arc.Angle, arc.Length });
            // The first and last points are the same, so there is no circle and the diameter is 0.
            var circle3 = Measure<Circle3PointObject>("3-Point-Circle", new PointF(100, 100), new PointF(200, 150), new PointF(100, 100));
            Assert.Equal(0f, circle3.Diameter);
            // The corners are given bottom-right first and still give a positive 200 by 150
            // pixels.
            var rectangle = Measure<RectangleObject>("Rectangle", new PointF(400, 300), new PointF(200, 150));
            Assert.Equal(new[] { 2f, 1.5f }, new[] { rectangle.Width, rectangle.Height });
            Assert.Contains("Width: 2 Millimeter Height: 1.5 Millimeter", rectangle.ToString());
        }

        [Fact]
        public void AnnotationTextIsTypedIntoItsBox()
        {
            using (var host = new HostDriver())
            {
                host.ClickMenu("Annotation");
                host.Click(new PointF(100, 100));
                var obj = Assert.IsType<AnnotationObject>(Measurement.Objects.Single());
                // The click adds a text box to the live view, holding a prompt as its text.
                var box = host.LiveView.Controls.OfType<TextBox>().Single();
                Assert.Equal("Please enter the annotation text. E.g., scale 1:1.", box.Text);
                box.Text = "Scale 1:1";
                // Typing into the box updates the annotation's text at once.
                Assert.Equal("Scale 1:1", obj.Annotation.Text);
            }
        }

        [Fact]
        public void ArrowAndHardness()
        {
            var arrow = Measure<ArrowObject>("Arrow", new PointF(100, 100), new PointF(200, 200));
            Assert.Equal(new PointF(200, 200), arrow.B);
            // One click is enough to finish the hardness object.
            var hardness = Measure<HardnessObject>("Hardness", new PointF(200, 200));
            Assert.Equal(new[] { 0.64f, 0.64f }, new[] { hardness.X, hardness.Y });
        }
    }
}
