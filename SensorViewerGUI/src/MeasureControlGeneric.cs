/*
 * The "Measurement Control" group of MeasureControlScLiquiFlowSensor for every product that has
 * no measure control of its own: the measurement on channel 0, the sampling interval, absolute or
 * relative timing information, Run and Stop. The idle handler locks the settings while the
 * measurement thread runs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using SensorViewer;

namespace SensorViewerGUI
{
    public class MeasureControlGeneric : MeasureControl
    {
        /// <summary>
        /// Filled by Initialize in the same order as the combo box items, so the combo box's
        /// selected index picks the matching ProdMeasType here; it stays empty until a system is
        /// loaded.
        /// </summary>
        private List<ProdMeasType> _PossibleMeasurements = new List<ProdMeasType>();

        private GroupBox _GroupBoxMeasureControl;
        private Button _BtnRun;
        private Button _BtnStop;
        private Label _LblMeas;
        private ComboBox _CBoxMeasurement;
        private Label _LblMeasureIntervalTime;
        private TextBox _TbxMeasureIntervalTime;
        private Label _LblTimingInfoHeader;
        private RadioButton _RBtnAbsolute;
        private RadioButton _RBtnRelative;

        public MeasureControlGeneric()
        {
            InitializeComponent();

            SetToolTipToControl(_BtnRun, "Run selected measurement");
            SetToolTipToControl(_RBtnAbsolute, "Timing information absolute (local time)");
            SetToolTipToControl(_RBtnRelative, "Timing information relative to measurement start");
            SetToolTipToControl(_BtnStop, "Stop the running measurement");
        }

        public override void Initialize()
        {
            // Without a loaded system the panel stays empty and the idle handler is never
            // attached, so the controls are not locked or unlocked.
            if (SensorViewerControl.AppLayerManager == null || !SensorViewerControl.AppLayerManager.SystemLoaded)
                return;

            try
            {
                SensorProduct product = SensorViewerControl.AppLayerManager.SensorProduct;
                _PossibleMeasurements = product.GetPossibleMeasurements();
                _CBoxMeasurement.Items.Clear();
                foreach (ProdMeasType measurement in _PossibleMeasurements)
                    _CBoxMeasurement.Items.Add(measurement);
                // Selecting raises SelectedIndexChanged, which sets the measurement on channel 0.
                if (_CBoxMeasurement.Items.Count != 0) _CBoxMeasurement.SelectedIndex = 0;

                // The box and radio buttons start from the product's current settings; Run writes
                // them back before it starts the thread.
                _TbxMeasureIntervalTime.Text = product.MeasureThreadLoopDelayMs.ToString();
                _RBtnAbsolute.Checked = product.TimeStampFormat == TimeInfoFormat.Absolute;
                _RBtnRelative.Checked = !_RBtnAbsolute.Checked;

                // Attached only after the fill succeeded; each call adds one handler, and
                // Deinitialize removes one.
                Application.Idle += new EventHandler(Application_Idle);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        public override void Deinitialize()
        {
            // A new delegate for the same method and instance compares equal to the attached one,
            // so this removes it.
            Application.Idle -= new EventHandler(Application_Idle);
        }

        private void _BtnRun_Click(object sender, EventArgs e)
        {
            if (SensorViewerControl.AppLayerManager == null || !SensorViewerControl.AppLayerManager.SystemLoaded)
                return;

            try
            {
                SensorProduct product = SensorViewerControl.AppLayerManager.SensorProduct;
                // A click while the thread is already running changes nothing.
                if (!product.MeasureThreadRunning)
                {
                    // Non-numeric or oversized text makes Convert.ToInt32 throw, which the catch
                    // shows in red on the status line before any setting changes or the thread
                    // starts.
                    product.MeasureThreadLoopDelayMs = Convert.ToInt32(_TbxMeasureIntervalTime.Text);
                    product.TimeStampFormat = _RBtnAbsolute.Checked ? TimeInfoFormat.Absolute : TimeInfoFormat.Relative;
                    // Both settings are written before the thread starts, so it runs with the
                    // values shown in the panel.
                    product.RunMeasureThread(new MeasureThreadData());
                    WriteToolStripStatusLable("Measurement running", false);
                }
            }
            catch (Exception ex)
            {
                WriteToolStripStatusLable(ex.Message, true);
            }
        }

        private void _BtnStop_Click(object sender, EventArgs e)
        {
            if (SensorViewerControl.AppLayerManager == null || !SensorViewerControl.AppLayerManager.SystemLoaded)
                return;

            // The Stop button is enabled only while the thread runs (see Application_Idle), but
            // this check also covers a click after the thread ended.
            if (SensorViewerControl.AppLayerManager.SensorProduct.MeasureThreadRunning)
            {
                SensorViewerControl.AppLayerManager.SensorProduct.StopMeasureThread();
                WriteToolStripStatusLable("Measurement stopped", false);
            }
        }

        private void _CBoxMeasurement_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Only channel 0 is chosen in the GUI.
                SensorViewerControl.AppLayerManager.SensorProduct.SelectMeasurement(0, _PossibleMeasurements[_CBoxMeasurement.SelectedIndex]);
            }
            catch (Exception ex)
            {
                WriteToolStripStatusLable(ex.Message, true);
            }
        }

        /// <summary>
        /// Runs each time the message queue empties, so the buttons follow the thread's state; for
        /// example, while it runs only Stop is enabled, and once it ends Run and all the settings
        /// are enabled again.
        /// </summary>
        private void Application_Idle(object sender, EventArgs e)
        {
            // The product is null when no system is loaded, so the handler leaves the controls
            // unchanged.
            if (SensorViewerControl.AppLayerManager == null || SensorViewerControl.AppLayerManager.SensorProduct == null)
                return;

            bool running = SensorViewerControl.AppLayerManager.SensorProduct.MeasureThreadRunning;
            _BtnRun.Enabled = !running;
            _BtnStop.Enabled = running;
            _LblMeas.Enabled = !running;
            _CBoxMeasurement.Enabled = !running;
            _LblMeasureIntervalTime.Enabled = !running;
            _TbxMeasureIntervalTime.Enabled = !running;
            _LblTimingInfoHeader.Enabled = !running;
            _RBtnAbsolute.Enabled = !running;
            _RBtnRelative.Enabled = !running;
        }

        /// <summary>
        /// Both radio buttons share the group box, so checking one unchecks the other.
        /// </summary>
        private void InitializeComponent()
        {
            _GroupBoxMeasureControl = new GroupBox();
            _BtnRun = new Button();
            _BtnStop = new Button();
            _LblMeas = new Label();
            _CBoxMeasurement = new ComboBox();
            _LblMeasureIntervalTime = new Label();
            _TbxMeasureIntervalTime = new TextBox();
            _LblTimingInfoHeader = new Label();
            _RBtnAbsolute = new RadioButton();
            _RBtnRelative = new RadioButton();
            _GroupBoxMeasureControl.SuspendLayout();
            SuspendLayout();
            // 
            // _BtnRun
            // 
            _BtnRun.ForeColor = SystemColors.ControlText;
            _BtnRun.Location = new Point(6, 16);
            _BtnRun.Name = "_BtnRun";
            _BtnRun.Size = new Size(65, 23);
            _BtnRun.TabIndex = 0;
            _BtnRun.Text = "Run";
            _BtnRun.Click += new EventHandler(_BtnRun_Click);
            // 
            // _BtnStop
            // 
            _BtnStop.ForeColor = SystemColors.ControlText;
            _BtnStop.Location = new Point(114, 16);
            _BtnStop.Name = "_BtnStop";
            _BtnStop.Size = new Size(65, 23);
            _BtnStop.TabIndex = 1;
            _BtnStop.Text = "Stop";
            _BtnStop.Click += new EventHandler(_BtnStop_Click);
            // 
            // _LblMeas
            // 
            _LblMeas.AutoSize = true;
            _LblMeas.ForeColor = SystemColors.ControlText;
            _LblMeas.Location = new Point(6, 44);
            _LblMeas.Name = "_LblMeas";
            _LblMeas.Size = new Size(113, 13);
            _LblMeas.Text = "Type of Measurement:";
            // 
            // _CBoxMeasurement
            // 
            _CBoxMeasurement.DropDownStyle = ComboBoxStyle.DropDownList;
            _CBoxMeasurement.Location = new Point(6, 60);
            _CBoxMeasurement.Name = "_CBoxMeasurement";
            _CBoxMeasurement.Size = new Size(173, 21);
            _CBoxMeasurement.TabIndex = 2;
            _CBoxMeasurement.SelectedIndexChanged += new EventHandler(_CBoxMeasurement_SelectedIndexChanged);
            // 
            // _LblMeasureIntervalTime
            // 
            _LblMeasureIntervalTime.AutoSize = true;
            _LblMeasureIntervalTime.ForeColor = SystemColors.ControlText;
            _LblMeasureIntervalTime.Location = new Point(194, 21);
            _LblMeasureIntervalTime.Name = "_LblMeasureIntervalTime";
            _LblMeasureIntervalTime.Size = new Size(113, 13);
            _LblMeasureIntervalTime.Text = "Sampling Interval [ms]:";
            // 
            // _TbxMeasureIntervalTime
            // 
            // Right of the label as Mono draws it, which is wider than the 113 pixels given.
            _TbxMeasureIntervalTime.Location = new Point(330, 18);
            _TbxMeasureIntervalTime.Name = "_TbxMeasureIntervalTime";
            _TbxMeasureIntervalTime.Size = new Size(45, 20);
            _TbxMeasureIntervalTime.TabIndex = 3;
            // 
            // _LblTimingInfoHeader
            // 
            _LblTimingInfoHeader.AutoSize = true;
            _LblTimingInfoHeader.ForeColor = SystemColors.ControlText;
            _LblTimingInfoHeader.Location = new Point(194, 44);
            _LblTimingInfoHeader.Name = "_LblTimingInfoHeader";
            _LblTimingInfoHeader.Size = new Size(95, 13);
            _LblTimingInfoHeader.Text = "Timing Information:";
            // 
            // _RBtnRelative
            // 
            _RBtnRelative.AutoSize = true;
            _RBtnRelative.ForeColor = SystemColors.ControlText;
            _RBtnRelative.Location = new Point(197, 61);
            _RBtnRelative.Name = "_RBtnRelative";
            _RBtnRelative.Size = new Size(64, 17);
            _RBtnRelative.TabIndex = 4;
            _RBtnRelative.Text = "Relative";
            // 
            // _RBtnAbsolute
            // 
            _RBtnAbsolute.AutoSize = true;
            _RBtnAbsolute.ForeColor = SystemColors.ControlText;
            _RBtnAbsolute.Location = new Point(267, 61);
            _RBtnAbsolute.Name = "_RBtnAbsolute";
            _RBtnAbsolute.Size = new Size(66, 17);
            _RBtnAbsolute.TabIndex = 5;
            _RBtnAbsolute.Text = "Absolute";
            // 
            // _GroupBoxMeasureControl
            // 
            _GroupBoxMeasureControl.Controls.Add(_BtnRun);
            _GroupBoxMeasureControl.Controls.Add(_BtnStop);
            _GroupBoxMeasureControl.Controls.Add(_LblMeas);
            _GroupBoxMeasureControl.Controls.Add(_CBoxMeasurement);
            _GroupBoxMeasureControl.Controls.Add(_LblMeasureIntervalTime);
            _GroupBoxMeasureControl.Controls.Add(_TbxMeasureIntervalTime);
            _GroupBoxMeasureControl.Controls.Add(_LblTimingInfoHeader);
            _GroupBoxMeasureControl.Controls.Add(_RBtnRelative);
            _GroupBoxMeasureControl.Controls.Add(_RBtnAbsolute);
            _GroupBoxMeasureControl.ForeColor = Color.Gray;
            _GroupBoxMeasureControl.Location = new Point(0, 0);
            _GroupBoxMeasureControl.Name = "_GroupBoxMeasureControl";
            _GroupBoxMeasureControl.Size = new Size(382, 90);
            _GroupBoxMeasureControl.TabStop = false;
            _GroupBoxMeasureControl.Text = "Measurement Control";
            // 
            // MeasureControlGeneric
            // 
            Controls.Add(_GroupBoxMeasureControl);
            Name = "MeasureControlGeneric";
            Size = new Size(382, 90);
            _GroupBoxMeasureControl.ResumeLayout(false);
            _GroupBoxMeasureControl.PerformLayout();
            ResumeLayout(false);
        }
    }
}
