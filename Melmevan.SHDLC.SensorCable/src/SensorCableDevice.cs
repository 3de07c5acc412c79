/*
 * Controls one device on a Sensor Cable by forwarding each operation to the native driver through
 * SensorCableDllAdapter, with the slave address and port handle of the connection. Most calls pass
 * the driver's return code to SensorCableException.ThrowIfError, so a nonzero code becomes an
 * exception. Before the first driver call, UnpackDlls extracts the driver DLL that matches the
 * process bitness next to the calling assembly and loads it; a static flag makes this happen once
 * per process. Properties cache nothing and query the device on every access. WaitForMeasurement
 * lets derived classes poll a measurement until the sensor stops reporting busy.
 */
using Melmevan.FileIO;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;

namespace Melmevan.SHDLC.SensorCable
{
  /// <summary>
  /// Class for control of a device on the Sensor Cable.
  /// </summary>
  public class SensorCableDevice : ShdlcDevice
  {
    #region Private members

    /// <summary>
    /// Shared by every instance and by the static methods, so the driver is extracted and loaded
    /// once per process.
    /// </summary>
    private static bool _DllUnpacked = false;

    #endregion

    #region Functions

    public static SensorType GetSensorType(ShdlcConnection aConnection, int aSlaveAddr)
    {
      // Static callers may run before any instance exists, so the driver must be loaded here as
      // well.
      UnpackDlls();
      byte sensorType;
      SensorCableException.ThrowIfError(SensorCableDllAdapter.GetSensorType(aConnection.PortHandle, (byte)aSlaveAddr, out sensorType));
      return (SensorType)sensorType;
    }

    /// <summary>
    /// Broadcast start single measurement command and returns for each requested device if they have the response of get sensor status.
    /// </summary>    
    /// <param name="aDevicesToGetResponse">Only specified devices go to the dictionary /aDeviceResponse</param>
    /// <param name="aDeviceResponse">Dictionary with addr and the response of the measurement</param>
    /// <returns>true if all devices have a positive response</returns>
    public static bool StartSingleMeasurementBroadcast(ShdlcConnection aConnection, int[] aDevicesToGetResponse, out Dictionary<int, int> aDeviceResponse)
    {
      bool responseForAllDevices = true;
      aDeviceResponse = new Dictionary<int, int>();
      
      // The first call passes 1 with address 0 to the driver. If it fails, the method returns
      // false at once and leaves the dictionary empty.
      uint err = SensorCableDllAdapter.StartSingleMeasurement(aConnection.PortHandle, 1, (byte)0);
      if (err != 0)
        return false;

      foreach (int deviceaddr in aDevicesToGetResponse)
      {
        // This check runs after the broadcast has already been sent, and an out-of-range address
        // throws with the dictionary partly filled.
        if (deviceaddr < 0 || deviceaddr > 254)
          throw new Exception("ShdlcDevice.StartSingleMeasurementBroadcast: one of the device addresses is out of range [0...254].");                

        // Each listed device is queried with mode 2 and its own address. A failure is recorded and
        // clears the overall result, but the loop still continues with the remaining devices.
        int errcode = Convert.ToInt32(SensorCableDllAdapter.StartSingleMeasurement(aConnection.PortHandle, 2, Convert.ToByte(deviceaddr)));
        if (errcode != 0)
          responseForAllDevices = false;
        // Dictionary.Add throws on a repeated address, so each address may appear only once in
        // aDevicesToGetResponse.
        aDeviceResponse.Add(deviceaddr, errcode);            
      }        

      return responseForAllDevices;
    }

    #endregion

    #region Properties

    public bool Termination
    {
      get
      {
        byte value;
        SensorCableException.ThrowIfError(SensorCableDllAdapter.GetTermination(_Connection.PortHandle, _SlaveAddr, out value));
        // Any nonzero byte reads as enabled.
        if (value == 0)
          return false;
        return true;
      }
      set
      {
        byte valueToSet = value ? (byte)1 : (byte)0;
        SensorCableException.ThrowIfError(SensorCableDllAdapter.SetTermination(_Connection.PortHandle, _SlaveAddr, valueToSet));
      }
    }

    public SensorVoltage VoltageSetting
    {
      get
      {
        byte value;
        SensorCableException.ThrowIfError(SensorCableDllAdapter.GetSensorVoltage(_Connection.PortHandle, _SlaveAddr, out value));
        // Only 0 maps to 3.5 V; every other byte reads as 5 V.
        if (value == 0)
          return SensorVoltage.Voltage3_5;
        else
          return SensorVoltage.Voltage5;
      }
      set
      {
        // Any value other than Voltage5 is written as 0, the 3.5 V setting.
        byte valueToSet = value == SensorVoltage.Voltage5 ? (byte)1 : (byte)0;
        SensorCableException.ThrowIfError(SensorCableDllAdapter.SetSensorVoltage(_Connection.PortHandle, _SlaveAddr, valueToSet));
      }
    }

    public float MeasuredVoltage
    {
      get
      {
        float value;
        SensorCableException.ThrowIfError(SensorCableDllAdapter.MeasureSensorVoltage(_Connection.PortHandle, _SlaveAddr, out value));
        return value;
      }
    }

    public SensorType Sensor
    {
      get
      {
        byte value;
        SensorCableException.ThrowIfError(SensorCableDllAdapter.GetSensorType(_Connection.PortHandle, _SlaveAddr, out value));
        // The raw byte is cast to SensorType without checking it, so unknown codes produce
        // undefined enum values.
        return (SensorType)value;
      }
      set
      {
        SensorCableException.ThrowIfError(SensorCableDllAdapter.SetSensorType(_Connection.PortHandle, _SlaveAddr, (byte)value));
      }
    }

    public override ushort ReplyDelay
    {
      get
      {
        UInt16 value;
        SensorCableException.ThrowIfError(SensorCableDllAdapter.GetReplyDelay(_Connection.PortHandle, _SlaveAddr, out value));
        return value;
      }
      set
      {
        SensorCableException.ThrowIfError(SensorCableDllAdapter.SetReplyDelay(_Connection.PortHandle, _SlaveAddr, value));
      }
    }

    public short I2CDelay
    {
      get
      {
        short value;
        SensorCableException.ThrowIfError(SensorCableDllAdapter.GetI2cDelay(_Connection.PortHandle, _SlaveAddr, out value));
        return value;
      }
      set
      {
        SensorCableException.ThrowIfError(SensorCableDllAdapter.SetI2cDelay(_Connection.PortHandle, _SlaveAddr, value));
      }
    }

    public SensorStatus Status
    {
      get
      {
        byte value;
        SensorCableException.ThrowIfError(SensorCableDllAdapter.GetSensorStatus(_Connection.PortHandle, _SlaveAddr, out value));
        return (SensorStatus)value;
      }
    }

    public bool SensorBusy
    {
      get
      {
        byte value;
        SensorCableException.ThrowIfError(SensorCableDllAdapter.GetSensorStatus(_Connection.PortHandle, _SlaveAddr, out value));
        // Uses only bit 0 of the same status byte that Status returns; for example, status 0x03
        // reads as busy.
        return (value & 0x01) != 0x00;
      }
    }

    public byte Resolution
    {
      get
      {
        byte value;
        SensorCableException.ThrowIfError(SensorCableDllAdapter.GetResolution(_Connection.PortHandle, _SlaveAddr, out value));
        return value;
      }
      set
      {
        SensorCableException.ThrowIfError(SensorCableDllAdapter.SetResolution(_Connection.PortHandle, _SlaveAddr, value));
      }
    }

    public byte SensorAddress
    {
      get
      {
        byte value;
        SensorCableException.ThrowIfError(SensorCableDllAdapter.GetSensorAddress(_Connection.PortHandle, _SlaveAddr, out value));
        return value;
      }
      set
      {
        SensorCableException.ThrowIfError(SensorCableDllAdapter.SetSensorAddress(_Connection.PortHandle, _SlaveAddr, value));
      }
    }
    #endregion

    #region Constructor

    public SensorCableDevice(ShdlcConnection aConnection, int aSlaveAddr)
      : base(aConnection, aSlaveAddr)
    {
      UnpackDlls();
    }
    #endregion

    #region Virtuals

    public override string TranslateErrorCode(uint aErrorCode)
    {
      return SensorCableDllAdapter.TranslateErrorCode(aErrorCode);
    }

    #endregion

    #region Read/write EEPROM

    public byte[] ReadUserData(byte blockNumber)
    {
      // User data comes in fixed 20-byte blocks, and the buffer is filled by the driver.
      byte[] data = new byte[20];
      SensorCableException.ThrowIfError(SensorCableDllAdapter.ReadUserData(_Connection.PortHandle, _SlaveAddr, blockNumber, data));
      return data;
    }

    public void WriteUserData(byte blockNumber, byte[] data)
    {
      // The length is checked before any driver call, so a wrong size never reaches the device.
      if (data == null || data.Length != 20)
        throw new ArgumentException("User data must have exactly 20 bytes");

      SensorCableException.ThrowIfError(SensorCableDllAdapter.WriteUserData(_Connection.PortHandle, _SlaveAddr, blockNumber, data));
    }

    #endregion

    #region Others
    public UInt16 DeviceSelftest()
    {
      UInt16 value;
      SensorCableException.ThrowIfError(SensorCableDllAdapter.DeviceSelftest(_Connection.PortHandle, _SlaveAddr, out value));
      return value;
    }

    public void StartSingleMeasurement()
    {
      SensorCableException.ThrowIfError(SensorCableDllAdapter.StartSingleMeasurement(_Connection.PortHandle, (byte)0, _SlaveAddr));
    }
    public void SensorSoftReset()
    {
      SensorCableException.ThrowIfError(SensorCableDllAdapter.SensorSoftReset(_Connection.PortHandle, _SlaveAddr));
    }

    public void EnterSensorBackdoor()
    {
      SensorCableException.ThrowIfError(SensorCableDllAdapter.EnterSensorBackdoor(_Connection.PortHandle, _SlaveAddr));
    }

    public void GetAutoStart(out byte aNbrOfCommands, out byte[] aData)
    {
      // The full 100-byte buffer is returned whatever command count the device reports; callers
      // must use aNbrOfCommands to know how much of it is meaningful.
      aData = new byte[100];
      SensorCableException.ThrowIfError(SensorCableDllAdapter.GetAutoStart(_Connection.PortHandle, _SlaveAddr, out aNbrOfCommands, aData));
    }

    public void SetAutoStart(byte aNbrOfCommands, byte[] aData)
    {
      // The length is sent as a byte, and the cap of 100 keeps it in range.
      if ((aData == null) || (aData.Length > 100))
        throw new ArgumentException("no data or more then 100 data");
      SensorCableException.ThrowIfError(SensorCableDllAdapter.SetAutoStart(_Connection.PortHandle, _SlaveAddr, aNbrOfCommands, aData, (byte)aData.Length));
    }

    public byte[] ScanI2cAddress(I2cScanMode Mode)
    {
      byte[] data = new byte[128];
      byte bytes;

      // The driver fills up to 128 bytes and reports how many are valid in bytes.
      SensorCableException.ThrowIfError(SensorCableDllAdapter.ScanI2cAddress(_Connection.PortHandle, _SlaveAddr, (byte)Mode, data, out bytes));
      // Only the reported number of bytes is copied, so the result holds just the addresses found;
      // it is empty when none are found.
      byte[] result = new byte[bytes];
      Array.ConstrainedCopy(data, 0, result, 0, (int)bytes);
      return result;
    }

    public byte[] I2cTransceive(byte I2cAddr, byte NbrTxData, byte NbrRxData, UInt16 TimeoutMs, byte[] TxData)
    {
      // The driver writes into a buffer of at least 200 bytes, grown to hold NbrRxData when it
      // asks for more.
      byte[] result = new byte[Math.Max(200, (int)NbrRxData)];

      SensorCableException.ThrowIfError(SensorCableDllAdapter.I2cTransceive(_Connection.PortHandle, _SlaveAddr, I2cAddr, NbrTxData, NbrRxData, TimeoutMs, TxData, result));
      // The caller gets exactly NbrRxData bytes, cut from the larger driver buffer.
      byte[] rx = new byte[NbrRxData];
      Array.ConstrainedCopy(result, 0, rx, 0, NbrRxData);
      return rx;
    }
    #endregion

    #region Private methods

    /// <summary>
    /// Unpacks resources which are stored in the ressource file to the disk
    /// If the system os x64 or x86 matters
    /// </summary>
    private static void UnpackDlls()
    {
      if (_DllUnpacked == false)
      {
        // Paths are based on the calling assembly's location, not on the current working
        // directory.
        string applicationDir = Path.GetDirectoryName(Assembly.GetCallingAssembly().Location) + @"\";

        string fileName;
        string filePath = "SensorCableDriver.dll";

        File.Delete(applicationDir + @"\" + filePath);
        // An 8-byte IntPtr means a 64-bit process, which needs the x64 build of the driver.
        if (IntPtr.Size == 8)
        {
          fileName = @"x64\";
          ResourceUpdater.UpdateResource(Resource.SensorCableDriver_x64, fileName + filePath, ResourceUpdater.StandardGovernors.ApplicationDirectory);
        }
        else
        {
          fileName = @"x86\";
          ResourceUpdater.UpdateResource(Resource.SensorCableDriver_x86, fileName + filePath, ResourceUpdater.StandardGovernors.ApplicationDirectory);
        }
        // The DLL is loaded from its full path so that the adapter's later calls resolve to this
        // copy.
        KernelHelper.LoadLibrary(applicationDir + fileName + filePath);

        // The flag is set only after extraction and loading have run, so a failure before this
        // point lets the next call try again.
        _DllUnpacked = true;
      }

    }
    #endregion

    #region Protected methods

    /// <summary>
    /// Generic measurement function which handles situations in which the sensor is not ready yet.
    /// Call the specified MeasureFunc until it returns something else than SENSOR_BUSY (=1376)
    /// </summary>
    /// <typeparam name="T">Data type of the measurement value</typeparam>
    /// <param name="measureFunc">Function to be called periodically</param>
    /// <param name="millisecondsTimeout">Milliseconds before the function gives up, -1 means never</param>
    /// <returns>Measurement value (of type T)</returns>
    protected T WaitForMeasurement<T>(MeasureFunc<T> measureFunc, int millisecondsTimeout)
    {
      T value;
      // With -1 the computed deadline is never used, because the check below skips it.
      DateTime timeout = DateTime.Now.AddMilliseconds(millisecondsTimeout);

      while (true)
      {
        // value is overwritten on every call, and only the value from the successful call is
        // returned.
        uint ret = measureFunc(out value);
        if (ret == 0x00)
        {
          break;
        }
        else if (ret == 0x560 /*SENSOR_BUSY*/ )
        {
          // The deadline is checked only after a busy result. A call that succeeds after the
          // deadline still returns its value, and any other error code throws at once. For
          // example, with a 500 ms timeout a sensor that stays busy throws a TimeoutException
          // after about 500 ms.
          if (millisecondsTimeout != -1 && DateTime.Now > timeout)
            throw new TimeoutException("Timeout waiting for measurement");
          // Sleep(0) gives up the rest of the time slice but adds no delay, so polling runs as
          // fast as the driver answers.
          Thread.Sleep(0);
        }
        else
        {
          throw new SensorCableException(ret);
        }
      }
      return value;
    }

    /// <summary>
    /// Signature of a method, which is called periodically to measure a value
    /// </summary>
    /// <typeparam name="T">Data type of the measurement value</typeparam>
    /// <param name="measurement">Returned measurement value</param>
    /// <returns>Error code</returns>
    protected delegate uint MeasureFunc<T>(out T measurement);
    #endregion
  }
}
