/*
 * Connects a panel of buttons, radio buttons and enum-backed combo boxes to a gas meter product
 * object taken from the application layer, and starts and stops capture on that product.
 * Initialize reads the product's flow unit, standard conditions, interval set and timestamp format
 * into the controls. Run goes the other way: it writes the controls back to the product, builds
 * the log header and then starts the product's measure thread. The controls keep no settings of
 * their own: each combo box lists an enum, and each selected member is turned into product values
 * by one switch per setting. The idle handler works out again, on every pass, which controls are
 * enabled from the measure thread state and the gas recognition request. The panel therefore
 * follows the thread without the click handlers touching any Enabled flag.
 */
using System;
using SensorViewer;

namespace SensorViewerGUI
{
    /// <summary>
    /// Measure view from for interfacing with gasmeter reference design.
    /// </summary>
    public partial class MeasureControlGasmeterRefDesign : MeasureControl
    {
        /// <summary>
        /// Mode for Gasmeter measuring.
        /// </summary>
        public enum GasmeterMeasureMode
        {
            /// <summary>
            /// The Format handler turns the Description text into the label the combo box shows,
            /// and SetLogHeader writes the same text as the measurement mode. The numeric value is
            /// never sent to the product; the product gets the interval triple chosen in
            /// UpdateProductFromControls instead.
            /// </summary>
            [System.ComponentModel.Description("Test Mode")]
            Test_Mode = 0,
            [System.ComponentModel.Description("Gasmeter Mode")]
            Gasmeter_Mode = 1
        }

        /// <summary>
        /// Unit and prefix code for Gasmeter
        /// </summary>
        public enum GasmeterUnitPrefixAndUnit
        {
            /// <summary>
            /// ln maps to prefix normal with unit Nliters, while ls and m3 share the StandardLiter
            /// unit and differ only by prefix. Selecting ln also pins the standard conditions to
            /// 0°C and 1013.25 through the selection change handler.
            /// </summary>
            [System.ComponentModel.Description("ln")]
            ln = 0,
            [System.ComponentModel.Description("ls")]
            ls = 1,
            [System.ComponentModel.Description("m3")]
            m3 = 2
        }

        /// <summary>
        /// Timebase code for Gasmeter
        /// </summary>
        public enum GasmeterUnitTimebase
        {
            /// <summary>
            /// This choice applies only to the flow unit code. The volume unit code built in
            /// UpdateProductFromControls always gets the standard timebase, whatever is selected
            /// here.
            /// </summary>
            [System.ComponentModel.Description("min")]
            min = 0,
            [System.ComponentModel.Description("h")]
            h = 1
        }
      
        /// <summary>
        /// Standard temperature code for Gasmeter
        /// </summary>
        public enum GasmeterUnitStdTemp
        {
            /// <summary>
            /// UpdateProductFromControls maps each member to exactly one float, and
            /// UpdateControlsFromProduct compares against the same floats. A new member therefore
            /// needs a case in both places, or loading that value from the product throws.
            /// </summary>
            [System.ComponentModel.Description("0°C")]
            C_0 = 0,
            [System.ComponentModel.Description("15°C")]
            C_15 = 1,
            [System.ComponentModel.Description("20°C")]
            C_20 = 2
        }

        /// <summary>
        /// Standard pressure code for Gasmeter
        /// </summary>
        public enum GasmeterUnitStdPressure
        {
            /// <summary>
            /// These are the values written to the unit's StdCondPressureHpa. The description
            /// strings carry no unit; the "Ps" label next to the box stands beside them.
            /// </summary>
            [System.ComponentModel.Description("1013.25")]
            HPA_1013_25 = 0,
            [System.ComponentModel.Description("980.67")]
            HPA_980_67 = 1
        }

        // The GasmeterProduct object.
        private ShdlcGasMeterRefDesignProduct _GasmeterProduct;

        /// <summary>
        /// Constructor.
        /// </summary>
        public MeasureControlGasmeterRefDesign()
        {
            // All controls must exist before the tooltips and data sources below are attached to
            // them, so InitializeComponent has to run first.
            this.InitializeComponent();
            this.SetToolTipToControl(this._BtnRun,  "Run data capture from Reference Design");
            this.SetToolTipToControl(this._RBtnAbsolute,  "Uses the local PC time as timing information");
            this.SetToolTipToControl(this._RBtnRelative,  "Uses the timing information from Gasmeter Reference Design");
            this.SetToolTipToControl(this._BtnStop,  "Stops the data capture");

            // Application idle event to determine idle times.
            System.Windows.Forms.Application.Idle += this.Application_Idle;

            // Initialize comboboxes.
            _ComboboxMeasurementMode.DataSource = System.Enum.GetValues(typeof(GasmeterMeasureMode));
            // Binding the arrays from Enum.GetValues makes each SelectedItem a boxed enum member,
            // which every handler casts back to its enum type. Each box starts on the first member
            // of its enum until Initialize reads the product.
            _CbxUnitPrefixAndUnit.DataSource = System.Enum.GetValues(typeof(GasmeterUnitPrefixAndUnit));
            _CbxUnitTimebase.DataSource = System.Enum.GetValues(typeof(GasmeterUnitTimebase));
            _CbxUnitStdCondT.DataSource = System.Enum.GetValues(typeof(GasmeterUnitStdTemp));
            _CbxUnitStdCondP.DataSource = System.Enum.GetValues(typeof(GasmeterUnitStdPressure));
        }

        // Override.
        public override void Initialize()
        {
            // Check if system was loaded.
            if (null == SensorViewerControl.AppLayerManager) return;
            // Without a loaded system there is no product to read, so the controls keep their
            // first-member defaults and _GasmeterProduct is not assigned.
            if (false == SensorViewerControl.AppLayerManager.SystemLoaded) return;

            // The type check compares exact types, so a product of a derived type is rejected as
            // well. Any throw in this block, including UpdateControlsFromProduct meeting a product
            // setting the enums cannot express, ends in a message box. Controls filled before the
            // throw keep their new values and the rest keep their earlier ones.
            try
            {
                // Check if sensor product object is really a Gasmeter Reference Design object.
                if (SensorViewerControl.AppLayerManager.SensorProduct.GetType() != typeof(ShdlcGasMeterRefDesignProduct))
                    throw new Exception("The instanced sensor product in the application layer is not a ShdlcGasMeterRefDesignProduct.");

                // cast back from sensor product to gasmeter product.
                this._GasmeterProduct = (ShdlcGasMeterRefDesignProduct)SensorViewerControl.AppLayerManager.SensorProduct;

                // update measurement control elements w.r.t. current product state.
                this.UpdateControlsFromProduct();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }

        // Override.
        public override void Deinitialize()
        {
            System.Windows.Forms.Application.Idle -= this.Application_Idle;
            // The idle handler is detached above so it stops rewriting this control's buttons.
            // DoEvents then processes window messages that are already queued.
            System.Windows.Forms.Application.DoEvents();
        }

        /// <summary>
        /// Run button event.
        /// </summary>
        /// <param name="sender">Default.</param>
        /// <param name="e">Default.</param>
        private void _BtnRun_Click(object sender, EventArgs e)
        {
            // Check if SensorViewerControl object instanced and system loaded.
            if (null == SensorViewerControl.AppLayerManager) return;
            if (false == SensorViewerControl.AppLayerManager.SystemLoaded) return;

            // The running check makes a second Run click during capture do nothing. The order
            // inside matters: product settings are written first, so the header is built after the
            // product has received the chosen units, and both happen before the thread starts.
            try
            {
                // Only start measuring if measuring thread isn't already running.
                if (this._GasmeterProduct.MeasureThreadRunning == false)
                {
                    // Update product object w.r.t. current settings.
                    this.UpdateProductFromControls();

                    // Set the CSVLog file header according to current settings.
                    this.SetLogHeader();

                    // Start measure thread with default measure thread data object.
                    this._GasmeterProduct.RunMeasureThread(new MeasureThreadData());
                }
            }
            catch (Exception ex)
            {
                // Exceptions thrown by the switches in UpdateProductFromControls are caught here,
                // so the measure thread is not started with a rejected selection.
                System.Windows.Forms.MessageBox.Show(ex.Message, "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Stop button event.
        /// </summary>
        /// <param name="sender">Default.</param>
        /// <param name="e">Default.</param>
        private void _BtnStop_Click(object sender, EventArgs e)
        {
            // Check if SensorViewerControl object instanced and system loaded.
            if (null == SensorViewerControl.AppLayerManager) return;
            if (false == SensorViewerControl.AppLayerManager.SystemLoaded) return;

            // Stop acts only while the thread runs, so a click when idle does nothing. The idle
            // handler also disables this button in that state.
            try
            {
                // Only stop measuring if the measuring thread is running.
                if (this._GasmeterProduct.MeasureThreadRunning == true)
                {
                    // Stop the measure thread.
                    this._GasmeterProduct.StopMeasureThread();
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Check if settings are working for GasMeter.
        /// </summary>
        /// <param name="sender">Default.</param>
        /// <param name="e">Default.</param>
        private void _CbxUnitPrefixAndUnit_SelectedIndexChanged(object sender, EventArgs e)
        {
            // This handler runs whenever the selection changes, whether the user picks a unit or
            // UpdateControlsFromProduct sets one. Selecting ln overwrites both standard-condition
            // boxes with 0°C and 1013.25, and the idle handler then keeps those boxes disabled
            // while ln stays selected. Switching to ls or m3 leaves the previous standard
            // conditions in place.
            if ((GasmeterUnitPrefixAndUnit)this._CbxUnitPrefixAndUnit.SelectedItem == GasmeterUnitPrefixAndUnit.ln)
            {
                this._CbxUnitStdCondT.SelectedItem = GasmeterUnitStdTemp.C_0;
                this._CbxUnitStdCondP.SelectedItem = GasmeterUnitStdPressure.HPA_1013_25;
            }
        }

        /// <summary>
        /// Format
        /// </summary>
        private void _Combobox_Format(object sender, System.Windows.Forms.ListControlConvertEventArgs e)
        {
            // Every enum-backed box shares this handler. Each item is displayed with the text from
            // EnumHelper.GetDescription instead of the member name, while SelectedItem stays the
            // enum member itself.
            e.Value = EnumHelper.GetDescription((System.Enum)e.ListItem);
        }

        /// <summary>
        /// Force Manual Gas Recognition button event.
        /// </summary>
        /// <param name="sender">Default.</param>
        /// <param name="e">Default.</param>
        private void _BtnForceManualGasRecognition_Click(object sender, EventArgs e)
        {
            // Check if SensorViewerControl object instanced and system loaded and measure thread is running.
            if (null == SensorViewerControl.AppLayerManager) return;
            if (false == SensorViewerControl.AppLayerManager.SystemLoaded) return;
            // A manual gas recognition can only be requested while capture is running. The idle
            // handler enables the button only in that same state.
            if (false == this._GasmeterProduct.MeasureThreadRunning) return;

            // The click only sets a request value on the product. The idle handler keeps the
            // button disabled while that value reads GasRecognitionRequested or GasRecognitionStarted,
            // and re-enables it once the value reads GasRecognitionIdle.
            try
            {
                // Force the Manual Gas Recognition by changing the product object property ManualGasRecognitionRequest.
                this._GasmeterProduct.ManualGasRecognitionRequest = ShdlcGasMeterRefDesignProduct.ManualGasRecognitionState.GasRecognitionRequested;
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Application idle event.
        /// </summary>
        /// <param name="sender">Default.</param>
        /// <param name="e">Default.</param>
        private void Application_Idle(object sender, EventArgs e)
        {
            // Check if sensor product was instanced.
            if (null == SensorViewerControl.AppLayerManager) return;
            // Application.Idle fires each time the message queue empties, so this handler runs
            // often and writes every Enabled flag on each pass instead of tracking changes.
            if (null == SensorViewerControl.AppLayerManager.SensorProduct) return;

            // Control GUI according to measure thread state.
            if (this._GasmeterProduct.MeasureThreadRunning)
            {
                // Control run button.
                this._BtnRun.Enabled = false;
                // While capture runs, only Stop stays usable. Every setting is locked, so the
                // product settings and the header written at Run stay the same for the whole
                // capture.
                this._BtnStop.Enabled = true;

                // Control the GUI settings picker element.
                this._RBtnAbsolute.Enabled = false;
                this._RBtnRelative.Enabled = false;

                this._CbxUnitPrefixAndUnit.Enabled = false;
                this._CbxUnitTimebase.Enabled = false;
                this._CbxUnitStdCondT.Enabled = false;
                this._CbxUnitStdCondP.Enabled = false;
                this._ComboboxMeasurementMode.Enabled = false;

                // Control Button for starting Gas Recognition.
                switch (this._GasmeterProduct.ManualGasRecognitionRequest)
                {
                    // Idle means no request is pending, so a new one may be made.
                    case ShdlcGasMeterRefDesignProduct.ManualGasRecognitionState.GasRecognitionIdle:
                        this._BtnForceManualGasRecognition.Enabled = true;
                        this._BtnForceManualGasRecognition.Text = "Force Manual Gas Recognition";
                        break;

                    // Requested, which the click handler writes, and Started both count as in
                    // progress. Either state blocks a second request from the button.
                    case ShdlcGasMeterRefDesignProduct.ManualGasRecognitionState.GasRecognitionRequested:
                    case ShdlcGasMeterRefDesignProduct.ManualGasRecognitionState.GasRecognitionStarted:
                        this._BtnForceManualGasRecognition.Enabled = false;
                        this._BtnForceManualGasRecognition.Text = "Gas Recognition running...";
                        break;

                    // Any other state value throws out of the idle handler, and nothing in this
                    // method catches it.
                    default:
                        throw new Exception("MeasureControlGasmeterRefDesign.Application_Idle: unknown ManualGasRecognitionState enum value.");
                }
            }
            else
            {
                // Control run button.
                this._BtnRun.Enabled = true;
                // With capture stopped, Run and the settings become usable again. The gas
                // recognition button is disabled because the click handler ignores requests
                // without a running thread.
                this._BtnStop.Enabled = false;

                // Control the GUI settings picker element.
                this._RBtnAbsolute.Enabled = true;
                this._RBtnRelative.Enabled = true;

                this._CbxUnitPrefixAndUnit.Enabled = true;
                this._CbxUnitTimebase.Enabled = true;
                this._ComboboxMeasurementMode.Enabled = true;

                // Control Button for starting Gas Recognition.
                this._BtnForceManualGasRecognition.Enabled = false;

                // Standard conditions are fixed for ln
                if ((GasmeterUnitPrefixAndUnit)this._CbxUnitPrefixAndUnit.SelectedItem == GasmeterUnitPrefixAndUnit.ln)
                {
                    // With ln selected, the prefix change handler has already fixed the conditions
                    // at 0°C and 1013.25, so their boxes stay disabled. For ls and m3 the user may
                    // pick any pair.
                    this._CbxUnitStdCondT.Enabled = false;
                    this._CbxUnitStdCondP.Enabled = false;
                }
                else
                {
                    this._CbxUnitStdCondT.Enabled = true;
                    this._CbxUnitStdCondP.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Set the logger header of log file according to current product settings.
        /// </summary>
        private void SetLogHeader()
        {
            // Create list of Key-Value-Pair.
            System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>> header = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<string, string>>();

            // Format version number.
            System.Version ver = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;

            // Two flow values and two accumulated values are queried. Each unit code becomes one
            // of the four unit rows of the header, labelled Device or User.
            MeasureInfo infoFlowDevice;
            MeasureInfo infoFlowUser;
            MeasureInfo infoVolumeDevice;
            MeasureInfo infoVolumeUser;
            this._GasmeterProduct.GetMeasureInfo((int)ShdlcGasMeterRefDesignProdMeasureID.FlowDevice, out infoFlowDevice);
            this._GasmeterProduct.GetMeasureInfo((int)ShdlcGasMeterRefDesignProdMeasureID.FlowUser, out infoFlowUser);
            this._GasmeterProduct.GetMeasureInfo((int)ShdlcGasMeterRefDesignProdMeasureID.VolumeDevice, out infoVolumeDevice);
            this._GasmeterProduct.GetMeasureInfo((int)ShdlcGasMeterRefDesignProdMeasureID.VolumeUser, out infoVolumeUser);

            // Add data to Key-Value-Pair.
            header.Add(new System.Collections.Generic.KeyValuePair<string, string>("Viewer Version", ver.Major.ToString() + "." + ver.Minor.ToString().PadLeft(2, '0')));
            // The version row above joins major and minor, with the minor part zero-padded to two
            // digits; for example, assembly version 3.5 gives "3.05". The device rows copy the
            // label texts that UpdateControlsFromProduct filled, so the header repeats what the
            // panel shows.
            header.Add(new System.Collections.Generic.KeyValuePair<string, string>("Article Code", this._LblArticleCode.Text));
            header.Add(new System.Collections.Generic.KeyValuePair<string, string>("Serial Number", this._LblSerialNumber.Text));
            header.Add(new System.Collections.Generic.KeyValuePair<string, string>("FW Version", this._LblFwVersion.Text));
            // The Gas Type row takes whatever the label holds, and UpdateControlsFromProduct sets
            // that label to an empty string.
            header.Add(new System.Collections.Generic.KeyValuePair<string, string>("Gas Type", this._LblGasType.Text));
            // The mode is written as its description text, for example "Gasmeter Mode" rather than
            // the member name.
            header.Add(new System.Collections.Generic.KeyValuePair<string, string>("Measurement Mode", EnumHelper.GetDescription((System.Enum)this._ComboboxMeasurementMode.SelectedItem)));
            // Each unit row is the unit code's log string followed by its unit description in
            // parentheses. The list keeps the rows in the order they are added.
            header.Add(new System.Collections.Generic.KeyValuePair<string, string>("Flow Unit Device", infoFlowDevice.UnitCode.ToUnitStringLog() + " (" + infoFlowDevice.UnitCode.Unit.ToDescriptionString() + ")"));
            header.Add(new System.Collections.Generic.KeyValuePair<string, string>("Flow Unit User", infoFlowUser.UnitCode.ToUnitStringLog() + " (" + infoFlowUser.UnitCode.Unit.ToDescriptionString() + ")"));
            header.Add(new System.Collections.Generic.KeyValuePair<string, string>("Volume Unit Device", infoVolumeDevice.UnitCode.ToUnitStringLog() + " (" + infoVolumeDevice.UnitCode.Unit.ToDescriptionString() + ")"));
            header.Add(new System.Collections.Generic.KeyValuePair<string, string>("Volume Unit User", infoVolumeUser.UnitCode.ToUnitStringLog() + " (" + infoVolumeUser.UnitCode.Unit.ToDescriptionString() + ")"));

            // Update logger object header.
            SensorViewerControl.AppLayerManager.DataLogger.LogFileHeader = header;
        }

        /// <summary>
        /// Update the elements of the GUI to reflect what the productobject contains as values.
        /// </summary>
        private void UpdateControlsFromProduct()
        {
            // Update ProductInfo.
            string productArticleCode;
            // Article code, serial and firmware version come straight from the product. The serial
            // is a ulong printed in decimal.
            ulong productArticleSerial;
            this._GasmeterProduct.GetProductArticleCode(out productArticleCode);
            this._LblArticleCode.Text = productArticleCode;
            this._GasmeterProduct.GetProductSerial(out productArticleSerial);
            this._LblSerialNumber.Text = productArticleSerial.ToString();
            this._LblFwVersion.Text = this._GasmeterProduct.GetFirmwareVersion();
            this._LblGasType.Text = "";

            // Update flow and volume units and the combobox settings (helps to see if its legal or not).
            // (Volume can have the same unit, but the timebase is always "Ts" for standard timebase)
            UnitCode tempHelper = this._GasmeterProduct.UserUnitCodeFlow;

            // Standard Conditions
            if (tempHelper.Unit.StdCondPressureHpa == 1013.25f) this._CbxUnitStdCondP.SelectedItem = GasmeterUnitStdPressure.HPA_1013_25;
            else if (tempHelper.Unit.StdCondPressureHpa == 980.67f) this._CbxUnitStdCondP.SelectedItem = GasmeterUnitStdPressure.HPA_980_67;
            else throw new Exception("MeasureControlGasmeterRefDesign.UpdateControlsFromProduct: GUI not ready to operate with given standard pressure.");
            // The standard conditions are chosen before the prefix/unit box is set. If setting
            // that box changes its selection to ln, the change handler replaces both condition
            // boxes with 0°C and 1013.25. Any pressure, temperature, timebase or prefix/unit
            // combination not listed throws, and Initialize reports it.
            if (tempHelper.Unit.StdCondTempC == 0.0f) this._CbxUnitStdCondT.SelectedItem = GasmeterUnitStdTemp.C_0;
            else if (tempHelper.Unit.StdCondTempC == 15.0f) this._CbxUnitStdCondT.SelectedItem = GasmeterUnitStdTemp.C_15;
            else if (tempHelper.Unit.StdCondTempC == 20.0f) this._CbxUnitStdCondT.SelectedItem = GasmeterUnitStdTemp.C_20;
            else throw new Exception("MeasureControlGasmeterRefDesign.UpdateControlsFromProduct: GUI not ready to operate with given standard temperature.");

            // Timebase
            if (tempHelper.TimeBase.Val == TimeBase.TimeBaseEnum.perMinute) this._CbxUnitTimebase.SelectedItem = GasmeterUnitTimebase.min;
            else if (tempHelper.TimeBase.Val == TimeBase.TimeBaseEnum.perHour) this._CbxUnitTimebase.SelectedItem = GasmeterUnitTimebase.h;
            else throw new Exception("MeasureControlGasmeterRefDesign.UpdateControlsFromProduct: GUI not ready to operate with given timebase.");

            // Prefix+Unit
            if (tempHelper.Prefix.Val == Prefix.PrefixEnum.one && tempHelper.Unit.Val == Unit.UnitEnum.normLiter) this._CbxUnitPrefixAndUnit.SelectedItem = GasmeterUnitPrefixAndUnit.ln;
            else if (tempHelper.Prefix.Val == Prefix.PrefixEnum.one && tempHelper.Unit.Val == Unit.UnitEnum.StandardLiterUserDefined) this._CbxUnitPrefixAndUnit.SelectedItem = GasmeterUnitPrefixAndUnit.ls;
            else if (tempHelper.Prefix.Val == Prefix.PrefixEnum.kilo && tempHelper.Unit.Val == Unit.UnitEnum.StandardLiterUserDefined) this._CbxUnitPrefixAndUnit.SelectedItem = GasmeterUnitPrefixAndUnit.m3;
            else throw new Exception("MeasureControlGasmeterRefDesign.UpdateControlsFromProduct: GUI not ready to operate with given prefix/unit.");

            // Modes from MeasureInterval, AccurateMeasureInterval and GasRecognitionCycle.
            if ((this._GasmeterProduct.QuickMeasureIntervalMs == 1000) && (this._GasmeterProduct.AccurateMeasureIntervalMs == 2000) && (this._GasmeterProduct.GasRecognitionIntervalS == 120))
            {
                // A mode is recognised only by an exact triple of quick interval, accurate
                // interval and gas recognition interval. For example, 1000 ms, 2000 ms and 120 s
                // select Test Mode.
                this._ComboboxMeasurementMode.SelectedItem = GasmeterMeasureMode.Test_Mode;
            }
            else if ((this._GasmeterProduct.QuickMeasureIntervalMs == 2000) && (this._GasmeterProduct.AccurateMeasureIntervalMs == 30000) && (this._GasmeterProduct.GasRecognitionIntervalS == 86400))
            {
                // Gasmeter Mode likewise needs its own exact triple; its gas recognition interval
                // of 86400 s is one day.
                this._ComboboxMeasurementMode.SelectedItem = GasmeterMeasureMode.Gasmeter_Mode;
            }
            else
            {
                // Any other triple throws, leaving the mode box on its previous member and the
                // timestamp radio buttons unchanged.
                throw new Exception("MeasureControlGasmeterRefDesign.UpdateControlsFromProduct: the combination of MeasureInterval, AccurateMeasureInterval and GasRecognitionCycle is unknown for the software (only two combinations are allowed: Test Mode and Gasmeter Mode).");
            }

            // Check timestamp settings of product object and update control element.
            if (this._GasmeterProduct.TimeStampFormat == TimeInfoFormat.Absolute)
            {
                // Both flags are set explicitly. Any format other than Absolute, not only
                // Relative, shows as Relative.
                this._RBtnAbsolute.Checked = true;
                this._RBtnRelative.Checked = false;
            }
            else
            {
                this._RBtnAbsolute.Checked = false;
                this._RBtnRelative.Checked = true;
            }
        }

        /// <summary>
        /// Update the product with actual values according to GUI settings.
        /// </summary>
        private void UpdateProductFromControls()
        {
            // Create Prefix object for UnitCode objects.
            Prefix tempInfoPrefix;
            // The prefix and unit pair is chosen together from the one combo box. The standard
            // conditions are stored on the same Unit object further down.
            Unit tempInfoUnit;
            switch ((GasmeterUnitPrefixAndUnit)this._CbxUnitPrefixAndUnit.SelectedItem)
            {
                case GasmeterUnitPrefixAndUnit.ln:
                    tempInfoPrefix = new Prefix(Prefix.PrefixEnum.one);
                    tempInfoUnit = new Unit(Unit.UnitEnum.normLiter);
                    break;
                case GasmeterUnitPrefixAndUnit.ls:
                    tempInfoPrefix = new Prefix(Prefix.PrefixEnum.one);
                    tempInfoUnit = new Unit(Unit.UnitEnum.StandardLiterUserDefined);
                    break;
                case GasmeterUnitPrefixAndUnit.m3:
                    tempInfoPrefix = new Prefix(Prefix.PrefixEnum.kilo);
                    // m3 reuses the StandardLiterUserDefined unit with the kilo prefix, so the prefix
                    // alone tells it apart from ls. UpdateControlsFromProduct uses that same
                    // distinction when reading back.
                    tempInfoUnit = new Unit(Unit.UnitEnum.StandardLiterUserDefined);
                    break;

                // This default is reached only by a value outside the enum, because the box lists
                // exactly its members.
                default:
                    throw new Exception("MeasureControlGasmeterRefDesign.UpdateProductFromControls: unknown GasmeterUnitPrefixAndUnit enum value.");
            }

            // Create Timebase object for UnitCode object.
            TimeBase tempInfoTimebase;
            // Only minute and hour exist for flow. The volume code gets the standard timebase
            // regardless of this choice.
            switch ((GasmeterUnitTimebase)this._CbxUnitTimebase.SelectedItem)
            {
                case GasmeterUnitTimebase.min:
                    tempInfoTimebase = new TimeBase(TimeBase.TimeBaseEnum.perMinute);
                    break;
                case GasmeterUnitTimebase.h:
                    tempInfoTimebase = new TimeBase(TimeBase.TimeBaseEnum.perHour);
                    break;

                default:
                    throw new Exception("MeasureControlGasmeterRefDesign.UpdateProductFromControls: unknown GasmeterUnitTimebase enum value.");
            }

            // Set standard temperature of Unit object.
            switch ((GasmeterUnitStdTemp)this._CbxUnitStdCondT.SelectedItem)
            {
                // These floats are the same constants UpdateControlsFromProduct compares against,
                // so a temperature written here is recognised when the product is read back.
                case GasmeterUnitStdTemp.C_0:
                    tempInfoUnit.StdCondTempC = 0.0f;
                    break;
                case GasmeterUnitStdTemp.C_15:
                    tempInfoUnit.StdCondTempC = 15.0f;
                    break;
                case GasmeterUnitStdTemp.C_20:
                    tempInfoUnit.StdCondTempC = 20.0f;
                    break;

                default:
                    throw new Exception("MeasureControlGasmeterRefDesign.UpdateProductFromControls: unknown GasmeterUnitStdTemp enum value.");
            }

            // Set standard pressure of Unit object.
            switch ((GasmeterUnitStdPressure)this._CbxUnitStdCondP.SelectedItem)
            {
                // The same pairing holds for pressure: 1013.25 and 980.67 are the only values that
                // UpdateControlsFromProduct accepts.
                case GasmeterUnitStdPressure.HPA_1013_25:
                    tempInfoUnit.StdCondPressureHpa = 1013.25f;
                    break;
                case GasmeterUnitStdPressure.HPA_980_67:
                    tempInfoUnit.StdCondPressureHpa = 980.67f;
                    break;

                default:
                    throw new Exception("MeasureControlGasmeterRefDesign.UpdateProductFromControls: unknown GasmeterUnitStdPressure enum value.");
            }

            // Create UnitCode objects and set it in the product object.
            this._GasmeterProduct.UserUnitCodeFlow = new UnitCode(tempInfoPrefix, tempInfoUnit, tempInfoTimebase);
            // The same prefix and unit objects are passed to both unit codes; only the timebase
            // differs, with volume always on the standard timebase.
            this._GasmeterProduct.UserUnitCodeVolume = new UnitCode(tempInfoPrefix, tempInfoUnit, new TimeBase(TimeBase.TimeBaseEnum.none));

            // MeasurementMode: one of the combinations is allowed.
            switch ((GasmeterMeasureMode)this._ComboboxMeasurementMode.SelectedItem)
            {
                // Test Mode writes 1000 ms quick, 2000 ms accurate and 120 s gas recognition
                // intervals.
                case GasmeterMeasureMode.Test_Mode:
                    this._GasmeterProduct.QuickMeasureIntervalMs = 1000;
                    this._GasmeterProduct.AccurateMeasureIntervalMs = 2000;
                    this._GasmeterProduct.GasRecognitionIntervalS = 120;
                    break;
                // Gasmeter Mode writes 2000 ms quick, 30000 ms accurate and 86400 s, that is one
                // day, for gas recognition.
                case GasmeterMeasureMode.Gasmeter_Mode:
                    this._GasmeterProduct.QuickMeasureIntervalMs = 2000;
                    this._GasmeterProduct.AccurateMeasureIntervalMs = 30000;
                    this._GasmeterProduct.GasRecognitionIntervalS = 86400;
                    break;

                // This default is reached only by a value outside the enum, and it throws before
                // the timestamp format below is written.
                default:
                    throw new Exception("MeasureControlGasmeterRefDesign.UpdateProductFromControls: unknown measurement mode.");
            }

            // Check timestamp settings and update product object accordingly.
            if (this._RBtnAbsolute.Checked) this._GasmeterProduct.TimeStampFormat = TimeInfoFormat.Absolute;
            else this._GasmeterProduct.TimeStampFormat = TimeInfoFormat.Relative;
        }
    }
}
