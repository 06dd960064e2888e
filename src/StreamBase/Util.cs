using System;

namespace StreamSuite.StreamBase
{
    public class Util
    {
        /// Tell on stderr why the given file could not be read
        public static void DefaultReadErrorHandler ( int nError, string sFile )
        {
            Console.Error.WriteLine ( "cannot read '" + sFile + "': " + _Describe ( nError ) );
        }

        /// Tell on stderr why the given file could not be written
        public static void DefaultWriteErrorHandler ( int nError, string sFile )
        {
            Console.Error.WriteLine ( "cannot write '" + sFile + "': " + _Describe ( nError ) );
        }

        /// Words for the error numbers that the file calls give
        private static string _Describe ( int nError )
        {
            // Only 2, 3 and 5 have words, the numbers _ErrorNumber maps from exception types.
            switch ( nError )
            {
                case 2:
                    return ( "file or stream not found" );
                case 3:
                    return ( "folder not found" );
                case 5:
                    return ( "access denied" );
                default:
                    // Any other number, such as 80, is shown bare, as "error 80".
                    return ( "error " + nError );
            }
        }
    }
}
