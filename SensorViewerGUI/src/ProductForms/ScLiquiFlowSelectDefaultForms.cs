/*
 * Dialogs that change a default setting of the SF04 liquid flow sensor on the sensor cable: the
 * calibration field, the flow resolution and the heater behaviour. The defaults live in the
 * sensor's default registers in EEPROM (user register: calibration field in bits 4 to 6; advanced
 * user register: resolution in bits 9 to 11 counted from 9 bit, heater kept on after a measurement
 * in bit 12, heater power-up in bits 13 and 14, as in the sensor's registers). OK writes only the
 * bits that changed, verified; the sensor uses them after its next reset, which the caller does.
 */
using System;
using System.Windows.Forms;
using Melmevan.SHDLC.SensorCable;
using SensorViewer;

namespace UsbSensorViewerGUI.Source.ProductForms
{
    /// <summary>
    /// Shared layout: one label and combo box for the setting, OK and Cancel.
    /// </summary>
    public class ScLiquiFlowSelectDefaultForm : Form
    {
        /// <summary>
        /// Gives access to the sensor cable that every default register read and write in these
        /// dialogs goes through; the subclass constructors also ask it for the values to offer.
        /// </summary>
        protected ScLiquiFlowSensorProduct _Product;
        protected Label _LblSetting;
        protected ComboBox _CBoxSetting;
        private Button _BtnOK;
        private Button _BtnCancel;

        /// <summary>
        /// _LblSetting exists only after InitializeComponent has run, so the title and label text
        /// are set after it; subclass constructors run after this one and can already fill
        /// _CBoxSetting.
        /// </summary>
        protected ScLiquiFlowSelectDefaultForm(ScLiquiFlowSensorProduct aProduct, string aTitle, string aSettingName)
        {
            _Product = aProduct;
            InitializeComponent();
            Text = aTitle;
            _LblSetting.Text = aSettingName;
        }

        /// <summary>
        /// Writes the chosen setting; an exception keeps the dialog open.
        /// </summary>
        protected virtual void WriteDefault()
        {
        }

        /// <summary>
        /// Replaces the bits under aMask of a default register by aBits; returns false, writing
        /// nothing, when they already hold that value.
        /// </summary>
        protected bool WriteDefaultRegisterBits(TitanRegister aRegister, ushort aMask, ushort aBits)
        {
            ushort lOld = _Product.SensorCable.ReadDefaultRegister(aRegister);
            // Read-modify-write of the whole register keeps every bit outside aMask, and bits of
            // aBits outside aMask are dropped. Example: old 0x1234, mask 0x0070, bits 0x0050 gives
            // (0x1234 & ~0x0070) | 0x0050 = 0x1204 | 0x0050 = 0x1254.
            ushort lNew = (ushort)((lOld & ~aMask) | (aBits & aMask));
            // Skipping an unchanged value avoids an EEPROM write and lets callers leave their
            // changed flags false.
            if (lNew == lOld)
                return false;
            _Product.SensorCable.WriteAndVerifyDefaultRegister(aRegister, lNew);
            return true;
        }

        /// <summary>
        /// Returns the masked bits in place, not shifted down; callers do the shift themselves.
        /// </summary>
        protected ushort ReadDefaultRegisterBits(TitanRegister aRegister, ushort aMask)
        {
            return (ushort)(_Product.SensorCable.ReadDefaultRegister(aRegister) & aMask);
        }

        /// <summary>
        /// The OK button has no DialogResult of its own, so the dialog closes only here, after
        /// WriteDefault has returned; Enter also reaches this handler through AcceptButton.
        /// </summary>
        private void _BtnOK_Click(object sender, EventArgs e)
        {
            try
            {
                WriteDefault();
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                // DialogResult stays unset, so the dialog stays open for another choice or Cancel.
                ScLiquiFlowSensorProduct.ShowErrorMessage(ex);
            }
        }

        private void InitializeComponent()
        {
            this._LblSetting = new System.Windows.Forms.Label();
            this._CBoxSetting = new System.Windows.Forms.ComboBox();
            this._BtnOK = new System.Windows.Forms.Button();
            this._BtnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // _LblSetting
            // 
            this._LblSetting.AutoSize = true;
            this._LblSetting.Location = new System.Drawing.Point(12, 15);
            this._LblSetting.Name = "_LblSetting";
            this._LblSetting.TabIndex = 0;
            // 
            // _CBoxSetting
            // 
            this._CBoxSetting.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._CBoxSetting.Location = new System.Drawing.Point(15, 31);
            this._CBoxSetting.Name = "_CBoxSetting";
            this._CBoxSetting.Size = new System.Drawing.Size(200, 21);
            this._CBoxSetting.TabIndex = 1;
            // 
            // _BtnOK
            // 
            this._BtnOK.Location = new System.Drawing.Point(140, 95);
            this._BtnOK.Name = "_BtnOK";
            this._BtnOK.Size = new System.Drawing.Size(75, 23);
            this._BtnOK.TabIndex = 3;
            this._BtnOK.Text = "OK";
            this._BtnOK.UseVisualStyleBackColor = true;
            this._BtnOK.Click += new System.EventHandler(this._BtnOK_Click);
            // 
            // _BtnCancel
            // 
            this._BtnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._BtnCancel.Location = new System.Drawing.Point(15, 95);
            this._BtnCancel.Name = "_BtnCancel";
            this._BtnCancel.Size = new System.Drawing.Size(75, 23);
            this._BtnCancel.TabIndex = 4;
            this._BtnCancel.Text = "Cancel";
            this._BtnCancel.UseVisualStyleBackColor = true;
            // 
            // ScLiquiFlowSelectDefaultForm
            // 
            this.AcceptButton = this._BtnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this._BtnCancel;
            this.ClientSize = new System.Drawing.Size(230, 130);
            this.Controls.Add(this._LblSetting);
            this.Controls.Add(this._CBoxSetting);
            this.Controls.Add(this._BtnOK);
            this.Controls.Add(this._BtnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ScLiquiFlowSelectDefaultForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }

    public class ScLiquiFlowSelectDefaultCalibFieldForm : ScLiquiFlowSelectDefaultForm
    {
        public ScLiquiFlowSelectDefaultCalibFieldForm(ScLiquiFlowSensorProduct aProduct)
            : base(aProduct, "Default Calibration Field", "Calibration field after reset:")
        {
            foreach (int lField in aProduct.GetAvailableCalibrationFields())
                _CBoxSetting.Items.Add(lField);
            // The calibration field sits in bits 4 to 6: a register of 0x0035 masks to 0x0030 and
            // shifts to 3, an int that is matched against the listed fields.
            _CBoxSetting.SelectedItem = ReadDefaultRegisterBits(TitanRegister.UserRegister, 0x0070) >> 4;
        }

        public bool DefaultCalibFieldChanged { get; private set; }

        protected override void WriteDefault()
        {
            // Inverse of the constructor's read: field 5 becomes 5 << 4 = 0x0050 under mask
            // 0x0070, and the flag is set only when the register really changed.
            if (WriteDefaultRegisterBits(TitanRegister.UserRegister, 0x0070, (ushort)((int)_CBoxSetting.SelectedItem << 4)))
                DefaultCalibFieldChanged = true;
        }
    }

    public class ScLiquiFlowSelectDefaultResolutionForm : ScLiquiFlowSelectDefaultForm
    {
        /// <summary>
        /// Raw and linearized flow share the one resolution field; aIsLinearized picks the
        /// measurement whose resolutions are offered.
        /// </summary>
        public ScLiquiFlowSelectDefaultResolutionForm(ScLiquiFlowSensorProduct aProduct, bool aIsLinearized)
            : base(aProduct, "Default Resolution", "Flow resolution (bit) after reset:")
        {
            // Used only to ask the product which resolutions that measurement offers; the written
            // field is the same for both.
            ScLiquiFlowProdMeasType lMeasType = new ScLiquiFlowProdMeasType(aIsLinearized ? ScLiquiFlowProdMeasureID.FlowMeasLin : ScLiquiFlowProdMeasureID.FlowMeasTickRaw);
            foreach (int lResolution in aProduct.GetPossibleResolutions(lMeasType))
                _CBoxSetting.Items.Add(lResolution);
            _CBoxSetting.SelectedItem = aProduct.GetDefaultResolution(aIsLinearized);
        }

        public bool DefaultResolutionChanged { get; private set; }

        protected override void WriteDefault()
        {
            // The resolution is stored as its offset from 9 bit in bits 9 to 11: 12 bit gives (12
            // - 9) << 9 = 0x0600, and 16 bit gives 7 << 9 = 0x0E00.
            if (WriteDefaultRegisterBits(TitanRegister.AdvUserRegister, 0x0E00, (ushort)(((int)_CBoxSetting.SelectedItem - 9) << 9)))
                DefaultResolutionChanged = true;
        }
    }

    public class ScLiquiFlowSelectDefaultHeaterSettingForm : ScLiquiFlowSelectDefaultForm
    {
        private CheckBox _CbxKeepHeaterOn;

        public ScLiquiFlowSelectDefaultHeaterSettingForm(ScLiquiFlowSensorProduct aProduct)
            : base(aProduct, "Default Heater Setting", "Heater at power-up:")
        {
            // Built by hand after InitializeComponent and placed between the combo box and the
            // buttons with TabIndex 2, which the base layout leaves free.
            _CbxKeepHeaterOn = new CheckBox();
            _CbxKeepHeaterOn.AutoSize = true;
            _CbxKeepHeaterOn.Location = new System.Drawing.Point(15, 62);
            _CbxKeepHeaterOn.Text = "Keep heater on after measurement";
            _CbxKeepHeaterOn.TabIndex = 2;
            Controls.Add(_CbxKeepHeaterOn);

            _CBoxSetting.Items.Add(TitanSensor.HeaterPowerUpBehavior.PowerUpOnlyForFlow);
            _CBoxSetting.Items.Add(TitanSensor.HeaterPowerUpBehavior.NeverPoerUp);
            _CBoxSetting.Items.Add(TitanSensor.HeaterPowerUpBehavior.PowerUpForFlowTempVdd);

            // Mask 0x7000 takes bits 12 to 14 together: the power-up pattern in 13 and 14 and the
            // keep-on flag in 12.
            ushort lBits = ReadDefaultRegisterBits(TitanRegister.AdvUserRegister, 0x7000);
            // Pattern 10 in bits 14..13 reads as PowerUpOnlyForFlow, like the sensor class does.
            if ((lBits & 0x6000) == 0x2000)
                _CBoxSetting.SelectedItem = TitanSensor.HeaterPowerUpBehavior.NeverPoerUp;
            else if ((lBits & 0x6000) == 0x6000)
                _CBoxSetting.SelectedItem = TitanSensor.HeaterPowerUpBehavior.PowerUpForFlowTempVdd;
            else
                _CBoxSetting.SelectedItem = TitanSensor.HeaterPowerUpBehavior.PowerUpOnlyForFlow;
            _CbxKeepHeaterOn.Checked = (lBits & 0x1000) != 0;
        }

        protected override void WriteDefault()
        {
            // Starting from 0 means PowerUpOnlyForFlow is written as pattern 00, so a stored
            // pattern 10 is rewritten to 00 on OK even when nothing was changed in the dialog.
            ushort lBits = 0;
            if ((TitanSensor.HeaterPowerUpBehavior)_CBoxSetting.SelectedItem == TitanSensor.HeaterPowerUpBehavior.NeverPoerUp)
                lBits = 0x2000;
            else if ((TitanSensor.HeaterPowerUpBehavior)_CBoxSetting.SelectedItem == TitanSensor.HeaterPowerUpBehavior.PowerUpForFlowTempVdd)
                lBits = 0x6000;
            // Example: NeverPoerUp with the box checked gives 0x2000 | 0x1000 = 0x3000.
            if (_CbxKeepHeaterOn.Checked)
                lBits |= 0x1000;
            WriteDefaultRegisterBits(TitanRegister.AdvUserRegister, 0x7000, lBits);
        }
    }
}
