using System;

namespace Melmevan.SHDLC
{
    /// <summary>
    /// SHDLC exception
    /// </summary>
    public class ShdlcException : Exception
    {
        /// <summary>
        /// SHDLC error code
        /// </summary>
        public UInt32 ErrorCode { get; protected set; }

        /// <summary>
        /// Constructs a new SHDLC exception.
        /// </summary>
        public ShdlcException()
        {
        }

        /// <summary>
        /// Constructs a new SHDLC exception with the given message.
        /// </summary>
        /// <param name="aMessage">Exception message</param>
        public ShdlcException(string aMessage) : base(aMessage)
        {
        }

        /// <summary>
        /// Builds the message from the numeric code and the text TranslateErrorCode returns for it,
        /// so both show up in logs; the raw code is also kept in ErrorCode for callers that branch
        /// on it.
        /// </summary>
        internal ShdlcException(UInt32 aErrorCode) : base("Error code " + aErrorCode + ": " + ShdlcDriverDllAdapter.TranslateErrorCode(aErrorCode))
        {
            ErrorCode = aErrorCode;
        }

        internal static void ThrowIfError(UInt32 aErrorCode)
        {
            // Zero means success and returns without throwing; any other code, known or not,
            // becomes an exception.
            if (aErrorCode != 0)
            {
                throw new ShdlcException(aErrorCode);
            }
        }
    }
}
