/*
 * Integer parameter with a minimum and a maximum. Value uses the same Module1 calls and offsets as
 * IntFilterParameter. Minimum, maximum and default are ints read directly at offsets 120, 124 and
 * 112.
 */
using std;


namespace FilterLibNet
{
	public class RangeFilterParameter : FilterParameter
	{
		private unsafe brarerix.filter.filter_parameter_range* _param;

		internal unsafe RangeFilterParameter(brarerix.filter.filter_parameter_interface* p) : base(p)
		{
			_param = (brarerix.filter.filter_parameter_range*)p;
		}

		public unsafe int Value
		{
			get
			{
				return Module1.ckr((NodeG*)((byte*)_param + 72));
			}
			set
			{
				Module1.ckq((NodeH*)((byte*)_param + 32), value);
			}
		}

		public unsafe int Minimum => *(int*)((byte*)_param + 120);

		public unsafe int Maximum => *(int*)((byte*)_param + 124);

		public unsafe int Default => *(int*)((byte*)_param + 112);
	}
}
