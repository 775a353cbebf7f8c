/*
 * Presents a native buffer's memory as a pointer, width, height and stride. Dispose with disposing
 * true passes the current pointer back to the buffer through Module1.SetBufferUserData.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;


namespace FilterLibNet
{
	public class BufferData : IDisposable
	{
		private unsafe brarerix.filter.buffer* _buffer;

		private unsafe byte* _ptr;

		private int _width;

		private int _height;

		private int _stride;

		internal unsafe BufferData(brarerix.filter.buffer* buffer, AccesType accesType)
		{
			_buffer = buffer;
		}

		public unsafe byte* Ptr => _ptr;

		public int Width => _width;

		public int Height => _height;

		public int Stride => _stride;

		[HandleProcessCorruptedStateExceptions]
		protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool A_0)
		{
			// When called with false, nothing is passed back to the buffer.
			if (A_0)
			{
				Module1.SetBufferUserData(_buffer, _ptr);
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
