/*
 * Registers an attributed grey-to-RGB32 converter found on this type and converts a 2×2 grey image
 * inside a profiler section. It then prints the resulting bytes and the profiler's timings for the
 * current thread.
 */
using System;
using BRARERIX.Helper;
using BRARERIX.Image;

// Registers a converter, transforms a small image with it and prints a profiler dump.
static class Program
{
    /// <summary>
    /// The attribute marks the method as the Y800 to RGB32 conversion that AddFunctionsFromType
    /// picks up; the destination comes first, as in the Transform call.
    /// </summary>
    [ColorConvertFunction( ImageType.Y800, ImageType.RGB32, Algorithm.OptimizationLevel.CSharp )]
    static unsafe void GreyToRgb32( ImageData dest, ImageData src )
    {
        for ( int y = 0; y < src.Height; y++ )
            for ( int x = 0; x < src.Width; x++ )
            {
                byte v = ( (byte*)src.Ptr )[ y * src.Stride + x ];
                byte* d = (byte*)dest.Ptr + y * dest.Stride + x * 4;
                // Each grey byte fills the first three bytes of a four-byte destination pixel, and
                // the fourth byte is set to 255; grey 64 becomes 40-40-40-FF.
                d[ 0 ] = d[ 1 ] = d[ 2 ] = v;
                d[ 3 ] = 255;
            }
    }

    static unsafe void Main()
    {
        ColorConversion.AddFunctionsFromType( typeof( Program ) );
        InStackProfiler.Enabled = true;
        byte[] grey = { 0, 64, 128, 255 };
        byte[] rgb = new byte[ 16 ];
        // fixed pins both arrays so the addresses put into Scan0 stay valid while Transform runs;
        // with stride 8 the four grey bytes give 00-00-00-FF-40-40-40-FF-80-80-80-FF-FF-FF-FF-FF.
        fixed ( byte* g = grey, r = rgb )
        {
            InStackProfiler.StartSection( "Transform" );
            ColorConversion.Transform(
                new ImageData { Type = ImageType.RGB32, Width = 2, Height = 2, Stride = 8, Scan0 = (IntPtr)r },
                new ImageData { Type = ImageType.Y800, Width = 2, Height = 2, Stride = 2, Scan0 = (IntPtr)g } );
            InStackProfiler.EndSection();
        }
        Console.WriteLine( "RGB32: " + BitConverter.ToString( rgb ) );
        InStackProfiler.DumpThreadStack( ( depth, name, micros, count ) =>
            Console.WriteLine( "{0}{1}: {2} us, {3} call(s)", new string( ' ', depth * 2 ), name, micros, count ) );
    }
}
