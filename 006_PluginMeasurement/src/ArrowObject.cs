/*
 * A two-point arrow measurement with no label: the label is detached and hidden at construction
 * and again after a restore. Rendering draws the shaft from A to B and a triangular head at B. The
 * head's barbs are 32 render pixels long at ±30 degrees around the direction of A as seen from B,
 * so the head keeps the same pixel size at any zoom.
 */
using GraphicsGui;
using Rendering;
using System;
using System.Drawing;

namespace PluginMeasurement
{
    public class ArrowObject : VerexListObject
    {
        public PointF A { get { return _vertices[0]; } set { _vertices[0] = value; } }
        public PointF B { get { return _vertices[1]; } set { _vertices[1] = value; } }

        public ArrowObject(params PointF[] points)
            : base("Arrow", points)
        {
            // The label is taken off its panel and hidden, so the arrow shows no text.
            Annotation.Parent = null;
            Annotation.Visible = false;
        }

        public ArrowObject()
            : base("Arrow", new PointF[] { PointF.Empty, PointF.Empty })
        {
            Annotation.Parent = null;
            Annotation.Visible = false;
        }

        public override void RestoreFromRelativeLocation(Size s)
        {
            base.RestoreFromRelativeLocation(s);
            // The label is hidden again after the base restore, so the arrow stays label-free.
            Annotation.Visible = false;
        }

        public override void RenderOverlay(IRenderer renderer)
        {
            PointF renderA = Measurement.RenderPointFromDataPoint(A);
            PointF renderB = Measurement.RenderPointFromDataPoint(B);

            renderer.LineWidth = LineWidth;
            renderer.Rotation = 0.0f;
            renderer.Scaling = new SizeF(1.0f, 1.0f);

            renderer.Color = CurrentLineColor;
            renderer.DrawLine(renderA, renderB);

            // angle is the direction of A as seen from B. The two barbs open at 30 degrees on
            // either side of it, and with B they form the three corners of the head polygon.
            float dx = renderA.X - renderB.X;
            float angle = VerexListObject.getAngle(renderA.Y - renderB.Y, dx);
            PointF arrowPointBarb3 = new PointF();
            arrowPointBarb3.X = renderB.X + (float)Math.Sin((angle - 30f) * DEG_TO_RAD) * 32f;
            arrowPointBarb3.Y = renderB.Y - (float)Math.Cos((angle - 30f) * DEG_TO_RAD) * 32f;
            PointF arrowPointBarb2 = new PointF();
            arrowPointBarb2.X = renderB.X + (float)Math.Sin((angle + 30f) * DEG_TO_RAD) * 32f;
            arrowPointBarb2.Y = renderB.Y - (float)Math.Cos((angle + 30f) * DEG_TO_RAD) * 32f;
            PointF[] serif = new PointF[] { renderB, arrowPointBarb3, arrowPointBarb2 };
            renderer.DrawPolygon(serif);
        }
    }
}
