using System;
using brarerix.filter;
using brarerix.filter.@base;

/// <summary>
/// The filter engine's natives that FilterLibNet calls and no file held. Devices and pipelines
/// are real: a device records its type (a D3D11 device is a plain stand-in that does only that,
/// there is no Direct3D here) and a pipeline keeps its device. No public path reaches the others;
/// each throws NotSupportedException naming itself.
/// </summary>
internal partial class Module1
{
    /// <summary>
    /// Records the type where GetDeviceType reads it, at offset 4.
    /// </summary>
    internal static unsafe device* ConvertDeviceType(device* e, device_type type)
    {
        *(int*)((byte*)e + 4) = (int)type;
        return e;
    }

    internal static unsafe void CloseDevice(device* e)
    {
    }

    /// <summary>
    /// A pipeline reads its device's type back through the device pointer.
    /// </summary>
    internal static unsafe device_type GetDeviceType(device* e)
    {
        return GetDeviceType((filter_handle*)e);
    }

    /// <summary>
    /// Keeps the device pointer, at full pointer width, at the pipeline's start.
    /// </summary>
    internal static unsafe filter_pipeline* AttachPipelineDevice(filter_pipeline* e, device* dev)
    {
        *(device**)e = dev;
        return e;
    }

    internal static unsafe device* GetPipelineDevice(filter_pipeline* e)
    {
        return *(device**)e;
    }

    internal static unsafe void DisposePipeline(filter_pipeline* e)
    {
        *(device**)e = null;
    }

    static Exception Unsupported(string name)
    {
        return new NotSupportedException(name + " is not available: the native filter engine is not here.");
    }

    internal static unsafe void AttachBufferToDevice(device* dev, buffer* buf) { throw Unsupported(nameof(AttachBufferToDevice)); }
    internal static unsafe void SetBufferUserData(buffer* buf, byte* data) { throw Unsupported(nameof(SetBufferUserData)); }
    internal static unsafe void SetD3D11Offset(brarerix.filter.d3d11.device_d3d11* dev, float x, float y) { throw Unsupported(nameof(SetD3D11Offset)); }
    internal static unsafe void SetD3D11Scale(brarerix.filter.d3d11.device_d3d11* dev, float x, float y) { throw Unsupported(nameof(SetD3D11Scale)); }
    internal static unsafe void SetD3D11Brightness(brarerix.filter.d3d11.device_d3d11* dev, float v) { throw Unsupported(nameof(SetD3D11Brightness)); }
    internal static unsafe void ResetD3D11Device(brarerix.filter.d3d11.device_d3d11* dev) { throw Unsupported(nameof(ResetD3D11Device)); }
    internal static unsafe void FlushD3D11Device(brarerix.filter.d3d11.device_d3d11* dev) { throw Unsupported(nameof(FlushD3D11Device)); }
    internal static unsafe void ReleaseD3D11Device(brarerix.filter.d3d11.device_d3d11* dev) { throw Unsupported(nameof(ReleaseD3D11Device)); }
    internal static unsafe bool IsFilterEnabled(filter_base* filter) { throw Unsupported(nameof(IsFilterEnabled)); }
    internal static unsafe void SetFilterEnabled(filter_base* filter, bool value) { throw Unsupported(nameof(SetFilterEnabled)); }
    internal static unsafe image_type GetFilterInputType(filter_base* filter) { throw Unsupported(nameof(GetFilterInputType)); }
    internal static unsafe image_type GetFilterImageType(filter_base* filter) { throw Unsupported(nameof(GetFilterImageType)); }
    internal static unsafe int GetFilterParameterType(filter_parameter_interface* param) { throw Unsupported(nameof(GetFilterParameterType)); }
    internal static unsafe bool ckv(NodeC* e) { throw Unsupported(nameof(ckv)); }
    internal static unsafe void cku(NodeD* e, bool value) { throw Unsupported(nameof(cku)); }
    internal static unsafe float ckt(NodeE* e) { throw Unsupported(nameof(ckt)); }
    internal static unsafe void cks(NodeF* e, float value) { throw Unsupported(nameof(cks)); }
    internal static unsafe int ckr(NodeG* e) { throw Unsupported(nameof(ckr)); }
    internal static unsafe void ckq(NodeH* e, int value) { throw Unsupported(nameof(ckq)); }
    internal static unsafe void cky(uc* e, buffer* value) { throw Unsupported(nameof(cky)); }
    internal static unsafe void cpo(HashRoot* e, int count) { throw Unsupported(nameof(cpo)); }
}
