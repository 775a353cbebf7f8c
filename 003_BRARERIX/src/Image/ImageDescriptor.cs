namespace BRARERIX.Image
{
    /// <summary>
    /// An image handed out by the host: RGB32 rows (blue, green, red, alpha bytes), Stride bytes
    /// apart.
    /// </summary>
    public class ImageDescriptor
    {
        public int Width { get; set; }

        public int Height { get; set; }

        public int Stride { get; set; }

        public byte[] Data { get; set; }
    }
}
