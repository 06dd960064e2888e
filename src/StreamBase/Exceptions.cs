using System;

namespace StreamSuite.StreamBase
{
    /// Thrown when a source stream cannot be read; the Message holds the
    /// error number (2 not found, 3 folder not found, 5 access denied)
    public class ReadException : Exception
    {
        /// <summary>
        /// sError is the decimal error number as text and becomes the Message unchanged.
        /// </summary>
        public ReadException ( string sError ) : base ( sError )
        {
        }
    }

    /// Thrown when a destination stream cannot be written; the Message holds
    /// the error number (80 means the stream exists)
    public class WriteException : Exception
    {
        /// <summary>
        /// Same form as ReadException: the decimal error number is the Message.
        /// </summary>
        public WriteException ( string sError ) : base ( sError )
        {
        }
    }
}
