/*
 * A Windows Forms panel that reads fixed facts about the connected product and shows them in
 * labels, and offers a combo box for the resolution of the measurement on channel 0. Initialize
 * must run after the system has loaded: it fills every label once, then subscribes to the idle
 * loop and to two product events. Deinitialize drops those subscriptions again. Afterwards the
 * combo box is rebuilt whenever a measurement is set on a channel or the measurement thread stops,
 * and the idle handler locks it while the measurement thread runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SensorViewer;

namespace SensorViewerGUI
{
    /// <summary>
    /// Viewer of the Titan product which allows to setup the product and run/stop measurement. 
    /// </summary>
    public class TitanProductControl : ProductControl
    {

        /// <summary>
        /// Holds the resolutions last returned by GetPossibleResolutions; each refresh clears it
        /// and then replaces it with a new list.
        /// </summary>
        private List<int> _AvailableResolutions = new List<int>();


        #region Instance management

        /****************************************************************************/
		/*	Instance management														*/
		/****************************************************************************/
		public TitanProductControl()
		{
			// Builds the child controls; every value label starts as "-" until Initialize fills
			// it.
			InitializeComponent();
		}

        #endregion
        
        #region ProductControl abstract overrides

        /*************************************************************************//**
		*	ProductControl abstract overrides
		*/
        public override void Initialize()
        {
            // Check whether the AppLayerManager is initialized and system loaded
            if (SensorViewerControl.AppLayerManager == null || !SensorViewerControl.AppLayerManager.SystemLoaded)
                return;

            // Each Update method has its own try/catch, so one failed read does not stop the
            // others. The status line is written by the resolution, serial, article code and scale
            // factor steps in that order, so after Initialize it shows the scale factor result.
            try
            {
                Application.Idle += new EventHandler(Application_Idle);

                // update GUI
                SetResolutionsInComboBox();
                UpdateProductSerial();
                UpdateProductArticleCode();
                UpdateScaleFactor();
                UpdateProductType();
                UpdateComHardwareType();
                UpdateI2CAddress();

                // subscribe to events
                SensorViewerControl.AppLayerManager.SensorProduct._MeasurementOnChannelSetEvent += new SensorProduct.MeasurementOnChannelSetEventDelegate(MeasurementOnChannelSetEventHandler);
                // The subscriptions come after the first fill. If an update throws past its own
                // handler, the catch below skips them.
                SensorViewerControl.AppLayerManager.SensorProduct._AfterMeasureThreadStopedEvent += new SensorProduct.AfterMeasureThreadStopedEventDelegate(AfterMeasureThreadStopedEventHandler);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /*************************************************************************//**
		*	ProductControl abstract overrides
		*/
        public override void Deinitialize()
        {
            // Unsubscribe events
            Application.Idle -= new EventHandler(Application_Idle);
            // Removing a new delegate instance works because delegates with the same target and
            // method compare equal.
            SensorViewerControl.AppLayerManager.SensorProduct._MeasurementOnChannelSetEvent -= new SensorProduct.MeasurementOnChannelSetEventDelegate(MeasurementOnChannelSetEventHandler);
            SensorViewerControl.AppLayerManager.SensorProduct._AfterMeasureThreadStopedEvent -= new SensorProduct.AfterMeasureThreadStopedEventDelegate(AfterMeasureThreadStopedEventHandler);

            // Pumps any pending window messages before the control is taken out of use.
            Application.DoEvents();
        }

        #endregion


        #region Actions

        /// <summary>
        /// Writes a resolution to the measurement type of channel 0 and reports the outcome on the
        /// status line.
        /// </summary>
        private void SelectResolution(int aResolution)
        {
            try
            {
                AppLayerError.Type err = AppLayerError.Type.NoError;

                // Check whether the AppLayerManager is initialized and system loaded
                if (SensorViewerControl.AppLayerManager == null || !SensorViewerControl.AppLayerManager.SystemLoaded)
                    return;

                ProdMeasType curMeas = SensorViewerControl.AppLayerManager.SensorProduct.GetCurrentMeasurementType(0);
                // With no current measurement type, err stays NO_ERROR, so nothing is written but
                // the status still shows "OK".
                if (curMeas != null)
                {
                    err = SensorViewerControl.AppLayerManager.SensorProduct.SetResolution(curMeas, aResolution);
                }

                if (err == AppLayerError.Type.NoError)
                    WriteToolStripStatusLable("OK", false);
                else
                    WriteToolStripStatusLable("Error: " + AppLayerError.Translate(err), true);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Rebuilds the resolution choices from the product and selects the value the product
        /// reports. Setting SelectedItem raises SelectedIndexChanged, so each refresh also sends
        /// that value back through SelectResolution before this method writes its own status.
        /// </summary>
        private void SetResolutionsInComboBox()
        {
            try
            {
                AppLayerError.Type err = AppLayerError.Type.NoError;

                // Check whether the AppLayerManager is initialized and system loaded
                if (SensorViewerControl.AppLayerManager == null || !SensorViewerControl.AppLayerManager.SystemLoaded)
                    return;

                ProdMeasType curMeas = SensorViewerControl.AppLayerManager.SensorProduct.GetCurrentMeasurementType(0);
                // Both are cleared before the null check, so with no measurement type the combo
                // box is left empty.
                _AvailableResolutions.Clear();
                _CBoxResolution.Items.Clear();

                if (curMeas != null)
                {
                    _AvailableResolutions = SensorViewerControl.AppLayerManager.SensorProduct.GetPossibleResolutions(curMeas);
                    int res;
                    // err is read only after the items are added, so the list is filled even when
                    // reading the current resolution fails.
                    err = SensorViewerControl.AppLayerManager.SensorProduct.GetResolution(curMeas, out res);

                    foreach (int r in _AvailableResolutions)
                    {
                        _CBoxResolution.Items.Add(r);
                    }
                    // The items are boxed ints, so the lookup by value finds the matching entry,
                    // for example 14 among 9 to 16.
                    if (err == AppLayerError.Type.NoError)
                        _CBoxResolution.SelectedItem = res;
                }

                if (err == AppLayerError.Type.NoError)
                    WriteToolStripStatusLable("OK", false);
                else
                    WriteToolStripStatusLable("Error: " + AppLayerError.Translate(err), true);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        private void UpdateProductSerial()
        {
            try
            {
                AppLayerError.Type err;
                ulong serial;
                // The cast requires the product to be a TitanProduct. Any other type throws, the
                // exception goes to the dialog, and the label keeps its previous text.
                err = ((TitanProduct)SensorViewerControl.AppLayerManager.SensorProduct).GetProductSerial(out serial);
                if (err == AppLayerError.Type.NoError)
                {
                    // Zero-pads to ten digits: 12345 becomes "0000012345". Longer serials are
                    // shown unchanged.
                    _LblSerialVal.Text = serial.ToString().PadLeft(10, '0');
                    WriteToolStripStatusLable("OK", false);
                }
                else
                {
                    _LblSerialVal.Text = "-";
                    WriteToolStripStatusLable("Error: " + AppLayerError.Translate(err), true);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        private void UpdateProductArticleCode()
        {
            try
            {
                AppLayerError.Type err;
                string articleCode;
                err = ((TitanProduct)SensorViewerControl.AppLayerManager.SensorProduct).GetProductArticleCode(out articleCode);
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
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        private void UpdateScaleFactor()
        {
            try
            {
                AppLayerError.Type err;
                UInt16 scalefactor;
                // The scale factor is an unsigned 16-bit value, so the label shows a decimal
                // number from 0 to 65535.
                err = ((TitanProduct)SensorViewerControl.AppLayerManager.SensorProduct).GetScaleFactorFlow(out scalefactor);
                if (err == AppLayerError.Type.NoError)
                {
                    _LblScaleFactorVal.Text = scalefactor.ToString();
                    WriteToolStripStatusLable("OK", false);
                }
                else
                {
                    _LblScaleFactorVal.Text = "-";
                    WriteToolStripStatusLable("Error: " + AppLayerError.Translate(err), true);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        private void UpdateProductType()
        {
            try
            {
                // Shows the enum's description text rather than its member name.
                _LblSensorVal.Text = (EnumHelper.GetDescription(SensorViewerControl.AppLayerManager.ProductType));
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        private void UpdateComHardwareType()
        {
            try
            {
                _LblInterfaceVal.Text = (EnumHelper.GetDescription(SensorViewerControl.AppLayerManager.ComHwType));
            }
            catch (Exception e)
            {
                // This is the only display method whose catch resets its label; the others keep
                // their last text after an exception.
                _LblInterfaceVal.Text = "-";
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        private void UpdateI2CAddress()
        {
            try
            {
                // The test compares exact types, so a subclass of ComProtocolConfigI2c fails it as
                // well. A null configuration throws NullReferenceException, which reaches the
                // dialog with the label unchanged.
                if (SensorViewerControl.AppLayerManager.ComProtocolConfig.GetType() != typeof(ComProtocolConfigI2c))
                {
                    _LblI2CAdrVal.Text = "-";
                    // Throwing sends this case through the same dialog as any other failure, after
                    // the label has been set to "-".
                    throw new Exception("TitanProductControl.UpdateI2CAddress: I2C COM protocol configuration expected.");
                }
                _LblI2CAdrVal.Text = (((ComProtocolConfigI2c)SensorViewerControl.AppLayerManager.ComProtocolConfig).I2cAddress.ToString());
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        #endregion


        #region Event Handlers

        private void _CBoxResolution_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Fires both when the user picks a value and when SetResolutionsInComboBox sets
            // SelectedItem. The cast unboxes because only ints are added to the items.
            SelectResolution((int)_CBoxResolution.SelectedItem);
        }

        /// <summary>
        /// Idle fires on the UI thread each time the message queue empties. That means the combo
        /// box follows MeasureThreadRunning by polling, since no start event is used.
        /// </summary>
        private void Application_Idle(object sender, EventArgs e)
        {
            if (SensorViewerControl.AppLayerManager == null)
                return;
            if (SensorViewerControl.AppLayerManager.SensorProduct == null)
                return;

            // Set enabled property of the applicable controls when measurement is running
            _CBoxResolution.Enabled = !SensorViewerControl.AppLayerManager.SensorProduct.MeasureThreadRunning;
        }

        /// <summary>
        /// The event may come from another thread. Invoke runs the refresh synchronously on the
        /// thread that owns the controls, which is the only thread allowed to touch them.
        /// </summary>
        private void AfterMeasureThreadStopedEventHandler(object o)
        {
            if (this.InvokeRequired)
                this.Invoke(new AfterMeasureThreadStopedDelegate(AfterMeasureThreadStoped));
            else
                AfterMeasureThreadStoped();
        }

        /// <summary>
        /// Parameterless signature that Invoke uses to call AfterMeasureThreadStoped.
        /// </summary>
        private delegate void AfterMeasureThreadStopedDelegate();

        /// <summary>
        /// Re-reads the resolution choices once measuring has ended, so they match the product's
        /// state after the run.
        /// </summary>
        private void AfterMeasureThreadStoped()
        {
            // Check whether the AppLayerManager is initialized and system loaded
            if (SensorViewerControl.AppLayerManager == null)
                return;
            if (SensorViewerControl.AppLayerManager.SensorProduct == null)
                return;

            SetResolutionsInComboBox();
        }

        private void MeasurementOnChannelSetEventHandler(object sender, int aChannelNumber)
        {
            // The channel number is ignored; the refresh always reads channel 0.
            SetResolutionsInComboBox();
        }

        #endregion


		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
		{
			// components is never assigned in this class, so only base.Dispose does any work here.
			if ( disposing && (components != null) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}
		#region Component Designer
				
		// Required designer variable.
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.GroupBox _GroupBox;
        private System.Windows.Forms.ComboBox _CBoxResolution;
        /// <summary>
        /// Caption shown to the left of the resolution combo box.
        /// </summary>
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label _LblScaleFactorVal;
        private System.Windows.Forms.Label _LblI2CAdrVal;
        private System.Windows.Forms.Label _LblScaleFactor;
        private System.Windows.Forms.Label _LblI2CAdr;
        private System.Windows.Forms.Label _LblArticleCodeVal;
        private System.Windows.Forms.Label _LblSerialVal;
        private System.Windows.Forms.Label _LblArticleCode;
        private System.Windows.Forms.Label _LblSerial;
        private System.Windows.Forms.Label _LblInterfaceVal;
        private System.Windows.Forms.Label _LblSensorVal;
        private System.Windows.Forms.Label _LblInterface;
        private System.Windows.Forms.Label _LblSensor;
		
		/********************************************************************/
		/*	Local functions															*/
		/********************************************************************/
		private void InitializeComponent()
		{
            this._GroupBox = new System.Windows.Forms.GroupBox();
            this._CBoxResolution = new System.Windows.Forms.ComboBox();
            this.label12 = new System.Windows.Forms.Label();
            this._LblScaleFactorVal = new System.Windows.Forms.Label();
            this._LblI2CAdrVal = new System.Windows.Forms.Label();
            this._LblScaleFactor = new System.Windows.Forms.Label();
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
            this._GroupBox.Controls.Add(this._LblScaleFactorVal);
            this._GroupBox.Controls.Add(this._LblI2CAdrVal);
            this._GroupBox.Controls.Add(this._LblScaleFactor);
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
            this._GroupBox.Size = new System.Drawing.Size(412, 90);
            this._GroupBox.TabIndex = 0;
            this._GroupBox.TabStop = false;
            this._GroupBox.Text = "Product Settings";
            // 
            // _CBoxResolution
            // 
            this._CBoxResolution.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._CBoxResolution.ForeColor = System.Drawing.SystemColors.ControlText;
            this._CBoxResolution.FormattingEnabled = true;
            this._CBoxResolution.Location = new System.Drawing.Point(304, 56);
            this._CBoxResolution.Name = "_CBoxResolution";
            this._CBoxResolution.Size = new System.Drawing.Size(55, 21);
            this._CBoxResolution.TabIndex = 13;
            this._CBoxResolution.SelectedIndexChanged += new System.EventHandler(this._CBoxResolution_SelectedIndexChanged);
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label12.Location = new System.Drawing.Point(218, 59);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(80, 13);
            this.label12.TabIndex = 12;
            this.label12.Text = "Resolution (bit):";
            // 
            // _LblScaleFactorVal
            // 
            this._LblScaleFactorVal.ForeColor = System.Drawing.SystemColors.ControlText;
            this._LblScaleFactorVal.Location = new System.Drawing.Point(80, 59);
            this._LblScaleFactorVal.Name = "_LblScaleFactorVal";
            this._LblScaleFactorVal.Size = new System.Drawing.Size(132, 13);
            this._LblScaleFactorVal.TabIndex = 11;
            this._LblScaleFactorVal.Text = "-";
            // 
            // _LblI2CAdrVal
            // 
            this._LblI2CAdrVal.ForeColor = System.Drawing.SystemColors.ControlText;
            this._LblI2CAdrVal.Location = new System.Drawing.Point(288, 33);
            this._LblI2CAdrVal.Name = "_LblI2CAdrVal";
            this._LblI2CAdrVal.Size = new System.Drawing.Size(91, 13);
            this._LblI2CAdrVal.TabIndex = 10;
            this._LblI2CAdrVal.Text = "-";
            // 
            // _LblScaleFactor
            // 
            this._LblScaleFactor.ForeColor = System.Drawing.SystemColors.ControlText;
            this._LblScaleFactor.Location = new System.Drawing.Point(7, 59);
            this._LblScaleFactor.Name = "_LblScaleFactor";
            this._LblScaleFactor.Size = new System.Drawing.Size(76, 13);
            this._LblScaleFactor.TabIndex = 9;
            this._LblScaleFactor.Text = "Scale Factor:";
            // 
            // _LblI2CAdr
            // 
            this._LblI2CAdr.ForeColor = System.Drawing.SystemColors.ControlText;
            this._LblI2CAdr.Location = new System.Drawing.Point(218, 33);
            this._LblI2CAdr.Name = "_LblI2CAdr";
            this._LblI2CAdr.Size = new System.Drawing.Size(73, 13);
            this._LblI2CAdr.TabIndex = 8;
            this._LblI2CAdr.Text = "I2C Address:";
            // 
            // _LblArticleCodeVal
            // 
            this._LblArticleCodeVal.ForeColor = System.Drawing.SystemColors.ControlText;
            this._LblArticleCodeVal.Location = new System.Drawing.Point(80, 33);
            this._LblArticleCodeVal.Name = "_LblArticleCodeVal";
            this._LblArticleCodeVal.Size = new System.Drawing.Size(132, 13);
            this._LblArticleCodeVal.TabIndex = 7;
            this._LblArticleCodeVal.Text = "-";
            // 
            // _LblSerialVal
            // 
            this._LblSerialVal.ForeColor = System.Drawing.SystemColors.ControlText;
            this._LblSerialVal.Location = new System.Drawing.Point(80, 46);
            this._LblSerialVal.Name = "_LblSerialVal";
            this._LblSerialVal.Size = new System.Drawing.Size(132, 13);
            this._LblSerialVal.TabIndex = 6;
            this._LblSerialVal.Text = "-";
            // 
            // _LblArticleCode
            // 
            this._LblArticleCode.ForeColor = System.Drawing.SystemColors.ControlText;
            this._LblArticleCode.Location = new System.Drawing.Point(7, 33);
            this._LblArticleCode.Name = "_LblArticleCode";
            this._LblArticleCode.Size = new System.Drawing.Size(76, 13);
            this._LblArticleCode.TabIndex = 5;
            this._LblArticleCode.Text = "Article Code:";
            // 
            // _LblSerial
            // 
            this._LblSerial.ForeColor = System.Drawing.SystemColors.ControlText;
            this._LblSerial.Location = new System.Drawing.Point(7, 46);
            this._LblSerial.Name = "_LblSerial";
            this._LblSerial.Size = new System.Drawing.Size(76, 13);
            this._LblSerial.TabIndex = 4;
            this._LblSerial.Text = "Serial Number:";
            // 
            // _LblInterfaceVal
            // 
            this._LblInterfaceVal.ForeColor = System.Drawing.SystemColors.ControlText;
            this._LblInterfaceVal.Location = new System.Drawing.Point(288, 20);
            this._LblInterfaceVal.Name = "_LblInterfaceVal";
            this._LblInterfaceVal.Size = new System.Drawing.Size(91, 13);
            this._LblInterfaceVal.TabIndex = 3;
            this._LblInterfaceVal.Text = "-";
            // 
            // _LblSensorVal
            // 
            this._LblSensorVal.ForeColor = System.Drawing.SystemColors.ControlText;
            this._LblSensorVal.Location = new System.Drawing.Point(80, 20);
            this._LblSensorVal.Name = "_LblSensorVal";
            this._LblSensorVal.Size = new System.Drawing.Size(132, 13);
            this._LblSensorVal.TabIndex = 2;
            this._LblSensorVal.Text = "-";
            // 
            // _LblInterface
            // 
            this._LblInterface.ForeColor = System.Drawing.SystemColors.ControlText;
            this._LblInterface.Location = new System.Drawing.Point(218, 20);
            this._LblInterface.Name = "_LblInterface";
            this._LblInterface.Size = new System.Drawing.Size(56, 13);
            this._LblInterface.TabIndex = 1;
            this._LblInterface.Text = "Interface:";
            // 
            // _LblSensor
            // 
            this._LblSensor.ForeColor = System.Drawing.SystemColors.ControlText;
            this._LblSensor.Location = new System.Drawing.Point(7, 20);
            this._LblSensor.Name = "_LblSensor";
            this._LblSensor.Size = new System.Drawing.Size(56, 13);
            this._LblSensor.TabIndex = 0;
            this._LblSensor.Text = "Sensor:";
            // 
            // TitanProductControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._GroupBox);
            this.Name = "TitanProductControl";
            this.Size = new System.Drawing.Size(412, 90);
            this._GroupBox.ResumeLayout(false);
            this._GroupBox.PerformLayout();
            this.ResumeLayout(false);

		}		
		#endregion	// Component Designer
	}
}
