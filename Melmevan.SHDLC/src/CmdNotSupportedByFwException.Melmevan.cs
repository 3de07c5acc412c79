using System;

namespace Melmevan.SHDLC
{
	/// <summary>
	/// Exception which is thrown when a SHDLC command is not supported by the current firmware (version).<br/>
	/// e.g thrown when commands of SFM33xx v2.0 (HW >= 2.2) which are unsupported by FW version 1.4 are used.
	/// </summary>
	public class CmdNotSupportedByFwException : Exception 
	{

		//##########################################################################################
		// Properties
		//##########################################################################################

		/// <summary>
		/// The current firmware version on the device.
		/// </summary>
        public FirmwareVersion DeviceFwVersion { get; protected set; }
		
		/// <summary>
		/// The requested min. required FW version for the used command.<br/>
		/// (null: not set)	
		/// </summary>
        public FirmwareVersion? MinRequiredFwVersion { get; protected set; }
	
		/// <summary>
		/// The requested max. allowed FW version for the used command.<br/>
		/// (null: not set)	
		/// </summary>
        public FirmwareVersion? MaxAllowedFwVersion { get; protected set; }


		//##########################################################################################
		// Methods
		//##########################################################################################

		/// <summary>
		/// Exception which is thrown when a SHDLC command is not supported by the current firmware (version).
		/// </summary>
		/// <param name="aDeviceFwVersion">
		/// The current firmware version on the device.
		/// </param>
		/// <param name="aMinFwVersion">
		/// The requested min. required FW version for the used command.<br/>
		/// (for commands which aren't supported by older FW than X)<br/>
		/// (null: not set)
		/// </param>
		/// <param name="aMaxFwVersion">
		/// The requested max. allowed FW version for the used command.<br/>
		/// (for commands which aren't supported by newer FW than X)<br/>
		/// (null: not set)
		/// </param>
        public CmdNotSupportedByFwException(FirmwareVersion aDeviceFwVersion,
                                            FirmwareVersion? aMinFwVersion,
                                            FirmwareVersion? aMaxFwVersion)
			: base(CreateExceptionMessage(aDeviceFwVersion, aMinFwVersion, aMaxFwVersion))
		{
			DeviceFwVersion = aDeviceFwVersion;
			MinRequiredFwVersion = aMinFwVersion;
			MaxAllowedFwVersion = aMaxFwVersion;
		}


		/// <summary>
		/// Creates a string containing a detailed exception message.
		/// </summary>
		/// <param name="aDeviceFwVersion">FW version on the device</param>
		/// <param name="aMinFwVersion">(null: not set)</param>
		/// <param name="aMaxFwVersion">(null: not set)</param>
		/// <returns>
		/// Exception message containing a detailed exception message.
		/// </returns>
        private static string CreateExceptionMessage(FirmwareVersion aDeviceFwVersion,
                                                     FirmwareVersion? aMinFwVersion,
                                                     FirmwareVersion? aMaxFwVersion)
        {
            string msg;

            if ((aMinFwVersion != null) && (aMaxFwVersion == null))
            {
                msg = "The requested command is supported only with firmware versions >= " + aMinFwVersion;
            }
            else if ((aMinFwVersion == null) && (aMaxFwVersion != null))
            {
                msg = "The requested command is supported only with firmware versions <= " + aMaxFwVersion;
            }
            else if ((aMinFwVersion != null) && (aMaxFwVersion != null))
            {
                msg = "The requested command is supported only with firmware versions between " + aMinFwVersion + " and " + aMaxFwVersion;
            }
            else
                throw new Exception("Fatal error: Invalid parameters passed to CmdNotSupportedByFwException.CreateExceptionMessage().");

            return msg + " (firmware version on the device: " + aDeviceFwVersion + ").";
        }


		/// <summary>
		/// Checks if a specific FW version is in the defined range (min and max FW versions) and throws 
		/// a <see cref="CmdNotSupportedByFwException"/> exception if not.
		/// </summary>
		/// <param name="aDeviceFwVersion">FW version on the device</param>
		/// <param name="aMinFwVersion">min supported FW version (null: not set) </param>
		/// <param name="aMaxFwVersion">max suported FW version (null: not set) </param>
		/// <exception cref="CmdNotSupportedByFwException">FW version of the device is out of the defined range.</exception>
        public static void ThrowIfFwVersionOutOfRange(FirmwareVersion aDeviceFwVersion,
                                                      FirmwareVersion? aMinFwVersion,
                                                      FirmwareVersion? aMaxFwVersion)
        {
            bool invalidInput = false;

            // check input parameters
            if ((aMinFwVersion == null) && (aMaxFwVersion == null))
                invalidInput = true;
            if ((aMinFwVersion != null) && (aMaxFwVersion != null))
            {
                if (aMinFwVersion.Value.IsNewerThan(aMaxFwVersion.Value))
                    invalidInput = true;
            }

            if (invalidInput)
                throw new Exception("Fatal error: Invalid parameters passed to CmdNotSupportedByFwException.ThrowIfFwVersionOutOfRange().");

            // check if FW version on the device is newer than the defined minFwVersion
            // or if FW version on the device is older than the defined maxFwVersion
            if (aMinFwVersion != null)
            {
                if (aDeviceFwVersion.IsOlderThan(aMinFwVersion.Value))
                    throw new CmdNotSupportedByFwException(aDeviceFwVersion, aMinFwVersion, aMaxFwVersion);
            }
            if (aMaxFwVersion != null)
            {
                if (aDeviceFwVersion.IsNewerThan(aMaxFwVersion.Value))
                    throw new CmdNotSupportedByFwException(aDeviceFwVersion, aMinFwVersion, aMaxFwVersion);
            }
        }


		/// <summary>
		/// Checks if a specific FW version is in the defined range (min and max FW versions) and throws 
		/// a <see cref="CmdNotSupportedByFwException"/> exception if not.
		/// </summary>
		/// <param name="aDeviceFwVersion">FW version on the device</param>
		/// <exception cref="CmdNotSupportedByFwException">FW version of the device is out of the defined range.</exception>
        public static void ThrowIfFwVersionOutOfRange(FirmwareVersion aDeviceFwVersion,
                                                      uint aMinMajor, uint aMinMinor,
                                                      uint aMaxMajor, uint aMaxMinor)
        {
            ThrowIfFwVersionOutOfRange(
                aDeviceFwVersion,
                new FirmwareVersion(aMinMajor, aMinMinor, false),
                new FirmwareVersion(aMaxMajor, aMaxMinor, false));
        }


		/// <summary>
		/// Checks if a specific FW version is in the defined range (min FW versions) and throws 
		/// a <see cref="CmdNotSupportedByFwException"/> exception if not.
		/// </summary>
		/// <param name="aDeviceFwVersion">FW version on the device</param>
		/// <param name="aMinMajor">min supported major FW version</param>
		/// <param name="aMinMinor">min supported minor FW version</param>
		/// <exception cref="CmdNotSupportedByFwException">FW version of the device is out of the defined range.</exception>
        public static void ThrowIfFwVersionOlderThan(FirmwareVersion aDeviceFwVersion, uint aMinMajor, uint aMinMinor)
        {
            ThrowIfFwVersionOutOfRange( aDeviceFwVersion,
                                        new FirmwareVersion(aMinMajor, aMinMinor, false),
                                        null);
        }


		/// <summary>
		/// Checks if a specific FW version is in the defined range (max FW versions) and throws 
		/// a <see cref="CmdNotSupportedByFwException"/> exception if not.
		/// </summary>
		/// <param name="aDeviceFwVersion">FW version on the device</param>
		/// <param name="aMaxMajor">max supported major FW version</param>
		/// <param name="aMaxMinor">max supported minor FW version</param>
		/// <exception cref="CmdNotSupportedByFwException">FW version of the device is out of the defined range.</exception>
        public static void ThrowIfFwVersionNewerThan(FirmwareVersion aDeviceFwVersion, uint aMaxMajor, uint aMaxMinor)
        {
            ThrowIfFwVersionOutOfRange( aDeviceFwVersion,
                                        null,
                                        new FirmwareVersion(aMaxMajor, aMaxMinor, false));
        }
	}
}
