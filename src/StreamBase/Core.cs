using System;
using System.IO;

namespace StreamSuite.StreamBase
{
    public class Core
    {
        /// Copy every byte of the source stream into the destination stream,
        /// then delete the source stream, or empty it when it is the file's
        /// default stream. Each name is 'file:stream'; a blank or absent
        /// stream name is the default stream.
        public static void MoveFileStream ( string sSource, string sDest, bool bOverwrite )
        {
            // Split both names first; only the source's bNamed is kept, because a default source
            // stream is emptied rather than deleted.
            string sSourcePath = _StreamPath ( sSource, out bool bSourceNamed );
            string sDestPath = _StreamPath ( sDest, out _ );

            FileStream fsSource;
            try
            {
                // Opening the source before the destination check reports a missing source as a
                // read error first; ReadWrite is needed to empty it at the end.
                fsSource = new FileStream ( sSourcePath, FileMode.Open, FileAccess.ReadWrite );
            }
            catch ( Exception e ) when ( e is IOException || e is UnauthorizedAccessException )
            {
                throw new ReadException ( _ErrorNumber ( e ) );
            }
            using ( fsSource )
            {
                if ( !bOverwrite && File.Exists ( sDestPath ) )
                {
                    throw new WriteException ( "80" );
                }
                try
                {
                    using ( FileStream fsDest = new FileStream ( sDestPath, FileMode.OpenOrCreate, FileAccess.Write ) )
                    {
                        fsSource.CopyTo ( fsDest );
                        // OpenOrCreate keeps old bytes, so cut the destination at the copied
                        // length: "new" over "old value" would otherwise leave "new value".
                        fsDest.SetLength ( fsDest.Position );
                    }
                }
                catch ( Exception e ) when ( e is IOException || e is UnauthorizedAccessException )
                {
                    throw new WriteException ( _ErrorNumber ( e ) );
                }
                // Reached only after a full copy, so a failed write leaves the source intact.
                fsSource.SetLength ( 0 );
            }
            // The delete runs after the source handle is closed.
            if ( bSourceNamed )
            {
                File.Delete ( sSourcePath );
            }
        }

        /// Returns the name that opens the stream, without the colon of a
        /// blank stream name; bNamed tells whether a stream name is given.
        /// A drive letter's colon is no stream separator.
        private static string _StreamPath ( string sName, out bool bNamed )
        {
            // Stream colons are searched only after the last slash or a drive colon:
            // "C:\d\a.txt:s" starts at 5 and finds the colon at 10.
            int nStart = Math.Max (
                sName.LastIndexOfAny ( new char [] { '\\', '/' } ),
                ( sName.Length > 1 && sName [ 1 ] == ':' ) ? 1 : -1 ) + 1;
            int nColon = sName.IndexOf ( ':', nStart );
            // A trailing colon counts as unnamed: "a.txt:" opens "a.txt".
            bNamed = ( nColon >= 0 && nColon < sName.Length - 1 );
            return ( nColon >= 0 && !bNamed ? sName.Substring ( 0, nColon ) : sName );
        }

        /// The error number of a failed file call, the same on Windows and Linux
        private static string _ErrorNumber ( Exception e )
        {
            if ( e is FileNotFoundException )
            {
                return ( "2" );
            }
            if ( e is DirectoryNotFoundException )
            {
                return ( "3" );
            }
            if ( e is UnauthorizedAccessException )
            {
                return ( "5" );
            }
            // Any other error gives the low 16 bits of its HResult: 0x80070020 gives 32.
            return ( ( e.HResult & 0xFFFF ).ToString () );
        }
    }
}
