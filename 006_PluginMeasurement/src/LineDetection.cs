using System.Drawing.Imaging;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace PluginMeasurement
{
    /// <summary>
    /// Interop with the native line detector, which works on 8-bit grayscale Y800 frames.
    /// </summary>
    public static class LineDetection
    {
        const int MAX_LINES = 1024;

        static class NativeMethods
        {
            /// <summary>
            /// out_lines must hold at least max_lines entries; at most MAX_LINES lines are expected
            /// back.
            /// </summary>
            [DllImport("NativeFilterImpl.dll", CallingConvention = CallingConvention.Cdecl)]
            internal unsafe static extern void detect_lines_y800(byte* src, int width, int height, float* out_lines, int* out_count, int max_lines);
        }
    }
}
