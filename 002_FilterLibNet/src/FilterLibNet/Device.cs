/*
 * Creates and owns a native device of CPU or D3D11 kind. The constructor allocates a 16-byte
 * native block with Module1.@new, initializes it through Module1.ConvertDeviceType with the
 * matching device type, and keeps the returned pointer. FilterPipeline reads that pointer through
 * get_internal. Dispose closes the device and frees the block.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;


namespace FilterLibNet
{
	public class Device : IDisposable
	{
		private D3D11Device _d3d11Device;

		private unsafe brarerix.filter.device* _devicePtr;

		internal unsafe brarerix.filter.device* get_internal()
		{
			return _devicePtr;
		}

		public unsafe Device(DeviceType deviceType)
		{
			_devicePtr = null;
			switch (deviceType)
			{
			case DeviceType.CPU:
			{
				brarerix.filter.device* ptr2 = (brarerix.filter.device*)Module1.@new(16u);
				// The flag is set only after ConvertDeviceType returns, so if that call throws,
				// the finally frees the 16-byte block and the exception propagates.
				bool flag = false;
				brarerix.filter.device* devicePtr2;
				try
				{
					if (ptr2 != null)
					{
						devicePtr2 = Module1.ConvertDeviceType(ptr2, brarerix.filter.@base.device_type.cpu);
						flag = true;
					}
					else
					{
						devicePtr2 = null;
						flag = true;
					}
				}
				finally
				{
					if (!flag)
					{
						Module1.delete(ptr2, 16u);
					}
				}
				_devicePtr = devicePtr2;
				break;
			}
			case DeviceType.D3D11:
			{
				brarerix.filter.device* ptr = (brarerix.filter.device*)Module1.@new(16u);
				bool flag2 = false;
				brarerix.filter.device* devicePtr;
				try
				{
					if (ptr != null)
					{
						devicePtr = Module1.ConvertDeviceType(ptr, brarerix.filter.@base.device_type.d3d11);
						flag2 = true;
					}
					else
					{
						devicePtr = null;
						flag2 = true;
					}
				}
				finally
				{
					if (!flag2)
					{
						Module1.delete(ptr, 16u);
					}
				}
				_devicePtr = devicePtr;
				break;
			}
			default:
				// Any DeviceType other than CPU or D3D11 throws before any native memory is
				// allocated.
				throw new Exception("Unknown DeviceType: " + deviceType.ToString());
			}
		}

		private unsafe void ReleaseDevice()
		{
			brarerix.filter.device* ptr = _devicePtr;
			if (ptr != null)
			{
				brarerix.filter.device* ptr2 = ptr;
				Module1.CloseDevice(ptr2);
				Module1.delete(ptr2, 16u);
				// Clearing the pointer makes a second Dispose do nothing.
				_devicePtr = null;
			}
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool A_0)
		{
			if (A_0)
			{
				ReleaseDevice();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
