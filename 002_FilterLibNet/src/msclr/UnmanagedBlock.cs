/*
 * Releases the native block at _ptr through Module1.FreeThreadBuffer, and both Dispose paths make
 * that call. Because it is IDisposable, a marshal_context holding it in its list disposes it along
 * with the other entries.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;


namespace msclr
{
	namespace interop
	{
		internal class UnmanagedBlock : context_node_base, IDisposable
		{
			private unsafe sbyte* _ptr;

			private unsafe void FreeBlock()
			{
				Module1.FreeThreadBuffer(_ptr);
			}

			[HandleProcessCorruptedStateExceptions]
			protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool A_0)
			{
				if (A_0)
				{
					Module1.FreeThreadBuffer(_ptr);
				}
				else
				{
					FreeBlock();
				}
			}

			public void Dispose()
			{
				Dispose(true);
				GC.SuppressFinalize(this);
			}
		}
	}
}
