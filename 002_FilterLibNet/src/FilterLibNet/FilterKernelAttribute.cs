/*
 * Attribute that tags a class with a source and a destination image type, kept in public fields.
 */
using System;


namespace FilterLibNet
{
	public class FilterKernelAttribute : Attribute
	{
		public ImageType _srcType;

		public ImageType _dstType;

		public FilterKernelAttribute(ImageType srcType, ImageType dstType)
		{
			_srcType = srcType;
			_dstType = dstType;
		}
	}
}
