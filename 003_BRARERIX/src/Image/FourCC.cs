/*
 * Builds 32-bit FourCC codes from four characters, with the first character in the lowest byte,
 * and defines codes for the four Bayer orderings at 8 and 16 bits.
 */
namespace BRARERIX.Image
{
    public static class FourCC
    {
        public static uint MakeFCC( char c0, char c1, char c2, char c3 )
        {
            return ( (uint)c0 | ( (uint)c1 << 8 ) | ( (uint)c2 << 16 ) | ( (uint)c3 << 24 ) );
        }

        /// <summary>
        /// An alias of MakeFCC with identical packing.
        /// </summary>
        public static uint mmioFOURCC( char c0, char c1, char c2, char c3 )
        {
            return MakeFCC( c0, c1, c2, c3 );
        }

        // Bayer FFCCs
        public static readonly uint FOURCC_BGGR8 = mmioFOURCC( 'B', 'A', '8', '1' );
        /// <summary>
        /// Each constant is computed once, when the class initializes.
        /// </summary>
        public static readonly uint FOURCC_GBRG8 = mmioFOURCC( 'G', 'B', 'R', 'G' );
        public static readonly uint FOURCC_GRBG8 = mmioFOURCC( 'G', 'R', 'B', 'G' );
        public static readonly uint FOURCC_RGGB8 = mmioFOURCC( 'R', 'G', 'G', 'B' );
        public static readonly uint FOURCC_BGGR16 = mmioFOURCC( 'B', 'G', '1', '6' );
        public static readonly uint FOURCC_GBRG16 = mmioFOURCC( 'G', 'B', '1', '6' );
        public static readonly uint FOURCC_GRBG16 = mmioFOURCC( 'B', 'A', '1', '6' );
        public static readonly uint FOURCC_RGGB16 = mmioFOURCC( 'R', 'G', '1', '6' );
    }
}
