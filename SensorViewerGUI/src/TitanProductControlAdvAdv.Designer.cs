using SensorViewer;
namespace SensorViewerGUI
{
    partial class TitanProductControlAdvAdv
    {
        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this._GroupBox = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this._BtnEepromWrite = new System.Windows.Forms.Button();
            this._BtnEepromRead = new System.Windows.Forms.Button();
            this._CbxDataHex = new System.Windows.Forms.CheckBox();
            this._CbxAddressHex = new System.Windows.Forms.CheckBox();
            this._TbxData = new System.Windows.Forms.TextBox();
            this._TbxAddress = new System.Windows.Forms.TextBox();
            this._LblEepromAccessData = new System.Windows.Forms.Label();
            this._LblEepromAccessAddress = new System.Windows.Forms.Label();
            this._LblEepromAccessHeader = new System.Windows.Forms.Label();
            this._BtnRegWrite = new System.Windows.Forms.Button();
            this._TbxRegisterContent = new System.Windows.Forms.TextBox();
            this._CBoxRegister = new System.Windows.Forms.ComboBox();
            this._LblRegAccessHeader = new System.Windows.Forms.Label();
            this._GroupBox.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // _GroupBox
            // 
            this._GroupBox.Controls.Add(this.tableLayoutPanel1);
            this._GroupBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this._GroupBox.ForeColor = System.Drawing.Color.Gray;
            this._GroupBox.Location = new System.Drawing.Point(0, 0);
            this._GroupBox.Name = "_GroupBox";
            this._GroupBox.Size = new System.Drawing.Size(550, 108);
            this._GroupBox.TabIndex = 0;
            this._GroupBox.TabStop = false;
            this._GroupBox.Text = "SF04 Product Settings";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 35F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 65F));
            this.tableLayoutPanel1.Controls.Add(this.panel2, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.panel1, 1, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(3, 16);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(544, 89);
            this.tableLayoutPanel1.TabIndex = 1;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this._BtnEepromWrite);
            this.panel1.Controls.Add(this._BtnEepromRead);
            this.panel1.Controls.Add(this._CbxDataHex);
            this.panel1.Controls.Add(this._CbxAddressHex);
            this.panel1.Controls.Add(this._TbxData);
            this.panel1.Controls.Add(this._TbxAddress);
            this.panel1.Controls.Add(this._LblEepromAccessData);
            this.panel1.Controls.Add(this._LblEepromAccessAddress);
            this.panel1.Controls.Add(this._LblEepromAccessHeader);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(193, 3);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(348, 83);
            this.panel1.TabIndex = 1;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this._BtnRegWrite);
            this.panel2.Controls.Add(this._TbxRegisterContent);
            this.panel2.Controls.Add(this._CBoxRegister);
            this.panel2.Controls.Add(this._LblRegAccessHeader);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.ForeColor = System.Drawing.SystemColors.ControlText;
            this.panel2.Name = "panel2";
            this.panel2.TabIndex = 0;
            // 
            // _BtnEepromWrite
            // 
            this._BtnEepromWrite.ForeColor = System.Drawing.SystemColors.ControlText;
            this._BtnEepromWrite.Location = new System.Drawing.Point(181, 50);
            this._BtnEepromWrite.Name = "_BtnEepromWrite";
            this._BtnEepromWrite.Size = new System.Drawing.Size(60, 22);
            this._BtnEepromWrite.TabIndex = 8;
            this._BtnEepromWrite.Text = "Write";
            this._BtnEepromWrite.UseVisualStyleBackColor = true;
            this._BtnEepromWrite.Click += new System.EventHandler(this._BtnEepromWrite_Click);
            // 
            // _BtnEepromRead
            // 
            this._BtnEepromRead.ForeColor = System.Drawing.SystemColors.ControlText;
            this._BtnEepromRead.Location = new System.Drawing.Point(181, 24);
            this._BtnEepromRead.Name = "_BtnEepromRead";
            this._BtnEepromRead.Size = new System.Drawing.Size(60, 22);
            this._BtnEepromRead.TabIndex = 7;
            this._BtnEepromRead.Text = "Read";
            this._BtnEepromRead.UseVisualStyleBackColor = true;
            this._BtnEepromRead.Click += new System.EventHandler(this._BtnEepromRead_Click);
            // 
            // _CbxDataHex
            // 
            this._CbxDataHex.AutoSize = true;
            this._CbxDataHex.Checked = true;
            this._CbxDataHex.CheckState = System.Windows.Forms.CheckState.Checked;
            this._CbxDataHex.ForeColor = System.Drawing.SystemColors.ControlText;
            this._CbxDataHex.Location = new System.Drawing.Point(121, 53);
            this._CbxDataHex.Name = "_CbxDataHex";
            this._CbxDataHex.Size = new System.Drawing.Size(45, 17);
            this._CbxDataHex.TabIndex = 6;
            this._CbxDataHex.Text = "Hex";
            this._CbxDataHex.UseVisualStyleBackColor = true;
            this._CbxDataHex.CheckedChanged += new System.EventHandler(this._CbxDataHex_CheckedChanged);
            // 
            // _CbxAddressHex
            // 
            this._CbxAddressHex.AutoSize = true;
            this._CbxAddressHex.Checked = true;
            this._CbxAddressHex.CheckState = System.Windows.Forms.CheckState.Checked;
            this._CbxAddressHex.ForeColor = System.Drawing.SystemColors.ControlText;
            this._CbxAddressHex.Location = new System.Drawing.Point(121, 27);
            this._CbxAddressHex.Name = "_CbxAddressHex";
            this._CbxAddressHex.Size = new System.Drawing.Size(45, 17);
            this._CbxAddressHex.TabIndex = 5;
            this._CbxAddressHex.Text = "Hex";
            this._CbxAddressHex.UseVisualStyleBackColor = true;
            this._CbxAddressHex.CheckedChanged += new System.EventHandler(this._CbxAddressHex_CheckedChanged);
            // 
            // _TbxData
            // 
            this._TbxData.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._TbxData.ForeColor = System.Drawing.SystemColors.ControlText;
            this._TbxData.Location = new System.Drawing.Point(61, 50);
            this._TbxData.Name = "_TbxData";
            this._TbxData.Size = new System.Drawing.Size(54, 21);
            this._TbxData.TabIndex = 4;
            this._TbxData.Text = "0x0000";
            this._TbxData.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this._TbxData.TextChanged += new System.EventHandler(this._TbxData_TextChanged);
            // 
            // _TbxAddress
            // 
            this._TbxAddress.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._TbxAddress.ForeColor = System.Drawing.SystemColors.ControlText;
            this._TbxAddress.Location = new System.Drawing.Point(61, 24);
            this._TbxAddress.Name = "_TbxAddress";
            this._TbxAddress.Size = new System.Drawing.Size(54, 21);
            this._TbxAddress.TabIndex = 3;
            this._TbxAddress.Text = "0x0000";
            this._TbxAddress.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this._TbxAddress.TextChanged += new System.EventHandler(this._TbxAddress_TextChanged);
            // 
            // _LblEepromAccessData
            // 
            this._LblEepromAccessData.AutoSize = true;
            this._LblEepromAccessData.ForeColor = System.Drawing.SystemColors.ControlText;
            this._LblEepromAccessData.Location = new System.Drawing.Point(0, 54);
            this._LblEepromAccessData.Name = "_LblEepromAccessData";
            this._LblEepromAccessData.Size = new System.Drawing.Size(33, 13);
            this._LblEepromAccessData.TabIndex = 2;
            this._LblEepromAccessData.Text = "Data:";
            // 
            // _LblEepromAccessAddress
            // 
            this._LblEepromAccessAddress.AutoSize = true;
            this._LblEepromAccessAddress.ForeColor = System.Drawing.SystemColors.ControlText;
            this._LblEepromAccessAddress.Location = new System.Drawing.Point(0, 28);
            this._LblEepromAccessAddress.Name = "_LblEepromAccessAddress";
            this._LblEepromAccessAddress.Size = new System.Drawing.Size(48, 13);
            this._LblEepromAccessAddress.TabIndex = 1;
            this._LblEepromAccessAddress.Text = "Address:";
            // 
            // _LblEepromAccessHeader
            // 
            this._LblEepromAccessHeader.AutoSize = true;
            this._LblEepromAccessHeader.ForeColor = System.Drawing.SystemColors.ControlText;
            this._LblEepromAccessHeader.Location = new System.Drawing.Point(0, 9);
            this._LblEepromAccessHeader.Name = "_LblEepromAccessHeader";
            this._LblEepromAccessHeader.Size = new System.Drawing.Size(56, 13);
            this._LblEepromAccessHeader.TabIndex = 0;
            this._LblEepromAccessHeader.Text = "EEPROM:";
            // 
            // _BtnRegWrite
            // 
            this._BtnRegWrite.Location = new System.Drawing.Point(80, 50);
            this._BtnRegWrite.Name = "_BtnRegWrite";
            this._BtnRegWrite.Size = new System.Drawing.Size(60, 22);
            this._BtnRegWrite.TabIndex = 3;
            this._BtnRegWrite.Text = "Write";
            this._BtnRegWrite.UseVisualStyleBackColor = true;
            this._BtnRegWrite.Click += new System.EventHandler(this._BtnWrite_Click);
            // 
            // _TbxRegisterContent
            // 
            this._TbxRegisterContent.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._TbxRegisterContent.Location = new System.Drawing.Point(0, 50);
            this._TbxRegisterContent.Name = "_TbxRegisterContent";
            this._TbxRegisterContent.Size = new System.Drawing.Size(54, 21);
            this._TbxRegisterContent.TabIndex = 2;
            this._TbxRegisterContent.Text = "0x0000";
            this._TbxRegisterContent.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this._TbxRegisterContent.TextChanged += new System.EventHandler(this._TbxRegisterContent_TextChanged);
            // 
            // _CBoxRegister
            // 
            this._CBoxRegister.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._CBoxRegister.FormattingEnabled = true;
            this._CBoxRegister.Location = new System.Drawing.Point(0, 25);
            this._CBoxRegister.Name = "_CBoxRegister";
            this._CBoxRegister.Size = new System.Drawing.Size(140, 21);
            this._CBoxRegister.TabIndex = 1;
            this._CBoxRegister.SelectedIndexChanged += new System.EventHandler(this._CBoxRegister_SelectedIndexChanged);
            // 
            // _LblRegAccessHeader
            // 
            this._LblRegAccessHeader.AutoSize = true;
            this._LblRegAccessHeader.Location = new System.Drawing.Point(0, 9);
            this._LblRegAccessHeader.Name = "_LblRegAccessHeader";
            this._LblRegAccessHeader.Size = new System.Drawing.Size(87, 13);
            this._LblRegAccessHeader.TabIndex = 0;
            this._LblRegAccessHeader.Text = "Register Access:";
            // 
            // TitanProductControlAdvAdv
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._GroupBox);
            this.Name = "TitanProductControlAdvAdv";
            this.Size = new System.Drawing.Size(550, 108);
            this.Resize += new System.EventHandler(this.TitanProductControlAdv_Resize);
            this.Move += new System.EventHandler(this.TitanProductControlAdv_Resize);
            this._GroupBox.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
        private System.Windows.Forms.GroupBox _GroupBox;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TextBox _TbxRegisterContent;
        private System.Windows.Forms.ComboBox _CBoxRegister;
        private System.Windows.Forms.Label _LblRegAccessHeader;
        private System.Windows.Forms.Button _BtnRegWrite;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Label _LblEepromAccessHeader;
        private System.Windows.Forms.CheckBox _CbxDataHex;
        private System.Windows.Forms.CheckBox _CbxAddressHex;
        private System.Windows.Forms.TextBox _TbxData;
        private System.Windows.Forms.TextBox _TbxAddress;
        private System.Windows.Forms.Label _LblEepromAccessData;
        private System.Windows.Forms.Label _LblEepromAccessAddress;
        private System.Windows.Forms.Button _BtnEepromWrite;
        private System.Windows.Forms.Button _BtnEepromRead;
    }
}
