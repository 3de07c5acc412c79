using System;

namespace Melmevan.SHDLC
{
    /// <summary>
    /// Firmware version
    /// </summary>
    public struct FirmwareVersion
    {
        /// <summary>
        /// Firmware major revision
        /// </summary>
        public UInt32 Major;

        /// <summary>
        /// Firmware minor revision
        /// </summary>
        public UInt32 Minor;

        /// <summary>
        /// Firmware debug state flag
        /// </summary>
        public bool DebugState;

        /// <summary>
        /// Constructs a new firmware version with the given major/minor/debugState;
        /// </summary>
        public FirmwareVersion(UInt32 aMajor, UInt32 aMinor, bool aDebugState = false)
        {
            // All three fields must be assigned because this is a struct constructor; DebugState
            // defaults to false when omitted.
            Major = aMajor;
            Minor = aMinor;
            DebugState = aDebugState;
        }

        /// <summary>
        /// Tests if this firmware version is newer than the passed firmware version (given by major/minor revisions).
        /// Note: this method ignores the debug state.
        /// </summary>
        /// <param name="aMajor">Firmware major revision to compare this version to</param>
        /// <param name="aMinor">Firmware minor revision to compare this version to</param>
        /// <returns>true if this firmware version is newer than the passed firmware version</returns>
        public bool IsNewerThan(UInt32 aMajor, UInt32 aMinor)
        {
            // Major decides first; minor matters only when majors match. Example: 2.0 is newer
            // than 1.99, and 1.10 is newer than 1.9 because minors compare as numbers, not text.
            return (Major > aMajor ||
                   (Major == aMajor && Minor > aMinor));
        }

        /// <summary>
        /// Tests if this firmware version is newer than the passed firmware version.
        /// Note: this method ignores the debug state.
        /// </summary>
        /// <param name="aOther">Other firmware version to compare this version to</param>
        /// <returns>true if this firmware version is newer than the passed firmware version</returns>
        public bool IsNewerThan(FirmwareVersion aOther)
        {
            // Delegates so both overloads share one rule; DebugState of either side never takes
            // part.
            return IsNewerThan(aOther.Major, aOther.Minor);
        }

        /// <summary>
        /// Tests if this firmware version is older than the passed firmware version (given by major/minor revisions).
        /// Note: this method ignores the debug state.
        /// </summary>
        /// <param name="aMajor">Firmware major revision to compare this version to</param>
        /// <param name="aMinor">Firmware minor revision to compare this version to</param>
        /// <returns>true if this firmware version is older than the passed firmware version</returns>
        public bool IsOlderThan(UInt32 aMajor, UInt32 aMinor)
        {
            // Mirror of IsNewerThan with the comparisons reversed. Example: 1.9 is older than
            // 1.10, and 1.5 is not older than 1.5.
            return (Major < aMajor ||
                   (Major == aMajor && Minor < aMinor));
        }

        /// <summary>
        /// Tests if this firmware version is older than the passed firmware version.
        /// Note: this method ignores the debug state.
        /// </summary>
        /// <param name="aOther">Other firmware version to compare this version to</param>
        /// <returns>true if this firmware version is older than the passed firmware version</returns>
        public bool IsOlderThan(FirmwareVersion aOther)
        {
            // Only Major and Minor of the other version are read.
            return IsOlderThan(aOther.Major, aOther.Minor);
        }

        /// <summary>
        /// Tests if this firmware version is equal to or newer than the passed firmware version (given by major/minor revisions).
        /// Note: this method ignores the debug state.
        /// </summary>
        /// <param name="aMajor">Firmware major revision to compare this version to</param>
        /// <param name="aMinor">Firmware minor revision to compare this version to</param>
        /// <returns>true if this firmware version is equal to or newer than the passed firmware version</returns>
        public bool IsEqualToOrNewerThan(UInt32 aMajor, UInt32 aMinor)
        {
            // Same as IsNewerThan except equal versions also pass, so 1.5 against 1.5 gives true.
            // For any pair this equals the negation of IsOlderThan.
            return (Major > aMajor ||
                   (Major == aMajor && Minor >= aMinor));
        }

        /// <summary>
        /// Tests if this firmware version is equal to or newer than the passed firmware version.
        /// Note: this method ignores the debug state.
        /// </summary>
        /// <param name="aOther">Other firmware version to compare this version to</param>
        /// <returns>true if this firmware version is equal to or newer than the passed firmware version</returns>
        public bool IsEqualToOrNewerThan(FirmwareVersion aOther)
        {
            // Compares only Major and Minor; a debug build and a release build of the same
            // revision count as equal here.
            return IsEqualToOrNewerThan(aOther.Major, aOther.Minor);
        }

        /// <summary>
        /// Tests if this firmware version is equal to or older than the passed firmware version (given by major/minor revisions).
        /// Note: this method ignores the debug state.
        /// </summary>
        /// <param name="aMajor">Firmware major revision to compare this version to</param>
        /// <param name="aMinor">Firmware minor revision to compare this version to</param>
        /// <returns>true if this firmware version is equal to or older than the passed firmware version</returns>
        public bool IsEqualToOrOlderThan(UInt32 aMajor, UInt32 aMinor)
        {
            // Equal versions pass, so for any pair the result is the negation of IsNewerThan.
            // Example: 1.5 against 1.6 gives true.
            return (Major < aMajor ||
                   (Major == aMajor && Minor <= aMinor));
        }

        /// <summary>
        /// Tests if this firmware version is equal to or older than the passed firmware version.
        /// Note: this method ignores the debug state.
        /// </summary>
        /// <param name="aOther">Other firmware version to compare this version to</param>
        /// <returns>true if this firmware version is equal to or older than the passed firmware version</returns>
        public bool IsEqualToOrOlderThan(FirmwareVersion aOther)
        {
            // Ignores DebugState on both sides like the other comparisons.
            return IsEqualToOrOlderThan(aOther.Major, aOther.Minor);
        }

        /// <summary>
        /// Tests if this firmware version is equal to the passed firmware version (given by major/minor revisions).
        /// Note: this method ignores the debug state.
        /// </summary>
        /// <param name="aMajor">Firmware major revision to compare this version to</param>
        /// <param name="aMinor">Firmware minor revision to compare this version to</param>
        /// <returns>true if this firmware version is equal to the passed firmware version</returns>
        public bool Equals(UInt32 aMajor, UInt32 aMinor)
        {
            // Compares only the two revision numbers; this overload takes raw numbers, so no
            // struct has to be built.
            return (Major == aMajor && Minor == aMinor);
        }

        /// <summary>
        /// Tests if this firmware version is equal to the passed firmware version.
        /// Note: this method ignores the debug state.
        /// </summary>
        /// <param name="aOther">Other firmware version to compare this version to</param>
        /// <returns>true if this firmware version is equal to the passed firmware version</returns>
        public bool Equals(FirmwareVersion aOther)
        {
            // This overload shares the Equals name with object.Equals but does not override it,
            // and GetHashCode is not changed; two versions differing only in DebugState are equal
            // here. Default struct equality, as in collections, also compares DebugState.
            return Equals(aOther.Major, aOther.Minor);
        }

        /// <summary>
        /// Returns a string representation of this firmware version.
        /// </summary>
        /// <returns>String representation</returns>
        override public string ToString()
        {
            // Prints the minor unpadded and without the debug state, so 1.5 shows as "v1.5" and a
            // debug build looks the same as a release build.
            return ("v" + Major + "." + Minor);
        }
    }
}
