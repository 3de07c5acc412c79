using System;

namespace Melmevan.SHDLC.GasmeterRefDesign
{
    /// <summary>
    /// Exception that is thrown when a Gasmeter device responds with an error or an invalid response is received, an IO error occurs, or the Gasmeter is used in an invalid way.
    /// </summary>
    public class GasmeterException : ShdlcException
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the GasmeterException class.
        /// </summary>
        public GasmeterException() { }

        /// <summary>
        /// Initializes a new instance of the GasmeterException class with a custom error message.
        /// </summary>
        /// <param name="aMessage">A message that describes the error.</param>
        public GasmeterException(string aMessage) : base(aMessage) { }

        /// <summary>
        /// The message always starts with the numeric code; code 0x7f replaces aMessage with a hint
        /// to query the device error state.
        /// </summary>
        internal GasmeterException(uint aErrorCode, string aMessage) : base("Error code " + aErrorCode + ": " + GasmeterCommands.TranslateErrorCode(aErrorCode, aMessage))

        {
            // The numeric code is kept separately so callers can inspect it without parsing the
            // message text.
            ErrorCode = aErrorCode;
        }
        internal static void ThrowIfError(uint aErrorCode)
        {
            // Zero means success; any other value throws with an empty message, so the text comes
            // only from the code translation.
            if (aErrorCode != 0u)
            {
                throw new GasmeterException(aErrorCode, "");
            }
        }
        #endregion
    }
}
