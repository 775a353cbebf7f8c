using System.Collections.Generic;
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

        /// <summary>
        /// Finds the straight line segments in a grey image of width x height bytes, at most
        /// MAX_LINES, in pixel coordinates.
        /// </summary>
        public static unsafe List<Line> DetectLines(byte[] grey, int width, int height)
        {
            var lines = new Line[MAX_LINES];
            int count = 0;
            fixed (byte* src = grey)
            fixed (Line* dest = lines)
            {
                NativeMethods.detect_lines_y800(src, width, height, (float*)dest, &count, MAX_LINES);
            }
            return new List<Line>(new System.ArraySegment<Line>(lines, 0, count));
        }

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
