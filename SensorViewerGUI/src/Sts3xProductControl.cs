/*
 * Fills a product panel with the sensor's type, serial number, interface and bus address, switches
 * its heater and shows a live alert indicator. Initialize does nothing until the application layer
 * reports its system loaded, then reads each detail once through separate update methods that each
 * catch their own errors. A 200 ms timer polls the status register from construction until the
 * handle is destroyed and colors the alert label. The alert button reads all four thresholds, lets
 * the Sts3xAlertLimit panel inside Sts3xAlertConfig edit them in the current measurement unit, and
 * writes them back on OK. Every sensor call goes through the shared
 * SensorViewerControl.AppLayerManager and casts its product to MonsunSTS3xProduct.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using UsbSensorViewerGUI.Source.ProductForms;
using SensorViewer;

namespace SensorViewerGUI
{    
    public class Sts3xProductControl : ProductControl
    {
        #region Fields

        private System.Windows.Forms.GroupBox _GroupBox;
        private System.Windows.Forms.Label _LblI2CAdrVal;
        private System.Windows.Forms.Label _LblI2CAdr;
        private System.Windows.Forms.Label _LblSerialVal;
        private System.Windows.Forms.Label _LblSerial;
        private System.Windows.Forms.Label _LblInterfaceVal;
        private System.Windows.Forms.Label _LblSensorVal;
        private System.Windows.Forms.Label _LblInterface;
        private System.Windows.Forms.Label _LblSensor;
        private System.Windows.Forms.CheckBox _CbxHeater;
        private System.Windows.Forms.Label _LabTempAlert;
        /// <summary>
        /// The designer enables it with a 200 ms interval, so polling starts as soon as the control
        /// exists, before Initialize runs.
        /// </summary>
        private System.Windows.Forms.Timer _TimReadStatusRegister;
        private System.Windows.Forms.Button _BtnAlertConfig;
        private System.ComponentModel.IContainer components = null;
        #endregion

        #region Constructors
        /// <summary>
        ///     Constructors.
        /// </summary>
        public Sts3xProductControl()
        {
            InitializeComponent();
        }
        #endregion

        #region Overloaded methods

        public override void Initialize()
        {
            // Returns without subscribing or reading anything when there is no manager or its
            // system is not loaded, so the labels keep their "-" placeholders.
            if (SensorViewerControl.AppLayerManager == null || SensorViewerControl.AppLayerManager.SystemLoaded == false) return;

            try
            {
                // Each call adds another Idle handler and Deinitialize removes one, so the two
                // calls must be paired.
                Application.Idle += new EventHandler(Application_Idle);

                // Each update catches its own exceptions, so one failing detail does not stop the
                // others from being filled.
                UpdateProductSerial();
                UpdateProductType();
                UpdateComHardwareType();
                UpdateI2CAddress();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "Error",
                       System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }

        public override void Deinitialize()
        {
            // A fresh delegate removes the earlier one because delegates compare equal by target
            // and method.
            Application.Idle -= new EventHandler(Application_Idle);
            Application.DoEvents();
        }
        #endregion

        #region Class Methods

        /// <summary>
        /// Forces a layout pass by suspending and resuming layout. It runs on both Move and Resize.
        /// </summary>
        private void ResizeControl()
        {
            this.SuspendLayout();

            this.ResumeLayout(true);
        }

        private void UpdateProductSerial()
        {
            try
            {
                // Sensor ID
                AppLayerError.Type status;
                UInt64 uiSerialNumber;
                // The cast throws InvalidCastException if the loaded product is another type, and
                // the catch below shows that in a message box.
                status = ((MonsunSTS3xProduct)SensorViewerControl.AppLayerManager.SensorProduct).GetProductSerial(out uiSerialNumber);

                if (status == AppLayerError.Type.NoError)
                {
                    // X8 pads to at least eight uppercase hex digits: 0x1A2B shows as 0x00001A2B,
                    // while a wider 64-bit serial shows all of its digits.
                    _LblSerialVal.Text = "0x" + uiSerialNumber.ToString("X8");
                    // On success the status bar gets OK with the error flag false. A failed status
                    // is translated and passed with the flag true.
                    WriteToolStripStatusLable("OK", false);
                }
                else
                {
                    _LblSerialVal.Text = "-";
                    WriteToolStripStatusLable("Error: " + AppLayerError.Translate(status), true);
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "Error",
                       System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }

        private void UpdateProductType()
        {
            try
            {
                // Sensor Name (type)
                _LblSensorVal.Text = EnumHelper.GetDescription(SensorViewerControl.AppLayerManager.ProductType);
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "Error",
                       System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }

        private void UpdateComHardwareType()
        {
            try
            {
                _LblInterfaceVal.Text = EnumHelper.GetDescription(SensorViewerControl.AppLayerManager.ComHwType);
            }
            catch (Exception ex)
            {
                _LblInterfaceVal.Text = "-";

                System.Windows.Forms.MessageBox.Show(ex.Message, "Error",
                       System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }

        private void UpdateI2CAddress()
        {
            try
            {
                // The exact type is compared, so a subclass of ComProtocolConfigI2c is rejected. A
                // null config throws from GetType and also lands in the catch.
                if (SensorViewerControl.AppLayerManager.ComProtocolConfig.GetType() != typeof(ComProtocolConfigI2c))
                {
                    throw new Exception("Sts3xProductControl.UpdateI2CAddress: I2C COM protocol configuration expected.");
                }

                _LblI2CAdrVal.Text = ((ComProtocolConfigI2c)SensorViewerControl.AppLayerManager.ComProtocolConfig).I2cAddress.ToString();
            }
            catch (Exception ex)
            {
                _LblI2CAdrVal.Text = "-";

                System.Windows.Forms.MessageBox.Show(ex.Message, "Error",
                       System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }
        #endregion

        #region Event Methods
        private void Sts3xProductControl_Resize(object sender, EventArgs e)
        {
            ResizeControl();
        }

        /// <summary>
        /// Runs whenever the message loop goes idle while Initialize's subscription is active, and
        /// only checks that a manager and a product exist.
        /// </summary>
        private void Application_Idle(object sender, EventArgs e)
        {
            if (SensorViewerControl.AppLayerManager == null) return;
            if (SensorViewerControl.AppLayerManager.SensorProduct == null) return;
        }

        private void button1_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Every change of Checked, including one made in code, sends the matching command to the
        /// sensor. Nothing here catches exceptions.
        /// </summary>
        private void _CbxHeater_CheckedChanged(object sender, EventArgs e)
        {
            if (_CbxHeater.Checked)
            {
                ((MonsunSTS3xProduct)SensorViewerControl.AppLayerManager.SensorProduct).EnableHeater();
            }
            else
            {
                ((MonsunSTS3xProduct)SensorViewerControl.AppLayerManager.SensorProduct).DisableHeater();
            }
        }

        /// <summary>
        /// The empty catch swallows every failure, including the null manager seen before a system
        /// is loaded, and leaves the label's color as it was.
        /// </summary>
        private void _TimReadStatusRegister_Tick(object sender, EventArgs e)
        {
            try
            {
                AppLayerError.Type error;
                error = ((MonsunSTS3xProduct)SensorViewerControl.AppLayerManager.SensorProduct).ReadRegister(MonsunSensor.MonsunRegID.SysStatReg, out ushort status);
                if(error == AppLayerError.Type.NoError)
                {
                    // Only bit 0x0400 is tested: 0x8410 & 0x0400 = 0x0400 turns the label red,
                    // while 0x8010 gives 0 and light gray.
                    if ((status & 0x0400) == 0x0400)
                    {
                        _LabTempAlert.BackColor = Color.Red;
                    }
                    else
                    {
                        _LabTempAlert.BackColor = Color.LightGray;
                    }
                }
                else
                {
                    // A failed read shows no alert rather than keeping the previous color.
                    _LabTempAlert.BackColor = Color.LightGray;
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Reads, edits and writes back all four limits. Nothing here catches exceptions, so an
        /// unknown unit ID throws out of the click.
        /// </summary>
        private void _BtnAlertConfig_Click(object sender, EventArgs e)
        {
            Sts3xAlertConfig dlg = new Sts3xAlertConfig();

            ((MonsunSTS3xProduct)SensorViewerControl.AppLayerManager.SensorProduct).ReadAlertLimits(MonsunSensor.MonsunAlertLimitID.LowSetLimit, out float limitLowSet);
            ((MonsunSTS3xProduct)SensorViewerControl.AppLayerManager.SensorProduct).ReadAlertLimits(MonsunSensor.MonsunAlertLimitID.LowClearLimit, out float limitLowClear);
            ((MonsunSTS3xProduct)SensorViewerControl.AppLayerManager.SensorProduct).ReadAlertLimits(MonsunSensor.MonsunAlertLimitID.HighSetLimit, out float limitHighSet);
            ((MonsunSTS3xProduct)SensorViewerControl.AppLayerManager.SensorProduct).ReadAlertLimits(MonsunSensor.MonsunAlertLimitID.HighClearLimit, out float limitHighClear);

            // The type of measurement 0 decides the unit, so the limits read from the sensor go
            // into spinners set up for whatever unit that measurement currently uses.
            SensorViewerControl.AppLayerManager.SensorProduct.GetMeasureInfo(0, out MeasureInfo measInfo);

            Sts3xProdMeasureID measId = ((Sts3xProdMeasType)measInfo.ProdMeasType).ID;

            // Must come before the assignments below, since it sets the range that each setter is
            // checked against.
            dlg.AlertLimits.Init(measId);
            
            switch (measId)
            {
                case Sts3xProdMeasureID.TempMeasCelsius:
                case Sts3xProdMeasureID.TempMeasFahrenheit:
                case Sts3xProdMeasureID.TempMeasTickST:
                    dlg.AlertLimits.LimitLowSet = limitLowSet;
                    dlg.AlertLimits.LimitLowClear = limitLowClear;
                    dlg.AlertLimits.LimitHighSet = limitHighSet;
                    dlg.AlertLimits.LimitHighClear = limitHighClear;
                    break;
                default:
                    throw new Exception("MonsunSTS3xProduct.ReadAlertLimits: unknown Sts3xProdMeasureID enum.");
            }

            // ShowDialog runs a modal message loop, so the status timer keeps polling while the
            // dialog is open.
            DialogResult diagRes = dlg.ShowDialog();

            if (diagRes != DialogResult.OK) return;

            // Measure info is read again after OK, and the same unknown-ID check repeats before
            // anything is written to the sensor.
            SensorViewerControl.AppLayerManager.SensorProduct.GetMeasureInfo(0, out measInfo);

            measId = ((Sts3xProdMeasType)measInfo.ProdMeasType).ID;

            // The edited values are then written in the order low set, low clear, high set, high
            // clear.
            switch (measId)
            {
                case Sts3xProdMeasureID.TempMeasCelsius:
                case Sts3xProdMeasureID.TempMeasFahrenheit:
                case Sts3xProdMeasureID.TempMeasTickST:
                    limitLowSet = dlg.AlertLimits.LimitLowSet;
                    limitLowClear = dlg.AlertLimits.LimitLowClear;
                    limitHighSet = dlg.AlertLimits.LimitHighSet;
                    limitHighClear = dlg.AlertLimits.LimitHighClear;
                    break;
                default:
                    throw new Exception("MonsunSTS3xProduct.ReadAlertLimits: unknown Sts3xProdMeasureID enum.");
            }

            ((MonsunSTS3xProduct)SensorViewerControl.AppLayerManager.SensorProduct).WriteAlertLimits(MonsunSensor.MonsunAlertLimitID.LowSetLimit, limitLowSet);
            ((MonsunSTS3xProduct)SensorViewerControl.AppLayerManager.SensorProduct).WriteAlertLimits(MonsunSensor.MonsunAlertLimitID.LowClearLimit, limitLowClear);
            ((MonsunSTS3xProduct)SensorViewerControl.AppLayerManager.SensorProduct).WriteAlertLimits(MonsunSensor.MonsunAlertLimitID.HighSetLimit, limitHighSet);
            ((MonsunSTS3xProduct)SensorViewerControl.AppLayerManager.SensorProduct).WriteAlertLimits(MonsunSensor.MonsunAlertLimitID.HighClearLimit, limitHighClear);
        }
        #endregion
        #region 
        protected override void OnHandleDestroyed(EventArgs e)
        {
            // Stops polling once the window handle is gone, so no tick reads the sensor or touches
            // the label afterwards.
            _TimReadStatusRegister.Enabled = false;
            base.OnHandleDestroyed(e);
        }
        #endregion

        #region Component Designer generated code

        /// <summary>
        /// components owns the status timer, so disposing it here also disposes the timer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this._GroupBox = new System.Windows.Forms.GroupBox();
            this._BtnAlertConfig = new System.Windows.Forms.Button();
            this._LabTempAlert = new System.Windows.Forms.Label();
            this._CbxHeater = new System.Windows.Forms.CheckBox();
            this._LblI2CAdrVal = new System.Windows.Forms.Label();
            this._LblI2CAdr = new System.Windows.Forms.Label();
            this._LblSerialVal = new System.Windows.Forms.Label();
            this._LblSerial = new System.Windows.Forms.Label();
            this._LblInterfaceVal = new System.Windows.Forms.Label();
            this._LblSensorVal = new System.Windows.Forms.Label();
            this._LblInterface = new System.Windows.Forms.Label();
            this._LblSensor = new System.Windows.Forms.Label();
            this._TimReadStatusRegister = new System.Windows.Forms.Timer(this.components);
            this._GroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // _GroupBox
            // 
            this._GroupBox.Controls.Add(this._BtnAlertConfig);
            this._GroupBox.Controls.Add(this._LabTempAlert);
            this._GroupBox.Controls.Add(this._CbxHeater);
            this._GroupBox.Controls.Add(this._LblI2CAdrVal);
            this._GroupBox.Controls.Add(this._LblI2CAdr);
            this._GroupBox.Controls.Add(this._LblSerialVal);
            this._GroupBox.Controls.Add(this._LblSerial);
            this._GroupBox.Controls.Add(this._LblInterfaceVal);
            this._GroupBox.Controls.Add(this._LblSensorVal);
            this._GroupBox.Controls.Add(this._LblInterface);
            this._GroupBox.Controls.Add(this._LblSensor);
            this._GroupBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this._GroupBox.ForeColor = System.Drawing.Color.Gray;
            this._GroupBox.Location = new System.Drawing.Point(0, 0);
            this._GroupBox.Name = "_GroupBox";
            this._GroupBox.Size = new System.Drawing.Size(417, 90);
            this._GroupBox.TabIndex = 0;
            this._GroupBox.TabStop = false;
            this._GroupBox.Text = "Product Settings";
            // 
            // _BtnAlertConfig
            // 
            this._BtnAlertConfig.ForeColor = System.Drawing.Color.Black;
            this._BtnAlertConfig.Location = new System.Drawing.Point(191, 59);
            this._BtnAlertConfig.Name = "_BtnAlertConfig";
            this._BtnAlertConfig.Size = new System.Drawing.Size(103, 23);
            this._BtnAlertConfig.TabIndex = 17;
            this._BtnAlertConfig.Text = "Config. Alert Limits";
            this._BtnAlertConfig.UseVisualStyleBackColor = true;
            this._BtnAlertConfig.Click += new System.EventHandler(this._BtnAlertConfig_Click);
            // 
            // _LabTempAlert
            // 
            this._LabTempAlert.BackColor = System.Drawing.Color.LightGray;
            this._LabTempAlert.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._LabTempAlert.ForeColor = System.Drawing.Color.White;
            this._LabTempAlert.Location = new System.Drawing.Point(300, 59);
            this._LabTempAlert.Name = "_LabTempAlert";
            this._LabTempAlert.Size = new System.Drawing.Size(72, 23);
            this._LabTempAlert.TabIndex = 16;
            this._LabTempAlert.Text = "Temp. Alert";
            this._LabTempAlert.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // _CbxHeater
            // 
            this._CbxHeater.AutoSize = true;
            this._CbxHeater.ForeColor = System.Drawing.Color.Black;
            this._CbxHeater.Location = new System.Drawing.Point(192, 31);
            this._CbxHeater.Name = "_CbxHeater";
            this._CbxHeater.Size = new System.Drawing.Size(58, 17);
            this._CbxHeater.TabIndex = 14;
            this._CbxHeater.Text = "Heater";
            this._CbxHeater.UseVisualStyleBackColor = true;
            this._CbxHeater.CheckedChanged += new System.EventHandler(this._CbxHeater_CheckedChanged);
            // 
            // _LblI2CAdrVal
            // 
            this._LblI2CAdrVal.ForeColor = System.Drawing.SystemColors.ControlText;
            this._LblI2CAdrVal.Location = new System.Drawing.Point(80, 64);
            this._LblI2CAdrVal.Name = "_LblI2CAdrVal";
            this._LblI2CAdrVal.Size = new System.Drawing.Size(102, 13);
            this._LblI2CAdrVal.TabIndex = 10;
            this._LblI2CAdrVal.Text = "-";
            // 
            // _LblI2CAdr
            // 
            this._LblI2CAdr.AutoSize = true;
            this._LblI2CAdr.ForeColor = System.Drawing.SystemColors.ControlText;
            this._LblI2CAdr.Location = new System.Drawing.Point(7, 64);
            this._LblI2CAdr.Name = "_LblI2CAdr";
            this._LblI2CAdr.Size = new System.Drawing.Size(67, 13);
            this._LblI2CAdr.TabIndex = 8;
            this._LblI2CAdr.Text = "I2C Address:";
            // 
            // _LblSerialVal
            // 
            this._LblSerialVal.ForeColor = System.Drawing.SystemColors.ControlText;
            this._LblSerialVal.Location = new System.Drawing.Point(80, 32);
            this._LblSerialVal.Name = "_LblSerialVal";
            this._LblSerialVal.Size = new System.Drawing.Size(102, 13);
            this._LblSerialVal.TabIndex = 6;
            this._LblSerialVal.Text = "-";
            // 
            // _LblSerial
            // 
            this._LblSerial.ForeColor = System.Drawing.SystemColors.ControlText;
            this._LblSerial.Location = new System.Drawing.Point(7, 32);
            this._LblSerial.Name = "_LblSerial";
            this._LblSerial.Size = new System.Drawing.Size(76, 13);
            this._LblSerial.TabIndex = 4;
            this._LblSerial.Text = "Serial Number:";
            // 
            // _LblInterfaceVal
            // 
            this._LblInterfaceVal.ForeColor = System.Drawing.SystemColors.ControlText;
            this._LblInterfaceVal.Location = new System.Drawing.Point(80, 48);
            this._LblInterfaceVal.Name = "_LblInterfaceVal";
            this._LblInterfaceVal.Size = new System.Drawing.Size(102, 13);
            this._LblInterfaceVal.TabIndex = 3;
            this._LblInterfaceVal.Text = "-";
            // 
            // _LblSensorVal
            // 
            this._LblSensorVal.ForeColor = System.Drawing.SystemColors.ControlText;
            this._LblSensorVal.Location = new System.Drawing.Point(80, 16);
            this._LblSensorVal.Name = "_LblSensorVal";
            this._LblSensorVal.Size = new System.Drawing.Size(102, 13);
            this._LblSensorVal.TabIndex = 2;
            this._LblSensorVal.Text = "-";
            // 
            // _LblInterface
            // 
            this._LblInterface.AutoSize = true;
            this._LblInterface.ForeColor = System.Drawing.SystemColors.ControlText;
            this._LblInterface.Location = new System.Drawing.Point(7, 48);
            this._LblInterface.Name = "_LblInterface";
            this._LblInterface.Size = new System.Drawing.Size(52, 13);
            this._LblInterface.TabIndex = 1;
            this._LblInterface.Text = "Interface:";
            // 
            // _LblSensor
            // 
            this._LblSensor.ForeColor = System.Drawing.SystemColors.ControlText;
            this._LblSensor.Location = new System.Drawing.Point(7, 16);
            this._LblSensor.Name = "_LblSensor";
            this._LblSensor.Size = new System.Drawing.Size(56, 13);
            this._LblSensor.TabIndex = 0;
            this._LblSensor.Text = "Sensor:";
            // 
            // _TimReadStatusRegister
            // 
            this._TimReadStatusRegister.Enabled = true;
            this._TimReadStatusRegister.Interval = 200;
            this._TimReadStatusRegister.Tick += new System.EventHandler(this._TimReadStatusRegister_Tick);
            // 
            // Sts3xProductControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._GroupBox);
            this.Name = "Sts3xProductControl";
            this.Size = new System.Drawing.Size(417, 90);
            this.Move += new System.EventHandler(this.Sts3xProductControl_Resize);
            this.Resize += new System.EventHandler(this.Sts3xProductControl_Resize);
            this._GroupBox.ResumeLayout(false);
            this._GroupBox.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion

    }
}
