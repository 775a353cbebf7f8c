/*
 * Base CPU kernel whose transform from src to dst does nothing unless overridden.
 */
namespace FilterLibNet
{
	public class FilterKernelCPU
	{
		public virtual void transform(Buffer src, Buffer dst)
		{
		}
	}
}
