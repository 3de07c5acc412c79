namespace SensorViewerGUI
{
    partial class MonsunProductControl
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
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this._GroupBox = new System.Windows.Forms.GroupBox();
            this._BtnAlertConfig = new System.Windows.Forms.Button();
            this._LabTempAlert = new System.Windows.Forms.Label();
            this._LabHumiAlert = new System.Windows.Forms.Label();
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
            this._GroupBox.Controls.Add(this._LabHumiAlert);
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
            this._GroupBox.Size = new System.Drawing.Size(425, 90);
            this._GroupBox.TabIndex = 0;
            this._GroupBox.TabStop = false;
            this._GroupBox.Text = "Product Settings";
            // 
            // _BtnAlertConfig
            // 
            this._BtnAlertConfig.ForeColor = System.Drawing.Color.Black;
            this._BtnAlertConfig.Location = new System.Drawing.Point(198, 64);
            this._BtnAlertConfig.Name = "_BtnAlertConfig";
            this._BtnAlertConfig.Size = new System.Drawing.Size(123, 23);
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
            this._LabTempAlert.Location = new System.Drawing.Point(91, 64);
            this._LabTempAlert.Name = "_LabTempAlert";
            this._LabTempAlert.Size = new System.Drawing.Size(79, 23);
            this._LabTempAlert.TabIndex = 16;
            this._LabTempAlert.Text = "Temp. Alert";
            this._LabTempAlert.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // _LabHumiAlert
            // 
            this._LabHumiAlert.BackColor = System.Drawing.Color.LightGray;
            this._LabHumiAlert.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._LabHumiAlert.ForeColor = System.Drawing.Color.White;
            this._LabHumiAlert.Location = new System.Drawing.Point(6, 64);
            this._LabHumiAlert.Name = "_LabHumiAlert";
            this._LabHumiAlert.Size = new System.Drawing.Size(79, 23);
            this._LabHumiAlert.TabIndex = 15;
            this._LabHumiAlert.Text = "Humi. Alert";
            this._LabHumiAlert.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // _CbxHeater
            // 
            this._CbxHeater.AutoSize = true;
            this._CbxHeater.ForeColor = System.Drawing.Color.Black;
            this._CbxHeater.Location = new System.Drawing.Point(198, 46);
            this._CbxHeater.Name = "_CbxHeater";
            this._CbxHeater.Size = new System.Drawing.Size(58, 17);
            this._CbxHeater.TabIndex = 14;
            this._CbxHeater.Text = "Heater";
            this._CbxHeater.UseVisualStyleBackColor = true;
            this._CbxHeater.CheckedChanged += new System.EventHandler(this._CbxHeater_CheckedChanged);
            // 
            // _LblI2CAdrVal
            // 
            this._LblI2CAdrVal.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this._LblI2CAdrVal.ForeColor = System.Drawing.SystemColors.ControlText;
            this._LblI2CAdrVal.Location = new System.Drawing.Point(258, 30);
            this._LblI2CAdrVal.Name = "_LblI2CAdrVal";
            this._LblI2CAdrVal.Size = new System.Drawing.Size(161, 13);
            this._LblI2CAdrVal.TabIndex = 10;
            this._LblI2CAdrVal.Text = "-";
            // 
            // _LblI2CAdr
            // 
            this._LblI2CAdr.AutoSize = true;
            this._LblI2CAdr.ForeColor = System.Drawing.SystemColors.ControlText;
            this._LblI2CAdr.Location = new System.Drawing.Point(195, 30);
            this._LblI2CAdr.Name = "_LblI2CAdr";
            this._LblI2CAdr.Size = new System.Drawing.Size(67, 13);
            this._LblI2CAdr.TabIndex = 8;
            this._LblI2CAdr.Text = "I2C Address:";
            // 
            // _LblSerialVal
            // 
            this._LblSerialVal.ForeColor = System.Drawing.SystemColors.ControlText;
            this._LblSerialVal.Location = new System.Drawing.Point(80, 30);
            this._LblSerialVal.Name = "_LblSerialVal";
            this._LblSerialVal.Size = new System.Drawing.Size(90, 13);
            this._LblSerialVal.TabIndex = 6;
            this._LblSerialVal.Text = "-";
            // 
            // _LblSerial
            // 
            this._LblSerial.ForeColor = System.Drawing.SystemColors.ControlText;
            this._LblSerial.Location = new System.Drawing.Point(7, 30);
            this._LblSerial.Name = "_LblSerial";
            this._LblSerial.Size = new System.Drawing.Size(76, 13);
            this._LblSerial.TabIndex = 4;
            this._LblSerial.Text = "Serial Number:";
            // 
            // _LblInterfaceVal
            // 
            this._LblInterfaceVal.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this._LblInterfaceVal.ForeColor = System.Drawing.SystemColors.ControlText;
            this._LblInterfaceVal.Location = new System.Drawing.Point(258, 16);
            this._LblInterfaceVal.Name = "_LblInterfaceVal";
            this._LblInterfaceVal.Size = new System.Drawing.Size(161, 13);
            this._LblInterfaceVal.TabIndex = 3;
            this._LblInterfaceVal.Text = "-";
            // 
            // _LblSensorVal
            // 
            this._LblSensorVal.ForeColor = System.Drawing.SystemColors.ControlText;
            this._LblSensorVal.Location = new System.Drawing.Point(80, 16);
            this._LblSensorVal.Name = "_LblSensorVal";
            this._LblSensorVal.Size = new System.Drawing.Size(90, 13);
            this._LblSensorVal.TabIndex = 2;
            this._LblSensorVal.Text = "-";
            // 
            // _LblInterface
            // 
            this._LblInterface.AutoSize = true;
            this._LblInterface.ForeColor = System.Drawing.SystemColors.ControlText;
            this._LblInterface.Location = new System.Drawing.Point(195, 16);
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
            // MonsunProductControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._GroupBox);
            this.Name = "MonsunProductControl";
            this.Size = new System.Drawing.Size(425, 90);
            this.Move += new System.EventHandler(this.MonsunProductControl_Resize);
            this.Resize += new System.EventHandler(this.MonsunProductControl_Resize);
            this._GroupBox.ResumeLayout(false);
            this._GroupBox.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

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
        private System.Windows.Forms.Label _LabHumiAlert;
        private System.Windows.Forms.Timer _TimReadStatusRegister;
        private System.Windows.Forms.Button _BtnAlertConfig;
    }
}
