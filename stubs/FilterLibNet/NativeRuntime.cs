// STAND-IN: the C++ runtime, ATL, Win32 and Direct3D types that FilterLibNet's native code points
// at (FilterLibNet was a C++/CLI assembly). They are opaque: only pointers to them are used. The
// functions that would work on them are in Module1.Runtime.cs and throw NotSupportedException,
// except operator new and delete. Compiled into 002's assembly.
using System.Runtime.CompilerServices;

namespace std.chrono
{
}

namespace msclr.interop.details
{
}

/// <summary>
/// Empty here, while Win32's CRITICAL_SECTION holds the lock's fields, so its size does not match
/// the native structure and only pointers to it are usable.
/// </summary>
[NativeCppClass]
internal struct _RTL_CRITICAL_SECTION
{
}
[NativeCppClass]
internal struct __std_type_info_data
{
}
[NativeCppClass]
internal struct ComBstr
{
}
[NativeCppClass]
internal struct HINSTANCE__
{
}
[NativeCppClass]
internal struct HKEY__
{
}
[NativeCppClass]
internal struct ID3D11DeviceContext
{
}
[NativeCppClass]
internal struct ID3D11Texture2D
{
}
/// <summary>
/// A COM VARIANT holds a type tag and a value; this empty struct holds neither.
/// </summary>
[NativeCppClass]
internal struct tagVARIANT
{
}
[NativeCppClass]
internal struct type_info
{
}

namespace ATL
{
    [NativeCppClass]
    internal struct CAtlTransactionManager
    {
    }
    [NativeCppClass]
    internal struct CAtlBaseModule
    {
    }
    [NativeCppClass]
    internal struct CAtlException
    {
    }
    [NativeCppClass]
    internal struct CAtlReleaseManagedClassFactories
    {
    }
    [NativeCppClass]
    internal struct CComCriticalSection
    {
    }
    [NativeCppClass]
    internal struct CComVariant
    {
    }
    [NativeCppClass]
    internal struct CHandle
    {
    }
    [NativeCppClass]
    internal struct CRegKey
    {
    }
    [NativeCppClass]
    internal struct _ATL_WIN_MODULE70
    {
    }
}

namespace b
{
    internal class ThisModule
    {
    }

    [NativeCppClass]
    internal struct LanguageSupport
    {
    }
}

namespace std
{
    [NativeCppClass]
    internal struct og
    {
    }
    [NativeCppClass]
    internal struct oi
    {
    }
    [NativeCppClass]
    internal struct ok
    {
    }
    [NativeCppClass]
    internal struct om
    {
    }
    [NativeCppClass]
    internal struct _Container_base0
    {
    }
    [NativeCppClass]
    internal struct _Container_base12
    {
    }
    [NativeCppClass]
    internal struct _Iterator_base0
    {
    }
    [NativeCppClass]
    internal struct _Iterator_base12
    {
    }
    [NativeCppClass]
    internal struct _Ref_count_base
    {
    }
    [NativeCppClass]
    internal struct ig
    {
    }
    [NativeCppClass]
    internal struct ih
    {
    }
    [NativeCppClass]
    internal struct ii
    {
    }
    [NativeCppClass]
    internal struct ij
    {
    }
    [NativeCppClass]
    internal struct ik
    {
    }
    [NativeCppClass]
    internal struct il
    {
    }
    [NativeCppClass]
    internal struct im
    {
    }
    [NativeCppClass]
    internal struct io
    {
    }
    [NativeCppClass]
    internal struct iv
    {
    }
    [NativeCppClass]
    internal struct iw
    {
    }
    [NativeCppClass]
    internal struct ix
    {
    }
    [NativeCppClass]
    internal struct iy
    {
    }
    [NativeCppClass]
    internal struct iz
    {
    }
    [NativeCppClass]
    internal struct ja
    {
    }
    [NativeCppClass]
    internal struct jb
    {
    }
}

namespace std.aj.__l2
{
    [NativeCppClass]
    internal struct ej
    {
    }
}

namespace tisgx.D3D11
{
    [NativeCppClass]
    internal struct D3D11GraphicsDriver
    {
    }
    [NativeCppClass]
    internal struct D3D11PixelShader
    {
    }
    [NativeCppClass]
    internal struct D3D11ShaderParameter
    {
    }
    [NativeCppClass]
    internal struct D3D11Surface
    {
    }
}

namespace win32.profile
{
    [NativeCppClass]
    internal struct accu_section_profiler
    {
    }
}

namespace win32.profile.detail
{
    [NativeCppClass]
    internal struct accu_section_provider
    {
        [NativeCppClass]
        internal struct entry
        {
        }
    }
}
