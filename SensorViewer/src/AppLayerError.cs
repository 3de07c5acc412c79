/*
 * Defines the application layer's internal error codes and turns each one into a fixed English
 * message for display or logging. Translate is a pure switch with no state.
 */
using System;

namespace SensorViewer
{
    public class AppLayerError
    {
        /// <summary>
        /// Enum für alle App-Layer internen Fehler.
        /// </summary>
        public enum Type {
            NoError,
            IowComError,
            MissingAck,
            CrcMismatch,
            PollTimeout,
            ShdlcComError
        };

        /// <summary>
        /// Funktion mit der sich die Fehlercodes des App-Layer in einen Beschreibungstext übersetzen lassen.
        /// </summary>
        /// <param name="aErrorCode">Fehlercode</param>
        /// <returns>Fehlerbeschreibung</returns>
        public static String Translate(AppLayerError.Type aErrorCode)
        {
            String errorDescription;
            // Each declared Type member has its own case. The default branch only runs for an
            // integer cast into Type outside those members, for example (AppLayerError.Type)9.
            // There ToString yields "9" and the message embeds that number.
            switch (aErrorCode)
            {
                case AppLayerError.Type.NoError:
                    errorDescription = "No error.";
                    break;
                case AppLayerError.Type.IowComError:
                    errorDescription = "Communication problem with the IoWarrior (USB stick).";
                    break;
                case AppLayerError.Type.MissingAck:
                    errorDescription = "Missing device acknowledge.";
                    break;
                case AppLayerError.Type.CrcMismatch:
                    errorDescription = "CRC error in incoming data.";
                    break;
                case AppLayerError.Type.PollTimeout:
                    errorDescription = "Timeout while polling for measure result.";
                    break;
                case AppLayerError.Type.ShdlcComError:
                    errorDescription = "SHDLC communication error.";
                    break;
                default:
                    errorDescription = "No error description for this error code (" + aErrorCode.ToString() + ") call Melmevan.";
                    break;
            }
            return errorDescription;
        }
    }
}
