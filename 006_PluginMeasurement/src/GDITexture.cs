/*
 * Wraps a Bitmap as an ITexture, caching its size and keeping a handle point that GDIRenderer uses
 * as pivot and anchor when it draws the texture. When AutoMidHandle is turned on, the handle moves
 * to the bitmap's centre, and both UpdateContent overloads recompute it whenever the bitmap is
 * replaced. Replacing content disposes the previous bitmap first.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

using Rendering;

namespace PluginMeasurement
{
    /// <summary>
    /// hold an image of some sort
    /// </summary>
    public class GDITexture : ITexture
    {
        [DllImport("msvcr100.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern unsafe void* memcpy(void* dest, void* src, int count);

        private Bitmap _data;
        private System.Drawing.Size _size;
        private bool _automidhandle;

        private PointF _handle = new PointF(0.0f, 0.0f);

        public GDITexture(System.Drawing.Bitmap bmp)
        {
            _data = bmp;
            _size = _data.Size;
        }

        public GDITexture(int width, int height)
        {
            _data = new System.Drawing.Bitmap(width, height);
            _size = _data.Size;
        }

        public GDITexture(string filename)
        {
            _data = new Bitmap(filename);
            _size = _data.Size;
        }

        public void Free()
        {
            _data.Dispose();
        }

        public void UpdateContent(Bitmap image)
        {
            // Passing the bitmap already held returns early, so that bitmap is not disposed and
            // then kept. A null image leaves the size empty and the handle unchanged.
            if (_data == image) return;
            ReleaseBitmap();
            _data = image;
            _size = (_data != null) ? _data.Size : Size.Empty;
            if (_automidhandle && _data != null)
            {
                // For a 64x48 bitmap the handle becomes (32, 24).
                _handle = new PointF(this.Size.Width / 2.0f, this.Size.Height / 2.0f);
            }
        }

        public void UpdateContent(IntPtr ptr, Size size, int stride)
        {
            ReleaseBitmap();
            // This Bitmap constructor draws on the memory at ptr without copying it. That memory,
            // with stride bytes per row, has to stay valid for as long as the texture uses it.
            _data = new Bitmap(size.Width, size.Height, stride,
                                          System.Drawing.Imaging.PixelFormat.Format32bppRgb, ptr);
            _size = _data.Size;
            if (_automidhandle && _data != null)
            {
                _handle = new PointF(this.Size.Width / 2.0f, this.Size.Height / 2.0f);
            }
        }

        public void ReleaseBitmap()
        {
            if (_data != null)
            {
                _data.Dispose();
            }
        }

        public System.Drawing.Size Size
        {
            get { return _size; }
        }

        public System.Drawing.Bitmap Data
        {
            get { return _data; }
        }

        public PointF Handle
        {
            get { return _handle; }
            set { _handle = value; }
        }

        /// <summary>
        /// Turning it on centres the handle only if a bitmap is loaded. Turning it off leaves the
        /// current handle in place.
        /// </summary>
        public bool AutoMidHandle { set { _automidhandle = value; if (_automidhandle && _data != null) { _handle = new PointF(this.Size.Width / 2.0f, this.Size.Height / 2.0f); } } }
    }
}
