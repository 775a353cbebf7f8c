using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Xml.Schema;
using System.Xml.Serialization;
using GraphicsGui;
using Rendering;
using Util;

namespace PluginMeasurement
{
	/// <summary>
	/// Measurement object abstract base class
	/// </summary>
	public abstract class BaseMeasurementObject : IMeasurementObject, INotifyPropertyChanged, IXmlSerializable
	{
		/// <summary>
		/// Annotations added as sublayer
		/// </summary>
		protected static MyPanel _annotationPanel;
		
		/// <summary>
		/// All implemented interfaces that are inherited from IMeasurand
		/// </summary>
		public static IEnumerable<Type> MeasurandTypes;

		static BaseMeasurementObject()
		{
			var measurandType = typeof(IMeasurand);
			// Only assemblies already loaded at this point are scanned. The LINQ query is not
			// materialised, so it runs again on every enumeration.
			MeasurandTypes = AppDomain.CurrentDomain.GetAssemblies()
				.SelectMany(s => s.GetTypes())
				.Where(p => p.IsInterface && measurandType != p && measurandType.IsAssignableFrom(p));
		}

		/// <summary>
		/// ID counter
		/// </summary>		
		private static int _idCnt;

		/// <summary>
		/// Gets the ID
		/// </summary>
		/// <returns></returns>
		private static int GetID() => _idCnt++;

		/// <summary>
		/// The ID
		/// </summary>
		public int ID { get; private set; }

		/// <summary>
		/// Move state ID
		/// </summary>
		protected const int MOVE_ALL = 999;

		/// <summary>
		/// If repainting would overwrite data
		/// </summary>
		public bool NonDestructive { get; set; }

		/// <summary>
		/// Shape offset relative to the datapoint
		/// </summary>
		public PointF Offset { get; set; }

		/// <summary>
		/// Relative annotation location, for adjusting when source data size changes
		/// </summary>
		protected Point _relativeAnnotationLocation = Point.Empty;

		/// <summary>
		/// Color of the annotation border
		/// </summary>
		public Color AnnotationBorder { get; set; }

		/// <summary>
		/// Annotation object
		/// </summary>
		public MyGadget Annotation { get; protected set; }

		/// <summary>
		/// Annotation point on the datasource not the screen
		/// </summary>
		public Point AnnotationDataPoint { get; private set; }

		/// <summary>
		/// Normal line width
		/// </summary>
		public float LineWidth { get; set; }

		/// <summary>
		/// Normal line color
		/// </summary>
		public Color LineColor { get; set; }

		/// <summary>
		/// Normal edge color
		/// </summary>
		public Color EdgeColor { get; set; }

		/// <summary>
		/// Edge color when mouse over edge
		/// </summary>
		public Color EdgeOverColor { get; set; }

		/// <summary>
		/// Edge size
		/// </summary>
		public float EdgeSize { get; set; }

		/// <summary>
		/// Constructor with a measurement name
		/// </summary>
		public BaseMeasurementObject(string name)
		{
			Create(name);
			// Only the named constructor raises a change notification. The parameterless one stays
			// silent.
			OnPropertyChanged(@"ValueChanged");
		}

		/// <summary>
		/// Default constructor required by XML serializer
		/// </summary>
		public BaseMeasurementObject()
		{
			Create(String.Empty);
		}

		/// <summary>
		/// Set the measurment name. Notify the parents (eg table) that a value as changed
		/// </summary>
		private string _name;
		public string Name
		{
			get => _name;
			set
			{
				_name = value;
				OnPropertyChanged(@"ValueChanged");
			}
		}

		/// <summary>
		/// Handle common creation functions
		/// </summary>
		/// <param name="name"></param>
		private void Create(string name)
		{
			// IDs start at 0 and increase by one for every instance created in the process,
			// including instances made by the serializer.
			ID = GetID();
			Name = name;
			
			ResetColor();
			// Colours must be set before the annotation is created, because the label reads the
			// current appearance.
			CreateAnnotation();
		}

		/// <summary>
		/// Set the line color from the configuration file
		/// </summary>
		public void ResetColor()
		{
			LineColor = Measurement.Appearance.LineColor;
			EdgeColor = Measurement.Appearance.EdgeColor;
			EdgeOverColor = Measurement.Appearance.EdgeOverColor;
			EdgeSize = Measurement.Appearance.EdgeSize;
			LineWidth = Measurement.Appearance.LineWidth;
		}

		/// <summary>
		/// Panel to hold annotations
		/// </summary>
		protected static MyPanel AnnotationPanel
		{
			get
			{
				if (_annotationPanel == null)
				{
					// One panel is created on first use and shared by every measurement object as
					// their annotation layer.
					_annotationPanel = new MyPanel();
					_annotationPanel.Location = new Point(0, 0);
					_annotationPanel.Size = new Size(2500, 2500);
					_annotationPanel.Name = @"MeasurementLayer";
					_annotationPanel.Layer = 1000;
				}
				return _annotationPanel;
			}
		}

		/// <summary>
		/// Virtual function to create an annotation provided by derived class
		/// </summary>
		protected virtual void CreateAnnotation()
		{
			var label = new MyLabel(ToString());
			label.Padding = new System.Windows.Forms.Padding(5);
			label.Font = Measurement.Appearance.AnnotationFont;
			label.BackColor = Measurement.Appearance.AnnotationBackColor;
			label.Color = Measurement.Appearance.AnnotationTextColor;
			label.BorderEnabled = Measurement.Appearance.AnnotationBorderEnabled;
			AnnotationBorder = Measurement.Appearance.AnnotationBorderColor;
			label.BorderColor = Measurement.Appearance.AnnotationBorderColor;
			label.AutoSize = true;
			label.TextAlign = System.Drawing.ContentAlignment.TopLeft;
			label.Alpha = 1.0f;
			label.Dragable = true;
			label.DataSource = this;
			label.Parent = AnnotationPanel;
			// The label stays hidden until a derived class positions and shows it.
			label.Visible = false;
			label.MouseDoubleClick += (s, e) =>
			{
				AnnotationDoubleClick?.Invoke(Annotation, EventArgs.Empty);
			};
			// Clamping runs on every move during a drag and again when the move ends.
			label.Move += (s, e) => FixAnnotationLocation();
			label.Moved += Annotation_LocationChanged;
			label.MouseUp += label_MouseUp;
			Annotation = label;
		}

		/// <summary>
		/// Backup update when label moved
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected virtual void Annotation_LocationChanged(object sender, EventArgs e)
		{
			FixAnnotationLocation();
		}

		/// <summary>
		/// When the Text has to be updated
		/// </summary>
		private volatile bool _updateText = true;

		/// <summary>
		/// Should not be called
		/// </summary>
		/// <param name="reader">the XML data</param>
		public virtual void ReadXml(System.Xml.XmlReader reader)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Should not be called
		/// </summary>
		/// <param name="writer">the XML data</param>
		public virtual void WriteXml(System.Xml.XmlWriter writer)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Should not be called
		/// </summary>
		public virtual XmlSchema GetSchema()
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Render the edge representation (starting and ending points)
		/// </summary>
		/// <param name="renderer">Renderer to use</param>
		/// <param name="p">where to render in window coordinates</param>
		public virtual void RenderEdge(IRenderer renderer, PointF p)
		{
			// Draws a 10 by 10 circle centred on p.
			renderer.DrawOval(p.X - 5, p.Y - 5, 10, 10);
		}

		/// <summary>
		/// Store the relative location from the edge for adjusting during a resize
		/// </summary>
		/// <param name="s">The current client size</param>
		public virtual void StoreRelativeLocation(Size s)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Restore the location from the relative location
		/// </summary>
		/// <param name="s"></param>
		public virtual void RestoreFromRelativeLocation(Size s)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Rotate the view right
		/// </summary>
		public virtual void RotateRight()
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Rotate the view -90
		/// </summary>
		public virtual void RotateLeft()
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Flip the view Vertically
		/// </summary>
		public virtual void FlipVertical()
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Flip the view horizontally
		/// </summary>
		public virtual void FlipHorizontal()
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Check if the mouse position is over an area of the object
		/// </summary>
		/// <param name="x">X position in window coordinates</param>
		/// <param name="y">Y position in window coordinates</param>
		/// <param name="linePick">Measurable measurements should raise their line highlight path</param>
		/// <returns></returns>
		public virtual bool checkMouseOver(float x, float y, bool linePick)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Update the location of the edge
		/// </summary>
		/// <param name="p">The data point location</param>
		/// <param name="pickOffset">The offset from the measurement location</param>
		public virtual void Update(PointF p, Point pickOffset)
		{
			OnPropertyChanged(@"ValueChanged");
		}

		/// <summary>
		/// Move the measurement a direction in dx, dy
		/// </summary>
		/// <param name="dx">X Distance</param>
		/// <param name="dy">Y distance</param>
		public virtual void Move(float dx, float dy)
		{
			OnPropertyChanged(@"ValueChanged");
		}

		/// <summary>
		/// All implemented interfaces (=measurements) that are inherited from IMeasurand
		/// </summary>
		public List<Type> ImplementedMeasurandTypes
		{
			get
			{
				if (_ImplementedMeasurandTypes == null)
				{
					// Cached per instance, because the runtime type of an object never changes.
					_ImplementedMeasurandTypes = MeasurandTypes.Where(t => t.IsAssignableFrom(GetType())).ToList();
				}
				return _ImplementedMeasurandTypes;
			}
		}
		private List<Type> _ImplementedMeasurandTypes;

		/// <summary>
		/// Check which type of implemented measurands this object has and list the available properties for each measurand
		/// </summary>
		public List<PropertyInfo> MeasurandProperties
		{
			get
			{
				if (_MeasurandProperties == null)
				{
					// A property is kept if any property of the concrete class has the same name.
					// Duplicate names across interfaces are kept more than once.
					_MeasurandProperties = ImplementedMeasurandTypes.SelectMany(t => t.GetProperties()).Where(p => GetType().GetProperties().Any(pp => pp.Name == p.Name)).ToList();
				}
				return _MeasurandProperties;
			}
		}
		private List<PropertyInfo> _MeasurandProperties;


		/// <summary>
		/// The text to be displayed in the annotation. Overwritten for text in shape annotation.
		/// </summary>
		private string _text;

		/// <summary>
		/// Color of the line for this measurement based on if it is selected or not
		/// </summary>
		protected Color CurrentLineColor
		{
			get
			{
				// A selected measurement is always drawn in red, overriding LineColor.
				if (Measurement.SelectedObjects.Contains(this))
					return Color.Red;
				return LineColor;
			}
		}

		/// <summary>
		/// The text to be displayed in the annotation
		/// </summary>
		public override string ToString()
		{
			try
			{
				UpdateText();
				return _text;
			}
			catch { _updateText = true; return base.ToString(); /* threads sometimes disagree on sizes, just ignore this time around*/ };
		}
		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
		
		/// <summary>
		/// Fix the location of the annotation so that it stays on screen
		/// </summary>
		public virtual void FixAnnotationLocation()
		{
			// The data point is taken from the label position before clamping, so it records where
			// the label was dragged rather than where it ends up.
			AnnotationDataPoint = Measurement.DataPointFromWindowPoint(new PointF(Annotation.Location.X, Annotation.Location.Y)).Round();
			
			Rectangle rect = Measurement.ViewRectangle();
			Point l = new Point(Annotation.Location.X, Annotation.Location.Y);

			// The left edge is checked first. A label wider than the view is placed at Right minus
			// its width, which can lie left of rect.Left.
			if (l.X < rect.Left)
				l.X = rect.Left;
			else
				if (l.X + Annotation.ClientRectangle.Width > rect.Right)
					l.X = rect.Right - Annotation.ClientRectangle.Width;

			if (l.Y < rect.Top)
				l.Y = rect.Top;
			else
				if (l.Y + Annotation.ClientRectangle.Height > rect.Bottom)
					l.Y = rect.Bottom - Annotation.ClientRectangle.Height;

			Annotation.Location  = l;
			// Marks a drag, so the release that follows pushes one undo state.
			locationChanged = true;
		}

		private volatile bool locationChanged;

		private void label_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Only a mouse up after a move saves to the stack. A plain click on the label adds no
			// undo entry.
			if (locationChanged)
			{
				locationChanged = false;
				Measurement.SaveToStack(null);
			}
		}

		/// <summary>
		/// Fix the location of the annotation so that it stays on screen
		/// </summary>
		protected PointF FixLocation(PointF location)
		{
			Rectangle rect = Measurement.ViewRectangle();

			// Clamping happens in window coordinates, and the result is converted back to data
			// coordinates.
			PointF p = Measurement.MousePointFromDataPoint(new PointF(location.X, location.Y));
			if (p.X < rect.Left)
				p.X = (int)rect.Left;
			else
				if (p.X - 1 > rect.Right)
					p.X = (int)rect.Right;

			if (p.Y < rect.Top)
				p.Y = (int)rect.Top;
			else
				if (p.Y - 1 > rect.Bottom)
					p.Y = (int)rect.Bottom - 1;

			return Measurement.DataPointFromWindowPoint(p);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		public static bool linesIntersect(PointF a, PointF b, PointF c, PointF d)
		{
			// Parametric segment test: ta is the fraction along a-b and tb the fraction along c-d
			// where the two lines meet. For a=(0,0), b=(10,0), c=(5,-5), d=(5,5), ta=0.5 and
			// tb=0.5, so the segments cross.
			float aa = (a.Y - c.Y) * (d.X - c.X) - (a.X - c.X) * (d.Y - c.Y);
			float denom = (b.X - a.X) * (d.Y - c.Y) - (b.Y - a.Y) * (d.X - c.X);
			// A zero denominator means the lines are parallel or collinear, so overlapping
			// collinear segments also count as not crossing.
			if (denom == 0) // parallel
				return false;
			float bb = (a.Y - c.Y) * (b.X - a.X) - (a.X - c.X) * (b.Y - a.Y);

			float ta = aa / denom;
			float tb = bb / denom;
			// The bounds are strict, so segments that only touch at an end point do not count as
			// crossing.
			return (ta > 0 && ta < 1) && (tb > 0 && tb < 1);
		}

		public static bool linesIntersect(PointF a, PointF b, PointF c, PointF d, ref PointF p)
		{
			float aa = (a.Y - c.Y) * (d.X - c.X) - (a.X - c.X) * (d.Y - c.Y);
			float denom = (b.X - a.X) * (d.Y - c.Y) - (b.Y - a.Y) * (d.X - c.X);
			if (denom == 0) // parallel
				return false;
			float bb = (a.Y - c.Y) * (b.X - a.X) - (a.X - c.X) * (b.Y - a.Y);

			float ta = aa / denom;
			float tb = bb / denom;

			// The crossing point is written whenever the lines are not parallel, even when the
			// result is false and the point lies outside one segment. When they are parallel, p
			// keeps its incoming value.
			p.X = a.X + ta * (b.X - a.X);
			p.Y = a.Y + ta * (b.Y - a.Y);

			return (ta > 0 && ta < 1) && (tb > 0 && tb < 1);
		}

		/// <summary>
		/// Check if tested point is on or near a line
		/// </summary>
		/// <param name="p">begin point</param>
		/// <param name="p1">end point</param>
		/// <param name="x">x position of tested point</param>
		/// <param name="y">y position of tested point</param>
		/// <returns></returns>
		public static bool PointOnLine(PointF p, PointF p1, float x, float y)
		{
			// Crosses the segment with a 20 unit horizontal and a 20 unit vertical bar centred on
			// (x, y), giving a pick tolerance of about 10 units. A segment that runs exactly along
			// one bar is caught only by the other bar.
			return linesIntersect(p, p1, new PointF(x - 10, y), new PointF(x + 10, y)) || linesIntersect(p, p1, new PointF(x, y + 10), new PointF(x, y - 10));
		}

		/// <summary>
		/// Convert a string to a Point
		/// </summary>
		/// <param name="str">slash separated coordinate string</param>
		/// <returns></returns>
		protected static Point PointFromString(string str)
		{
			try
			{
				var st = str.Split('/');
				// Expects "x/y", for example "12/34". Extra parts are ignored. Missing parts or
				// non-numbers are logged, and (0,0) is returned.
				return new Point(Convert.ToInt32(st[0]), Convert.ToInt32(st[1]));
			}
			catch (Exception ex)
			{
				Log.WriteException(ex);
				return new Point(0, 0);
			}
		}

		/// <summary>
		/// Convert a string to a Point
		/// </summary>
		/// <param name="str">slash separated coordinate string</param>
		/// <returns></returns>
		protected static PointF PointFFromString(string str)
		{
			try
			{
				var st = str.Split('/');
				// The coordinates are written and parsed invariantly, so a file reads the same
				// under every culture.
				return new PointF(System.Xml.XmlConvert.ToSingle(st[0]), System.Xml.XmlConvert.ToSingle(st[1]));
			}
			catch (Exception ex)
			{
				Log.WriteException(ex);
				return new PointF(0, 0);
			}
		}

		/// <summary>
		/// Rotate a point right
		/// </summary>
		/// <param name="p"></param>
		/// <returns></returns>
		protected static PointF RotateRight(PointF p)
		{
			var p1 = new PointF();
			// Clockwise quarter turn inside the data area. With Width 100, (10,20) becomes
			// (80,10). It reads the current DataSize, so call it with the size from before the
			// rotation is applied.
			p1.X = Measurement.DataSize.Width - p.Y;
			p1.Y = p.X;
			return p1;
		}

		/// <summary>
		/// Rotate a point left
		/// </summary>
		/// <param name="p"></param>
		/// <returns></returns>
		protected static PointF RotateLeft(PointF p)
		{
			var p1 = new PointF();
			p1.X = p.Y;
			// Counter-clockwise quarter turn. With Height 100, (10,20) becomes (20,90).
			p1.Y = Measurement.DataSize.Height - p.X;
			return p1;
		}

		/// <summary>
		/// Flip a point vertically
		/// </summary>
		/// <param name="p"></param>
		/// <returns></returns>
		protected static PointF FlipVertical(PointF p)
		{
			var p1 = new PointF();
			p1.X = p.X;
			// With Height 100, (10,20) becomes (10,80).
			p1.Y = Measurement.DataSize.Height - p.Y;
			return p1;
		}

		/// <summary>
		/// flip a point horizontally
		/// </summary>
		/// <param name="p"></param>
		/// <returns></returns>
		protected static PointF FlipHorizontal(PointF p)
		{
			var p1 = new PointF();
			// With Width 100, (10,20) becomes (90,20).
			p1.X = Measurement.DataSize.Width - p.X;
			p1.Y = p.Y;
			return p1;
		}

		/// <summary>
		/// Abstract function to update the annotation location provided by derived class
		/// </summary>
		public abstract void UpdateAnnotationLocation();


		public abstract void DrawEdges(IRenderer renderer);

		public virtual void RenderOverlay(IRenderer renderer)
		{
			throw new NotImplementedException();
		}
		
		/// <summary>
		/// Fire the event that a property has changed (for XML serialization)
		/// </summary>
		/// <param name="e"></param>
		protected void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			// The stale flag is set before handlers run, so a handler that calls ToString gets the
			// new text.
			_updateText = true;
			PropertyChanged?.Invoke(this, e);
		}

		protected void OnPropertyChanged(string propertyName) 
			=> OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs(propertyName));

		/// <summary>
		/// Tells the label and the table that the values changed with the scale (unit, zoom or
		/// calibration).
		/// </summary>
		public void NotifyValueChanged() => OnPropertyChanged(@"ValueChanged");
		
		protected virtual void Dispose(bool disposing)
		{
			// Repeated calls do nothing. The annotation is disposed only once.
			if (disposed)
				return;

			if (disposing)
			{
				if (Annotation != null)
				{
					Annotation.Dispose();
					Annotation = null;
				}
			}
			disposed = true;
		}
		
		private bool disposed;

		/// <summary>
		/// Handler for the double click event on the annotation
		/// </summary>
		public event EventHandler AnnotationDoubleClick;
		
		private void UpdateText()
		{
			// The flag is cleared before the text is built, so a change raised during the build
			// marks the text stale again and causes a rebuild on the next call.
			if (_updateText)
			{
				_updateText = false;
				string unit = Measurement.Config.SelectedConfiguration.Unit.ToFriendlyString();

				_text = string.Empty;
				int cnt = 0;
				for (int i = 0; i < ImplementedMeasurandTypes.Count; i++)
				{
					Type type = ImplementedMeasurandTypes[i];
					// A new line separates measurand types, but only once at least one property
					// has been written, and only before a type that writes one. Properties of the
					// same type stay on one line.
					bool newLine = cnt > 0;
					foreach (var mp in type.GetProperties())
					{ 
						// A measurand property is shown only if this class exposes a property with
						// the same name. The value is read through the interface's PropertyInfo.
						if (GetType().GetProperties().FirstOrDefault(pp => pp.Name == mp.Name) != null)
						{
							if (newLine)
							{
								_text += Environment.NewLine;
								newLine = false;
							}
							if (typeof(IAngleMeasurand).IsAssignableFrom(type))
							{
								// Angles always use degrees, whatever length unit is configured.
								_text += $"{mp.Name}: {mp.GetValue(this)}° ";
							}
							else
							{
								// Area measurands get a squared unit suffix, for example "Area: 12
								// mm²".
								_text += $"{mp.Name}: {mp.GetValue(this)} {unit}{(typeof(IAreaValue).IsAssignableFrom(type) ? "²" : string.Empty)} ";
							}
							cnt++;
						}
					}
				}
			}
		}
	}
}
