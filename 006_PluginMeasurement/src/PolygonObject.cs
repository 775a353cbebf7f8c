/*
 * Closed polygon measurement that reports its area and perimeter from the vertex list. Pixel
 * values are converted to units with Measurement.Dpi and rounded with Measurement.Round.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace PluginMeasurement
{
    public class PolygonObject : VerexListObject,
        IAreaMeasurand,
        IPerimeterMeasurand
    {
        public PolygonObject(params PointF[] vertices) : base("Polygon", vertices)
        { }

        public PolygonObject() : base("Polygon")
        { }


        protected override void Create(List<PointF> vertices)
        {
            base.Create(vertices);
            // Set after base.Create, which resets AutoClose to false, so every rebuild through
            // Create stays closed.
            AutoClose = true;
        }

        public float Area
        {
            get
            {
                return Measurement.Round(GetArea(_vertices));
            }
        }

        public float Perimeter
        {
            get
            {
                // Indexing ptCopy[0] assumes at least one vertex. The first vertex is appended so
                // the loop also measures the closing edge: a triangle yields three distances.
                if (_vertices == null) return 0;
                List<PointF> ptCopy = _vertices.ToList();
                ptCopy.Add(ptCopy[0]);
                float perimeter = 0.0f;
                for (int i = 0; i < ptCopy.Count - 1; i++) // - 1 because we added one above.
                {
                    perimeter += ptCopy[i].Distance(ptCopy[i + 1]);
                }
                return Measurement.Round(perimeter / Measurement.Dpi);
            }
        }

        private static float GetDeterminant(float x1, float y1, float x2, float y2)
        {
            return x1 * y2 - x2 * y1;
        }

        private static float GetArea(IList<PointF> vertices)
        {
            // Shoelace formula: the last-to-first term starts the sum, then each consecutive pair
            // is added. Example: (0,0),(2,0),(2,2),(0,2) give 0+0+4+4 = 8, halved to 4, then
            // divided by Dpi squared. Abs makes clockwise and counter-clockwise vertex orders give
            // the same area.
            if (vertices == null || vertices.Count < 3) return 0.0f;
            float area = GetDeterminant(vertices[vertices.Count - 1].X, vertices[vertices.Count - 1].Y, vertices[0].X, vertices[0].Y);

            for (int i = 1; i < vertices.Count; i++)
            {
                area += GetDeterminant(vertices[i - 1].X, vertices[i - 1].Y, vertices[i].X, vertices[i].Y) ;
            }

            area = area / 2;
            return Math.Abs(area) / (Measurement.Dpi * Measurement.Dpi);
        }

    }
}
