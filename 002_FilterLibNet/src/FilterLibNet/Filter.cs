/*
 * Wraps a native filter, given either as a filter_base pointer or as a FilterImpl whose native
 * object serves as that pointer. Enabled, InputType and OutputType read and write the native
 * filter through Module1. Parameters live in a managed list that can be searched by name. Dispose
 * only clears the pointer and sets IsDisposed.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;


namespace FilterLibNet
{
	public partial class Filter : IDisposable
	{
		private FilterImpl _impl;

		private unsafe brarerix.filter.filter_base* _filter;

		private bool _isDisposed;

		private List<FilterParameter> _parameters;

		internal unsafe Filter(brarerix.filter.filter_base* filter)
		{
			_isDisposed = false;
			_parameters = new List<FilterParameter>();
			initialize(filter);
		}

		internal unsafe Filter(FilterImpl filter)
		{
			_isDisposed = false;
			_parameters = new List<FilterParameter>();
			_impl = filter;
			// The FilterImpl is kept in _impl, so it stays referenced for as long as this Filter
			// is.
			initialize((brarerix.filter.filter_base*)filter.get_internal());
		}

		public unsafe bool Enabled
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return Module1.IsFilterEnabled(_filter);
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				Module1.SetFilterEnabled(_filter, value);
			}
		}

		public List<FilterParameter> Parameters => _parameters;

		public FilterParameter this[string name]
		{
			get
			{
				// Returns the first parameter whose Name equals name by ordinal string comparison,
				// or null if none matches. A duplicate name after the first match is never
				// returned.
				foreach (FilterParameter current in _parameters)
				{
					if (current.Name == name)
					{
						return current;
					}
				}
				return null;
			}
		}

		public unsafe ImageType InputType => (ImageType)Module1.GetFilterInputType(_filter);

		public unsafe ImageType OutputType => (ImageType)Module1.GetFilterImageType(_filter);

		public bool IsDisposed
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return _isDisposed;
			}
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool A_0)
		{
			if (A_0)
			{
				_filter = null;
				_isDisposed = true;
			}
			else
			{
				_isDisposed = true;
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
