/*
 * Integer filter parameter. Value goes through Module1.ckr and ckq at offsets 72 and 32, and
 * Default is the int at offset 112.
 */
using std;


namespace FilterLibNet
{
	public class IntFilterParameter : FilterParameter
	{
		private unsafe brarerix.filter.du* _param;

		internal unsafe IntFilterParameter(brarerix.filter.filter_parameter_interface* p) : base(p)
		{
			_param = (brarerix.filter.du*)p;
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

		public unsafe int Default => *(int*)((byte*)_param + 112);
	}
}
