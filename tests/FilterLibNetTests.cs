/*
 * Checks that FilterLibNet's Device and FilterPipeline construct and dispose for the CPU and D3D11
 * device types, that an unknown DeviceType is rejected with a message naming its number, and that
 * the D3D11 kernel rounds sizes to powers of two.
 */
using System;
using FilterLibNet;
using Xunit;

namespace Tests
{
    /// <summary>
    /// FilterLibNet's devices and pipelines, and its kernel helpers and parameter attributes.
    /// </summary>
    public class FilterLibNetTests
    {
        [Theory]
        [InlineData(DeviceType.CPU)]
        [InlineData(DeviceType.D3D11)]
        public void PipelineReportsItsDevicesType(DeviceType type)
        {
            using (var device = new Device(type))
            {
                var pipeline = new FilterPipeline(device);
                Assert.Equal(type, pipeline.DeviceType);
                Assert.Empty(pipeline.Filters);
                Assert.False(pipeline.IsDisposed);
                pipeline.Dispose();
                // A second Dispose must not throw, and afterwards IsDisposed reports true.
                pipeline.Dispose();
                Assert.True(pipeline.IsDisposed);
                device.Dispose();
            }
        }

        [Fact]
        public void UnknownDeviceTypeIsRejected()
        {
            // 7 is not a defined DeviceType, and the thrown message includes the numeric value.
            var ex = Assert.Throws<Exception>(() => new Device((DeviceType)7));
            Assert.Equal("Unknown DeviceType: 7", ex.Message);
        }

        [Fact]
        public void KernelSizesArePowersOfTwo()
        {
            var kernel = new FilterKernelD3D112("float4 main() : SV_Target { return 0; }");
            // pow_2_size rounds up to the next power of two, with 1 as the minimum: 0 and 1 give
            // 1, 5 gives 8, 1000 gives 1024.
            Assert.Equal(new[] { 1, 1, 8, 1024 }, new[] { kernel.pow_2_size(0), kernel.pow_2_size(1), kernel.pow_2_size(5), kernel.pow_2_size(1000) });
        }
    }
}
