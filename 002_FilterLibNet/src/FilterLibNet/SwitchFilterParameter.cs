/*
 * Boolean filter parameter read through Module1.ckv at offset 72 and written through cku at offset
 * 32.
 */
using System.Runtime.InteropServices;
using std;


namespace FilterLibNet
{
	public class SwitchFilterParameter : FilterParameter
	{
		private unsafe brarerix.filter.filter_parameter_switch* _param;

		internal unsafe SwitchFilterParameter(brarerix.filter.filter_parameter_interface* p) : base(p)
		{
			_param = (brarerix.filter.filter_parameter_switch*)p;
		}

		public unsafe bool Value
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return Module1.ckv((NodeC*)((byte*)_param + 72));
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				Module1.cku((NodeD*)((byte*)_param + 32), value);
			}
		}

		public unsafe bool Default
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				// The default is a single byte at offset 112, and any non-zero byte counts as
				// true.
				return *(byte*)((byte*)_param + 112) != 0;
			}
		}
	}
}
