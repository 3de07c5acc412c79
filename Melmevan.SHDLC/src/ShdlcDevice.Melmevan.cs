using System;
using System.Text;
using System.Reflection;
using System.Collections.Generic;

namespace Melmevan.SHDLC
{
    /// <summary>
    /// This wrapper class contains all default SHDLC device commands.
    /// </summary>
    public class ShdlcDevice
    {
        //##########################################################################################
        // Attributes
        //##########################################################################################

        protected ShdlcConnection _Connection;            // port handle
        protected byte _SlaveAddr;          // slave address of a SHDLC compatible device
        private FirmwareVersion? _CurrentFwVersion = null;      // current firmware version


        //##########################################################################################
        // Static
        //##########################################################################################

        public static bool BroadcastSetBaudrate(ShdlcConnection aConnection, int[] aDevicesToGetResponse, 
                                                out Dictionary<int, int> aDeviceResponse, int aBaudrate)
        {
            int sendResult;
            bool success = true;

            aDeviceResponse = new Dictionary<int, int>();

            // Set new baudrate for no response devices
            if (ShdlcDriverDllAdapter.SetBaudrate(aConnection.PortHandle, 1, 0, Convert.ToUInt32(aBaudrate), 1) != 0)
                return false;

            // Set new baudrate on port for devices which we want to get a response from
            foreach (var addr in aDevicesToGetResponse)
            {
                if (addr < 0 || addr > 254)
                    throw new Exception("ShdlcDevice.BroadcastSetBaudrate: one of the device addresses is out of range [0...254].");

                sendResult = Convert.ToInt32(
                    ShdlcDriverDllAdapter.SetBaudrate(aConnection.PortHandle, 2, Convert.ToByte(addr), 0, 0));

                if(sendResult != 0)
                    success = false;

                aDeviceResponse.Add(addr, sendResult);
            }

            return success;
        }


        //##########################################################################################
        // Properties
        //##########################################################################################

        /// <summary>
        /// Get the product type of the currently connected device.
        /// </summary>
        /// <exception cref="ShdlcException">If an error occurs while reading the product type, an exception is thrown.</exception>
        public ProductType ProductType
        {
            get
            {
                // get the data
                StringBuilder productType = new StringBuilder(256);
                ShdlcException.ThrowIfError(ShdlcDriverDllAdapter.GetDeviceInfo(_Connection.PortHandle, _SlaveAddr, 500, 0, productType, (uint)256));

                // convert the product type API string to a ProductType enum entry.
                ProductType ret;
                uint productTypeCode = UInt32.Parse(productType.ToString(), System.Globalization.NumberStyles.HexNumber);

                if(Enum.IsDefined(typeof(ProductType), productTypeCode))
                {
                    ret = (ProductType)productTypeCode;
                }
                else
                    throw new Exception("ShdlcDevice.ProductType: ProductType enum is missing an entry for the product type code of the connected device.");

                return ret;
            }
        }


        /// <summary>
        /// Get the product subtype of the currently connected device.
        /// </summary>
        /// <exception cref="ShdlcException">If an error occurs while reading the product sub type, an exception is thrown.</exception>
        public int ProductSubType
        {
            get
            {
                byte productSubType;
                ShdlcException.ThrowIfError(ShdlcDriverDllAdapter.GetProductSubType(_Connection.PortHandle, _SlaveAddr, out productSubType));

                return productSubType;
            }
        }


        /// <summary>
        /// Gets and sets (on INTERMEDIATE sensor level) the article code (product name) of the device.
        /// </summary>
        /// <exception cref="ShdlcException">If an error occurs while getting or setting the article code, an exception is thrown.</exception>
        public string ArticleCode
        {
            get
            {
                // get the data
                StringBuilder articleCode = new StringBuilder(256);
                ShdlcException.ThrowIfError(ShdlcDriverDllAdapter.GetDeviceInfo(
                    _Connection.PortHandle, _SlaveAddr, 500, 2, articleCode, (uint)256));

                return articleCode.ToString();
            }
            set
            {
                ShdlcException.ThrowIfError(ShdlcDriverDllAdapter.SetDeviceInfo(
                    _Connection.PortHandle, _SlaveAddr, 2, value));
            }
        }


        /// <summary>
        /// Gets and sets (on INTERMEDIATE sensor level) the product name of the device.
        /// </summary>
        /// <exception cref="ShdlcException">If an error occurs while getting or setting the product name, an exception is thrown.</exception>
        public string ProductName
        {
            get
            {
                // get the data
                StringBuilder productName = new StringBuilder(256);
                ShdlcException.ThrowIfError(ShdlcDriverDllAdapter.GetDeviceInfo(
                    _Connection.PortHandle, _SlaveAddr, 500, 1, productName, (uint)256));

                return productName.ToString();
            }
            set
            {
                ShdlcException.ThrowIfError(ShdlcDriverDllAdapter.SetDeviceInfo(
                    _Connection.PortHandle, _SlaveAddr, 1, value));
            }
        }


        /// <summary>
        /// Gets and sets (on INTERMEDIATE sensor level) the serial number of the device.
        /// </summary>
        /// <exception cref="ShdlcException">If an error occurs while getting or setting the serial number, an exception is thrown.</exception>
        public string SerialNumber
        {
            get
            {
                // get the data
                StringBuilder serialNumber = new StringBuilder(256);
                ShdlcException.ThrowIfError(ShdlcDriverDllAdapter.GetDeviceInfo(
                    _Connection.PortHandle, _SlaveAddr, 500, 3, serialNumber, (uint)256));

                return serialNumber.ToString();
            }
            set
            {
                ShdlcException.ThrowIfError(ShdlcDriverDllAdapter.SetDeviceInfo(
                    _Connection.PortHandle, _SlaveAddr, 3, value));
            }
        }


        /// <summary>
        /// Gets the version information of the device.<br/>
        /// </summary>
        /// <exception cref="ShdlcException">If an error occurs while reading the version number, an exception is thrown.</exception>
        public DeviceVersion Version
        {
            get
            {
                // clear FW version cache
                _CurrentFwVersion = null;

                // get the versions
                DeviceVersion devVersion;
                byte FwMajor, FwMinor, HwMajor, HwMinor, ShdlcMajor, ShdlcMinor, debugState;
                ShdlcException.ThrowIfError(ShdlcDriverDllAdapter.GetVersionNbr(_Connection.PortHandle, _SlaveAddr, out FwMajor, out FwMinor,
                                                              out debugState, out HwMajor, out HwMinor, out ShdlcMajor, out ShdlcMinor));

                devVersion.FwMajor = FwMajor;
                devVersion.FwMinor = FwMinor;
                devVersion.HwMajor = HwMajor;
                devVersion.HwMinor = HwMinor;
                devVersion.ShdlcMajor = ShdlcMajor;
                devVersion.ShdlcMinor = ShdlcMinor;

                if (debugState == 0)
                    devVersion.FwDebugState = false;
                else
                    devVersion.FwDebugState = true;

                // FirmwareVersion
                _CurrentFwVersion = new FirmwareVersion(FwMajor, FwMinor, debugState == 0 ? false : true);

                return devVersion;
            }
        }


        /// <summary>
        /// Gets the FW version of the device.<br/>
        /// Note: The FW version is getting read from the device only once<br/>
        /// if the <see cref="ShdlcDevice.Version"/> property hasn't been called yet
        /// or if the <see cref="Reset"/> command has been called in between.
        /// </summary>
        public FirmwareVersion FirmwareVersion
        {
            get
            {
                if (_CurrentFwVersion == null)
                {
                    byte FwMajor, FwMinor, HwMajor, HwMinor, ShdlcMajor, ShdlcMinor, debugState;
                    ShdlcException.ThrowIfError(ShdlcDriverDllAdapter.GetVersionNbr(_Connection.PortHandle,
                                                                  _SlaveAddr, out FwMajor, out FwMinor,
                                                                  out debugState, out HwMajor, out HwMinor,
                                                                  out ShdlcMajor, out ShdlcMinor));
                    
                    _CurrentFwVersion = new FirmwareVersion(FwMajor, FwMinor, debugState == 0 ? false : true);
                }

                return _CurrentFwVersion.Value;
            }
        }


        /// <summary>
        /// Gets the system up time.
        /// </summary>
        /// <exception cref="ShdlcException">If an error occurs while reading the system up time, an exception is thrown.</exception>
        public int SystemUpTime
        {
            get
            {
                // call dll function
                uint systemUpTime;
                ShdlcException.ThrowIfError(ShdlcDriverDllAdapter.GetSystemUpTime(_Connection.PortHandle, _SlaveAddr, out systemUpTime));

                return Convert.ToInt32(systemUpTime);
            }
        }


        /// <summary>
        /// Gets and sets the reply delay.
        /// (How much time the device should wait with it's response.)<br/>
        /// (The KBUS response flag behaviour).
        /// </summary>
        /// <exception cref="ShdlcException">If an error occurs while getting or setting the reply delay, an exception is thrown.</exception>
        public virtual ushort ReplyDelay
        {
            get
            {
                ushort delay;
                ShdlcException.ThrowIfError(ShdlcDriverDllAdapter.GetReplyDelay(_Connection.PortHandle, _SlaveAddr, out delay));
                return delay;
            }

            set
            {
                ShdlcException.ThrowIfError(ShdlcDriverDllAdapter.SetReplyDelay(_Connection.PortHandle, _SlaveAddr, value));
            }
        }


        //##########################################################################################
        // Constructors / Destructors
        //##########################################################################################

        /// <summary>
        /// Constructor of the ShdlcDevice class
        /// </summary>
        /// <param name="aConnection">the connection instance</param>
        /// <param name="aSlaveAddr">device address</param>
        public ShdlcDevice(ShdlcConnection aConnection, int aSlaveAddr)
        {
            if(aSlaveAddr < 0 || aSlaveAddr > 254)
                throw new Exception("ShdlcDevice.ShdlcDevice: the device address which should be set is out of range [0...254].");

            if(aConnection == null)
                throw new Exception("ShdlcDevice.ShdlcDevice: invalid connection (null reference).");


            _Connection = aConnection;
            _SlaveAddr = (byte)aSlaveAddr;
        }


        //##########################################################################################
        // Methods
        //##########################################################################################

        /// <summary>
        /// Translates an error code into the correspondending error message.
        /// </summary>
        /// <param name="aErrorCode">The error code which should be translated</param>
        /// <returns>the corresponding error message</returns>
        public virtual string TranslateErrorCode(uint aErrorCode)
        {
            return ShdlcDriverDllAdapter.TranslateErrorCode(aErrorCode);
        }


        /// <summary>
        /// Requests error status from device.
        /// </summary>
        /// <param name="aClearAfterRead">specifies if the request should also reset the error status</param>
        /// <param name="aLastError">last error code (STATUS_DEVICE_ERROR, STATUS_CMD_UNKNOWN, STATUS_NO_ERROR)</param>
        /// <returns>
        /// Bitcoded 32 bit wide status information.<br/>
        /// The info bits are device specific. Please see the device's data sheet for more details.
        /// </returns>
        /// <exception cref="ShdlcException">If an error occurs while getting the error status, an exception is thrown.</exception>
        public uint GetErrorState(bool aClearAfterRead, out byte aLastError)
        {
            uint deviceErrorState;
            byte lastError;
            byte clearAfterRead = (aClearAfterRead ? (byte)1 : (byte)0);
            ShdlcException.ThrowIfError(ShdlcDriverDllAdapter.GetDeviceErrorState(_Connection.PortHandle, _SlaveAddr, clearAfterRead, out deviceErrorState, out lastError));

            aLastError = lastError;
            return deviceErrorState; 
        }


        /// <summary>
        /// Resets the SHDLC compatible device.
        /// </summary>
        /// <exception cref="ShdlcException">If an error occurs while resetting the device, an exception is thrown.</exception>
        public void Reset()
        {
            _CurrentFwVersion = null;
            ShdlcException.ThrowIfError(ShdlcDriverDllAdapter.DeviceReset(_Connection.PortHandle, _SlaveAddr));
        }


        /// <summary>
        /// Sets the device address of the SHDLC device and/or the driver slave address<br/>
        /// (according to <paramref name="aAddressToSet"/>).<br/>
        /// </summary>
        /// <param name="aAddressToSet">
        /// The addresses which should be set to <paramref name="aSlaveAdr"/>
        /// </param>
        /// <param name="aSlaveAdr">
        /// New slave address (0 ... 254).
        /// </param>
        /// <exception cref="ShdlcException">If an error occurs while setting the device address, an exception is thrown.</exception>
        public void SetDeviceAddress(AddressType aAddressToSet, int aSlaveAdr)
        {
            if(aSlaveAdr < 0 || aSlaveAdr > 254)
                throw new Exception("ShdlcDevice.SetDeviceAddress: the device address which should be set is out of range [0...254].");

            switch(aAddressToSet)
            {
                case AddressType.Driver:
                    _SlaveAddr = (byte)aSlaveAdr;
                    break;
                case AddressType.Device:
                    ShdlcException.ThrowIfError(ShdlcDriverDllAdapter.SetDeviceAddress(_Connection.PortHandle, 0, _SlaveAddr, (byte)aSlaveAdr));
                    break;
                case AddressType.DriverAndDevice:
                    ShdlcException.ThrowIfError(ShdlcDriverDllAdapter.SetDeviceAddress(_Connection.PortHandle, 0, _SlaveAddr, (byte)aSlaveAdr));
                    _SlaveAddr = (byte)aSlaveAdr;
                    break;
                default:
                    throw new Exception("ShdlcDevice.SetDeviceAddress: unknown AddressType enum value.");
            }
        }


        /// <summary>
        /// Gets the device address of the SHDLC device or the driver slave address<br/>
        /// (according to <paramref name="aAddressToGet"/>).<br/>
        /// </summary>
        /// <param name="aAddressToGet">
        /// The addresses which should be read (device address or driver slave address)
        /// </param>
        /// <returns>Device address or driver slave address (according to <paramref name="aAddressToGet"/>).</returns>
        /// <exception cref="ShdlcException">If an error occurs while getting the device address, an exception is thrown.</exception>
        public int GetDeviceAddress(AddressType aAddressToGet)
        {
            switch (aAddressToGet)
            {
                case AddressType.Driver:
                    return _SlaveAddr;
                case AddressType.Device:
                    byte deviceAddress;
                    ShdlcException.ThrowIfError(ShdlcDriverDllAdapter.GetDeviceAddress(_Connection.PortHandle, _SlaveAddr, out deviceAddress));

                    return deviceAddress;
                case AddressType.DriverAndDevice:
                    throw new Exception("ShdlcDevice.GetDeviceAddress: can not read driver and device address (only enum values Driver and Device allowed).");
                default:
                    throw new Exception("ShdlcDevice.GetDeviceAddress: unknown AddressType enum value.");
            }
        }


        /// <summary>
        /// Resets all the sensor's settings to the factory default state (delivery state).
        /// </summary>
        /// <exception cref="ShdlcException">If an error occurs while performing the reset to defaults, an exception is thrown.</exception>
        public void FactoryReset()
        {
            ShdlcException.ThrowIfError(ShdlcDriverDllAdapter.FactoryReset(_Connection.PortHandle, _SlaveAddr));
        }


        /// <summary>
        /// Gets the baudrate of the device.
        /// </summary>
        /// <exception cref="ShdlcException">If an error occurs while getting the baud rate, an exception is thrown.</exception>
        public int GetBaudrate()
        {
            uint baudrate;
            ShdlcException.ThrowIfError(ShdlcDriverDllAdapter.GetBaudrate(_Connection.PortHandle, _SlaveAddr, out baudrate));
            return Convert.ToInt32(baudrate);
        }


        /// <summary>
        /// Sets the baudrate of the device.
        /// </summary>
        /// <param name="aBaudRate">Baudrate (supported by the device)</param>
        /// <param name="aUpdateDll">Should the baudrate in the dll be updated?</param>
        /// <exception cref="ShdlcException">If an error occurs while setting the baud rate, an exception is thrown.</exception>
        public void SetBaudrate(int aBaudRate, bool aUpdateDll)
        {
            byte updateDll = (aUpdateDll ? (byte)1 : (byte)0);
            ShdlcException.ThrowIfError(ShdlcDriverDllAdapter.SetBaudrate(_Connection.PortHandle, 0, _SlaveAddr, (uint)aBaudRate, updateDll));
        }


        /// <summary>
        /// Returns the access level.
        /// </summary>
        /// <returns>Access Level</returns>
        /// <exception cref="ShdlcException">If an error occurs while getting the access level, an exception is thrown.</exception>
        public int GetAccessLevel()
        {
            // call dll function
            byte accessLevel;
            ShdlcException.ThrowIfError(ShdlcDriverDllAdapter.GetAccessLevel(_Connection.PortHandle, _SlaveAddr, out accessLevel));

            return Convert.ToInt32(accessLevel);
        }


        /// <summary>
        /// Returns the access level.
        /// </summary>
        /// <param name="aVolatileInfo">
        /// Indicates that for some reasons the access-level is only valid as long as this sensor 
        /// is being powered and will expire upon power loss, even if a correct password has been entered before.
        /// </param>
        /// <returns>Access Level</returns>
        /// <exception cref="ShdlcException">If an error occurs while getting the access level, an exception is thrown.</exception>
        public int GetAccessLevel(out bool aVolatileInfo)
        {
            // call dll function
            byte accessLevel;
            byte volatileInfo;
            ShdlcException.ThrowIfError(ShdlcDriverDllAdapter.GetAccessLevelAdv(_Connection.PortHandle, _SlaveAddr, out accessLevel, out volatileInfo));

            aVolatileInfo = (volatileInfo != 0);

            return Convert.ToInt32(accessLevel);
        }


        /// <summary>
        /// Sets the access level of the device so that new parameter or settings can be applied. <br/>
        /// If a sensor is set to a level different than 0, settings commands may be rejected.
        /// </summary>
        /// <param name="aAccessLevel">Access level value: 0 / 1 / 2 / 3</param>
        /// <param name="aPassword">Password</param>
        /// <exception cref="ShdlcException">If an error occurs while setting the access level, an exception is thrown.</exception>
        public void SetAccessLevel(int aAccessLevel, ulong aPassword)
        {
            // call dll function
            ShdlcException.ThrowIfError(ShdlcDriverDllAdapter.SetAccessLevel(_Connection.PortHandle, _SlaveAddr, Convert.ToByte(aAccessLevel), aPassword));
        }


        /// <summary>
        /// Sets the access level of the device so that new parameter or settings can be applied. <br/>
        /// If a sensor is set to a level different than 0, settings commands may be rejected.
        /// </summary>
        /// <param name="aAccessLevel">Access level value: 0 / 1 / 2 / 3</param>
        /// <param name="aVolatileInfo">
        /// Indicates that for some reasons the access-level is only valid as long as this sensor 
        /// is being powered and will expire upon power loss, even if a correct password has been entered before.
        /// </param>
        /// <param name="aPassword">Password</param>
        /// <exception cref="ShdlcException">If an error occurs while setting the access level, an exception is thrown.</exception>
        public void SetAccessLevel(int aAccessLevel, bool aVolatileInfo, ulong aPassword)
        {
            // call dll function
            byte volatileInfo = (aVolatileInfo ? (byte)1 : (byte)0);
            ShdlcException.ThrowIfError(ShdlcDriverDllAdapter.SetAccessLevelAdv(_Connection.PortHandle, _SlaveAddr, Convert.ToByte(aAccessLevel), volatileInfo, aPassword));
        }


        /// <summary>
        /// Performs a firmware update by flashing a new firmware image into FLASH memory.
        /// </summary>
        /// <param name="aHexFilePath">Path to the .hex file.</param>
        /// <param name="aMicrocontroller">Type of the microcontroller</param>
        /// <param name="aCallback">Progress callback</param>
        public void UpdateFirmware(string aHexFilePath, Microcontroller aMicrocontroller, FwUpdateCallback aCallback)
        {
            _CurrentFwVersion = null;
            ShdlcException.ThrowIfError(ShdlcDriverDllAdapter.UpdateFirmware(_Connection.PortHandle, _SlaveAddr, aHexFilePath, 
                                                       Convert.ToUInt32(aMicrocontroller), aCallback, 0));
        }


        /// <summary>
        /// Performs a firmware update by flashing a new firmware image into FLASH memory.<br/>
        /// 
        /// Attention: the device must be in bootloader mode!
        /// </summary>
        /// <param name="aHexFilePath">Absolute path to the hex file; e.g. "C:\Workspace\image.hex"</param>
        /// <param name="aMicrocontroller">The kind of microcontroller</param>
        /// <param name="aCallback">Progress callback</param>
        /// <exception cref="ShdlcException">If an error occurs while performing the firmware update, an exception is thrown.</exception>
        public void UpdateFirmwareEmergency(string aHexFilePath, Microcontroller aMicrocontroller, FwUpdateCallback aCallback)
        {
            _CurrentFwVersion = null;
            ShdlcException.ThrowIfError(ShdlcDriverDllAdapter.UpdateFirmware(_Connection.PortHandle, _SlaveAddr, aHexFilePath, 
                                                       Convert.ToUInt32(aMicrocontroller), aCallback, 1));
        }


        /// <summary>
        /// Checks if the current firmware version on the device (e.g. 1.4-dbg (->1.4)) 
        /// is newer than the given firmware version (e.g. "1.1").
        /// </summary>
        /// <param name="aMajor">Major firmware version to check e.g. 1 (for version "1.1")</param>
        /// <param name="aMinor">Minor firmware version to check e.g. 1 (for version "1.1")</param>
        /// <returns>
        ///  <code>true</code>: Firmware version on the device is newer.<br/>
        /// <code>false</code>: Firmware version is older than the version specified in the parameters.
        /// </returns>
        public bool IsFirmwareOnDeviceNewerThan(int aMajor, int aMinor)
        {
            if (aMajor < 0 || aMinor < 0)
                throw new Exception("Fatal error: Invalid parameters passed to ShdlcDevice::IsFirmwareOnDeviceNewerThan().");

            return FirmwareVersion.IsNewerThan((uint)aMajor, (uint)aMinor);
        }


        private ShdlcDevice()
        { }
    }
}
