/*
 * Holds a segment from (x1, y1) to (x2, y2) and finds the point on it nearest a given point, and
 * the distance to that point.
 */
using System.Drawing;
using System.Runtime.InteropServices;

namespace PluginMeasurement
{
    [StructLayout(LayoutKind.Sequential)]
    public struct Line
    {
        public float x1;
        public float y1;
        public float x2;
        public float y2;

        public PointF linePointIntersection(float x, float y)
        {
            float m = x - x1;
            float n = y - y1;
            float o = x2 - x1;
            float p = y2 - y1;
            float em = m * o + n * p;
            float en = o * o + p * p;
            float pn = -1.0f;
            // pn is the point's projection on the segment as a fraction of its length, clamped to
            // the ends. For segment (0,0)-(10,0), point (4,3) gives pn 0.4 and returns (4,0). A
            // zero-length segment keeps -1 and returns (x1, y1).
            if (en != 0.0f) { pn = em / en; }
            float xx, yy;
            if (pn < 0) { xx = x1; yy = y1; }
            else if (pn > 1.0) { xx = x2; yy = y2; }
            else { xx = x1 + pn * o; yy = y1 + pn * p; }
            return new PointF(xx, yy);
        }
        public float distance(PointF p)
        {
            return global::PluginMeasurement.Extensions.Distance(this.linePointIntersection(p.X, p.Y), p);
        }
    }
}
