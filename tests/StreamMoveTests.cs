/*
 * Tests drive StreamMove.Main end to end, with console input, output and error swapped for
 * in-memory readers and writers, then check its exit code, its text and the stream contents left
 * behind. Each test starts in its own new temporary folder, so relative names such as "a.txt:s1"
 * are created and read there. The cases cover help, argument counts, moving a named stream, moving
 * a default stream, the overwrite prompt and the read and write error messages.
 */
using System;
using System.IO;
using Xunit;

namespace StreamSuite.StreamMove.Tests
{
    /// Runs StreamMove.Main as the program does, in a new folder under TMPDIR:
    /// an ntfs-3g mount with streams_interface=windows
    public class StreamMoveTests
    {
        public StreamMoveTests ()
        {
            // xUnit builds a new instance for every test, so each test gets a fresh empty folder;
            // the current directory is process-wide, and every relative path in the tests resolves
            // against it.
            Directory.SetCurrentDirectory ( Directory.CreateTempSubdirectory ().FullName );
        }

        /// Runs Main with the given answer on stdin; returns exit code, stdout and stderr
        private static ( int, string, string ) _Run ( string sInput, params string [] args )
        {
            StringWriter swOut = new StringWriter ();
            StringWriter swError = new StringWriter ();
            // The input string stands for the user's answer to the overwrite prompt, such as
            // "y\n".
            Console.SetIn ( new StringReader ( sInput ) );
            Console.SetOut ( swOut );
            Console.SetError ( swError );
            // The writers are read only after Main returns, so they hold everything it printed.
            return ( ( StreamMove.Main ( args ), swOut.ToString (), swError.ToString () ) );
        }

        [Fact]
        public void HelpPrintsUsageWithDescriptionAndCopyright ()
        {
            var ( nCode, sOut, _ ) = _Run ( "", "-h" );
            Assert.Equal ( 0, nCode );
            Assert.Contains ( "Copyright (C) StreamSuite", sOut );
            Assert.Contains ( "Moves file data streams", sOut );
        }

        [Fact]
        public void WrongNumberOfFilesReturnsOne ()
        {
            var ( nCode, sOut, _ ) = _Run ( "" );
            Assert.Equal ( 1, nCode );
            Assert.Contains ( "Usage:", sOut );

            ( nCode, _, string sError ) = _Run ( "", "a", "b", "c" );
            Assert.Equal ( 1, nCode );
            Assert.Contains ( "too many files", sError );
        }

        [Fact]
        public void NamedStreamMovesToAnotherFile ()
        {
            File.WriteAllText ( "a.txt:s1", "secret" );
            File.WriteAllText ( "b.txt", "b" );
            var ( nCode, sOut, _ ) = _Run ( "", "a.txt:s1", "b.txt:s2" );
            Assert.Equal ( 0, nCode );
            Assert.Contains ( "Stream moved successfully.", sOut );
            Assert.Equal ( "secret", File.ReadAllText ( "b.txt:s2" ) );
            Assert.Equal ( "b", File.ReadAllText ( "b.txt" ) );
            // The named source stream is deleted after the copy, so it no longer exists, while
            // b.txt keeps "b" in its default stream.
            Assert.False ( File.Exists ( "a.txt:s1" ) );
        }

        [Fact]
        public void DefaultStreamMovesIntoNamedStreamOfSameFile ()
        {
            File.WriteAllText ( "data.txt", "Hello" );
            File.WriteAllText ( "data.txt:other", "x" );
            Assert.Equal ( 0, _Run ( "", "data.txt", "data.txt:backup" ).Item1 );
            // A default stream cannot be deleted without deleting the file, so it is emptied
            // instead; the single entry from GetFiles shows that the streams did not become
            // separate files.
            Assert.Equal ( "", File.ReadAllText ( "data.txt" ) );
            Assert.Equal ( "Hello", File.ReadAllText ( "data.txt:backup" ) );
            Assert.Equal ( "x", File.ReadAllText ( "data.txt:other" ) );
            Assert.Single ( Directory.GetFiles ( "." ) );
        }

        [Fact]
        public void ExistingDestinationIsReplacedOnlyWhenConfirmed ()
        {
            File.WriteAllText ( "a.txt:s", "new" );
            File.WriteAllText ( "b.txt:s", "old value" );
            var ( nCode, sOut, _ ) = _Run ( "n\n", "a.txt:s", "b.txt:s" );
            Assert.Equal ( 1, nCode );
            Assert.Contains ( "Overwrite 'b.txt:s'? [y/n]", sOut );
            Assert.Equal ( "new", File.ReadAllText ( "a.txt:s" ) );
            // Answering "n" makes Main return 1 before anything is copied, so both streams are
            // unchanged.
            Assert.Equal ( "old value", File.ReadAllText ( "b.txt:s" ) );

            Assert.Equal ( 0, _Run ( "y\n", "a.txt:s", "b.txt:s" ).Item1 );
            // "old value" has 9 characters and "new" has 3; the destination is cut to its write
            // position after the copy, so no " value" tail is left behind.
            Assert.Equal ( "new", File.ReadAllText ( "b.txt:s" ) );

            File.WriteAllText ( "a.txt:s", "again" );
            ( nCode, sOut, _ ) = _Run ( "", "-y", "a.txt:s", "b.txt:s" );
            Assert.Equal ( 0, nCode );
            Assert.DoesNotContain ( "Overwrite", sOut );
            Assert.Equal ( "again", File.ReadAllText ( "b.txt:s" ) );
        }

        [Fact]
        public void ReadAndWriteErrorsNameTheFile ()
        {
            var ( nCode, _, sError ) = _Run ( "", "none.txt:s", "b.txt:s" );
            Assert.Equal ( 1, nCode );
            // The failed open gives error number 2, which is printed as "file or stream not found"
            // after the quoted name.
            Assert.Contains ( "'none.txt:s': file or stream not found", sError );

            File.WriteAllText ( "a.txt:s", "kept" );
            ( nCode, _, sError ) = _Run ( "", "a.txt:s", "none/b.txt:s" );
            Assert.Equal ( 1, nCode );
            Assert.Contains ( "'none/b.txt:s': folder not found", sError );
            // The source is emptied only after the copy succeeds, so a failed write leaves "kept"
            // in place.
            Assert.Equal ( "kept", File.ReadAllText ( "a.txt:s" ) );
        }
    }
}
