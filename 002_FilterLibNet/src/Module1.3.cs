/*
 * Runtime support for a mixed-mode C++ module. It starts language support and keeps a string in a
 * GC handle stored as a 32-bit int inside native memory. It also manages a reference-counted lock
 * object and growable lists of exit function pointers kept in encoded form. The init functions
 * create the lock and allocate a list of 32 four-byte entries. _atexit_helper takes that lock
 * while it appends to a list.
 */
using System;
using System.Diagnostics;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using std;


internal partial class Module1
{
	[DebuggerStepThrough]
	[SecurityCritical]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	internal unsafe static void InitializeLanguageSupport(b.LanguageSupport* A_0)
	{
		// flag records that bjd was incremented, so the catch blocks call dns only after that
		// step. In every failure, dmp receives the stored message and the exception, or null when
		// the thrown object is not an Exception.
		bool flag = false;
		RuntimeHelpers.PrepareConstrainedRegions();
		try
		{
			// The failure message is stored first so that the catch blocks can read it back
			// through GetGCRootString.
			SetGCRootString((ajw*)A_0, "The C++ module failed to load.\n");
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
			}
			finally
			{
				// Doing the increment in the finally of an empty try keeps a thread abort from
				// separating the increment from the setting of flag.
				Interlocked.Increment(ref bjd);
				flag = true;
			}
			dnn(A_0);
		}
		catch (Exception ex)
		{
			if (flag)
			{
				dns(A_0, ex);
			}
			dmp(GetGCRootString((ajw*)A_0), ex);
		}
		catch
		{
			if (flag)
			{
				dns(A_0, null);
			}
			dmp(GetGCRootString((ajw*)A_0), null);
		}
	}

	[SecuritySafeCritical]
	internal unsafe static string GetGCRootString(ajw* A_0)
	{
		// The first four bytes at A_0 hold the handle as an int. Turning that int back into a
		// GCHandle gives the string target.
		nint value = new IntPtr(*(int*)A_0);
		GCHandle gCHandle = (GCHandle)value;
		return (string)gCHandle.Target;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static ajw* SetGCRootString(ajw* A_0, string A_1)
	{
		nint value = new IntPtr(*(int*)A_0);
		GCHandle gCHandle = (GCHandle)value;
		gCHandle.Target = A_1;
		return A_0;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static void FreeGCRoot(ajw* A_0)
	{
		nint value = new IntPtr(*(int*)A_0);
		GCHandle gCHandle = (GCHandle)value;
		// The slot is zeroed after Free so that it no longer holds the freed handle.
		gCHandle.Free();
		*(int*)A_0 = 0;
	}

	[DebuggerStepThrough]
	[SecuritySafeCritical]
	internal unsafe static ajw* AllocGCRoot(ajw* A_0)
	{
		// Allocates a normal handle with no target yet and stores it as a 32-bit int.
		// SetGCRootString fills in the target later.
		IntPtr intPtr = (IntPtr)GCHandle.Alloc(null);
		*(int*)A_0 = (int)intPtr.ToPointer();
		return A_0;
	}

	[SecurityCritical]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	internal unsafe static void __ehvec_dtor(void* A_0, uint A_1, int A_2, delegate*<void*, void> A_3)
	{
		// Forwards to the overload that takes the count as uint.
		__ehvec_dtor(A_0, A_1, (uint)A_2, A_3);
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static ValueType GetLockHandle()
	{
		// Returns null when ExitListPointer is unset; otherwise it returns the GCHandle made from
		// it, boxed.
		if (ExitListPointer != null)
		{
			nint value = new IntPtr(ExitListPointer);
			return (ValueType)GCHandle.FromIntPtr(value);
		}
		return null;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static void SetLockObject(object A_0)
	{
		// The pointer is cleared before dod receives the new object.
		ExitListPointer = null;
		dod(A_0);
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsLockInitialized()
	{
		return doe() != null;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static void AddLockRef()
	{
		// The first reference creates the lock object and resets the count to zero, so the count
		// ends at 1. Later calls only add one.
		if (!IsLockInitialized())
		{
			SetLockObject(new object());
			ExitListCount = 0;
		}
		ExitListCount++;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static void RemoveLockRef()
	{
		// dof runs only when the count drops to 0, so each InitializeLock must be matched by one
		// TerminateLock.
		ExitListCount--;
		if (ExitListCount == 0)
		{
			dof();
		}
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static void EnterLock()
	{
		Monitor.Enter(doe());
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static void ExitLock()
	{
		Monitor.Exit(doe());
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool TryEnterLock()
	{
		bool result = false;
		// Returns false without blocking when no lock object exists; otherwise it waits on the
		// monitor.
		if (IsLockInitialized())
		{
			EnterLock();
			result = true;
		}
		return result;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool TryExitLock()
	{
		bool result = false;
		if (IsLockInitialized())
		{
			ExitLock();
			result = true;
		}
		return result;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool InitializeLock()
	{
		AddLockRef();
		// Adds a reference and reports whether a lock object now exists. The init functions
		// allocate their lists only when this is true.
		return IsLockInitialized();
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static void TerminateLock()
	{
		RemoveLockRef();
	}

	[SecurityCritical]
	internal unsafe static int _atexit_helper(delegate*<void> func, uint* __pexit_list_size, delegate*<void>** __ponexitend_e, delegate*<void>** __ponexitbegin_e)
	{
		delegate*<void> val = null;
		// A null function returns -1 before the lock is taken.
		if (func == null)
		{
			return -1;
		}
		// When no lock exists, nothing is added and the method returns -1.
		if (TryEnterLock())
		{
			try
			{
				try
				{
					delegate*<void>* ptr2 = (delegate*<void>*)DecodePointer(*__ponexitbegin_e);
					delegate*<void>* ptr = (delegate*<void>*)DecodePointer(*__ponexitend_e);
					// num is the used size in bytes, and num >> 2 is the number of 4-byte entries.
					// The list grows when size minus 1 is below that count, meaning every slot is
					// taken. With size 32 and 32 entries, 31 < 32 triggers growth.
					int num = (int)((byte*)ptr - (byte*)ptr2);
					if (*__pexit_list_size - 1u < (uint)(num >> 2))
					{
						try
						{
							uint num2 = *__pexit_list_size * 4;
							// Growth adds the current byte size, capped at 2048 bytes, and the
							// entry count rises by the same amount, capped at 512. So 32 entries
							// (128 bytes) become 64 entries (256 bytes), and from 512 entries on
							// each growth adds 512.
							uint num4 = (num2 < 2048u) ? num2 : 2048u;
							IntPtr intPtr = new IntPtr((int)(num2 + num4));
							IntPtr intPtr2 = new IntPtr(ptr2);
							IntPtr value = Marshal.ReAllocHGlobal(intPtr2, intPtr);
							// ReAllocHGlobal may move the block, so the end pointer is rebuilt
							// from the new start plus the saved byte offset.
							ptr = (delegate*<void>*)((byte*)value.ToPointer() + num);
							ptr2 = (delegate*<void>*)value.ToPointer();
							uint num3 = *__pexit_list_size;
							uint num5 = (512u < num3) ? 512u : num3;
							*__pexit_list_size = num3 + num5;
						}
						catch (OutOfMemoryException)
						{
							// Fallback after an out-of-memory error: grows by only 4 entries
							// (16 bytes), and the size is raised by the same 4 entries.
							IntPtr intPtr4 = new IntPtr((int)(*__pexit_list_size * 4 + 16));
							IntPtr intPtr5 = new IntPtr(ptr2);
							IntPtr value3 = Marshal.ReAllocHGlobal(intPtr5, intPtr4);
							ptr = (delegate*<void>*)((byte*)value3.ToPointer() + ((byte*)ptr - (byte*)ptr2));
							ptr2 = (delegate*<void>*)value3.ToPointer();
							*__pexit_list_size = *__pexit_list_size + 4;
						}
					}
					*ptr = func;
					ptr++;
					// val marks success. It stays null if an OutOfMemoryException escapes the
					// growth step, and then the method returns -1.
					val = func;
					*__ponexitbegin_e = (delegate*<void>*)EncodePointer(ptr2);
					*__ponexitend_e = (delegate*<void>*)EncodePointer(ptr);
				}
				catch (OutOfMemoryException)
				{
				}
			}
			finally
			{
				// The lock is released even when growth fails.
				TryExitLock();
			}
		}
		if (val == null)
		{
			return -1;
		}
		return 0;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static int _initatexit_m()
	{
		bool flag = true;
		int num = 0;
		// When the lock exists, this allocates 128 bytes for 32 four-byte entries, stores the
		// encoded pointer in both bjt and bjx, sets bju to 32 and returns 1. Otherwise it returns
		// 0.
		if (InitializeLock() == flag)
		{
			IntPtr intPtr = Marshal.AllocHGlobal(128);
			bjt = (delegate*<void>*)EncodePointer(intPtr.ToPointer());
			bjx = bjt;
			bju = 32u;
			num = 1;
		}
		return num;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static int _initatexit_app_domain()
	{
		bool flag = true;
		// Does the same setup for the app-domain list, but returns 1 even when the lock is missing
		// and nothing was allocated.
		if (InitializeLock() == flag)
		{
			IntPtr intPtr = Marshal.AllocHGlobal(128);
			__onexitbegin_app_domain = (delegate*<void>*)EncodePointer(intPtr.ToPointer());
			__onexitend_app_domain = __onexitbegin_app_domain;
			__exit_list_size_app_domain = 32u;
		}
		return 1;
	}

	[DebuggerStepThrough]
	internal static ModuleHandle GetThisModuleHandle()
	{
		return typeof(b.ThisModule).Module.ModuleHandle;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static delegate*<void*> ResolveFunctionPointer(delegate*<void*> A_0)
	{
		ModuleHandle val = GetThisModuleHandle();
		// The function pointer value is used as a metadata token of this module and resolved to
		// that method's native entry point.
		RuntimeMethodHandle val2 = val.ResolveMethodHandle((int)(void*)A_0);
		IntPtr functionPointer = val2.GetFunctionPointer();
		return (delegate*<void*>)functionPointer.ToPointer();
	}
}
