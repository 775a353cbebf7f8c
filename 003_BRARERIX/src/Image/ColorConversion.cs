/*
 * Picks and runs a pixel-format conversion between two ImageData buffers. Static methods tagged
 * with ColorConvertFunctionAttribute are found by reflection and filed in a two-level table, keyed
 * first by source type and then by destination type, where each cell is a set ordered by
 * optimization level. When both types match, Transform copies row by row. Otherwise it invokes the
 * highest-level method that is not above Algorithm.OptimizationSetting, and it throws
 * NotImplementedException when nothing qualifies. FindTransform reads the same table to tell which
 * of several targets a source can reach.
 */
using System;
using System.Reflection;
using System.Linq;
using System.Collections.Generic;

namespace BRARERIX.Image
{
    /// <summary>
    /// Marks a static conversion method with the source and destination types it handles and the
    /// optimization level it needs.
    /// </summary>
    public class ColorConvertFunctionAttribute : Attribute
    {
        public ColorConvertFunctionAttribute( ImageType srcType, ImageType destType, Algorithm.OptimizationLevel optLevel )
        {
            this.SrcType = srcType;
            this.DestType = destType;
            this.OptLevel = optLevel;
        }

        public ImageType SrcType { get; private set; }

        public ImageType DestType { get; private set; }

        public Algorithm.OptimizationLevel OptLevel { get; private set; }
    }

    public static class ColorConversion
    {
        /// <summary>
        /// Pairs a reflected method with its attribute. Ordering compares only the optimization
        /// level, so a SortedSet holds at most one method per level, and a second Add at the same
        /// level is rejected without error.
        /// </summary>
        private class ConvertFuncInfo : IComparable
        {
            private ColorConvertFunctionAttribute _Attributes;

            public ConvertFuncInfo( MethodInfo method, ColorConvertFunctionAttribute attrib )
            {
                this.Method = method;
                this._Attributes = attrib;
            }

            public MethodInfo Method { get; private set; }

            public Algorithm.OptimizationLevel OptLevel
            {
                get
                {
                    return _Attributes.OptLevel;
                }
            }

            /// <summary>
            /// Accepts either a bare OptimizationLevel, which is what Transform's filter passes, or
            /// another ConvertFuncInfo, which is what the SortedSet passes; any other argument
            /// throws.
            /// </summary>
            public int CompareTo( object obj )
            {
                if ( obj is Algorithm.OptimizationLevel )
                {
                    return this._Attributes.OptLevel.CompareTo( obj );
                }
                else if ( obj is ConvertFuncInfo )
                {
                    return this._Attributes.OptLevel.CompareTo( ( (ConvertFuncInfo)obj )._Attributes.OptLevel );
                }
                else
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Maps source type to destination type to methods sorted ascending by level; it is
        /// allocated in the static constructor before any registration.
        /// </summary>
        private static Dictionary<ImageType /*src type*/, Dictionary<ImageType /*dest type*/, SortedSet<ConvertFuncInfo>>> _ConversionFuncMap;

        /// <summary>
        /// Creates the inner dictionary and the set on first use of a source/destination pair. For
        /// example, registering SSE2 and AVX2 methods for RGB24 to RGB32 leaves one set holding
        /// both, with SSE2 first.
        /// </summary>
        public static void AddFunction( MethodInfo method, ColorConvertFunctionAttribute methodAttributes )
        {
            if ( !_ConversionFuncMap.ContainsKey( methodAttributes.SrcType ) )
            {
                _ConversionFuncMap.Add( methodAttributes.SrcType, new Dictionary<ImageType, SortedSet<ConvertFuncInfo>>() );
            }

            Dictionary<ImageType, SortedSet<ConvertFuncInfo>> destinations = _ConversionFuncMap[ methodAttributes.SrcType ];

            if ( !destinations.ContainsKey( methodAttributes.DestType ) )
            {
                destinations.Add( methodAttributes.DestType, new SortedSet<ConvertFuncInfo>() );
            }

            destinations[ methodAttributes.DestType ].Add( new ConvertFuncInfo( method, methodAttributes ) );
        }

        public static void AddFunctionsFromType( Type type )
        {
            // Both public and non-public static methods are scanned, so private conversion methods
            // register too.
            var functions = type.GetMethods( BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic );

            foreach ( MethodInfo meth in functions )
            {
                object[] attrs = meth.GetCustomAttributes( typeof( ColorConvertFunctionAttribute ), false );

                foreach ( object attr in attrs )
                {
                    AddFunction( meth, attr as ColorConvertFunctionAttribute );
                }
            }
        }

        /// <summary>
        /// Runs before any member is first used, so AddFunction always finds the map allocated.
        /// </summary>
        static ColorConversion()
        {
            _ConversionFuncMap = new Dictionary<ImageType, Dictionary<ImageType, SortedSet<ConvertFuncInfo>>>();
            AddFunctionsFromType( typeof( ColorConversion ) );
        }

        public static void Transform( ImageData dest, ImageData src )
        {
            if ( dest.Type == src.Type )
            {
                Copy( dest, src, src.Type );
                return;
            }

            if ( !_ConversionFuncMap.ContainsKey( src.Type ) )
            {
                throw new NotImplementedException( String.Format( "No implementation available to convert from {0} to {1}. Source type missing in table.", src.Type, dest.Type ) );
            }

            Dictionary<ImageType, SortedSet<ConvertFuncInfo>> destinationlist = _ConversionFuncMap[ src.Type ];

            if ( !destinationlist.ContainsKey( dest.Type ) )
            {
                throw new NotImplementedException( String.Format( "No implementation available to convert from {0} to {1}. Dest type missing in table", src.Type, dest.Type ) );
            }

            SortedSet<ConvertFuncInfo> infos = destinationlist[ dest.Type ];

            Algorithm.OptimizationLevel optLevel = Algorithm.OptimizationSetting;

            // The set is ascending, so TakeWhile keeps the prefix at or below the setting and Max
            // picks its last entry. For example, levels {C, SSE2, AVX2} with setting SSE4_1 select
            // SSE2. An empty prefix makes Max return null.
            var meth = infos.TakeWhile( x => x.CompareTo( optLevel ) <= 0 ).Max();

            if ( meth == null )
            {
                throw new NotImplementedException( String.Format( "No implementation available to convert from {0} to {1}. No accessible opt level.", src.Type, dest.Type ) );
            }

            // The target is null because the method is static, and the arguments are passed as
            // (dest, src).
            meth.Method.Invoke( null, new object[] { dest, src } );
        }

        /// <summary>
        /// Returns the source type itself if it is listed; otherwise returns the first listed
        /// destination that has a table entry. Levels are not checked, so Transform can still throw
        /// for the returned type.
        /// </summary>
        public static ImageType FindTransform( ImageType srcType, List<ImageType> dstTypes )
        {
            if ( dstTypes.Contains( srcType ) )
            {
                return srcType;
            }

            if ( !_ConversionFuncMap.ContainsKey( srcType ) )
            {
                return ImageType.Undefined;
            }

            Dictionary<ImageType, SortedSet<ConvertFuncInfo>> destinationlist = _ConversionFuncMap[ srcType ];
            foreach ( ImageType type in dstTypes )
            {
                if ( destinationlist.ContainsKey( type ) )
                {
                    return type;
                }
            }
            return ImageType.Undefined;
        }

        public static unsafe void Copy( ImageData dest, ImageData src, ImageType type )
        {
            // RGB32 rows are copied in reverse vertical order, while every other type keeps row
            // order. The sizes come from dest: RGB24 at width 640 gives 640 × 24 / 8 = 1920 bytes
            // per row.
            if ( type == ImageType.RGB32 )
            {
                CopyByLinesFlipped( dest.Ptr, dest.Stride, src.Ptr, src.Stride, dest.Height, dest.Width * ColorInfo.GetBitsPerPixel( type ) / 8 );
            }
            else
            {
                CopyByLines( dest.Ptr, dest.Stride, src.Ptr, src.Stride, dest.Height, dest.Width * ColorInfo.GetBitsPerPixel( type ) / 8 );
            }
        }

        /// <summary>
        /// Each row starts at its own stride offset, so padding past bytes_per_line is neither read
        /// nor written.
        /// </summary>
        public static unsafe void CopyByLines( void* dest_ptr, int dest_stride, void* src_ptr, int src_stride, int lines, int bytes_per_line )
        {
            for ( int y = 0; y < lines; y++ )
            {
                byte* dest = ( (byte*)dest_ptr ) + dest_stride * y;
                byte* src = ( (byte*)src_ptr ) + src_stride * y;
                Helper.Native.Copy( dest, src, bytes_per_line );
            }
        }

        public static unsafe void CopyByLinesFlipped( void* dest_ptr, int dest_stride, void* src_ptr, int src_stride, int lines, int bytes_per_line )
        {
            byte* src = (byte*)src_ptr + ( ( lines - 1 ) * src_stride );
            byte* dest = (byte*)dest_ptr;
            for ( int y = 0; y < lines; y++ )
            {
                Helper.Native.Copy( dest, src, bytes_per_line );
                dest += dest_stride;
                src -= src_stride;
            }
        }

    }
}
