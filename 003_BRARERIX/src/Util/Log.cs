using System;
using System.Diagnostics;

namespace Util
{
    /// <summary>
    /// Writes messages and exceptions to the trace listeners and the console.
    /// </summary>
    public static class Log
    {
        public static void WriteLine( string message )
        {
            Trace.WriteLine( message );
            Console.Error.WriteLine( message );
        }

        public static void WriteException( Exception ex )
        {
            WriteLine( ex.ToString() );
        }
    }
}
