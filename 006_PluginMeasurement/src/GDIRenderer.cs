/*
 * Implements IRenderer in software with GDI+, drawing each primitive into an off-screen bitmap
 * that Flip later paints during a window's paint event. The bitmap comes either from Init(Bitmap),
 * which draws into the caller's image, or from NotifyResize, which Init(Control) calls with the
 * client size and which allocates a renderer-owned buffer. Drawing state such as Color, Alpha,
 * Blending, Filter, Scaling, Rotation, Origin and Handle is held in fields and applied by each
 * draw call. Init(Bitmap), Init(Control) or NotifyResize has to run before drawing or before
 * setting Blending or Filter, because _gfx starts null. Buffer access is serialised on _gfxlock.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Rendering;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Drawing.Imaging;

namespace PluginMeasurement
{
    /// <summary>
    /// renders images, the fallback renderer
    /// </summary>
    public class GDIRenderer : IRenderer
    {
        private System.Drawing.Bitmap _buffer;
        /// <summary>
        /// Decides whether NotifyResize and Dispose may dispose _buffer. Init(Bitmap) sets it to
        /// false and NotifyResize sets it to true.
        /// </summary>
        private bool _ownsBuffer;
        private Graphics _gfx;

        /// <summary>
        /// Guards _gfx and _buffer. Every method that draws, clears, resizes, copies or flips the
        /// buffer takes this lock, as do the Blending and Filter setters.
        /// </summary>
        private object _gfxlock = new object();
		/// <summary>
		/// Colour that Cls fills the buffer with, set through ClearColor.
		/// </summary>
		private Color _clsColor = Color.Black;
        private Color _color = Color.White;
        private Pen _pen = new Pen(Color.White);
        private SolidBrush _brush = new SolidBrush(Color.White);

        private float _scaleX = 1.0f;
        private float _scaleY = 1.0f;
        private float _angle = 0.0f;
        /// <summary>
        /// Opacity factor, multiplied by 255 and passed to Color.FromArgb, which throws outside
        /// 0..255. It must therefore stay within 0..1.
        /// </summary>
        private float _alpha = 1.0f;
		private BlendMode _blend = BlendMode.Alpha;
        /// <summary>
        /// Colour made transparent in a texture's bitmap when Blending is Mask.
        /// </summary>
        private Color _maskColor = Color.Black;

        private FilterMode _filter;

        /// <summary>
        /// Handle is added to the coordinates of rectangles, lines and text, while Origin is added
        /// to rectangles, text and textures. DrawOval and DrawPolygon use neither.
        /// </summary>
        private PointF _handle = new PointF(0.0f, 0.0f);
        private PointF _origin = new PointF(0.0f, 0.0f);

        /// <summary>
        /// Builds a renderer that draws straight into the given bitmap, which the caller keeps
        /// owning.
        /// </summary>
        public static GDIRenderer FromImage(Bitmap image)
        {
            var ret = new GDIRenderer();
            ret.Init(image);
            return ret;
        }

        public void Init(IntPtr window)
        { }

        public void Init(Control window)
        {
            // Sizes the back buffer to the control's client area. Later size changes need
            // NotifyResize to be called again.
            NotifyResize(window.ClientRectangle.Size);
        }

        public void Init(Bitmap image)
        {
            lock (_gfxlock)
            {
                _buffer = image;
                _ownsBuffer = false;

                // Graphics.FromImage throws for indexed pixel formats, so the image must have a
                // non-indexed format.
                _gfx = Graphics.FromImage(_buffer);
                _gfx.InterpolationMode = InterpolationMode.Bilinear;
                _gfx.CompositingQuality = CompositingQuality.HighQuality;
                _gfx.SmoothingMode = SmoothingMode.AntiAlias;
                _gfx.TextRenderingHint = TextRenderingHint.SystemDefault;
                _gfx.PixelOffsetMode = PixelOffsetMode.Half;

                // These setters take _gfxlock again. The Monitor lock is re-entrant for the same
                // thread, so the nested lock does not block. Filter = Bilinear then replaces the
                // interpolation and compositing set above with HighQualityBilinear and
                // HighQuality.
                Filter = FilterMode.Bilinear;
                Blending = BlendMode.Alpha;
                Scaling = new SizeF(1, 1);
                Origin = new PointF(0, 0);
                Handle = new PointF(0, 0);
            }
        }

        public void NotifyResize(Size size)
        {
            lock (_gfxlock)
            {
                // A zero width or height would make the Bitmap constructor throw, so an empty area
                // becomes a 1x1 buffer.
                if (size.Width == 0 || size.Height == 0)
                {
                    size = new Size(1, 1);
                }

                // The old Graphics is disposed before its bitmap, because it draws into that
                // bitmap. A bitmap given to Init stays the caller's and is not disposed.
                if (_gfx != null)
                    _gfx.Dispose();

                if (_buffer != null && _ownsBuffer)
                    _buffer.Dispose();

                // The new buffer starts blank, and earlier drawing is not carried over.
                _buffer = new Bitmap(size.Width, size.Height);
                _ownsBuffer = true;

                _gfx = Graphics.FromImage(_buffer);
                _gfx.InterpolationMode = InterpolationMode.NearestNeighbor;
                _gfx.CompositingQuality = CompositingQuality.HighSpeed;
                _gfx.SmoothingMode = SmoothingMode.HighSpeed;
                _gfx.TextRenderingHint = TextRenderingHint.SystemDefault;

                // The Filter assignment replaces the HighSpeed and NearestNeighbor settings just
                // made, and blend, scale, origin and handle return to defaults. Any state set
                // before a resize is lost.
                Filter = FilterMode.Bilinear;
                Blending = BlendMode.Alpha;
                Scaling = new SizeF(1, 1);
                Origin = new PointF(0, 0);
                Handle = new PointF(0, 0);
            }
        }

        public PointF Origin
        { get { return _origin; } set { _origin = new PointF(value.X, value.Y); } }

        public System.Drawing.Color Color
        {
            get { return _color; }
            set
            {
                // Combines the value's RGB with the current Alpha, dropping the value's own alpha.
                // For example, Alpha 0.5 gives (int)127.5 = 127. Pen and brush share this colour,
                // so outlines and fills both follow it.
                _color = Color.FromArgb((int)(_alpha * 255), value);

                _pen.Color = _color;
                _brush.Color = _color;
            }
        }
        public bool DeviceValid
        {
            get { return true; }
        }

        public void DrawFilledPolygon(PointF[] points) { }

        public void DrawRectangle(RectangleF rect)
        {
            lock (_gfxlock)
            {
                // Draws the outline with fast, non-antialiased settings, then sets HighQuality
                // compositing and AntiAlias whatever values were set before.
                _gfx.CompositingQuality = CompositingQuality.HighSpeed;
                _gfx.SmoothingMode = SmoothingMode.Default;
                // ResetTransform clears the translation that DrawTextureInternal leaves on _gfx.
                // Coordinates here are therefore buffer pixels plus origin and handle.
                _gfx.ResetTransform();
                _gfx.DrawRectangle(_pen, rect.X + _origin.X + _handle.X, rect.Y + _origin.Y + _handle.Y, rect.Width, rect.Height);
                _gfx.CompositingQuality = CompositingQuality.HighQuality;
                _gfx.SmoothingMode = SmoothingMode.AntiAlias;
            }
        }
        public void DrawFilledRectangle(float x, float y, float width, float height)
        {
            lock (_gfxlock)
            {
                _gfx.CompositingQuality = CompositingQuality.HighSpeed;
                _gfx.SmoothingMode = SmoothingMode.Default;
                _gfx.ResetTransform();
                // The fill starts one pixel up and left of the offset position. With zero origin
                // and handle, x 10 fills from 9.
                _gfx.FillRectangle(_brush, new RectangleF(x + _origin.X + _handle.X - 1, y + _origin.Y + _handle.Y - 1, width, height));
                _gfx.CompositingQuality = CompositingQuality.HighQuality;
                _gfx.SmoothingMode = SmoothingMode.AntiAlias;
            }
        }

        public void DrawLine(float x0, float y0, float x1, float y1)
        {
            lock (_gfxlock)
            {
                _gfx.ResetTransform();
                // Only Handle is added, and Origin does not shift lines. The current pen width and
                // colour are used.
                _gfx.DrawLine(_pen, x0 + _handle.X, y0 + _handle.Y, x1 + _handle.X, y1 + _handle.Y);
            }
        }

        public System.Drawing.Bitmap BackBufferBitmap(int x, int y,int width, int height)
        {
            lock (_gfxlock)
            {
                System.Drawing.Rectangle rect = new System.Drawing.Rectangle(x, y, width, height);
                // The rectangle must lie within the buffer. The result is a new bitmap that the
                // caller has to dispose.
                return _buffer.Clone(rect, _buffer.PixelFormat);
            }
        }

        public void SetMaskColor(Color value)
        {
            // Takes effect at the next texture draw in Mask mode.
            _maskColor = value;
        }

		public BlendMode Blending
        {
            get { return _blend; }
			set { 
                lock (_gfxlock)
                {
                    _blend = value;
                    // Alpha and Mask both blend over the buffer, and Mask's colour keying happens
                    // per texture in DrawTextureInternal. Solid uses SourceCopy, so drawn pixels
                    // replace the buffer's, alpha included.
                    switch (_blend)
                    {
                        case BlendMode.Alpha:
                            _gfx.CompositingMode = CompositingMode.SourceOver;
                            break;
                        case BlendMode.Mask:
                            _gfx.CompositingMode = CompositingMode.SourceOver;
                            break;
                        case BlendMode.Solid:
                            _gfx.CompositingMode = CompositingMode.SourceCopy;
                            break;
                    }
                }
            }
        }

        public FilterMode Filter
        {
            get { return _filter; }
            set
            {
                lock (_gfxlock)
                {
                    _filter = value;
                    // Point favours speed with nearest-neighbour sampling. Linear uses bilinear
                    // sampling at default quality. Bilinear uses high-quality bilinear sampling
                    // with high-quality compositing.
                    switch (_filter)
                    {
                        case FilterMode.Point:
                            _gfx.CompositingQuality = CompositingQuality.HighSpeed;
                            _gfx.InterpolationMode = InterpolationMode.NearestNeighbor;
                            break;
                        case FilterMode.Linear:
                            _gfx.CompositingQuality = CompositingQuality.Default;
                            _gfx.InterpolationMode = InterpolationMode.Bilinear;
                            break;
                        case FilterMode.Bilinear:
                            _gfx.CompositingQuality = CompositingQuality.HighQuality;
                            _gfx.InterpolationMode = InterpolationMode.HighQualityBilinear;
                            break;
                    }
                }
            }
        }

        public ITexture LoadTexture(System.Type type, string filename, bool automidhandle)
        {
            // Bitmap(Type, string) loads the image from an embedded resource found through the
            // given type.
            return new GDITexture(new Bitmap(type, filename)) { AutoMidHandle = automidhandle };
        }

        public ITexture LoadTexture(string filename, bool automidhandle)
        {
            return new GDITexture(new Bitmap(filename)) { AutoMidHandle = automidhandle };
        }

        /// <summary>
        /// Wraps bmp directly, so the texture and the caller share one bitmap.
        /// </summary>
        public ITexture CreateTexture(Bitmap bmp, bool automidhandle)
        {
            return new GDITexture(bmp) { AutoMidHandle = automidhandle };
        }

        public ITexture CreateTexture(int width, int height, bool automidhandle)
        {
            return new GDITexture(width, height) { AutoMidHandle = automidhandle };
        }
        /// <summary>
        /// Pool and usage are ignored and AutoMidHandle stays off, so the handle stays at (0,0).
        /// </summary>
        public ITexture CreateTexture(int width, int height, eTexturePool pool, eTextureUsage usage)
        {
            return new GDITexture(width, height);
        }

        public void DrawTextureExt(ITexture tex, float x, float y, float width, float height, PointF[] coords)
        {
            // Width, height and coords are not used. The texture is drawn at its own size with the
            // current scale and rotation.
            DrawTexture(tex, x, y);
        }

        public void DrawTexture(ITexture tex, float x, float y, float rotation, float sx, float sy)
        {
            // Scaling and Rotation are stored on the renderer and stay in effect for every later
            // texture draw until changed.
            this.Scaling = new SizeF(sx, sy);
            this.Rotation = rotation;
            DrawTexture(tex, x, y);
        }

        public void DrawTexture(ITexture tex, float x, float y, float with, float height)
        {
            DrawTextureInternal(tex, x, y, with, height);
        }

        public void DrawTexture(ITexture tex, float x, float y)
        {
            DrawTextureInternal(tex, x, y, tex.Size.Width, tex.Size.Height);
        }

        /// <summary>
        /// Draws tex with its Handle as pivot. Rotation turns the image about the handle, the
        /// handle is moved to (0,0) and Scaling is applied. The graphics transform then places that
        /// point at (x + Origin.X, y + Origin.Y). tex must be a GDITexture, or the cast below
        /// throws InvalidCastException.
        /// </summary>
        private void DrawTextureInternal(ITexture tex, float x, float y, float width, float height)
        {
            lock (_gfxlock)
            {
                //don't draw anything that isn't visible
                if (_brush.Color.A == 0)
                    return;

                ImageAttributes imageAttributes = null;
                bool useProperties = false;

                // Below full opacity, a colour matrix multiplies each pixel's alpha by the brush
                // alpha; brush alpha 128 gives 128/255, about 0.5. The brush's RGB does not tint
                // the image.
                if (_brush.Color.A < 255)
                {
                    useProperties = true;
                    ColorMatrix cmPicture = new ColorMatrix(new float[][]{
                        new float[]{1, 0, 0, 0, 0},
                        new float[]{0, 1, 0, 0, 0},
                        new float[]{0, 0, 1, 0, 0},
                        new float[]{0, 0, 0, _brush.Color.A / 255.0f, 0},
                        new float[]{0, 0, 0, 0, 1},
                    });

                    imageAttributes = new ImageAttributes();
                    imageAttributes.SetColorMatrix(cmPicture, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
                }

                Bitmap b = ((GDITexture)tex).Data;

                // MakeTransparent rewrites the texture's own bitmap, so the masked colour stays
                // transparent in later draws in any blend mode.
                if (_blend == BlendMode.Mask)
                    b.MakeTransparent(_maskColor);

                // This transform is left on _gfx after the method returns. The other drawing
                // methods reset it before drawing.
                Matrix m = new Matrix(1, 0, 0, 1, 0.0f, 0.0f);
                m.Translate(x + _origin.X, y + _origin.Y, MatrixOrder.Append);
                _gfx.Transform = m;

                Matrix m2 = new Matrix();
                m2.RotateAt(_angle, tex.Handle, MatrixOrder.Append);
                m2.Translate(-tex.Handle.X, -tex.Handle.Y, MatrixOrder.Append);
                m2.Scale(_scaleX, _scaleY, MatrixOrder.Append);

                GraphicsPath path = new GraphicsPath();
                // DrawImage maps these three points to the image's upper-left, upper-right and
                // lower-left corners. With width and height 32, handle (16,16), no rotation and
                // scale 1, they become (-16,-16), (16,-16) and (-16,16), which centres the image
                // on (x, y). Width and height are truncated to whole pixels.
                path.AddPolygon(new Point[] { new Point(0, 0), new Point((int)width, 0), new Point(0, (int)height) }); // initial rectangle
                path.Transform(m2);
                PointF[] destPara = path.PathPoints;

                // Serialises draws of the same bitmap across renderers that also lock it here.
                lock (b)
                {
                    if (useProperties == true)
                        _gfx.DrawImage(b, destPara, (RectangleF)new Rectangle(0, 0, b.Width, b.Height), GraphicsUnit.Pixel, imageAttributes);
                    else
                        _gfx.DrawImage(b, destPara);
                }

                path.Dispose();
                m2.Dispose();
                m.Dispose();
                if (imageAttributes != null)
                    imageAttributes.Dispose();

            }
        }

        /// <summary>
        /// Fills the whole buffer with ClearColor. The current transform does not affect Clear.
        /// </summary>
        public void Cls()
        {
            lock (_gfxlock)
            {
                _gfx.Clear(_clsColor);
            }
        }

		public System.Drawing.Color ClearColor
        {
            get { return _clsColor; }
            set { _clsColor = value; }
        }

        public void Flip(PaintEventArgs pe)
        {
            lock (_gfxlock)
            {
                _gfx.ResetTransform();
                // Copies the back buffer unscaled to the top-left of the paint surface. The
                // Graphics belongs to the paint event and is not disposed here.
                pe.Graphics.DrawImage(_buffer, 0, 0);
            }
        }

        public SizeF Scaling
        {
            get { return new SizeF(_scaleX, _scaleY); }
            set { _scaleX = value.Width; _scaleY = value.Height; }
        }

        public float Rotation
        {
            get { return _angle; }
            set { _angle = value; }
        }

        public float Alpha
        {
            get { return _alpha; }
            set
            {
                _alpha = value;
                // Reapplies the new opacity to pen and brush at once, keeping their RGB, so the
                // next draw uses it without setting Color again.
                _pen.Color = Color.FromArgb((int)(_alpha * 255), _pen.Color);
                _brush.Color = Color.FromArgb((int)(_alpha * 255), _brush.Color);
            }
        }

        private bool disposed = false;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Repeat calls do nothing once disposed.
            if (disposed)
                return;
            if (disposing)
            {
                if (_gfx != null)
                {
                    _gfx.Dispose();
                    _gfx = null;
                }
                if (_buffer != null && _ownsBuffer)
                    _buffer.Dispose();
                _pen.Dispose();
                _brush.Dispose();
            }
            disposed = true;
        }
        /// <summary>
        /// The finalizer leaves managed objects such as _gfx to their own finalizers.
        /// </summary>
        ~GDIRenderer()
        {
            Dispose(false);
        }

        public void DrawText(string text, float x, float y, IFont font)
        {
            lock (_gfxlock)
            {
                _gfx.ResetTransform();
                // font must be a GDIFont. The text's top-left corner is placed at the point
                // shifted by Origin and Handle.
                _gfx.DrawString(text, ((GDIFont)font).Font, _brush, new PointF(x + _origin.X + _handle.X, y + _origin.Y + _handle.Y));
            }
        }

        public IFont LoadFont(string fontfamily, float size, FontStyle style)
        {
            return new GDIFont(fontfamily, size, style);
        }

        public bool Reset()
        {
            return true; // device is always good, and no need to reset _gdi renderer
        }

        public SizeF MeasureString(string text, IFont font)
        {
            lock (_gfxlock)
            {
                _gfx.ResetTransform();
                // Measures with the buffer's own Graphics, so Init or NotifyResize has to run
                // first.
                SizeF retval = _gfx.MeasureString(text, ((GDIFont)font).Font);
                return retval;
            }
        }

        public PointF Handle
        {
            get { return _handle; }
            set { _handle = value; }
        }

        /// <summary>
        /// Flag-based and 3D textures, effects and coordinate-mapped texture drawing are not
        /// available here. These members throw NotSupportedException.
        /// </summary>
        public ITexture CreateTexture(int width, int height, eTextureFlags flags)
        {
            throw new NotSupportedException();
        }

        public ITexture3D CreateTexture3D(int width, int height, int depth)
        {
            throw new NotSupportedException();
        }
        public void DrawLine(PointF p1, PointF p2)
        {
            DrawLine(p1.X, p1.Y, p2.X, p2.Y);
        }

        public void DrawOval(float x, float y, float width, float height)
        {
            lock (_gfxlock)
            {
                this._gfx.ResetTransform();
                // Fills rather than outlines, truncates the bounds to whole pixels and ignores
                // Origin and Handle.
                this._gfx.FillEllipse(_brush, new System.Drawing.Rectangle((int)x, (int)y, (int)width, (int)height));
            }
        }

        public void DrawTexture(ITexture tex, float x, float y, float rotation, float sx, float sy, PointF[] coords)
        {
            throw new NotSupportedException();
        }

        public IEffect Effect
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        public float LineWidth
        {
            get { return _pen.Width; }
            // The pen width applies to DrawRectangle and DrawLine outlines.
            set { _pen.Width = value; }
        }

        public IEffect LoadEffect(string filename)
        {
            throw new NotSupportedException();
        }

        public void DrawPolygon(PointF[] points)
        {
            lock (_gfxlock)
            {
                this._gfx.ResetTransform();
                // Fills the polygon with the brush colour in raw buffer coordinates, ignoring
                // Origin and Handle.
                this._gfx.FillPolygon(_brush, points);
            }
        }
    }
}
