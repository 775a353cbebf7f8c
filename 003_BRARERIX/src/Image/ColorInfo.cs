/*
 * Maps ImageType values to other descriptions of the same format: bits per pixel, a System.Drawing
 * PixelFormat in both directions, and a packed FourCC code. Each mapping is a switch. Unlisted
 * types throw NotImplementedException in the bits-per-pixel and FourCC lookups, while the
 * PixelFormat lookups fall back to Undefined instead of throwing.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace BRARERIX.Image
{
    /// <summary>
    /// 各色空間のプロパティを定義するクラス
    /// </summary>
    public static class ColorInfo
    {
        /// <summary>
        /// ImageType 列挙型の要素の配列を返します
        /// </summary>
        /// <returns></returns>
        public static ImageType[] GetImageTypeList()
        {
            // Returns every declared member, including Undefined, so a caller looping over it can
            // hit types that GetBitsPerPixel and ConvertToFourCC reject with an exception.
            return (ImageType[])Enum.GetValues( typeof( ImageType ) );
        }

        /// <summary>
        /// 画素の幅をビット数で返します
        /// </summary>
        /// <param name="t">画像タイプを指定します</param>
        /// <returns>画像タイプに対応する画素の幅を返します</returns>
        public static int GetBitsPerPixel( ImageType t )
        {
            // Planar YUV counts all three planes for each pixel, giving 3 × 8 = 24 and 3 × 16 =
            // 48. Y16F takes 32 bits, the same as Y32. ColorConversion.Copy divides this result by
            // 8 to get bytes per pixel.
            switch ( t )
            {
                case ImageType.RGB24:
                    return 24;
                case ImageType.RGB32:
                    return 32;
                case ImageType.RGB64:
                    return 64;
                case ImageType.RGB128:
                    return 128;
                case ImageType.YUV32:
                    return 32;
                case ImageType.Y16:
                    return 16;
                case ImageType.Y32:
                    return 32;
                case ImageType.Y16F:
                    return 32;
                case ImageType.Y800:
                    return 8;
                case ImageType.YUV8planar:
                    return 24;
                case ImageType.YUV16planar:
                    return 48;

                default:
                    throw new NotImplementedException( String.Format( "No implementation for ImageType {0}", t ) );
            }
        }

        /// <summary>
        /// ImageType から System.Drawing.Imaging.PixelFormat へ変換するメソッド
        /// </summary>
        /// <returns></returns>
        public static PixelFormat ConvertToPixelFormat( ImageType type )
        {
            // Only five types have a PixelFormat. The rest, with YUV16planar named explicitly,
            // return PixelFormat.Undefined.
            switch ( type )
            {
                case ImageType.Y800:
                    return PixelFormat.Format8bppIndexed;
                case ImageType.Y16:
                    return PixelFormat.Format16bppGrayScale;
                case ImageType.RGB24:
                    return PixelFormat.Format24bppRgb;
                case ImageType.RGB32:
                    return PixelFormat.Format32bppRgb;
                case ImageType.RGB64:
                    return PixelFormat.Format64bppArgb;
                case ImageType.YUV16planar:
                default:
                    return PixelFormat.Undefined;
            }
        }

        /// <summary>
        /// Several PixelFormats collapse onto one type, so a round trip can change the format:
        /// Format32bppArgb becomes RGB32 and comes back as Format32bppRgb, and Format64bppPArgb
        /// comes back as Format64bppArgb. Anything unlisted becomes ImageType.Undefined.
        /// </summary>
        public static ImageType ConvertToImageType( PixelFormat type )
        {
            switch ( type )
            {
                case PixelFormat.Format24bppRgb:
                    return ImageType.RGB24;
                case PixelFormat.Format32bppArgb:
                case PixelFormat.Format32bppPArgb:
                case PixelFormat.Format32bppRgb:
                    return ImageType.RGB32;
                case PixelFormat.Format64bppArgb:
                case PixelFormat.Format64bppPArgb:
                    return ImageType.RGB64;
                case PixelFormat.Format16bppGrayScale:
                    return ImageType.Y16;
                case PixelFormat.Format8bppIndexed:
                    return ImageType.Y800;
                default:
                    return ImageType.Undefined;
            }
        }

        /// <summary>
        /// Packs c0 into the lowest byte and c3 into the highest. For example, 'Y','8','0','0' has
        /// bytes 0x59, 0x38, 0x30, 0x30 and gives 0x30303859.
        /// </summary>
        private static uint MakeFCC( char c0, char c1, char c2, char c3 )
        {
            return ( (uint)c0 | ( (uint)c1 << 8 ) | ( (uint)c2 << 16 ) | ( (uint)c3 << 24 ) );
        }

        /// <summary>
        /// ImageType から FourCC へ変換します
        /// </summary>
        /// <returns></returns>	
        public static uint ConvertToFourCC( ImageType type )
        {
            // Uses the same packing as FourCC.MakeFCC. The four RGB types share the 'RGB' prefix
            // and differ only in the last character.
            switch ( type )
            {
                case ImageType.RGB24:
                    return MakeFCC( 'R', 'G', 'B', '3' );
                case ImageType.RGB32:
                    return MakeFCC( 'R', 'G', 'B', '4' );
                case ImageType.RGB64:
                    return MakeFCC( 'R', 'G', 'B', '5' );
                case ImageType.RGB128:
                    return MakeFCC( 'R', 'G', 'B', '6' );
                case ImageType.YUV32:
                    return MakeFCC( 'A', 'Y', 'U', 'V' );
                case ImageType.Y16:
                    return MakeFCC( 'Y', '1', '6', ' ' );
                case ImageType.Y32:
                    return MakeFCC( 'Y', '3', '2', ' ' );
                case ImageType.Y16F:
                    return MakeFCC( 'Y', '1', '6', 'F' );
                case ImageType.Y800:
                    return MakeFCC( 'Y', '8', '0', '0' );
                case ImageType.YUV8planar:
                    return MakeFCC( 'Y', 'U', '8', 'p' );
                case ImageType.YUV16planar:
                    return MakeFCC( 'Y', 'U', 'G', 'p' );
                default:
                    throw new NotImplementedException( String.Format( "No implementation for ImageType {0}", type ) );
            }
        }

    }
}
