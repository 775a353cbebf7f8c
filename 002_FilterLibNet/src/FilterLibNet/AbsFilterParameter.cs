/*
 * Exposes an absolute-valued filter parameter over a native parameter block. The value is read and
 * written through Module1 helpers at fixed byte offsets, and minimum, maximum and default are
 * floats read straight from the block.
 */
using std;


namespace FilterLibNet
{
	public class AbsFilterParameter : FilterParameter
	{
		private unsafe brarerix.filter.filter_parameter_abs* _param;

		internal unsafe AbsFilterParameter(brarerix.filter.filter_parameter_interface* p) : base(p)
		{
			_param = (brarerix.filter.filter_parameter_abs*)p;
		}

		public unsafe float Value
		{
			get
			{
				// Reads use offset 72 but writes use offset 32 of the same block.
				return Module1.ckt((NodeE*)((byte*)_param + 72));
			}
			set
			{
				Module1.cks((NodeF*)((byte*)_param + 32), value);
			}
		}

		public unsafe float Minimum
		{
			get
			{
				float num = *(float*)((byte*)_param + 120);
				return num;
			}
		}

		public unsafe float Maximum
		{
			get
			{
				float num = *(float*)((byte*)_param + 124);
				return num;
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
