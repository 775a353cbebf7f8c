/*
 * Base for measurement shapes held as an ordered vertex list in data coordinates. Create is where
 * the list is replaced: it clears AutoClose, copies the points and repositions the annotation.
 * Rotations, flips and restores all go through it, so derived overrides that set AutoClose again
 * keep it. checkMouseOver records the hit vertex or whole-shape drag in _pickedIndex, which Update
 * and DrawEdges then read, so it must run first. The annotation is kept at an integer offset from
 * vertex 0. XML stores vertices and annotation as fractions of Measurement.DataSize.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Xml;
using Rendering;

namespace PluginMeasurement
{
    public abstract class VerexListObject : BaseMeasurementObject
    {
        /// <summary>
        /// The live vertex list in data coordinates. Subclasses index it directly, and vertex 0
        /// anchors the annotation offset.
        /// </summary>
        protected List<PointF> _vertices {get;set;}

        /// <summary>
        /// When true, a segment from the last vertex back to the first is drawn and hit-tested.
        /// Create resets it to false, so closed shapes set it after base.Create.
        /// </summary>
        protected bool AutoClose { get; set; }

        public IEnumerable<PointF> Vertices
        {
            get
            {
                // Returns a copy, so callers cannot change the shape through it; the private
                // setter also copies the incoming sequence.
                return _vertices.ToList();
            }
            private set
            {
                _vertices = value.ToList();
            }
        }

        /// <summary>
        /// Holds -1 when nothing is hit, a vertex index after a vertex hit, or MOVE_ALL after a
        /// segment hit. It is written by checkMouseOver.
        /// </summary>
        protected int _pickedIndex = -1;

        /// <summary>
        /// Vertices divided by a size, filled by StoreRelativeLocation or ReadXml and consumed by
        /// RestoreFromRelativeLocation.
        /// </summary>
        protected List<PointF> _relativeVertices;

        protected const float DEG_TO_RAD = (float)Math.PI / 180.0f;
        protected const float RAD_TO_DEG = 180.0f / (float)Math.PI;

        public VerexListObject(string name, params PointF[] vertices) : base(name)
        {
            // Create is virtual, so a derived override runs here, before the derived constructor
            // body.
            Create(vertices.ToList());
        }

        public VerexListObject(string name) : base(name)
        {
            // Starts with three PointF.Empty vertices. Create needs at least one, because
            // UpdateAnnotationLocation reads vertex 0.
            Create(new List<PointF>() { PointF.Empty, PointF.Empty, PointF.Empty });
        }

        protected virtual void Create(List<PointF> vertices)
        {
            // Reset before assigning so each rebuild starts open. UpdateAnnotationLocation comes
            // last because it reads the new vertex 0 with the existing offset.
            AutoClose = false;
            Vertices = vertices;
            UpdateAnnotationLocation();
        }

        public override void StoreRelativeLocation(Size s)
        {
            // Example: vertex (50,20) with size 200x100 becomes (0.25,0.2). The division is done
            // in float, so a zero width or height gives infinity or NaN rather than an exception.
            _relativeVertices = _vertices.Select(v => new PointF(v.X / s.Width, v.Y / s.Height)).ToList();
        }

        public override void RestoreFromRelativeLocation(Size s)
        {
            // Needs _relativeVertices from an earlier StoreRelativeLocation or ReadXml. Example:
            // (0.25,0.2) at size 400x300 becomes (100,60). Going through Create moves the
            // annotation with the new vertex 0.
            Create(_relativeVertices.Select(v => new PointF(v.X * s.Width, v.Y * s.Height)).ToList());
        }

        public override void RotateRight()
        {
            // Each vertex is mapped by the single-point overload and the list is rebuilt through
            // Create; the rotate-left and flip methods below work the same way.
            Create(_vertices.Select(v => RotateRight(v)).ToList());
        }

        public override void RotateLeft()
        {
            Create(_vertices.Select(v => RotateLeft(v)).ToList());
        }

        public override void FlipVertical()
        {
            Create(_vertices.Select(v => FlipVertical(v)).ToList());
        }

        public override void FlipHorizontal()
        {
            Create(_vertices.Select(v => FlipHorizontal(v)).ToList());
        }

        public override System.Xml.Schema.XmlSchema GetSchema()
        {
            return null;
        }

        public override void WriteXml(XmlWriter writer)
        {
            // Elements are written in a fixed order that ReadXml consumes by position, so a new
            // field must go in at the same place in both methods. Colors are written as ARGB
            // integers and numbers through XmlConvert.
            writer.WriteElementString("Identifier", Name);
            writer.WriteElementString("LineColor", LineColor.ToArgb().ToString());
            writer.WriteElementString("EdgeColor", EdgeColor.ToArgb().ToString());
            writer.WriteElementString("LineWidth", XmlConvert.ToString(LineWidth));
            writer.WriteElementString("BorderColor", AnnotationBorder.ToArgb().ToString());
            writer.WriteElementString("BackColor", Annotation.BackColor.ToArgb().ToString());
            writer.WriteElementString("Color", Annotation.Color.ToArgb().ToString());
            writer.WriteElementString("FontName", Annotation.Font.Name.ToString());
            writer.WriteElementString("FontSize", XmlConvert.ToString(Annotation.Font.Size));
            // The annotation position is stored as a fraction of Measurement.DataSize and written
            // as x/y.
            PointF annoPoint = new PointF((float)Annotation.Location.X / (float)Measurement.DataSize.Width, (float)Annotation.Location.Y / (float)Measurement.DataSize.Height);
            writer.WriteElementString("Annotation", XmlConvert.ToString(annoPoint.X) + "/" + XmlConvert.ToString(annoPoint.Y));
            // Refreshes _relativeVertices from the current vertices, replacing whatever an earlier
            // StoreRelativeLocation left there.
            StoreRelativeLocation(Measurement.DataSize);

            foreach (var v in _relativeVertices)
            {
                writer.WriteElementString("Point", XmlConvert.ToString(v.X) + "/" + XmlConvert.ToString(v.Y));
            }
        }

        public override void ReadXml(XmlReader reader)
        {
            // Elements are read purely in the order WriteXml wrote them; their names are not
            // checked.
            Name = reader.ReadElementString();
            LineColor = Color.FromArgb(Convert.ToInt32(reader.ReadElementString()));
            EdgeColor = Color.FromArgb(Convert.ToInt32(reader.ReadElementString()));
            LineWidth = XmlConvert.ToSingle(reader.ReadElementString());
            // The stored border color is assigned to both the annotation and AnnotationBorder.
            Annotation.BorderColor = AnnotationBorder = Color.FromArgb(Convert.ToInt32(reader.ReadElementString()));
            Annotation.BackColor = Color.FromArgb(Convert.ToInt32(reader.ReadElementString()));
            Annotation.Color = Color.FromArgb(Convert.ToInt32(reader.ReadElementString()));
            string fontName = reader.ReadElementString();
            float fontSize = XmlConvert.ToSingle(reader.ReadElementString());
            Annotation.Font = new Font(fontName, fontSize);
            _relativeVertices = new List<PointF>();
            PointF annoPoint = BaseMeasurementObject.PointFFromString(reader.ReadElementString());
            // Every remaining start element is taken as a vertex until the parent's end tag, so
            // the vertex count comes from the file.
            while (reader.IsStartElement())
            {
                _relativeVertices.Add(BaseMeasurementObject.PointFFromString(reader.ReadElementString()));
            }
            // Restore runs before the annotation is placed, because the Create call inside it
            // moves the annotation. The saved location is set afterwards and the offset recomputed
            // from vertex 0, so the saved position is kept.
            RestoreFromRelativeLocation(Measurement.DataSize);
            Annotation.Location = new Point((int)(annoPoint.X * Measurement.DataSize.Width), (int)(annoPoint.Y * Measurement.DataSize.Height));
            UpdateRelativeAnnotationLocation();
        }

        public override bool checkMouseOver(float x, float y, bool linePick)
        {
            // x and y are mouse coordinates. Vertices are tested first, in list order, so the
            // earliest vertex within reach wins and a vertex hit takes priority over a segment
            // hit.
            int c = 0;
            // An 8x8 square around the cursor is compared with an 8x8 square around each vertex.
            // They meet when the points are at most 8 apart on each axis, as with cursor (100,100)
            // and vertex (105,97).
            var p = new RectangleF(x - 4.0f, y - 4.0f, 8.0f, 8.0f);
            foreach (var v in _vertices)
            {
                var w = Measurement.MousePointFromDataPoint.Invoke(v);
                var q = new RectangleF(w.X - 4.0f, w.Y - 4.0f, 8.0f, 8.0f);
                if (RectangleF.Intersect(p, q) != RectangleF.Empty)
                {
                    _pickedIndex = c;
                    return true;
                }
                c++;
            }

            if (linePick)
            {
                // Segments come from GetLinePoints, so the closing segment is included when
                // AutoClose is set.
                var pts = GetLinePoints();
                var p0 = new PointF(x, y);
                for (int i = 0; i < pts.Count - 1; i++)
                {
                    var p1 = Measurement.MousePointFromDataPoint.Invoke(pts[i]);
                    var p2 = Measurement.MousePointFromDataPoint.Invoke(pts[i + 1]);
                    if (PointOnLine(p1, p2, x, y))
                    {
                        _pickedIndex = MOVE_ALL;
                        p0 = Measurement.DataPointFromWindowPoint.Invoke(new PointF(x, y));
                        // Offset is the cursor in data coordinates minus vertex 0, recorded for a
                        // whole-shape drag.
                        Offset = new PointF(p0.X - _vertices[0].X, p0.Y - _vertices[0].Y);
                        return true;
                    }
                }
            }

            // A miss clears both the pick and the offset.
            _pickedIndex = -1;
            Offset = Point.Empty;

            return false;
        }

        public virtual List<PointF> GetLinePoints()
        {
            // n vertices give n+1 points and n segments when AutoClose is set; a four-vertex
            // square gives five points.
            var pts = _vertices.ToList();

            if (AutoClose)
            {
                pts.Add(_vertices[0]);
            }
            return pts;
        }
 
        public override void FixAnnotationLocation()
        {
            base.FixAnnotationLocation();
            // Recomputing the offset after the base adjusts the annotation keeps the stored offset
            // in step with where the annotation ended up.
            UpdateRelativeAnnotationLocation();
        }

        public void UpdateRelativeAnnotationLocation()
        {
            // Annotation.Location is converted from window to data coordinates and stored as an
            // integer offset from vertex 0. Example: an annotation at data (130.7,80) with vertex
            // 0 at (100,50) gives (30,30).
            var pc = Measurement.DataPointFromWindowPoint.Invoke((PointF)Annotation.Location);
            _relativeAnnotationLocation = new Point((int)(pc.X - _vertices[0].X), (int)(pc.Y - _vertices[0].Y));
        }

        public override void UpdateAnnotationLocation()
        {
            // The inverse of UpdateRelativeAnnotationLocation: vertex 0 plus the offset, converted
            // to mouse coordinates and rounded. This makes the annotation follow vertex 0 when the
            // shape moves or is rebuilt.
            var p1 = new PointF(_relativeAnnotationLocation.X + _vertices[0].X, _relativeAnnotationLocation.Y + _vertices[0].Y);
            var p2 = Measurement.MousePointFromDataPoint.Invoke(p1);
            Annotation.Location = p2.Round();
            FixAnnotationLocation();
        }

        public override void Move(float dx, float dy)
        {
            // Every vertex shifts by the same amount before the base move. The annotation is then
            // repositioned from the moved vertex 0.
            for (int i = 0; i < _vertices.Count; i++)
            {
                _vertices[i] = new PointF(_vertices[i].X + dx, _vertices[i].Y + dy);
            }
            base.Move(dx, dy);
            UpdateAnnotationLocation();
        }

        public override void Update(PointF p, Point pickOffset)
        {
            // Only a vertex index moves a vertex; -1 and any other index outside the list leave
            // the vertices unchanged.
            if (_pickedIndex >= 0 && _pickedIndex < _vertices.Count)
            {
                _vertices[_pickedIndex] = FixLocation(p);
            }
            // The offset is taken from the annotation's current position, so dragging vertex 0
            // leaves the annotation where it is instead of carrying it along.
            UpdateRelativeAnnotationLocation();
            base.Update(p, pickOffset);
        }

        public override void DrawEdges(IRenderer renderer)
        {
            int c = 0;
            foreach (var v in _vertices)
            {
                var p = Measurement.RenderPointFromDataPoint.Invoke(v);
                // EdgeOverColor marks the picked vertex only while this object is
                // Measurement.PickedObject; every other vertex gets EdgeColor.
                if (Measurement.PickedObject == this)
                {
                    if (_pickedIndex == c)
                    {
                        renderer.Color = EdgeOverColor;
                        RenderEdge(renderer, p);
                    }
                    else
                    {
                        renderer.Color = EdgeColor;
                        RenderEdge(renderer, p);
                    }
                }
                else
                {
                    renderer.Color = EdgeColor;
                    RenderEdge(renderer, p);
                }
                c++;
            }
        }

        public override void RenderOverlay(IRenderer renderer)
        {
            renderer.LineWidth = LineWidth;
            // Rotation and scaling are set to neutral so earlier renderer settings do not skew the
            // segments.
            renderer.Rotation = 0;
            renderer.Scaling = new SizeF(1.0f, 1.0f);
            renderer.Color = CurrentLineColor;
            // Draws n-1 segments between consecutive vertices; the closing segment is added below
            // only when AutoClose is set.
            for (int i = 0; i < _vertices.Count - 1; i++)
            {
                PointF p1 = Measurement.RenderPointFromDataPoint.Invoke(_vertices[i]);
                PointF p2 = Measurement.RenderPointFromDataPoint.Invoke(_vertices[i + 1]);
                renderer.DrawLine(p1, p2);
            }

            if (AutoClose)
            {
                PointF p1 = Measurement.RenderPointFromDataPoint.Invoke(_vertices[_vertices.Count - 1]);
                PointF p2 = Measurement.RenderPointFromDataPoint.Invoke(_vertices[0]);
                renderer.DrawLine(p1, p2);
            }

            // Vertex markers are drawn after the segments so they appear on top.
            DrawEdges(renderer);
        }


        protected static float getAngle(float dy, float dx) //as result in respect chart circle
        {
            // Atan2 gives -180 to 180 degrees; adding 450 and taking the remainder gives 0 to
            // under 360, turned by 90. Examples for (dx,dy): (1,0) gives 90, (0,1) gives 180,
            // (-1,0) gives 270 and (0,-1) gives 0.
            return (((float)Math.Atan2(dy, dx)) * RAD_TO_DEG + 450f) % 360.0f;
        }

        protected static float getAngle(PointF A, PointF B)
        {
            float xDiff = B.X - A.X;
            // The angle of the direction from A to B, by the rule above.
            return getAngle(B.Y - A.Y, xDiff);
        }

        protected static float getDistance(PointF A, PointF B)
        {
            float xDiff = B.X - A.X;
            float yDiff = B.Y - A.Y;
            return (float)Math.Sqrt(xDiff * xDiff + yDiff * yDiff);
        }

        protected static float Cos(float x)
        {
            // Cos and Sin take degrees, converted with DEG_TO_RAD.
            return (float)Math.Cos(DEG_TO_RAD * x);
        }

        protected static float Sin(float x)
        {
            return (float)Math.Sin(DEG_TO_RAD * x);
        }
              
        /// <summary>
        /// http://stackoverflow.com/a/24468019/3165108
        /// </summary>
        protected static bool linesIntersect(float ax, float ay, float bx, float by, float cx, float cy, float dx, float dy, ref PointF p)
        {
            // Tests segment AB against segment CD. numerator2 is the cross product of the two
            // directions. uA and uB are the fractions along AB and CD at which the lines cross.
            float denominator = ((ay - cy) * (dx - cx)) - ((ax - cx) * (dy - cy));
            float numerator1 = ((ay - cy) * (bx - ax)) - ((ax - cx) * (by - ay));
            float numerator2 = ((bx - ax) * (dy - cy)) - ((by - ay) * (dx - cx));

            // Parallel or zero-length segments give zero here; p is left unchanged and false is
            // returned.
            if (numerator2 == 0) return false;

            float uA = denominator / numerator2;
            float uB = numerator1 / numerator2;
            // p receives the crossing point of the infinite lines even when the result below is
            // false.
            p.X = ax + uA * (bx - ax);
            p.Y = ay + uA * (by - ay);

            // Strict bounds exclude crossings at an endpoint. Example: A(0,0), B(2,2), C(0,2),
            // D(2,0) give numerator2 -8, uA = uB = 0.5 and p = (1,1), so the result is true.
            return uA > 0 && uA < 1 && uB > 0 && uB < 1;
        }
    }
}
