namespace BRARERIX.Image
{
    /// <summary>
    /// Pixel layouts known to the converters.
    /// </summary>
    public enum ImageType
    {
        Undefined,
        RGB24,
        RGB32,
        RGB64,
        RGB128,
        YUV32,
        Y16,
        Y32,
        Y16F,
        Y800,
        YUV8planar,
        YUV16planar
    }
}
