using System;
using System.Drawing;

namespace PluginMeasurement
{
    /// <summary>
    /// Angle at the middle of three points: the first and last lie on the arms, the middle one is
    /// the vertex.
    /// </summary>
    public class AngularObject : VerexListObject, IAngleMeasurand
    {
        public AngularObject(params PointF[] points)
            : base("Angle", points)
        {
        }

        public AngularObject()
            : base("Angle", new PointF[] { PointF.Empty, PointF.Empty, PointF.Empty })
        {
        }

        public PointF A { get { return _vertices[0]; } }
        public PointF Vertex { get { return _vertices[1]; } }
        public PointF B { get { return _vertices[2]; } }

        /// <summary>
        /// Degrees from arm A to arm B, between 0 and 180; signed (counter-clockwise on screen is
        /// positive) when the configuration allows negative angles.
        /// </summary>
        public float Angle
        {
            get
            {
                double a = Math.Atan2(A.Y - Vertex.Y, A.X - Vertex.X);
                double b = Math.Atan2(B.Y - Vertex.Y, B.X - Vertex.X);
                float angle = (float)((a - b) * RAD_TO_DEG);
                if (angle > 180f) angle -= 360f;
                if (angle <= -180f) angle += 360f;
                return Measurement.Round(Measurement.Config.NegativeAngles ? angle : Math.Abs(angle));
            }
        }
    }
}
