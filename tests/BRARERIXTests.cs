/*
 * Tests the BRARERIX image library: colour converters, look-up tables, YUV and RGB maths, type and
 * format mappings, and the per-thread section profiler. Each pixel test pins small managed arrays
 * with fixed and wraps them in ImageData, so Scan0 points at bytes the assertions read back
 * afterwards. The converter test calls ColorConversion.AddFunctionsFromType on this class before
 * any Transform, so the attributed Y800ToY16 below is available as a Y800 to Y16 path. The
 * profiler test switches the static InStackProfiler.Enabled on for the dump and then off again.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Reflection;
using BRARERIX.Helper;
using BRARERIX.Image;
using Xunit;

namespace Tests
{
    public class BRARERIXTests
    {
        // Y800 -> Y16: each grey byte becomes the high byte of a 16-bit sample.
        [ColorConvertFunction( ImageType.Y800, ImageType.Y16, Algorithm.OptimizationLevel.CSharp )]
        static unsafe void Y800ToY16( ImageData dest, ImageData src )
        {
            // The loop covers Width * Height samples and never reads Stride, so it walks rows
            // correctly only when they are packed: Width bytes per source row and 2 * Width per
            // destination row.
            byte* s = (byte*)src.Ptr;
            // Source byte 1 becomes 0x0100, which a little-endian machine stores as bytes 0 then
            // 1, giving the expected { 0, 1, 0, 2, ... }.
            ushort* d = (ushort*)dest.Ptr;
            for ( int i = 0; i < src.Width * src.Height; i++ )
                d[ i ] = (ushort)( s[ i ] << 8 );
        }

        [Fact]
        public unsafe void RegisteredConverterIsUsedByTransformAndFindTransform()
        {
            // Must run before the Transform below, which would otherwise have no Y800 to Y16
            // converter.
            ColorConversion.AddFunctionsFromType( typeof( BRARERIXTests ) );
            var src = new byte[] { 1, 2, 3, 4 };
            var dst = new byte[ 8 ];
            fixed ( byte* sp = src, dp = dst )
            {
                var s = new ImageData { Type = ImageType.Y800, Width = 2, Height = 2, Stride = 2, Scan0 = (IntPtr)sp };
                // Stride 4 is two pixels of two bytes each, matching the packed layout Y800ToY16
                // writes.
                var d = new ImageData { Type = ImageType.Y16, Width = 2, Height = 2, Stride = 4, Scan0 = (IntPtr)dp };
                ColorConversion.Transform( d, s );
                Assert.Equal( new byte[] { 0, 1, 0, 2, 0, 3, 0, 4 }, dst );

                // No converter from Y800 to RGB24 is registered, so Transform throws and its
                // message names the missing destination type.
                var noConverter = new ImageData { Type = ImageType.RGB24, Width = 1, Height = 1, Stride = 4, Scan0 = (IntPtr)dp };
                var ex = Assert.Throws<NotImplementedException>( () => ColorConversion.Transform( noConverter, s ) );
                Assert.Contains( "Dest type missing", ex.Message );
            }
            // Y16 can be reached through the registered converter, so FindTransform returns it
            // even though RGB64 is listed first.
            Assert.Equal( ImageType.Y16, ColorConversion.FindTransform( ImageType.Y800, new List<ImageType> { ImageType.RGB64, ImageType.Y16 } ) );
            // When the source type itself is a candidate, it is chosen ahead of Y16, which comes
            // earlier in the list.
            Assert.Equal( ImageType.Y800, ColorConversion.FindTransform( ImageType.Y800, new List<ImageType> { ImageType.Y16, ImageType.Y800 } ) );
            // No candidate can be reached from YUV32, so the result is Undefined rather than an
            // exception.
            Assert.Equal( ImageType.Undefined, ColorConversion.FindTransform( ImageType.YUV32, new List<ImageType> { ImageType.Y16 } ) );
        }

        [Fact]
        public unsafe void SameTypeCopiesAndRgb32IsFlipped()
        {
            var src = new byte[] { 1, 1, 1, 1, 2, 2, 2, 2 };
            var dst = new byte[ 8 ];
            fixed ( byte* s = src, d = dst )
            {
                // Two one-pixel rows, { 1,1,1,1 } on top of { 2,2,2,2 }. After an RGB32 to RGB32
                // Transform they come out swapped, so this same-type path flips the image
                // vertically.
                var sd = new ImageData { Type = ImageType.RGB32, Width = 1, Height = 2, Stride = 4, Scan0 = (IntPtr)s };
                var dd = new ImageData { Type = ImageType.RGB32, Width = 1, Height = 2, Stride = 4, Scan0 = (IntPtr)d };
                ColorConversion.Transform( dd, sd );
                Assert.Equal( new byte[] { 2, 2, 2, 2, 1, 1, 1, 1 }, dst );

                // Y800 to Y800 is a straight copy. Width 4 with Stride 4 covers the same eight
                // bytes as two rows, and they keep their order.
                sd.Type = dd.Type = ImageType.Y800;
                sd.Width = dd.Width = 4;
                ColorConversion.Transform( dd, sd );
                Assert.Equal( src, dst );
            }
        }

        [Fact]
        public unsafe void LookUpTablesChangeColourBytesOnly()
        {
            var pixels = new byte[] { 10, 20, 30, 40 };
            var lut = new byte[ 256 ];
            for ( int i = 0; i < 256; i++ )
                lut[ i ] = (byte)( 255 - i );
            fixed ( byte* p = pixels )
            {
                var data = new ImageData { Type = ImageType.RGB32, Width = 1, Height = 1, Stride = 4, Scan0 = (IntPtr)p };
                // All three channels use the same table. The fourth byte, 40, is not touched by
                // any table and stays as it was.
                Algorithm.ApplyLUT_RGB32( data, lut, lut, lut );
                Assert.Equal( new byte[] { 245, 235, 225, 40 }, pixels );
            }
        }

        [Fact]
        public void YuvRgbRoundTripAndClip()
        {
            // Y 128 with both chroma values at 128 is neutral grey and converts to R = G = B =
            // 128.
            ColorRGB rgb = Algorithm.conv_to_rgb( new ColorYUV( 128, 128, 128 ) );
            Assert.Equal( new[] { 128, 128, 128 }, new[] { rgb.R, rgb.G, rgb.B } );
            ColorYUV yuv = Algorithm.conv_to_yuv( new ColorRGB( 255, 0, 0 ) );
            // A pure red round trip may lose a little to rounding, so the checks allow a margin of
            // 5.
            ColorRGB back = Algorithm.conv_to_rgb( yuv );
            Assert.InRange( back.R, 250, 255 );
            Assert.InRange( back.G, 0, 5 );
            // Clip clamps to the upper bound. ClipToByte clamps negative floats to 0.
            Assert.Equal( 255, Algorithm.Clip( 300, 0, 255 ) );
            Assert.Equal( 0, Algorithm.ClipToByte( -4.5f ) );
            // White has the full luminance value of 255.
            Assert.Equal( 255, new ColorRGB( 255, 255, 255 ).Y );
        }

        [Fact]
        public void ColorInfoMapsTypes()
        {
            // The planar YUV type is reported as 24 bits per pixel. Undefined has no size and
            // throws.
            Assert.Equal( 24, ColorInfo.GetBitsPerPixel( ImageType.YUV8planar ) );
            Assert.Throws<NotImplementedException>( () => ColorInfo.GetBitsPerPixel( ImageType.Undefined ) );
            Assert.Equal( PixelFormat.Format32bppRgb, ColorInfo.ConvertToPixelFormat( ImageType.RGB32 ) );
            // Format32bppArgb also maps to RGB32, while RGB32 maps back to Format32bppRgb, so the
            // mapping is not one-to-one. An unmapped format gives Undefined.
            Assert.Equal( ImageType.RGB32, ColorInfo.ConvertToImageType( PixelFormat.Format32bppArgb ) );
            Assert.Equal( ImageType.Undefined, ColorInfo.ConvertToImageType( PixelFormat.Format1bppIndexed ) );
            // The FourCC code packs the four characters with the first one in the lowest byte.
            Assert.Equal( (uint)( 'Y' | '8' << 8 | '0' << 16 | '0' << 24 ), ColorInfo.ConvertToFourCC( ImageType.Y800 ) );
        }

        [Fact]
        public void ProfilerDumpsSectionsWhenEnabled()
        {
            var lines = new List<string>();
            // While Enabled is true, sections are recorded per thread. After it is set to false,
            // DumpThreadStack reports nothing.
            InStackProfiler.Enabled = true;
            InStackProfiler.StartSection( "outer" );
            InStackProfiler.StartSection( "inner" );
            InStackProfiler.EndSection();
            // A second "inner" under the same parent is merged into the first entry, so it reports
            // a count of 2 rather than two lines.
            InStackProfiler.StartSection( "inner" );
            InStackProfiler.EndSection();
            InStackProfiler.EndSection();
            // The callback gets depth, name, elapsed microseconds and call count. Elapsed time
            // varies between runs, so the test leaves it out of the lines.
            InStackProfiler.DumpThreadStack( ( depth, name, micros, count ) => lines.Add( depth + " " + name + " " + count ) );
            Assert.Equal( new[] { "0 outer 1", "1 inner 2" }, lines );

            lines.Clear();
            InStackProfiler.Enabled = false;
            InStackProfiler.DumpThreadStack( ( depth, name, micros, count ) => lines.Add( name ) );
            Assert.Empty( lines );
        }
    }
}
