/*
 * A two-point calibration line with no label and an empty text. Length is the plain data-space
 * distance between A and B, without the Dpi conversion or rounding used by the measurements. Each
 * endpoint is drawn as a 20-pixel tick at right angles to the line. The picked endpoint is drawn
 * in EdgeOverColor; when nothing, or the whole object, is picked, both ticks use the line color.
 */
using System.Drawing;
using Rendering;

namespace PluginMeasurement
{
    public class CalibObject : VerexListObject
    {
        public PointF A { get { return _vertices[0]; } set { _vertices[0] = value; } }
        public PointF B { get { return _vertices[1]; } set { _vertices[1] = value; } }

        public CalibObject(params PointF[] points)
            : base("Calib", points)
        {
            Annotation.Parent = null;
            Annotation.Visible = false;
        }

        public CalibObject()
            : base("Calib", new PointF[] { PointF.Empty, PointF.Empty })
        {
            Annotation.Parent = null;
            Annotation.Visible = false;
        }

        /// <summary>
        /// The length is in data units, with no Dpi conversion and no rounding.
        /// </summary>
        public float Length { get { return A.Distance(B); } }

        public override string ToString()
        {
            // An empty string, so no measurement text is produced for this object.
            return string.Empty;
        }

        public override void RenderEdge(IRenderer renderer, PointF p)
        {
            float dx = A.X - B.X;
            // Adding 90 degrees to the direction of A as seen from B gives the perpendicular, so
            // the tick runs 10 render pixels to each side of p, across the line.
            float d1 = (VerexListObject.getAngle(A.Y - B.Y, dx)) + 90;
            PointF _A = Measurement.RenderPointFromDataPoint(A);
            PointF _B = Measurement.RenderPointFromDataPoint(B);
            PointF edge1 = new PointF();
            edge1.X = (p.X + (Sin(d1) * 10));
            edge1.Y = (p.Y - (Cos(d1) * 10));
            PointF edge2 = new PointF();
            edge2.X = (p.X + (Sin(d1) * -10));
            edge2.Y = (p.Y - (Cos(d1) * -10));
            renderer.DrawLine(edge1, edge2);
        }

        public override void DrawEdges(IRenderer renderer)
        {
            // Index 0 highlights A and index 1 highlights B; any other value, such as -1 or
            // MOVE_ALL, draws both ticks in the line color.
            if (_pickedIndex == 0)
            {
                renderer.Color = EdgeOverColor;
                RenderEdge(renderer, Measurement.RenderPointFromDataPoint(A));
                renderer.Color = CurrentLineColor;
                RenderEdge(renderer, Measurement.RenderPointFromDataPoint(B));
            }
            else if (_pickedIndex == 1)
            {
                renderer.Color = CurrentLineColor;
                RenderEdge(renderer, Measurement.RenderPointFromDataPoint(A));
                renderer.Color = EdgeOverColor;
                RenderEdge(renderer, Measurement.RenderPointFromDataPoint(B));
            }
            else
            {
                // nothing is picked
                renderer.Color = CurrentLineColor;
                RenderEdge(renderer, Measurement.RenderPointFromDataPoint(A));
                RenderEdge(renderer, Measurement.RenderPointFromDataPoint(B));
            }
        }
    }
}
