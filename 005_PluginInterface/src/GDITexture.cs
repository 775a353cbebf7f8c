/*
 * Wraps a GDI+ Bitmap as an ITexture with a cached size and a handle point. UpdateContent swaps in
 * a new bitmap, or one built over raw 32-bit pixel memory, disposing the previous bitmap first;
 * with AutoMidHandle on, each swap recentres the handle on the image.
 */
using Rendering;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices; // for DLL import (memcpy)

namespace PluginInterface
{
	public class GDITexture : ITexture
	{
		private PointF _handle = new PointF(0, 0);

		private Bitmap _data;
		private Size _size;

		private bool _automidhandle;

		public GDITexture(Bitmap bmp)
		{
			_data = bmp;
			_size = _data.Size;
		}

		// creates a new empty texture of the given size
		public GDITexture(int width, int height)
		{
			_data = new Bitmap(width, height);
			_size = _data.Size;
		}

		// creates a texture from a file
		public GDITexture(String filename)
		{
			_data = new Bitmap(filename);
			_size = _data.Size;
		}

		// releases the texture content
		public void Free()
		{
			_data.Dispose();
		}

		// new image is evaluated
		public void UpdateContent(Bitmap image)
		{
			// NOP, if images are the same
			if (_data == image)
				return;

			ReleaseBitmap();
			_data = image;
			// A null image leaves an empty size and keeps the previous handle.
			_size = (_data != null) ? _data.Size : Size.Empty;
			if (_automidhandle && _data != null)
				_handle = new PointF(Size.Width / 2.0f, Size.Height / 2.0f);
		}

		[DllImport("msvcr100.dll", EntryPoint = "memcpy", CallingConvention = CallingConvention.Cdecl)]
		private static extern unsafe void* memcpy(void* dest, void* src, int count);

		public void UpdateContent(IntPtr ptr, Size size, int stride)
		{
			ReleaseBitmap();
			// This Bitmap reads the pixels in place at ptr, so that memory must outlive it; stride
			// is bytes per row.
			_data = new Bitmap(size.Width, size.Height, stride, PixelFormat.Format32bppRgb, ptr);
			_size = _data.Size;
			if (_automidhandle && _data != null)
				_handle = new PointF(Size.Width / 2.0f, Size.Height / 2.0f);
		}

		public void ReleaseBitmap()
		{
			if (_data != null)
				_data.Dispose();
		}

		public Size Size { get { return _size; } }

		public Bitmap Data { get { return _data; } }

		public PointF Handle { get { return _handle; } set { _handle = value; } }

		public bool AutoMidHandle
		{
			set
			{
				_automidhandle = value;
				// Setting true recentres at once, e.g. a 100x50 image gives handle (50, 25); false
				// keeps the current handle.
				if (_automidhandle && _data != null)
					_handle = new PointF(Size.Width / 2.0f, Size.Height / 2.0f);
			}
		}
	}
}
