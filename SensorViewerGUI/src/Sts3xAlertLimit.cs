/*
 * Shows the four alert thresholds (low set, low clear, high set, high clear) as numeric spinners
 * inside one group box and exposes them as float properties. Init picks the unit and gives all
 * four spinners the same minimum, maximum, step and decimal places. The group stays disabled, as
 * the designer leaves it, until Init runs with a known ID. A shared Validating handler snaps each
 * typed value onto the step grid counted from the minimum. Init must run before the limits are
 * assigned, because each setter is checked against the range it sets.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SensorViewer;

namespace SensorViewerGUI
{
    public class Sts3xAlertLimit : UserControl
    {
        #region Fields

        private System.Windows.Forms.GroupBox _GbxTitle;
        private System.Windows.Forms.NumericUpDown _NbrUpDownLowClear;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.NumericUpDown _NbrUpDownHighClear;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.NumericUpDown _NbrUpDownLowSet;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.NumericUpDown _NbrUpDownHighSet;
        private System.Windows.Forms.Label label2;
        private System.ComponentModel.IContainer components = null;
        #endregion

        #region Properties

        public float LimitLowSet
        {
            get
            {
                return (float)_NbrUpDownLowSet.Value;
            }
            set
            {
                // Assigning outside Minimum..Maximum throws ArgumentOutOfRangeException, and a NaN
                // or infinite float throws OverflowException in the decimal cast. The value is not
                // snapped to the step grid here, because Validating only runs when focus leaves a
                // spinner.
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
        #endregion

        #region Constructor

        public Sts3xAlertLimit()
        {
            InitializeComponent();
        }
        #endregion

        #region Class Methods

        /// <summary>
        /// An ID outside the three cases leaves the title, the ranges and the disabled state
        /// untouched.
        /// </summary>
        public void Init(Sts3xProdMeasureID aMeasId)
        {
            switch (aMeasId)
            {
                case Sts3xProdMeasureID.TempMeasCelsius:
                    _GbxTitle.Text = "Alert Limits: Temperature [°C]";

                    SetMinimum(-45.0M);
                    // The maximum is exactly 511 steps above the minimum (-45 + 511 ×
                    // 0.341796875), so it lies on the grid the Validating handler snaps to.
                    SetMaximum(129.658203125M);
                    SetIncrement(0.341796875M);
                    SetDecimalPlaces(1);

                    _GbxTitle.Enabled = true;
                    break;
                case Sts3xProdMeasureID.TempMeasFahrenheit:
                    _GbxTitle.Text = "Alert Limits: Temperature [°F]";

                    SetMinimum(-49.0M);
                    SetMaximum(265.384765625M);
                    SetIncrement(0.615234375M);
                    SetDecimalPlaces(1);

                    _GbxTitle.Enabled = true;
                    break;
                case Sts3xProdMeasureID.TempMeasTickST:
                    _GbxTitle.Text = "Alert Limits: Temperature [Ticks]";
                    
                    SetMinimum(0);
                    // 0..65535 is the full unsigned 16-bit range, and with step 1 and minimum 0
                    // the snap rounds to the nearest integer.
                    SetMaximum(65535);
                    SetIncrement(1);
                    SetDecimalPlaces(0);

                    _GbxTitle.Enabled = true;
                    break;
            }
        }

        /// <summary>
        /// Applies one value to all four spinners so the thresholds always share a range, and the
        /// three setters below do the same for their property.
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
        /// Rounds the entered value to the nearest multiple of Increment above Minimum, with ties
        /// going up. In Celsius, 20 gives (20 + 45) % 0.341796875 = 0.05859375, which is below half
        /// a step (0.1708984375), so the value drops to 19.94140625 and displays as 19.9.
        /// </summary>
        private void _NbrUpDown_Validating(object sender, CancelEventArgs e)
        {
            // The handler is wired only to the four spinners, so the cast always yields one of
            // them.
            NumericUpDown nbrUpDown = sender as NumericUpDown;

            decimal temp = (nbrUpDown.Value - nbrUpDown.Minimum) % nbrUpDown.Increment;

            if (temp < nbrUpDown.Increment / 2)
            {
                nbrUpDown.Value -= temp;
            }
            else
            {
                // Moves up by the rest of the step to reach the next grid point. The event is
                // never cancelled, so focus always moves on.
                nbrUpDown.Value += nbrUpDown.Increment - temp;
            }
        }
        #endregion

        #region Component Designer generated code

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
            // Sts3xAlertLimit
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._GbxTitle);
            this.Name = "Sts3xAlertLimit";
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
