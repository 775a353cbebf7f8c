/*
 * Copies a managed string into native memory as null-terminated UTF-16, writes the native pointer
 * into the caller's char* slot, and frees that memory on Dispose.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;


namespace msclr
{
	namespace interop
	{
		internal class UnmanagedUnicodeString : context_node_base, IDisposable
		{
			private nint _ip;

			public unsafe UnmanagedUnicodeString(char** _to_object, string _from_object)
			{
				// A null string gives IntPtr.Zero, so the caller's slot receives a null pointer
				// and FreeString has nothing to free.
				IntPtr intPtr = Marshal.StringToHGlobalUni(_from_object);
				_ip = intPtr;
				*_to_object = (char*)((IntPtr)_ip).ToPointer();
			}

			/// <summary>
			/// _ip is reset after freeing, so a second Dispose frees nothing.
			/// </summary>
			private void FreeString()
			{
				if (_ip != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(_ip);
					_ip = IntPtr.Zero;
				}
			}

			[HandleProcessCorruptedStateExceptions]
			protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool A_0)
			{
				if (A_0)
				{
					FreeString();
				}
				else
				{
					FreeString();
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
