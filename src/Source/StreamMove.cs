/*
 * Parses a source and a destination stream path plus an optional -y flag, then hands them to
 * Core.MoveFileStream. Failures come back as ReadException or WriteException whose Message holds a
 * numeric code, which is parsed and passed to the matching Util error handler. A write failing
 * with code 80 while overwrite is off leads to a prompt, and the move is retried once with
 * overwrite set. The process returns 0 on success or help and 1 on any error.
 */
using System;
using System.Reflection;
using System.IO;
using StreamSuite.StreamBase;

/// StreamMove is a simple program designed to allow the moving of file
/// data streams across NTFS volumes. It also supports moving default
/// (unnamed) streams.
/// Additionally, it is able to replace previously existing destination
/// data streams.
///
namespace StreamSuite.StreamMove
{
    public class StreamMove
    {
        /// Entry point of the program, this parses the commandline arguments
        /// returns 0 on success
        [STAThread]
        public static int Main ( string [] args )
        {
            // Both paths stay null until positional arguments fill them: the first unrecognised
            // argument becomes the source and the second becomes the destination.
            string sSourceStream = null;
            string sDestStream = null;
            bool bOverwrite = false;

            ///-----------------------------------------------------------------
            /// Parse the command line arguments
            ///
            foreach ( string sArg in args )
            {
                // Options are matched exactly and may appear anywhere, so "a b -y" and "-y a b"
                // both set overwrite. Any other text, "-Y" included, is taken as a path.
                switch ( sArg )
                {
                    case "-y":
                        bOverwrite = true;
                        break;

                    case "-?":
                    case "-h":
                    case "--help":
                        _EchoUsage();
                        // Help stops parsing at once and returns 0, even when paths were already
                        // given.
                        return ( 0 );

                    default:
                        if ( sSourceStream == null )
                        {
                            sSourceStream = sArg;
                        }
                        else if ( sDestStream == null )
                        {
                            sDestStream = sArg;
                        }
                        else
                        {
                            Console.Error.WriteLine (
                                "invalid syntax: too many files specified: '" +
                                sArg + "'" );
                            // A third path, as in "a b c", ends the program with 1 before anything
                            // is moved.
                            return ( 1 );
                        }
                        break;
                }
            }
            // With fewer than two paths the usage text is printed and the program returns 1.
            if ( sSourceStream == null || sDestStream == null )
            {
                _EchoUsage();
                return ( 1 );
            }

            ///-----------------------------------------------------------------
            /// Move the stream
            ///
            for ( int nTryCount = 0; nTryCount <= 1; nTryCount++ )
            {
                // The loop runs at most twice. The second pass is reached only through the
                // continue below, after the user agrees to overwrite.
                try
                {
                    Core.MoveFileStream ( sSourceStream, sDestStream, bOverwrite );
                }
                catch ( ReadException er )
                {
                    Util.DefaultReadErrorHandler (
                        int.Parse ( er.Message ), sSourceStream );
                    return ( 1 );
                }
                catch ( WriteException ew )
                {
                    int n = int.Parse ( ew.Message );
                    switch ( n )
                    {
                        case 80:
                            ///-----------------------------------------------------
                            /// File exists
                            /// Give a chance for -y to be specified, incase the
                            /// confirmation is to be made by an automated program
                            ///
                            if ( nTryCount == 0 && !bOverwrite )
                            {
                                string s;
                                // The prompt repeats until the answer is y, Y, n or N, or input
                                // ends (ReadLine returns null). Any other answer asks again.
                                do
                                {
                                    Console.Write (
                                        "Overwrite '" + sDestStream + "'? [y/n] " );
                                    s = Console.ReadLine ();
                                    if ( "y" == s || "Y" == s )
                                    {
                                        bOverwrite = true;
                                        break;
                                    }
                                }
                                while ( ( s != null ) && ( "n" != s ) && ( "N" != s ) );
                                if ( bOverwrite )
                                {
                                    // This retries with bOverwrite true. On that pass nTryCount is
                                    // 1, so another code 80 skips the prompt and returns 1.
                                    continue;
                                }
                            }
                            // This is reached when -y was already given, the user declined or
                            // input ended. It leaves the switch and falls to return 1.
                            break;
                        default:
                            Util.DefaultWriteErrorHandler ( n, sDestStream );
                            break;
                    }
                    return ( 1 );
                }
                catch ( Exception e )
                {
                   Console.Error.WriteLine ( e.Message );
                   return ( 1 );
                }
                // After one successful move the loop ends so that the success message is printed.
                break;
            }
            Console.WriteLine ( "\tStream moved successfully." );
            return ( 0 );
        }

        /// Echo program usage about to stdout
        private static void _EchoUsage ()
        {
            Assembly assembly = Assembly.GetExecutingAssembly ();
            AssemblyName asmName = assembly.GetName ();
            string sName = asmName.Name;
            string sVersion =
                asmName.Version.Major.ToString () + "." +
                asmName.Version.Minor.ToString ();
            // The executable's file name is used so that the usage lines show the command as it is
            // invoked.
            string sFileName = Path.GetFileNameWithoutExtension ( assembly.Location );
            string sDescription = ( (AssemblyDescriptionAttribute)assembly.GetCustomAttributes (
                typeof ( AssemblyDescriptionAttribute ), false )[0] ).Description;
            string sCopyright = ( (AssemblyCopyrightAttribute)assembly.GetCustomAttributes (
                typeof ( AssemblyCopyrightAttribute ), false )[0] ).Copyright;

            Console.WriteLine ( "{0} {1} {2,55}", sName, sVersion, sCopyright );
            Console.WriteLine ( "{0}\n", sDescription );

            Console.WriteLine ( "Usage:" );
            Console.WriteLine ( "\t{0} [<options>] <source file:stream> <dest file:stream>", sFileName );
            Console.WriteLine ();
            Console.WriteLine ( "Options:" );
            Console.WriteLine ( "\t-y  automatically confirm overwrite" );
            Console.WriteLine ();
            Console.WriteLine ( "Notes:" );
            Console.WriteLine ( "\tto specify the default stream, leave the stream name blank, e.g.:" );
            Console.WriteLine ( "\t\t{0} data.txt:backup data.txt:", sFileName );
            Console.WriteLine ( "\tor:" );
            Console.WriteLine ( "\t\t{0} data.txt data.txt:backup", sFileName );
        }
    }
}
