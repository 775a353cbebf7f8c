// STAND-IN: the C++ runtime, STL, ATL and Win32 functions and data that FilterLibNet's native code
// calls (FilterLibNet was a C++/CLI assembly) and no file holds. Operator new and delete are real
// (zeroed native memory); no public path reaches the rest, so each throws NotSupportedException
// naming itself. Compiled into 002's assembly.
using System;
using System.Runtime.InteropServices;

internal partial class Module1
{
    /// <summary>
    /// Zeroes every byte of the block, unlike C++ operator new, which leaves new memory
    /// uninitialised; a failed allocation throws OutOfMemoryException from AllocHGlobal instead of
    /// std::bad_alloc.
    /// </summary>
    internal static unsafe void* @new(uint size)
    {
        var p = (byte*)Marshal.AllocHGlobal((int)size);
        for (uint i = 0; i < size; i++)
            p[i] = 0;
        return p;
    }

    internal static unsafe void delete(void* p, uint size)
    {
        Marshal.FreeHGlobal((IntPtr)p);
    }

    static Exception Missing(string name)
    {
        return new NotSupportedException(name + " is not available: the C++ runtime is not here.");
    }

    internal static int ExitListCount;
    internal static unsafe void* ExitListPointer;
    internal static unsafe delegate*<void>* __onexitbegin_app_domain;
    internal static unsafe delegate*<void>* __onexitend_app_domain;
    internal static uint __exit_list_size_app_domain;
    internal static unsafe delegate*<void>* bjt;
    internal static unsafe delegate*<void>* bjx;
    internal static uint bju;
    internal static int bjd;

    /// <summary>
    /// The C runtime's free releases the block; here it throws NotSupportedException, so nothing is
    /// released through it.
    /// </summary>
    internal static unsafe void free(void* p) { throw Missing(nameof(free)); }
    internal static unsafe void FreeThreadBuffer(void* p) { throw Missing(nameof(FreeThreadBuffer)); }
    internal static unsafe void* AllocateBlock(uint size) { throw Missing(nameof(AllocateBlock)); }
    internal static unsafe PoolSlot* AllocatePool(PoolBase* e, uint count) { throw Missing(nameof(AllocatePool)); }
    internal static unsafe RecordSlot* AllocateRecords(RecordBase* e, uint count) { throw Missing(nameof(AllocateRecords)); }
    internal static unsafe void* cyc(uint count) { throw Missing(nameof(cyc)); }
    internal static unsafe void bkz(void* p) { throw Missing(nameof(bkz)); }
    internal static unsafe void bkz(uint p) { bkz((void*)p); }
    internal static ulong blx() { throw Missing(nameof(blx)); }
    internal static unsafe win32.profile.detail.accu_section_provider* bmd() { throw Missing(nameof(bmd)); }
    internal static unsafe void bmc(win32.profile.detail.accu_section_provider* e, win32.profile.detail.accu_section_provider.entry* entry, long ticks) { throw Missing(nameof(bmc)); }
    internal static void bmw(int hr) { throw Missing(nameof(bmw)); }
    internal static void bpg() { throw Missing(nameof(bpg)); }
    internal static unsafe int _atexit_m(delegate*<void> func) { throw Missing(nameof(_atexit_m)); }
    internal static unsafe void bsv(void* e, void* value) { throw Missing(nameof(bsv)); }
    internal static unsafe void btb(void* e, void* value) { throw Missing(nameof(btb)); }
    internal static unsafe void bth(void* e, void* value) { throw Missing(nameof(bth)); }
    internal static unsafe void btn(void* e, void* value) { throw Missing(nameof(btn)); }
    internal static unsafe void bvi(void* e, void* value) { throw Missing(nameof(bvi)); }
    internal static unsafe void byr(void* e) { throw Missing(nameof(byr)); }
    internal static unsafe void bzh(void* e) { throw Missing(nameof(bzh)); }
    internal static unsafe void bzk(void* e, int count) { throw Missing(nameof(bzk)); }
    internal static unsafe void bzp(void* e) { throw Missing(nameof(bzp)); }
    internal static unsafe void bzs(void* e, int count) { throw Missing(nameof(bzs)); }
    internal static unsafe void bzx(void* e) { throw Missing(nameof(bzx)); }
    internal static unsafe void caa(void* e, int count) { throw Missing(nameof(caa)); }
    internal static unsafe void caf(void* e) { throw Missing(nameof(caf)); }
    internal static unsafe void cai(void* e, int count) { throw Missing(nameof(cai)); }
    internal static unsafe void cau(void* e) { throw Missing(nameof(cau)); }
    internal static unsafe void cbj(void* e) { throw Missing(nameof(cbj)); }
    internal static unsafe void cbm(void* e) { throw Missing(nameof(cbm)); }
    internal static unsafe void cbp(void* e) { throw Missing(nameof(cbp)); }
    internal static unsafe void cbs(void* e) { throw Missing(nameof(cbs)); }
    internal static unsafe void cbv(void* e) { throw Missing(nameof(cbv)); }
    internal static unsafe void cby(void* e) { throw Missing(nameof(cby)); }
    internal static unsafe void ccb(void* e) { throw Missing(nameof(ccb)); }
    internal static unsafe void cce(void* e) { throw Missing(nameof(cce)); }
    internal static unsafe void cch(void* e) { throw Missing(nameof(cch)); }
    internal static unsafe void cdb(void* e, uint count, sbyte ch) { throw Missing(nameof(cdb)); }
    internal static void cga() { throw Missing(nameof(cga)); }
    internal static unsafe void cgj(void* e) { throw Missing(nameof(cgj)); }
    internal static unsafe void cgm(void* e) { throw Missing(nameof(cgm)); }
    internal static void cgw() { throw Missing(nameof(cgw)); }
    internal static unsafe void cog(void* e, uint last, void* value) { throw Missing(nameof(cog)); }
    internal static unsafe void dsf(uint where, void* value) { throw Missing(nameof(dsf)); }
    internal static unsafe void dsf(int where, void* value) { dsf((uint)where, value); }
    internal static void dmp(string root, Exception ex) { throw Missing(nameof(dmp)); }
    internal static unsafe void dnn(b.LanguageSupport* e) { throw Missing(nameof(dnn)); }
    internal static unsafe void dns(b.LanguageSupport* e, Exception ex) { throw Missing(nameof(dns)); }
    internal static void dod(object lockObject) { throw Missing(nameof(dod)); }
    internal static object doe() { throw Missing(nameof(doe)); }
    internal static void dof() { throw Missing(nameof(dof)); }
    /// <summary>
    /// Win32 EncodePointer and DecodePointer return the encoded or decoded pointer; in this stub
    /// both throw.
    /// </summary>
    internal static unsafe void* DecodePointer(void* p) { throw Missing(nameof(DecodePointer)); }
    internal static unsafe void* EncodePointer(void* p) { throw Missing(nameof(EncodePointer)); }
    /// <summary>
    /// Win32 GetLastError returns the calling thread's last error code; in this stub it throws.
    /// </summary>
    internal static uint GetLastError() { throw Missing(nameof(GetLastError)); }
    internal static unsafe void RaiseException(uint code, uint flags, uint count, uint* arguments) { throw Missing(nameof(RaiseException)); }
    internal static unsafe int InitializeCriticalSectionEx(_RTL_CRITICAL_SECTION* e, uint spinCount, uint flags) { throw Missing(nameof(InitializeCriticalSectionEx)); }
    internal static unsafe void DeleteCriticalSection(_RTL_CRITICAL_SECTION* e) { throw Missing(nameof(DeleteCriticalSection)); }
    internal static unsafe void* SysAllocStringByteLen(sbyte* text, uint length) { throw Missing(nameof(SysAllocStringByteLen)); }
    internal static unsafe uint SysStringByteLen(char* text) { throw Missing(nameof(SysStringByteLen)); }
    internal static unsafe int VariantCopy(tagVARIANT* dest, tagVARIANT* source) { throw Missing(nameof(VariantCopy)); }
    internal static unsafe int __std_type_info_compare(__std_type_info_data* a, __std_type_info_data* b) { throw Missing(nameof(__std_type_info_compare)); }
    internal static unsafe void __ExceptionPtrCopy(void* target, void* source) { throw Missing(nameof(__ExceptionPtrCopy)); }
    internal static unsafe void __ExceptionPtrDestroy(void* target) { throw Missing(nameof(__ExceptionPtrDestroy)); }
    internal static unsafe void __ehvec_dtor(void* p, uint size, uint count, delegate*<void*, void> destructor) { throw Missing(nameof(__ehvec_dtor)); }
    internal static unsafe void ReleaseD3D11Surface(tisgx.D3D11.D3D11Surface* e) { throw Missing(nameof(ReleaseD3D11Surface)); }
}
