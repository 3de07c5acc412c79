/*
 * Each public method passes its arguments unchanged to a private extern import of the same driver
 * entry point and returns that import's uint result without checking it. The handle that OpenPort
 * writes to its out parameter is the first argument of every other import except
 * TranslateErrorCode. Callers therefore open a port first, pass its handle to the device and port
 * calls, and close it with ClosePort. No CallingConvention or CharSet is given, so every import
 * uses the platform defaults: stdcall on 32-bit Windows, with strings marshaled as ANSI.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;

namespace Melmevan.SHDLC
{
    /// <summary>
    /// P/Invoke declarations of the SHDLC driver (ShdlcDriver.dll), unpacked and loaded by ShdlcConnection.<br/>
    /// All functions return an error code (0 = OK).
    /// Each import sits behind a NoInlining wrapper, so the runtime binds it only at the first call,
    /// after the driver has been unpacked and loaded (Mono binds an import when its caller is compiled).
    /// </summary>
    internal static class ShdlcDriverDllAdapter
    {
        /// <summary>
        /// A bare file name, so the runtime finds the library through the platform's normal search
        /// when the first import is bound. All imports share this one constant, so they all bind to
        /// the same library.
        /// </summary>
        private const string DllName = "ShdlcDriver.dll";

        /// <summary>
        /// portConfig goes to the driver as a null-terminated ANSI copy. portHandle is an out
        /// value, so the caller does not need to initialise it.
        /// </summary>
        [DllImport(DllName, EntryPoint = "OpenPort")]
        private static extern uint OpenPortNative(byte portType, string portConfig, out uint portHandle);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint OpenPort(byte portType, string portConfig, out uint portHandle)
        {
            return OpenPortNative(portType, portConfig, out portHandle);
        }

        [DllImport(DllName, EntryPoint = "ClosePort")]
        private static extern uint ClosePortNative(uint portHandle);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint ClosePort(uint portHandle)
        {
            return ClosePortNative(portHandle);
        }

        /// <summary>
        /// The marshaler hands the driver a buffer the size of the StringBuilder's capacity.
        /// portConfigSize is the only limit the driver sees, so it should not be larger than that
        /// capacity.
        /// </summary>
        [DllImport(DllName, EntryPoint = "GetPortInformation")]
        private static extern uint GetPortInformationNative(uint portHandle, out byte portType, StringBuilder portConfig, uint portConfigSize);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint GetPortInformation(uint portHandle, out byte portType, StringBuilder portConfig, uint portConfigSize)
        {
            return GetPortInformationNative(portHandle, out portType, portConfig, portConfigSize);
        }

        /// <summary>
        /// LockPort and UnlockPort take only the handle. Their driver code is returned as is, so a
        /// failure goes unnoticed unless the caller checks the uint.
        /// </summary>
        [DllImport(DllName, EntryPoint = "LockPort")]
        private static extern uint LockPortNative(uint portHandle);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint LockPort(uint portHandle)
        {
            return LockPortNative(portHandle);
        }

        [DllImport(DllName, EntryPoint = "UnlockPort")]
        private static extern uint UnlockPortNative(uint portHandle);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint UnlockPort(uint portHandle)
        {
            return UnlockPortNative(portHandle);
        }

        /// <summary>
        /// The import returns IntPtr rather than string. With a string return type, the marshaler
        /// would try to free the native text after copying it.
        /// </summary>
        [DllImport(DllName, EntryPoint = "TranslateErrorCode")]
        private static extern IntPtr TranslateErrorCodeNative(uint errorCode);

        /// <summary>Text of a driver error code; the driver returns a pointer to its own static text.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string TranslateErrorCode(uint errorCode)
        {
            // PtrToStringAnsi copies the text up to its terminating zero into a managed string. A
            // zero pointer gives null, not an exception.
            return Marshal.PtrToStringAnsi(TranslateErrorCodeNative(errorCode));
        }

        /// <summary>
        /// txData is copied only toward the driver, and rxData only back. txDataLength and
        /// rxDataLength are single bytes, so one frame carries at most 255 data bytes each way. The
        /// caller must allocate rxData large enough before the call, and the received count comes
        /// back in rxDataLength.
        /// </summary>
        [DllImport(DllName, EntryPoint = "Transceive")]
        private static extern uint TransceiveNative(uint portHandle, byte slaveAdr, uint timeoutMs, byte command, [In] byte[] txData, byte txDataLength, out byte state, [Out] byte[] rxData, out byte rxDataLength);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint Transceive(uint portHandle, byte slaveAdr, uint timeoutMs, byte command, byte[] txData, byte txDataLength, out byte state, byte[] rxData, out byte rxDataLength)
        {
            return TransceiveNative(portHandle, slaveAdr, timeoutMs, command, txData, txDataLength, out state, rxData, out rxDataLength);
        }

        /// <summary>
        /// This call takes no slave address and has no reply parameters. Replies are fetched one
        /// slave at a time with GetBroadcastResponse, which also returns the command byte it
        /// received.
        /// </summary>
        [DllImport(DllName, EntryPoint = "TransmitBroadcast")]
        private static extern uint TransmitBroadcastNative(uint portHandle, byte command, [In] byte[] txData, byte txDataLength);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint TransmitBroadcast(uint portHandle, byte command, byte[] txData, byte txDataLength)
        {
            return TransmitBroadcastNative(portHandle, command, txData, txDataLength);
        }

        /// <summary>
        /// Unlike Transceive, command is an out value here, and rxData must again be allocated by
        /// the caller.
        /// </summary>
        [DllImport(DllName, EntryPoint = "GetBroadcastResponse")]
        private static extern uint GetBroadcastResponseNative(uint portHandle, byte slaveAdr, uint timeoutMs, out byte command, out byte state, [Out] byte[] rxData, out byte rxDataLength);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint GetBroadcastResponse(uint portHandle, byte slaveAdr, uint timeoutMs, out byte command, out byte state, byte[] rxData, out byte rxDataLength)
        {
            return GetBroadcastResponseNative(portHandle, slaveAdr, timeoutMs, out command, out state, rxData, out rxDataLength);
        }

        /// <summary>
        /// As with GetPortInformation, infoSize should not be larger than the capacity of the info
        /// builder.
        /// </summary>
        [DllImport(DllName, EntryPoint = "GetDeviceInfo")]
        private static extern uint GetDeviceInfoNative(uint portHandle, byte slaveAdr, uint timeoutMs, byte infoType, StringBuilder info, uint infoSize);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint GetDeviceInfo(uint portHandle, byte slaveAdr, uint timeoutMs, byte infoType, StringBuilder info, uint infoSize)
        {
            return GetDeviceInfoNative(portHandle, slaveAdr, timeoutMs, infoType, info, infoSize);
        }

        /// <summary>
        /// This setter takes no timeout, unlike GetDeviceInfo, and info is passed as an ANSI copy.
        /// </summary>
        [DllImport(DllName, EntryPoint = "SetDeviceInfo")]
        private static extern uint SetDeviceInfoNative(uint portHandle, byte slaveAdr, byte infoType, string info);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint SetDeviceInfo(uint portHandle, byte slaveAdr, byte infoType, string info)
        {
            return SetDeviceInfoNative(portHandle, slaveAdr, infoType, info);
        }

        [DllImport(DllName, EntryPoint = "GetProductSubType")]
        private static extern uint GetProductSubTypeNative(uint portHandle, byte slaveAdr, out byte productSubType);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint GetProductSubType(uint portHandle, byte slaveAdr, out byte productSubType)
        {
            return GetProductSubTypeNative(portHandle, slaveAdr, out productSubType);
        }

        /// <summary>
        /// All seven outputs are single bytes, filled in the order major, minor, debugState,
        /// hardware major and minor, then protocol major and minor.
        /// </summary>
        [DllImport(DllName, EntryPoint = "GetVersionNbr")]
        private static extern uint GetVersionNbrNative(uint portHandle, byte slaveAdr, out byte fwMajor, out byte fwMinor, out byte debugState, out byte hwMajor, out byte hwMinor, out byte shdlcMajor, out byte shdlcMinor);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint GetVersionNbr(uint portHandle, byte slaveAdr, out byte fwMajor, out byte fwMinor, out byte debugState, out byte hwMajor, out byte hwMinor, out byte shdlcMajor, out byte shdlcMinor)
        {
            return GetVersionNbrNative(portHandle, slaveAdr, out fwMajor, out fwMinor, out debugState, out hwMajor, out hwMinor, out shdlcMajor, out shdlcMinor);
        }

        [DllImport(DllName, EntryPoint = "GetSystemUpTime")]
        private static extern uint GetSystemUpTimeNative(uint portHandle, byte slaveAdr, out uint systemUpTime);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint GetSystemUpTime(uint portHandle, byte slaveAdr, out uint systemUpTime)
        {
            return GetSystemUpTimeNative(portHandle, slaveAdr, out systemUpTime);
        }

        /// <summary>
        /// The reply delay is 16 bits wide both when read and when written, so values run from 0 to
        /// 65535.
        /// </summary>
        [DllImport(DllName, EntryPoint = "GetReplyDelay")]
        private static extern uint GetReplyDelayNative(uint portHandle, byte slaveAdr, out ushort replyDelay);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint GetReplyDelay(uint portHandle, byte slaveAdr, out ushort replyDelay)
        {
            return GetReplyDelayNative(portHandle, slaveAdr, out replyDelay);
        }

        [DllImport(DllName, EntryPoint = "SetReplyDelay")]
        private static extern uint SetReplyDelayNative(uint portHandle, byte slaveAdr, ushort replyDelay);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint SetReplyDelay(uint portHandle, byte slaveAdr, ushort replyDelay)
        {
            return SetReplyDelayNative(portHandle, slaveAdr, replyDelay);
        }

        /// <summary>
        /// clearAfterRead is a byte rather than a bool, so exactly one byte reaches the driver. A
        /// bool would be marshaled as a 4-byte BOOL.
        /// </summary>
        [DllImport(DllName, EntryPoint = "GetDeviceErrorState")]
        private static extern uint GetDeviceErrorStateNative(uint portHandle, byte slaveAdr, byte clearAfterRead, out uint deviceErrorState, out byte lastError);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint GetDeviceErrorState(uint portHandle, byte slaveAdr, byte clearAfterRead, out uint deviceErrorState, out byte lastError)
        {
            return GetDeviceErrorStateNative(portHandle, slaveAdr, clearAfterRead, out deviceErrorState, out lastError);
        }

        [DllImport(DllName, EntryPoint = "DeviceReset")]
        private static extern uint DeviceResetNative(uint portHandle, byte slaveAdr);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint DeviceReset(uint portHandle, byte slaveAdr)
        {
            return DeviceResetNative(portHandle, slaveAdr);
        }

        [DllImport(DllName, EntryPoint = "FactoryReset")]
        private static extern uint FactoryResetNative(uint portHandle, byte slaveAdr);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint FactoryReset(uint portHandle, byte slaveAdr)
        {
            return FactoryResetNative(portHandle, slaveAdr);
        }

        /// <summary>
        /// The parameter order differs from the other device calls: addressType comes before
        /// slaveAdr, and the new address comes last.
        /// </summary>
        [DllImport(DllName, EntryPoint = "SetDeviceAddress")]
        private static extern uint SetDeviceAddressNative(uint portHandle, byte addressType, byte slaveAdr, byte newSlaveAdr);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint SetDeviceAddress(uint portHandle, byte addressType, byte slaveAdr, byte newSlaveAdr)
        {
            return SetDeviceAddressNative(portHandle, addressType, slaveAdr, newSlaveAdr);
        }

        [DllImport(DllName, EntryPoint = "GetDeviceAddress")]
        private static extern uint GetDeviceAddressNative(uint portHandle, byte slaveAdr, out byte deviceAddress);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint GetDeviceAddress(uint portHandle, byte slaveAdr, out byte deviceAddress)
        {
            return GetDeviceAddressNative(portHandle, slaveAdr, out deviceAddress);
        }

        [DllImport(DllName, EntryPoint = "GetBaudrate")]
        private static extern uint GetBaudrateNative(uint portHandle, byte slaveAdr, out uint baudrate);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint GetBaudrate(uint portHandle, byte slaveAdr, out uint baudrate)
        {
            return GetBaudrateNative(portHandle, slaveAdr, out baudrate);
        }

        /// <summary>
        /// updateDriver is passed as a plain byte for the same reason as clearAfterRead.
        /// </summary>
        [DllImport(DllName, EntryPoint = "SetBaudrate")]
        private static extern uint SetBaudrateNative(uint portHandle, byte addressType, byte slaveAdr, uint baudrate, byte updateDriver);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint SetBaudrate(uint portHandle, byte addressType, byte slaveAdr, uint baudrate, byte updateDriver)
        {
            return SetBaudrateNative(portHandle, addressType, slaveAdr, baudrate, updateDriver);
        }

        [DllImport(DllName, EntryPoint = "GetAccessLevel")]
        private static extern uint GetAccessLevelNative(uint portHandle, byte slaveAdr, out byte accessLevel);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint GetAccessLevel(uint portHandle, byte slaveAdr, out byte accessLevel)
        {
            return GetAccessLevelNative(portHandle, slaveAdr, out accessLevel);
        }

        [DllImport(DllName, EntryPoint = "GetAccessLevelAdv")]
        private static extern uint GetAccessLevelAdvNative(uint portHandle, byte slaveAdr, out byte accessLevel, out byte volatileInfo);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint GetAccessLevelAdv(uint portHandle, byte slaveAdr, out byte accessLevel, out byte volatileInfo)
        {
            return GetAccessLevelAdvNative(portHandle, slaveAdr, out accessLevel, out volatileInfo);
        }

        /// <summary>
        /// The password is a 64-bit value passed by value.
        /// </summary>
        [DllImport(DllName, EntryPoint = "SetAccessLevel")]
        private static extern uint SetAccessLevelNative(uint portHandle, byte slaveAdr, byte accessLevel, ulong password);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint SetAccessLevel(uint portHandle, byte slaveAdr, byte accessLevel, ulong password)
        {
            return SetAccessLevelNative(portHandle, slaveAdr, accessLevel, password);
        }

        /// <summary>
        /// The Adv variants add volatileInfo, which sits between accessLevel and password here and
        /// is a second out value in GetAccessLevelAdv.
        /// </summary>
        [DllImport(DllName, EntryPoint = "SetAccessLevelAdv")]
        private static extern uint SetAccessLevelAdvNative(uint portHandle, byte slaveAdr, byte accessLevel, byte volatileInfo, ulong password);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint SetAccessLevelAdv(uint portHandle, byte slaveAdr, byte accessLevel, byte volatileInfo, ulong password)
        {
            return SetAccessLevelAdvNative(portHandle, slaveAdr, accessLevel, volatileInfo, password);
        }

        /// <summary>
        /// The marshaler passes the delegate as a function pointer and keeps it alive only for the
        /// duration of this call. If the driver calls back after UpdateFirmware returns, the caller
        /// must keep its own reference to the delegate.
        /// </summary>
        [DllImport(DllName, EntryPoint = "UpdateFirmware")]
        private static extern uint UpdateFirmwareNative(uint portHandle, byte slaveAdr, string hexFilePath, uint microcontroller, FwUpdateCallback callback, byte emergency);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint UpdateFirmware(uint portHandle, byte slaveAdr, string hexFilePath, uint microcontroller, FwUpdateCallback callback, byte emergency)
        {
            return UpdateFirmwareNative(portHandle, slaveAdr, hexFilePath, microcontroller, callback, emergency);
        }
    }
}
