/*
 * The SHDLC connection panel AppLoadForm shows beside its combos while the sensor cable is
 * selected: the user picks the serial port, the baud rate and the address the scan starts at.
 * ScanForShdlcDevice opens the port, looks for the first device from that address on, reporting
 * each address through ScanProgressEvent, and closes the port again; ComHwConfig and
 * ComProtocolConfig then hold the port settings and the address found.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Windows.Forms;
using Melmevan.SHDLC;

namespace SensorViewerGUI
{
    public partial class ShdlcConnectionControl : UserControl
    {
        public delegate void DeviceScanProgressEventHandler(object sender, string state);
        public event DeviceScanProgressEventHandler ScanProgressEvent;

        /// <summary>
        /// Time in ms each address may take to answer during the scan.
        /// </summary>
        private const uint ScanTimeoutMs = 200;

        private SensorViewer.ComHwConfigShdlc _ComHwConfig = null;
        private SensorViewer.ComProtocolConfigShdlc _ComProtocolConfig = null;

        /// <summary>
        /// The port settings are the same for every product and hardware AppLoadForm passes.
        /// </summary>
        public ShdlcConnectionControl(SensorViewer.AppComHwType aComHw, SensorViewer.AppProductType aProduct)
        {
            InitializeComponent();

            _CBoxPort.Items.AddRange(SerialPort.GetPortNames());
            if (_CBoxPort.Items.Count > 0)
                _CBoxPort.SelectedIndex = 0;
            else
                _CBoxPort.Text = "COM1";
        }

        public int PreferedBaudrate
        {
            get { return Convert.ToInt32(_CBoxBaudrate.Text); }
            set { _CBoxBaudrate.Text = value.ToString(); }
        }

        /// <summary>
        /// Null until the first scan; set by every scan, whether a device was found or not.
        /// </summary>
        public SensorViewer.ComHwConfigShdlc ComHwConfig
        {
            get { return _ComHwConfig; }
        }

        public SensorViewer.ComProtocolConfigShdlc ComProtocolConfig
        {
            get { return _ComProtocolConfig; }
        }

        /// <summary>
        /// Returns true when a device answered; errors are shown in a message box and return false.
        /// </summary>
        public bool ScanForShdlcDevice()
        {
            bool lFound = false;
            _ComHwConfig = new SensorViewer.ComHwConfigShdlc(_CBoxPort.Text + ", " + PreferedBaudrate.ToString());
            _ComProtocolConfig = new SensorViewer.ComProtocolConfigShdlc((int)_NumStartAddress.Value);

            ShdlcConnection lConnection = null;
            try
            {
                lConnection = new ShdlcConnection();
                lConnection.ScanProgress += Connection_ScanProgress;
                lConnection.Open(_ComHwConfig.ConnectionString);

                List<DeviceListEntry> lDevices = lConnection.ScanForDevices((byte)_NumStartAddress.Value, 254, ScanTimeoutMs, true);
                if (lDevices.Count > 0)
                {
                    _ComProtocolConfig.DeviceAddress = lDevices[0].DeviceAddress;
                    lFound = true;
                }
                else
                    MessageBox.Show("No SHDLC device found on " + _ComHwConfig.ConnectionString + ".", "No device found", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "SHDLC scan failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                if (lConnection != null)
                {
                    lConnection.ScanProgress -= Connection_ScanProgress;
                    try { lConnection.ClosePort(); } catch { }
                }
            }
            return lFound;
        }

        private void Connection_ScanProgress(object sender, ShdlcConnection.ScanProgressEventArg e)
        {
            if (ScanProgressEvent == null) return;
            if (e.CurrentDevice.HasValue)
                ScanProgressEvent(this, "- found: " + e.CurrentDevice.Value.ToString());
            else
                ScanProgressEvent(this, "- scanning address " + e.CurrentAddress.ToString() + " of " + e.StopAddress.ToString());
        }
    }
}
