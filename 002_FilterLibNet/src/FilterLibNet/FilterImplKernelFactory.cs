/*
 * Plain record pairing a kernel type with its device type, image types and pipeline.
 */
using System;


namespace FilterLibNet
{
	internal class FilterImplKernelFactory
	{
		public DeviceType DevType;

		public ImageType SrcType;

		public ImageType DestType;

		public Type FilterKernelType;

		public FilterPipeline Pipeline;
	}
}
