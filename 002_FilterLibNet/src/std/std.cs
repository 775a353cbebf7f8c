/*
 * Native C++ value types as seen from managed code. exception_ptr is an 8-byte struct whose copy
 * and destroy operations forward to Module1, and AssignFrom on NativeValue does nothing.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;


namespace std
{
	[StructLayout(LayoutKind.Sequential, Size = 8)]
	[NativeCppClass]
	internal struct exception_ptr
	{
		[SpecialName]
		public unsafe static void CopyExceptionPtr(exception_ptr* A_0, exception_ptr* A_1)
		{
			Module1.__ExceptionPtrCopy(A_0, A_1);
		}

		[SpecialName]
		public unsafe static void DestroyExceptionPtr(exception_ptr* A_0)
		{
			Module1.__ExceptionPtrDestroy(A_0);
		}
	}
	[NativeCppClass]
	internal struct NativeValue
	{
		[SpecialName]
		public unsafe static void AssignFrom(NativeValue* A_0, NativeValue* A_1)
		{
		}
	}
}
