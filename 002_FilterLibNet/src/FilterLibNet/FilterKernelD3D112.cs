/*
 * Base class for D3D11 kernels built from shader source. The pipeline and native filter handle are
 * set after construction. Setting the handle also wraps the native device found at offset 84 of
 * it. get_shader reads the pointer at offset 92, so both Device and get_shader depend on
 * set_filterHandle having run first.
 */
using System.Runtime.InteropServices;
using std;
using tisgx.D3D11;


namespace FilterLibNet
{
	public class FilterKernelD3D112
	{
		private string _source;

		private unsafe brarerix.filter.d3d11.filter_d3d11* _filterHandle;

		private D3D11Device _device;

		private FilterPipeline _pipeline;

		internal void set_pipeline(FilterPipeline pipeline)
		{
			_pipeline = pipeline;
		}

		internal unsafe void set_filterHandle(brarerix.filter.d3d11.filter_d3d11* handle)
		{
			_filterHandle = handle;
			brarerix.filter.d3d11.device_d3d11* device_d3d = *(brarerix.filter.d3d11.device_d3d11**)((byte*)handle + 84);
			_device = new D3D11Device(device_d3d);
		}

		internal unsafe D3D11PixelShader* get_shader()
		{
			return *(D3D11PixelShader**)((byte*)_filterHandle + 92);
		}

		public FilterKernelD3D112(string shaderSource)
		{
			_source = shaderSource;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool transform(FilterImpl ctx, Buffer src, Buffer dst)
		{
			return true;
		}

		public string Source => _source;

		public D3D11Device Device => _device;

		public FilterPipeline Pipeline => _pipeline;

		public int pow_2_size(int n)
		{
			// Returns the smallest power of two that is not below n, and 1 for any n up to 1. For
			// n = 5 the loop goes 2, 4, 8 and returns 8; for n = 8 it returns 8.
			int num = 1;
			if (1 < n)
			{
				do
				{
					num <<= 1;
				}
				while (num < n);
			}
			return num;
		}
	}
}
