/*
 * An open polyline measurand whose Length adds up the distances between consecutive vertices, then
 * divides the sum by Measurement.Dpi and passes it through Measurement.Round.
 */
using System.Drawing;

namespace PluginMeasurement
{
    /// <summary>
    /// Open polyline; its length is the sum of its segments.
    /// </summary>
    public class MultilineObject : VerexListObject, ILengthMeasurand
    {
        public MultilineObject(params PointF[] points)
            : base("Multiline", points)
        {
        }

        public MultilineObject()
            : base("Multiline")
        {
        }

        public float Length
        {
            get
            {
                float length = 0f;
                // Fewer than two vertices give 0; vertices (0,0), (3,4), (3,10) sum to 5 + 6 = 11
                // before the division by Measurement.Dpi.
                for (int i = 0; i < _vertices.Count - 1; i++)
                {
                    length += _vertices[i].Distance(_vertices[i + 1]);
                }
                return Measurement.Round(length / Measurement.Dpi);
            }
        }
    }
}
