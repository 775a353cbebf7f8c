using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace BRARERIX.Helper
{
    /// <summary>
    /// Package of native methods.
    /// </summary>
    public static class Native
    {
        /// <summary>
        /// Copy specified number of bytes from source to destination.
        /// </summary>
        /// <param name="dest"></param>
        /// <param name="src"></param>
        /// <param name="bytes"></param>
        public static unsafe void Copy(void* dest, void* src, int bytes)
        {
            // The 32-bit count widens to the 64-bit parameter; no checks are made on the pointers
            // or size.
            NativeMethods.CopyMemory(dest, src, bytes);
        }

        private static class NativeMethods
        {
            /// <summary>
            /// Calls the C runtime memcpy, so source and destination must not overlap.
            /// </summary>
            [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "memcpy")]
            internal static unsafe extern void* CopyMemory(void* dest, void* src, Int64 count);
        }
    }
}
