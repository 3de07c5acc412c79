/*
 * Base control for the viewer's panels, giving them shared success and error colours, a
 * status-line writer, tooltips and virtual Initialize and Deinitialize hooks. The manager, status
 * label and output switch are static, so one assignment serves every panel and the last one wins.
 * Derived panels read the manager in Initialize, so it must be set by then.
 */
using System.Drawing;
using System.Windows.Forms;
using SensorViewer;


namespace SensorViewerGUI
{
    public class SensorViewerControl : UserControl
    {
        protected Color _ColorOk = Color.LightGreen;
        protected Color _ColorError = Color.Tomato;
        /// <summary>
        /// Null until assigned; status writes are skipped while it is null.
        /// </summary>
        private static ToolStripStatusLabel _ToolStripStatusLabel = null;
        private static bool _EnableToolStripStatusMsgOutput = true;

        /// <summary>
        /// One ToolTip per control instance, shared by every control passed to SetToolTipToControl.
        /// </summary>
        private ToolTip _ToolTip = new ToolTip();
        
        private static AppLayerManager _AppLayerManager;
        private System.ComponentModel.IContainer components = null;

        

        #region Constructor

        public SensorViewerControl()
        {
            InitializeComponent();
        }

        #endregion

        public virtual void Initialize()
        {

        }

        public virtual void Deinitialize()
        {

        }

        

        public static AppLayerManager AppLayerManager
        {
            set { _AppLayerManager = value; }
            get { return _AppLayerManager; }
        }

        public static ToolStripStatusLabel ToolStripStatusLabel
        {
            set { _ToolStripStatusLabel = value; }
            get { return _ToolStripStatusLabel; }
        }

        public static bool EnableToolStripStatusMsgOutput
        {
            set { _EnableToolStripStatusMsgOutput = value; }
            get { return _EnableToolStripStatusMsgOutput; }
        }

        /// <summary>
        /// Does nothing while output is disabled or no label is set; errors show in red, everything
        /// else in black.
        /// </summary>
        protected void WriteToolStripStatusLable(string aStatus, bool aIsError)
        {
            if (_EnableToolStripStatusMsgOutput && _ToolStripStatusLabel != null)
            {
                _ToolStripStatusLabel.Text = aStatus;

                if (aIsError)
                    _ToolStripStatusLabel.ForeColor = System.Drawing.Color.Red;
                else
                    _ToolStripStatusLabel.ForeColor = System.Drawing.Color.Black;
            }
        }

        /// <summary>
        /// Delays are in milliseconds: the tip appears after half a second, stays five seconds and
        /// reappears after 0.2 seconds between controls. ShowAlways shows it even when the form is
        /// inactive.
        /// </summary>
        protected void SetToolTipToControl(Control aControl, string aToolTipString)
        {
            _ToolTip.AutoPopDelay = 5000;
            _ToolTip.InitialDelay = 500;
            _ToolTip.ReshowDelay = 200;
            _ToolTip.ShowAlways = true;
            _ToolTip.SetToolTip(aControl, aToolTipString);
        }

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
            this.SuspendLayout();
            // 
            // SensorViewerControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Name = "SensorViewerControl";
            this.Size = new System.Drawing.Size(590, 124);
            this.ResumeLayout(false);

        }
    }
}
