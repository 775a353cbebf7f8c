using System;

namespace BRARERIX.Image
{
    /// <summary>
    /// Describes an image buffer in memory: its type, size, row stride and first byte.
    /// </summary>
    public class ImageData
    {
        public ImageType Type { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        public int Stride { get; set; }

        public IntPtr Scan0 { get; set; }

        public unsafe void* Ptr
        {
            get
            {
                return Scan0.ToPointer();
            }
        }
    }
}
