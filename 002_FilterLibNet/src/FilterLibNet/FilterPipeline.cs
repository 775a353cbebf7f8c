/*
 * Owns a native filter pipeline bound to a Device, along with the managed Filter wrappers added to
 * it. The constructor allocates a 116-byte native block and attaches it to the device's native
 * pointer. Buffer and DeviceType later reach that device through get_interface. Disposing frees
 * the native pipeline first and then disposes every filter. After that IsDisposed is true, and
 * Buffers no longer return themselves to the device.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;


namespace FilterLibNet
{
	public class FilterPipeline : IDisposable
	{
		private bool _isDisposed;

		private unsafe brarerix.filter.filter_pipeline* _filterPipeline;

		private List<Filter> _filters;

		internal unsafe brarerix.filter.filter_pipeline* get_interface()
		{
			return _filterPipeline;
		}

		public unsafe FilterPipeline(Device dev)
		{
			_isDisposed = false;
			_filters = new List<Filter>();
			brarerix.filter.filter_pipeline* ptr = (brarerix.filter.filter_pipeline*)Module1.@new(116u);
			// As in Device, the block is freed only if AttachPipelineDevice throws.
			bool flag = false;
			brarerix.filter.filter_pipeline* filterPipeline;
			try
			{
				if (ptr != null)
				{
					filterPipeline = Module1.AttachPipelineDevice(ptr, dev.get_internal());
					flag = true;
				}
				else
				{
					filterPipeline = null;
					flag = true;
				}
			}
			finally
			{
				if (!flag)
				{
					Module1.delete(ptr, 116u);
				}
			}
			_filterPipeline = filterPipeline;
		}

		private unsafe void ReleasePipeline()
		{
			brarerix.filter.filter_pipeline* ptr = _filterPipeline;
			if (ptr != null)
			{
				brarerix.filter.filter_pipeline* ptr2 = ptr;
				Module1.DisposePipeline(ptr2);
				Module1.delete(ptr2, 116u);
				_filterPipeline = null;
			}
			DisposeFilters();
		}

		private void DisposeFilters()
		{
			using (List<Filter>.Enumerator enumerator = _filters.GetEnumerator())
			{
				if (enumerator.MoveNext())
				{
					do
					{
						enumerator.Current.Dispose();
					}
					while (enumerator.MoveNext());
				}
			}
			_filters.Clear();
			_isDisposed = true;
		}

		public bool IsDisposed
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return _isDisposed;
			}
		}

		public unsafe DeviceType DeviceType
		{
			get
			{
				return (DeviceType)Module1.GetDeviceType(Module1.GetPipelineDevice(_filterPipeline));
			}
		}

		/// <summary>
		/// Returns a copy, so callers who add or remove items do not change the pipeline's own
		/// list.
		/// </summary>
		public List<Filter> Filters => new List<Filter>(_filters.ToArray());

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool A_0)
		{
			if (A_0)
			{
				ReleasePipeline();
			}
			else
			{
				// Without disposing, the native pipeline stays in place and only the filters are
				// disposed.
				DisposeFilters();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
