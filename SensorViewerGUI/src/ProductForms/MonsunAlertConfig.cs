/*
 * Modal OK/Cancel dialog with two MonsunAlertLimit panels, one for each of the product's first
 * two measurements. The caller initializes and fills AlertLimits[0] and [1] before ShowDialog and
 * reads them back after OK.
 */
using System.Windows.Forms;
using SensorViewerGUI;

namespace UsbSensorViewerGUI.Source.ProductForms
{
    public class MonsunAlertConfig : Form
    {
        private MonsunAlertLimit[] _AlertLimits;
        private Button _BtnOK;
        private Button _BtnCancel;

        public MonsunAlertConfig()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns the array field itself, so whatever the caller sets on its two panels is what
        /// the dialog shows, and after OK the same panels hold the user's input.
        /// </summary>
        public MonsunAlertLimit[] AlertLimits
        {
            get { return _AlertLimits; }
        }

        /// <summary>
        /// OK and Cancel close the dialog only through their DialogResult values, with no click
        /// handlers; Enter and Escape press them as AcceptButton and CancelButton.
        /// </summary>
        private void InitializeComponent()
        {
            this._AlertLimits = new MonsunAlertLimit[] { new MonsunAlertLimit(), new MonsunAlertLimit() };
            this._BtnOK = new System.Windows.Forms.Button();
            this._BtnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // _AlertLimits
            // 
            this._AlertLimits[0].Location = new System.Drawing.Point(12, 12);
            this._AlertLimits[0].Name = "_AlertLimits0";
            this._AlertLimits[0].TabIndex = 0;
            this._AlertLimits[1].Location = new System.Drawing.Point(12, 117);
            this._AlertLimits[1].Name = "_AlertLimits1";
            this._AlertLimits[1].TabIndex = 1;
            // 
            // _BtnOK
            // 
            this._BtnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._BtnOK.Location = new System.Drawing.Point(261, 222);
            this._BtnOK.Name = "_BtnOK";
            this._BtnOK.Size = new System.Drawing.Size(75, 23);
            this._BtnOK.TabIndex = 2;
            this._BtnOK.Text = "OK";
            this._BtnOK.UseVisualStyleBackColor = true;
            // 
            // _BtnCancel
            // 
            this._BtnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._BtnCancel.Location = new System.Drawing.Point(180, 222);
            this._BtnCancel.Name = "_BtnCancel";
            this._BtnCancel.Size = new System.Drawing.Size(75, 23);
            this._BtnCancel.TabIndex = 3;
            this._BtnCancel.Text = "Cancel";
            this._BtnCancel.UseVisualStyleBackColor = true;
            // 
            // MonsunAlertConfig
            // 
            this.AcceptButton = this._BtnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this._BtnCancel;
            this.ClientSize = new System.Drawing.Size(348, 257);
            this.Controls.Add(this._AlertLimits[0]);
            this.Controls.Add(this._AlertLimits[1]);
            this.Controls.Add(this._BtnOK);
            this.Controls.Add(this._BtnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MonsunAlertConfig";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Alert Limits";
            this.ResumeLayout(false);

        }
    }
}
