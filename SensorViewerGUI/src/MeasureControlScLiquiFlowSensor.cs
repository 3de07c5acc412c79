/*
 * Drives one flow sensor product from a Windows Forms panel. It fills the measurement list and the
 * current settings from the product object held by the application layer manager, sends the user's
 * choices back to it, and starts or stops its measurement thread. Initialize must run once the
 * system is loaded: it selects the first measurement, and that selection, through the
 * SelectedIndexChanged handler, binds channel 0 and reads the device details with
 * UpdateGuiFromDut. Initialize also hooks Application.Idle, and the idle handler keeps every
 * setting control disabled while the measurement thread runs, so settings change only between
 * runs. Deinitialize removes that hook.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using SensorViewer;

namespace SensorViewerGUI
{
    /// <summary>
    /// Two group boxes share the form: measurement control on the left and product settings on the
    /// right. Every device access goes through SensorViewerControl.AppLayerManager.SensorProduct,
    /// cast to ScLiquiFlowSensorProduct where product-specific calls are needed.
    /// </summary>
    public class MeasureControlScLiquiFlowSensor : MeasureControl
    {
        /// <summary>
        /// Non-null only while the measurement drop-down is open and tooltips are enabled. The
        /// DropDown handler creates it, DrawItem uses it, and DropDownClosed clears it.
        /// </summary>
        ToolTip _ToolTip = null;
        /// <summary>
        /// Kept index-parallel to _CBoxMeasurement.Items, so a combo box index also picks the
        /// matching ProdMeasType here.
        /// </summary>
        List<ProdMeasType> _PossibleMeasurements;
        /// <summary>
        /// Fixed at construction; when false, no tooltip is ever created and DrawItem skips the
        /// tooltip update.
        /// </summary>
        bool _ShowComboBoxToolTip;

        private GroupBox _GroupBoxMeasureControl;
        private ComboBox _CBoxMeasurement;
        private Button _BtnRun;
        private TextBox _TbxMeasureIntervalTime;
        private Button _BtnStop;
        private RadioButton _RBtnRelative;
        private RadioButton _RBtnAbsolute;
        private GroupBox _GroupBoxProductSettings;
        private Button _BtnEditDefaultResolution;
        private Button _BtnEditDefaultHeaterSetting;
        private Button _BtnEditDefaultCalibField;
        private ComboBox _CBoxCalibField;
        private Label _LblSensorCableVersion;
        private ComboBox _CBoxResolution;
        private Label _LblScaleFactorVal;
        private Label _LblI2CAdrVal;
        private Label _LblArticleCodeVal;
        private Label _LblSerialVal;
        private Label _LblInterfaceVal;
        private Label _LblTimingInfoHeader;
        private Label _LblMeas;
        private Label _LblMeasureIntervalTime;
        private IContainer components = null;



        /// <summary>
        /// Builds the controls first, because the tooltip calls below need the button and radio
        /// button instances to exist.
        /// </summary>
        public MeasureControlScLiquiFlowSensor(bool aShowComboBoxToolTip)
        {
            _ShowComboBoxToolTip = aShowComboBoxToolTip;

            InitializeComponent();

            SetToolTipToControl(_BtnRun, "Run selected measurement");
            SetToolTipToControl(_RBtnAbsolute, "Timing information absolute (local time)");
            SetToolTipToControl(_RBtnRelative, "Timing information relative to measurement start");
            SetToolTipToControl(_BtnStop, "Stop the running measurement");
        }



        /// <summary>
        /// Does nothing until the manager exists and the system is loaded, so it is safe to call
        /// before a device is connected. Any failure inside is shown as an error message and not
        /// rethrown.
        /// </summary>
        public override void Initialize()
        {
            if (SensorViewerControl.AppLayerManager == null)
                return;

            if (!SensorViewerControl.AppLayerManager.SystemLoaded)
                return;

            try
            {
                // get supported measurements from sensor
                _PossibleMeasurements = SensorViewerControl.AppLayerManager.SensorProduct.GetPossibleMeasurements();

                // Clearing resets SelectedIndex to -1, so setting index 0 below always counts as a
                // change and fires SelectedIndexChanged.
                _CBoxMeasurement.Items.Clear();

                for (int i = 0; i < _PossibleMeasurements.Count; i++)
                {
                    _CBoxMeasurement.Items.Add(_PossibleMeasurements[i]);
                }

                // Setting the index here raises _CBoxMeasurement_SelectedIndexChanged, which
                // selects this measurement on channel 0 and refreshes the device labels. With an
                // empty list, channel 0 is not set here.
                if (_CBoxMeasurement.Items.Count != 0) _CBoxMeasurement.SelectedIndex = 0;


                // get sampling interval from Product object
                _TbxMeasureIntervalTime.Text = SensorViewerControl.AppLayerManager.SensorProduct.MeasureThreadLoopDelayMs.ToString();

                // deactivate all channels, then we activate channel 0 later, so only channel 0 is selected
                for (int i = 1; i < SensorViewerControl.AppLayerManager.SensorProduct.GetNumberOfMeasureChannels(); i++)
                {
                    // Starts at 1 so the channel 0 selection made above survives. For example,
                    // with three channels, channels 1 and 2 get null and channel 0 keeps the first
                    // measurement.
                    SensorViewerControl.AppLayerManager.SensorProduct.SelectMeasurement(i, null);
                }


                // set timing info selector to value of measureproduct
                if (SensorViewerControl.AppLayerManager.SensorProduct.TimeStampFormat == TimeInfoFormat.Absolute)
                {
                    // Both buttons are set explicitly so the GUI mirrors the product's stored
                    // format, which _BtnRun_Click writes back before each run.
                    _RBtnAbsolute.Checked = true;
                    _RBtnRelative.Checked = false;
                }
                else
                {
                    _RBtnAbsolute.Checked = false;
                    _RBtnRelative.Checked = true;
                }



                // get product information from device and show it
                UpdateGuiFromDut();
                
                // attach handler to Application.Idle event (allows UI updates when program is idle)
                Application.Idle += new EventHandler(Application_Idle);
            }
            catch (Exception ex)
            {
                // Covers failures from any device call above. The Idle handler is attached only if
                // every earlier step succeeded.
                SensorViewer.ScLiquiFlowSensorProduct.ShowErrorMessage(ex);
            }
        }



        /// <summary>
        /// Pairs with the subscription in Initialize. A fresh delegate removes the earlier one
        /// because delegates compare by target and method. Without this removal, the static
        /// Application.Idle event would keep this control referenced and updating.
        /// </summary>
        public override void Deinitialize()
        {
            // deattach event handler from Application.Idle event
            Application.Idle -= new EventHandler(Application_Idle);

            // call Application.DoEvents() because some threads (e.g. COM polling implemented as event) may be blocked because of the UI-update call
            Application.DoEvents();
        }



        /// <summary>
        /// Applies the GUI settings to the product and starts a run. Nothing happens if a run is
        /// already active, and the Idle handler also disables this button in that state.
        /// </summary>
        private void _BtnRun_Click(object sender, EventArgs e)
        {
            if (SensorViewerControl.AppLayerManager == null)
                return;

            if (!SensorViewerControl.AppLayerManager.SystemLoaded)
                return;

            try
            {
                // The order matters: the interval and timestamp format are stored on the product
                // first, because SetLogHeader reads them back from the product to write the
                // header, and only then is the thread started.
                if (!SensorViewerControl.AppLayerManager.SensorProduct.MeasureThreadRunning)
                {
                    // save sampling interval to Product object, because it is needed as DataLogger header entry
                    SensorViewerControl.AppLayerManager.SensorProduct.MeasureThreadLoopDelayMs = Convert.ToInt32(_TbxMeasureIntervalTime.Text);


                    // set timing info selector to value of measureproduct
                    if (_RBtnAbsolute.Checked) SensorViewerControl.AppLayerManager.SensorProduct.TimeStampFormat = TimeInfoFormat.Absolute;
                    else SensorViewerControl.AppLayerManager.SensorProduct.TimeStampFormat = TimeInfoFormat.Relative;


                    // set Logger file-header before each measurement start!
                    SetLogHeader();


                    // create measure object and start measurement
                    SensorViewerControl.AppLayerManager.SensorProduct.RunMeasureThread(new MeasureThreadData());
                }
            }
            catch (Exception ex)
            {
                // If the interval text is not an integer, Convert.ToInt32 throws and ends up here,
                // so no header is written and no run starts.
                SensorViewer.ScLiquiFlowSensorProduct.ShowErrorMessage(ex);
            }
        }



        /// <summary>
        /// Stops the run only if one is active; otherwise the click has no effect.
        /// </summary>
        private void _BtnStop_Click(object sender, EventArgs e)
        {
            if (SensorViewerControl.AppLayerManager == null)
                return;

            if (!SensorViewerControl.AppLayerManager.SystemLoaded)
                return;

            try
            {
                if (SensorViewerControl.AppLayerManager.SensorProduct.MeasureThreadRunning)
                {
                    SensorViewerControl.AppLayerManager.SensorProduct.StopMeasureThread();

                    // Reads the device details again after the run ends, so the labels and
                    // selectors match the device's current state.
                    UpdateGuiFromDut();
                }
            }
            catch (Exception ex)
            {
                SensorViewer.ScLiquiFlowSensorProduct.ShowErrorMessage(ex);
            }
        }



        /// <summary>
        /// Raised both by user selection and by the programmatic SelectedIndex set in Initialize.
        /// The index maps straight into _PossibleMeasurements because both lists are filled in the
        /// same order.
        /// </summary>
        private void _CBoxMeasurement_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A SelectedIndex of -1 would throw on the list index. That exception is caught below
            // and shown.
            try
            {
                // in current GUI version, only 1 channel supported via via GUI -> always select channel 0
                SensorViewerControl.AppLayerManager.SensorProduct.SelectMeasurement(0, _PossibleMeasurements[_CBoxMeasurement.SelectedIndex]);

                UpdateGuiFromDut();
            }
            catch (Exception ex)
            {
                SensorViewer.ScLiquiFlowSensorProduct.ShowErrorMessage(ex);
            }
        }



        /// <summary>
        /// new ToolTip is allocated to provide additional information for each possible GUI-selected measurement
        /// </summary>
        private void _CBoxMeasurement_DropDown(object sender, EventArgs e)
        {
            try
            {
                // A new ToolTip is created on each opening; DropDownClosed drops the reference
                // again.
                if (_ShowComboBoxToolTip) _ToolTip = new ToolTip();
            }
            catch (Exception ex)
            {
                SensorViewer.ScLiquiFlowSensorProduct.ShowErrorMessage(ex);
            }
        }



        /// <summary>
        /// draw for each possible GUI-selected measurement the current Item in the ComboBox list,
        /// if Item has the focus its ToolTip is updated to provide additional information
        /// </summary>
        private void _CBoxMeasurement_DrawItem(object sender, DrawItemEventArgs e)
        {
            // Each item is drawn with the supplied colors and font, and the tooltip follows the
            // highlighted item.
            try
            {
                // draw the background color and grid for each item
                e.DrawBackground();
                // Index -1 is passed when there is no item to draw, so the text draw and tooltip
                // below both check for it.
                e.DrawFocusRectangle();


                // text color
                using (Brush brush = new SolidBrush(e.ForeColor))
                {
                    // draw the current item
                    if (e.Index != -1) e.Graphics.DrawString(_CBoxMeasurement.Items[e.Index].ToString(), e.Font, brush, e.Bounds);
                }


                // update ToolTip with Title and Text
                if (_ToolTip != null)
                {
                    // Only the selected entry updates the tooltip, so the popup follows the item
                    // the user is on rather than every item drawn.
                    if (e.Index == _CBoxMeasurement.SelectedIndex && e.Index != -1)
                    {
                        _ToolTip.ToolTipTitle = _CBoxMeasurement.Items[e.Index].ToString();
                        // The popup is placed at the right edge of the combo box, 2 pixels down.
                        // Its text comes from the ProdMeasType at the same index.
                        _ToolTip.Show(_PossibleMeasurements[e.Index].GetToolTipString(), _CBoxMeasurement, _CBoxMeasurement.Width, 2);
                    }
                }


            }
            catch (Exception ex)
            {
                SensorViewer.ScLiquiFlowSensorProduct.ShowErrorMessage(ex);
            }
        }



        /// <summary>
        /// allocated ToolTip is removed when ComboBox drop-down is closed
        /// </summary>
        private void _CBoxMeasurement_DropDownClosed(object sender, EventArgs e)
        {
            try
            {
                if (_ToolTip != null)
                {
                    // RemoveAll detaches the tooltip text from the controls. Setting the field to
                    // null makes DrawItem skip tooltip updates until the next opening.
                    _ToolTip.RemoveAll();
                    _ToolTip = null;
                }
            }
            catch (Exception ex)
            {
                SensorViewer.ScLiquiFlowSensorProduct.ShowErrorMessage(ex);
            }
        }



        /// <summary>
        /// set new resolution in sensor, we have to use the GUI-side ProdMeasType object for the correct bitmask in the SHDLC command,
        /// we also have to update the GUI settings with UpdateGuiFromDut() afterwards because the switching of the resolution
        /// may implicitly switch the actual flow unit on the sensor
        /// </summary>
        private void _CBoxResolution_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Wired to SelectionChangeCommitted, so only a user choice reaches the device. When
            // UpdateGuiFromDut sets SelectedItem in code, it does not send a new resolution back.
            try
            {
                // Stays NoError when no measurement type is current, so that case reports OK without
                // writing anything.
                AppLayerError.Type error = AppLayerError.Type.NoError;

                if (SensorViewerControl.AppLayerManager == null)
                    return;

                if (!SensorViewerControl.AppLayerManager.SystemLoaded)
                    return;



                // get currently selected measurement type, is always first measurement channel 0
                ProdMeasType PMT = SensorViewerControl.AppLayerManager.SensorProduct.GetCurrentMeasurementType(0);

                if (PMT != null)
                {
                    // The items are boxed ints added by UpdateGuiFromDut, which is why the
                    // unboxing cast to int is valid.
                    error = SensorViewerControl.AppLayerManager.SensorProduct.SetResolution(PMT, (int)_CBoxResolution.SelectedItem);
                }


                // Reports the outcome in the status strip instead of a dialog. The device labels
                // are not refreshed here.
                if (error == AppLayerError.Type.NoError)
                    WriteToolStripStatusLable("OK", false);
                else
                    WriteToolStripStatusLable("Error: " + AppLayerError.Translate(error), true);
            }
            catch (Exception ex)
            {
                SensorViewer.ScLiquiFlowSensorProduct.ShowErrorMessage(ex);
            }
        }



        /// <summary>
        /// set new calibration field in sensor, we also have to update the GUI settings with UpdateGuiFromDut() afterwards,
        /// because flow unit etc. may change on every calibration change
        /// </summary>
        private void _CBoxCalibField_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Also wired to SelectionChangeCommitted, so only user choices switch the active
            // calibration field.
            if (SensorViewerControl.AppLayerManager == null)
                return;

            if (!SensorViewerControl.AppLayerManager.SystemLoaded)
                return;

            try
            {
                ((ScLiquiFlowSensorProduct)SensorViewerControl.AppLayerManager.SensorProduct).SetActiveCalibrationField((int)_CBoxCalibField.SelectedItem);
                // The cast relies on the items being boxed ints from
                // GetAvailableCalibrationFields.
                WriteToolStripStatusLable("OK", false);
            }
            catch (Exception ex)
            {
                SensorViewer.ScLiquiFlowSensorProduct.ShowErrorMessage(ex);
                // A failure is shown twice: once as an error dialog and once in full in the status
                // strip.
                WriteToolStripStatusLable("Error: " + ex.ToString(), true);
            }


            // update GUI with possibly switched products from sensor
            UpdateGuiFromDut();
        }



        /// <summary>
        /// save new default calibration field to device configuration EEPROM
        /// </summary>
        private void _BtnEditDefaultCalibField_Click(object sender, EventArgs e)
        {
            // The editor dialog gets the product object and writes the new default itself. This
            // handler only reacts afterwards if the dialog reports a change.
            try
            {
                // show calibration field editor form
                using (UsbSensorViewerGUI.Source.ProductForms.ScLiquiFlowSelectDefaultCalibFieldForm calibFieldForm = new UsbSensorViewerGUI.Source.ProductForms.ScLiquiFlowSelectDefaultCalibFieldForm((ScLiquiFlowSensorProduct)SensorViewerControl.AppLayerManager.SensorProduct))
                {
                    // Blocks until the modal dialog closes; the using block disposes it
                    // afterwards.
                    calibFieldForm.ShowDialog();


                    // update ComboBoxes if default calibration field has been changed from calibration field editor form
                    if (calibFieldForm.DefaultCalibFieldChanged)
                    {
                        // reset sensor, because GUI-show configurations are read/cached in sensor object
                        ((ScLiquiFlowSensorProduct)SensorViewerControl.AppLayerManager.SensorProduct).ResetSensor();


                        // update calibration field ComboBox
                        _CBoxCalibField.SelectedItem = ((ScLiquiFlowSensorProduct)SensorViewerControl.AppLayerManager.SensorProduct).GetActiveCalibrationField();
                    }
                }
            }
            catch (Exception ex)
            {
                SensorViewer.ScLiquiFlowSensorProduct.ShowErrorMessage(ex);
            }
        }



        /// <summary>
        /// save new default resolution to device configuration EEPROM
        /// </summary>
        private void _BtnEditDefaultResolution_Click(object sender, EventArgs e)
        {
            // The product editor needs to know whether the current channel 0 measurement is
            // linearized, because it edits a separate default for each case.
            try
            {
                // The cast assumes channel 0 holds an ScLiquiFlowProdMeasType. A null or other
                // type throws and is caught below.
                ScLiquiFlowProdMeasureID measId = ((ScLiquiFlowProdMeasType)SensorViewerControl.AppLayerManager.SensorProduct.GetCurrentMeasurementType(0)).ID;
                // Raw flow maps to false, linearized flow to true. Any other ID throws, so the
                // dialog is never opened for an unexpected measurement.
                bool IsLinearized = measId switch
                {
                    ScLiquiFlowProdMeasureID.FlowMeasTickRaw => false,
                    ScLiquiFlowProdMeasureID.FlowMeasLin => true,
                    _ => throw new Exception($"{nameof(ScLiquiFlowSensorProduct)}.{nameof(_BtnEditDefaultResolution_Click)}: unknown measurement type enum value."),
                };


                // show resolution editor form
                using (UsbSensorViewerGUI.Source.ProductForms.ScLiquiFlowSelectDefaultResolutionForm resolutionForm = new UsbSensorViewerGUI.Source.ProductForms.ScLiquiFlowSelectDefaultResolutionForm((ScLiquiFlowSensorProduct)SensorViewerControl.AppLayerManager.SensorProduct, IsLinearized))
                {
                    // Modal, like the calibration field editor. The default it may change is the
                    // one matching IsLinearized.
                    resolutionForm.ShowDialog();


                    // update ComboBoxes if default resolution has been changed from resolution editor form
                    if (resolutionForm.DefaultResolutionChanged)
                    {
                        // reset sensor, because GUI-show configurations are read/cached in sensor object (+ updates GUI-settings in GUI controls)
                        ((ScLiquiFlowSensorProduct)SensorViewerControl.AppLayerManager.SensorProduct).ResetSensor();


                        // update resolution ComboBox
                        _CBoxResolution.SelectedItem = ((ScLiquiFlowSensorProduct)SensorViewerControl.AppLayerManager.SensorProduct).GetDefaultResolution(IsLinearized);
                    }
                }
            }
            catch (Exception ex)
            {
                SensorViewer.ScLiquiFlowSensorProduct.ShowErrorMessage(ex);
            }
        }



        /// <summary>
        /// save new default heater setting to device configuration EEPROM
        /// </summary>
        private void _BtnEditDefaultHeaterSetting_Click(object sender, EventArgs e)
        {
            // Only opens the heater editor. Nothing in this control displays the heater setting,
            // so nothing needs refreshing afterwards.
            try
            {
                // show heater setting editor form
                using (UsbSensorViewerGUI.Source.ProductForms.ScLiquiFlowSelectDefaultHeaterSettingForm heaterSettingForm = new UsbSensorViewerGUI.Source.ProductForms.ScLiquiFlowSelectDefaultHeaterSettingForm((ScLiquiFlowSensorProduct)SensorViewerControl.AppLayerManager.SensorProduct))
                {
                    heaterSettingForm.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                SensorViewer.ScLiquiFlowSensorProduct.ShowErrorMessage(ex);
            }
        }



        /// <summary>
        /// Rejects the interval text unless it parses as a non-negative Int32. Setting Cancel keeps
        /// the focus in the box until the value is valid, with 0 meaning as fast as possible.
        /// </summary>
        private void _TbxMeasureIntervalTime_Validating(object sender, CancelEventArgs e)
        {
            try
            {
                int intTemp;
                // TryParse fails on empty, non-numeric or out-of-range text. For example, "abc"
                // and "99999999999" both cancel here.
                e.Cancel = !Int32.TryParse(_TbxMeasureIntervalTime.Text, out intTemp);

                if (e.Cancel == false)
                {
                    // Negative values parse but are rejected. For example, "-5" is an int, yet
                    // Cancel becomes true.
                    if (intTemp < 0) e.Cancel = true;
                }


                if (e.Cancel)
                {
                    MessageBox.Show("The entered sampling interval is not a valid integer. Please enter a valid integer (>=0) for the sampling interval in milliseconds (enter '0' for as fast as possible).",
                        "Sampling Interval Format Error", MessageBoxButtons.OK, MessageBoxIcon.Error);

                    // Selects the bad text so the next keystroke replaces it.
                    _TbxMeasureIntervalTime.SelectAll();
                    _TbxMeasureIntervalTime.Focus();
                }
            }
            catch (Exception ex)
            {
                SensorViewer.ScLiquiFlowSensorProduct.ShowErrorMessage(ex);
            }
        }



        // this function updates all enable/disable states of objects
        // whenever the program is idle
        private void Application_Idle(System.Object sender, System.EventArgs e)
        {
            // Runs on every idle cycle, so the enabled states track MeasureThreadRunning without
            // the start or stop code having to update them.
            if (SensorViewerControl.AppLayerManager == null)
                return;

            // Unlike the other handlers, this does not check SystemLoaded; it only needs a product
            // object in order to read MeasureThreadRunning.
            if (SensorViewerControl.AppLayerManager.SensorProduct == null)
                return;



            // Measurement Control
            _BtnRun.Enabled = !SensorViewerControl.AppLayerManager.SensorProduct.MeasureThreadRunning;
            // Run and Stop are always opposite, so exactly one of them is enabled at any time.
            _BtnStop.Enabled = SensorViewerControl.AppLayerManager.SensorProduct.MeasureThreadRunning;
            _LblMeas.Enabled = !SensorViewerControl.AppLayerManager.SensorProduct.MeasureThreadRunning;
            _CBoxMeasurement.Enabled = !SensorViewerControl.AppLayerManager.SensorProduct.MeasureThreadRunning;
            _LblMeasureIntervalTime.Enabled = !SensorViewerControl.AppLayerManager.SensorProduct.MeasureThreadRunning;
            _TbxMeasureIntervalTime.Enabled = !SensorViewerControl.AppLayerManager.SensorProduct.MeasureThreadRunning;
            _LblTimingInfoHeader.Enabled = !SensorViewerControl.AppLayerManager.SensorProduct.MeasureThreadRunning;
            _RBtnAbsolute.Enabled = !SensorViewerControl.AppLayerManager.SensorProduct.MeasureThreadRunning;
            _RBtnRelative.Enabled = !SensorViewerControl.AppLayerManager.SensorProduct.MeasureThreadRunning;


            // Product Setting
            _CBoxResolution.Enabled = !SensorViewerControl.AppLayerManager.SensorProduct.MeasureThreadRunning;
            // Product settings are locked during a run, so resolution, calibration field and
            // stored defaults cannot change mid-measurement.
            _CBoxCalibField.Enabled = !SensorViewerControl.AppLayerManager.SensorProduct.MeasureThreadRunning;
            _BtnEditDefaultResolution.Enabled = !SensorViewerControl.AppLayerManager.SensorProduct.MeasureThreadRunning;
            _BtnEditDefaultCalibField.Enabled = !SensorViewerControl.AppLayerManager.SensorProduct.MeasureThreadRunning;
            _BtnEditDefaultHeaterSetting.Enabled = !SensorViewerControl.AppLayerManager.SensorProduct.MeasureThreadRunning;
        }







        /// <summary>
        /// Reads the device details from the product into the labels and rebuilds both setting
        /// selectors. Initialize, measurement selection, stop and calibration changes all call it.
        /// Any read failure marks the text labels as read errors and reports the error in the
        /// status strip.
        /// </summary>
        private void UpdateGuiFromDut()
        {
            try
            {
                // The casts assume this control is only used with an ScLiquiFlowSensorProduct and
                // an SHDLC protocol configuration. Any other type throws and falls into the catch
                // below.
                _LblI2CAdrVal.Text = ((ScLiquiFlowSensorProduct)SensorViewerControl.AppLayerManager.SensorProduct).GetSensorI2cAddress().ToString();
                _LblSensorCableVersion.Text = ((ScLiquiFlowSensorProduct)SensorViewerControl.AppLayerManager.SensorProduct).GetSensorCableVersion();
                // For example, a device address of 0 shows as "RS485 (Adr: 0)".
                _LblInterfaceVal.Text = "RS485 (Adr: " + ((ComProtocolConfigShdlc)SensorViewerControl.AppLayerManager.ComProtocolConfig).DeviceAddress.ToString() + ")";

                // The value is shown, and a zero value also triggers the warning below.
                int scaleFac = ((ScLiquiFlowSensorProduct)SensorViewerControl.AppLayerManager.SensorProduct).GetScaleFactor();
                _LblScaleFactorVal.Text = scaleFac.ToString();

                // scale factor of calibration field should always be non-zero (especially when used with linearized measurements)
                if (scaleFac == 0)
                {
                    MessageBox.Show("The selected Calibration Field seems to be invalid (because\nthe Scale Factor in this Calibration Field is 0). Running\na linearized flow measurement will cause 0-division error.",
                                    "Invalid Calibration Field",
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Warning);
                }


                // get article name
                ((SensorProduct)(ScLiquiFlowSensorProduct)SensorViewerControl.AppLayerManager.SensorProduct).GetProductArticleCode(out String article);
                // GetProductArticleCode is called through the SensorProduct base type and returns
                // its value through an out parameter.
                _LblArticleCodeVal.Text = article;


                // get serial number from sensor
                ((SensorProduct)(ScLiquiFlowSensorProduct)SensorViewerControl.AppLayerManager.SensorProduct).GetProductSerial(out ulong tempSerial);
                // The serial is an unsigned 64-bit value shown in decimal.
                _LblSerialVal.Text = tempSerial.ToString();


                // get active calibration field from sensor
                int activeCalibField = ((ScLiquiFlowSensorProduct)SensorViewerControl.AppLayerManager.SensorProduct).GetActiveCalibrationField();

                // get available calibration fields from sensor
                int[] calibFields = ((ScLiquiFlowSensorProduct)SensorViewerControl.AppLayerManager.SensorProduct).GetAvailableCalibrationFields();
                // The list is rebuilt each time because the available fields can differ after a
                // reset or a change of calibration field.
                _CBoxCalibField.Items.Clear();

                // store calibration fields in ComboBox
                foreach (int field in calibFields) _CBoxCalibField.Items.Add(field);

                // select calibration field
                _CBoxCalibField.SelectedItem = activeCalibField;



                // get resolution settings for current measurement from sensor
                AppLayerError.Type error = AppLayerError.Type.NoError;

                // get actual measurement selection
                ProdMeasType PMT = SensorViewerControl.AppLayerManager.SensorProduct.GetCurrentMeasurementType(0);


                // clear resolution selector content
                _CBoxResolution.Items.Clear();


                // Without a current measurement on channel 0, the resolution list stays empty.
                if (PMT != null)
                {
                    // get list of possible resolutions in selected measurement mode
                    List<int> possibleResolutions = SensorViewerControl.AppLayerManager.SensorProduct.GetPossibleResolutions(PMT);
                    // Both the possible values and the current value depend on the chosen
                    // measurement type, so they are read with the same PMT.
                    error = SensorViewerControl.AppLayerManager.SensorProduct.GetResolution(PMT, out int resolution);


                    // show possible resolutions in selector
                    foreach (int res in possibleResolutions)
                    {
                        _CBoxResolution.Items.Add(res);
                    }

                    // Matching is done by Equals on boxed ints, so a device value of 12 selects
                    // item 12. On a read error the list is filled but nothing is selected.
                    if (error == AppLayerError.Type.NoError) _CBoxResolution.SelectedItem = resolution;
                }


                // Reached only when every read above succeeded.
                WriteToolStripStatusLable("OK", false);
            }
            catch (Exception ex)
            {
                // The selectors are not cleared in this path, so they may keep entries from an
                // earlier successful read.
                _LblI2CAdrVal.Text = "read error";
                _LblSensorCableVersion.Text = "read error";
                _LblInterfaceVal.Text = "read error";
                _LblScaleFactorVal.Text = "read error";
                _LblArticleCodeVal.Text = "read error";
                _LblSerialVal.Text = "read error";

                // Only the message is reported here, not the full exception, and no dialog
                // appears.
                WriteToolStripStatusLable("Error while updating product information from device: " + ex.Message, true);
            }
        }



        /// <summary>
        /// Create logger file header for current measurement setting.
        /// !! Must be set before each measurement start !!
        /// </summary>
        private void SetLogHeader()
        {
            // The entries are written in list order as key and value pairs for the data logger's
            // file header. _BtnRun_Click calls this right before starting the thread, so the
            // header reflects that run.
            List<KeyValuePair<String, String>> list = new List<KeyValuePair<String, String>>();

            // The version of the assembly running this code; only Major and Minor go into the
            // header.
            Version AssemblyVersion = Assembly.GetExecutingAssembly().GetName().Version;

            // The minor number is padded to two digits. For example, version 3.7 becomes "3.07"
            // and 3.12 becomes "3.12".
            list.Add(new KeyValuePair<String, String>("Viewer version", AssemblyVersion.Major.ToString() + "." + AssemblyVersion.Minor.ToString().PadLeft(2, '0')));
            // "F" is the full date and long time pattern of the current culture.
            list.Add(new KeyValuePair<String, String>("Measure start time", DateTime.Now.ToString("F")));
            // Uses the display text of the selected measurement, which is the same ToString shown
            // in the combo box.
            list.Add(new KeyValuePair<String, String>("Type of measurement", _CBoxMeasurement.SelectedItem.ToString()));
            list.Add(new KeyValuePair<String, String>("Sampling interval [ms]", SensorViewerControl.AppLayerManager.SensorProduct.MeasureThreadLoopDelayMs.ToString()));
            list.Add(new KeyValuePair<String, String>("Timing information", SensorViewerControl.AppLayerManager.SensorProduct.TimeStampFormat.ToString()));


            // read product information from sensor and save as string
            ((SensorProduct)(ScLiquiFlowSensorProduct)SensorViewerControl.AppLayerManager.SensorProduct).GetProductArticleCode(out String tempArticle);
            // These values are read from the device again rather than copied from the labels, so a
            // label showing "read error" does not end up in the header.
            list.Add(new KeyValuePair<String, String>("Article code", tempArticle));
            ((SensorProduct)(ScLiquiFlowSensorProduct)SensorViewerControl.AppLayerManager.SensorProduct).GetProductSerial(out ulong tempSerial);
            list.Add(new KeyValuePair<String, String>("Serial Number", tempSerial.ToString()));
            // Describes the communication hardware type and its configuration, as reported by the
            // manager's own objects.
            list.Add(new KeyValuePair<String, String>("COM HW Type", SensorViewerControl.AppLayerManager.ComHwType.GetDescription()));
            list.Add(new KeyValuePair<String, String>("COM HW Config", SensorViewerControl.AppLayerManager.ComHwConfig.ToLogString()));
            list.Add(new KeyValuePair<String, String>("Sensor Cable Version", ((ScLiquiFlowSensorProduct)SensorViewerControl.AppLayerManager.SensorProduct).GetSensorCableVersion()));
            list.Add(new KeyValuePair<String, String>("I2C Address", ((ScLiquiFlowSensorProduct)SensorViewerControl.AppLayerManager.SensorProduct).GetSensorI2cAddress().ToString()));
            list.Add(new KeyValuePair<String, String>("Scale Factor", ((ScLiquiFlowSensorProduct)SensorViewerControl.AppLayerManager.SensorProduct).GetScaleFactor().ToString()));


            // read actual measurement type resolution setting from sensor
            ProdMeasType tempMeasType = SensorViewerControl.AppLayerManager.SensorProduct.GetCurrentMeasurementType(0);
            // Reads the resolution for channel 0 directly; the returned error code does not change
            // what is written below.
            SensorViewerControl.AppLayerManager.SensorProduct.GetResolution(tempMeasType, out int tempResolution);
            list.Add(new KeyValuePair<String, String>("Resolution (bit)", tempResolution.ToString()));


            // read actual calibration field setting from sensor and save as string
            list.Add(new KeyValuePair<String, String>("Calibration Field", ((ScLiquiFlowSensorProduct)SensorViewerControl.AppLayerManager.SensorProduct).GetActiveCalibrationField().ToString()));


            // set logger header
            SensorViewerControl.AppLayerManager.DataLogger.LogFileHeader = list;
        }



        /// <summary>
        /// Releases the designer components container when one is set, then lets the base class
        /// dispose the child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }



        /// <summary>
        /// Creates and lays out all child controls and wires their event handlers. SuspendLayout
        /// and ResumeLayout make the many position and size settings apply as one layout pass. Both
        /// setting combo boxes use SelectionChangeCommitted, while the measurement box uses
        /// SelectedIndexChanged and so also reacts to changes made in code.
        /// </summary>
        private void InitializeComponent()
        {
            _LblTimingInfoHeader = new Label();
            _LblMeas = new Label();
            _LblMeasureIntervalTime = new Label();
            _GroupBoxMeasureControl = new GroupBox();
            _RBtnRelative = new RadioButton();
            _RBtnAbsolute = new RadioButton();
            _BtnStop = new Button();
            _CBoxMeasurement = new ComboBox();
            _TbxMeasureIntervalTime = new TextBox();
            _BtnRun = new Button();
            _GroupBoxProductSettings = new GroupBox();
            _BtnEditDefaultResolution = new Button();
            _BtnEditDefaultHeaterSetting = new Button();
            _BtnEditDefaultCalibField = new Button();
            _CBoxCalibField = new ComboBox();
            _LblSensorCableVersion = new Label();
            _CBoxResolution = new ComboBox();
            _LblScaleFactorVal = new Label();
            _LblI2CAdrVal = new Label();
            _LblArticleCodeVal = new Label();
            _LblSerialVal = new Label();
            _LblInterfaceVal = new Label();
            Label labelHeater = new Label();
            Label labelCalibField = new Label();
            Label labelFwVersion = new Label();
            Label labelResolution = new Label();
            Label labelScaleFactor = new Label();
            Label labelI2CAdr = new Label();
            Label labelArticleCode = new Label();
            Label labelSerial = new Label();
            Label labelInterface = new Label();
            _GroupBoxMeasureControl.SuspendLayout();
            _GroupBoxProductSettings.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelHeater
            // 
            labelHeater.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            labelHeater.AutoSize = true;
            labelHeater.ForeColor = SystemColors.ControlText;
            labelHeater.Location = new Point(227, 14);
            labelHeater.Name = "label3";
            labelHeater.Size = new Size(42, 13);
            labelHeater.TabIndex = 18;
            labelHeater.Text = "Heater:";
            // 
            // labelCalibField
            // 
            labelCalibField.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            labelCalibField.AutoSize = true;
            labelCalibField.ForeColor = SystemColors.ControlText;
            labelCalibField.Location = new Point(227, 62);
            labelCalibField.Name = "label2";
            labelCalibField.Size = new Size(84, 13);
            labelCalibField.TabIndex = 16;
            labelCalibField.Text = "Calibration Field:";
            // 
            // labelFwVersion
            // 
            labelFwVersion.ForeColor = SystemColors.ControlText;
            labelFwVersion.Location = new Point(6, 50);
            labelFwVersion.Name = "label1";
            labelFwVersion.Size = new Size(65, 13);
            labelFwVersion.TabIndex = 14;
            labelFwVersion.Text = "FW Version:";
            // 
            // labelResolution
            // 
            labelResolution.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            labelResolution.AutoSize = true;
            labelResolution.ForeColor = SystemColors.ControlText;
            labelResolution.Location = new Point(227, 38);
            labelResolution.Name = "label12";
            labelResolution.Size = new Size(80, 13);
            labelResolution.TabIndex = 12;
            labelResolution.Text = "Resolution (bit):";
            // 
            // labelScaleFactor
            // 
            labelScaleFactor.ForeColor = SystemColors.ControlText;
            labelScaleFactor.Location = new Point(6, 74);
            labelScaleFactor.Name = "_LblScaleFactor";
            labelScaleFactor.Size = new Size(76, 13);
            labelScaleFactor.TabIndex = 9;
            labelScaleFactor.Text = "Scale Factor:";
            // 
            // labelI2CAdr
            // 
            labelI2CAdr.ForeColor = SystemColors.ControlText;
            labelI2CAdr.Location = new Point(6, 62);
            labelI2CAdr.Name = "_LblI2CAdr";
            labelI2CAdr.Size = new Size(73, 13);
            labelI2CAdr.TabIndex = 8;
            labelI2CAdr.Text = "I2C Address:";
            // 
            // labelArticleCode
            // 
            labelArticleCode.ForeColor = SystemColors.ControlText;
            labelArticleCode.Location = new Point(6, 14);
            labelArticleCode.Name = "_LblArticleCode";
            labelArticleCode.Size = new Size(76, 13);
            labelArticleCode.TabIndex = 5;
            labelArticleCode.Text = "Article Code:";
            // 
            // labelSerial
            // 
            labelSerial.ForeColor = SystemColors.ControlText;
            labelSerial.Location = new Point(6, 26);
            labelSerial.Name = "_LblSerial";
            labelSerial.Size = new Size(76, 13);
            labelSerial.TabIndex = 4;
            labelSerial.Text = "Serial Number:";
            // 
            // labelInterface
            // 
            labelInterface.ForeColor = SystemColors.ControlText;
            labelInterface.Location = new Point(6, 38);
            labelInterface.Name = "_LblInterface";
            labelInterface.Size = new Size(65, 13);
            labelInterface.TabIndex = 1;
            labelInterface.Text = "Interface:";
            // 
            // _LblTimingInfoHeader
            // 
            _LblTimingInfoHeader.AutoSize = true;
            _LblTimingInfoHeader.ForeColor = SystemColors.ControlText;
            _LblTimingInfoHeader.Location = new Point(194, 44);
            _LblTimingInfoHeader.Name = "_LblTimingInfoHeader";
            _LblTimingInfoHeader.Size = new Size(96, 13);
            _LblTimingInfoHeader.TabIndex = 6;
            _LblTimingInfoHeader.Text = "Timing Information:";
            // 
            // _LblMeas
            // 
            _LblMeas.AutoSize = true;
            _LblMeas.ForeColor = SystemColors.ControlText;
            _LblMeas.Location = new Point(6, 44);
            _LblMeas.Name = "_LblMeas";
            _LblMeas.Size = new Size(113, 13);
            _LblMeas.TabIndex = 1;
            _LblMeas.Text = "Type of Measurement:";
            // 
            // _LblMeasureIntervalTime
            // 
            _LblMeasureIntervalTime.AutoSize = true;
            _LblMeasureIntervalTime.ForeColor = SystemColors.ControlText;
            _LblMeasureIntervalTime.Location = new Point(194, 21);
            _LblMeasureIntervalTime.Name = "_LblMeasureIntervalTime";
            _LblMeasureIntervalTime.Size = new Size(113, 13);
            _LblMeasureIntervalTime.TabIndex = 4;
            _LblMeasureIntervalTime.Text = "Sampling Interval [ms]:";
            // 
            // _GroupBoxMeasureControl
            // 
            _GroupBoxMeasureControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            _GroupBoxMeasureControl.Controls.Add(_RBtnRelative);
            _GroupBoxMeasureControl.Controls.Add(_RBtnAbsolute);
            _GroupBoxMeasureControl.Controls.Add(_LblTimingInfoHeader);
            _GroupBoxMeasureControl.Controls.Add(_BtnStop);
            _GroupBoxMeasureControl.Controls.Add(_LblMeas);
            _GroupBoxMeasureControl.Controls.Add(_CBoxMeasurement);
            _GroupBoxMeasureControl.Controls.Add(_LblMeasureIntervalTime);
            _GroupBoxMeasureControl.Controls.Add(_TbxMeasureIntervalTime);
            _GroupBoxMeasureControl.Controls.Add(_BtnRun);
            _GroupBoxMeasureControl.ForeColor = Color.Gray;
            _GroupBoxMeasureControl.Location = new Point(0, 0);
            _GroupBoxMeasureControl.Name = "_GroupBoxMeasureControl";
            _GroupBoxMeasureControl.Size = new Size(366, 90);
            _GroupBoxMeasureControl.TabIndex = 0;
            _GroupBoxMeasureControl.TabStop = false;
            _GroupBoxMeasureControl.Text = "Measurement Control";
            // 
            // _RBtnRelative
            // 
            _RBtnRelative.AutoSize = true;
            _RBtnRelative.ForeColor = SystemColors.ControlText;
            _RBtnRelative.Location = new Point(197, 61);
            _RBtnRelative.Name = "_RBtnRelative";
            _RBtnRelative.Size = new Size(64, 17);
            _RBtnRelative.TabIndex = 8;
            _RBtnRelative.Text = "Relative";
            _RBtnRelative.UseVisualStyleBackColor = true;
            // 
            // _RBtnAbsolute
            // 
            _RBtnAbsolute.AutoSize = true;
            _RBtnAbsolute.ForeColor = SystemColors.ControlText;
            _RBtnAbsolute.Location = new Point(267, 61);
            _RBtnAbsolute.Name = "_RBtnAbsolute";
            _RBtnAbsolute.Size = new Size(66, 17);
            _RBtnAbsolute.TabIndex = 7;
            _RBtnAbsolute.Text = "Absolute";
            _RBtnAbsolute.UseVisualStyleBackColor = true;
            // 
            // _BtnStop
            // 
            _BtnStop.ForeColor = SystemColors.ControlText;
            _BtnStop.Location = new Point(114, 16);
            _BtnStop.Name = "_BtnStop";
            _BtnStop.Size = new Size(65, 23);
            _BtnStop.TabIndex = 5;
            _BtnStop.Text = "Stop";
            _BtnStop.UseVisualStyleBackColor = true;
            _BtnStop.Click += new EventHandler(_BtnStop_Click);
            // 
            // _CBoxMeasurement
            // 
            _CBoxMeasurement.DropDownStyle = ComboBoxStyle.DropDownList;
            _CBoxMeasurement.ForeColor = SystemColors.ControlText;
            _CBoxMeasurement.FormattingEnabled = true;
            _CBoxMeasurement.Location = new Point(6, 60);
            _CBoxMeasurement.Name = "_CBoxMeasurement";
            _CBoxMeasurement.Size = new Size(173, 21);
            _CBoxMeasurement.TabIndex = 0;
            _CBoxMeasurement.DrawItem += new DrawItemEventHandler(_CBoxMeasurement_DrawItem);
            _CBoxMeasurement.DropDown += new EventHandler(_CBoxMeasurement_DropDown);
            _CBoxMeasurement.SelectedIndexChanged += new EventHandler(_CBoxMeasurement_SelectedIndexChanged);
            _CBoxMeasurement.DropDownClosed += new EventHandler(_CBoxMeasurement_DropDownClosed);
            // 
            // _TbxMeasureIntervalTime
            // 
            _TbxMeasureIntervalTime.ForeColor = SystemColors.ControlText;
            _TbxMeasureIntervalTime.Location = new Point(311, 18);
            _TbxMeasureIntervalTime.Name = "_TbxMeasureIntervalTime";
            _TbxMeasureIntervalTime.Size = new Size(45, 20);
            _TbxMeasureIntervalTime.TabIndex = 2;
            _TbxMeasureIntervalTime.Validating += new CancelEventHandler(_TbxMeasureIntervalTime_Validating);
            // 
            // _BtnRun
            // 
            _BtnRun.ForeColor = SystemColors.ControlText;
            _BtnRun.Location = new Point(6, 16);
            _BtnRun.Name = "_BtnRun";
            _BtnRun.Size = new Size(65, 23);
            _BtnRun.TabIndex = 3;
            _BtnRun.Text = "Run";
            _BtnRun.UseVisualStyleBackColor = true;
            _BtnRun.Click += new EventHandler(_BtnRun_Click);
            // 
            // _GroupBoxProductSettings
            // 
            _GroupBoxProductSettings.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            _GroupBoxProductSettings.Controls.Add(_BtnEditDefaultResolution);
            _GroupBoxProductSettings.Controls.Add(_BtnEditDefaultHeaterSetting);
            _GroupBoxProductSettings.Controls.Add(_BtnEditDefaultCalibField);
            _GroupBoxProductSettings.Controls.Add(labelHeater);
            _GroupBoxProductSettings.Controls.Add(_CBoxCalibField);
            _GroupBoxProductSettings.Controls.Add(labelCalibField);
            _GroupBoxProductSettings.Controls.Add(_LblSensorCableVersion);
            _GroupBoxProductSettings.Controls.Add(labelFwVersion);
            _GroupBoxProductSettings.Controls.Add(_CBoxResolution);
            _GroupBoxProductSettings.Controls.Add(labelResolution);
            _GroupBoxProductSettings.Controls.Add(_LblScaleFactorVal);
            _GroupBoxProductSettings.Controls.Add(_LblI2CAdrVal);
            _GroupBoxProductSettings.Controls.Add(labelScaleFactor);
            _GroupBoxProductSettings.Controls.Add(labelI2CAdr);
            _GroupBoxProductSettings.Controls.Add(_LblArticleCodeVal);
            _GroupBoxProductSettings.Controls.Add(_LblSerialVal);
            _GroupBoxProductSettings.Controls.Add(labelArticleCode);
            _GroupBoxProductSettings.Controls.Add(labelSerial);
            _GroupBoxProductSettings.Controls.Add(_LblInterfaceVal);
            _GroupBoxProductSettings.Controls.Add(labelInterface);
            _GroupBoxProductSettings.ForeColor = Color.Gray;
            _GroupBoxProductSettings.Location = new Point(372, 0);
            _GroupBoxProductSettings.Name = "_GroupBoxProductSettings";
            _GroupBoxProductSettings.Size = new Size(465, 90);
            _GroupBoxProductSettings.TabIndex = 1;
            _GroupBoxProductSettings.TabStop = false;
            _GroupBoxProductSettings.Text = "Product Settings";
            // 
            // _BtnEditDefaultResolution
            // 
            _BtnEditDefaultResolution.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            _BtnEditDefaultResolution.FlatStyle = FlatStyle.System;
            _BtnEditDefaultResolution.Location = new Point(374, 34);
            _BtnEditDefaultResolution.Name = "_BtnEditDefaultResolution";
            _BtnEditDefaultResolution.Size = new Size(85, 23);
            _BtnEditDefaultResolution.TabIndex = 24;
            _BtnEditDefaultResolution.Text = "Edit Default...";
            _BtnEditDefaultResolution.UseVisualStyleBackColor = true;
            _BtnEditDefaultResolution.Click += new EventHandler(_BtnEditDefaultResolution_Click);
            // 
            // _BtnEditDefaultHeaterSetting
            // 
            _BtnEditDefaultHeaterSetting.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            _BtnEditDefaultHeaterSetting.FlatStyle = FlatStyle.System;
            _BtnEditDefaultHeaterSetting.Location = new Point(312, 10);
            _BtnEditDefaultHeaterSetting.Name = "_BtnEditDefaultHeaterSetting";
            _BtnEditDefaultHeaterSetting.Size = new Size(147, 23);
            _BtnEditDefaultHeaterSetting.TabIndex = 23;
            _BtnEditDefaultHeaterSetting.Text = "Edit Default Heater Setting...";
            _BtnEditDefaultHeaterSetting.UseVisualStyleBackColor = true;
            _BtnEditDefaultHeaterSetting.Click += new EventHandler(_BtnEditDefaultHeaterSetting_Click);
            // 
            // _BtnEditDefaultCalibField
            // 
            _BtnEditDefaultCalibField.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            _BtnEditDefaultCalibField.FlatStyle = FlatStyle.System;
            _BtnEditDefaultCalibField.Location = new Point(374, 58);
            _BtnEditDefaultCalibField.Name = "_BtnEditDefaultCalibField";
            _BtnEditDefaultCalibField.Size = new Size(85, 23);
            _BtnEditDefaultCalibField.TabIndex = 22;
            _BtnEditDefaultCalibField.Text = "Edit Default...";
            _BtnEditDefaultCalibField.UseVisualStyleBackColor = true;
            _BtnEditDefaultCalibField.Click += new EventHandler(_BtnEditDefaultCalibField_Click);
            // 
            // _CBoxCalibField
            // 
            _CBoxCalibField.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            _CBoxCalibField.DropDownStyle = ComboBoxStyle.DropDownList;
            _CBoxCalibField.ForeColor = SystemColors.ControlText;
            _CBoxCalibField.FormattingEnabled = true;
            _CBoxCalibField.Location = new Point(313, 59);
            _CBoxCalibField.Name = "_CBoxCalibField";
            _CBoxCalibField.Size = new Size(55, 21);
            _CBoxCalibField.TabIndex = 17;
            _CBoxCalibField.SelectionChangeCommitted += new EventHandler(_CBoxCalibField_SelectedIndexChanged);
            // 
            // _LblSensorCableVersion
            // 
            _LblSensorCableVersion.ForeColor = SystemColors.ControlText;
            _LblSensorCableVersion.Location = new Point(79, 50);
            _LblSensorCableVersion.Name = "_LblSensorCableVersion";
            _LblSensorCableVersion.Size = new Size(131, 13);
            _LblSensorCableVersion.TabIndex = 15;
            _LblSensorCableVersion.Text = "-";
            // 
            // _CBoxResolution
            // 
            _CBoxResolution.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            _CBoxResolution.DropDownStyle = ComboBoxStyle.DropDownList;
            _CBoxResolution.ForeColor = SystemColors.ControlText;
            _CBoxResolution.FormattingEnabled = true;
            _CBoxResolution.Location = new Point(313, 35);
            _CBoxResolution.Name = "_CBoxResolution";
            _CBoxResolution.Size = new Size(55, 21);
            _CBoxResolution.TabIndex = 13;
            _CBoxResolution.SelectionChangeCommitted += new EventHandler(_CBoxResolution_SelectedIndexChanged);
            // 
            // _LblScaleFactorVal
            // 
            _LblScaleFactorVal.ForeColor = SystemColors.ControlText;
            _LblScaleFactorVal.Location = new Point(79, 74);
            _LblScaleFactorVal.Name = "_LblScaleFactorVal";
            _LblScaleFactorVal.Size = new Size(131, 13);
            _LblScaleFactorVal.TabIndex = 11;
            _LblScaleFactorVal.Text = "-";
            // 
            // _LblI2CAdrVal
            // 
            _LblI2CAdrVal.ForeColor = SystemColors.ControlText;
            _LblI2CAdrVal.Location = new Point(79, 62);
            _LblI2CAdrVal.Name = "_LblI2CAdrVal";
            _LblI2CAdrVal.Size = new Size(132, 13);
            _LblI2CAdrVal.TabIndex = 10;
            _LblI2CAdrVal.Text = "-";
            // 
            // _LblArticleCodeVal
            // 
            _LblArticleCodeVal.ForeColor = SystemColors.ControlText;
            _LblArticleCodeVal.Location = new Point(78, 14);
            _LblArticleCodeVal.Name = "_LblArticleCodeVal";
            _LblArticleCodeVal.Size = new Size(132, 13);
            _LblArticleCodeVal.TabIndex = 7;
            _LblArticleCodeVal.Text = "-";
            // 
            // _LblSerialVal
            // 
            _LblSerialVal.ForeColor = SystemColors.ControlText;
            _LblSerialVal.Location = new Point(78, 26);
            _LblSerialVal.Name = "_LblSerialVal";
            _LblSerialVal.Size = new Size(132, 13);
            _LblSerialVal.TabIndex = 6;
            _LblSerialVal.Text = "-";
            // 
            // _LblInterfaceVal
            // 
            _LblInterfaceVal.ForeColor = SystemColors.ControlText;
            _LblInterfaceVal.Location = new Point(78, 38);
            _LblInterfaceVal.Name = "_LblInterfaceVal";
            _LblInterfaceVal.Size = new Size(132, 13);
            _LblInterfaceVal.TabIndex = 3;
            _LblInterfaceVal.Text = "-";
            // 
            // MeasureControlScLiquiFlowSensor
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(_GroupBoxProductSettings);
            this.Controls.Add(_GroupBoxMeasureControl);
            this.Name = "MeasureControlScLiquiFlowSensor";
            this.Size = new Size(840, 90);
            _GroupBoxMeasureControl.ResumeLayout(false);
            _GroupBoxMeasureControl.PerformLayout();
            _GroupBoxProductSettings.ResumeLayout(false);
            _GroupBoxProductSettings.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
