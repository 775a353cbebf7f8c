/*
 * Wraps a native buffer pointer tied to a pipeline, plus a managed-only timestamp. GetBufferData
 * gives a BufferData view over the same pointer. Dispose hands the buffer back to the pipeline's
 * device through Module1.AttachBufferToDevice.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;


namespace FilterLibNet
{
	public class Buffer : IDisposable
	{
		private unsafe brarerix.filter.buffer* _buffer;

		private FilterPipeline _filterPipeline;

		private long _timestamp;

		internal unsafe Buffer(FilterPipeline filterPipeline, brarerix.filter.buffer* buff)
		{
			_filterPipeline = filterPipeline;
			_buffer = buff;
		}

		internal unsafe brarerix.filter.buffer* get_interface()
		{
			return _buffer;
		}

		private unsafe void ReleaseBuffer()
		{
			FilterPipeline filterPipeline = _filterPipeline;
			// Once the pipeline is disposed its native object is gone, so the device lookup is
			// skipped and the buffer is not handed back.
			if (filterPipeline != null && !filterPipeline.IsDisposed)
			{
				Module1.AttachBufferToDevice(Module1.GetPipelineDevice(_filterPipeline.get_interface()), _buffer);
			}
		}

		public long TimeStamp
		{
			get
			{
				return _timestamp;
			}
			set
			{
				_timestamp = value;
			}
		}

		public unsafe BufferData GetBufferData(AccesType accesType)
		{
			return new BufferData(_buffer, accesType);
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool A_0)
		{
			if (A_0)
			{
				ReleaseBuffer();
			}
			else
			{
				ReleaseBuffer();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
