using System;
using FilterLibNet;

// FilterLibNet: a CPU device with a pipeline on it, a D3D11 device, and an unknown device type.
static class Program
{
    static void Main()
    {
        using (var cpu = new Device(DeviceType.CPU))
        using (var pipeline = new FilterPipeline(cpu))
            Console.WriteLine("pipeline on {0}, {1} filter(s)", pipeline.DeviceType, pipeline.Filters.Count);

        using (var d3d11 = new Device(DeviceType.D3D11))
        using (var pipeline = new FilterPipeline(d3d11))
            Console.WriteLine("pipeline on {0}", pipeline.DeviceType);

        try
        {
            new Device((DeviceType)5);
        }
        catch (Exception ex)
        {
            Console.WriteLine("rejected: " + ex.Message);
        }
    }
}
