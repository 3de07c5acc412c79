/*
 * Fills a settings panel with the sensor's product type, interface and bus address, and keeps a
 * resolution picker in sync with the sensor product held by SensorViewerControl.AppLayerManager.
 * Initialize must run once the system is loaded. It fills the labels and the picker, then
 * subscribes to Application.Idle and two sensor product events, which Deinitialize removes again.
 * The picker is refilled from the sensor whenever a channel measurement is set or the measurement
 * thread stops, and the Idle handler disables it while that thread runs. A user's pick goes
 * straight to the sensor through SetResolution, and the outcome is written to the status strip.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using SensorViewer;

namespace SensorViewerGUI
{
    /// <summary>
    /// This product type configuration control is compatible with:
    ///  - ARI-x. sensor modules
    /// </summary>
    public partial class ArielProductControl : ProductControl
    {
        #region private

        /// <summary>
        /// Holds the list last returned by GetPossibleResolutions. It is replaced on every refill,
        /// never appended to, so the combo box items mirror it one to one.
        /// </summary>
        private List<int> _AvailableResolutions = new List<int>();
        #endregion

        #region ctr
        public ArielProductControl()
        {
            InitializeComponent();
        }
        #endregion

        #region methods

        public override void Initialize()
        {
            // Nothing is filled or subscribed when the manager is missing or not loaded, so the
            // labels keep their designer text "-".
            if ((SensorViewerControl.AppLayerManager == null) ||
                (!SensorViewerControl.AppLayerManager.SystemLoaded))
                return;
            try
            {
                // Subscribed first so the picker's enabled state follows the measurement thread
                // even if a later step throws into the catch below.
                Application.Idle += Application_Idle;
                SetResolutionsInComboBox();
                UpdateProductSerial();
                UpdateProductArticleCode();
                UpdateProductType();
                UpdateComHardwareType();
                UpdateI2CAddress();

                // The two event subscriptions come last, so an exception thrown earlier in this
                // block skips them and the picker then gets no automatic refills.
                SensorViewerControl.AppLayerManager.SensorProduct._MeasurementOnChannelSetEvent +=
                    MeasurementOnChannelSetEventHandler;
                SensorViewerControl.AppLayerManager.SensorProduct._AfterMeasureThreadStopedEvent +=
                    AfterMeasureThreadStopedEventHandler;

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        public override void Deinitialize(){
            // Removes the same three handlers that Initialize added.
            Application.Idle -= Application_Idle;
            SensorViewerControl.AppLayerManager.SensorProduct._MeasurementOnChannelSetEvent -=
                MeasurementOnChannelSetEventHandler;
            SensorViewerControl.AppLayerManager.SensorProduct._AfterMeasureThreadStopedEvent -=
                AfterMeasureThreadStopedEventHandler;
            // Processes messages that are still queued before returning to the caller.
            Application.DoEvents();
        }

        private void ResizeControl()
        {
            SuspendLayout();
            
            ResumeLayout(true);
        }

        /// <summary>
        /// Změna rozlišení měření.
        /// </summary>
        private void SelectResolution(int aResolution)
        {
            try
            {
                // error starts as NoError, so when there is no current measurement type nothing is
                // sent and the status still shows "OK".
                AppLayerError.Type error = AppLayerError.Type.NoError; ;

                if ((SensorViewerControl.AppLayerManager == null) ||
                    (!SensorViewerControl.AppLayerManager.SystemLoaded))
                    return;

                // The resolution is applied to the measurement type returned for argument 0.
                ProdMeasType MeasurementType = SensorViewerControl.AppLayerManager.SensorProduct.GetCurrentMeasurementType(0);
                if (MeasurementType != null)
                {
                    error = SensorViewerControl.AppLayerManager.SensorProduct.SetResolution(MeasurementType, aResolution);
                }

                // A failing SetResolution gives a code other than NoError, which AppLayerError.Translate
                // turns into the text after "Error: ". The true argument marks the status as an
                // error.
                if (error == AppLayerError.Type.NoError)
                    WriteToolStripStatusLable("OK", false);
                else 
                    WriteToolStripStatusLable("Error: " + AppLayerError.Translate(error), true);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void SetResolutionsInComboBox()
        {
            try
            {
                AppLayerError.Type error = AppLayerError.Type.NoError; ;

                if ((SensorViewerControl.AppLayerManager == null) ||
                    (!SensorViewerControl.AppLayerManager.SystemLoaded))
                    return;

                ProdMeasType MeasurementType = SensorViewerControl.AppLayerManager.SensorProduct.GetCurrentMeasurementType(0);
                // Both lists are cleared before the null check, so with no current measurement
                // type the picker ends up empty.
                _AvailableResolutions.Clear();
                _CBoxResolution.Items.Clear();
                if (MeasurementType != null)
                {
                    _AvailableResolutions = SensorViewerControl.AppLayerManager.SensorProduct.GetPossibleResolutions(MeasurementType);
                    int resolution;
                    // resolution is only used when error is NoError, which is why the selection
                    // below is guarded.
                    error = SensorViewerControl.AppLayerManager.SensorProduct.GetResolution(MeasurementType, out resolution);

                    foreach (int res in _AvailableResolutions)
                    {
                        _CBoxResolution.Items.Add(res);
                    }

                    // Setting SelectedItem raises SelectedIndexChanged, so every refill also sends
                    // the current resolution back to the sensor through SelectResolution. For
                    // example, with items 12, 14 and 16 and a read value of 14, index 1 is
                    // selected and SetResolution runs with 14.
                    if (error == SensorViewer.AppLayerError.Type.NoError)
                        _CBoxResolution.SelectedItem = resolution;
                }

                if (error == AppLayerError.Type.NoError)
                    WriteToolStripStatusLable("OK", false);
                else 
                    WriteToolStripStatusLable("Error: " + AppLayerError.Translate(error), true);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }


        private void UpdateProductSerial()
        {
            ShowProductSerial(_LblSerialVal);
        }

        private void UpdateProductArticleCode()
        {
            try
            {
                AppLayerError.Type err;
                string articleCode;
                err = SensorViewerControl.AppLayerManager.SensorProduct.GetProductArticleCode(out articleCode);
                if (err == AppLayerError.Type.NoError)
                {
                    _LblArticleCodeVal.Text = articleCode;
                    WriteToolStripStatusLable("OK", false);
                }
                else
                {
                    _LblArticleCodeVal.Text = "-";
                    WriteToolStripStatusLable("Error: " + AppLayerError.Translate(err), true);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void UpdateProductType()
        {
            try
            {
                // EnumHelper.GetDescription turns the ProductType value into the label text.
                // Unlike the two methods below, a failure here leaves the previous label text in
                // place.
                _LblSensorVal.Text = SensorViewer.EnumHelper.GetDescription(SensorViewerControl.AppLayerManager.ProductType);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        private void UpdateComHardwareType()
        {
            try
            {
                _LblInterfaceVal.Text = SensorViewer.EnumHelper.GetDescription(SensorViewerControl.AppLayerManager.ComHwType);
            }
            catch (Exception ex)
            {
                _LblInterfaceVal.Text = "-";
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void UpdateI2CAddress()
        {
            try
            {
                // The check compares exact types, so a subclass of ComProtocolConfigI2c is
                // rejected too, and a null ComProtocolConfig throws on GetType. Both cases land in
                // the catch, which resets the label to "-" and shows the message.
                if (SensorViewerControl.AppLayerManager.ComProtocolConfig.GetType() != typeof(ComProtocolConfigI2c))
                {
                    throw new Exception("ArielProductControl.UpdateI2CAddress: I2C COM protocol configuration expected.");
                }

                ComProtocolConfigI2c specificComParams = (ComProtocolConfigI2c)SensorViewerControl.AppLayerManager.ComProtocolConfig;
                _LblI2CAdrVal.Text = specificComParams.I2cAddress.ToString();
            }
            catch (Exception ex)
            {
                _LblI2CAdrVal.Text = "-";
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        #endregion

        #region EventHandlers

        /// <summary>
        /// Event handler: Resize control.
        /// </summary>
        private void ArielProductControl_Resize(object sender, EventArgs e)
        {
            // Attached to both Resize and Move in InitializeComponent.
            ResizeControl();
        }

        private void _CBoxResolution_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The cast unboxes the int stored by Items.Add, because items only ever come from
            // _AvailableResolutions.
            SelectResolution((int)_CBoxResolution.SelectedItem);
        }

        private void Application_Idle(Object sender, System.EventArgs e)
        {
            // Idle fires on the UI thread each time the message queue empties, so the picker's
            // Enabled state follows MeasureThreadRunning without a dedicated event. The null
            // checks cover a manager or product that is absent when Idle fires.
            if (SensorViewerControl.AppLayerManager == null) return;
            if (SensorViewerControl.AppLayerManager.SensorProduct == null) return;
            _CBoxResolution.Enabled = !SensorViewerControl.AppLayerManager.SensorProduct.MeasureThreadRunning;
        }

        /// <summary>
        /// Refills the picker from the current measurement type; aChannelNumber is not read.
        /// </summary>
        private void MeasurementOnChannelSetEventHandler(Object sender, int aChannelNumber)
        {
            SetResolutionsInComboBox();
        }

        private delegate void AfterMeasureThreadStopedDelegate();
        private void AfterMeasureThreadStopedEventHandler(Object o)
        {
            // When the event arrives on a thread other than the one that created the control,
            // Invoke runs the refill on the control's thread and blocks the caller until it
            // finishes, since WinForms controls may only be touched from their creating thread.
            if(this.InvokeRequired)
                this.Invoke(new AfterMeasureThreadStopedDelegate(AfterMeasureThreadStoped));
            else
                AfterMeasureThreadStoped();
        }

        private void AfterMeasureThreadStoped()
        {
            // Checks the manager and product again before refilling.
            if (SensorViewerControl.AppLayerManager == null) return;
            if (SensorViewerControl.AppLayerManager.SensorProduct == null) return;
            SetResolutionsInComboBox();
        }

        #endregion EventHandlers

        #region Component Designer generated code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.GroupBox _GroupBox;
        /// <summary>
        /// The DropDownList style lets the user pick only a listed resolution, never type one.
        /// </summary>
        private System.Windows.Forms.ComboBox _CBoxResolution;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label _LblI2CAdrVal;
        private System.Windows.Forms.Label _LblI2CAdr;
        private System.Windows.Forms.Label _LblArticleCodeVal;
        private System.Windows.Forms.Label _LblSerialVal;
        private System.Windows.Forms.Label _LblArticleCode;
        private System.Windows.Forms.Label _LblSerial;
        private System.Windows.Forms.Label _LblInterfaceVal;
        private System.Windows.Forms.Label _LblSensorVal;
        private System.Windows.Forms.Label _LblInterface;
        private System.Windows.Forms.Label _LblSensor;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
          // InitializeComponent never assigns components, so it stays null and only base.Dispose
          // does any work.
          if( disposing && (components != null) )
          {
            components.Dispose();
          }
          base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this._GroupBox = new System.Windows.Forms.GroupBox();
            this._CBoxResolution = new System.Windows.Forms.ComboBox();
            this.label12 = new System.Windows.Forms.Label();
            this._LblI2CAdrVal = new System.Windows.Forms.Label();
            this._LblI2CAdr = new System.Windows.Forms.Label();
            this._LblArticleCodeVal = new System.Windows.Forms.Label();
            this._LblSerialVal = new System.Windows.Forms.Label();
            this._LblArticleCode = new System.Windows.Forms.Label();
            this._LblSerial = new System.Windows.Forms.Label();
            this._LblInterfaceVal = new System.Windows.Forms.Label();
            this._LblSensorVal = new System.Windows.Forms.Label();
            this._LblInterface = new System.Windows.Forms.Label();
            this._LblSensor = new System.Windows.Forms.Label();
            this._GroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // _GroupBox
            // 
            this._GroupBox.Controls.Add(this._CBoxResolution);
            this._GroupBox.Controls.Add(this.label12);
            this._GroupBox.Controls.Add(this._LblI2CAdrVal);
            this._GroupBox.Controls.Add(this._LblI2CAdr);
            this._GroupBox.Controls.Add(this._LblArticleCodeVal);
            this._GroupBox.Controls.Add(this._LblSerialVal);
            this._GroupBox.Controls.Add(this._LblArticleCode);
            this._GroupBox.Controls.Add(this._LblSerial);
            this._GroupBox.Controls.Add(this._LblInterfaceVal);
            this._GroupBox.Controls.Add(this._LblSensorVal);
            this._GroupBox.Controls.Add(this._LblInterface);
            this._GroupBox.Controls.Add(this._LblSensor);
            this._GroupBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this._GroupBox.ForeColor = System.Drawing.Color.Gray;
            this._GroupBox.Location = new System.Drawing.Point(0, 0);
            this._GroupBox.Name = "_GroupBox";
            this._GroupBox.Size = new System.Drawing.Size(400, 90);
            this._GroupBox.TabIndex = 0;
            this._GroupBox.TabStop = false;
            this._GroupBox.Text = "Product Settings";
            // 
            // _CBoxResolution
            // 
            this._CBoxResolution.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._CBoxResolution.ForeColor = System.Drawing.SystemColors.ControlText;
            this._CBoxResolution.FormattingEnabled = true;
            this._CBoxResolution.Location = new System.Drawing.Point(304, 13);
            this._CBoxResolution.Name = "_CBoxResolution";
            this._CBoxResolution.Size = new System.Drawing.Size(55, 21);
            this._CBoxResolution.TabIndex = 13;
            this._CBoxResolution.SelectedIndexChanged += new System.EventHandler(this._CBoxResolution_SelectedIndexChanged);
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label12.Location = new System.Drawing.Point(218, 16);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(80, 13);
            this.label12.TabIndex = 12;
            this.label12.Text = "Resolution (bit):";
            // 
            // _LblI2CAdrVal
            // 
            this._LblI2CAdrVal.ForeColor = System.Drawing.SystemColors.ControlText;
            this._LblI2CAdrVal.Location = new System.Drawing.Point(80, 68);
            this._LblI2CAdrVal.Name = "_LblI2CAdrVal";
            this._LblI2CAdrVal.Size = new System.Drawing.Size(132, 13);
            this._LblI2CAdrVal.TabIndex = 10;
            this._LblI2CAdrVal.Text = "-";
            // 
            // _LblI2CAdr
            // 
            this._LblI2CAdr.ForeColor = System.Drawing.SystemColors.ControlText;
            this._LblI2CAdr.Location = new System.Drawing.Point(7, 68);
            this._LblI2CAdr.Name = "_LblI2CAdr";
            this._LblI2CAdr.Size = new System.Drawing.Size(73, 13);
            this._LblI2CAdr.TabIndex = 8;
            this._LblI2CAdr.Text = "I2C Address:";
            // 
            // _LblArticleCodeVal
            // 
            this._LblArticleCodeVal.ForeColor = System.Drawing.SystemColors.ControlText;
            this._LblArticleCodeVal.Location = new System.Drawing.Point(80, 29);
            this._LblArticleCodeVal.Name = "_LblArticleCodeVal";
            this._LblArticleCodeVal.Size = new System.Drawing.Size(132, 13);
            this._LblArticleCodeVal.TabIndex = 7;
            this._LblArticleCodeVal.Text = "-";
            // 
            // _LblSerialVal
            // 
            this._LblSerialVal.ForeColor = System.Drawing.SystemColors.ControlText;
            this._LblSerialVal.Location = new System.Drawing.Point(79, 42);
            this._LblSerialVal.Name = "_LblSerialVal";
            this._LblSerialVal.Size = new System.Drawing.Size(132, 13);
            this._LblSerialVal.TabIndex = 6;
            this._LblSerialVal.Text = "-";
            // 
            // _LblArticleCode
            // 
            this._LblArticleCode.ForeColor = System.Drawing.SystemColors.ControlText;
            this._LblArticleCode.Location = new System.Drawing.Point(7, 29);
            this._LblArticleCode.Name = "_LblArticleCode";
            this._LblArticleCode.Size = new System.Drawing.Size(76, 13);
            this._LblArticleCode.TabIndex = 5;
            this._LblArticleCode.Text = "Article Code:";
            // 
            // _LblSerial
            // 
            this._LblSerial.ForeColor = System.Drawing.SystemColors.ControlText;
            this._LblSerial.Location = new System.Drawing.Point(6, 42);
            this._LblSerial.Name = "_LblSerial";
            this._LblSerial.Size = new System.Drawing.Size(76, 13);
            this._LblSerial.TabIndex = 4;
            this._LblSerial.Text = "Serial Number:";
            // 
            // _LblInterfaceVal
            // 
            this._LblInterfaceVal.ForeColor = System.Drawing.SystemColors.ControlText;
            this._LblInterfaceVal.Location = new System.Drawing.Point(80, 55);
            this._LblInterfaceVal.Name = "_LblInterfaceVal";
            this._LblInterfaceVal.Size = new System.Drawing.Size(132, 13);
            this._LblInterfaceVal.TabIndex = 3;
            this._LblInterfaceVal.Text = "-";
            // 
            // _LblSensorVal
            // 
            this._LblSensorVal.ForeColor = System.Drawing.SystemColors.ControlText;
            this._LblSensorVal.Location = new System.Drawing.Point(80, 16);
            this._LblSensorVal.Name = "_LblSensorVal";
            this._LblSensorVal.Size = new System.Drawing.Size(132, 13);
            this._LblSensorVal.TabIndex = 2;
            this._LblSensorVal.Text = "-";
            // 
            // _LblInterface
            // 
            this._LblInterface.ForeColor = System.Drawing.SystemColors.ControlText;
            this._LblInterface.Location = new System.Drawing.Point(7, 55);
            this._LblInterface.Name = "_LblInterface";
            this._LblInterface.Size = new System.Drawing.Size(56, 13);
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
            // ArielProductControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._GroupBox);
            this.Name = "ArielProductControl";
            this.Size = new System.Drawing.Size(400, 90);
            this.Resize += new System.EventHandler(this.ArielProductControl_Resize);
            this.Move += new System.EventHandler(this.ArielProductControl_Resize);
            this._GroupBox.ResumeLayout(false);
            this._GroupBox.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
        #endregion
    }
}
