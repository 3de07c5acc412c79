namespace SensorViewerGUI
{
    partial class AppLoadForm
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.Label label1;
            System.Windows.Forms.Label label2;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AppLoadForm));
            this._ComboBoxSensorProducts = new System.Windows.Forms.ComboBox();
            this._BtnOK = new System.Windows.Forms.Button();
            this._BtnCancel = new System.Windows.Forms.Button();
            this._ComboBoxComHardware = new System.Windows.Forms.ComboBox();
            label1 = new System.Windows.Forms.Label();
            label2 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(12, 18);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(83, 13);
            label1.TabIndex = 2;
            label1.Text = "Sensor Product:";
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(12, 71);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(83, 13);
            label2.TabIndex = 3;
            label2.Text = "COM Hardware:";
            //
            // _ComboBoxSensorProducts
            //
            this._ComboBoxSensorProducts.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._ComboBoxSensorProducts.FormattingEnabled = true;
            this._ComboBoxSensorProducts.Location = new System.Drawing.Point(15, 34);
            this._ComboBoxSensorProducts.Name = "_ComboBoxSensorProducts";
            this._ComboBoxSensorProducts.Size = new System.Drawing.Size(209, 21);
            this._ComboBoxSensorProducts.TabIndex = 1;
            this._ComboBoxSensorProducts.DropDown += new System.EventHandler(this._ComboBoxSensorProducts_DropDown);
            this._ComboBoxSensorProducts.DropDownClosed += new System.EventHandler(this._ComboBoxSensorProducts_DropDownClosed);
            this._ComboBoxSensorProducts.Format += new System.Windows.Forms.ListControlConvertEventHandler(this._ComboBoxSensorProducts_Format);
            // 
            // _BtnOK
            // 
            this._BtnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this._BtnOK.Location = new System.Drawing.Point(148, 202);
            this._BtnOK.Name = "_BtnOK";
            this._BtnOK.Size = new System.Drawing.Size(75, 23);
            this._BtnOK.TabIndex = 0;
            this._BtnOK.Text = "OK";
            this._BtnOK.UseVisualStyleBackColor = true;
            this._BtnOK.Click += new System.EventHandler(this._BtnOK_Click);
            // 
            // _BtnCancel
            // 
            this._BtnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this._BtnCancel.Location = new System.Drawing.Point(14, 202);
            this._BtnCancel.Name = "_BtnCancel";
            this._BtnCancel.Size = new System.Drawing.Size(75, 23);
            this._BtnCancel.TabIndex = 2;
            this._BtnCancel.Text = "Cancel";
            this._BtnCancel.UseVisualStyleBackColor = true;
            this._BtnCancel.Click += new System.EventHandler(this._BtnCancel_Click);
            //
            // _ComboBoxComHardware
            //
            this._ComboBoxComHardware.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._ComboBoxComHardware.FormattingEnabled = true;
            this._ComboBoxComHardware.Location = new System.Drawing.Point(15, 87);
            this._ComboBoxComHardware.Name = "_ComboBoxComHardware";
            this._ComboBoxComHardware.Size = new System.Drawing.Size(209, 21);
            this._ComboBoxComHardware.TabIndex = 2;
            this._ComboBoxComHardware.SelectedIndexChanged += new System.EventHandler(this._ComboBoxComHardware_SelectedIndexChanged);
            this._ComboBoxComHardware.Format += new System.Windows.Forms.ListControlConvertEventHandler(this._ComboBoxComHardware_Format);
            // 
            // AppLoadForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(233, 262);
            this.ControlBox = false;
            this.Controls.Add(this._BtnCancel);
            this.Controls.Add(this._BtnOK);
            this.Controls.Add(label2);
            this.Controls.Add(label1);
            this.Controls.Add(this._ComboBoxComHardware);
            this.Controls.Add(this._ComboBoxSensorProducts);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(249, 278);
            this.Name = "AppLoadForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Product Selection";
            this.TopMost = true;
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ComboBox _ComboBoxSensorProducts;
        private System.Windows.Forms.Button _BtnOK;
        private System.Windows.Forms.Button _BtnCancel;
        private System.Windows.Forms.ComboBox _ComboBoxComHardware;
    }
}
