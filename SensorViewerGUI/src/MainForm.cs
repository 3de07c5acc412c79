/*
 * The viewer's main window. It owns the AppLayerManager and the status line and hands both to
 * SensorViewerControl before any panel is initialized. Connect opens AppLoadForm, builds the USB
 * stick's configs for the chosen product (the SHDLC panel supplies the cable's), loads the system
 * and shows the panel made for the product, with the generic measurement panel where the product
 * has no measure control of its own, and the chart. Logging writes the measurement to a CSV file.
 * Disconnect and closing stop a running measurement, deinitialize the panels before the system
 * shuts down, and dispose them.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SensorViewer;

namespace SensorViewerGUI
{
    public partial class MainForm : Form
    {
        private readonly AppLayerManager _AppLayerManager = new AppLayerManager();
        /// <summary>
        /// The panels shown for the loaded product, in the order they were initialized.
        /// </summary>
        private readonly List<SensorViewerControl> _ProductPanels = new List<SensorViewerControl>();

        public MainForm()
        {
            InitializeComponent();

            SensorViewerControl.AppLayerManager = _AppLayerManager;
            SensorViewerControl.ToolStripStatusLabel = _ToolStripStatusLabel;
        }

        private void _MenuItemConnect_Click(object sender, EventArgs e)
        {
            using (AppLoadForm appLoadForm = new AppLoadForm(_AppLayerManager))
            {
                if (appLoadForm.ShowDialog(this) == DialogResult.OK)
                    Connect(appLoadForm.ComHardware, appLoadForm.SensorProduct, appLoadForm.ComHwConfigShdlc, appLoadForm.ComProtocolConfigShdlc);
            }
        }

        /// <summary>
        /// Loads the chosen product, over the cable with the SHDLC panel's configs, and shows its
        /// panels. A failure is written to the status line and leaves nothing loaded.
        /// </summary>
        public void Connect(AppComHwType aComHw, AppProductType aProduct, ComHwConfigShdlc aComHwConfigShdlc, ComProtocolConfigShdlc aComProtocolConfigShdlc)
        {
            Disconnect();
            try
            {
                if (aComHw == AppComHwType.SensorCable)
                    _AppLayerManager.LoadSystem(aComHw, aComHwConfigShdlc, aProduct, aComProtocolConfigShdlc);
                else
                    _AppLayerManager.LoadSystem(aComHw, GetStickComHwConfig(aProduct), aProduct, GetStickComProtocolConfig(aProduct));

                // Written first, so an error a panel reports while it initializes stays in view.
                _ToolStripStatusLabel.ForeColor = System.Drawing.Color.Black;
                _ToolStripStatusLabel.Text = "Connected: " + EnumHelper.GetDescription(aProduct);
                ShowProductPanels(aComHw, aProduct);
            }
            catch (Exception ex)
            {
                // A failed load leaves its objects in the manager; shutting down releases them.
                _AppLayerManager.ShutDownSystem();
                _ToolStripStatusLabel.ForeColor = System.Drawing.Color.Red;
                _ToolStripStatusLabel.Text = ex.Message;
            }
        }

        /// <summary>
        /// SHT1x/7x talks Sensibus, every other product on the stick I2C.
        /// </summary>
        public static ComHwConfigIoWarrior GetStickComHwConfig(AppProductType aProduct)
        {
            return new ComHwConfigIoWarrior(aProduct == AppProductType.Sht1x7x ? ComHwConfigIoWarrior.IoWarriorInterfaceType.Sensibus : ComHwConfigIoWarrior.IoWarriorInterfaceType.I2C);
        }

        /// <summary>
        /// The datasheet's address and the CRC of the sensor family of each product on the stick.
        /// </summary>
        public static ComProtocolConfig GetStickComProtocolConfig(AppProductType aProduct)
        {
            switch (aProduct)
            {
                case AppProductType.Sht1x7x:
                    return new ComProtocolConfigSensibus(new CrcCalculatorPluto(), false, 0, 0x00, 1000);
                case AppProductType.AdcAds1100:
                    return new ComProtocolConfigI2c(null, false, 0x48, 1000);
                case AppProductType.Sdp600Series:
                case AppProductType.LiquidFlowSensor_SF04:
                    return new ComProtocolConfigI2c(new CrcCalculatorTitan(), true, 0x40, 1000);
                case AppProductType.Sfm4100Series:
                    return new ComProtocolConfigI2c(new CrcCalculatorTitan(), true, 0x01, 1000);
                case AppProductType.Atlas:
                    return new ComProtocolConfigI2c(new CrcCalculatorAtlas(), true, 0x40, 1000);
                case AppProductType.Sht2x:
                    return new ComProtocolConfigI2c(new CrcCalculatorElara(), true, 0x40, 1000);
                case AppProductType.Sts21:
                    return new ComProtocolConfigI2c(new CrcCalculatorElara(), true, 0x4A, 1000);
                case AppProductType.Sht3x:
                    return new ComProtocolConfigI2c(new CrcCalculatorTaifun(), true, 0x44, 1000);
                case AppProductType.Sts3x:
                    return new ComProtocolConfigI2c(new CrcCalculatorTaifun(), true, 0x4A, 1000);
                case AppProductType.CO2SensorModule:
                    return new ComProtocolConfigI2c(new CrcCalculatorZimbaCO2Module(), true, 0x61, 1000);
                default: // Shtc1, Stsc1
                    return new ComProtocolConfigI2c(new CrcCalculatorTaifun(), true, 0x70, 1000);
            }
        }

        private void ShowProductPanels(AppComHwType aComHw, AppProductType aProduct)
        {
            if (aComHw == AppComHwType.SensorCable)
            {
                if (aProduct == AppProductType.LiquidFlowSensor_SF04)
                    _ProductPanels.Add(new MeasureControlScLiquiFlowSensor(true));
                else if (aProduct == AppProductType.GasmeterReferenceDesign)
                    _ProductPanels.Add(new MeasureControlGasmeterRefDesign());
            }
            else switch (aProduct)
            {
                case AppProductType.Sdp600Series:
                case AppProductType.Sfm4100Series:
                case AppProductType.LiquidFlowSensor_SF04:
                    _ProductPanels.Add(new TitanProductControl());
                    _ProductPanels.Add(new TitanProductControlAdvAdv());
                    break;
                case AppProductType.Sht2x:
                    _ProductPanels.Add(new ElaraProductControl());
                    break;
                case AppProductType.Sht3x:
                    _ProductPanels.Add(new MonsunProductControl());
                    break;
                case AppProductType.Sts3x:
                    _ProductPanels.Add(new Sts3xProductControl());
                    break;
                case AppProductType.Stsc1:
                    _ProductPanels.Add(new Stsc1ProductControl());
                    break;
            }

            if (!(_ProductPanels.Count != 0 && _ProductPanels[0] is MeasureControl))
                _ProductPanels.Insert(0, new MeasureControlGeneric());

            foreach (SensorViewerControl panel in _ProductPanels)
            {
                _PanelHost.Controls.Add(panel);
                panel.Initialize();
            }
            _DataVisualizationControl.Initialize();
        }

        private void Disconnect()
        {
            if (_AppLayerManager.SystemLoaded && _AppLayerManager.SensorProduct.MeasureThreadRunning)
                _AppLayerManager.SensorProduct.StopMeasureThread();

            // Panels read the product in Deinitialize, so they go before the system shuts down.
            foreach (SensorViewerControl panel in _ProductPanels)
            {
                panel.Deinitialize();
                _PanelHost.Controls.Remove(panel);
                panel.Dispose();
            }
            _ProductPanels.Clear();
            _DataVisualizationControl.Deinitialize();

            if (_AppLayerManager.SystemLoaded)
            {
                _AppLayerManager.ShutDownSystem();
                _ToolStripStatusLabel.Text = "Disconnected";
            }
        }

        /// <summary>
        /// Opens the CSV file and logs every new sample of the running or next measurement to it.
        /// </summary>
        public void StartLogging(string aFilePath)
        {
            StopLogging();
            _AppLayerManager.DataLogger.OpenLogFile(aFilePath);
            _AppLayerManager.DataLogger.EnableLogging();
            _ToolStripStatusLabel.Text = "Logging to " + aFilePath;
        }

        public void StopLogging()
        {
            if (_AppLayerManager.DataLogger == null)
                return;
            _AppLayerManager.DataLogger.DisableLogging();
            _AppLayerManager.DataLogger.CloseLogFile();
        }

        private void _MenuItemStartLogging_Click(object sender, EventArgs e)
        {
            if (!_AppLayerManager.SystemLoaded)
                return;

            using (SaveFileDialog saveFileDialog = new SaveFileDialog())
            {
                saveFileDialog.Filter = "CSV files (*.csv)|*.csv";
                if (saveFileDialog.ShowDialog(this) != DialogResult.OK)
                    return;
                try
                {
                    StartLogging(saveFileDialog.FileName);
                }
                catch (Exception ex)
                {
                    _ToolStripStatusLabel.Text = ex.Message;
                }
            }
        }

        private void _MenuItemStopLogging_Click(object sender, EventArgs e)
        {
            StopLogging();
            _ToolStripStatusLabel.Text = "Logging stopped";
        }

        private void _MenuItemDisconnect_Click(object sender, EventArgs e)
        {
            Disconnect();
        }

        private void _MenuItemExit_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            Disconnect();
        }
    }
}
