/*
 * Holds a native filter implementation pointer that Filter reads through get_internal.
 */
namespace FilterLibNet
{
	public class FilterImpl
	{
		private unsafe NativeFilterImpl* _filter;

		private FilterPipeline _pipeline;

		internal unsafe NativeFilterImpl* get_internal()
		{
			return _filter;
		}
	}
}
