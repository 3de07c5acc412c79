/*
 * Binds the cable driver's exports for the device classes in this namespace. Each export has a
 * private extern with a Native suffix and a public wrapper with the same parameters, which returns
 * the driver's code without checking it. Callers such as SensorCableTitan pass their connection's
 * PortHandle and the slave address, and hand the code to SensorCableException.ThrowIfError before
 * they use any out value. Results come back through out parameters, through arrays the caller
 * allocates and the driver fills, or through StringBuilder buffers the caller sizes.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;

namespace Melmevan.SHDLC.SensorCable
{
    /// <summary>
    /// P/Invoke declarations of the sensor cable driver (SensorCableDriver.dll), unpacked and loaded by SensorCableDevice.<br/>
    /// All functions return an error code (0 = OK, 0x560 = measurement not yet finished). addressType: 0 normal,
    /// 1 broadcast, 2 response of one device to the preceding broadcast (<see cref="SensorCableGenAdrType"/>).
    /// Each import sits behind a NoInlining wrapper, so the runtime binds it only at the first call,
    /// after the driver has been unpacked and loaded (Mono binds an import when its caller is compiled).
    /// </summary>
    internal static class SensorCableDllAdapter
    {
        /// <summary>
        /// Every DllImport below resolves its entry point through this one file name, so all of
        /// them bind against the same library.
        /// </summary>
        private const string DllName = "SensorCableDriver.dll";

        /// <summary>
        /// Reads the sensor type setting into one byte. SensorType uses the same byte type, with
        /// values 0 to 6.
        /// </summary>
        [DllImport(DllName, EntryPoint = "GetSensorType")]
        private static extern uint GetSensorTypeNative(uint portHandle, byte slaveAdr, out byte sensorType);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint GetSensorType(uint portHandle, byte slaveAdr, out byte sensorType)
        {
            return GetSensorTypeNative(portHandle, slaveAdr, out sensorType);
        }

        /// <summary>
        /// Writes the sensor type byte for one slave. Like most configuration calls it takes no
        /// addressType, unlike the measurement, buffer and totalizator calls further down.
        /// </summary>
        [DllImport(DllName, EntryPoint = "SetSensorType")]
        private static extern uint SetSensorTypeNative(uint portHandle, byte slaveAdr, byte sensorType);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint SetSensorType(uint portHandle, byte slaveAdr, byte sensorType)
        {
            return SetSensorTypeNative(portHandle, slaveAdr, sensorType);
        }

        /// <summary>
        /// Termination is read and written as one byte per slave. The getter and setter use the
        /// same width, so a value read back can be passed to SetTermination unchanged.
        /// </summary>
        [DllImport(DllName, EntryPoint = "GetTermination")]
        private static extern uint GetTerminationNative(uint portHandle, byte slaveAdr, out byte termination);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint GetTermination(uint portHandle, byte slaveAdr, out byte termination)
        {
            return GetTerminationNative(portHandle, slaveAdr, out termination);
        }

        [DllImport(DllName, EntryPoint = "SetTermination")]
        private static extern uint SetTerminationNative(uint portHandle, byte slaveAdr, byte termination);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint SetTermination(uint portHandle, byte slaveAdr, byte termination)
        {
            return SetTerminationNative(portHandle, slaveAdr, termination);
        }

        /// <summary>
        /// The supply setting travels as a byte, the underlying type of SensorVoltage, where 0 and
        /// 1 are the two predefined settings and the other names are aliases of 0.
        /// </summary>
        [DllImport(DllName, EntryPoint = "GetSensorVoltage")]
        private static extern uint GetSensorVoltageNative(uint portHandle, byte slaveAdr, out byte voltage);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint GetSensorVoltage(uint portHandle, byte slaveAdr, out byte voltage)
        {
            return GetSensorVoltageNative(portHandle, slaveAdr, out voltage);
        }

        [DllImport(DllName, EntryPoint = "SetSensorVoltage")]
        private static extern uint SetSensorVoltageNative(uint portHandle, byte slaveAdr, byte voltage);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint SetSensorVoltage(uint portHandle, byte slaveAdr, byte voltage)
        {
            return SetSensorVoltageNative(portHandle, slaveAdr, voltage);
        }

        /// <summary>
        /// Unlike the byte setting above, this returns a float through its out parameter.
        /// </summary>
        [DllImport(DllName, EntryPoint = "MeasureSensorVoltage")]
        private static extern uint MeasureSensorVoltageNative(uint portHandle, byte slaveAdr, out float voltage);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint MeasureSensorVoltage(uint portHandle, byte slaveAdr, out float voltage)
        {
            return MeasureSensorVoltageNative(portHandle, slaveAdr, out voltage);
        }

        /// <summary>
        /// The reply delay is unsigned 16-bit (0 to 65535), while the I2C delay below is signed
        /// 16-bit (-32768 to 32767). Each getter fills an out value and each setter takes the same
        /// type by value.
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

        [DllImport(DllName, EntryPoint = "GetI2cDelay")]
        private static extern uint GetI2cDelayNative(uint portHandle, byte slaveAdr, out short i2cDelay);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint GetI2cDelay(uint portHandle, byte slaveAdr, out short i2cDelay)
        {
            return GetI2cDelayNative(portHandle, slaveAdr, out i2cDelay);
        }

        [DllImport(DllName, EntryPoint = "SetI2cDelay")]
        private static extern uint SetI2cDelayNative(uint portHandle, byte slaveAdr, short i2cDelay);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint SetI2cDelay(uint portHandle, byte slaveAdr, short i2cDelay)
        {
            return SetI2cDelayNative(portHandle, slaveAdr, i2cDelay);
        }

        /// <summary>
        /// Fills one status byte. Read as SensorStatus flags, the value 3 combines SensorBusy (1)
        /// and ContinuousMeasurement (2), and 12 would mean both auto-measurement bits are set.
        /// </summary>
        [DllImport(DllName, EntryPoint = "GetSensorStatus")]
        private static extern uint GetSensorStatusNative(uint portHandle, byte slaveAdr, out byte status);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint GetSensorStatus(uint portHandle, byte slaveAdr, out byte status)
        {
            return GetSensorStatusNative(portHandle, slaveAdr, out status);
        }

        /// <summary>
        /// Resolution is a single byte. SensorCableSht's constructor defaults it to 14 and writes
        /// it through its Resolution property only when the current value differs.
        /// </summary>
        [DllImport(DllName, EntryPoint = "GetResolution")]
        private static extern uint GetResolutionNative(uint portHandle, byte slaveAdr, out byte resolution);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint GetResolution(uint portHandle, byte slaveAdr, out byte resolution)
        {
            return GetResolutionNative(portHandle, slaveAdr, out resolution);
        }

        [DllImport(DllName, EntryPoint = "SetResolution")]
        private static extern uint SetResolutionNative(uint portHandle, byte slaveAdr, byte resolution);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint SetResolution(uint portHandle, byte slaveAdr, byte resolution)
        {
            return SetResolutionNative(portHandle, slaveAdr, resolution);
        }

        /// <summary>
        /// The sensor address is a byte separate from slaveAdr, which selects the device the call
        /// goes to. Changing it does not change the slaveAdr that later calls must pass.
        /// </summary>
        [DllImport(DllName, EntryPoint = "GetSensorAddress")]
        private static extern uint GetSensorAddressNative(uint portHandle, byte slaveAdr, out byte sensorAddress);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint GetSensorAddress(uint portHandle, byte slaveAdr, out byte sensorAddress)
        {
            return GetSensorAddressNative(portHandle, slaveAdr, out sensorAddress);
        }

        [DllImport(DllName, EntryPoint = "SetSensorAddress")]
        private static extern uint SetSensorAddressNative(uint portHandle, byte slaveAdr, byte sensorAddress);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint SetSensorAddress(uint portHandle, byte slaveAdr, byte sensorAddress)
        {
            return SetSensorAddressNative(portHandle, slaveAdr, sensorAddress);
        }

        /// <summary>
        /// Declared as IntPtr because a string return type would make the marshaller free the
        /// returned buffer.
        /// </summary>
        [DllImport(DllName, EntryPoint = "TranslateErrorCode")]
        private static extern IntPtr TranslateErrorCodeNative(uint errorCode);

        /// <summary>Text of a driver error code; the driver returns a pointer to its own static text.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string TranslateErrorCode(uint errorCode)
        {
            // PtrToStringAnsi copies the bytes up to the first zero into a managed string, and a
            // zero pointer gives null. The native pointer is not released here.
            return Marshal.PtrToStringAnsi(TranslateErrorCodeNative(errorCode));
        }

        /// <summary>
        /// The caller allocates data, and no length is passed, so the array must be at least as
        /// large as the block the driver writes. [Out] marks it as filled by native code.
        /// </summary>
        [DllImport(DllName, EntryPoint = "ReadUserData")]
        private static extern uint ReadUserDataNative(uint portHandle, byte slaveAdr, byte blockNumber, [Out] byte[] data);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint ReadUserData(uint portHandle, byte slaveAdr, byte blockNumber, byte[] data)
        {
            return ReadUserDataNative(portHandle, slaveAdr, blockNumber, data);
        }

        /// <summary>
        /// Sends the caller's block as input. As with ReadUserData, the array length is not passed,
        /// so the block size is fixed by the driver, not by this signature.
        /// </summary>
        [DllImport(DllName, EntryPoint = "WriteUserData")]
        private static extern uint WriteUserDataNative(uint portHandle, byte slaveAdr, byte blockNumber, [In] byte[] data);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint WriteUserData(uint portHandle, byte slaveAdr, byte blockNumber, byte[] data)
        {
            return WriteUserDataNative(portHandle, slaveAdr, blockNumber, data);
        }

        /// <summary>
        /// The self-test outcome is a 16-bit result word that is separate from the call's return
        /// code, so callers must check both.
        /// </summary>
        [DllImport(DllName, EntryPoint = "DeviceSelftest")]
        private static extern uint DeviceSelftestNative(uint portHandle, byte slaveAdr, out ushort result);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint DeviceSelftest(uint portHandle, byte slaveAdr, out ushort result)
        {
            return DeviceSelftestNative(portHandle, slaveAdr, out result);
        }

        /// <summary>
        /// Takes addressType, so one call can address one device or a broadcast. The device classes
        /// call StartSingleMeasurement before they poll GetSingleTempAndHumi for a result.
        /// </summary>
        [DllImport(DllName, EntryPoint = "StartSingleMeasurement")]
        private static extern uint StartSingleMeasurementNative(uint portHandle, byte addressType, byte slaveAdr);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint StartSingleMeasurement(uint portHandle, byte addressType, byte slaveAdr)
        {
            return StartSingleMeasurementNative(portHandle, addressType, slaveAdr);
        }

        /// <summary>
        /// Soft reset and backdoor entry take only the port and slave address. They return nothing
        /// but the code, and the flow-sensor interface exposes both as void methods.
        /// </summary>
        [DllImport(DllName, EntryPoint = "SensorSoftReset")]
        private static extern uint SensorSoftResetNative(uint portHandle, byte slaveAdr);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint SensorSoftReset(uint portHandle, byte slaveAdr)
        {
            return SensorSoftResetNative(portHandle, slaveAdr);
        }

        [DllImport(DllName, EntryPoint = "EnterSensorBackdoor")]
        private static extern uint EnterSensorBackdoorNative(uint portHandle, byte slaveAdr);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint EnterSensorBackdoor(uint portHandle, byte slaveAdr)
        {
            return EnterSensorBackdoorNative(portHandle, slaveAdr);
        }

        /// <summary>
        /// GetAutoStart reports the stored command count and fills data. No length is passed, so
        /// the caller chooses the size. SetAutoStart takes the count plus an explicit byte length,
        /// so at most 255 bytes of command data can be described.
        /// </summary>
        [DllImport(DllName, EntryPoint = "GetAutoStart")]
        private static extern uint GetAutoStartNative(uint portHandle, byte slaveAdr, out byte nbrOfCommands, [Out] byte[] data);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint GetAutoStart(uint portHandle, byte slaveAdr, out byte nbrOfCommands, byte[] data)
        {
            return GetAutoStartNative(portHandle, slaveAdr, out nbrOfCommands, data);
        }

        [DllImport(DllName, EntryPoint = "SetAutoStart")]
        private static extern uint SetAutoStartNative(uint portHandle, byte slaveAdr, byte nbrOfCommands, [In] byte[] data, byte dataLength);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint SetAutoStart(uint portHandle, byte slaveAdr, byte nbrOfCommands, byte[] data, byte dataLength)
        {
            return SetAutoStartNative(portHandle, slaveAdr, nbrOfCommands, data, dataLength);
        }

        /// <summary>
        /// Fills addresses and reports how many were found through nbrOfAddresses. A 128-element
        /// array covers every 7-bit address. scanMode is a byte, the underlying type of
        /// I2cScanMode.
        /// </summary>
        [DllImport(DllName, EntryPoint = "ScanI2cAddress")]
        private static extern uint ScanI2cAddressNative(uint portHandle, byte slaveAdr, byte scanMode, [Out] byte[] addresses, out byte nbrOfAddresses);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint ScanI2cAddress(uint portHandle, byte slaveAdr, byte scanMode, byte[] addresses, out byte nbrOfAddresses)
        {
            return ScanI2cAddressNative(portHandle, slaveAdr, scanMode, addresses, out nbrOfAddresses);
        }

        /// <summary>
        /// Transfers nbrTxData bytes from txData and nbrRxData bytes into rxData for the given
        /// i2cAddress, with timeoutMs as a 16-bit value. Both counts are bytes, so each direction
        /// is limited to 255, and each array must be at least as long as its count.
        /// </summary>
        [DllImport(DllName, EntryPoint = "I2cTransceive")]
        private static extern uint I2cTransceiveNative(uint portHandle, byte slaveAdr, byte i2cAddress, byte nbrTxData, byte nbrRxData, ushort timeoutMs, [In] byte[] txData, [Out] byte[] rxData);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint I2cTransceive(uint portHandle, byte slaveAdr, byte i2cAddress, byte nbrTxData, byte nbrRxData, ushort timeoutMs, byte[] txData, byte[] rxData)
        {
            return I2cTransceiveNative(portHandle, slaveAdr, i2cAddress, nbrTxData, nbrRxData, timeoutMs, txData, rxData);
        }

        /// <summary>
        /// The StringBuilder is marshalled as an ANSI character buffer. unitSize tells the driver
        /// how much it may write and should not exceed the builder's capacity, which is why
        /// SensorPartName passes 256 for a builder of capacity 256.
        /// </summary>
        [DllImport(DllName, EntryPoint = "GetFlowUnitString")]
        private static extern uint GetFlowUnitStringNative(uint portHandle, byte slaveAdr, StringBuilder unit, uint unitSize);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint GetFlowUnitString(uint portHandle, byte slaveAdr, StringBuilder unit, uint unitSize)
        {
            return GetFlowUnitStringNative(portHandle, slaveAdr, unit, unitSize);
        }

        /// <summary>
        /// GetScaleFactor and GetFlowUnit each return one 16-bit word. GetScaleFactorAndUnit takes
        /// a command word and returns both values plus a crcResult in a single call.
        /// </summary>
        [DllImport(DllName, EntryPoint = "GetScaleFactor")]
        private static extern uint GetScaleFactorNative(uint portHandle, byte slaveAdr, out ushort scaleFactor);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint GetScaleFactor(uint portHandle, byte slaveAdr, out ushort scaleFactor)
        {
            return GetScaleFactorNative(portHandle, slaveAdr, out scaleFactor);
        }

        [DllImport(DllName, EntryPoint = "GetScaleFactorAndUnit")]
        private static extern uint GetScaleFactorAndUnitNative(uint portHandle, byte slaveAdr, ushort command, out ushort scaleFactor, out ushort flowUnit, out ushort crcResult);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint GetScaleFactorAndUnit(uint portHandle, byte slaveAdr, ushort command, out ushort scaleFactor, out ushort flowUnit, out ushort crcResult)
        {
            return GetScaleFactorAndUnitNative(portHandle, slaveAdr, command, out scaleFactor, out flowUnit, out crcResult);
        }

        [DllImport(DllName, EntryPoint = "GetFlowUnit")]
        private static extern uint GetFlowUnitNative(uint portHandle, byte slaveAdr, out ushort flowUnit);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint GetFlowUnit(uint portHandle, byte slaveAdr, out ushort flowUnit)
        {
            return GetFlowUnitNative(portHandle, slaveAdr, out flowUnit);
        }

        /// <summary>
        /// The measurement type byte shares its underlying type with MeasureType, where 0 is flow,
        /// 1 is temperature and 2 is voltage.
        /// </summary>
        [DllImport(DllName, EntryPoint = "GetMeasurementType")]
        private static extern uint GetMeasurementTypeNative(uint portHandle, byte slaveAdr, out byte measurementType);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint GetMeasurementType(uint portHandle, byte slaveAdr, out byte measurementType)
        {
            return GetMeasurementTypeNative(portHandle, slaveAdr, out measurementType);
        }

        [DllImport(DllName, EntryPoint = "SetMeasurementType")]
        private static extern uint SetMeasurementTypeNative(uint portHandle, byte slaveAdr, byte measurementType);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint SetMeasurementType(uint portHandle, byte slaveAdr, byte measurementType)
        {
            return SetMeasurementTypeNative(portHandle, slaveAdr, measurementType);
        }

        /// <summary>
        /// Linearization is a byte per slave. The getter and setter carry the same width.
        /// </summary>
        [DllImport(DllName, EntryPoint = "GetLinearization")]
        private static extern uint GetLinearizationNative(uint portHandle, byte slaveAdr, out byte linearization);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint GetLinearization(uint portHandle, byte slaveAdr, out byte linearization)
        {
            return GetLinearizationNative(portHandle, slaveAdr, out linearization);
        }

        [DllImport(DllName, EntryPoint = "SetLinearization")]
        private static extern uint SetLinearizationNative(uint portHandle, byte slaveAdr, byte linearization);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint SetLinearization(uint portHandle, byte slaveAdr, byte linearization)
        {
            return SetLinearizationNative(portHandle, slaveAdr, linearization);
        }

        /// <summary>
        /// The status getter addresses one slave only, while the setter below takes addressType and
        /// so can switch devices in a broadcast.
        /// </summary>
        [DllImport(DllName, EntryPoint = "GetTotalizatorStatus")]
        private static extern uint GetTotalizatorStatusNative(uint portHandle, byte slaveAdr, out byte enabled);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint GetTotalizatorStatus(uint portHandle, byte slaveAdr, out byte enabled)
        {
            return GetTotalizatorStatusNative(portHandle, slaveAdr, out enabled);
        }

        [DllImport(DllName, EntryPoint = "SetTotalizatorStatus")]
        private static extern uint SetTotalizatorStatusNative(uint portHandle, byte addressType, byte slaveAdr, byte enabled);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint SetTotalizatorStatus(uint portHandle, byte addressType, byte slaveAdr, byte enabled)
        {
            return SetTotalizatorStatusNative(portHandle, addressType, slaveAdr, enabled);
        }

        /// <summary>
        /// The totalizator value is a signed 64-bit integer. Reading it and resetting it both
        /// accept addressType.
        /// </summary>
        [DllImport(DllName, EntryPoint = "GetTotalizatorValue")]
        private static extern uint GetTotalizatorValueNative(uint portHandle, byte addressType, byte slaveAdr, out long value);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint GetTotalizatorValue(uint portHandle, byte addressType, byte slaveAdr, out long value)
        {
            return GetTotalizatorValueNative(portHandle, addressType, slaveAdr, out value);
        }

        [DllImport(DllName, EntryPoint = "ResetTotalizator")]
        private static extern uint ResetTotalizatorNative(uint portHandle, byte addressType, byte slaveAdr);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint ResetTotalizator(uint portHandle, byte addressType, byte slaveAdr)
        {
            return ResetTotalizatorNative(portHandle, addressType, slaveAdr);
        }

        /// <summary>
        /// The extended buffer size comes back as a 32-bit value, wider than the byte counts that
        /// the buffer reads below report per call.
        /// </summary>
        [DllImport(DllName, EntryPoint = "GetExtendedBufferSize")]
        private static extern uint GetExtendedBufferSizeNative(uint portHandle, byte addressType, byte slaveAdr, out uint size);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint GetExtendedBufferSize(uint portHandle, byte addressType, byte slaveAdr, out uint size)
        {
            return GetExtendedBufferSizeNative(portHandle, addressType, slaveAdr, out size);
        }

        /// <summary>
        /// Same buffer contract as GetFlowUnitString: itemNumberSize must not exceed the
        /// StringBuilder's capacity.
        /// </summary>
        [DllImport(DllName, EntryPoint = "GetSensorItemNumber")]
        private static extern uint GetSensorItemNumberNative(uint portHandle, byte slaveAdr, StringBuilder itemNumber, uint itemNumberSize);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint GetSensorItemNumber(uint portHandle, byte slaveAdr, StringBuilder itemNumber, uint itemNumberSize)
        {
            return GetSensorItemNumberNative(portHandle, slaveAdr, itemNumber, itemNumberSize);
        }

        /// <summary>
        /// The serial number is an unsigned 32-bit value, the same type as SensorSerialNumber on
        /// ISensorCableFlowSensor.
        /// </summary>
        [DllImport(DllName, EntryPoint = "GetSensorSerialNumber")]
        private static extern uint GetSensorSerialNumberNative(uint portHandle, byte slaveAdr, out uint serialNumber);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint GetSensorSerialNumber(uint portHandle, byte slaveAdr, out uint serialNumber)
        {
            return GetSensorSerialNumberNative(portHandle, slaveAdr, out serialNumber);
        }

        [DllImport(DllName, EntryPoint = "GetMeasurementDataType")]
        private static extern uint GetMeasurementDataTypeNative(uint portHandle, byte slaveAdr, out byte dataType);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint GetMeasurementDataType(uint portHandle, byte slaveAdr, out byte dataType)
        {
            return GetMeasurementDataTypeNative(portHandle, slaveAdr, out dataType);
        }

        /// <summary>
        /// Register numbers are single bytes, matching the byte-based TitanRegister and
        /// AtlasRegister enums, and register contents are 16-bit words.
        /// </summary>
        [DllImport(DllName, EntryPoint = "ReadSensorRegister")]
        private static extern uint ReadSensorRegisterNative(uint portHandle, byte slaveAdr, byte register, out ushort value);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint ReadSensorRegister(uint portHandle, byte slaveAdr, byte register, out ushort value)
        {
            return ReadSensorRegisterNative(portHandle, slaveAdr, register, out value);
        }

        [DllImport(DllName, EntryPoint = "WriteSensorRegister")]
        private static extern uint WriteSensorRegisterNative(uint portHandle, byte slaveAdr, byte register, ushort value);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint WriteSensorRegister(uint portHandle, byte slaveAdr, byte register, ushort value)
        {
            return WriteSensorRegisterNative(portHandle, slaveAdr, register, value);
        }

        /// <summary>
        /// Reads or writes one 16-bit word at a 16-bit word address. SensorCableTitan's ReadEeprom
        /// uses MemReadData16 instead for block reads on newer firmware.
        /// </summary>
        [DllImport(DllName, EntryPoint = "ReadSensorEeprom")]
        private static extern uint ReadSensorEepromNative(uint portHandle, byte slaveAdr, ushort eepromAddress, out ushort value);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint ReadSensorEeprom(uint portHandle, byte slaveAdr, ushort eepromAddress, out ushort value)
        {
            return ReadSensorEepromNative(portHandle, slaveAdr, eepromAddress, out value);
        }

        [DllImport(DllName, EntryPoint = "WriteSensorEeprom")]
        private static extern uint WriteSensorEepromNative(uint portHandle, byte slaveAdr, ushort eepromAddress, ushort value);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint WriteSensorEeprom(uint portHandle, byte slaveAdr, ushort eepromAddress, ushort value)
        {
            return WriteSensorEepromNative(portHandle, slaveAdr, eepromAddress, value);
        }

        /// <summary>
        /// intervalMs is unsigned 16-bit, so the longest interval it can carry is 65535 ms.
        /// SensorCableTitan's SetLutIndex restarts continuous measurement with 0.
        /// </summary>
        [DllImport(DllName, EntryPoint = "StartContinuousMeasurement")]
        private static extern uint StartContinuousMeasurementNative(uint portHandle, byte addressType, byte slaveAdr, ushort intervalMs);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint StartContinuousMeasurement(uint portHandle, byte addressType, byte slaveAdr, ushort intervalMs)
        {
            return StartContinuousMeasurementNative(portHandle, addressType, slaveAdr, intervalMs);
        }

        /// <summary>
        /// The continuous-measurement variants add, in turn, a resolution byte, a command word, a
        /// command plus parameterWord, or a command plus a parameter byte array whose length is
        /// passed separately as a byte (at most 255).
        /// </summary>
        [DllImport(DllName, EntryPoint = "StartContMeasurementWithResolution")]
        private static extern uint StartContMeasurementWithResolutionNative(uint portHandle, byte addressType, byte slaveAdr, ushort intervalMs, byte resolution);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint StartContMeasurementWithResolution(uint portHandle, byte addressType, byte slaveAdr, ushort intervalMs, byte resolution)
        {
            return StartContMeasurementWithResolutionNative(portHandle, addressType, slaveAdr, intervalMs, resolution);
        }

        [DllImport(DllName, EntryPoint = "StartContMeasurementWithCommand")]
        private static extern uint StartContMeasurementWithCommandNative(uint portHandle, byte addressType, byte slaveAdr, ushort intervalMs, ushort command);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint StartContMeasurementWithCommand(uint portHandle, byte addressType, byte slaveAdr, ushort intervalMs, ushort command)
        {
            return StartContMeasurementWithCommandNative(portHandle, addressType, slaveAdr, intervalMs, command);
        }

        [DllImport(DllName, EntryPoint = "StartContMeasurementWithCommandAdv")]
        private static extern uint StartContMeasurementWithCommandAdvNative(uint portHandle, byte addressType, byte slaveAdr, ushort intervalMs, ushort command, ushort parameterWord);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint StartContMeasurementWithCommandAdv(uint portHandle, byte addressType, byte slaveAdr, ushort intervalMs, ushort command, ushort parameterWord)
        {
            return StartContMeasurementWithCommandAdvNative(portHandle, addressType, slaveAdr, intervalMs, command, parameterWord);
        }

        [DllImport(DllName, EntryPoint = "StartContMeasurementWithParameter")]
        private static extern uint StartContMeasurementWithParameterNative(uint portHandle, byte addressType, byte slaveAdr, ushort intervalMs, ushort command, [In] byte[] parameter, byte parameterLength);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint StartContMeasurementWithParameter(uint portHandle, byte addressType, byte slaveAdr, ushort intervalMs, ushort command, byte[] parameter, byte parameterLength)
        {
            return StartContMeasurementWithParameterNative(portHandle, addressType, slaveAdr, intervalMs, command, parameter, parameterLength);
        }

        [DllImport(DllName, EntryPoint = "StartContMeasurementWithParameterAdv")]
        private static extern uint StartContMeasurementWithParameterAdvNative(uint portHandle, byte addressType, byte slaveAdr, ushort intervalMs, ushort command, [In] byte[] parameter, byte parameterLength, ushort parameterWord);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint StartContMeasurementWithParameterAdv(uint portHandle, byte addressType, byte slaveAdr, ushort intervalMs, ushort command, byte[] parameter, byte parameterLength, ushort parameterWord)
        {
            return StartContMeasurementWithParameterAdvNative(portHandle, addressType, slaveAdr, intervalMs, command, parameter, parameterLength, parameterWord);
        }

        /// <summary>
        /// Triggers the running continuous measurement. It accepts addressType, so it can reach
        /// several devices at once.
        /// </summary>
        [DllImport(DllName, EntryPoint = "TriggerContinuousMeasurement")]
        private static extern uint TriggerContinuousMeasurementNative(uint portHandle, byte addressType, byte slaveAdr);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint TriggerContinuousMeasurement(uint portHandle, byte addressType, byte slaveAdr)
        {
            return TriggerContinuousMeasurementNative(portHandle, addressType, slaveAdr);
        }

        /// <summary>
        /// Returns whether measurement is running as a byte, plus the current interval in ms. This
        /// call takes no addressType.
        /// </summary>
        [DllImport(DllName, EntryPoint = "GetContinuousMeasurementStatus")]
        private static extern uint GetContinuousMeasurementStatusNative(uint portHandle, byte slaveAdr, out byte running, out ushort intervalMs);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint GetContinuousMeasurementStatus(uint portHandle, byte slaveAdr, out byte running, out ushort intervalMs)
        {
            return GetContinuousMeasurementStatusNative(portHandle, slaveAdr, out running, out intervalMs);
        }

        /// <summary>
        /// Both stop calls accept addressType. The second also sends a command word, mirroring
        /// StartContMeasurementWithCommand.
        /// </summary>
        [DllImport(DllName, EntryPoint = "StopContinuousMeasurement")]
        private static extern uint StopContinuousMeasurementNative(uint portHandle, byte addressType, byte slaveAdr);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint StopContinuousMeasurement(uint portHandle, byte addressType, byte slaveAdr)
        {
            return StopContinuousMeasurementNative(portHandle, addressType, slaveAdr);
        }

        [DllImport(DllName, EntryPoint = "StopContinuousMeasurementWithCommand")]
        private static extern uint StopContinuousMeasurementWithCommandNative(uint portHandle, byte addressType, byte slaveAdr, ushort command);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint StopContinuousMeasurementWithCommand(uint portHandle, byte addressType, byte slaveAdr, ushort command)
        {
            return StopContinuousMeasurementWithCommandNative(portHandle, addressType, slaveAdr, command);
        }

        /// <summary>
        /// The four last-measurement wrappers differ only in entry point and in the declared out
        /// type. Picking signed or unsigned reinterprets the same 16 bits, so 0xFFFF reads as -1
        /// through short and as 65535 through ushort.
        /// </summary>
        [DllImport(DllName, EntryPoint = "GetLastMeasurementSigned")]
        private static extern uint GetLastMeasurementSignedNative(uint portHandle, byte addressType, byte slaveAdr, out short value);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint GetLastMeasurementSigned(uint portHandle, byte addressType, byte slaveAdr, out short value)
        {
            return GetLastMeasurementSignedNative(portHandle, addressType, slaveAdr, out value);
        }

        [DllImport(DllName, EntryPoint = "GetLastMeasurementUnsigned")]
        private static extern uint GetLastMeasurementUnsignedNative(uint portHandle, byte addressType, byte slaveAdr, out ushort value);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint GetLastMeasurementUnsigned(uint portHandle, byte addressType, byte slaveAdr, out ushort value)
        {
            return GetLastMeasurementUnsignedNative(portHandle, addressType, slaveAdr, out value);
        }

        [DllImport(DllName, EntryPoint = "GetLastMeasurementWithoutClearSigned")]
        private static extern uint GetLastMeasurementWithoutClearSignedNative(uint portHandle, byte addressType, byte slaveAdr, out short value);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint GetLastMeasurementWithoutClearSigned(uint portHandle, byte addressType, byte slaveAdr, out short value)
        {
            return GetLastMeasurementWithoutClearSignedNative(portHandle, addressType, slaveAdr, out value);
        }

        [DllImport(DllName, EntryPoint = "GetLastMeasurementWithoutClearUnsigned")]
        private static extern uint GetLastMeasurementWithoutClearUnsignedNative(uint portHandle, byte addressType, byte slaveAdr, out ushort value);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint GetLastMeasurementWithoutClearUnsigned(uint portHandle, byte addressType, byte slaveAdr, out ushort value)
        {
            return GetLastMeasurementWithoutClearUnsignedNative(portHandle, addressType, slaveAdr, out value);
        }

        /// <summary>
        /// The driver fills values, and no length is passed, so the caller sizes the array for
        /// every channel that option selects.
        /// </summary>
        [DllImport(DllName, EntryPoint = "GetLastMeasurementAllChannels")]
        private static extern uint GetLastMeasurementAllChannelsNative(uint portHandle, byte addressType, byte slaveAdr, byte option, [Out] short[] values);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint GetLastMeasurementAllChannels(uint portHandle, byte addressType, byte slaveAdr, byte option, short[] values)
        {
            return GetLastMeasurementAllChannelsNative(portHandle, addressType, slaveAdr, option, values);
        }

        /// <summary>
        /// The driver call takes no timeout. ISensorCableFlowSensor's GetSingleMeasurementUnsigned
        /// adds a millisecond timeout on top.
        /// </summary>
        [DllImport(DllName, EntryPoint = "GetSingleMeasurementSigned")]
        private static extern uint GetSingleMeasurementSignedNative(uint portHandle, byte slaveAdr, out short value);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint GetSingleMeasurementSigned(uint portHandle, byte slaveAdr, out short value)
        {
            return GetSingleMeasurementSignedNative(portHandle, slaveAdr, out value);
        }

        [DllImport(DllName, EntryPoint = "GetSingleMeasurementUnsigned")]
        private static extern uint GetSingleMeasurementUnsignedNative(uint portHandle, byte slaveAdr, out ushort value);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint GetSingleMeasurementUnsigned(uint portHandle, byte slaveAdr, out ushort value)
        {
            return GetSingleMeasurementUnsignedNative(portHandle, slaveAdr, out value);
        }

        /// <summary>
        /// Each buffer read fills the caller's array and reports the number of entries written as a
        /// byte. Only the first count elements are results, and at most 255 can be reported per
        /// call.
        /// </summary>
        [DllImport(DllName, EntryPoint = "GetMeasurementBufferSigned")]
        private static extern uint GetMeasurementBufferSignedNative(uint portHandle, byte addressType, byte slaveAdr, [Out] short[] buffer, out byte count);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint GetMeasurementBufferSigned(uint portHandle, byte addressType, byte slaveAdr, short[] buffer, out byte count)
        {
            return GetMeasurementBufferSignedNative(portHandle, addressType, slaveAdr, buffer, out count);
        }

        [DllImport(DllName, EntryPoint = "GetMeasurementBufferUnsigned")]
        private static extern uint GetMeasurementBufferUnsignedNative(uint portHandle, byte addressType, byte slaveAdr, [Out] ushort[] buffer, out byte count);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint GetMeasurementBufferUnsigned(uint portHandle, byte addressType, byte slaveAdr, ushort[] buffer, out byte count)
        {
            return GetMeasurementBufferUnsignedNative(portHandle, addressType, slaveAdr, buffer, out count);
        }

        [DllImport(DllName, EntryPoint = "GetExtendedBufferSigned")]
        private static extern uint GetExtendedBufferSignedNative(uint portHandle, byte addressType, byte slaveAdr, [Out] short[] buffer, out byte count);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint GetExtendedBufferSigned(uint portHandle, byte addressType, byte slaveAdr, short[] buffer, out byte count)
        {
            return GetExtendedBufferSignedNative(portHandle, addressType, slaveAdr, buffer, out count);
        }

        [DllImport(DllName, EntryPoint = "GetExtendedBufferUnsigned")]
        private static extern uint GetExtendedBufferUnsignedNative(uint portHandle, byte addressType, byte slaveAdr, [Out] ushort[] buffer, out byte count);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint GetExtendedBufferUnsigned(uint portHandle, byte addressType, byte slaveAdr, ushort[] buffer, out byte count)
        {
            return GetExtendedBufferUnsignedNative(portHandle, addressType, slaveAdr, buffer, out count);
        }

        /// <summary>
        /// The interlaced read also returns lostData, remainingData and the channel count, which
        /// the caller needs in order to split buffer into per-channel values.
        /// </summary>
        [DllImport(DllName, EntryPoint = "GetInterlacedBufferSigned")]
        private static extern uint GetInterlacedBufferSignedNative(uint portHandle, byte addressType, byte slaveAdr, [Out] short[] buffer, out byte count, out uint lostData, out ushort remainingData, out ushort channels);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint GetInterlacedBufferSigned(uint portHandle, byte addressType, byte slaveAdr, short[] buffer, out byte count, out uint lostData, out ushort remainingData, out ushort channels)
        {
            return GetInterlacedBufferSignedNative(portHandle, addressType, slaveAdr, buffer, out count, out lostData, out remainingData, out channels);
        }

        /// <summary>
        /// Clears the measurement buffer. It accepts addressType like the buffer reads.
        /// </summary>
        [DllImport(DllName, EntryPoint = "ClearBuffer")]
        private static extern uint ClearBufferNative(uint portHandle, byte addressType, byte slaveAdr);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint ClearBuffer(uint portHandle, byte addressType, byte slaveAdr)
        {
            return ClearBufferNative(portHandle, addressType, slaveAdr);
        }

        /// <summary>
        /// Returns two floats through out parameters. SensorCableSht treats the second as humidity
        /// and SensorCableYushan treats it as pressure, and both call it through WaitForMeasurement
        /// after StartSingleMeasurement.
        /// </summary>
        [DllImport(DllName, EntryPoint = "GetSingleTempAndHumi")]
        private static extern uint GetSingleTempAndHumiNative(uint portHandle, byte slaveAdr, out float temperature, out float humidity);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint GetSingleTempAndHumi(uint portHandle, byte slaveAdr, out float temperature, out float humidity)
        {
            return GetSingleTempAndHumiNative(portHandle, slaveAdr, out temperature, out humidity);
        }

        /// <summary>
        /// SensorCableTitan calls this with a 256-character builder and a size of 256.
        /// </summary>
        [DllImport(DllName, EntryPoint = "GetSensorPartName")]
        private static extern uint GetSensorPartNameNative(uint portHandle, byte slaveAdr, StringBuilder partName, uint partNameSize);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint GetSensorPartName(uint portHandle, byte slaveAdr, StringBuilder partName, uint partNameSize)
        {
            return GetSensorPartNameNative(portHandle, slaveAdr, partName, partNameSize);
        }

        /// <summary>
        /// Reads nbrOfWords 16-bit words from startAddress into data in one call, so data must hold
        /// at least nbrOfWords elements. SensorCableTitan passes memory type 2 and an array of
        /// exactly that length.
        /// </summary>
        [DllImport(DllName, EntryPoint = "MemReadData16")]
        private static extern uint MemReadData16Native(uint portHandle, byte slaveAdr, byte memoryType, ushort startAddress, ushort nbrOfWords, [Out] ushort[] data);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint MemReadData16(uint portHandle, byte slaveAdr, byte memoryType, ushort startAddress, ushort nbrOfWords, ushort[] data)
        {
            return MemReadData16Native(portHandle, slaveAdr, memoryType, startAddress, nbrOfWords, data);
        }

        /// <summary>
        /// Averaging is a byte. The offset is a 16-bit word, though SensorCableTitan's Offset reads
        /// it from EEPROM instead of calling GetOffset.
        /// </summary>
        [DllImport(DllName, EntryPoint = "GetAveraging")]
        private static extern uint GetAveragingNative(uint portHandle, byte slaveAdr, out byte averaging);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint GetAveraging(uint portHandle, byte slaveAdr, out byte averaging)
        {
            return GetAveragingNative(portHandle, slaveAdr, out averaging);
        }

        [DllImport(DllName, EntryPoint = "SetAveraging")]
        private static extern uint SetAveragingNative(uint portHandle, byte slaveAdr, byte averaging);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint SetAveraging(uint portHandle, byte slaveAdr, byte averaging)
        {
            return SetAveragingNative(portHandle, slaveAdr, averaging);
        }

        [DllImport(DllName, EntryPoint = "GetOffset")]
        private static extern uint GetOffsetNative(uint portHandle, byte slaveAdr, out ushort offset);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint GetOffset(uint portHandle, byte slaveAdr, out ushort offset)
        {
            return GetOffsetNative(portHandle, slaveAdr, out offset);
        }

        /// <summary>
        /// Backs SensorCableTitan.CalibField. Its value selects the 0x300-word EEPROM field that
        /// the Titan address calculations use.
        /// </summary>
        [DllImport(DllName, EntryPoint = "GetCalibField")]
        private static extern uint GetCalibFieldNative(uint portHandle, byte slaveAdr, out byte calibField);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint GetCalibField(uint portHandle, byte slaveAdr, out byte calibField)
        {
            return GetCalibFieldNative(portHandle, slaveAdr, out calibField);
        }

        [DllImport(DllName, EntryPoint = "SetCalibField")]
        private static extern uint SetCalibFieldNative(uint portHandle, byte slaveAdr, byte calibField);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint SetCalibField(uint portHandle, byte slaveAdr, byte calibField)
        {
            return SetCalibFieldNative(portHandle, slaveAdr, calibField);
        }

        /// <summary>
        /// Backs SensorCableTitan.FactorySettings, one byte read or written per property access.
        /// </summary>
        [DllImport(DllName, EntryPoint = "GetFactorySettings")]
        private static extern uint GetFactorySettingsNative(uint portHandle, byte slaveAdr, out byte factorySettings);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint GetFactorySettings(uint portHandle, byte slaveAdr, out byte factorySettings)
        {
            return GetFactorySettingsNative(portHandle, slaveAdr, out factorySettings);
        }

        [DllImport(DllName, EntryPoint = "SetFactorySettings")]
        private static extern uint SetFactorySettingsNative(uint portHandle, byte slaveAdr, byte factorySettings);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint SetFactorySettings(uint portHandle, byte slaveAdr, byte factorySettings)
        {
            return SetFactorySettingsNative(portHandle, slaveAdr, factorySettings);
        }

        /// <summary>
        /// Backs SensorCableTitan.HeaterModus, which casts the byte to and from HeaterMode.
        /// </summary>
        [DllImport(DllName, EntryPoint = "GetHeaterMode")]
        private static extern uint GetHeaterModeNative(uint portHandle, byte slaveAdr, out byte heaterMode);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint GetHeaterMode(uint portHandle, byte slaveAdr, out byte heaterMode)
        {
            return GetHeaterModeNative(portHandle, slaveAdr, out heaterMode);
        }

        [DllImport(DllName, EntryPoint = "SetHeaterMode")]
        private static extern uint SetHeaterModeNative(uint portHandle, byte slaveAdr, byte heaterMode);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint SetHeaterMode(uint portHandle, byte slaveAdr, byte heaterMode)
        {
            return SetHeaterModeNative(portHandle, slaveAdr, heaterMode);
        }

        /// <summary>
        /// Backs SensorCableTitan.MasterHoldDisabled, which maps any non-zero byte to true and
        /// writes only 1 or 0.
        /// </summary>
        [DllImport(DllName, EntryPoint = "GetBusMode")]
        private static extern uint GetBusModeNative(uint portHandle, byte slaveAdr, out byte busMode);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint GetBusMode(uint portHandle, byte slaveAdr, out byte busMode)
        {
            return GetBusModeNative(portHandle, slaveAdr, out busMode);
        }

        [DllImport(DllName, EntryPoint = "SetBusMode")]
        private static extern uint SetBusModeNative(uint portHandle, byte slaveAdr, byte busMode);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint SetBusMode(uint portHandle, byte slaveAdr, byte busMode)
        {
            return SetBusModeNative(portHandle, slaveAdr, busMode);
        }

        /// <summary>
        /// The full auto-detection start passes nine settings by value. The measurement duration is
        /// 32-bit, while the intervals and the confirmation period are 16-bit ms values.
        /// </summary>
        [DllImport(DllName, EntryPoint = "StartAutoDetectionMeasurement")]
        private static extern uint StartAutoDetectionMeasurementNative(uint portHandle, byte slaveAdr, ushort triggerLimit, uint measurementDurationMs, byte powerMode, ushort searchIntervalMs, byte searchResolution, ushort measurementIntervalMs, byte measurementResolution, ushort pulseConfirmationPeriodMs);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint StartAutoDetectionMeasurement(uint portHandle, byte slaveAdr, ushort triggerLimit, uint measurementDurationMs, byte powerMode, ushort searchIntervalMs, byte searchResolution, ushort measurementIntervalMs, byte measurementResolution, ushort pulseConfirmationPeriodMs)
        {
            return StartAutoDetectionMeasurementNative(portHandle, slaveAdr, triggerLimit, measurementDurationMs, powerMode, searchIntervalMs, searchResolution, measurementIntervalMs, measurementResolution, pulseConfirmationPeriodMs);
        }

        /// <summary>
        /// The standard variant sends only the trigger limit and duration, and leaves the other
        /// settings to the driver.
        /// </summary>
        [DllImport(DllName, EntryPoint = "StartStandardAutoDetectionMeasurement")]
        private static extern uint StartStandardAutoDetectionMeasurementNative(uint portHandle, byte slaveAdr, ushort triggerLimit, uint measurementDurationMs);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint StartStandardAutoDetectionMeasurement(uint portHandle, byte slaveAdr, ushort triggerLimit, uint measurementDurationMs)
        {
            return StartStandardAutoDetectionMeasurementNative(portHandle, slaveAdr, triggerLimit, measurementDurationMs);
        }

        /// <summary>
        /// The configuration is a 16-bit word array with no length argument. SensorCableTitan
        /// always passes 19 words in both directions.
        /// </summary>
        [DllImport(DllName, EntryPoint = "GetAdvancedMeasurementConfigurations")]
        private static extern uint GetAdvancedMeasurementConfigurationsNative(uint portHandle, byte slaveAdr, [Out] ushort[] configuration);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint GetAdvancedMeasurementConfigurations(uint portHandle, byte slaveAdr, ushort[] configuration)
        {
            return GetAdvancedMeasurementConfigurationsNative(portHandle, slaveAdr, configuration);
        }

        [DllImport(DllName, EntryPoint = "SetAdvancedMeasurementConfigurations")]
        private static extern uint SetAdvancedMeasurementConfigurationsNative(uint portHandle, byte slaveAdr, [In] ushort[] configuration);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint SetAdvancedMeasurementConfigurations(uint portHandle, byte slaveAdr, ushort[] configuration)
        {
            return SetAdvancedMeasurementConfigurationsNative(portHandle, slaveAdr, configuration);
        }
    }
}
