namespace SensorViewerGUI
{
    partial class ElaraProductControl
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
            this._GroupBox = new System.Windows.Forms.GroupBox();
            this._LblI2CAdrVal = new System.Windows.Forms.Label();
            this._LblI2CAdr = new System.Windows.Forms.Label();
            this._LblSerialVal = new System.Windows.Forms.Label();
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
            this._GroupBox.Size = new System.Drawing.Size(230, 90);
            this._GroupBox.TabIndex = 0;
            this._GroupBox.TabStop = false;
            this._GroupBox.Text = "Product Settings";
            // 
            // _LblI2CAdrVal
            // 
            this._LblI2CAdrVal.ForeColor = System.Drawing.SystemColors.ControlText;
            this._LblI2CAdrVal.Location = new System.Drawing.Point(80, 64);
            this._LblI2CAdrVal.Name = "_LblI2CAdrVal";
            this._LblI2CAdrVal.Size = new System.Drawing.Size(132, 13);
            this._LblI2CAdrVal.TabIndex = 10;
            this._LblI2CAdrVal.Text = "-";
            // 
            // _LblI2CAdr
            // 
            this._LblI2CAdr.ForeColor = System.Drawing.SystemColors.ControlText;
            this._LblI2CAdr.Location = new System.Drawing.Point(7, 64);
            this._LblI2CAdr.Name = "_LblI2CAdr";
            this._LblI2CAdr.Size = new System.Drawing.Size(73, 13);
            this._LblI2CAdr.TabIndex = 8;
            this._LblI2CAdr.Text = "I2C Address:";
            // 
            // _LblSerialVal
            // 
            this._LblSerialVal.ForeColor = System.Drawing.SystemColors.ControlText;
            this._LblSerialVal.Location = new System.Drawing.Point(80, 32);
            this._LblSerialVal.Name = "_LblSerialVal";
            this._LblSerialVal.Size = new System.Drawing.Size(132, 13);
            this._LblSerialVal.TabIndex = 6;
            this._LblSerialVal.Text = "-";
            // 
            // _LblSerial
            // 
            this._LblSerial.ForeColor = System.Drawing.SystemColors.ControlText;
            this._LblSerial.Location = new System.Drawing.Point(7, 32);
            this._LblSerial.Name = "_LblSerial";
            this._LblSerial.Size = new System.Drawing.Size(76, 13);
            this._LblSerial.TabIndex = 4;
            this._LblSerial.Text = "Serial Number:";
            // 
            // _LblInterfaceVal
            // 
            this._LblInterfaceVal.ForeColor = System.Drawing.SystemColors.ControlText;
            this._LblInterfaceVal.Location = new System.Drawing.Point(80, 48);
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
            this._LblInterface.Location = new System.Drawing.Point(7, 48);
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
            // ElaraProductControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._GroupBox);
            this.Name = "ElaraProductControl";
            this.Size = new System.Drawing.Size(230, 90);
            this.Resize += new System.EventHandler(this.ElaraProductControl_Resize);
            this.Move += new System.EventHandler(this.ElaraProductControl_Resize);
            this._GroupBox.ResumeLayout(false);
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
    }
}
