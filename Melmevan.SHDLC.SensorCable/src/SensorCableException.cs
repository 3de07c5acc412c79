namespace Melmevan.SHDLC.SensorCable {

    using System;

    /// <summary>
    /// Exception optionally carrying a Sensor Cable error code.
    /// </summary>
    public class SensorCableException : ShdlcException {

        /// <summary>
        /// Constructs a new instance of the SensorCableException class.
        /// </summary>
        public SensorCableException() { }

        /// <summary>
        /// Constructs a new instance of the SensorCableException class with a given error message.
        /// </summary>
        ///
        /// <param name="aMessage"> Message describing the exception. </param>
        public SensorCableException(string aMessage) : base(aMessage) { }

        /// <summary>
        /// Constructs a new instance of the SensorCableException class with a given error code.
        /// </summary>
        ///
        /// <param name="aErrorCode"> The error code. </param>
        internal SensorCableException(UInt32 aErrorCode)
          : base("Error code " + aErrorCode + ": " + SensorCableDllAdapter.TranslateErrorCode(aErrorCode)) {
            // Kept so callers can branch on the numeric code rather than parse the message.
            ErrorCode = aErrorCode;
        }

        /// <summary>
        /// Throws an exception if a given error code is set.
        /// </summary>
        ///
        /// <param name="aErrorCode"> The error code. </param>
        internal static void ThrowIfError(UInt32 aErrorCode) {
            // Zero means success; any other code throws with the code and its translated text in
            // the message.
            if (aErrorCode != 0) {
                throw new SensorCableException(aErrorCode);
            }
        }
    }
}
