/*
 * Edits four alert thresholds (low and high, each with a set and a clear value) for one
 * measurement chosen by Init. Init selects a range, step and number of decimal places for the unit
 * and passes them to all four NumericUpDown boxes through the Set helpers. It then enables the
 * group box, which starts disabled. The float properties read and write the boxes directly, and
 * when a box loses focus it snaps the typed value to Minimum plus a whole number of Increments.
 * Init should run before the properties are set, because a value outside a box's range is
 * rejected.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using SensorViewer;

namespace SensorViewerGUI
{
    public class MonsunAlertLimit : UserControl
    {
        /// <summary>
        /// The designer creates this group box disabled, and only a matching case in Init enables
        /// it.
        /// </summary>
        private GroupBox _GbxTitle;
        private NumericUpDown _NbrUpDownLowClear;
        private Label label3;
        private NumericUpDown _NbrUpDownHighClear;
        private Label label4;
        private NumericUpDown _NbrUpDownLowSet;
        private Label label1;
        private NumericUpDown _NbrUpDownHighSet;
        private Label label2;

        private System.ComponentModel.IContainer components = null;

        public MonsunAlertLimit()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A measurement ID that has no case here leaves the group box disabled and keeps the
        /// designer's range and step.
        /// </summary>
        public void Init(MonsunProdMeasureID aMeasId)
        {
            switch (aMeasId)
            {
                case MonsunProdMeasureID.TempMeasCelsius:
                    _GbxTitle.Text = "Alert Limits: Temperature [°C]";

                    // For every unit, Minimum is set before Maximum, and each setter clamps the
                    // boxes' current Value into the new range. Values left over from a previous
                    // unit therefore move to the nearest bound. Here Maximum is -45 + 511 ×
                    // 0.341796875 = 129.658203125, the last step on the grid.
                    SetMinimum(-45.0M);
                    SetMaximum(129.658203125M);
                    SetIncrement(0.341796875M);
                    // One decimal place changes only the display. For example, 19.94140625 shows
                    // as 19.9, while Value keeps its full precision.
                    SetDecimalPlaces(1);

                    _GbxTitle.Enabled = true;
                    break;
                case MonsunProdMeasureID.TempMeasFahrenheit:
                    _GbxTitle.Text = "Alert Limits: Temperature [°F]";

                    SetMinimum(-49.0M);
                    SetMaximum(265.384765625M);
                    SetIncrement(0.615234375M);
                    SetDecimalPlaces(1);

                    _GbxTitle.Enabled = true;
                    break;
                case MonsunProdMeasureID.TempMeasTickST:
                    _GbxTitle.Text = "Alert Limits: Temperature [Ticks]";

                    // Tick units use whole steps across 0..65535.
                    SetMinimum(0M);
                    SetMaximum(65535M);
                    SetIncrement(1M);
                    SetDecimalPlaces(0);

                    _GbxTitle.Enabled = true;
                    break;
                case MonsunProdMeasureID.HumiMeasPercentRH:
                    _GbxTitle.Text = "Alert Limits: Humidity [%RH]";

                    SetMinimum(0M);
                    // 99.21875 is exactly 127 steps of 0.78125 above zero.
                    SetMaximum(99.21875M);
                    SetIncrement(0.78125M);
                    SetDecimalPlaces(1);

                    _GbxTitle.Enabled = true;
                    break;
                case MonsunProdMeasureID.HumiMeasTicksRH:
                    _GbxTitle.Text = "Alert Limits: Humidity [Ticks]";

                    SetMinimum(0M);
                    SetMaximum(65535M);
                    SetIncrement(1M);
                    SetDecimalPlaces(0);

                    _GbxTitle.Enabled = true;
                    break;
            }
        }

        /// <summary>
        /// Each Set helper applies one setting to all four boxes, so the four always share the same
        /// range, step and precision.
        /// </summary>
        private void SetMinimum(decimal value)
        {
            _NbrUpDownLowSet.Minimum = value;
            _NbrUpDownLowClear.Minimum = value;
            _NbrUpDownHighSet.Minimum = value;
            _NbrUpDownHighClear.Minimum = value;
        }
        private void SetMaximum(decimal value)
        {
            _NbrUpDownLowSet.Maximum = value;
            _NbrUpDownLowClear.Maximum = value;
            _NbrUpDownHighSet.Maximum = value;
            _NbrUpDownHighClear.Maximum = value;
        }
        private void SetIncrement(decimal value)
        {
            _NbrUpDownLowSet.Increment = value;
            _NbrUpDownLowClear.Increment = value;
            _NbrUpDownHighSet.Increment = value;
            _NbrUpDownHighClear.Increment = value;
        }
        private void SetDecimalPlaces(int value)
        {
            _NbrUpDownLowSet.DecimalPlaces = value;
            _NbrUpDownLowClear.DecimalPlaces = value;
            _NbrUpDownHighSet.DecimalPlaces = value;
            _NbrUpDownHighClear.DecimalPlaces = value;
        }

        /// <summary>
        /// Reads convert the decimal Value to float, which can round. Writes go straight to Value
        /// without snapping to the Increment grid, since snapping happens only in
        /// _NbrUpDown_Validating.
        /// </summary>
        public float LimitLowSet
        {
            get
            {
                return (float)_NbrUpDownLowSet.Value;
            }
            set
            {
                _NbrUpDownLowSet.Value = (decimal)(double)value;
            }
        }
        public float LimitLowClear
        {
            get
            {
                return (float)_NbrUpDownLowClear.Value;
            }
            set
            {
                _NbrUpDownLowClear.Value = (decimal)(double)value;
            }
        }
        public float LimitHighSet
        {
            get
            {
                return (float)_NbrUpDownHighSet.Value;
            }
            set
            {
                _NbrUpDownHighSet.Value = (decimal)(double)value;
            }
        }
        public float LimitHighClear
        {
            get
            {
                return (float)_NbrUpDownHighClear.Value;
            }
            set
            {
                _NbrUpDownHighClear.Value = (decimal)(double)value;
            }
        }

        /// <summary>
        /// All four boxes share this handler through their Validating events. It rounds Value to
        /// the nearest Minimum + k × Increment, and an exact half rounds up. Example in °C: 20.0
        /// gives val 65 and rest 65 - 190 × 0.341796875 = 0.05859375. That is below half a step
        /// (0.1708984375), so Value becomes 19.94140625.
        /// </summary>
        private void _NbrUpDown_Validating(object sender, CancelEventArgs e)
        {
            decimal val = ((NumericUpDown)sender).Value - ((NumericUpDown)sender).Minimum;
            decimal rest = val % ((NumericUpDown)sender).Increment;
            // A rest of zero takes this branch and leaves Value unchanged.
            if(rest < ((NumericUpDown)sender).Increment/2)
            {
                ((NumericUpDown)sender).Value -= rest;

            }
            else
            {
                ((NumericUpDown)sender).Value += (((NumericUpDown)sender).Increment - rest);
            }
        }

        /// <summary>
        /// Clean up any resources being used
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false</param>
        protected override void Dispose(bool disposing)
        {
            // InitializeComponent never assigns components, so the child controls are released
            // through base.Dispose.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this._GbxTitle = new System.Windows.Forms.GroupBox();
            this._NbrUpDownLowClear = new System.Windows.Forms.NumericUpDown();
            this.label3 = new System.Windows.Forms.Label();
            this._NbrUpDownHighClear = new System.Windows.Forms.NumericUpDown();
            this.label4 = new System.Windows.Forms.Label();
            this._NbrUpDownLowSet = new System.Windows.Forms.NumericUpDown();
            this.label1 = new System.Windows.Forms.Label();
            this._NbrUpDownHighSet = new System.Windows.Forms.NumericUpDown();
            this.label2 = new System.Windows.Forms.Label();
            this._GbxTitle.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._NbrUpDownLowClear)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._NbrUpDownHighClear)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._NbrUpDownLowSet)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._NbrUpDownHighSet)).BeginInit();
            this.SuspendLayout();
            // 
            // _GbxTitle
            // 
            this._GbxTitle.Controls.Add(this._NbrUpDownLowClear);
            this._GbxTitle.Controls.Add(this.label3);
            this._GbxTitle.Controls.Add(this._NbrUpDownHighClear);
            this._GbxTitle.Controls.Add(this.label4);
            this._GbxTitle.Controls.Add(this._NbrUpDownLowSet);
            this._GbxTitle.Controls.Add(this.label1);
            this._GbxTitle.Controls.Add(this._NbrUpDownHighSet);
            this._GbxTitle.Controls.Add(this.label2);
            this._GbxTitle.Enabled = false;
            this._GbxTitle.Location = new System.Drawing.Point(3, 3);
            this._GbxTitle.Name = "_GbxTitle";
            this._GbxTitle.Size = new System.Drawing.Size(317, 92);
            this._GbxTitle.TabIndex = 3;
            this._GbxTitle.TabStop = false;
            this._GbxTitle.Text = "Alert Limits: Title [Unit]";
            // 
            // _NbrUpDownLowClear
            // 
            this._NbrUpDownLowClear.DecimalPlaces = 1;
            this._NbrUpDownLowClear.Increment = new decimal(new int[] { 78125, 0, 0, 327680 });
            this._NbrUpDownLowClear.Location = new System.Drawing.Point(16, 56);
            this._NbrUpDownLowClear.Maximum = new decimal(new int[] { 9921875, 0, 0, 327680 });
            this._NbrUpDownLowClear.Name = "_NbrUpDownLowClear";
            this._NbrUpDownLowClear.Size = new System.Drawing.Size(53, 20);
            this._NbrUpDownLowClear.TabIndex = 6;
            this._NbrUpDownLowClear.Value = new decimal(new int[] { 20, 0, 0, 0 });
            this._NbrUpDownLowClear.Validating += new System.ComponentModel.CancelEventHandler(this._NbrUpDown_Validating);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(75, 58);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(54, 13);
            this.label3.TabIndex = 7;
            this.label3.Text = "Low Clear";
            // 
            // _NbrUpDownHighClear
            // 
            this._NbrUpDownHighClear.DecimalPlaces = 1;
            this._NbrUpDownHighClear.Increment = new decimal(new int[] { 78125, 0, 0, 327680 });
            this._NbrUpDownHighClear.Location = new System.Drawing.Point(159, 56);
            this._NbrUpDownHighClear.Maximum = new decimal(new int[] { 9921875, 0, 0, 327680 });
            this._NbrUpDownHighClear.Name = "_NbrUpDownHighClear";
            this._NbrUpDownHighClear.Size = new System.Drawing.Size(53, 20);
            this._NbrUpDownHighClear.TabIndex = 4;
            this._NbrUpDownHighClear.Value = new decimal(new int[] { 80, 0, 0, 0 });
            this._NbrUpDownHighClear.Validating += new System.ComponentModel.CancelEventHandler(this._NbrUpDown_Validating);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(218, 58);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(56, 13);
            this.label4.TabIndex = 5;
            this.label4.Text = "High Clear";
            // 
            // _NbrUpDownLowSet
            // 
            this._NbrUpDownLowSet.DecimalPlaces = 1;
            this._NbrUpDownLowSet.Increment = new decimal(new int[] { 78125, 0, 0, 327680 });
            this._NbrUpDownLowSet.Location = new System.Drawing.Point(16, 30);
            this._NbrUpDownLowSet.Maximum = new decimal(new int[] { 9921875, 0, 0, 327680 });
            this._NbrUpDownLowSet.Name = "_NbrUpDownLowSet";
            this._NbrUpDownLowSet.Size = new System.Drawing.Size(53, 20);
            this._NbrUpDownLowSet.TabIndex = 2;
            this._NbrUpDownLowSet.Value = new decimal(new int[] { 18, 0, 0, 0 });
            this._NbrUpDownLowSet.Validating += new System.ComponentModel.CancelEventHandler(this._NbrUpDown_Validating);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(75, 32);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(46, 13);
            this.label1.TabIndex = 3;
            this.label1.Text = "Low Set";
            // 
            // _NbrUpDownHighSet
            // 
            this._NbrUpDownHighSet.DecimalPlaces = 1;
            this._NbrUpDownHighSet.Increment = new decimal(new int[] { 78125, 0, 0, 327680 });
            this._NbrUpDownHighSet.Location = new System.Drawing.Point(159, 30);
            this._NbrUpDownHighSet.Maximum = new decimal(new int[] { 9921875, 0, 0, 327680 });
            this._NbrUpDownHighSet.Name = "_NbrUpDownHighSet";
            this._NbrUpDownHighSet.Size = new System.Drawing.Size(53, 20);
            this._NbrUpDownHighSet.TabIndex = 0;
            this._NbrUpDownHighSet.Value = new decimal(new int[] { 82, 0, 0, 0 });
            this._NbrUpDownHighSet.Validating += new System.ComponentModel.CancelEventHandler(this._NbrUpDown_Validating);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(218, 32);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(48, 13);
            this.label2.TabIndex = 1;
            this.label2.Text = "High Set";
            // 
            // MonsunAlertLimit
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._GbxTitle);
            this.Name = "MonsunAlertLimit";
            this.Size = new System.Drawing.Size(324, 99);
            this._GbxTitle.ResumeLayout(false);
            this._GbxTitle.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._NbrUpDownLowClear)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._NbrUpDownHighClear)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._NbrUpDownLowSet)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._NbrUpDownHighSet)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
