/*
 * Modal OK/Cancel dialog around one Sts3xAlertLimit panel. The caller initializes and fills
 * AlertLimits before ShowDialog and reads it back after OK.
 */
using System.Windows.Forms;
using SensorViewerGUI;

namespace UsbSensorViewerGUI.Source.ProductForms
{
    public class Sts3xAlertConfig : Form
    {
        private Sts3xAlertLimit _AlertLimits;
        private Button _BtnOK;
        private Button _BtnCancel;

        public Sts3xAlertConfig()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns the panel field itself, so values the caller sets on it are shown, and after OK
        /// it holds the user's input.
        /// </summary>
        public Sts3xAlertLimit AlertLimits
        {
            get { return _AlertLimits; }
        }

        /// <summary>
        /// OK and Cancel close the dialog only through their DialogResult values; Enter and Escape
        /// press them as AcceptButton and CancelButton.
        /// </summary>
        private void InitializeComponent()
        {
            this._AlertLimits = new Sts3xAlertLimit();
            this._BtnOK = new System.Windows.Forms.Button();
            this._BtnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // _AlertLimits
            // 
            this._AlertLimits.Location = new System.Drawing.Point(12, 12);
            this._AlertLimits.Name = "_AlertLimits";
            this._AlertLimits.TabIndex = 0;
            // 
            // _BtnOK
            // 
            this._BtnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._BtnOK.Location = new System.Drawing.Point(261, 117);
            this._BtnOK.Name = "_BtnOK";
            this._BtnOK.Size = new System.Drawing.Size(75, 23);
            this._BtnOK.TabIndex = 1;
            this._BtnOK.Text = "OK";
            this._BtnOK.UseVisualStyleBackColor = true;
            // 
            // _BtnCancel
            // 
            this._BtnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._BtnCancel.Location = new System.Drawing.Point(180, 117);
            this._BtnCancel.Name = "_BtnCancel";
            this._BtnCancel.Size = new System.Drawing.Size(75, 23);
            this._BtnCancel.TabIndex = 2;
            this._BtnCancel.Text = "Cancel";
            this._BtnCancel.UseVisualStyleBackColor = true;
            // 
            // Sts3xAlertConfig
            // 
            this.AcceptButton = this._BtnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this._BtnCancel;
            this.ClientSize = new System.Drawing.Size(348, 152);
            this.Controls.Add(this._AlertLimits);
            this.Controls.Add(this._BtnOK);
            this.Controls.Add(this._BtnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Sts3xAlertConfig";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Alert Limits";
            this.ResumeLayout(false);

        }
    }
}
