using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using GraphicsGui;
using PluginInterface;
using Rendering;
using UnitsNet;
using Util;
using Length = UnitsNet.Length;
namespace PluginMeasurement
{
    
	/// <summary>
	/// The central measurement object. All measurement objects go into its object list. The overlay and actual drawing is handled here.
	/// </summary>
	public static class Measurement
	{

		private static float _dpi = 300;

        /// <summary>
        /// Rounds half away from zero at Config.DecimalPlaces. Going through decimal keeps binary
        /// float error out of the midpoint test. With 2 places, 2.345 gives 2.35 and -2.345 gives
        /// -2.35.
        /// </summary>
        public static float Round(float value)
        {
            return (float)(decimal.Round((decimal)value, Config.DecimalPlaces, MidpointRounding.AwayFromZero));
        }

		public static Configuration Config
		{
			get;
			private set;
		}

		private static object _lock = new object();

		public static List<BaseMeasurementObject> Objects
		{
			get;
			private set;
		}

		private static List<string> _progressStack = new List<string>();

		public static BaseMeasurementObject PickedObject
		{
			get;
			private set;
		}

		#region Transform handling

		/// <summary>
		/// The transform context.
		/// </summary>
		public static IViewTransform Transform
		{
			get;
			private set;
		}

		public static Func<PointF, PointF> DataPointFromWindowPoint
		{
			get;
			private set;
		}

		public static Func<PointF, PointF> RenderPointFromDataPoint
		{
			get;
			private set;
		}

		public static Func<PointF, PointF> MousePointFromDataPoint
		{
			get;
			private set;
		}

		public static Func<Rectangle> ViewRectangle
		{
			get;
			private set;
		}

		private static bool _skipStackUpdate = false;

		#endregion Transform handling
		#region Appearance

		public static OverlayAppearance Appearance
		{
			get;
			private set;
		}

		#endregion Appearance
		/// <summary>
		/// Get the current image size.
		/// </summary>
		public static Size DataSize
		{
			get
			{
				return Transform.DataSize;
			}
		}

		/// <summary>
		/// Initialize this instance with relevant data.  
		/// </summary>
		/// <param name="transformContext">The transform context.</param>
		/// <param name="dpi">The default resolution.</param>
		public static void Init(IViewTransform transformContext, float dpi)
		{
			// Config and Objects must exist before SaveToStack runs, because it serialises both.
			// The first stack entry is the empty starting state that Undo never goes below.
			Transform = transformContext;
			Appearance = new OverlayAppearance();
			Config = new Configuration(); // Init so that config settings are accessible.
			Objects = new List<BaseMeasurementObject>();
			Dpi = dpi;

			DataPointFromWindowPoint = transformContext.DataPointFromWindowPoint;
			RenderPointFromDataPoint = transformContext.RenderPointFromDataPoint;
			MousePointFromDataPoint = transformContext.MousePointFromDataPoint;
			ViewRectangle = transformContext.ViewRectangle;

			// This takes _stackPointer from 0 to 1, so UndoEnabled stays false until a real change
			// is recorded.
			SaveToStack(); // Save initial 'state'.
		}

		#region File handling
        private static List<BaseMeasurementObject> _selectedObjects = new List<BaseMeasurementObject>();

		/// <summary>
		/// A calibrated zoom factor's DotsPerUnit wins over the resolution passed to Init. The
		/// stored value is used only when no configuration is selected or its DotsPerUnit is zero
		/// or less.
		/// </summary>
		public static float Dpi
		{
			get
			{
				if (Config.SelectedConfiguration != null && Config.SelectedConfiguration.SelectedZoomFactor.DotsPerUnit > 0)
				{
					return Config.SelectedConfiguration.SelectedZoomFactor.DotsPerUnit;
				}
				else
				{
					return _dpi;
				}
				
			}
			private set
			{
				_dpi = value;
			}
		}

		/// <summary>
		/// Save objects to stream.
		/// </summary>
		/// <param name="filename">The file name.</param>
        public static void SaveObjects(string filename)
        {
            try
            {
                using (var fs = File.Create(filename))
                {
                    SaveObjects(fs);
                }
            }
            catch
            {
                MessageBox.Show("Failed to save objects to file.");
            }
        }

		/// <summary>
		/// Saves the objects.
		/// </summary>
		/// <param name="stream">The stream.</param>
		public static void SaveObjects(Stream stream)
		{
			try
			{
				string configData = string.Empty;
				
				if(Config.SelectedConfiguration != null)
				{
					using (var writer = new StringWriter())
					{
						var serializer = new XmlSerializer(Config.SelectedConfiguration.GetType());
						serializer.Serialize(writer, Config.SelectedConfiguration);

						configData = writer.ToString(); // your XML
					}
				}
				
				XmlWriterSettings settings = new XmlWriterSettings()
				{
					OmitXmlDeclaration = false, 
					Indent = true, 
					IndentChars = "  ", 
					NewLineChars = "\r\n", 
					NewLineHandling = NewLineHandling.Replace
				};
				using (var writer = XmlWriter.Create(stream, settings))
				{
					writer.WriteStartDocument();
					writer.WriteStartElement("Root");
					{
						writer.WriteStartElement("Objects");
						{
							foreach (var obj in Measurement.Objects)
							{
								writer.WriteStartElement("Object");
								{
									writer.WriteElementString("Type", obj.GetType().ToString());
									obj.WriteXml(writer);
								}
								writer.WriteEndElement();
							}
						}
						writer.WriteEndElement();
						writer.WriteElementString("Configuration", configData);
					}
					writer.WriteEndElement();
					writer.WriteEndDocument();
					writer.Close();
				}
				
            }
            catch (Exception ex)
            {
                Log.WriteException(ex);
                throw;
            }
        }
        #endregion file handling
        #region XML (de-)serialize objects

        /// <summary>
        /// This always starts with ClearAll, so loaded objects replace the current ones. Each
        /// object is added through AddObject, which also pushes an undo state unless
        /// _skipStackUpdate is set.
        /// </summary>
        private static void LoadObjects(Stream stream, bool configData = false)
        {
            ClearAll();
            using (var reader = System.Xml.XmlReader.Create(stream))
            {
				bool rootElementExists = false;
	
				// The Root element is optional on read. Only when it is present is the embedded
				// Configuration element looked for after Objects.
				if (reader.IsStartElement("Root"))
				{
					reader.ReadStartElement("Root");
					rootElementExists = true;
				}
				
				if (reader.IsStartElement()) //Objects
				{

					// Parse the file and display each of the nodes.
					reader.ReadStartElement("Objects");
					while (reader.IsStartElement())
					{
						reader.ReadStartElement();
						try
						{
							
							// The first child is the full type name written by SaveObjects. The
							// type is created from this assembly, so it needs a public
							// parameterless constructor. If no instance results, the object is not
							// added.
							var typeName1 = reader.ReadElementString();
							var t = Assembly.GetExecutingAssembly().CreateInstance(typeName1);
							var item = (BaseMeasurementObject)t;
							if (item != null)
							{
								item.ReadXml(reader);
								AddObject(item);
							}

						}
						catch
						{
							// Any failure while reading one object aborts the whole load. Objects
							// added before the failure stay in the list.
							throw new FileLoadException();
						}
						reader.ReadEndElement();
					}
					reader.ReadEndElement();//Objects
					
					try
					{
						// configData is true only for loads from a file. Loads from the undo stack
						// never show the calibration prompt.
						if (configData && rootElementExists && reader.IsStartElement()) //Configuration
						{
							var xmlText = reader.ReadElementString();
							Console.WriteLine(xmlText);
							var dr = MessageBox.Show("File contains embedded calibration data. Dow You want to load the embedded calibration data?", "Info", MessageBoxButtons.YesNo);
							if (dr == DialogResult.Yes)
							{
								XmlSerializer serializer = new XmlSerializer(typeof(Configuration.Config));
								StringReader sr = new StringReader(xmlText);

								Configuration.Config config = serializer.Deserialize(sr) as Configuration.Config;
                                sr.Close();

                                // An existing calibration with the same DotsPerUnit and Unit is
                                // reused instead of being added again. The name is not compared.
                                Configuration.Config matchingConfig = Config.Configurations.FirstOrDefault(c => c.DotsPerUnit == config.DotsPerUnit && c.Unit == config.Unit);
                                if (matchingConfig != null)
                                {
                                    Config.SelectedConfiguration = matchingConfig;
                                }
                                else
                                {
                                    // The current time is appended so an imported calibration can
                                    // be told apart from existing ones with the same name.
                                    config.Name += System.DateTime.Now.ToShortTimeString();
                                    Config.SelectedConfiguration = Config.AddConfiguration(config);
                                }
							}
							
						}
					}
					catch
					{
						throw new FileLoadException();
					}

				}
                reader.Close();
            }
        }


        public static void LoadObjects(string filename)
        {
            try
            {
                using (var fs = new FileStream(filename, FileMode.Open))
                {
                    LoadObjects(fs, true);
                }
            }
            catch
            {
                MessageBox.Show("Failed to load objects from file.");
            }
        }

        #endregion

        #region Undo/Redo

        /// <summary>
        /// Flag describing if an undo can be performed or not.
        /// </summary>
        public static bool UndoEnabled
		{
			get
			{
				// Entry _stackPointer - 1 is the current state. Undo needs at least one earlier
				// entry, so the pointer must be greater than 1.
				return _stackPointer > 1;
			}
		}

		/// <summary>
		/// Undo. Load the actual objects from _progressStack stack and decrease actual stack pointer
		/// </summary>
		/// <returns>Value of UndoEnabled</returns>
		public static bool Undo()
		{
			try
			{
				// LoadObjects calls ClearAll and AddObject, which would each push new states. This
				// flag stops them from doing so, so the history is not rewritten while it is being
				// walked.
				_skipStackUpdate = true;
				if (UndoEnabled)
				{
					_stackPointer--;
					LoadFromStack();
				}
				_skipStackUpdate = false;
			}
			catch
			{
				_skipStackUpdate = false;
			}
			return UndoEnabled;
		}

		/// <summary>
		/// Return if a redo can be performed or not.
		/// </summary>
		public static bool RedoEnabled
		{
			get
			{
				// Redo is possible while entries exist past the current one. Any new SaveToStack
				// discards them.
				return _stackPointer < _progressStack.Count;
			}
		}

		/// <summary>
		/// Redo. Increases actual stack pointer _stackPointer and restores data from list
		/// </summary>
		/// <returns>Value of RedoEnabled</returns>
		public static bool Redo()
		{
			try
			{
				_skipStackUpdate = true;
				if (RedoEnabled)
				{
					_stackPointer++;
					LoadFromStack();
				}
				_skipStackUpdate = false;
			}
			catch
			{
				_skipStackUpdate = false;
			}
			return RedoEnabled;
		}

		/// <summary>
		/// The _progressStack changed. Forward this information to the GUI.
		/// </summary>
		public static event EventHandler UndoRedoStackChanged;

		/// <summary>
		/// Convinience method to forward _progressStack updates to the GUI.
		/// </summary>
		private static void OnUndoRedoStackChanged()
		{
			if (UndoRedoStackChanged != null)
				UndoRedoStackChanged(null, EventArgs.Empty);
		}

		const int MAX_STACK_SIZE = 200;

		/// <summary>
		/// SaveToStack. Removes lement from list, if actual stack pointer points not to an element with highest index in list.
		/// Increases actual stack pointer _stackPointer. Add XML data representation to stack and fires
		/// event OnUndoRedoStackChanged
		/// </summary>
		public static void SaveToStack(BaseMeasurementObject obj = null)
		{
			// Calibration objects are kept out of undo history. Adding or removing one never
			// creates a state.
			if ((obj != null) && (obj is CalibObject))
			{
				return;
			}
			
			// Do not save anything when called from Undo/Redo methods.
			if(_skipStackUpdate)
			{
				return;
			}

			// Recording a change after an undo drops every redo state beyond the pointer.
			if (_stackPointer < _progressStack.Count)
				_progressStack.RemoveRange(_stackPointer, _progressStack.Count - _stackPointer);

			_stackPointer++;

			// The history is capped at 200 states. When the pointer goes past the cap, the oldest
			// state is dropped and the pointer moves back one, so it stays equal to the count
			// after the Add.
			if (_stackPointer > MAX_STACK_SIZE)
			{
				_progressStack.RemoveAt(0);
				_stackPointer--;

				if (_stackPointer < 0)
				{
					_stackPointer = 0;
				}
			}
			string data = string.Empty;

			using (var ms = new System.IO.MemoryStream())
			{
				// Each state is the complete XML that would be written to a file, including the
				// selected configuration, kept as a UTF-8 string.
				SaveObjects(ms);
				data = System.Text.Encoding.UTF8.GetString(ms.ToArray());
			}
			_progressStack.Add(data);
			OnUndoRedoStackChanged();
		}

		/// <summary>
		/// Loads from stack.
		/// </summary>
		private static void LoadFromStack()
		{
			// The pointer is 1-based, so the current state is at index _stackPointer - 1.
			using (var ms = new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(_progressStack[_stackPointer - 1])))
			{
				LoadObjects(ms);
			}
			OnUndoRedoStackChanged();
		}

		/// <summary> Stack pointer position.</summary>
		private static int _stackPointer = 0;

		#endregion

        /// <summary>
        /// Store location relative to button center in all known objects
        /// </summary>
        /// <param name="s">Size of checkBox object button</param>
		public static void StoreRelativeLocation(Size s)
		{
			lock (_lock)
			{
				foreach (var item in Objects)
				{
					item.StoreRelativeLocation(s);
				}
			}
			
		}

        /// <summary>
        /// Restores relative location for all known objects
        /// </summary>
        /// <param name="s">Size of checkBox object button</param>
		public static void RestoreFromRelativeLocation(Size s)
		{
			lock (_lock)
			{
				foreach (var item in Objects)
				{
					item.RestoreFromRelativeLocation(s);
				}
			}
		}

		/// <summary>
		/// Moves all the selected objects around. This is called by the editor part by moving mouse while holding left button.
		/// </summary>
		/// <param name="dx">X position delta.</param>
		/// <param name="dy">Y position delta.</param>
		public static void MoveObjects(List<BaseMeasurementObject> objects, float dx, float dy)
		{
			// This moves the current selection. The objects argument is not used.
			foreach (var item in SelectedObjects)
			{
				item.Move(dx, dy);
			}
		}

        /// <summary>
		/// Fire the event that the selected Objects have been changed
		/// </summary>
		public static event EventHandler SelectedObjectsChanged;

		private static void OnSelectedObjectsChanged()
		{
			if (SelectedObjectsChanged != null)
				SelectedObjectsChanged(null, EventArgs.Empty);
		}

		/// <summary>
		/// Gets or sets the selected objects.
		/// </summary>
		public static List<BaseMeasurementObject> SelectedObjects
		{
			get
			{
				// The getter returns a copy, so changing the returned list does not change the
				// selection. Assign a new list instead.
				return _selectedObjects.ToList();
			}
			set
			{
				lock (_lock)
				{
					// Remove "selection border" from annotations
					if ((_selectedObjects != null) && (_selectedObjects.Count > 0))
					{
						foreach (var selObj in _selectedObjects)
						{
							if ((selObj != null) && (selObj.Annotation != null))
							{
								selObj.Annotation.BorderColor = selObj.AnnotationBorder;
							}
						}
					}
					// The list is stored as given, and null clears the selection. Objects in it get
					// a red annotation border.
					_selectedObjects = value ?? new List<BaseMeasurementObject>();
					
					if ((_selectedObjects != null) && (_selectedObjects.Count > 0))
					{
						// Add "selection border" from annotations
						foreach (var selObj in _selectedObjects)
						{
							if ((selObj != null) && (selObj.Annotation != null))
							{
								selObj.Annotation.BorderColor = Color.Red;
							}
						}
					}
					OnSelectedObjectsChanged();
				}
			}
		}

        /// <summary>
        /// Removes the object selected to its component Dispose() method and removes from list
        /// </summary>
        /// <param name="obj">The object to remove.</param>
		public static void RemoveObject(BaseMeasurementObject obj)
		{
			lock (_lock)
			{
				if (obj != null)
				{
					// The object is disposed before it is removed. Only non-calibration removals
					// create an undo state.
					obj.Dispose();
					if (Objects.Contains(obj))
					{
						Objects.Remove(obj);
					}
					if (!(obj is CalibObject))
					{
						SaveToStack();
					}

				}
			}
		}

		/// <summary>
		/// Adds the object.
		/// </summary>
		/// <param name="obj">The object.</param>
		/// <returns>The actual object.</returns>
		public static BaseMeasurementObject AddObject(BaseMeasurementObject obj)
		{
			lock (_lock)
			{
				Objects.Add(obj);
				if (!(obj is CalibObject))
				{
					SaveToStack();
				}
				return obj;
			}
		}


		/// <summary>
		/// Removes all objects of the list and calls their Dispose() method and empty the object list. 
		/// </summary>
		public static void ClearAll()
		{
			lock (_lock)
			{
				foreach (var item in Objects)
				{
					item.Dispose();
				}
				Objects.Clear();
				// This pushes a state unless called during Undo or Redo, so clearing can itself be
				// undone.
				SaveToStack();
			}
		}

		/// <summary>
		/// Pick an object in the given image coordinates.
		/// </summary>
		/// <param name="x">The Image x position</param>
		/// <param name="y">The Image y position</param>
		/// <param name="linePick">By default a pick option is valid within a circle of CalipersViewer.OverlayAppearance.HandleSize/2.
		/// This flags enables quick selection of objects that have thin lines, that must not be understood as being picked.</param>
		/// <returns>Reference to the selected Object.</returns>
		public static BaseMeasurementObject pickObject(float x, float y, bool linePick = false)
		{
			// The first hit in list order wins. Objects added earlier are picked before later ones
			// that overlap them.
			PickedObject = null;
			
			foreach (var item in Objects)
			{
				if (item.checkMouseOver(x, y, linePick))
				{
					PickedObject = item;
					return item;
				}
			}
			return null;
		}

		/// <summary>
		/// This function recalculates the image coordinates of all text cursor. This function is called after the image is rotated
		/// in any way or by any position change its overlaid
		/// </summary>
		public static void UpdateLayout()
		{
			lock (_lock)
			{
				foreach (var item in Objects)
				{
					var pb = new PointF(item.AnnotationDataPoint.X,  item.AnnotationDataPoint.Y);
					item.Annotation.Location = MousePointFromDataPoint(pb).Round();
					item.FixAnnotationLocation();
				}
			}
		}

		/// <summary>
		/// Rotate image to left. Rotating of image is handled by pluginImageSource. This method rotates all measurement objects.
		/// </summary>
		public static void RotateLeft()
		{
			lock (_lock)
			{
				foreach (var item in Objects)
				{
					item.RotateLeft();
				}
			}
		}

		/// <summary>
		/// Rotate image to right. Rotating of image is handled by pluginImageSource. This method rotates all measurement objects.
		/// </summary>
		public static void RotateRight()
		{
			lock (_lock)
			{
				foreach (var item in Objects)
				{
					item.RotateRight();
				}
			}
		}


		/// <summary>
		/// Flip image on horizontal axis.
		/// Flipping of image is handled by pluginImageSource. This method rotates all measurement objects.
		/// </summary>
		public static void FlipHorizontal()
		{
			lock (_lock)
			{
				foreach (var item in Objects)
				{
					item.FlipHorizontal();
				}
			}
		}

        /// <summary>
		/// Flip image on vertical axis.
		/// Flipping of image is handled by pluginImageSource. This method rotates all measurement objects.
		/// </summary>
		public static void FlipVertical()
		{
			lock (_lock)
			{
				foreach (var item in Objects)
				{
					item.FlipVertical();
				}
			}
		}

		/// <summary>
		/// Create a new calibration object. This function adds a new calibration object by supplying its points.
		/// </summary>
		/// <param name="start">Start point of the calibration object in image coordinates.</param>
		/// <param name="end">End point of the calibration object in image coordinates.</param>
		/// <returns></returns>
		public static CalibObject CreateCalibObject(PointF start, PointF end)
		{
			return (CalibObject)AddObject(new CalibObject(new PointF[] { start, end }));
		}



		/// <summary>
		/// Helper function to render the whole overlay in one call.
		/// </summary>
		/// <param name="renderer">The renderer.</param>
		public static void RenderOverlay(IRenderer renderer)
		{
            
			renderer.Alpha = 1.0f;
			lock (_lock)
			{
				foreach (var item in Objects)
				{
					item.RenderOverlay(renderer);
				}
			}
		}

        /// <summary>
        /// Helper function to render part of the overlay in one call
        /// </summary>
        /// <param name="renderer">The renderer.</param>
        public static void RenderOverlay<T>(IRenderer renderer) where T : BaseMeasurementObject
        {
            renderer.Alpha = 1.0f;
            lock (_lock)
            {
                foreach (var itm in Objects)
                {
                    if (itm is T)
                    {
                        itm.RenderOverlay(renderer);
                    }
                }
            }
        }

        #region Overlay to Bitmap export

        /// <summary>
        /// Renders the overlay to a supplied bitmap. This function adds measurement overlay to the actual image
        /// displayed by effectively adding the overlay to the image.
        /// </summary>
        /// <param name="image">The image.</param>
        /// <param name="roi">The region of interest.</param>
        /// <param name="drawAnnotations">if set to <c>true</c> draw the annotations as well. Set this to false if the annotation
        /// are achieved by another method.</param>
        public static void RenderOverlayToBitmap(Bitmap image, Rectangle roi, bool drawAnnotations, bool drawScaling = true)
		{
			lock (_lock)
			{
				using (var renderer = GDIRenderer.FromImage(image))
				{
					// For the time of export, objects map data points to bitmap pixels relative to
					// the region's top-left corner. The view mapping is restored before labels are
					// drawn.
					RenderPointFromDataPoint = p => new PointF(p.X - roi.X, p.Y - roi.Y);
					foreach (var obj in Objects)
					{
						// NonDestructive objects are left out of exported images. This applies to
						// both shapes and labels.
						if (!obj.NonDestructive)
							obj.RenderOverlay(renderer);
					}
					RenderPointFromDataPoint = Transform.RenderPointFromDataPoint;
					if (drawAnnotations)
					{
						foreach (var obj in Objects)
						{
							if (!obj.NonDestructive)
							{
								var gadget = obj.Annotation;
								// Label positions are held in window coordinates, so they are
								// mapped back to data and then shifted by the region like the
								// shapes.
								var p = DataPointFromWindowPoint(new PointF(gadget.Location.X, gadget.Location.Y)).Round();
								p.X -= roi.X;
								p.Y -= roi.Y;
								renderer.Origin = p;
								DrawLabel(renderer, (MyLabel)gadget);
							}
						}
					}
				}
				if (drawScaling)
				{
					// The scale bar is drawn after the renderer is disposed, in its own Graphics
					// on the same bitmap.
					DrawScaling(image);
				}
			}
		}

		private static void DrawScaling(Bitmap image)
		{
			DrawMicroskopieMeasureScaling(image);
		}

		/// <summary>
		/// Gets the width of the scaling.
		/// </summary>
		/// <param name="min">The minimum.</param>
		/// <param name="max">The maximum.</param>
		/// <param name="lengthStart">The length start.</param>
		/// <param name="cntStart">The count start.</param>
		/// <param name="cnt">The count.</param>
		/// <returns></returns>
		public static int getScalingWidth(int min, int max, float lengthStart, float cntStart, ref float cnt)
		{
			float[] divider = { 1f, 2f, 5f };
			float mulitplicator = 1f;
			int divMulIndex = 0;
			cnt = cntStart;
			float length = lengthStart;
			while (length > max)
			{
				float div = cntStart * divider[divMulIndex] * mulitplicator;
				cnt = cntStart / div;
				length = lengthStart / div;
				divMulIndex++;
				if (divMulIndex > 2)
				{
					divMulIndex = 0;
					mulitplicator *= 10;
				}
			}
			mulitplicator = 1;
			divMulIndex = 0;
			// Step indices restart here so that enlarging also tries 1, 2 and 5 from the first
			// decade.
			while (length < min)
			{
				float div = cntStart * divider[divMulIndex] * mulitplicator;
				cnt = cntStart * div;
				length = lengthStart *div;
				divMulIndex++;
				if (divMulIndex > 2)
				{
					divMulIndex = 0;
					mulitplicator *= 10;
				}

			}
			return (int)length;
		}

		/// <summary>
		/// This function emulates the microscopy feature that draw a measure stick into the lower left 
		/// corner of the image.
		/// </summary>
		/// <param name="image">The image.</param>
		private static void DrawMicroskopieMeasureScaling(Bitmap image)
		{
			// The resolution is fixed so that font and pixel sizes give the same look whatever
			// resolution the image carries.
			image.SetResolution(96, 96);
			using (Graphics g = Graphics.FromImage(image))
			{
				g.PageUnit = GraphicsUnit.Pixel;
				int w = image.Width;// Dpi Hack to get same visual scaling
				int h = image.Height;
				float e = 1.0f;
				// Dpi is the pixel count of one unit, so the bar stays at least 150 px long. It
				// may reach the larger of MaxScalingWidth and a fifth of the image width.
				float length = getScalingWidth(150, Math.Max(Config.MaxScalingWidth, (int)((float)w * 0.2f)), Dpi, 1.0f, ref e);
				// Sizes scale with image width above 1000 px. For example, 3000 px gives scale 3,
				// a 3 px line, 30 px padding and a 126 px tall box 15 px from the left and bottom
				// edges.
				float scale = Math.Max(1.0f, ((float)w / 1000.0f));
				int ls = Math.Max(1, (int)scale);
				int xpad = (int)((float)(10.0f *scale));
				int fullWidth = (int)length + xpad * 2 + ls * 2;
				int fullHeight = (int)((float)42.0f * scale);

				int scalePosX = (int)((float)5.0f * scale);
				int scalePosY = h - fullHeight - (int)((float)(5.0f * scale));
				g.FillRectangle(Brushes.Black, new Rectangle(scalePosX, scalePosY, fullWidth, fullHeight));
				g.FillRectangle(Brushes.White, new Rectangle(scalePosX + ls, scalePosY + ls, 
					fullWidth - ls * 2, fullHeight - ls * 2));
				
				// The bar and its two end ticks sit two thirds down the box. The label is drawn
				// just above them.
				g.FillRectangle(Brushes.Black, new Rectangle(scalePosX + xpad, scalePosY + fullHeight / 3 * 2 - ls / 2,
					(int)length, ls));
				g.FillRectangle(Brushes.Black, new Rectangle(scalePosX + xpad, 
					scalePosY  + fullHeight / 3 * 2 - ls / 2 - ((int)(3.0f * scale)), ls, (int)(7.0f * scale)));
				g.FillRectangle(Brushes.Black, new Rectangle(scalePosX + xpad + (int)length -  ls,
					scalePosY + fullHeight / 3 * 2 - ls / 2 - ((int)(3.0f * scale)), 
					ls, (int)(7.0f * scale)));
				// SelectedConfiguration must not be null here, because its unit abbreviation
				// labels the bar.
				string s = e.ToString() + " " + Length.GetAbbreviation(Config.SelectedConfiguration.SelectedZoomFactor.Unit);
                // The font is cached and rebuilt only when the scale factor changes.
                if (_scalingFont == null || _lastScale != scale)
                {
                    if (_scalingFont != null)
                        _scalingFont.Dispose();
                    _scalingFont = new Font("arial", 12 * scale, FontStyle.Regular);
                }
			    _lastScale = scale;
				SizeF font1 = g.MeasureString(s, _scalingFont);
				g.DrawString(s, _scalingFont, Brushes.Black, new PointF(scalePosX + fullWidth / 2 - (float)font1.Width / 2, 
							scalePosY + fullHeight / 3 * 2 - font1.Height - (float)(5.0f)));
			}
		}

		#endregion
		#region GDI GraphicsGui drawing

		/// <summary>
		/// Draws the background of a Gadget. 
		/// </summary>
		/// <param name="g">The g. MyGadget is a helper data class holding information about a "dynamic" text label.</param>
		/// <param name="renderer">The renderer.</param>
		public static void DrawGadgetBackground(MyGadget g, IRenderer renderer)
		{

			renderer.Blending = BlendMode.Alpha;
			renderer.Scaling = new SizeF(1, 1);
			renderer.Rotation = 0;
			Size s = new Size(g.Size.Width + g.Padding.Left + g.Padding.Right, g.Size.Height + g.Padding.Top + g.Padding.Bottom);
			if (g.BorderEnabled)
			{
				renderer.Alpha = ((float)g.BorderColor.A / 255) * g.Alpha;
				renderer.Color = g.BorderColor;
				renderer.LineWidth = g.BorderWidth;
				// The border is drawn outside the background rectangle, offset by BorderWidth on
				// each side.
				renderer.DrawRectangle(new RectangleF(-g.BorderWidth, -g.BorderWidth, s.Width + g.BorderWidth * 2 - 1, s.Height + g.BorderWidth * 2 - 1));
				renderer.LineWidth = 1;
			}
			renderer.Alpha = ((float)g.BackColor.A / 255) * g.Alpha;
			renderer.Color = g.BackColor;
			renderer.DrawFilledRectangle(0, 0, s.Width, s.Height);
		}

		/// <summary>
		/// Draws the label.
		/// </summary>
		/// <param name="renderer">The renderer.</param>
		/// <param name="label">The label.</param>
		private static void DrawLabel(IRenderer renderer, MyLabel label)
		{
			if (!label.Visible)
				return;
			if (label.DataSource != null)
			{
				label.Text = label.DataSource.ToString();
			}
			var font = new GDIFont(label.Font);
			var lines = from line in label.Text.Split('\n')
						let nline = new { Text = line, Width = renderer.MeasureString(line, font).Width, Height = renderer.MeasureString(line, font).Height }
						select nline;
			// LineSpacing affects the total height only when there are several lines. A single
			// line always uses spacing 1.
			float lineSpacing = (lines.Count() > 1) ? label.LineSpacing : 1;
			float width = lines.Max(li => li.Width);
			float height = lines.Sum(li => li.Height);

			SizeF desiredsize = new SizeF(width, height * lineSpacing);

			if (label.AutoSize)
			{
				// With AutoSize, the label gets 10 px of extra width and 5 px of extra height
				// around the measured text.
				label.Size = new Size((int)desiredsize.Width + 10, (int)desiredsize.Height + 5);
			}
			DrawGadgetBackground(label, renderer);
			renderer.Alpha = ((float)label.Color.A / 255) * label.Alpha;
			renderer.Color = label.Color;
			float yL = 0;
			switch (label.TextAlign)
			{
				case ContentAlignment.TopLeft:
				case ContentAlignment.TopCenter:
				case ContentAlignment.TopRight:
					yL = label.Padding.Top;
					break;
				case ContentAlignment.MiddleLeft:
				case ContentAlignment.MiddleCenter:
				case ContentAlignment.MiddleRight:
					yL = (label.Size.Height + label.Padding.Top) / 2 - desiredsize.Height / 2;
					break;
				case ContentAlignment.BottomLeft:
				case ContentAlignment.BottomCenter:
				case ContentAlignment.BottomRight:
					yL = (label.Size.Height + label.Padding.Top) - desiredsize.Height;
					break;
			}

			foreach (var line in lines)
			{
				float xL = 0;
				switch (label.TextAlign)
				{
					case ContentAlignment.TopLeft:
					case ContentAlignment.MiddleLeft:
					case ContentAlignment.BottomLeft:
						xL = label.Padding.Left;
						break;
					case ContentAlignment.TopRight:
					case ContentAlignment.MiddleRight:
					case ContentAlignment.BottomRight:
						xL = (label.Size.Width - label.Padding.Left) - line.Width;
						break;
					case ContentAlignment.TopCenter:
					case ContentAlignment.MiddleCenter:
					case ContentAlignment.BottomCenter:
						xL = (label.Size.Width - label.Padding.Left) / 2 - line.Width / 2;
						break;
				}
				renderer.DrawText(line.Text, xL, yL, font);
				yL += line.Height * label.LineSpacing;
			}
		}

		#endregion

		#region Configuration I/O

		private static void LoadDefaultConfiguration()
		{
			Config.AddConfiguration(new Configuration.Config("Microscope 1"));
			Config.SelectedConfiguration = Config.Configurations.First();
		}

		public static void LoadConfiguration(string path)
		{
			try
			{
				if (File.Exists(path))
				{
					// A loaded configuration always selects its first entry. A missing file or any
					// read error falls back to a single default configuration.
					Config = DeserializeFromXML(Config.GetType(), path) as Configuration;
					Config.SelectedConfiguration = Config.Configurations.First();
				}
				else
				{
					LoadDefaultConfiguration();
				}
			}
			catch
			{
				LoadDefaultConfiguration();
			}
		}

		public static void LoadAppearanceSettings(string path)
		{
			try
			{
				if (File.Exists(path))
				{
					// If the file is missing or cannot be read, the current appearance is kept.
					Appearance = DeserializeFromXML(Appearance.GetType(), path) as OverlayAppearance;
				}
			}
			catch { }
		}

		public static void SaveConfiguration(string path)
		{
			try
			{
				SerializeToXML(Config.GetType(), Config, path);
			}
			catch (Exception ex)
			{
				Log.WriteException(ex);
			}
		}

		public static void SaveAppearanceSettings(string path)
		{
			try
			{
				SerializeToXML(Appearance.GetType(), Appearance, path);
			}
			catch (Exception ex)
			{
				Log.WriteException(ex);
			}
		}

        #endregion

        /// <summary>
        /// Serialize/deserialize helper functions
        /// </summary>
        /// <param name="t">Object type</param>
        /// <param name="obj">Real object</param>
        /// <param name="filename">target filename</param>

        private static void SerializeToXML(Type t, Object obj, string filename)
		{
			XmlSerializer serializer = new XmlSerializer(t);
			using (StreamWriter sw = new StreamWriter(filename))
			{
				serializer.Serialize(sw, obj);
				sw.Close();
			}
		}

        private static Object DeserializeFromXML(Type t, string filename)
		{
			XmlSerializer serializer = new XmlSerializer(t);
			using (StreamReader sr = new StreamReader(filename))
			{
				Object obj = serializer.Deserialize(sr);
				sr.Close();
				return obj;
			}
		}

        public static bool MicroscopyMeasureEnabled = false;
        private static Font _scalingFont = null;
        private static float _lastScale = -1;
	}
}
