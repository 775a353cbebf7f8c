using PluginInterface;

namespace PluginMeasurement
{
    /// <summary>
    /// Lets PluginManager create the measurement plug-in from Plugins/PluginMeasurement.icp.
    /// </summary>
    [PluginExport(0)]
    public class PluginMeasurementFactory : PluginFactory<PluginMeasurement>
    {
        public PluginMeasurementFactory() : base("Measurement")
        {
        }
    }
}
