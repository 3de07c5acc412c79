using System.Windows.Forms;

namespace SensorViewerGUI
{
    partial class MeasureControlGasmeterRefDesign
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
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
            this._LblArticleCodeHeader = new System.Windows.Forms.Label();
            this._LblSerialNumberHeader = new System.Windows.Forms.Label();
            this._LblArticleCode = new System.Windows.Forms.Label();
            this._LblSerialNumber = new System.Windows.Forms.Label();
            this._LblFwVersionHeader = new System.Windows.Forms.Label();
            this._LblFwVersion = new System.Windows.Forms.Label();
            this._GbxMeasureControl = new System.Windows.Forms.GroupBox();
            this._RBtnRelative = new System.Windows.Forms.RadioButton();
            this._RBtnAbsolute = new System.Windows.Forms.RadioButton();
            this._LblTimingInfoHeader = new System.Windows.Forms.Label();
            this._BtnStop = new System.Windows.Forms.Button();
            this._BtnRun = new System.Windows.Forms.Button();
            this._GbxProductSettings = new System.Windows.Forms.GroupBox();
            this._LblGasTypeHeader = new System.Windows.Forms.Label();
            this._LblGasType = new System.Windows.Forms.Label();
            this._BtnForceManualGasRecognition = new System.Windows.Forms.Button();
            this._LblGasRecognition = new System.Windows.Forms.Label();
            this._LblMeasurementMode = new System.Windows.Forms.Label();
            this._ComboboxMeasurementMode = new System.Windows.Forms.ComboBox();
            this._LblFlowUnit = new System.Windows.Forms.Label();
            this._LblFlowUnitSlash = new System.Windows.Forms.Label();
            this._LblTs = new System.Windows.Forms.Label();
            this._LblPs = new System.Windows.Forms.Label();
            this._LblStdConditions = new System.Windows.Forms.Label();
            this._CbxUnitTimebase = new System.Windows.Forms.ComboBox();
            this._CbxUnitPrefixAndUnit = new System.Windows.Forms.ComboBox();
            this._CbxUnitStdCondP = new System.Windows.Forms.ComboBox();
            this._CbxUnitStdCondT = new System.Windows.Forms.ComboBox();
            this._GbxMeasureControl.SuspendLayout();
            this._GbxProductSettings.SuspendLayout();
            this.SuspendLayout();
            // 
            // _LblArticleCodeHeader
            // 
            this._LblArticleCodeHeader.AutoSize = false;
            this._LblArticleCodeHeader.ForeColor = System.Drawing.SystemColors.ControlText;
            this._LblArticleCodeHeader.Location = new System.Drawing.Point(6, 17);
            this._LblArticleCodeHeader.Name = "_LblArticleCodeHeader";
            this._LblArticleCodeHeader.Size = new System.Drawing.Size(76, 13);
            this._LblArticleCodeHeader.TabIndex = 19;
            this._LblArticleCodeHeader.Text = "Article Code:";
            // 
            // _LblSerialNumberHeader
            // 
            this._LblSerialNumberHeader.AutoSize = false;
            this._LblSerialNumberHeader.ForeColor = System.Drawing.SystemColors.ControlText;
            this._LblSerialNumberHeader.Location = new System.Drawing.Point(6, 33);
            this._LblSerialNumberHeader.Name = "_LblSerialNumberHeader";
            this._LblSerialNumberHeader.Size = new System.Drawing.Size(76, 13);
            this._LblSerialNumberHeader.TabIndex = 18;
            this._LblSerialNumberHeader.Text = "Serial Number:";
            // 
            // _LblArticleCode
            // 
            this._LblArticleCode.AutoSize = false;
            this._LblArticleCode.ForeColor = System.Drawing.SystemColors.ControlText;
            this._LblArticleCode.Location = new System.Drawing.Point(88, 17);
            this._LblArticleCode.Name = "_LblArticleCode";
            this._LblArticleCode.Size = new System.Drawing.Size(129, 13);
            this._LblArticleCode.TabIndex = 21;
            this._LblArticleCode.Text = "-";
            // 
            // _LblSerialNumber
            // 
            this._LblSerialNumber.AutoSize = false;
            this._LblSerialNumber.ForeColor = System.Drawing.SystemColors.ControlText;
            this._LblSerialNumber.Location = new System.Drawing.Point(88, 33);
            this._LblSerialNumber.Name = "_LblSerialNumber";
            this._LblSerialNumber.Size = new System.Drawing.Size(129, 13);
            this._LblSerialNumber.TabIndex = 20;
            this._LblSerialNumber.Text = "-";
            // 
            // _LblFwVersionHeader
            // 
            this._LblFwVersionHeader.AutoSize = false;
            this._LblFwVersionHeader.ForeColor = System.Drawing.SystemColors.ControlText;
            this._LblFwVersionHeader.Location = new System.Drawing.Point(6, 49);
            this._LblFwVersionHeader.Name = "_LblFwVersionHeader";
            this._LblFwVersionHeader.Size = new System.Drawing.Size(76, 13);
            this._LblFwVersionHeader.TabIndex = 16;
            this._LblFwVersionHeader.Text = "FW Version:";
            // 
            // _LblFwVersion
            // 
            this._LblFwVersion.AutoSize = false;
            this._LblFwVersion.ForeColor = System.Drawing.SystemColors.ControlText;
            this._LblFwVersion.Location = new System.Drawing.Point(88, 49);
            this._LblFwVersion.Name = "_LblFwVersion";
            this._LblFwVersion.Size = new System.Drawing.Size(129, 13);
            this._LblFwVersion.TabIndex = 17;
            this._LblFwVersion.Text = "-";
            // 
            // _GbxMeasureControl
            // 
            this._GbxMeasureControl.Controls.Add(this._RBtnRelative);
            this._GbxMeasureControl.Controls.Add(this._RBtnAbsolute);
            this._GbxMeasureControl.Controls.Add(this._LblTimingInfoHeader);
            this._GbxMeasureControl.Controls.Add(this._BtnStop);
            this._GbxMeasureControl.Controls.Add(this._BtnRun);
            this._GbxMeasureControl.ForeColor = System.Drawing.Color.Gray;
            this._GbxMeasureControl.Location = new System.Drawing.Point(0, 0);
            this._GbxMeasureControl.Name = "_GbxMeasureControl";
            this._GbxMeasureControl.Size = new System.Drawing.Size(154, 90);
            this._GbxMeasureControl.TabIndex = 0;
            this._GbxMeasureControl.TabStop = false;
            this._GbxMeasureControl.Text = "Measurement Control";
            // 
            // _RBtnRelative
            // 
            this._RBtnRelative.AutoSize = true;
            this._RBtnRelative.ForeColor = System.Drawing.SystemColors.ControlText;
            this._RBtnRelative.Location = new System.Drawing.Point(8, 61);
            this._RBtnRelative.Name = "_RBtnRelative";
            this._RBtnRelative.Size = new System.Drawing.Size(64, 17);
            this._RBtnRelative.TabIndex = 8;
            this._RBtnRelative.Text = "Relative";
            this._RBtnRelative.UseVisualStyleBackColor = true;
            // 
            // _RBtnAbsolute
            // 
            this._RBtnAbsolute.AutoSize = true;
            this._RBtnAbsolute.ForeColor = System.Drawing.SystemColors.ControlText;
            this._RBtnAbsolute.Location = new System.Drawing.Point(78, 61);
            this._RBtnAbsolute.Name = "_RBtnAbsolute";
            this._RBtnAbsolute.Size = new System.Drawing.Size(66, 17);
            this._RBtnAbsolute.TabIndex = 7;
            this._RBtnAbsolute.Text = "Absolute";
            this._RBtnAbsolute.UseVisualStyleBackColor = true;
            // 
            // _LblTimingInfoHeader
            // 
            this._LblTimingInfoHeader.AutoSize = true;
            this._LblTimingInfoHeader.ForeColor = System.Drawing.SystemColors.ControlText;
            this._LblTimingInfoHeader.Location = new System.Drawing.Point(4, 46);
            this._LblTimingInfoHeader.Name = "_LblTimingInfoHeader";
            this._LblTimingInfoHeader.Size = new System.Drawing.Size(96, 13);
            this._LblTimingInfoHeader.TabIndex = 6;
            this._LblTimingInfoHeader.Text = "Timing Information:";
            // 
            // _BtnStop
            // 
            this._BtnStop.ForeColor = System.Drawing.SystemColors.ControlText;
            this._BtnStop.Location = new System.Drawing.Point(81, 16);
            this._BtnStop.Name = "_BtnStop";
            this._BtnStop.Size = new System.Drawing.Size(65, 23);
            this._BtnStop.TabIndex = 5;
            this._BtnStop.Text = "Stop";
            this._BtnStop.UseVisualStyleBackColor = true;
            this._BtnStop.Click += new System.EventHandler(this._BtnStop_Click);
            // 
            // _BtnRun
            // 
            this._BtnRun.ForeColor = System.Drawing.SystemColors.ControlText;
            this._BtnRun.Location = new System.Drawing.Point(6, 16);
            this._BtnRun.Name = "_BtnRun";
            this._BtnRun.Size = new System.Drawing.Size(65, 23);
            this._BtnRun.TabIndex = 3;
            this._BtnRun.Text = "Run";
            this._BtnRun.UseVisualStyleBackColor = true;
            this._BtnRun.Click += new System.EventHandler(this._BtnRun_Click);
            // 
            // _GbxProductSettings
            // 
            this._GbxProductSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this._GbxProductSettings.Controls.Add(this._CbxUnitStdCondP);
            this._GbxProductSettings.Controls.Add(this._CbxUnitStdCondT);
            this._GbxProductSettings.Controls.Add(this._LblStdConditions);
            this._GbxProductSettings.Controls.Add(this._CbxUnitTimebase);
            this._GbxProductSettings.Controls.Add(this._CbxUnitPrefixAndUnit);
            this._GbxProductSettings.Controls.Add(this._ComboboxMeasurementMode);
            this._GbxProductSettings.Controls.Add(this._LblTs);
            this._GbxProductSettings.Controls.Add(this._BtnForceManualGasRecognition);
            this._GbxProductSettings.Controls.Add(this._LblGasRecognition);
            this._GbxProductSettings.Controls.Add(this._LblMeasurementMode);
            this._GbxProductSettings.Controls.Add(this._LblGasType);
            this._GbxProductSettings.Controls.Add(this._LblGasTypeHeader);
            this._GbxProductSettings.Controls.Add(this._LblFlowUnit);
            this._GbxProductSettings.Controls.Add(this._LblArticleCode);
            this._GbxProductSettings.Controls.Add(this._LblSerialNumber);
            this._GbxProductSettings.Controls.Add(this._LblArticleCodeHeader);
            this._GbxProductSettings.Controls.Add(this._LblSerialNumberHeader);
            this._GbxProductSettings.Controls.Add(this._LblFwVersion);
            this._GbxProductSettings.Controls.Add(this._LblFwVersionHeader);
            this._GbxProductSettings.Controls.Add(this._LblFlowUnitSlash);
            this._GbxProductSettings.Controls.Add(this._LblPs);
            this._GbxProductSettings.ForeColor = System.Drawing.Color.Gray;
            this._GbxProductSettings.Location = new System.Drawing.Point(160, 0);
            this._GbxProductSettings.Name = "_GbxProductSettings";
            this._GbxProductSettings.Size = new System.Drawing.Size(645, 90);
            this._GbxProductSettings.TabIndex = 1;
            this._GbxProductSettings.TabStop = false;
            this._GbxProductSettings.Text = "Product Settings";
            // 
            // _LblGasTypeHeader
            // 
            this._LblGasTypeHeader.AutoSize = false;
            this._LblGasTypeHeader.ForeColor = System.Drawing.SystemColors.ControlText;
            this._LblGasTypeHeader.Location = new System.Drawing.Point(6, 65);
            this._LblGasTypeHeader.Name = "_LblGasTypeHeader";
            this._LblGasTypeHeader.Size = new System.Drawing.Size(76, 13);
            this._LblGasTypeHeader.TabIndex = 35;
            this._LblGasTypeHeader.Text = "Gas Type:";
            // 
            // _LblGasType
            // 
            this._LblGasType.AutoSize = false;
            this._LblGasType.ForeColor = System.Drawing.SystemColors.ControlText;
            this._LblGasType.Location = new System.Drawing.Point(88, 66);
            this._LblGasType.Name = "_LblGasType";
            this._LblGasType.Size = new System.Drawing.Size(129, 13);
            this._LblGasType.TabIndex = 36;
            this._LblGasType.Text = "-";
            // 
            // _BtnForceManualGasRecognition
            // 
            this._BtnForceManualGasRecognition.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this._BtnForceManualGasRecognition.ForeColor = System.Drawing.SystemColors.ControlText;
            this._BtnForceManualGasRecognition.Location = new System.Drawing.Point(452, 61);
            this._BtnForceManualGasRecognition.Name = "_BtnForceManualGasRecognition";
            this._BtnForceManualGasRecognition.Size = new System.Drawing.Size(186, 23);
            this._BtnForceManualGasRecognition.TabIndex = 9;
            this._BtnForceManualGasRecognition.Text = "Force Manual Gas Recognition";
            this._BtnForceManualGasRecognition.UseVisualStyleBackColor = true;
            this._BtnForceManualGasRecognition.Click += new System.EventHandler(this._BtnForceManualGasRecognition_Click);
            // 
            // _LblGasRecognition
            // 
            this._LblGasRecognition.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this._LblGasRecognition.AutoSize = false;
            this._LblGasRecognition.ForeColor = System.Drawing.SystemColors.ControlText;
            this._LblGasRecognition.Location = new System.Drawing.Point(450, 48);
            this._LblGasRecognition.Name = "_LblGasRecognition";
            this._LblGasRecognition.Size = new System.Drawing.Size(185, 13);
            this._LblGasRecognition.TabIndex = 40;
            this._LblGasRecognition.Text = "Gas Recognition:";
            // 
            // _LblMeasurementMode
            // 
            this._LblMeasurementMode.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this._LblMeasurementMode.AutoSize = false;
            this._LblMeasurementMode.ForeColor = System.Drawing.SystemColors.ControlText;
            this._LblMeasurementMode.Location = new System.Drawing.Point(297, 49);
            this._LblMeasurementMode.Name = "_LblMeasurementMode";
            this._LblMeasurementMode.Size = new System.Drawing.Size(126, 13);
            this._LblMeasurementMode.TabIndex = 38;
            this._LblMeasurementMode.Text = "Measurement Mode:";
            // 
            // _ComboboxMeasurementMode
            // 
            this._ComboboxMeasurementMode.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this._ComboboxMeasurementMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._ComboboxMeasurementMode.FormattingEnabled = true;
            this._ComboboxMeasurementMode.Location = new System.Drawing.Point(299, 63);
            this._ComboboxMeasurementMode.Name = "_ComboboxMeasurementMode";
            this._ComboboxMeasurementMode.Size = new System.Drawing.Size(124, 21);
            this._ComboboxMeasurementMode.TabIndex = 47;
            this._ComboboxMeasurementMode.Format += new System.Windows.Forms.ListControlConvertEventHandler(this._Combobox_Format);
            // 
            // _LblFlowUnit
            // 
            this._LblFlowUnit.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this._LblFlowUnit.AutoSize = false;
            this._LblFlowUnit.ForeColor = System.Drawing.SystemColors.ControlText;
            this._LblFlowUnit.Location = new System.Drawing.Point(297, 11);
            this._LblFlowUnit.Name = "_LblFlowUnit";
            this._LblFlowUnit.Size = new System.Drawing.Size(126, 13);
            this._LblFlowUnit.TabIndex = 32;
            this._LblFlowUnit.Text = "Flow Unit:";
            // 
            // _LblFlowUnitSlash
            // 
            this._LblFlowUnitSlash.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this._LblFlowUnitSlash.Font = new System.Drawing.Font("Microsoft Sans Serif", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._LblFlowUnitSlash.ForeColor = System.Drawing.SystemColors.ControlText;
            this._LblFlowUnitSlash.Location = new System.Drawing.Point(353, 22);
            this._LblFlowUnitSlash.Name = "_LblFlowUnitSlash";
            this._LblFlowUnitSlash.Size = new System.Drawing.Size(16, 25);
            this._LblFlowUnitSlash.TabIndex = 44;
            this._LblFlowUnitSlash.Text = "/";
            this._LblFlowUnitSlash.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // _LblTs
            // 
            this._LblTs.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this._LblTs.ForeColor = System.Drawing.SystemColors.ControlText;
            this._LblTs.Location = new System.Drawing.Point(450, 29);
            this._LblTs.Name = "_LblTs";
            this._LblTs.Size = new System.Drawing.Size(21, 13);
            this._LblTs.TabIndex = 46;
            this._LblTs.Text = "Ts";
            // 
            // _LblPs
            // 
            this._LblPs.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this._LblPs.ForeColor = System.Drawing.SystemColors.ControlText;
            this._LblPs.Location = new System.Drawing.Point(548, 29);
            this._LblPs.Name = "_LblPs";
            this._LblPs.Size = new System.Drawing.Size(21, 13);
            this._LblPs.TabIndex = 54;
            this._LblPs.Text = "Ps";
            // 
            // _LblStdConditions
            // 
            this._LblStdConditions.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this._LblStdConditions.AutoSize = false;
            this._LblStdConditions.ForeColor = System.Drawing.SystemColors.ControlText;
            this._LblStdConditions.Location = new System.Drawing.Point(450, 11);
            this._LblStdConditions.Name = "_LblStdConditions";
            this._LblStdConditions.Size = new System.Drawing.Size(163, 13);
            this._LblStdConditions.TabIndex = 50;
            this._LblStdConditions.Text = "Standard Conditions";
            // 
            // _CbxUnitTimebase
            // 
            this._CbxUnitTimebase.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this._CbxUnitTimebase.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._CbxUnitTimebase.FormattingEnabled = true;
            this._CbxUnitTimebase.Location = new System.Drawing.Point(373, 25);
            this._CbxUnitTimebase.Name = "_CbxUnitTimebase";
            this._CbxUnitTimebase.Size = new System.Drawing.Size(50, 21);
            this._CbxUnitTimebase.TabIndex = 49;
            this._CbxUnitTimebase.Format += new System.Windows.Forms.ListControlConvertEventHandler(this._Combobox_Format);
            // 
            // _CbxUnitPrefixAndUnit
            // 
            this._CbxUnitPrefixAndUnit.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this._CbxUnitPrefixAndUnit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._CbxUnitPrefixAndUnit.FormattingEnabled = true;
            this._CbxUnitPrefixAndUnit.Location = new System.Drawing.Point(299, 25);
            this._CbxUnitPrefixAndUnit.Name = "_CbxUnitPrefixAndUnit";
            this._CbxUnitPrefixAndUnit.Size = new System.Drawing.Size(50, 21);
            this._CbxUnitPrefixAndUnit.TabIndex = 48;
            this._CbxUnitPrefixAndUnit.SelectedIndexChanged += new System.EventHandler(this._CbxUnitPrefixAndUnit_SelectedIndexChanged);
            this._CbxUnitPrefixAndUnit.Format += new System.Windows.Forms.ListControlConvertEventHandler(this._Combobox_Format);
            // 
            // _CbxUnitStdCondP
            // 
            this._CbxUnitStdCondP.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this._CbxUnitStdCondP.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._CbxUnitStdCondP.FormattingEnabled = true;
            this._CbxUnitStdCondP.Location = new System.Drawing.Point(567, 25);
            this._CbxUnitStdCondP.Name = "_CbxUnitStdCondP";
            this._CbxUnitStdCondP.Size = new System.Drawing.Size(70, 21);
            this._CbxUnitStdCondP.TabIndex = 53;
            this._CbxUnitStdCondP.Format += new System.Windows.Forms.ListControlConvertEventHandler(this._Combobox_Format);
            // 
            // _CbxUnitStdCondT
            // 
            this._CbxUnitStdCondT.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this._CbxUnitStdCondT.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._CbxUnitStdCondT.FormattingEnabled = true;
            this._CbxUnitStdCondT.Location = new System.Drawing.Point(470, 25);
            this._CbxUnitStdCondT.Name = "_CbxUnitStdCondT";
            this._CbxUnitStdCondT.Size = new System.Drawing.Size(70, 21);
            this._CbxUnitStdCondT.TabIndex = 52;
            this._CbxUnitStdCondT.Format += new System.Windows.Forms.ListControlConvertEventHandler(this._Combobox_Format);
            // 
            // MeasureControlGasmeterRefDesign
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._GbxProductSettings);
            this.Controls.Add(this._GbxMeasureControl);
            this.Name = "MeasureControlGasmeterRefDesign";
            this.Size = new System.Drawing.Size(805, 90);
            this._GbxMeasureControl.ResumeLayout(false);
            this._GbxMeasureControl.PerformLayout();
            this._GbxProductSettings.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        
        #endregion

        private System.Windows.Forms.Label _LblArticleCodeHeader;
        private System.Windows.Forms.Label _LblSerialNumberHeader;
        private System.Windows.Forms.Label _LblArticleCode;
        private System.Windows.Forms.Label _LblSerialNumber;
        private System.Windows.Forms.Label _LblFwVersionHeader;
        private System.Windows.Forms.Label _LblFwVersion;
        private System.Windows.Forms.GroupBox _GbxMeasureControl;
        private System.Windows.Forms.RadioButton _RBtnRelative;
        private System.Windows.Forms.RadioButton _RBtnAbsolute;
        private System.Windows.Forms.Label _LblTimingInfoHeader;
        private System.Windows.Forms.Button _BtnStop;
        private System.Windows.Forms.Button _BtnRun;
        private System.Windows.Forms.GroupBox _GbxProductSettings;
        private System.Windows.Forms.Label _LblGasTypeHeader;
        private System.Windows.Forms.Label _LblGasType;
        private System.Windows.Forms.Button _BtnForceManualGasRecognition;
        private System.Windows.Forms.Label _LblGasRecognition;
        private System.Windows.Forms.Label _LblMeasurementMode;
        private System.Windows.Forms.Label _LblFlowUnit;
        private System.Windows.Forms.Label _LblFlowUnitSlash;
        private System.Windows.Forms.Label _LblTs;
        private System.Windows.Forms.Label _LblPs;
        private System.Windows.Forms.Label _LblStdConditions;
        private ComboBox _CbxUnitPrefixAndUnit;
        private ComboBox _CbxUnitTimebase;
        private ComboBox _ComboboxMeasurementMode;
        private ComboBox _CbxUnitStdCondP;
        private ComboBox _CbxUnitStdCondT;
    }
}
