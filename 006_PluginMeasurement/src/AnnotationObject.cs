/*
 * A free-text label measurement object whose visible part is a draggable MyTextBox on the shared
 * annotation panel. While the text is being edited, a plain WinForms TextBox is laid over the
 * label. CreateAnnotation builds the label from the Measurement.Appearance settings and wires its
 * double-click, move, focus and size handlers. StartTextInput hides the label and shows the editor
 * at the same place and size, and each keystroke is copied back into the label. When the label
 * loses focus, the editor is disposed and the label is shown again. Dragging the label becomes a
 * data-space move of the whole object, and XML stores the text ahead of the base data.
 */
using GraphicsGui;
using PluginInterface;
using Rendering;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace PluginMeasurement
{
    public class AnnotationObject : VerexListObject
    {
        /// <summary>
        /// Editor overlay for the current edit session, or null when no session is open; every
        /// handler checks it for null before use.
        /// </summary>
        private TextBox _txtBox;

        /// <summary>
        /// A and B read and write the first two vertices, so at least two points are needed; the
        /// parameterless constructor supplies two empty points.
        /// </summary>
        public PointF A { get { return _vertices[0]; } set { _vertices[0] = value; } }
        public PointF B { get { return _vertices[1]; } set { _vertices[1] = value; } }
        /// <summary>
        /// The editor's parent, which also gets focus back after editing; it has to be set before
        /// StartTextInput creates the editor.
        /// </summary>
        public Control ScrollAndZoomWindow { get; set; }

        /// <summary>
        /// Stays empty until the first CreateAnnotation call fills it; after that the same text is
        /// reused for this instance.
        /// </summary>
        private string InitializationText = string.Empty;

        public AnnotationObject(params PointF[] points)
            : base("Annotation", points)
        {
            // Dragging the label raises Moved, which this handler turns into a data-space update
            // of the object's position.
            Annotation.Moved += new EventHandler(Annotation_LocationChanged);
        }

        public AnnotationObject()
            : base("Annotation", new PointF[] { PointF.Empty, PointF.Empty })
        {
            Annotation.Moved += new EventHandler(Annotation_LocationChanged);
        }

        protected override void CreateAnnotation()
        {
            // The localized resource is looked up only once; if that lookup throws, the plain
            // English fallback is used instead.
            if (string.IsNullOrEmpty(InitializationText))
            {
                try
                {
                    this.InitializationText = Localization.PluginMeasurement_AnnotationInitializationText;
                }
                catch
                {
                    this.InitializationText = "Enter Text";
                }
            }

            var annotation = new MyTextBox(InitializationText);
            annotation.Parent = BaseMeasurementObject.AnnotationPanel;
            annotation.Padding = new Padding(5);
            annotation.Font = Measurement.Appearance.AnnotationFont;
            annotation.BackColor = Measurement.Appearance.AnnotationBackColor;
            annotation.Color = Measurement.Appearance.AnnotationTextColor;
            annotation.BorderEnabled = Measurement.Appearance.AnnotationBorderEnabled;
            // The object's own AnnotationBorder is set as well as the label's BorderColor, so both
            // hold the same appearance color.
            AnnotationBorder = Measurement.Appearance.AnnotationBorderColor;
            annotation.BorderColor = Measurement.Appearance.AnnotationBorderColor;
            annotation.AutoSize = true;
            annotation.TextAlign = ContentAlignment.TopLeft;
            annotation.Alpha = 1f;
            annotation.Dragable = true;
            annotation.Moved += Annotation_LocationChanged;
            // Dragable lets the user move the label, and every move raises Moved.
            Annotation = annotation; //Annotationというプロパティに、GUI上で設定・変更・表示されているTextBoxを入れる。
            // This has to run after the Annotation assignment, because the editing handlers attach
            // to obj.Annotation.
            InitAnnotationTextBox(this); // annotationの設定時routineを実行
        }

        public override void WriteXml(XmlWriter writer)
        {
            // The text is written first, as its own element, so that ReadXml can read it before
            // handing the rest to the base class.
            writer.WriteElementString("Text", Annotation.Text);
            base.WriteXml(writer);
        }

        public override void ReadXml(XmlReader reader)
        {
            // ReadElementString consumes the Text element and leaves the reader at the base data;
            // this order has to match WriteXml.
            string value = reader.ReadElementString();
            base.ReadXml(reader);
            // The editor opens with the live view as its parent, and only afterwards is the stored
            // text written into the label.
            InitTextBox(PluginManager.Context.LiveView);
            Annotation.Text = value;
        }

        public void InitTextBox(Control scrollZoomWindow)
        {
            // CreateAnnotation has already registered the label's handlers.
            this.ScrollAndZoomWindow = scrollZoomWindow;
            StartTextInput();
        }

        public bool IsEdit { get; private set; }

        public void StartTextInput()
        {
            // localThis is captured by the editor's handler lambdas below.
            var localThis = this;
            localThis.IsEdit = true;
            localThis.Annotation.Visible = false;
            localThis.Annotation.Focus = true;
            // The editor is created once and reused until the label loses focus, which disposes it
            // and sets it back to null.
            // The handlers are added once, when the editor is created.
            if (_txtBox == null)
            {
                _txtBox = new TextBox();
                _txtBox.Parent = ScrollAndZoomWindow;
                _txtBox.KeyDown += new KeyEventHandler((sender, eArgs) =>
                {
                    // Ctrl+A selects all the text; SuppressKeyPress and Handled stop the keystroke
                    // from being processed further as input.
                    if (eArgs.Control && eArgs.KeyCode == Keys.A)
                    {
                        ((TextBox)sender)?.SelectAll();
                        eArgs.SuppressKeyPress = true;
                        eArgs.Handled = true;
                    }
                });
                // Every edit is copied into the label at once. If AutoSize then changes the
                // label's size, the SizeChanged handler resizes the editor to match.
                _txtBox.TextChanged += (s2, e2) => localThis.Annotation.Text = _txtBox.Text;
                // When the editor loses focus it is only hidden; it is disposed only when the
                // label itself loses focus.
                _txtBox.LostFocus += (s2, e2) => { _txtBox.Visible = false; ScrollAndZoomWindow.Focus(); };
            }
            // The editor starts with the label's text, sits over the label at its client size, and
            // has all its text selected, so typing replaces it.
            _txtBox.Text = localThis.Annotation.Text;
            _txtBox.ShortcutsEnabled = true;
            _txtBox.Multiline = true;
            _txtBox.Location = localThis.Annotation.Location;
            _txtBox.Visible = true;
            _txtBox.Size = new Size(localThis.Annotation.ClientRectangle.Width, localThis.Annotation.ClientRectangle.Height);
            _txtBox.SelectAll();
            _txtBox.Focus();
        }

        #region TextBox Editing
        private void InitAnnotationTextBox(AnnotationObject obj)
        {
            obj.Annotation.MouseDoubleClick += new MouseEventHandler((s, a) =>
            {
                StartTextInput();
            });

            obj.Annotation.LocationChanged += (s2, a2) =>
            {
                // Invoke runs the move on the editor's UI thread; nothing happens when no editor
                // exists.
                if (_txtBox != null)
                    _txtBox.Invoke((MethodInvoker)(() => _txtBox.Location = obj.Annotation.Location));
            };

            obj.Annotation.LostFocus += new EventHandler((s, a) =>
            {
                // IsEdit is cleared on every loss of focus by the label, even when no editor is
                // open.
                obj.IsEdit = false;
                if (_txtBox != null)
                {
                    if (obj.Annotation != null)
                        obj.Annotation.Visible = true;

                    // Disposal is marshalled through ScrollAndZoomWindow and checks _txtBox again,
                    // because the field may already be null when the delegate runs.
                    ScrollAndZoomWindow.Invoke((MethodInvoker)(() =>
                    {
                        if (_txtBox != null)
                        {
                            _txtBox.Dispose();
                            _txtBox = null;
                        }

                        ScrollAndZoomWindow.Focus();
                    }));
                }
            });

            // Focusing the label makes this object the only selected measurement.
            obj.Annotation.GotFocus += (s, a) => Measurement.SelectedObjects = new List<BaseMeasurementObject> { obj };

            obj.Annotation.SizeChanged += (s, a) =>
            {
                // The editor is resized only when its size differs from the label's client size,
                // which avoids a needless Invoke on every event.
                if (_txtBox != null)
                    if (_txtBox.Size.Width != obj.Annotation.ClientRectangle.Width || _txtBox.Size.Height != obj.Annotation.ClientRectangle.Height)
                        _txtBox.Invoke((MethodInvoker)(() => _txtBox.Size = new Size(obj.Annotation.ClientRectangle.Width, obj.Annotation.ClientRectangle.Height)));
            };
        }
        #endregion TextBox Editing

        public override void RotateRight()
        {
            // The base transform runs first. The label's transformed location is then passed to
            // base.Update, because this class's own Update override does nothing.
            base.RotateRight();
            base.Update(BaseMeasurementObject.RotateRight(new PointF(Annotation.Location.X, Annotation.Location.Y)), Point.Empty);
        }

        public override void RotateLeft()
        {
            base.RotateLeft();
            base.Update(BaseMeasurementObject.RotateLeft(new PointF(Annotation.Location.X, Annotation.Location.Y)), Point.Empty);
        }

        public override void FlipVertical()
        {
            base.FlipVertical();
            base.Update(BaseMeasurementObject.FlipVertical(new PointF(Annotation.Location.X, Annotation.Location.Y)), Point.Empty);
        }

        public override void FlipHorizontal()
        {
            base.FlipHorizontal();
            base.Update(BaseMeasurementObject.FlipHorizontal(new PointF(Annotation.Location.X, Annotation.Location.Y)), Point.Empty);
        }

        /// <summary>
        /// Left empty so that generic vertex updates do not move the label; position changes arrive
        /// through Annotation_LocationChanged and the transforms instead.
        /// </summary>
        public override void Update(PointF p, Point pickOffset)
        {
        }

        public override bool checkMouseOver(float x, float y, bool linePick)
        {
            return Annotation.ClientRectangle.IntersectsWith(new Rectangle((int)x, (int)y, 1, 1));
        }

        /// <summary>
        /// Nothing is drawn on the overlay; the label control itself is the only visible part.
        /// </summary>
        public override void RenderOverlay(IRenderer renderer)
        {
        }

        protected override void Annotation_LocationChanged(object sender, EventArgs e)
        {
            // The label's offset is stored first. Its window location is then converted to a data
            // point, and with MOVE_ALL the whole object is moved there.
            FixAnnotationLocation();
            PointF vertex = Measurement.DataPointFromWindowPoint(new PointF(Annotation.Location.X, Annotation.Location.Y));
            _pickedIndex = MOVE_ALL;
            base.Update(vertex, System.Drawing.Point.Empty);
        }
    }
}
