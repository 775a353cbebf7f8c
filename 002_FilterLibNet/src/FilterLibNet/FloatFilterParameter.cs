/*
 * Float filter parameter read and written through Module1 at offsets 72 and 32 of the native
 * block. Its default is a float stored at offset 112.
 */
using std;


namespace FilterLibNet
{
	public class FloatFilterParameter : FilterParameter
	{
		private unsafe brarerix.filter.dv* _param;

		internal unsafe FloatFilterParameter(brarerix.filter.filter_parameter_interface* p) : base(p)
		{
			_param = (brarerix.filter.dv*)p;
		}

		public unsafe float Value
		{
			get
			{
				return Module1.ckt((NodeE*)((byte*)_param + 72));
			}
			set
			{
				Module1.cks((NodeF*)((byte*)_param + 32), value);
			}
		}

		public unsafe float Default
		{
			get
			{
				float num = *(float*)((byte*)_param + 112);
				return num;
			}
		}
	}
}
