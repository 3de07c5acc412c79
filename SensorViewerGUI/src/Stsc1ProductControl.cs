/*
 * Fills a read-only group of labels with the connected sensor's product type, interface, serial
 * number and I2C address once the application layer reports that the system is loaded. Initialize
 * hooks Application.Idle and then runs the label updates in a fixed order; Deinitialize unhooks
 * Idle, so the two are meant to be called in pairs. Every update reads
 * SensorViewerControl.AppLayerManager, which holds the product state shared with the rest of the
 * viewer. UpdateProductType, UpdateComHardwareType and UpdateI2CAddress catch their own errors and
 * report them in a message box, so one failing value does not stop the others.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using SensorViewer;

namespace SensorViewerGUI
{
    public partial class Stsc1ProductControl : ProductControl
    {
        #region Privates
        private GroupBox _GroupBox;
        private Label _LblSensor;
        private Label _LblSensorVal;
        private Label _LblInterface;
        private Label _LblInterfaceVal;
        private Label _LblSerialVal;
        private Label _LblSerial;
        private Label _LblI2CAdrVal;
        private Label _LblI2CAdr;

        // Designer component container
        private System.ComponentModel.IContainer components = null;
        #endregion

        #region Constructors

        public Stsc1ProductControl()
            : base()
        {
            InitializeComponent();
        }
        #endregion

        #region Initialization/Deinitialization

        /// <summary>
        /// Overrides method designed to initialize the controls when a product is detected
        /// </summary>
        public override void Initialize()
        {
            // Both guards return without hooking Idle or touching the labels, so the labels keep
            // their current text, which is "-" on first use.
            if (SensorViewerControl.AppLayerManager == null) return;
            if (SensorViewerControl.AppLayerManager.SystemLoaded == false) return;

            try
            {
                // The handler is subscribed before the updates run, so an exception in any of them
                // still leaves it attached for Deinitialize to remove. Each call to Initialize
                // adds one more subscription, and each Deinitialize removes one.
                Application.Idle += new EventHandler(this.Application_Idle);

                // UpdateProductSerial runs first. Any exception it lets escape skips the three
                // updates below and lands in the catch.
                UpdateProductSerial();
                UpdateProductType();
                UpdateComHardwareType();
                UpdateI2CAddress();
            }
            catch (Exception Exc)
            {
                MessageBox.Show(Exc.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
        }

        /// <summary>
        /// De-initialize the control, removing any required references and event handlers.
        /// </summary>
        public override void Deinitialize()
        {
            // A new delegate instance can remove the earlier subscription because delegates
            // compare equal by target and method. DoEvents then processes the messages already
            // waiting in the queue.
            Application.Idle -= new EventHandler(this.Application_Idle);
            Application.DoEvents();
        }


        /// <summary>
        /// Re-lays out the control
        /// </summary>
        private void ResizeControl()
        {

            // Layout is suspended and resumed with nothing changed in between. ResumeLayout(true)
            // forces any pending layout pass on the docked group box.
            this.SuspendLayout();
            
            this.ResumeLayout(true);
        }
        #endregion

        #region Private Methods

        private void UpdateProductSerial()
        {
            ShowProductSerial(_LblSerialVal);
        }

        private void UpdateProductType()
        {
            try
            {
                // EnumHelper.GetDescription turns the ProductType value into display text. On
                // failure this label is reset to "-", like the interface and address
                // labels.
                _LblSensorVal.Text = SensorViewer.EnumHelper.GetDescription(SensorViewerControl.AppLayerManager.ProductType);
            }
            catch (Exception Exc)
            {
                _LblSensorVal.Text = "-";
                MessageBox.Show(Exc.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
        }
        private void UpdateComHardwareType()
        {
            try
            {
                _LblInterfaceVal.Text = SensorViewer.EnumHelper.GetDescription(SensorViewerControl.AppLayerManager.ComHwType);
            }
            catch (Exception Exc)
            {
                _LblInterfaceVal.Text = "-";
                MessageBox.Show(Exc.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
        }
        private void UpdateI2CAddress()
        {
            try
            {
                // The test compares the exact runtime type, so a class derived from
                // ComProtocolConfigI2c is rejected as well. A null config makes GetType throw
                // NullReferenceException, which ends in the same catch.
                if (SensorViewerControl.AppLayerManager.ComProtocolConfig.GetType() != typeof(SensorViewer.ComProtocolConfigI2c))
                {
                    throw new Exception("Stsc1ProductControl.UpdateI2CAddress: I2C COM protocol configuration expected.");
                }

                // This cast cannot fail, because the type check above has already passed.
                _LblI2CAdrVal.Text = (
                    (SensorViewer.ComProtocolConfigI2c)SensorViewerControl.AppLayerManager.ComProtocolConfig
                    ).I2cAddress.ToString();
            }
            catch (Exception Exc)
            {
                _LblI2CAdrVal.Text = "-";
                MessageBox.Show(Exc.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Responds to Move and Resize events of the control
        /// </summary>
        private void Stsc1ProductControl_Resize(Object sender, EventArgs e)
        {
            // This handler is wired to both Move and Resize in InitializeComponent, so moving the
            // control also triggers a layout pass.
            ResizeControl();
        }

        /// <summary>
        /// Handle the application idle event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Application_Idle(object sender, EventArgs e)
        {
            // Returns early while there is no manager or no sensor product. Nothing else runs
            // after these guards.
            if (SensorViewerControl.AppLayerManager == null) return;
            if (SensorViewerControl.AppLayerManager.SensorProduct == null) return;

        }
        #endregion

        #region Cleanup

        /// <summary>
        /// Clean up any resources being used
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false</param>
        protected override void Dispose(bool disposing)
        {
            // InitializeComponent never assigns components, so it stays null and the child labels
            // are released through base.Dispose.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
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
            this._GroupBox.Size = new System.Drawing.Size(425, 90);
            this._GroupBox.TabIndex = 0;
            this._GroupBox.TabStop = false;
            this._GroupBox.Text = "Product Settings";
            // 
            // _LblI2CAdrVal
            // 
            this._LblI2CAdrVal.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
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
            this._LblInterfaceVal.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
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
            // Stsc1ProductControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._GroupBox);
            this.Name = "Stsc1ProductControl";
            this.Size = new System.Drawing.Size(425, 90);
            this.Move += new System.EventHandler(this.Stsc1ProductControl_Resize);
            this.Resize += new System.EventHandler(this.Stsc1ProductControl_Resize);
            this._GroupBox.ResumeLayout(false);
            this._GroupBox.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion


    }
}
