using System;
using System.IO;
using System.Text;
using System.Reflection;
using System.Collections.Generic;

namespace Melmevan.SHDLC
{
    /// <summary>
    /// This wrapper class contains all commands to control the SHDLC compatible 
    /// devices (port functions).
    /// </summary>
    public class ShdlcConnection
    {
        public class ScanProgressEventArg : EventArgs
        {
            private readonly byte _StartAddress;
            private readonly byte _StopAddress;
            private readonly byte _CurrentAddress;
            private readonly bool _AbortWhenFirstFound;
            private readonly DeviceListEntry? _CurrentDevice;

            public ScanProgressEventArg(byte aStartAddress, byte aStopAddress, byte aCurrentAddress,
                                        bool aAbortWhenFirstFound, DeviceListEntry? aCurrentDevice)
            {
                _StartAddress = aStartAddress;
                _StopAddress = aStopAddress;
                _CurrentAddress = aCurrentAddress;
                _AbortWhenFirstFound = aAbortWhenFirstFound;
                _CurrentDevice = aCurrentDevice;
            }

            private ScanProgressEventArg()
            {}

            public byte StartAddress
            {
                get { return _StartAddress; }
            }
            public byte StopAddress
            {
                get { return _StopAddress; }
            }
            public byte CurrentAddress
            {
                get { return _CurrentAddress; }
            }
            public bool AbortWhenFirstFound
            {
                get { return _AbortWhenFirstFound; }
            }
            public DeviceListEntry? CurrentDevice
            {
                get { return _CurrentDevice; }
            }
        }

        public delegate void ScanProgressEventHandler(object sender, ScanProgressEventArg e);
        public event ScanProgressEventHandler ScanProgress;


        //##########################################################################################
        // Attributes
        //##########################################################################################

        private static bool _DllUnpacked = false;     // SHDLC drivers already unpacked?

        private uint _PortHandle = 0;
        private byte _ComPort;          // COM port (only valid if port type is COM port)
        private int _BaudRate;          // baudrate (only valid if port type is COM port)


        //##########################################################################################
        // Properties
        //##########################################################################################

        /// <summary>
        /// Port handle of the opened port.<br/>
        /// This handle is zero if no port is currently opened. (see <see cref="Open(string)"/> and <see cref="Open(byte, int, bool)"/>)
        /// </summary>
        public uint PortHandle
        {
            get { return _PortHandle; }
        }


        /// <summary>
        /// Baudrate of the opened port.<br/>
        /// Only valid when using "Open(byte, int, bool)" port open method (old SHDLC Driver).<br/>
        /// (<code>0</code> if not set.)
        /// </summary>
        public int BaudRate
        {
            get { return _BaudRate; }
        }


        /// <summary>
        /// The COM port (1, 2, 3, ...) of the opened port.<br/>
        /// Only valid when using "Open(byte, int, bool)" port open method (old SHDLC Driver).<br/>
        /// (<code>0</code> if not set.)
        /// </summary>
        public byte ComPort
        {
            get { return _ComPort; }
        }


        //##########################################################################################
        // Methods
        //##########################################################################################

        /// <summary>
        /// Constructor for ShdlcConnection class.<br/>
        /// Unpacks and loads the SHDLC driver.
        /// </summary>
        public ShdlcConnection()
        {
            UnpackDlls();
        }


        public void Open(byte port, int baudRate, bool echoOn)
        {
            String portConfig = String.Format("COM{0}, {1}, {2}", port, baudRate, (echoOn ? "echoOn" : "echoOff"));

            Open(portConfig);

            _ComPort = port;
            _BaudRate = baudRate;
        }


        /// <summary>
        /// Opens the specified port (serial port type).
        /// </summary>
        /// <param name="portConfig">
        /// Port configuration string e.g. "COM1, 115200" or "TCP, 192.168.2.200:10001".
        /// </param>
        /// <exception cref="ShdlcException">If an error occurs while opening the given port, an exception is thrown.</exception>
        public void Open(string portConfig)
        {
            OpenPort(PortType.Serial, portConfig);
        }


        /// <summary>
        /// Opens the specified port.
        /// </summary>
        /// <param name="aPortType">Port type</param>
        /// <param name="aPortConfig">
        /// Port configuration string e.g. "COM1, 115200" or "TCP, 192.168.2.200:10001".
        /// </param>
        /// <exception cref="ShdlcException">If an error occurs while opening the given port, an exception is thrown.</exception>
        public void OpenPort(PortType aPortType, string aPortConfig)
        {
            uint portHandle;

            // Open port
            ShdlcException.ThrowIfError(ShdlcDriverDllAdapter.OpenPort((byte)aPortType, aPortConfig, out portHandle));

            // Saving port handle
            _PortHandle = portHandle;
        }


        /// <summary>
        /// Closes the port opened by this instance of the <see cref="ShdlcConnection"/> class.<br/>
        /// (Port ownership)
        /// </summary>
        /// <exception cref="ShdlcException">If an error occurs while closing the port, an exception is thrown.</exception>
        public void ClosePort()
        {
            var ret = ShdlcDriverDllAdapter.ClosePort(PortHandle);
            ShdlcException.ThrowIfError(ret);

            _PortHandle = 0;
        }


        /// <summary>
        /// Gets information about the opened port.
        /// </summary>
        /// <param name="aPortType">The current port type (out param)</param>
        /// <param name="aPortConfig">The port description / config string (out param)</param>
        /// <exception cref="ShdlcException">If an error occurs while reading the port information, an exception is thrown.</exception>
        public void GetPortInformation(out PortType aPortType, out string aPortConfig)
        {
            StringBuilder portConfig = new StringBuilder(1000);

            byte portType;
            ShdlcException.ThrowIfError(ShdlcDriverDllAdapter.GetPortInformation(PortHandle, out portType, portConfig, 1000));

            aPortType = (PortType)portType;
            aPortConfig = portConfig.ToString();
        }


        /// <summary>
        /// Translates an error code into the correspondending error message.
        /// </summary>
        /// <param name="aErrorCode">The error code which should be translated</param>
        /// <returns>the corresponding error message</returns>
        public string TranslateErrorCode(uint aErrorCode)
        {
            return ShdlcDriverDllAdapter.TranslateErrorCode(aErrorCode);
        }


        /// <summary>
        /// Locks the port of the connection oject from any exclusive access by other connection objects.<br/>
        /// All used transceive functions are then thread safe.
        /// </summary>
        /// <exception cref="ShdlcException">If an error occurs while locking the port, an exception is thrown.</exception>
        public void LockPort()
        {
            ShdlcException.ThrowIfError(ShdlcDriverDllAdapter.LockPort(PortHandle));
        }


        /// <summary>
        /// Unlocks the port of the connection oject from any exclusive access by other connection objects.
        /// </summary>
        /// <exception cref="ShdlcException">If an error occurs while unlocking the port, an exception is thrown.</exception>
        public void UnlockPort()
        {
            ShdlcException.ThrowIfError(ShdlcDriverDllAdapter.UnlockPort(PortHandle));
        }


        /// <summary>
        /// This function calls the "Send Device Command" function and waits for the response of the device, the "device response".
        /// </summary>
        /// <param name="aSlaveAdr">slave address of the SHDLC slave device</param>
        /// <param name="aResponseTimeoutMs">response timeout (ms)</param>
        /// <param name="aCommand">SHDLC command</param>
        /// <param name="aTxData">sent data</param>
        /// <param name="aState">SHDLC response state</param>
        /// <param name="aRxData">received data</param>
        public void Transceive(byte aSlaveAdr, int aResponseTimeoutMs, byte aCommand, byte[] aTxData, out byte aState, out byte[] aRxData)
        {
            byte rxNumByteOut;
            byte[] response = new byte[255];

            ShdlcException.ThrowIfError(ShdlcDriverDllAdapter.Transceive(PortHandle, aSlaveAdr,
                (uint)aResponseTimeoutMs, aCommand,
                aTxData, (byte)aTxData.Length,
                out aState, response, out rxNumByteOut));

            aRxData = new byte[rxNumByteOut];
            for (int loop = 0; loop < rxNumByteOut; loop++)
            {
                aRxData[loop] = response[loop];
            }
        }


        /// <summary>
        /// This function calls the "Send Device Command" function without waiting for a device response. <br/>
        /// </summary>
        /// <param name="aCommand">SHDLC command</param>
        /// <param name="aTxData">sent data</param>
        public void TransmitBroadcast(byte aCommand, byte[] aTxData)
        {
            ShdlcException.ThrowIfError(ShdlcDriverDllAdapter.TransmitBroadcast(
                PortHandle, aCommand, aTxData, (byte)aTxData.Length));
        }


        /// <summary>
        /// This function waits for a device response in case of broadcast command.
        /// </summary>
        /// <param name="aSlaveAdr">slave address of the SHDLC slave device</param>
        /// <param name="aResponseTimeoutMs">response timeout (ms)</param>
        /// <param name="aCmd">returned SHDLC command</param>
        /// <param name="aState">SHDLC response state</param>
        /// <param name="aRxData">received data</param>
        public void GetBroadcastResponse(byte aSlaveAdr, int aResponseTimeoutMs, 
                                         out byte aCmd, out byte aState, out byte[] aRxData)
        {
            byte rxNumByteOut;
            byte[] response = new byte[255];

            ShdlcException.ThrowIfError(ShdlcDriverDllAdapter.GetBroadcastResponse(PortHandle, aSlaveAdr, (uint)aResponseTimeoutMs, 
                out aCmd, out aState, response, out rxNumByteOut));

            aRxData = new byte[rxNumByteOut];
            for (int loop = 0; loop < rxNumByteOut; loop++)
            {
                aRxData[loop] = response[loop];
            }
        }


        /// <summary>
        /// Scans for devices on the opened serial port in a given address range.<br/>
        /// Can also be used for a continuous scan which shows the first device which is connected to the computer.
        /// </summary>
        /// <param name="aScanAdrStart">Start address for the scan.</param>
        /// <param name="aScanAdrStop">
        /// Stop address for the scan - can be the same value as <paramref name="aScanAdrStart"/>.
        /// </param>
        /// <param name="aTimeoutMs">
        /// Timeout (ms) between every request - <br/>
        /// typical value : 200 ms
        /// </param>
        /// <param name="aAbortWhenFirstFound">
        /// defines if the scan shall continue through the complete address range [<paramref name="aScanAdrStart"/>, <paramref name="aScanAdrStop"/>]<br/> 
        /// or if the search shall be aborted when the first device is found.
        /// </param>
        /// <returns>Device list</returns>
        /// <exception cref="ShdlcException">If an error occurs while scanning for new devices, an exception is thrown.</exception>
        public List<DeviceListEntry> ScanForDevices(byte aScanAdrStart, byte aScanAdrStop, uint aTimeoutMs, bool aAbortWhenFirstFound)
        {
            List<DeviceListEntry> deviceList = new List<DeviceListEntry>();
            StringBuilder productName = new StringBuilder(256);
            StringBuilder articleCode = new StringBuilder(256);
            StringBuilder serialNumber = new StringBuilder(256);

            if(aScanAdrStart > aScanAdrStop)
                throw new Exception("ShdlcSlave.ScanForDevices: illegal parameter -> ScanStartAdr must be smaller or equal than ScanStopAdr.");

            // Loop through the device candidates
            for (int devSlaveAddr = aScanAdrStart; devSlaveAddr <= aScanAdrStop; ++devSlaveAddr)
            {
                uint ret = ShdlcDriverDllAdapter.GetDeviceInfo(PortHandle, (byte)devSlaveAddr, aTimeoutMs, 1, productName, (uint)256);
                if (ret == 0)
                {
                    ret = ShdlcDriverDllAdapter.GetDeviceInfo(PortHandle, (byte)devSlaveAddr, 2*aTimeoutMs, 2, articleCode, (uint)256);
                    if (ret == 0)
                    {
                        ret = ShdlcDriverDllAdapter.GetDeviceInfo(PortHandle, (byte)devSlaveAddr, 2 * aTimeoutMs, 3, serialNumber, (uint)256);
                        if (ret == 0)
                        {
                            DeviceListEntry tmpListEntry;
                            tmpListEntry.DeviceAddress = (byte)devSlaveAddr;
                            tmpListEntry.ProductName = productName.ToString();
                            tmpListEntry.ArticleCode = articleCode.ToString();
                            tmpListEntry.SerialNumber = serialNumber.ToString();

                            deviceList.Add(tmpListEntry);

                            if (ScanProgress != null)
                                ScanProgress(this, new ScanProgressEventArg(aScanAdrStart, aScanAdrStop, (byte)devSlaveAddr, aAbortWhenFirstFound, tmpListEntry));

                            if (aAbortWhenFirstFound)
                            {
                                break;
                            }
                        }
                    }
                }
                else
                {
                    if (ScanProgress != null)
                        ScanProgress(this, new ScanProgressEventArg(aScanAdrStart, aScanAdrStop, (byte)devSlaveAddr, aAbortWhenFirstFound, null));
                }
            }

            return deviceList;
        }


        /// <summary>
        /// Unpacks the required drivers into the "x86" or "x64" subfolder and loads them. 
        /// This function is called when creating a SHDLC object.
        /// </summary>
        private static void UnpackDlls()
        {
            string[] dllnames = new string[]{
                                                "ShdlcDriver"
                                            };
 
            // unpack Dlls
            if (!_DllUnpacked)
            {
                foreach (string name in dllnames)
                {
                    string dirPath, subPath;

                    string dllName = name + ".dll";

                    //get directory
                    dirPath = Path.GetDirectoryName(Assembly.GetCallingAssembly().Location) + "\\";

                    //Delete old version
                    File.Delete(dirPath + "\\" + dllName);

                    //Get dll-Resource and write it to program file in subPath
                    if (IntPtr.Size == 0x8)
                    {
                        //64 bit 
                        subPath = "x64\\";

                        byte[] dllToWrite = (byte[])Resource.Resource.ResourceManager.GetObject(name + "_x64");

                        FileIO.ResourceUpdater.UpdateResource(dllToWrite, subPath + dllName, FileIO.ResourceUpdater.StandardGovernors.Replace);
                    }
                    else
                    {
                        //32 bit
                        subPath = "x86\\";

                        byte[] dllToWrite = (byte[])Resource.Resource.ResourceManager.GetObject(name + "_x86");

                        FileIO.ResourceUpdater.UpdateResource(dllToWrite, subPath + dllName, FileIO.ResourceUpdater.StandardGovernors.Replace);
                    }

                    //Open dll
                    KernelHelper.LoadLibrary(dirPath + subPath + dllName);
                }
                _DllUnpacked = true;
            }
        }
    }
}
