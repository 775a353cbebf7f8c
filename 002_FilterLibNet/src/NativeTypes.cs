// The filter engine's own native types that FilterLibNet's code points at. They are opaque: only
// pointers to them are used.
using System.Runtime.CompilerServices;

namespace brarerix.filter.@base
{
    /// <summary>
    /// Numbered like FilterLibNet.DeviceType, which a pipeline reads back by cast.
    /// </summary>
    internal enum device_type
    {
        /// <summary>
        /// Holds 0, matching DeviceType.CPU; ConvertDeviceType stores this value as an int 4 bytes
        /// into the device.
        /// </summary>
        cpu,
        /// <summary>
        /// Holds 1, matching DeviceType.D3D11; a member added above it in only one of the two enums
        /// would shift the later values and break the cast mapping.
        /// </summary>
        d3d11
    }

    /// <summary>
    /// Has no named members, so any value cast from native code prints as a bare number, and
    /// default(image_type) is 0 without a name.
    /// </summary>
    internal enum image_type
    {
    }
}

namespace FilterLibNet
{
    /// <summary>
    /// The enum a pipeline's device_type becomes after a cast, so its order must stay the same as
    /// device_type.
    /// </summary>
    public enum DeviceType
    {
        /// <summary>
        /// Position 0 must stay paired with device_type.cpu.
        /// </summary>
        CPU,
        /// <summary>
        /// Position 1 must stay paired with device_type.d3d11.
        /// </summary>
        D3D11
    }

    /// <summary>
    /// Has no named members, so a value cast into it keeps only its number.
    /// </summary>
    public enum ImageType
    {
    }

    /// <summary>
    /// Has no named members; GetFilterParameterType returns a plain int rather than this type.
    /// </summary>
    public enum ParameterType
    {
    }

    /// <summary>
    /// Has no named members; an instance holds only a cast number.
    /// </summary>
    public enum AccesType
    {
    }
}

/// <summary>
/// NativeCppClass marks each of these as an unmanaged type. With no fields, C# gives each one a
/// size of 1 byte, so pointer arithmetic on them steps one byte. This is why Module1 casts to byte*
/// or device** before it reads or writes at an offset.
/// </summary>
[NativeCppClass]
internal struct BoolParamBase
{
}
[NativeCppClass]
internal struct BoolParamNode
{
}
[NativeCppClass]
internal struct BoolParamRef
{
}
[NativeCppClass]
internal struct FloatAllocator
{
}
[NativeCppClass]
internal struct FloatParamBase
{
}
[NativeCppClass]
internal struct FloatParamNode
{
}
[NativeCppClass]
internal struct FloatParamRef
{
}
[NativeCppClass]
internal struct FloatVector
{
}
[NativeCppClass]
internal struct HashBucket
{
}
[NativeCppClass]
internal struct HashHead
{
}
[NativeCppClass]
internal struct ImageVector
{
}
[NativeCppClass]
internal struct ImageVectorBase
{
}
[NativeCppClass]
internal struct IntParamBase
{
}
[NativeCppClass]
internal struct IntParamNode
{
}
[NativeCppClass]
internal struct IntParamRef
{
}
[NativeCppClass]
internal struct IterBase
{
}
[NativeCppClass]
internal struct ListAllocator
{
}
[NativeCppClass]
internal struct ListHead
{
}
[NativeCppClass]
internal struct ListParamNode
{
}
[NativeCppClass]
internal struct ListParamRef
{
}
[NativeCppClass]
internal struct ListVector
{
}
[NativeCppClass]
internal struct MapHead
{
}
[NativeCppClass]
internal struct MapVector
{
}
[NativeCppClass]
internal struct NativeValue
{
}
[NativeCppClass]
internal struct NodeA
{
}
[NativeCppClass]
internal struct NodeB
{
}
/// <summary>
/// NodeC through NodeH are each taken by exactly one Module1 native, and each of those natives
/// throws NotSupportedException.
/// </summary>
[NativeCppClass]
internal struct NodeC
{
}
[NativeCppClass]
internal struct NodeD
{
}
[NativeCppClass]
internal struct NodeE
{
}
[NativeCppClass]
internal struct NodeF
{
}
[NativeCppClass]
internal struct NodeG
{
}
[NativeCppClass]
internal struct NodeH
{
}
[NativeCppClass]
internal struct NodeIAlias
{
    [NativeCppClass]
    internal struct _Bxty
    {
    }
}
[NativeCppClass]
internal struct NodeIBase
{
}
[NativeCppClass]
internal struct NodeIHead
{
}
[NativeCppClass]
internal struct NodeJ
{
}
[NativeCppClass]
internal struct NodeK
{
}
[NativeCppClass]
internal struct NodeL
{
}
[NativeCppClass]
internal struct NodeLHead
{
}
[NativeCppClass]
internal struct NodeM
{
}
[NativeCppClass]
internal struct NodeMHead
{
}
[NativeCppClass]
internal struct NodeN
{
}
[NativeCppClass]
internal struct NodeNBase
{
}
[NativeCppClass]
internal struct NodeOBase
{
}
[NativeCppClass]
internal struct PairNode
{
}
[NativeCppClass]
internal struct PoolBase
{
}
[NativeCppClass]
internal struct PoolEntry
{
}
[NativeCppClass]
internal struct PoolHead
{
}
[NativeCppClass]
internal struct PoolSlot
{
}
[NativeCppClass]
internal struct PoolVector
{
}
[NativeCppClass]
internal struct RecordBase
{
}
[NativeCppClass]
internal struct RecordHead
{
}
[NativeCppClass]
internal struct RecordSlot
{
}
[NativeCppClass]
internal struct RecordVector
{
}
[NativeCppClass]
internal struct TableHead
{
}
[NativeCppClass]
internal struct TableVector
{
}
[NativeCppClass]
internal struct TreeHead
{
}
[NativeCppClass]
internal struct ajw
{
}
[NativeCppClass]
internal struct ek
{
}
[NativeCppClass]
internal struct hd
{
}
[NativeCppClass]
internal struct jj
{
}
[NativeCppClass]
internal struct jk
{
}
[NativeCppClass]
internal struct jl
{
}
[NativeCppClass]
internal struct jm
{
}
[NativeCppClass]
internal struct jn
{
}
[NativeCppClass]
internal struct ki
{
}
[NativeCppClass]
internal struct kj
{
}
[NativeCppClass]
internal struct le
{
}
[NativeCppClass]
internal struct ll
{
}
[NativeCppClass]
internal struct lm
{
}
[NativeCppClass]
internal struct lo
{
}
[NativeCppClass]
internal struct lq
{
}
[NativeCppClass]
internal struct lv
{
}
[NativeCppClass]
internal struct ly
{
}
[NativeCppClass]
internal struct mb
{
}
[NativeCppClass]
internal struct mc
{
}
[NativeCppClass]
internal struct md
{
}
[NativeCppClass]
internal struct mh
{
}
[NativeCppClass]
internal struct mj
{
}
[NativeCppClass]
internal struct nj
{
}
[NativeCppClass]
internal struct nk
{
}
[NativeCppClass]
internal struct no
{
}
[NativeCppClass]
internal struct oc
{
}
[NativeCppClass]
internal struct oe
{
}
[NativeCppClass]
internal struct of
{
}
[NativeCppClass]
internal struct og
{
}
[NativeCppClass]
internal struct oh
{
}
[NativeCppClass]
internal struct oi
{
}
[NativeCppClass]
internal struct oj
{
}
[NativeCppClass]
internal struct ok
{
}
[NativeCppClass]
internal struct ol
{
}
[NativeCppClass]
internal struct om
{
}
[NativeCppClass]
internal struct qk
{
}
[NativeCppClass]
internal struct qu
{
}

namespace FilterLibNet
{
    [NativeCppClass]
    internal struct KernelProxyCPU
    {
    }
    [NativeCppClass]
    internal struct NativeFilterImpl
    {
    }
    [NativeCppClass]
    internal struct NativeFilterKernelD3D11
    {
    }
    [NativeCppClass]
    internal struct bool_param_proxy
    {
    }
    [NativeCppClass]
    internal struct float_param_proxy
    {
    }
    [NativeCppClass]
    internal struct int_param_proxy
    {
    }
    [NativeCppClass]
    internal struct ir
    {
    }
    [NativeCppClass]
    internal struct it
    {
    }
    [NativeCppClass]
    internal struct iu
    {
    }
    [NativeCppClass]
    internal struct list_param_proxy
    {
    }
}

namespace FilterLibNet.f.__l2
{
    [NativeCppClass]
    internal struct ed
    {
    }
    [NativeCppClass]
    internal struct ee
    {
    }
}

namespace FilterLibNet.g.__l2
{
    [NativeCppClass]
    internal struct ef
    {
    }
    [NativeCppClass]
    internal struct eg
    {
    }
}

namespace FilterLibNet.j.__l2
{
    [NativeCppClass]
    internal struct eh
    {
    }
    [NativeCppClass]
    internal struct ei
    {
    }
}

namespace FilterLibNet.l.__l2
{
    [NativeCppClass]
    internal struct eb
    {
    }
    [NativeCppClass]
    internal struct ec
    {
    }
}

namespace FilterLibNet.m.__l2
{
    [NativeCppClass]
    internal struct dx
    {
    }
    [NativeCppClass]
    internal struct dy
    {
    }
}

namespace FilterLibNet.o.__l2
{
    [NativeCppClass]
    internal struct dz
    {
    }
    [NativeCppClass]
    internal struct ea
    {
    }
}

namespace brarerix.filter
{
    /// <summary>
    /// AttachBufferToDevice, SetBufferUserData and cky take a pointer to this, and each of them
    /// throws.
    /// </summary>
    [NativeCppClass]
    internal struct buffer
    {
    }
    /// <summary>
    /// The only layout this has is the one Module1 imposes: an int device type written 4 bytes in
    /// through a byte* cast. Whatever memory a device pointer addresses must therefore hold at
    /// least 8 bytes.
    /// </summary>
    [NativeCppClass]
    internal struct device
    {
    }
    [NativeCppClass]
    internal struct du
    {
    }
    [NativeCppClass]
    internal struct dv
    {
    }
    /// <summary>
    /// Filter.initialize stores a pointer to this. The enabled and image-type natives that take it
    /// each throw NotSupportedException.
    /// </summary>
    [NativeCppClass]
    internal struct filter_base
    {
    }
    [NativeCppClass]
    internal struct filter_parameter_abs
    {
    }
    [NativeCppClass]
    internal struct filter_parameter_buffer
    {
    }
    /// <summary>
    /// The only public struct in this set; GetFilterParameterType takes a pointer to it.
    /// </summary>
    [NativeCppClass]
    public struct filter_parameter_interface
    {
    }
    [NativeCppClass]
    internal struct filter_parameter_range
    {
    }
    [NativeCppClass]
    internal struct filter_parameter_switch
    {
    }
    /// <summary>
    /// Its first pointer-sized slot holds the attached device. Module1 reads, writes and clears
    /// that slot by casting to device**, so the memory must be at least one pointer wide.
    /// </summary>
    [NativeCppClass]
    internal struct filter_pipeline
    {
    }
}

namespace brarerix.filter.@base
{
    [NativeCppClass]
    internal struct buffer_handle
    {
    }
    [NativeCppClass]
    internal struct device_handle
    {
    }
    /// <summary>
    /// Module1's device-pointer GetDeviceType passes its pointer on as this type, so a device is
    /// read through a filter_handle at the same address.
    /// </summary>
    [NativeCppClass]
    internal struct filter_handle
    {
    }
}

namespace brarerix.filter.d3d11
{
    [NativeCppClass]
    internal struct buffer_d3d11
    {
    }
    /// <summary>
    /// Each D3D11 setter, reset, flush and release native takes a pointer to this, and each of them
    /// throws.
    /// </summary>
    [NativeCppClass]
    internal struct device_d3d11
    {
    }
    [NativeCppClass]
    internal struct filter_d3d11
    {
    }
}
/// <summary>
/// Taken only by cpo, which throws NotSupportedException.
/// </summary>
[NativeCppClass]
internal struct HashRoot
{
}
[NativeCppClass]
internal struct uc
{
}
