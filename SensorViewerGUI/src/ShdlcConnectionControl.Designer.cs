namespace SensorViewerGUI
{
    partial class ShdlcConnectionControl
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
            this._LblPort = new System.Windows.Forms.Label();
            this._CBoxPort = new System.Windows.Forms.ComboBox();
            this._LblBaudrate = new System.Windows.Forms.Label();
            this._CBoxBaudrate = new System.Windows.Forms.ComboBox();
            this._LblStartAddress = new System.Windows.Forms.Label();
            this._NumStartAddress = new System.Windows.Forms.NumericUpDown();
            ((System.ComponentModel.ISupportInitialize)(this._NumStartAddress)).BeginInit();
            this.SuspendLayout();
            // 
            // _LblPort
            // 
            this._LblPort.AutoSize = true;
            this._LblPort.Location = new System.Drawing.Point(3, 12);
            this._LblPort.Name = "_LblPort";
            this._LblPort.Size = new System.Drawing.Size(29, 13);
            this._LblPort.TabIndex = 0;
            this._LblPort.Text = "Port:";
            // 
            // _CBoxPort
            // 
            this._CBoxPort.FormattingEnabled = true;
            this._CBoxPort.Location = new System.Drawing.Point(6, 28);
            this._CBoxPort.Name = "_CBoxPort";
            this._CBoxPort.Size = new System.Drawing.Size(150, 21);
            this._CBoxPort.TabIndex = 1;
            // 
            // _LblBaudrate
            // 
            this._LblBaudrate.AutoSize = true;
            this._LblBaudrate.Location = new System.Drawing.Point(3, 65);
            this._LblBaudrate.Name = "_LblBaudrate";
            this._LblBaudrate.Size = new System.Drawing.Size(53, 13);
            this._LblBaudrate.TabIndex = 2;
            this._LblBaudrate.Text = "Baudrate:";
            // 
            // _CBoxBaudrate
            // 
            this._CBoxBaudrate.FormattingEnabled = true;
            this._CBoxBaudrate.Items.AddRange(new object[] {
            "9600",
            "19200",
            "38400",
            "57600",
            "115200"});
            this._CBoxBaudrate.Location = new System.Drawing.Point(6, 81);
            this._CBoxBaudrate.Name = "_CBoxBaudrate";
            this._CBoxBaudrate.Size = new System.Drawing.Size(150, 21);
            this._CBoxBaudrate.TabIndex = 3;
            this._CBoxBaudrate.Text = "115200";
            // 
            // _LblStartAddress
            // 
            this._LblStartAddress.AutoSize = true;
            this._LblStartAddress.Location = new System.Drawing.Point(3, 118);
            this._LblStartAddress.Name = "_LblStartAddress";
            this._LblStartAddress.Size = new System.Drawing.Size(107, 13);
            this._LblStartAddress.TabIndex = 4;
            this._LblStartAddress.Text = "Scan from address:";
            // 
            // _NumStartAddress
            // 
            this._NumStartAddress.Location = new System.Drawing.Point(6, 134);
            this._NumStartAddress.Maximum = new decimal(new int[] {
            254,
            0,
            0,
            0});
            this._NumStartAddress.Name = "_NumStartAddress";
            this._NumStartAddress.Size = new System.Drawing.Size(60, 20);
            this._NumStartAddress.TabIndex = 5;
            // 
            // ShdlcConnectionControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._NumStartAddress);
            this.Controls.Add(this._LblStartAddress);
            this.Controls.Add(this._CBoxBaudrate);
            this.Controls.Add(this._LblBaudrate);
            this.Controls.Add(this._CBoxPort);
            this.Controls.Add(this._LblPort);
            this.Name = "ShdlcConnectionControl";
            this.Size = new System.Drawing.Size(165, 190);
            ((System.ComponentModel.ISupportInitialize)(this._NumStartAddress)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label _LblPort;
        private System.Windows.Forms.ComboBox _CBoxPort;
        private System.Windows.Forms.Label _LblBaudrate;
        private System.Windows.Forms.ComboBox _CBoxBaudrate;
        private System.Windows.Forms.Label _LblStartAddress;
        private System.Windows.Forms.NumericUpDown _NumStartAddress;
    }
}
