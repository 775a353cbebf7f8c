/*
 * Holds a buffer-typed filter parameter. The managed Buffer is cached in _value, and its native
 * pointer goes into the parameter block at offset 32.
 */
using std;


namespace FilterLibNet
{
	public class BufferFilterParameter : FilterParameter
	{
		private unsafe brarerix.filter.filter_parameter_buffer* _param;

		internal unsafe BufferFilterParameter(brarerix.filter.filter_parameter_interface* p) : base(p)
		{
			_param = (brarerix.filter.filter_parameter_buffer*)p;
		}

		private Buffer _value;

		public unsafe Buffer Value
		{
			get
			{
				return _value;
			}
			// A null value throws when get_interface is called, before _value is changed.
			set
			{
				brarerix.filter.buffer* bufferInterface = value.get_interface();
				_value = value;
				Module1.cky((uc*)((byte*)_param + 32), bufferInterface);
			}
		}

		/// <summary>
		/// Default returns the same cached object as Value, so it is null until Value is first set.
		/// </summary>
		public Buffer Default => _value;
	}
}
