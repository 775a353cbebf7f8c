/*
 * Holds one YUV color as three ints and reads or writes it in a packed layout with U in byte 0, Y
 * in byte 1 and V in byte 2. The array constructor and the indexer use the logical order Y, U, V
 * instead, so index 0 means Y even though byte 0 holds U.
 */
namespace BRARERIX.Image
{
    public struct ColorYUV
    {
        public enum ChannelIndex
        {
            Y = 0,
            U = 1,
            V = 2,
        }

        public ColorYUV( int y, int u, int v )
            : this()
        {
            this.Y = y;
            this.U = u;
            this.V = v;
        }

        public ColorYUV( int[] vals )
            : this()
        {
            this.Y = vals[ 0 ];
            this.U = vals[ 1 ];
            this.V = vals[ 2 ];
        }

        /// <summary>
        /// Byte 0 is U, not Y, and only three bytes are read.
        /// </summary>
        public static unsafe ColorYUV FromYUV( void* p )
        {
            byte* ptr = (byte*)p;

            int U = ptr[ 0 ];
            int Y = ptr[ 1 ];
            int V = ptr[ 2 ];

            return new ColorYUV( Y, U, V );
        }

        public unsafe void Store( void* p )
        {
            byte* ptr = (byte*)p;
            // Each channel is cast to byte with no clamping, so only values in 0–255 are stored as
            // given.
            ptr[ 0 ] = (byte)this.U;
            ptr[ 1 ] = (byte)this.Y;
            ptr[ 2 ] = (byte)this.V;
        }

        /// <summary>
        /// A 16-bit version of Store that keeps the same U, Y, V order across six bytes.
        /// </summary>
        public unsafe void StoreYUV64( void* p )
        {
            ushort* ptr = (ushort*)p;
            ptr[ 0 ] = (ushort)this.U;
            ptr[ 1 ] = (ushort)this.Y;
            ptr[ 2 ] = (ushort)this.V;
        }

        /// <summary>
        /// Writes the same layout straight from bytes without building a struct.
        /// </summary>
        public static unsafe void Store( void* p, byte y, byte u, byte v )
        {
            byte* ptr = (byte*)p;
            ptr[ 0 ] = u;
            ptr[ 1 ] = y;
            ptr[ 2 ] = v;
        }

        public int Y
        {
            get;
            set;
        }

        public int U
        {
            get;
            set;
        }

        public int V
        {
            get;
            set;
        }

        public int this[ int idx ]
        {
            get
            {
                // Indexes outside 0–2 read as 0, and the setter ignores them.
                switch ( (ChannelIndex)idx )
                {
                    case ChannelIndex.Y:
                        return Y;
                    case ChannelIndex.U:
                        return U;
                    case ChannelIndex.V:
                        return V;
                    default:
                        return 0;
                }
            }
            set
            {
                switch ( (ChannelIndex)idx )
                {
                    case ChannelIndex.Y:
                        Y = value;
                        break;
                    case ChannelIndex.U:
                        U = value;
                        break;
                    case ChannelIndex.V:
                        V = value;
                        break;
                }
            }
        }
    }
}
