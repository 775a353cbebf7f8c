using System;
using System.Drawing;

namespace Util
{
    public class DPI
    {
        public static float ScalingFactor { get; private set; }

        public static int DpiX { get; private set; }

        public static int DpiY { get; private set; }

        public DPI()
        {

        }

        /// <summary>
        /// Read once per process, so later DPI changes are not seen. ScalingFactor uses horizontal
        /// DPI only; 144 DPI gives 1.5.
        /// </summary>
        static DPI()
        {
            using(Graphics g = System.Drawing.Graphics.FromHwnd(System.IntPtr.Zero))
            {
                // The screen's logical DPI, as GetDeviceCaps gives it for the desktop DC; read
                // from the Graphics, since holding its HDC makes Mono's GDI+ refuse to dispose it.
                int LogicalScreenHeight = (int)g.DpiY;
                int LogicalScreenWidth = (int)g.DpiX;

                DPI.DpiX = LogicalScreenWidth;
                DPI.DpiY = LogicalScreenHeight;
                DPI.ScalingFactor = LogicalScreenWidth / 96f;
            }
        }
    }
}
