/*
 * Shows the connected sensor's product type, serial number, communication hardware and I2C
 * address, and lets the user switch the sensor's heater and edit its alert limits. Initialize must
 * run once the application layer reports the system as loaded. It fills the labels through four
 * update helpers, each reading from the shared SensorViewerControl.AppLayerManager. Separately
 * from Initialize, a 200 ms timer polls the alert status register and colours two alert labels;
 * the timer is stopped when the window handle is destroyed. The heater and alert actions cast the
 * manager's SensorProduct to MonsunProduct, so they need a Monsun product to be connected.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using UsbSensorViewerGUI.Source.ProductForms;
using SensorViewer;

namespace SensorViewerGUI
{
    /// <summary>
    /// Represents a general product control for Monsun based sensors.
    /// </summary>
    public partial class MonsunProductControl : ProductControl
    {
        #region Constructors

        /// <summary>
        /// Default Constructor.
        /// </summary>
        public MonsunProductControl()
            : base()
        {
            // Builds the child controls and wires their events. The status-register timer is
            // created enabled here, so polling starts as soon as the control exists, not when
            // Initialize runs.
            InitializeComponent();
        }

        #endregion

        #region ProductControl implementation

        /// <summary>
        /// Initialize the control.
        /// </summary>
        public override void Initialize()
        {
            // Check if the system is built up
            if ((SensorViewerControl.AppLayerManager == null) ||
                (SensorViewerControl.AppLayerManager.SystemLoaded == false))
            {
                // Without a loaded system nothing is read and the labels keep the designer's "-"
                // text. The Idle handler is not attached, so detaching it later in Deinitialize
                // has no effect.
                return; // Do nothing
            }

            // Each update helper catches and reports its own errors, so one failing read does not
            // skip the ones after it. This handler only sees what escapes them.
            try
            {
                // Attach idle event handler
                Application.Idle += new EventHandler(Application_Idle);

                // Update the product information values
                this.UpdateProductSerial();
                this.UpdateProductType();
                this.UpdateComHardwareType();
                this.UpdateI2CAddress();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Deinitialize the control.
        /// </summary>
        public override void Deinitialize()
        {
            // Detach idle event handler
            Application.Idle -= new EventHandler(Application_Idle);
            // Removing a newly created delegate still detaches the handler added in Initialize,
            // because delegates compare equal by target and method. DoEvents then processes the
            // messages already queued.
            Application.DoEvents();
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Resizes the control.
        /// </summary>
        private void ResizeControl()
        {
            // Update all child controls sizes and locations
            // on parent control resize and move event
            this.SuspendLayout();

            // Update the layout
            this.ResumeLayout(true);
        }

        /// <summary>
        /// Updates the _LblSerialVal control.
        /// </summary>
        private void UpdateProductSerial()
        {
            try
            {
                AppLayerError.Type Error;
                UInt64 Serial;
                // The cast throws InvalidCastException when the connected product is not a
                // MonsunProduct; the catch below turns that into a message box.
                MonsunProduct MonProd = 
                    (MonsunProduct)SensorViewerControl.AppLayerManager.SensorProduct;
                // Failures from the device come back as an error code rather than as an exception,
                // so both outcomes must be handled here.
                Error = MonProd.GetProductSerial(out Serial);
                if (Error == AppLayerError.Type.NoError)
                {
                    // X8 pads to at least eight upper-case hex digits. For example, a serial of
                    // 6699 (0x1A2B) shows as 0x00001A2B, while a value above 0xFFFFFFFF shows all
                    // of its digits.
                    _LblSerialVal.Text = "0x" + Serial.ToString("X8");
                    WriteToolStripStatusLable("OK", false);
                }
                else
                {
                    // On a read error the label is reset to "-" and the translated error goes to
                    // the status strip with the error flag set.
                    _LblSerialVal.Text = "-";
                    WriteToolStripStatusLable("Error: " + 
                        AppLayerError.Translate(Error), true);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", 
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Updates the _LblSensorVal control.
        /// </summary>
        private void UpdateProductType()
        {
            // Update product type
            try
            {
                // Unlike the other helpers, a failure here leaves the label with whatever text it
                // already had.
                _LblSensorVal.Text = EnumHelper.GetDescription(
                    SensorViewerControl.AppLayerManager.ProductType);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Updates the _LblInterfaceVal control.
        /// </summary>
        private void UpdateComHardwareType()
        {
            // Update COM hardware type
            try
            {
                _LblInterfaceVal.Text = EnumHelper.GetDescription(
                    SensorViewerControl.AppLayerManager.ComHwType);
            }
            catch (Exception ex)
            {
                _LblInterfaceVal.Text = "-";
                MessageBox.Show(ex.Message, "Error",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Fills the I2C configuration information.
        /// </summary>
        private void UpdateI2CAddress()
        {
            // Update I2C address
            try
            {
                
                // The exact runtime type is compared, so a subclass of ComProtocolConfigI2c is
                // also rejected. A null configuration throws NullReferenceException, which the
                // catch below reports the same way.
                if(SensorViewerControl.AppLayerManager.ComProtocolConfig.GetType() != typeof(ComProtocolConfigI2c))
                {
                    throw new Exception("MonsunProductControl.UpdateI2CAddress: I2C COM protocol configuration expected.");
                }

                // The address is shown with its default ToString, with no hex formatting.
                _LblI2CAdrVal.Text = ((ComProtocolConfigI2c)SensorViewerControl.AppLayerManager.ComProtocolConfig).I2cAddress.ToString();
            }
            catch (Exception ex)
            {
                _LblI2CAdrVal.Text = "-";
                MessageBox.Show(ex.Message, "Error",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Handles the Resize and Move event of the control.
        /// </summary>
        /// <param name="sender">Object that triggers the event.</param>
        /// <param name="e">Extended event arguments.</param>
        private void MonsunProductControl_Resize(object sender, EventArgs e)
        {
            // Update all child controls sizes and locations.
            ResizeControl();
        }

        /// <summary>
        /// Handles the Application.Idle event of the control.
        /// </summary>
        /// <param name="sender">Object that triggers the event.</param>
        /// <param name="e">Extended event arguments.</param>
        private void Application_Idle(object sender, EventArgs e)
        {
            // Idle is raised whenever the message queue empties, possibly before the manager
            // exists, so this null check guards every access after it.
            if (SensorViewerControl.AppLayerManager == null)
            {
                return;
            }

            if (SensorViewerControl.AppLayerManager.SensorProduct != null)
            {
            }
        }

        /// <summary>
        /// Button clicked event handler.
        /// </summary>
        /// <param name="sender">Object that triggers the event.</param>
        /// <param name="e">Extended event arguments.</param>
        private void button1_Click(object sender, EventArgs e)
        {
            
        }

        #endregion

        /// <summary>
        /// Each change of Checked, whether by the user or from code, sends exactly one enable or
        /// disable command. The cast requires a MonsunProduct.
        /// </summary>
        private void _CbxHeater_CheckedChanged(object sender, EventArgs e)
        {
            if (_CbxHeater.Checked)
            {
                ((MonsunProduct)SensorViewerControl.AppLayerManager.SensorProduct).EnableHeater();
            }
            else
            {
                ((MonsunProduct)SensorViewerControl.AppLayerManager.SensorProduct).DisableHeater();
            }
        }

        private void _TimReadStatusRegister_Tick(object sender, EventArgs e)
        {
            // Runs every 200 ms. Any exception is swallowed, such as a null manager, no product,
            // or a product that is not a MonsunProduct, so the labels keep their last colours.
            try
            {
                AppLayerError.Type Error;
                UInt16 StatusReg;
                Error = ((MonsunProduct)SensorViewerControl.AppLayerManager.SensorProduct).
                    ReadRegister(MonsunSensor.MonsunRegID.SysStatReg, out StatusReg);
                if (Error == AppLayerError.Type.NoError)
                {
                    // Bit 11 (mask 0x0800) drives the humidity label and bit 10 (mask 0x0400)
                    // drives the temperature label, tested independently. For example, 0x0C00
                    // turns both labels red, and 0x0400 turns only the temperature label red.
                    if ((StatusReg & 0x0800) == 0x0800)
                    {
                        _LabHumiAlert.BackColor = System.Drawing.Color.Red;
                    }
                    else
                    {
                        _LabHumiAlert.BackColor = System.Drawing.Color.LightGray;
                    }
                    if ((StatusReg & 0x0400) == 0x0400)
                    {
                        _LabTempAlert.BackColor = System.Drawing.Color.Red;
                    }
                    else
                    {
                        _LabTempAlert.BackColor = System.Drawing.Color.LightGray;
                    }
                }
                else
                {
                    // A failed register read resets both indicators to grey.
                    _LabHumiAlert.BackColor = System.Drawing.Color.LightGray;
                    _LabTempAlert.BackColor = System.Drawing.Color.LightGray;
                }
            }
            catch 
            {
                
            }
            
        }

        /// <summary>
        /// Reads all four alert limits from the sensor and shows them in the dialog for the first
        /// two measurements. Only when the user presses OK are all four limits written back. Each
        /// ReadAlertLimits call returns one temperature value and one humidity value for a single
        /// limit kind.
        /// </summary>
        private void _BtnAlertConfig_Click(object sender, EventArgs e)
        {
            UsbSensorViewerGUI.Source.ProductForms.MonsunAlertConfig MAConfig = 
                new UsbSensorViewerGUI.Source.ProductForms.MonsunAlertConfig();
            MeasureInfo MeasInfo;
            MonsunProdMeasureID MeasID;
            // read low alert set
            float TempLowSet;
            float HumiLowSet;

            ((MonsunProduct)SensorViewerControl.AppLayerManager.SensorProduct).
                ReadAlertLimits(MonsunSensor.MonsunAlertLimitID.LowSetLimit, out TempLowSet, out HumiLowSet);

            // read low alert clear
            float TempLowClear;
            float HumiLowClear;
            ((MonsunProduct)SensorViewerControl.AppLayerManager.SensorProduct).
                ReadAlertLimits(MonsunSensor.MonsunAlertLimitID.LowClearLimit, out TempLowClear, out HumiLowClear);

            // read high alert set
            float TempHighSet;
            float HumiHighSet;
            ((MonsunProduct)SensorViewerControl.AppLayerManager.SensorProduct).
                ReadAlertLimits(MonsunSensor.MonsunAlertLimitID.HighSetLimit, out TempHighSet, out HumiHighSet);

            // read high alert clear
            float TempHighClear;
            float HumiHighClear;
            ((MonsunProduct)SensorViewerControl.AppLayerManager.SensorProduct).
                ReadAlertLimits(MonsunSensor.MonsunAlertLimitID.HighClearLimit, out TempHighClear, out HumiHighClear);

            // store read values for first both available measurements (indices 0,1)   
            // loop for measurement type and available measurement types
            for (int i = 0; i < 2; i++)
            {
                // Indices 0 and 1 are taken as the sensor's first two measurements. Each is
                // matched by its ID, so the humidity or temperature set lands in the dialog slot
                // of that measurement, whatever order they come in.
                SensorViewerControl.AppLayerManager.SensorProduct.GetMeasureInfo(i, out MeasInfo);
                MeasID = ((MonsunProdMeasType)MeasInfo.ProdMeasType).ID;
                // Init receives the measurement ID before the four limits are assigned to the
                // slot.
                MAConfig.AlertLimits[i].Init(MeasID);
                switch (MeasID)
                {
                    case MonsunProdMeasureID.HumiMeasTicksRH:
                    case MonsunProdMeasureID.HumiMeasPercentRH:
                        MAConfig.AlertLimits[i].LimitLowSet = HumiLowSet;
                        MAConfig.AlertLimits[i].LimitLowClear = HumiLowClear;
                        MAConfig.AlertLimits[i].LimitHighSet = HumiHighSet;
                        MAConfig.AlertLimits[i].LimitHighClear = HumiHighClear;
                        break;

                    case MonsunProdMeasureID.TempMeasTickST:
                    case MonsunProdMeasureID.TempMeasCelsius:
                    case MonsunProdMeasureID.TempMeasFahrenheit:
                        MAConfig.AlertLimits[i].LimitLowSet = TempLowSet;
                        MAConfig.AlertLimits[i].LimitLowClear = TempLowClear;
                        MAConfig.AlertLimits[i].LimitHighSet = TempHighSet;
                        MAConfig.AlertLimits[i].LimitHighClear = TempHighClear;
                        break;

                    default:
                        // Any other ID throws before the dialog opens, so nothing is written to
                        // the sensor.
                        throw new Exception("MonsunProduct.ReadAlertLimits: unknown MonsunProdMeasureID enum.");
                }
            }


            // ShowDialog blocks until the dialog closes. Every result other than OK falls through
            // the switch and writes nothing.
            DialogResult Result = MAConfig.ShowDialog();
            switch (Result)
            {
                case DialogResult.OK: // write alert configuration
                    // The dialog values are copied back into the same locals by ID. A quantity
                    // with no slot at index 0 or 1 keeps the value read at the start, so it is
                    // written back unchanged. If both indices share one quantity, index 1 wins.
                    for (int i = 0; i < 2; i++)
                    {
                        SensorViewerControl.AppLayerManager.SensorProduct.GetMeasureInfo(i, out MeasInfo);
                        MeasID = ((MonsunProdMeasType)MeasInfo.ProdMeasType).ID;
                        switch (MeasID)
                        {
                            case MonsunProdMeasureID.HumiMeasTicksRH:
                            case MonsunProdMeasureID.HumiMeasPercentRH:
                                HumiLowSet = MAConfig.AlertLimits[i].LimitLowSet;
                                HumiLowClear = MAConfig.AlertLimits[i].LimitLowClear;
                                HumiHighSet = MAConfig.AlertLimits[i].LimitHighSet;
                                HumiHighClear = MAConfig.AlertLimits[i].LimitHighClear;
                                break;

                            case MonsunProdMeasureID.TempMeasTickST:
                            case MonsunProdMeasureID.TempMeasCelsius:
                            case MonsunProdMeasureID.TempMeasFahrenheit:
                                TempLowSet = MAConfig.AlertLimits[i].LimitLowSet;
                                TempLowClear = MAConfig.AlertLimits[i].LimitLowClear;
                                TempHighSet = MAConfig.AlertLimits[i].LimitHighSet;
                                TempHighClear = MAConfig.AlertLimits[i].LimitHighClear;
                                break;

                            default:
                                // An unknown ID throws here before any of the four writes below
                                // begins.
                                throw new Exception("MonsunProduct.ReadAlertLimits: unknown MonsunProdMeasureID enum.");
                        }
                    }
                    // write low alert set
                    ((MonsunProduct)SensorViewerControl.AppLayerManager.SensorProduct).
                        WriteAlertLimits(MonsunSensor.MonsunAlertLimitID.LowSetLimit, TempLowSet, HumiLowSet);

                    // write low alert clear
                    ((MonsunProduct)SensorViewerControl.AppLayerManager.SensorProduct).
                        WriteAlertLimits(MonsunSensor.MonsunAlertLimitID.LowClearLimit, TempLowClear, HumiLowClear);

                    // write high alert set
                    ((MonsunProduct)SensorViewerControl.AppLayerManager.SensorProduct).
                        WriteAlertLimits(MonsunSensor.MonsunAlertLimitID.HighSetLimit, TempHighSet, HumiHighSet);

                    // write high alert clear
                    ((MonsunProduct)SensorViewerControl.AppLayerManager.SensorProduct).
                        WriteAlertLimits(MonsunSensor.MonsunAlertLimitID.HighClearLimit, TempHighClear, HumiHighClear);

                    break;
            }
        }

        /// <summary>
        /// OnHandleDestroyed event handler.
        /// </summary>
        /// <param name="e">Extended arguments.</param>
        protected override void OnHandleDestroyed(EventArgs e)
        {
            // Stops the polling timer once the window handle is gone, so Tick no longer touches
            // the labels or the sensor.
            _TimReadStatusRegister.Enabled = false;
            base.OnHandleDestroyed(e);
        }
    }
}
