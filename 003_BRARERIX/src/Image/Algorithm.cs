using System;

namespace BRARERIX.Image
{
    /// <summary>
    /// A class to store algorithm information and manipulate settings
    /// </summary>
    public static class Algorithm
    {
        /// <summary>
        /// code optimization level flags
        /// </summary>
        [Flags]
        public enum CPUFeatureFlags
        {
            /// <summary>
            /// No specific features available
            /// </summary>
            CPU_NOFEATURES = 0,

            /// <summary>
            /// MMX instruction set is available
            /// </summary>
            CPU_MMX = 1,

            /// <summary>
            /// SSE instruction set is available
            /// </summary>
            CPU_SSE1 = 2,

            /// <summary>
            /// SSE 2 instruction set is available
            /// </summary>
            CPU_SSE2 = 4,

            /// <summary>
            /// SSE 3 instruction set is available
            /// </summary>
            CPU_SSE3 = 8,

            /// <summary>
            /// SSSE 3 instruction set is available
            /// </summary>
            CPU_SSSE3 = 16,

            /// <summary>
            /// SSE 4.1 instruction set is available
            /// </summary>
            CPU_SSE41 = 32,

            /// <summary>
            /// SSE 4.2 instruction set is available
            /// </summary>
            CPU_SSE42 = 64,

            /// <summary>
            /// SSE 4a instruction set is available
            /// </summary>
            CPU_SSE4a = 128,

            /// <summary>
            /// AVX 1 instruction set is available
            /// </summary>
            CPU_AVX1 = 256,

            /// <summary>
            /// AVX 2 instruction set is available
            /// </summary>
            CPU_AVX2 = 512,

            /// <summary>
            /// Each combined value includes every flag below it, so a level means all older
            /// instruction sets as well.
            /// </summary>
            CPU_UsesSSE1 = ( CPU_SSE1 | CPU_MMX ),
            CPU_UsesSSE2 = ( CPU_SSE2 | CPU_UsesSSE1 ),
            CPU_UsesSSE3 = ( CPU_SSE3 | CPU_UsesSSE2 ),
            CPU_UsesSSSE3 = ( CPU_SSSE3 | CPU_UsesSSE3 ),
            CPU_UsesSSE41 = ( CPU_SSE41 | CPU_UsesSSSE3 ),
            CPU_UsesAVX1 = ( CPU_AVX1 | CPU_SSE42 | CPU_UsesSSE41 ),
            CPU_UsesAVX2 = ( CPU_AVX2 | CPU_UsesAVX1 ),
        }

        /// <summary>
        /// Optimization levels
        /// </summary>
        public enum OptimizationLevel
        {
            /// <summary>
            /// C Sharp code. Not optimized
            /// </summary>
            CSharp = 0,

            /// <summary>
            /// C code. Not optimized
            /// </summary>
            C = 1,

            /// <summary>
            /// SSE2 optimized. Required the processor to support SSE2
            /// </summary>
            SSE2 = 2,

            /// <summary>
            /// SSSE3 optimized. Require the processor to support SSSE3
            /// </summary>
            SSSE3 = 3,

            /// <summary>
            /// SSE4_1 optimized. Require the processor to support SSE4.1
            /// </summary>
            SSE4_1 = 4,

            /// <summary>
            /// AVX1 optimized. Require the processor to support AVX1
            /// </summary>
            AVX1 = 5,

            /// <summary>
            /// AVX2 optimized. Require the processor to support AVX2
            /// </summary>
            AVX2 = 6
        }

        /// <summary>
        /// Variable of current setting for optimization level of the machine.
        /// </summary>
        private static OptimizationLevel _OptimizationSetting = OptimizationLevelAvailable;// 優化の設定

        /// <summary>
        /// The highest optimization level currently supported. Accuracy is not perfect
        /// </summary>
        public static OptimizationLevel OptimizationLevelAvailable
        {
            // Checks run from the highest level down, so the first flag present wins.
            get
            {
                if ( ( GetCPUFeatures() & CPUFeatureFlags.CPU_AVX2 ) != 0 )
                    return OptimizationLevel.AVX2;

                if ( ( GetCPUFeatures() & CPUFeatureFlags.CPU_AVX1 ) != 0 )
                    return OptimizationLevel.AVX1;

                if ( ( GetCPUFeatures() & CPUFeatureFlags.CPU_SSE41 ) != 0 )
                    return OptimizationLevel.SSE4_1;

                if ( ( GetCPUFeatures() & CPUFeatureFlags.CPU_SSSE3 ) != 0 )
                    return OptimizationLevel.SSSE3;

                // Falls back to SSE2 when none of the higher flags is reported, even without any
                // SSE2 flag.
                return OptimizationLevel.SSE2;
            }
        }

        /// <summary>
        /// Gets the CPU features available
        /// </summary>
        /// <returns></returns>
        private static CPUFeatureFlags GetCPUFeatures()
        {
            // Always reports only SSE1, so the available level is always SSE2.
            return CPUFeatureFlags.CPU_SSE1;
        }

        /// <summary>
        /// converts OptimizationLevel to CPUFeatureFlags.
        /// </summary>
        /// <param name="lvl"></param>
        public static CPUFeatureFlags Convert( OptimizationLevel lvl )
        {
            // Both the plain C# and C levels need no CPU features.
            switch ( lvl )
            {
                case Algorithm.OptimizationLevel.CSharp:
                    return CPUFeatureFlags.CPU_NOFEATURES;

                case Algorithm.OptimizationLevel.C:
                    return CPUFeatureFlags.CPU_NOFEATURES;

                case Algorithm.OptimizationLevel.SSE2:
                    return CPUFeatureFlags.CPU_UsesSSE2;

                case Algorithm.OptimizationLevel.SSSE3:
                    return CPUFeatureFlags.CPU_UsesSSSE3;

                case Algorithm.OptimizationLevel.SSE4_1:
                    return CPUFeatureFlags.CPU_UsesSSE41;

                case Algorithm.OptimizationLevel.AVX1:
                    return CPUFeatureFlags.CPU_UsesAVX1;

                case Algorithm.OptimizationLevel.AVX2:
                    return CPUFeatureFlags.CPU_UsesAVX2;

                // Values outside the enum also map to no features.
                default:
                    return CPUFeatureFlags.CPU_NOFEATURES;
            }
        }

        /// <summary>
        /// The flag set of the current setting, as an integer.
        /// </summary>
        public static int OptimizationSettingOptBase
        {
            get
            {
                return (int)Convert( OptimizationSetting );
            }
        }

        /// <summary>
        /// Set/Retrieves the current optimization level setting.
        /// </summary>
        public static OptimizationLevel OptimizationSetting
        {
            get
            {
                return _OptimizationSetting;
            }
            set
            {
                // No check is made against what the CPU reports, so any level can be set.
                _OptimizationSetting = value;
            }
        }

        /// <summary>
        /// Alters the image in place; each table needs at least 256 entries, since every channel
        /// byte indexes it directly.
        /// </summary>
        public static unsafe void ApplyLUT_RGB32( ImageData data, byte[] lut_r_arr, byte[] lut_g_arr, byte[] lut_b_arr )
        {
            byte* src = (byte*)data.Scan0.ToPointer();
            fixed ( byte* lut_r = lut_r_arr, lut_g = lut_g_arr, lut_b = lut_b_arr )
            {
                for ( int y = 0; y < data.Height; y++ )
                {
                    // Rows are stepped by stride, so row padding is never touched.
                    byte* p = src + data.Stride * y;
                    for ( int x = 0; x < data.Width; x++ )
                    {
                        // Four bytes per pixel, stored as B, G, R; the fourth byte is left as is.
                        byte* ptr = p + x * 4;
                        int b = *( ptr );
                        int g = *( ptr + 1 );
                        int r = *( ptr + 2 );

                        *( ptr + 0 ) = lut_b[ b ];
                        *( ptr + 1 ) = lut_g[ g ];
                        *( ptr + 2 ) = lut_r[ r ];
                    }
                }
            }

        }


        #region Tool Functions

        /// <summary>
        /// Returns val if it is in range [min,max] else min or max
        /// </summary>
        /// <param name="val"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        public static int Clip( int val, int min, int max )
        {
            // When min is above max, values above max return max and the rest return min.
            if ( val <= max )
            {
                return ( val >= min ) ? val : min;
            }
            return max;
        }

        /// <summary>
        /// Returns val if it is in range [min,max] else min or max
        /// </summary>
        /// <param name="val"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        public static float Clip( float val, float min, float max )
        {
            // Written with negations so NaN fails both tests and is returned unchanged.
            if ( !( val > max ) )
            {
                return !( val < min ) ? val : min;
            }
            return max;
        }

        /// <summary>
        /// Returns val if it is in range [min,max] else min or max
        /// </summary>
        /// <param name="val"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        public static double Clip( double val, double min, double max )
        {
            if ( !( val > max ) )
            {
                return !( val < min ) ? val : min;
            }
            return max;
        }


        /// <summary>
        /// return as is if val is in range [0,255] else 0 or 255
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static byte ClipToByte( int val )
        {
            return (byte)Clip( val, 0, 255 );
        }

        /// <summary>
        /// return as is if val is in range [0,255] else 0 or 255
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static byte ClipToByte( float val )
        {
            // The clip keeps the cast in range; fractions are truncated toward zero, so 254.9
            // gives 254.
            return (byte)Clip( val, 0.0f, 255.0f );
        }

        /// <summary>
        /// return as is if val is in range [0,255] else 0 or 255
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static byte ClipToByte( double val )
        {
            return (byte)Clip( val, 0.0, 255.0 );
        }

        #endregion

        #region Color Conversion helpers

        /// <summary>
        /// converts yuv to rgb32
        /// </summary>
        /// <param name="src"></param>
        /// <returns></returns>
        public static ColorRGB conv_to_rgb( ColorYUV src )
        {
            // U and V are centred at 128; Y=128, U=128, V=200 gives r ≈ 226.7, g ≈ 77.7, b = 128.
            float r = src.Y + 1.370705f * ( src.V - 128.0f );
            float g = src.Y - 0.698001f * ( src.V - 128.0f ) - 0.337633f * ( src.U - 128.0f );
            float b = src.Y + 1.732446f * ( src.U - 128.0f );

            // The int cast truncates toward zero before clipping, so -0.5 becomes 0 and 255.9
            // becomes 255.
            int R = Clip( (int)r, 0, 255 );
            int G = Clip( (int)g, 0, 255 );
            int B = Clip( (int)b, 0, 255 );

            return new ColorRGB( R, G, B );
        }

        /// <summary>
        /// converts yuv64 to rgb64
        /// </summary>
        /// <param name="src"></param>
        /// <returns></returns>
        public static ColorRGB conv_to_rgb64( ColorYUV src )
        {
            // Same coefficients as the 8-bit version, with the chroma centre moved to 32768 and
            // the clip to 16 bits.
            float r = src.Y + 1.370705f * ( src.V - 32768.0f );
            float g = src.Y - 0.698001f * ( src.V - 32768.0f ) - 0.337633f * ( src.U - 32768.0f );
            float b = src.Y + 1.732446f * ( src.U - 32768.0f );

            int R = Clip( (int)r, 0, 65535 );
            int G = Clip( (int)g, 0, 65535 );
            int B = Clip( (int)b, 0, 65535 );

            return new ColorRGB( R, G, B );
        }


        /// <summary>
        /// Converts native RGB32 to YUV
		/// </summary>
        /// <param name="src"></param>
        /// <returns></returns>
        public static ColorYUV conv_to_yuv( ColorRGB src )
        {
            // Every coefficient is divided by the same value; the Y weights sum to that value, so
            // white 255,255,255 gives Y = 255.
            float norm = 4.0467167f;

            float yr = 1.209249f / norm;
            float yg = 2.3746724f / norm;
            float yb = 0.46279523f / norm;

            float ur = -0.698f / norm;
            float ug = -1.370705f / norm;
            float ub = 2.068706f / norm;

            float vr = 2.070079f / norm;
            float vg = -1.732446f / norm;
            float vb = -0.337633f / norm;

            float nY = ( yr * src.R + yg * src.G + yb * src.B );
            // The U and V weights each sum to zero, so a grey input gives U and V of 128.
            float nU = ( ur * src.R + ug * src.G + ub * src.B + 128.0f );
            float nV = ( vr * src.R + vg * src.G + vb * src.B + 128.0f );

            int Y = Clip( (int)nY, 0, 255 );
            int U = Clip( (int)nU, 0, 255 );
            int V = Clip( (int)nV, 0, 255 );

            return new ColorYUV( Y, U, V );
        }

        /// <summary>
        /// Converts native RGB64 to YUV64
        /// </summary>
        /// <param name="src"></param>
        /// <returns></returns>
        public static ColorYUV conv_rgb64_to_yuv64( ColorRGB src )
        {
            float norm = 4.0467167f;

            float yr = 1.209249f / norm;
            float yg = 2.3746724f / norm;
            float yb = 0.46279523f / norm;

            float ur = -0.698f / norm;
            float ug = -1.370705f / norm;
            float ub = 2.068706f / norm;

            float vr = 2.070079f / norm;
            float vg = -1.732446f / norm;
            float vb = -0.337633f / norm;

            float nY = ( yr * src.R + yg * src.G + yb * src.B );
            // The 16-bit version adds 32768 to centre chroma; inputs are expected as 0 to 65535
            // per channel.
            float nU = ( ur * src.R + ug * src.G + ub * src.B + 32768.0f );
            float nV = ( vr * src.R + vg * src.G + vb * src.B + 32768.0f );

            int Y = Clip( (int)nY, 0, 65535 );
            int U = Clip( (int)nU, 0, 65535 );
            int V = Clip( (int)nV, 0, 65535 );

            return new ColorYUV( Y, U, V );
        }
        #endregion

        //高速化メソッドを追加する部分
        #region Algorythm_V2

        /// <summary>
        /// Applies per-channel lookup tables to an RGB32 image. Not available yet; always throws.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="lut_r_arr"></param>
        /// <param name="lut_g_arr"></param>
        /// <param name="lut_b_arr"></param>
        public static unsafe void ApplyLUT_RGB32_c( ImageData data, int[] lut_r_arr, int[] lut_g_arr, int[] lut_b_arr )
        {
            byte* src = (byte*)data.Scan0.ToPointer();
            fixed ( int* lut_r = lut_r_arr, lut_g = lut_g_arr, lut_b = lut_b_arr )
            {
                // The tables are pinned and then the method throws, so any call fails.
                throw new Exception( "ApplyLUT_RGB32_c not implemented" );
            }
        }

        #endregion

    }
}
