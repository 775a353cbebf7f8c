/*
 * Axis-aligned rectangle measurement built from two opposite corners and kept as four vertices,
 * closed by AutoClose. The vertex order is (x0,y0), (x1,y0), (x1,y1), (x0,y1). Width, height and
 * area come from those vertices scaled by Measurement.Dpi. Update drags one corner and moves its
 * two neighbours so the edges stay horizontal and vertical.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Rendering;

namespace PluginMeasurement
{
    public class RectangleObject : VerexListObject,
        IAreaMeasurand, IRectMeasurand
    {
        public RectangleObject(params PointF[] vertices) : base("Rectangle", vertices)
        {
            // The base constructor has already run Create on the raw points. The list is rebuilt
            // from vertices[0] and vertices[1] only, so at least two are needed and any extra
            // points are dropped. Example: (1,1) and (4,3) become (1,1), (4,1), (4,3), (1,3).
            _vertices.Clear();
            List<PointF> newVertices = new List<PointF>();
            newVertices.Add(vertices[0]);
            newVertices.Add(new PointF(vertices[1].X, vertices[0].Y));
            newVertices.Add(new PointF(vertices[1].X, vertices[1].Y));
            newVertices.Add(new PointF(vertices[0].X, vertices[1].Y));
            Create(newVertices);
        }

        public RectangleObject() : base("Rectangle")
        { }

        protected override void Create(List<PointF> vertices)
        {
            base.Create(vertices);
            // Set after base.Create, which resets AutoClose to false, so the edge from the last
            // corner back to the first is always included.
            AutoClose = true;
        }

        /// <summary>
        /// A length: the same whether the second corner lies left or right of the first.
        /// </summary>
        public float Width
        {
            // Uses vertex 0 to vertex 1, the horizontal edge; the example rectangle gives 3 before
            // scaling.
            get { return Measurement.Round(Math.Abs(_vertices[1].X - _vertices[0].X) / Measurement.Dpi); }
        }

        /// <summary>
        /// A length: the same whether the rectangle was dragged upward or downward.
        /// </summary>
        public float Height
        {
            // Uses vertex 1 to vertex 2, the vertical edge; the example rectangle gives 2 before
            // scaling.
            get { return Measurement.Round(Math.Abs(_vertices[2].Y - _vertices[1].Y) / Measurement.Dpi); }
        }

        public float Area
        {
            get
            {
                // Shoelace area of the four corners divided by Dpi squared; the example rectangle
                // gives 6 divided by Dpi squared before rounding.
                return Measurement.Round(GetArea(_vertices));
            }
        }

        private static float GetDeterminant(float x1, float y1, float x2, float y2)
        {
            return x1 * y2 - x2 * y1;
        }

        private static float GetArea(IList<PointF> vertices)
        {
            if (vertices == null || vertices.Count < 3) return 0.0f;
            float area = GetDeterminant(vertices[vertices.Count - 1].X, vertices[vertices.Count - 1].Y, vertices[0].X, vertices[0].Y);

            for (int i = 1; i < vertices.Count; i++)
            {
                area += GetDeterminant(vertices[i - 1].X, vertices[i - 1].Y, vertices[i].X, vertices[i].Y);
            }

            area = area / 2;
            return Math.Abs(area) / (Measurement.Dpi * Measurement.Dpi);
        }

        public override void Update(PointF p, Point pickOffset)
        {
            // Neighbours wrap around the four corners: -1 becomes 3 and 4 becomes 0, so corner 0
            // pairs with 3 and 1, and corner 3 with 2 and 0.
            if (_pickedIndex < 4)
            {
                int before = _pickedIndex - 1;
                if (before < 0)
                    before = 3;

                int after = _pickedIndex + 1;
                if (after > 3)
                    after = 0;

                _vertices[_pickedIndex] = FixLocation(p);
                // Corners 0 and 2 share x with the corner before them and y with the one after;
                // corners 1 and 3 are the reverse. Example: dragging corner 2 of
                // (1,1),(4,1),(4,3),(1,3) to (5,6), if FixLocation keeps that point, gives
                // (1,1),(5,1),(5,6),(1,6). Corner 0 stays where it was.
                switch (_pickedIndex)
                {
                    case 0:
                    case 2:
                        _vertices[before] = new PointF(_vertices[_pickedIndex].X, _vertices[before].Y);
                        _vertices[after] = new PointF(_vertices[after].X, _vertices[_pickedIndex].Y);
                        break;
                    case 1:
                    case 3:
                        _vertices[before] = new PointF(_vertices[before].X, _vertices[_pickedIndex].Y);
                        _vertices[after] = new PointF(_vertices[_pickedIndex].X, _vertices[after].Y);
                        break;
                    default:
                        break;
                }

            }
            // The annotation is refitted and ValueChanged is raised here directly rather than
            // through a base Update call.
            FixAnnotationLocation();
            OnPropertyChanged("ValueChanged");
        }
    }
}
