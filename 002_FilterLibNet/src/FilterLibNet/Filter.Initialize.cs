/*
 * Keeps the native filter pointer that the Filter wrapper works through.
 */
namespace FilterLibNet
{
	public partial class Filter
	{
		private unsafe void initialize(brarerix.filter.filter_base* filter)
		{
			_filter = filter;
		}
	}
}
