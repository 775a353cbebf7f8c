/*
 * Provides the low-level helpers behind a filter library that joins native structures with managed
 * objects: field accessors that read and write structures at fixed byte offsets, ownership moves
 * for handles, registry keys and vectors, COM string and variant copies with error reporting, and
 * a nested section profiler. Native pointers here are stored and read as 32-bit ints, so the
 * layouts assume 4-byte pointers. Managed objects (kernel lists, kernels, PropertyInfo and
 * FilterImpl instances) are kept reachable from native memory through GCHandle values held in an
 * int slot. Each slot must be filled by its Alloc helper before any Get or Set, and is cleared by
 * its Free helper. Parameter proxies link the two sides: a proxy's second word leads to a pair of
 * handles, and the typed Get/Set helpers use reflection on the held PropertyInfo against the held
 * FilterImpl.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security;
using FilterLibNet;

internal partial class Module1
{
    /// <summary>
    /// Returns _Where unchanged and ignores _Size; nothing is allocated, so the caller must supply
    /// storage of at least _Size bytes.
    /// </summary>
    internal static unsafe void* PlacementNew(uint _Size, void* _Where)
    {
        return _Where;
    }

    /// <summary>
    /// Fixed upper bound, the same for every call: int.MaxValue, 2147483647.
    /// </summary>
    internal static int MaxSize()
    {
        return int.MaxValue;
    }

    internal static unsafe void DestroyExceptionPtr(std.exception_ptr* e)
    {
        __ExceptionPtrDestroy(e);
    }

    [global::System.Runtime.CompilerServices.SpecialName]
    internal static unsafe std.exception_ptr* AssignExceptionPtr(std.exception_ptr* e, std.exception_ptr* _Rhs)
    {
        // Copies _Rhs into e through __ExceptionPtrCopy and returns e so that assignments can be
        // chained.
        __ExceptionPtrCopy(e, _Rhs);
        return e;
    }

    internal static unsafe void CopyByte(sbyte* _Left, sbyte* _Right)
    {
        *_Left = *_Right;
    }

    /// <summary>
    /// Empty body: calling this, MoveContainerBase or InitIteratorBase leaves the pointed-to memory
    /// unchanged.
    /// </summary>
    internal static unsafe void ResetContainerBase(std._Container_base0* e)
    {
    }

    internal static unsafe void MoveContainerBase(std._Container_base0* e, std._Container_base0* A_0)
    {
    }

    internal static unsafe void InitIteratorBase(std._Iterator_base0* e, void* A_0)
    {
    }

    /// <summary>
    /// Clears only the first 4-byte field of e and ignores A_0, so nothing is taken from the source
    /// and the result is the same for any A_0.
    /// </summary>
    [global::System.Runtime.CompilerServices.SpecialName]
    internal static unsafe std._Container_base12* ZeroContainerBase(std._Container_base12* e, std._Container_base12* A_0)
    {
        *(int*)e = 0;
        return e;
    }

    internal static unsafe void CopyIteratorState(std._Iterator_base12* e, std._Container_base12* _Parent)
    {
        // A null _Parent leaves e untouched; otherwise e's first word takes the parent's first
        // word.
        if ((IntPtr)_Parent != IntPtr.Zero)
        {
            *(int*)e = *(int*)_Parent;
        }
    }

    internal static uint PassCount(uint _Count)
    {
        return _Count;
    }

    internal static unsafe void* AllocateBytes(uint _Bytes)
    {
        return Module1.@new(_Bytes);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool TypeInfoEquals(type_info* e, type_info* _Other)
    {
        // Both sides are compared from 4 bytes past their start, so the leading 4 bytes of each
        // type_info take no part in the test; __std_type_info_compare returns 0 for a match.
        return __std_type_info_compare((__std_type_info_data*)((byte*)e + 4), (__std_type_info_data*)((byte*)_Other + 4)) == 0;
    }

    /// <summary>
    /// Both counters, at offsets 4 and 8, start at 1; the first word is left as the caller set it.
    /// </summary>
    internal static unsafe std._Ref_count_base* InitRefCount(std._Ref_count_base* e)
    {
        *(int*)((byte*)e + 4) = 1;
        *(int*)((byte*)e + 8) = 1;
        return e;
    }

    internal static unsafe void DestroyRefCountBase(std._Ref_count_base* e)
    {
    }

    /// <summary>
    /// Returns null for every type_info passed.
    /// </summary>
    internal static unsafe void* GetRefCountTarget(std._Ref_count_base* e, type_info* A_0)
    {
        return null;
    }

    [global::System.Runtime.CompilerServices.SpecialName]
    internal static unsafe NativeValue* AssignGq(NativeValue* e, NativeValue* A_0)
    {
        return e;
    }

    internal static int HRESULT_FROM_WIN32(uint x)
    {
        // Values that are zero or negative when read as int pass through unchanged. Any other code
        // keeps its low 16 bits and is ORed with 0x80070000; for example, 5 becomes 0x80070005,
        // and 0x12345 becomes 0x80072345.
        return (int)(((int)x <= 0) ? x : (x & 65535U) | 2147942400U);
    }

    /// <summary>
    /// Reads the int at offset 4 of the handle and casts it to the enum without checking that it
    /// names a defined member; GetImageType and GetOutputImageType do the same at offsets 8 and 12.
    /// </summary>
    internal static unsafe brarerix.filter.@base.device_type GetDeviceType(brarerix.filter.@base.filter_handle* e)
    {
        return (brarerix.filter.@base.device_type)(*(int*)((byte*)e + 4));
    }

    internal static unsafe brarerix.filter.@base.image_type GetImageType(brarerix.filter.@base.filter_handle* e)
    {
        return (brarerix.filter.@base.image_type)(*(int*)((byte*)e + 8));
    }

    internal static unsafe brarerix.filter.@base.image_type GetOutputImageType(brarerix.filter.@base.filter_handle* e)
    {
        return (brarerix.filter.@base.image_type)(*(int*)((byte*)e + 12));
    }

    /// <summary>
    /// Single time source for the profiler: StartProfile and FlushProfile subtract two of these
    /// values, so both readings must come from here.
    /// </summary>
    internal static ulong GetTimestamp()
    {
        return Module1.blx();
    }

    /// <summary>
    /// Adds e as a child of h. Child pointers live in 32 int slots starting at offset 28 of h, and
    /// the scan stops at the first slot that already holds e, so no duplicate is stored, or at the
    /// first empty slot, which then receives e.
    /// </summary>
    internal static unsafe void InsertEntryLink(win32.profile.detail.accu_section_provider.entry* h, win32.profile.detail.accu_section_provider.entry* e)
    {
        // When all 32 slots hold other entries, the loop ends and e replaces the last slot, at
        // offset 152 = 28 + 31*4, so the child stored there drops out of the list.
        int num = 0;
        int* ptr = (int*)((byte*)h + 28);
        do
        {
            int ptr2 = *ptr;
            if (ptr2 == (int)e)
            {
                return;
            }

            // Slots fill in order, so the first zero marks the end of the used children and later
            // slots are not examined.
            if (ptr2 == 0)
            {
                *(int*)(num * 4 + (byte*)h + 28) = (int)e;
                return;
            }

            // num and ptr advance together, so the write at 28 + num*4 targets the same slot that
            // ptr was reading.
            num++;
            ptr++;
        } while (num < 32);
        *(int*)((byte*)h + 152) = (int)e;
    }

    /// <summary>
    /// Adds time to the 64-bit total at offset 8 and counts the call in the int at offset 16;
    /// neither addition checks for overflow.
    /// </summary>
    internal static unsafe void AddElapsedTime(win32.profile.detail.accu_section_provider.entry* e, long time)
    {
        *(long*)((byte*)e + 8) = *(long*)((byte*)e + 8) + time;
        *(int*)((byte*)e + 16) = *(int*)((byte*)e + 16) + 1;
    }

    /// <summary>
    /// Opens a nested section in three steps. It finds or creates the entry for entry_name at the
    /// current depth (offset 10244) and links it under the current parent (offset 10240). It then
    /// makes the entry the new parent and increments the depth.
    /// </summary>
    internal static unsafe win32.profile.detail.accu_section_provider.entry* AcquireEntry(win32.profile.detail.accu_section_provider* e, sbyte* entry_name)
    {
        // 64 entries of 160 bytes fill the first 10240 bytes of the provider, so the parent
        // pointer and depth sit directly after them at 10240 and 10244.
        win32.profile.detail.accu_section_provider.entry* ptr = Module1.FindOrCreateEntry(e, entry_name, *(int*)((byte*)e + 10244));
        // A null name or a full table yields null, and in that case neither the parent nor the
        // depth changes.
        bool flag = (IntPtr)ptr == (IntPtr)((win32.profile.detail.accu_section_provider.entry*)0);
        win32.profile.detail.accu_section_provider.entry* result;
        if (flag)
        {
            result = null;
        }
        else
        {
            // At top level the parent is 0, so the entry is recorded without being linked as
            // anyone's child.
            uint num = (uint)(*(int*)((byte*)e + 10240));
            bool flag2 = num != 0U;
            if (flag2)
            {
                Module1.InsertEntryLink((win32.profile.detail.accu_section_provider.entry*)num, ptr);
            }

            *(int*)((byte*)ptr + 24) = *(int*)((byte*)e + 10240);
            *(int*)((byte*)ptr + 20) = *(int*)((byte*)e + 10244);
            // The new entry becomes the parent of the sections opened inside it.
            *(int*)((byte*)e + 10240) = (int)ptr;
            *(int*)((byte*)e + 10244) = *(int*)((byte*)e + 10244) + 1;
            // The entry now records its parent at offset 24 and its depth at offset 20. Because
            // FindOrCreateEntry compares that depth field, the same name opened at different
            // depths gets separate entries.
            result = ptr;
        }

        return result;
    }

    /// <summary>
    /// Scans the provider as a table of 64 entries, 160 bytes apart, whose first word is a name
    /// pointer.
    /// </summary>
    internal static unsafe win32.profile.detail.accu_section_provider.entry* FindOrCreateEntry(win32.profile.detail.accu_section_provider* e, sbyte* pName, int layer)
    {
        bool flag = (IntPtr)pName == (IntPtr)((sbyte*)0);
        win32.profile.detail.accu_section_provider.entry* result;
        if (flag)
        {
            result = null;
        }
        else
        {
            uint num = 0U;
            win32.profile.detail.accu_section_provider* ptr = e;
            do
            {
                // The first slot with a null name is claimed by storing pName itself, not a copy
                // of the text, so the string must stay valid while the table is in use. Because
                // slots are claimed in scan order, reaching an empty one means no match exists
                // further on.
                bool flag2 = *(int*)ptr == 0;
                if (flag2)
                {
                    *(int*)ptr = (int)pName;
                    return (win32.profile.detail.accu_section_provider.entry*)ptr;
                }

                // A match needs equal text and an equal depth at offset 20; for example, "draw"
                // opened at depth 0 and again at depth 1 ends up in two slots.
                bool flag3 = Module1.StringEquals((sbyte*)(*(int*)ptr), pName) && *(int*)((byte*)ptr + 20) == layer;
                if (flag3)
                {
                    return (win32.profile.detail.accu_section_provider.entry*)ptr;
                }

                num += 1U;
                ptr = (win32.profile.detail.accu_section_provider*)((byte*)ptr + 160);
            } while (num < 64U);
            // All 64 slots hold other names or depths, so no entry is returned.
            result = null;
        }

        return result;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool StringEquals(sbyte* s0, sbyte* s1)
    {
        // Walks both strings while the characters match and neither has ended, then compares the
        // characters where it stopped. The strings are equal only when both stop on their
        // terminating zero: "ab" against "abc" stops at 0 against 'c' and returns false, and two
        // empty strings return true.
        sbyte c = *s0;
        while (c != 0)
        {
            sbyte b = *s1;
            bool flag = b == 0 || c != b;
            if (flag)
            {
                break;
            }

            s0++;
            s1++;
            c = *s0;
        }

        return *s0 == *s1;
    }

    internal static unsafe win32.profile.detail.accu_section_provider.entry* GetEntryAt(win32.profile.detail.accu_section_provider* e, uint i)
    {
        // Entry i starts i*160 bytes into the provider, so i = 3 gives offset 480. i is not
        // checked against the 64 that GetEntryCapacity reports.
        return (win32.profile.detail.accu_section_provider.entry*)((byte*)e + (int)(i * 160U));
    }

    internal static unsafe uint GetEntryCapacity(win32.profile.detail.accu_section_provider* e)
    {
        return 64U;
    }

    /// <summary>
    /// The entry is acquired before the timestamp is read, so the lookup time is not counted in the
    /// section. The entry pointer is stored at offset 8 and the start time at offset 0.
    /// </summary>
    internal static unsafe win32.profile.accu_section_profiler* StartProfile(win32.profile.accu_section_profiler* e, sbyte* pName)
    {
        *(int*)((byte*)e + 8) = (int)Module1.AcquireEntry(Module1.bmd(), pName);
        *(long*)e = (long)Module1.GetTimestamp();
        return e;
    }

    internal static unsafe void StopProfile(win32.profile.accu_section_profiler* e)
    {
        Module1.FlushProfile(e);
    }

    internal static unsafe void FlushProfile(win32.profile.accu_section_profiler* e)
    {
        // A zero entry pointer (the name could not be recorded, or the section was already
        // flushed) makes this a no-op, so a second flush adds nothing.
        bool flag = *(int*)((byte*)e + 8) != 0;
        if (flag)
        {
            // Elapsed time is the difference of two GetTimestamp values; for example, 1500 - 1200
            // = 300 is passed with the entry to bmc, and the entry pointer is then cleared.
            long num = (long)Module1.GetTimestamp();
            Module1.bmc(Module1.bmd(), (win32.profile.detail.accu_section_provider.entry*)(*(int*)((byte*)e + 8)), num - *(long*)e);
            *(int*)((byte*)e + 8) = 0;
        }
    }

    /// <summary>
    /// ReleaseFilter, ResetFilter and CloseFilter have empty bodies and leave the filter memory
    /// unchanged.
    /// </summary>
    internal static unsafe void ReleaseFilter(brarerix.filter.filter_base* e)
    {
    }

    internal static unsafe void ResetFilter(brarerix.filter.filter_base* e)
    {
    }

    internal static unsafe void CloseFilter(brarerix.filter.filter_base* e)
    {
    }

    internal static unsafe void RaiseWin32Exception(uint dwExceptionCode, uint dwExceptionFlags)
    {
        // Raises the exception with no arguments: the argument count is 0 and the argument array
        // is null.
        RaiseException(dwExceptionCode, dwExceptionFlags, 0U, null);
    }

    internal static unsafe ATL.CAtlException* SetAtlExceptionHResult(ATL.CAtlException* e, int hr)
    {
        *(int*)e = hr;
        return e;
    }

    internal static unsafe void ConstructCriticalSection(ATL.CComCriticalSection* e)
    {
    }

    internal static unsafe int InitCriticalSectionWithError(ATL.CComCriticalSection* e)
    {
        uint num = 0U;
        // Spin count and flags are both 0. A zero return means failure, and the thread's last
        // Win32 error is then mapped to an HRESULT by the same rule as HRESULT_FROM_WIN32; success
        // returns 0.
        bool flag = Module1.InitializeCriticalSectionEx((_RTL_CRITICAL_SECTION*)e, num, 0U) == 0;
        int result;
        if (flag)
        {
            uint lastError = GetLastError();
            uint num2 = (uint)(((int)lastError <= 0) ? lastError : ((lastError & 65535U) | 2147942400U));
            result = (int)num2;
        }
        else
        {
            result = 0;
        }

        return result;
    }

    internal static unsafe int DestroyCriticalSection(ATL.CComCriticalSection* e)
    {
        // Always reports 0, because DeleteCriticalSection gives no status.
        DeleteCriticalSection((_RTL_CRITICAL_SECTION*)e);
        return 0;
    }

    internal static unsafe HINSTANCE__* GetModuleHandle(ATL.CAtlBaseModule* e)
    {
        // Returns the module handle stored at offset 4 of the module object.
        return (HINSTANCE__*)(*(int*)((byte*)e + 4));
    }

    [global::System.Runtime.CompilerServices.SpecialName]
    internal static unsafe ComBstr* AssignBstr(ComBstr* e, ComBstr* src)
    {
        // The copy is made first and stored into e even when it is null.
        char* ptr = Module1.CopyBstr(src);
        *(int*)e = (int)ptr;
        // Failure is detected only when the source held a string but the copy is null. Copying a
        // null source gives null without error; on failure, -2147024882 is passed to bmw.
        bool flag = *(int*)src != 0 && (IntPtr)ptr == IntPtr.Zero;
        if (flag)
        {
            Module1.bmw(-2147024882);
        }

        return e;
    }

    internal static unsafe char* CopyBstr(ComBstr* e)
    {
        uint num = (uint)(*(int*)e);
        // A null string copies to null. Otherwise SysStringByteLen gives the byte length and
        // SysAllocStringByteLen copies exactly that many bytes, so embedded zero characters and
        // odd byte lengths survive.
        bool flag = num == 0U;
        char* result;
        if (flag)
        {
            result = null;
        }
        else
        {
            bool flag2 = num != 0U;
            if (flag2)
            {
                result = (char*)SysAllocStringByteLen((sbyte*)(*(int*)e), SysStringByteLen((char*)num));
            }
            else
            {
                result = (char*)SysAllocStringByteLen(null, 0U);
            }
        }

        return result;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsBstrEmpty(ComBstr* e)
    {
        // Only a null pointer counts as empty; an allocated zero-length string does not.
        return *(int*)e == 0;
    }

    [global::System.Runtime.CompilerServices.SpecialName]
    internal static unsafe ATL.CComVariant* AssignVariant(ATL.CComVariant* e, ATL.CComVariant* varSrc)
    {
        *(short*)e = 0;
        // The type tag was zeroed just before this, so VariantCopy, which clears its destination
        // first, does not try to release whatever bytes e held.
        int num = Module1.CopyVariant(e, (tagVARIANT*)varSrc);
        // On a negative HRESULT the destination is left with type tag 10 and the failure code in
        // the data field at offset 8, and then bmw is called with the same code.
        bool flag = num < 0;
        if (flag)
        {
            *(short*)e = 10;
            *(int*)((byte*)e + 8) = num;
            Module1.bmw(num);
        }

        return e;
    }

    internal static unsafe int CopyVariant(ATL.CComVariant* e, tagVARIANT* pSrc)
    {
        return VariantCopy((tagVARIANT*)e, pSrc);
    }

    internal static unsafe void SetVariant(ATL.CComVariant* e, tagVARIANT* pSrc)
    {
        // Unlike AssignVariant, this does not reset e's type tag first, so e must already hold a
        // valid variant for VariantCopy to clear.
        int num = Module1.CopyVariant(e, pSrc);
        bool flag = num < 0;
        if (flag)
        {
            *(short*)e = 10;
            *(int*)((byte*)e + 8) = num;
            Module1.bmw(num);
        }
    }

    [global::System.Runtime.CompilerServices.SpecialName]
    internal static unsafe ATL.CHandle* MoveHandle(ATL.CHandle* e, ATL.CHandle* h)
    {
        // The source is read before it is zeroed and the destination is written last, so moving a
        // handle onto itself keeps the value; otherwise the source no longer holds the handle
        // afterward.
        IntPtr value = (IntPtr)((void*)(*(int*)h));
        *(int*)h = 0;
        *(int*)e = (int)value;
        return e;
    }

    /// <summary>
    /// Stores h over whatever e held, with no other action on the old value.
    /// </summary>
    internal static unsafe void AttachHandle(ATL.CHandle* e, void* h)
    {
        *(int*)e = (int)h;
    }

    internal static unsafe void* DetachHandle(ATL.CHandle* e)
    {
        // Hands the handle to the caller and leaves e holding 0.
        void* result = (void*)(*(int*)e);
        *(int*)e = 0;
        return result;
    }

    internal static unsafe ATL.CAtlReleaseManagedClassFactories* GetReleaseFactories(ATL.CAtlReleaseManagedClassFactories* e)
    {
        return e;
    }

    internal static unsafe void RegisterAtExit()
    {
        Module1._atexit_m((delegate*<void>)(&Module1.bpg));
    }

    [global::System.Runtime.CompilerServices.SpecialName]
    internal static unsafe ATL.CRegKey* MoveRegKey(ATL.CRegKey* e, ATL.CRegKey* key)
    {
        // All three fields (the key, the int at offset 4 and the transaction manager pointer) are
        // read before the source is cleared, so a self-move keeps them.
        IntPtr value = (IntPtr)((void*)(*(int*)key));
        uint num = (uint)(*(int*)((byte*)key + 4));
        ATL.CAtlTransactionManager* value2 = (ATL.CAtlTransactionManager*)(*(int*)((byte*)key + 8));
        *(int*)key = 0;
        *(int*)((byte*)key + 4) = 0;
        *(int*)((byte*)key + 8) = 0;
        *(int*)e = (int)value;
        *(int*)((byte*)e + 4) = (int)num;
        *(int*)((byte*)e + 8) = (int)value2;
        return e;
    }

    internal static unsafe HKEY__* DetachRegKey(ATL.CRegKey* e)
    {
        // Returns the key and zeroes the other two fields as well, leaving all three fields of e
        // at 0.
        IntPtr value = (IntPtr)((void*)(*(int*)e));
        *(int*)e = 0;
        *(int*)((byte*)e + 4) = 0;
        *(int*)((byte*)e + 8) = 0;
        return (HKEY__*)((void*)value);
    }

    /// <summary>
    /// Overwrites the key and resets the other two fields to 0.
    /// </summary>
    internal static unsafe void AttachRegKey(ATL.CRegKey* e, HKEY__* hKey)
    {
        *(int*)e = (int)hKey;
        *(int*)((byte*)e + 4) = 0;
        *(int*)((byte*)e + 8) = 0;
    }

    internal static unsafe int InitWinModuleLock(ATL._ATL_WIN_MODULE70* pWinModule)
    {
        // A null pointer and a first field other than 44 both return the same negative code,
        // -2147024809, without touching the structure.
        bool flag = pWinModule == null;
        int result;
        if (flag)
        {
            result = -2147024809;
        }
        else
        {
            bool flag2 = *(int*)pWinModule != 44;
            if (flag2)
            {
                result = -2147024809;
            }
            else
            {
                *(int*)((byte*)pWinModule + 28) = 0;
                // The int at offset 28 is zeroed before the critical section at offset 4 is
                // initialized, and that initialization's result becomes the return value.
                result = Module1.InitCriticalSectionWithError((ATL.CComCriticalSection*)((byte*)pWinModule + 4));
            }
        }

        return result;
    }

    internal static unsafe ID3D11Texture2D* GetTexture(tisgx.D3D11.D3D11Surface* e)
    {
        // GetTexture reads offset 16, whereas GetTextureForUpdate first calls ReleaseD3D11Surface
        // and then returns the pointer at offset 20.
        return (ID3D11Texture2D*)(*(int*)((byte*)e + 16));
    }

    internal static unsafe ID3D11Texture2D* GetTextureForUpdate(tisgx.D3D11.D3D11Surface* e)
    {
        // ReleaseD3D11Surface runs before the read, so the returned pointer is whatever offset 20
        // holds after that call.
        Module1.ReleaseD3D11Surface(e);
        return (ID3D11Texture2D*)(*(int*)((byte*)e + 20));
    }

    internal static unsafe ID3D11DeviceContext* GetDeviceContext(tisgx.D3D11.D3D11GraphicsDriver* e)
    {
        // GetDeviceContext, GetSurface, GetPixelShader and GetDevice each read one pointer at a
        // fixed offset (3320, 40, 92 and 84) with no null check and no reference count taken.
        return (ID3D11DeviceContext*)(*(int*)((byte*)e + 3320));
    }

    internal static unsafe tisgx.D3D11.D3D11Surface* GetSurface(brarerix.filter.d3d11.buffer_d3d11* e)
    {
        return (tisgx.D3D11.D3D11Surface*)(*(int*)((byte*)e + 40));
    }

    internal static unsafe tisgx.D3D11.D3D11PixelShader* GetPixelShader(brarerix.filter.d3d11.filter_d3d11* e)
    {
        return (tisgx.D3D11.D3D11PixelShader*)(*(int*)((byte*)e + 92));
    }

    internal static unsafe brarerix.filter.d3d11.device_d3d11* GetDevice(brarerix.filter.d3d11.filter_d3d11* e)
    {
        return (brarerix.filter.d3d11.device_d3d11*)(*(int*)((byte*)e + 84));
    }

    /// <summary>
    /// Runs CloseDevice, then frees the 16-byte block only when bit 0 of A_0 is set; e is returned
    /// either way.
    /// </summary>
    internal static unsafe void* DeleteDevice(brarerix.filter.device* e, uint A_0)
    {
        Module1.CloseDevice(e);
        bool flag = (A_0 & 1U) != 0U;
        if (flag)
        {
            Module1.delete(e, 16U);
        }

        return e;
    }

    /// <summary>
    /// Frees the GCHandle in the proxy's first word, then releases the 4-byte proxy when bit 0 of
    /// A_0 is set; ReleaseKernelProxy does only the first step.
    /// </summary>
    internal static unsafe void* DeleteKernelProxy(FilterLibNet.KernelProxyCPU* e, uint A_0)
    {
        Module1.FreeManagedCpuKernelHandle((jl*)e);
        bool flag = (A_0 & 1U) != 0U;
        if (flag)
        {
            Module1.delete(e, 4U);
        }

        return e;
    }

    internal static unsafe void ReleaseKernelProxy(FilterLibNet.KernelProxyCPU* e)
    {
        Module1.FreeManagedCpuKernelHandle((jl*)e);
    }

    /// <summary>
    /// The buffer-handle release callbacks for dx, dy, dz and ea have empty bodies.
    /// </summary>
    internal static unsafe void ReleaseBufferHandleDx(FilterLibNet.m.__l2.dx* e, brarerix.filter.@base.buffer_handle* A_0)
    {
    }

    internal static unsafe void ReleaseBufferHandleDy(FilterLibNet.m.__l2.dy* e, brarerix.filter.@base.buffer_handle* A_0)
    {
    }

    internal static unsafe void ReleaseBuffer(brarerix.filter.buffer* e)
    {
        // The storage pointer at offset 4 is passed to bkz only when it is non-zero, so an empty
        // buffer releases nothing; FreeStorageIz and FreeStorageJa follow the same rule.
        uint num = (uint)(*(int*)((byte*)e + 4));
        bool flag = num != 0U;
        if (flag)
        {
            Module1.bkz((void*)num);
        }
    }

    internal static unsafe void ReleaseBufferHandleDz(FilterLibNet.o.__l2.dz* e, brarerix.filter.@base.buffer_handle* A_0)
    {
    }

    internal static unsafe void ReleaseBufferHandleEa(FilterLibNet.o.__l2.ea* e, brarerix.filter.@base.buffer_handle* A_0)
    {
    }

    internal static unsafe void SetIntParam(FilterLibNet.l.__l2.ec* e, int v)
    {
        // The proxy's second word, copied in by InitIntParamProxy, is read as an ir that holds the
        // filter and property handles, so the value reaches the managed property through
        // SetPropertyInt.
        Module1.SetPropertyInt((FilterLibNet.ir*)(*(int*)((byte*)e + 4)), v);
    }

    /// <summary>
    /// Stores the owning NativeFilterImpl in the first word and copies the pointer that h points to
    /// into the second, so later changes to *h do not reach this proxy. The reader and the float,
    /// bool and list variants use the same two-word layout.
    /// </summary>
    internal static unsafe FilterLibNet.l.__l2.ec* InitIntParamProxy(FilterLibNet.l.__l2.ec* e, FilterLibNet.NativeFilterImpl* _This, FilterLibNet.int_param_proxy** h)
    {
        *(int*)e = (int)_This;
        *(int*)((byte*)e + 4) = *(int*)h;
        return e;
    }

    internal static unsafe int GetIntParam(FilterLibNet.l.__l2.eb* e)
    {
        return Module1.GetPropertyInt((FilterLibNet.ir*)(*(int*)((byte*)e + 4)));
    }

    internal static unsafe FilterLibNet.l.__l2.eb* InitIntParamReader(FilterLibNet.l.__l2.eb* e, FilterLibNet.NativeFilterImpl* _This, FilterLibNet.int_param_proxy** h)
    {
        *(int*)e = (int)_This;
        *(int*)((byte*)e + 4) = *(int*)h;
        return e;
    }

    internal static unsafe void DisposeLz(std.ig* e)
    {
        Module1.cce((NodeG*)e);
    }

    internal static unsafe void DisposeMa(std.ih* e)
    {
        Module1.cch((NodeH*)e);
    }

    internal static unsafe void SetFloatParam(FilterLibNet.f.__l2.ee* e, float v)
    {
        Module1.SetPropertyFloat((FilterLibNet.it*)(*(int*)((byte*)e + 4)), v);
    }

    internal static unsafe FilterLibNet.f.__l2.ee* InitFloatParamProxy(FilterLibNet.f.__l2.ee* e, FilterLibNet.NativeFilterImpl* _This, FilterLibNet.float_param_proxy** h)
    {
        *(int*)e = (int)_This;
        *(int*)((byte*)e + 4) = *(int*)h;
        return e;
    }

    internal static unsafe float GetFloatParam(FilterLibNet.f.__l2.ed* e)
    {
        return Module1.GetPropertyFloat((FilterLibNet.it*)(*(int*)((byte*)e + 4)));
    }

    internal static unsafe FilterLibNet.f.__l2.ed* InitFloatParamReader(FilterLibNet.f.__l2.ed* e, FilterLibNet.NativeFilterImpl* _This, FilterLibNet.float_param_proxy** h)
    {
        *(int*)e = (int)_This;
        *(int*)((byte*)e + 4) = *(int*)h;
        return e;
    }

    internal static unsafe void DisposeLw(std.ii* e)
    {
        Module1.cby((NodeE*)e);
    }

    internal static unsafe void DisposeLx(std.ij* e)
    {
        Module1.ccb((NodeF*)e);
    }

    internal static unsafe void SetBoolParam(FilterLibNet.g.__l2.eg* e, [MarshalAs(UnmanagedType.U1)] bool v)
    {
        // The bool crosses as one byte (U1), the same marshaling that GetBoolParam uses for its
        // return value.
        Module1.SetPropertyBool((FilterLibNet.iu*)(*(int*)((byte*)e + 4)), v);
    }

    internal static unsafe FilterLibNet.g.__l2.eg* InitBoolParamProxy(FilterLibNet.g.__l2.eg* e, FilterLibNet.NativeFilterImpl* _This, FilterLibNet.bool_param_proxy** h)
    {
        *(int*)e = (int)_This;
        *(int*)((byte*)e + 4) = *(int*)h;
        return e;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool GetBoolParam(FilterLibNet.g.__l2.ef* e)
    {
        return Module1.GetPropertyBool((FilterLibNet.iu*)(*(int*)((byte*)e + 4)));
    }

    internal static unsafe FilterLibNet.g.__l2.ef* InitBoolParamReader(FilterLibNet.g.__l2.ef* e, FilterLibNet.NativeFilterImpl* _This, FilterLibNet.bool_param_proxy** h)
    {
        *(int*)e = (int)_This;
        *(int*)((byte*)e + 4) = *(int*)h;
        return e;
    }

    internal static unsafe void DisposeLt(std.ik* e)
    {
        Module1.cbs((NodeC*)e);
    }

    internal static unsafe void DisposeLu(std.il* e)
    {
        Module1.cbv((NodeD*)e);
    }

    internal static unsafe FilterLibNet.j.__l2.ei* InitListParamProxy(FilterLibNet.j.__l2.ei* e, FilterLibNet.NativeFilterImpl* _This, FilterLibNet.list_param_proxy** h)
    {
        *(int*)e = (int)_This;
        *(int*)((byte*)e + 4) = *(int*)h;
        return e;
    }

    internal static unsafe FilterLibNet.j.__l2.eh* InitListParamReader(FilterLibNet.j.__l2.eh* e, FilterLibNet.NativeFilterImpl* _This, FilterLibNet.list_param_proxy** h)
    {
        *(int*)e = (int)_This;
        *(int*)((byte*)e + 4) = *(int*)h;
        return e;
    }

    internal static unsafe void DisposeLr(std.im* e)
    {
        Module1.cbm((NodeA*)e);
    }

    internal static unsafe void DisposeLs(std.io* e)
    {
        Module1.cbp((NodeB*)e);
    }

    internal static unsafe void SetKernelDescs(FilterLibNet.NativeFilterImpl* e, List<FilterLibNet.FilterImplKernelFactory> kernelDescs)
    {
        // Stores kernelDescs as the target of the GCHandle slot at offset 56, which
        // AllocManagedListHandle must already have filled.
        Module1.SetManagedList((jj*)((byte*)e + 56), kernelDescs);
    }

    internal static unsafe void* DeletePipeline(brarerix.filter.filter_pipeline* e, uint A_0)
    {
        // DisposePipeline runs first, then the 116-byte block is freed only when bit 0 of A_0 is
        // set.
        Module1.DisposePipeline(e);
        bool flag = (A_0 & 1U) != 0U;
        if (flag)
        {
            Module1.delete(e, 116U);
        }

        return e;
    }

    internal static unsafe brarerix.filter.buffer* GetBufferPointer(std.iv* e)
    {
        return (brarerix.filter.buffer*)(*(int*)e);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsNotEqual(std.iw* e, std.iw* _Right)
    {
        // Compares only the first pointer-sized field of each iterator.
        return *(int*)e != *(int*)_Right;
    }

    internal static unsafe brarerix.filter.filter_parameter_interface** GetParameterSlot(std.ix* e)
    {
        // Adds 8 to the stored node address, giving a pointer to the value held 8 bytes into that
        // node.
        return (brarerix.filter.filter_parameter_interface**)(*(int*)e + 8);
    }

    internal static unsafe float* GetElementAt(IterBase* e, uint _Pos)
    {
        // Indexes 4-byte floats from the start pointer in the first word; _Pos is not checked
        // against GetElementCount.
        return (float*)((int)(_Pos * 4U) + *(int*)e);
    }

    internal static unsafe uint GetElementCount(IterBase* e)
    {
        // Count is (last - first) / 4; for example, first 0x1000 and last 0x1010 give 16 >> 2 = 4
        // floats. The third word, the capacity end, is not used.
        return (uint)(*(int*)((byte*)e + 4) - *(int*)e) >> 2;
    }

    internal static unsafe std.aj.__l2.ej* InitVectorIterator(std.aj.__l2.ej* e, IterBase* _This)
    {
        *(int*)e = (int)_This;
        return e;
    }

    internal static unsafe void DisposeVector(IterBase* e)
    {
        Module1.byr(e);
    }

    /// <summary>
    /// Takes all three pointers from _Right and zeroes them there, so the storage has one holder
    /// and _Right is left empty.
    /// </summary>
    internal static unsafe IterBase* MoveVector(IterBase* e, IterBase* _Right)
    {
        *(int*)e = *(int*)_Right;
        *(int*)((byte*)e + 4) = *(int*)((byte*)_Right + 4);
        *(int*)((byte*)e + 8) = *(int*)((byte*)_Right + 8);
        *(int*)_Right = 0;
        *(int*)((byte*)_Right + 4) = 0;
        *(int*)((byte*)_Right + 8) = 0;
        return e;
    }

    /// <summary>
    /// Zeroes the three pointers without freeing anything, so any storage they referenced must
    /// already be released or held elsewhere; ResetVectorJb, ResetVectorJd, ResetVectorJf and
    /// ResetVectorJh do the same for their vector types.
    /// </summary>
    internal static unsafe IterBase* ClearVector(IterBase* e)
    {
        *(int*)e = 0;
        *(int*)((byte*)e + 4) = 0;
        *(int*)((byte*)e + 8) = 0;
        return e;
    }

    internal static unsafe FilterLibNet.NativeFilterKernelD3D11* GetKernelPointer(std.iy* e)
    {
        return (FilterLibNet.NativeFilterKernelD3D11*)(*(int*)e);
    }

    internal static unsafe void FreeStorageIz(std.iz* e)
    {
        uint num = (uint)(*(int*)((byte*)e + 4));
        bool flag = num != 0U;
        if (flag)
        {
            Module1.bkz((void*)num);
        }
    }

    internal static unsafe void FreeStorageJa(std.ja* e)
    {
        uint num = (uint)(*(int*)((byte*)e + 4));
        bool flag = num != 0U;
        if (flag)
        {
            Module1.bkz((void*)num);
        }
    }

    internal static unsafe void AssignVectorJbJc(std.jb* e, ListParamNode* _Val)
    {
        Module1.bsv(e, _Val);
    }

    internal static unsafe void DisposeVectorJb(std.jb* e)
    {
        Module1.bzh(e);
    }

    internal static unsafe std.jb* ResetVectorJb(std.jb* e)
    {
        *(int*)e = 0;
        *(int*)((byte*)e + 4) = 0;
        *(int*)((byte*)e + 8) = 0;
        return e;
    }

    /// <summary>
    /// A null first word means there is no storage and nothing is passed on; otherwise the pointer
    /// goes to bzk. DisposeVectorJe, DisposeVectorJg and DisposeVectorJi follow the same pattern
    /// with their own helpers.
    /// </summary>
    internal static unsafe void DisposeVectorJc(ListParamNode* e)
    {
        int num = *(int*)e;
        bool flag = num != 0;
        if (flag)
        {
            Module1.bzk((std.og*)e, num);
        }
    }

    internal static unsafe void AssignVectorJdJe(MapVector* e, BoolParamNode* _Val)
    {
        Module1.btb(e, _Val);
    }

    internal static unsafe void DisposeVectorJd(MapVector* e)
    {
        Module1.bzp(e);
    }

    internal static unsafe MapVector* ResetVectorJd(MapVector* e)
    {
        *(int*)e = 0;
        *(int*)((byte*)e + 4) = 0;
        *(int*)((byte*)e + 8) = 0;
        return e;
    }

    internal static unsafe void DisposeVectorJe(BoolParamNode* e)
    {
        int num = *(int*)e;
        bool flag = num != 0;
        if (flag)
        {
            Module1.bzs((std.oi*)e, num);
        }
    }

    internal static unsafe void AssignVectorJfJg(TableVector* e, FloatParamNode* _Val)
    {
        Module1.bth(e, _Val);
    }

    internal static unsafe void DisposeVectorJf(TableVector* e)
    {
        Module1.bzx(e);
    }

    internal static unsafe TableVector* ResetVectorJf(TableVector* e)
    {
        *(int*)e = 0;
        *(int*)((byte*)e + 4) = 0;
        *(int*)((byte*)e + 8) = 0;
        return e;
    }

    internal static unsafe void DisposeVectorJg(FloatParamNode* e)
    {
        int num = *(int*)e;
        bool flag = num != 0;
        if (flag)
        {
            Module1.caa((std.ok*)e, num);
        }
    }

    internal static unsafe void AssignVectorJhJi(ListVector* e, IntParamNode* _Val)
    {
        Module1.btn(e, _Val);
    }

    internal static unsafe void DisposeVectorJh(ListVector* e)
    {
        Module1.caf(e);
    }

    internal static unsafe ListVector* ResetVectorJh(ListVector* e)
    {
        *(int*)e = 0;
        *(int*)((byte*)e + 4) = 0;
        *(int*)((byte*)e + 8) = 0;
        return e;
    }

    internal static unsafe void DisposeVectorJi(IntParamNode* e)
    {
        int num = *(int*)e;
        bool flag = num != 0;
        if (flag)
        {
            Module1.cai((std.om*)e, num);
        }
    }

    [SecuritySafeCritical]
    internal static unsafe List<FilterLibNet.FilterImplKernelFactory> GetManagedList(jj* e)
    {
        // The slot holds the GCHandle as an int, and FromIntPtr rebuilds it. The cast throws if
        // the target is another type, and a null target returns null.
        IntPtr ptr = new IntPtr(*(int*)e);
        GCHandle gchandle = GCHandle.FromIntPtr(ptr);
        return (List<FilterLibNet.FilterImplKernelFactory>)gchandle.Target;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe jj* SetManagedList(jj* e, List<FilterLibNet.FilterImplKernelFactory> t)
    {
        IntPtr ptr = new IntPtr(*(int*)e);
        GCHandle gchandle = GCHandle.FromIntPtr(ptr);
        // Changes only the target of the existing handle; no handle is allocated or freed, so the
        // slot value stays the same.
        gchandle.Target = t;
        return e;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void FreeManagedListHandle(jj* e)
    {
        IntPtr ptr = new IntPtr(*(int*)e);
        GCHandle gchandle = GCHandle.FromIntPtr(ptr);
        // After Free the slot is set to 0, so the handle cannot be freed twice through this slot;
        // a later Get or Set would call FromIntPtr on zero, which throws.
        gchandle.Free();
        *(int*)e = 0;
    }

    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal static unsafe jj* AllocManagedListHandle(jj* e)
    {
        // Alloc(null) creates a normal handle with no target yet, so a Get before any Set returns
        // null. The handle's IntPtr is narrowed to an int for storage.
        IntPtr intPtr = GCHandle.ToIntPtr(GCHandle.Alloc(null));
        *(int*)e = (int)intPtr.ToPointer();
        return e;
    }

    [SecuritySafeCritical]
    internal static unsafe FilterKernelD3D112 GetManagedKernel(jk* e)
    {
        // Follows the same slot protocol as the list handle: Alloc, then Set or Get, then Free
        // once.
        IntPtr ptr = new IntPtr(*(int*)e);
        GCHandle gchandle = GCHandle.FromIntPtr(ptr);
        return (FilterKernelD3D112)gchandle.Target;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe jk* SetManagedKernel(jk* e, FilterKernelD3D112 t)
    {
        IntPtr ptr = new IntPtr(*(int*)e);
        GCHandle gchandle = GCHandle.FromIntPtr(ptr);
        gchandle.Target = t;
        return e;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void FreeManagedKernelHandle(jk* e)
    {
        IntPtr ptr = new IntPtr(*(int*)e);
        GCHandle gchandle = GCHandle.FromIntPtr(ptr);
        gchandle.Free();
        *(int*)e = 0;
    }

    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal static unsafe jk* AllocManagedKernelHandle(jk* e)
    {
        IntPtr intPtr = GCHandle.ToIntPtr(GCHandle.Alloc(null));
        *(int*)e = (int)intPtr.ToPointer();
        return e;
    }

    [SecuritySafeCritical]
    internal static unsafe FilterLibNet.FilterKernelCPU GetManagedCpuKernel(jl* e)
    {
        // Follows the same slot protocol for CPU kernels; FreeManagedCpuKernelHandle is also what
        // DeleteKernelProxy and ReleaseKernelProxy call.
        IntPtr ptr = new IntPtr(*(int*)e);
        GCHandle gchandle = GCHandle.FromIntPtr(ptr);
        return (FilterLibNet.FilterKernelCPU)gchandle.Target;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe jl* SetManagedCpuKernel(jl* e, FilterLibNet.FilterKernelCPU t)
    {
        IntPtr ptr = new IntPtr(*(int*)e);
        GCHandle gchandle = GCHandle.FromIntPtr(ptr);
        gchandle.Target = t;
        return e;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void FreeManagedCpuKernelHandle(jl* e)
    {
        IntPtr ptr = new IntPtr(*(int*)e);
        GCHandle gchandle = GCHandle.FromIntPtr(ptr);
        gchandle.Free();
        *(int*)e = 0;
    }

    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal static unsafe jl* AllocManagedCpuKernelHandle(jl* e)
    {
        IntPtr intPtr = GCHandle.ToIntPtr(GCHandle.Alloc(null));
        *(int*)e = (int)intPtr.ToPointer();
        return e;
    }

    internal static unsafe void SetPropertyBool(FilterLibNet.iu* e, [MarshalAs(UnmanagedType.U1)] bool v)
    {
        // The filter handle sits in the first word and the PropertyInfo handle at offset 4.
        // SetValue boxes v, and reflection throws if the property type does not accept a bool.
        Module1.GetPropertyInfo((jm*)((byte*)e + 4)).SetValue(Module1.GetFilterImpl((jn*)e), v);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool GetPropertyBool(FilterLibNet.iu* e)
    {
        // GetValue returns an object that is unboxed to bool, so the property must be exactly
        // bool; an int-typed property would throw InvalidCastException.
        return (bool)Module1.GetPropertyInfo((jm*)((byte*)e + 4)).GetValue(Module1.GetFilterImpl((jn*)e));
    }

    internal static unsafe void SetPropertyFloat(FilterLibNet.it* e, float v)
    {
        Module1.GetPropertyInfo((jm*)((byte*)e + 4)).SetValue(Module1.GetFilterImpl((jn*)e), v);
    }

    internal static unsafe float GetPropertyFloat(FilterLibNet.it* e)
    {
        // Uses the same two-handle layout; unboxing to float requires the property to be exactly
        // float, so a double property would throw.
        return (float)Module1.GetPropertyInfo((jm*)((byte*)e + 4)).GetValue(Module1.GetFilterImpl((jn*)e));
    }

    internal static unsafe void SetPropertyInt(FilterLibNet.ir* e, int v)
    {
        Module1.GetPropertyInfo((jm*)((byte*)e + 4)).SetValue(Module1.GetFilterImpl((jn*)e), v);
    }

    internal static unsafe int GetPropertyInt(FilterLibNet.ir* e)
    {
        return (int)Module1.GetPropertyInfo((jm*)((byte*)e + 4)).GetValue(Module1.GetFilterImpl((jn*)e));
    }

    [SecuritySafeCritical]
    internal static unsafe PropertyInfo GetPropertyInfo(jm* e)
    {
        // Rebuilds the handle from the first word; the cast to PropertyInfo fails if another
        // object was stored there.
        IntPtr ptr = new IntPtr(*(int*)e);
        GCHandle gchandle = GCHandle.FromIntPtr(ptr);
        return (PropertyInfo)gchandle.Target;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe jm* SetPropertyInfo(jm* e, PropertyInfo t)
    {
        IntPtr ptr = new IntPtr(*(int*)e);
        GCHandle gchandle = GCHandle.FromIntPtr(ptr);
        gchandle.Target = t;
        return e;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static unsafe void FreePropertyInfoHandle(jm* e)
    {
        IntPtr ptr = new IntPtr(*(int*)e);
        GCHandle gchandle = GCHandle.FromIntPtr(ptr);
        gchandle.Free();
        *(int*)e = 0;
    }

    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal static unsafe jm* AllocPropertyInfoHandle(jm* e)
    {
        // Allocates the slot's handle; SetPropertyInfo must fill it before the property accessors
        // above use it.
        IntPtr intPtr = GCHandle.ToIntPtr(GCHandle.Alloc(null));
        *(int*)e = (int)intPtr.ToPointer();
        return e;
    }

    [SecuritySafeCritical]
    internal static unsafe FilterLibNet.FilterImpl GetFilterImpl(jn* e)
    {
        // Reads the filter handle from the first word, the slot that the property helpers pass as
        // (jn*)e.
        IntPtr ptr = new IntPtr(*(int*)e);
        GCHandle gchandle = GCHandle.FromIntPtr(ptr);
        return (FilterLibNet.FilterImpl)gchandle.Target;
    }
}
