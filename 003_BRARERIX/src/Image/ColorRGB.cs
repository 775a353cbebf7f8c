/*
 * Holds one RGB color as three ints and moves it to and from raw pixel memory that stores blue
 * first, then green, then red. Channel access by index follows the same byte order, and brightness
 * is computed on each read of Y rather than stored.
 */
namespace BRARERIX.Image
{
    public struct ColorRGB
    {
        /// <summary>
        /// The R, G and B values are byte offsets within a B, G, R pixel, so the indexer and the
        /// array constructor both use memory order. Y has no storage behind it.
        /// </summary>
        public enum ChannelIndex
        {
            R = 2,
            G = 1,
            B = 0,
            Y = 3,
        }

        /// <summary>
        /// インスタンスを初期化します
        /// </summary>
        /// <param name="r"></param>
        /// <param name="g"></param>
        /// <param name="b"></param>
        public ColorRGB( int r, int g, int b )
            : this()
        {
            this.R = r;
            this.G = g;
            this.B = b;
        }

        /// <summary>
        /// インスタンスを初期化します
        /// </summary>
        /// <param name="vals"></param>
        public ColorRGB( int[] vals )
            : this()
        {
            // Uses memory order: vals[0] is blue and vals[2] is red. An array shorter than three
            // elements throws.
            this.R = vals[ 2 ];
            this.G = vals[ 1 ];
            this.B = vals[ 0 ];
        }

        /// <summary>
        /// RGB32 フォーマットから新しいインスタンスを作成します
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public static unsafe ColorRGB FromRGB32( void* p )
        {
            // Reads three bytes; the fourth byte of a 32-bit pixel is not touched.
            byte* ptr = (byte*)p;

            int B = ptr[ 0 ];
            int G = ptr[ 1 ];
            int R = ptr[ 2 ];

            return new ColorRGB( R, G, B );
        }

        /// <summary>
        /// RGB64 フォーマットから新しいインスタンスを作成します
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public static unsafe ColorRGB FromRGB64( void* p )
        {
            // Reads 16-bit channels, so values up to 65535 go into the ints without scaling.
            ushort* ptr = (ushort*)p;

            int B = ptr[ 0 ];
            int G = ptr[ 1 ];
            int R = ptr[ 2 ];

            return new ColorRGB( R, G, B );
        }

        /// <summary>
        /// 現在のインスタンスのビットを入力引数のポイントへ保存します
        /// </summary>
        /// <param name="p"></param>
        public unsafe void Store( void* p )
        {
            // Writes only three bytes, each cast to byte without clamping, so only values in 0–255
            // are stored as given.
            byte* ptr = (byte*)p;
            ptr[ 0 ] = (byte)this.B;
            ptr[ 1 ] = (byte)this.G;
            ptr[ 2 ] = (byte)this.R;
        }

        public int R
        {
            get;
            set;
        }

        public int G
        {
            get;
            set;
        }

        public int B
        {
            get;
            set;
        }

        /// <summary>
        /// インデクサ
        /// </summary>
        public int this[ int idx ]
        {
            get
            {
                // Indexes other than 0, 1 and 2, including ChannelIndex.Y, read as 0, and the
                // setter ignores them.
                switch ( (ChannelIndex)idx )
                {
                    case ChannelIndex.R:
                        return R;
                    case ChannelIndex.G:
                        return G;
                    case ChannelIndex.B:
                        return B;
                    default:
                        return 0;
                }
            }
            set
            {
                switch ( (ChannelIndex)idx )
                {
                    case ChannelIndex.R:
                        R = value;
                        break;
                    case ChannelIndex.G:
                        G = value;
                        break;
                    case ChannelIndex.B:
                        B = value;
                        break;
                }
            }
        }

        private static int calc_brightness_from_clr_avg( int r, int g, int b )
        {
            // The integer weights give Y ≈ (77R + 150G + 29B) / 256. For example, pure red 255
            // gives 19635 >> 8 = 76.
            int r_factor = 77;
            int g_factor = 150;
            int b_factor = 29;

            // Weights add up to 256, so white gives (255 × 256) >> 8 = 255.
            int brightness = ( ( ( r * r_factor + g * g_factor + b * b_factor ) >> 8 ) );
            // Clipping only matters for inputs above 255, such as RGB64 channels, which end up
            // capped at 255.
            return Algorithm.Clip( brightness, 0, 255 );
        }

        /// <summary>
        /// RGB から輝度を計算する
        /// </summary>
        public int Y
        {
            get
            {
                return calc_brightness_from_clr_avg( R, G, B );
            }
        }
    }
}
