namespace SensorViewerGUI
{
    partial class MainForm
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
            this._MenuStrip = new System.Windows.Forms.MenuStrip();
            this._MenuItemSystem = new System.Windows.Forms.ToolStripMenuItem();
            this._MenuItemConnect = new System.Windows.Forms.ToolStripMenuItem();
            this._MenuItemDisconnect = new System.Windows.Forms.ToolStripMenuItem();
            this._MenuItemExit = new System.Windows.Forms.ToolStripMenuItem();
            this._MenuItemLogging = new System.Windows.Forms.ToolStripMenuItem();
            this._MenuItemStartLogging = new System.Windows.Forms.ToolStripMenuItem();
            this._MenuItemStopLogging = new System.Windows.Forms.ToolStripMenuItem();
            this._DataVisualizationControl = new SensorViewerGUI.DataVisualizationControl();
            this._StatusStrip = new System.Windows.Forms.StatusStrip();
            this._ToolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this._PanelHost = new System.Windows.Forms.FlowLayoutPanel();
            this._MenuStrip.SuspendLayout();
            this._StatusStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // _MenuStrip
            // 
            this._MenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._MenuItemSystem,
            this._MenuItemLogging});
            this._MenuStrip.Location = new System.Drawing.Point(0, 0);
            this._MenuStrip.Name = "_MenuStrip";
            this._MenuStrip.Size = new System.Drawing.Size(984, 24);
            this._MenuStrip.TabIndex = 0;
            // 
            // _MenuItemSystem
            // 
            this._MenuItemSystem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._MenuItemConnect,
            this._MenuItemDisconnect,
            this._MenuItemExit});
            this._MenuItemSystem.Name = "_MenuItemSystem";
            this._MenuItemSystem.Text = "&System";
            // 
            // _MenuItemConnect
            // 
            this._MenuItemConnect.Name = "_MenuItemConnect";
            this._MenuItemConnect.Text = "&Connect...";
            this._MenuItemConnect.Click += new System.EventHandler(this._MenuItemConnect_Click);
            // 
            // _MenuItemDisconnect
            // 
            this._MenuItemDisconnect.Name = "_MenuItemDisconnect";
            this._MenuItemDisconnect.Text = "&Disconnect";
            this._MenuItemDisconnect.Click += new System.EventHandler(this._MenuItemDisconnect_Click);
            // 
            // _MenuItemExit
            // 
            this._MenuItemExit.Name = "_MenuItemExit";
            this._MenuItemExit.Text = "E&xit";
            this._MenuItemExit.Click += new System.EventHandler(this._MenuItemExit_Click);
            // 
            // _MenuItemLogging
            // 
            this._MenuItemLogging.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._MenuItemStartLogging,
            this._MenuItemStopLogging});
            this._MenuItemLogging.Name = "_MenuItemLogging";
            this._MenuItemLogging.Text = "&Logging";
            // 
            // _MenuItemStartLogging
            // 
            this._MenuItemStartLogging.Name = "_MenuItemStartLogging";
            this._MenuItemStartLogging.Text = "&Start Logging...";
            this._MenuItemStartLogging.Click += new System.EventHandler(this._MenuItemStartLogging_Click);
            // 
            // _MenuItemStopLogging
            // 
            this._MenuItemStopLogging.Name = "_MenuItemStopLogging";
            this._MenuItemStopLogging.Text = "S&top Logging";
            this._MenuItemStopLogging.Click += new System.EventHandler(this._MenuItemStopLogging_Click);
            // 
            // _StatusStrip
            // 
            this._StatusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._ToolStripStatusLabel});
            this._StatusStrip.Location = new System.Drawing.Point(0, 539);
            this._StatusStrip.Name = "_StatusStrip";
            this._StatusStrip.Size = new System.Drawing.Size(984, 22);
            this._StatusStrip.TabIndex = 2;
            // 
            // _ToolStripStatusLabel
            // 
            this._ToolStripStatusLabel.Name = "_ToolStripStatusLabel";
            this._ToolStripStatusLabel.Text = "Not connected";
            // 
            // _PanelHost
            // 
            this._PanelHost.AutoSize = true;
            this._PanelHost.Dock = System.Windows.Forms.DockStyle.Top;
            this._PanelHost.Location = new System.Drawing.Point(0, 24);
            this._PanelHost.Name = "_PanelHost";
            this._PanelHost.Size = new System.Drawing.Size(984, 0);
            this._PanelHost.TabIndex = 1;
            // 
            // _DataVisualizationControl
            // 
            this._DataVisualizationControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this._DataVisualizationControl.Location = new System.Drawing.Point(0, 24);
            this._DataVisualizationControl.Name = "_DataVisualizationControl";
            this._DataVisualizationControl.Size = new System.Drawing.Size(984, 515);
            this._DataVisualizationControl.TabIndex = 3;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(984, 561);
            this.Controls.Add(this._DataVisualizationControl);
            this.Controls.Add(this._PanelHost);
            this.Controls.Add(this._StatusStrip);
            this.Controls.Add(this._MenuStrip);
            this.MainMenuStrip = this._MenuStrip;
            this.Name = "MainForm";
            this.Text = "Sensor Viewer";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this._MenuStrip.ResumeLayout(false);
            this._MenuStrip.PerformLayout();
            this._StatusStrip.ResumeLayout(false);
            this._StatusStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.MenuStrip _MenuStrip;
        private System.Windows.Forms.ToolStripMenuItem _MenuItemSystem;
        private System.Windows.Forms.ToolStripMenuItem _MenuItemConnect;
        private System.Windows.Forms.ToolStripMenuItem _MenuItemDisconnect;
        private System.Windows.Forms.ToolStripMenuItem _MenuItemExit;
        private System.Windows.Forms.ToolStripMenuItem _MenuItemLogging;
        private System.Windows.Forms.ToolStripMenuItem _MenuItemStartLogging;
        private System.Windows.Forms.ToolStripMenuItem _MenuItemStopLogging;
        private SensorViewerGUI.DataVisualizationControl _DataVisualizationControl;
        private System.Windows.Forms.StatusStrip _StatusStrip;
        private System.Windows.Forms.ToolStripStatusLabel _ToolStripStatusLabel;
        private System.Windows.Forms.FlowLayoutPanel _PanelHost;
    }
}
