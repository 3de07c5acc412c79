/*
 * Shows the connected sensor's product type, serial number, communication hardware and I2C address
 * in read-only labels; it has no heater, alert or timer controls. Initialize fills the labels from
 * the shared SensorViewerControl.AppLayerManager once the system is loaded, and each update helper
 * catches and reports its own errors. Deinitialize detaches the Idle handler that Initialize
 * attached.
 */
using System;
using System.Windows.Forms;
using SensorViewer;

namespace SensorViewerGUI
{
    /// <summary>
    /// Represents a general product control for Elara based sensors.
    /// </summary>
    public partial class ElaraProductControl : ProductControl
    {
        #region Constructors

        /// <summary>
        /// Default Constructor.
        /// </summary>
        public ElaraProductControl()
            : base()
        {
            // Creates the eight labels, with each value label starting as "-", and wires both
            // Resize and Move to one handler.
            InitializeComponent();
        }

        #endregion

        #region ProductControl implementation

        /// <summary>
        /// Initialize the control.
        /// </summary>
        public override void Initialize()
        {
            // Check if the system is built up
            if ((SensorViewerControl.AppLayerManager == null) ||
                (SensorViewerControl.AppLayerManager.SystemLoaded == false))
            {
                // With no manager or an unloaded system, the labels keep "-" and the Idle handler
                // is never attached.
                return; // Do nothing
            }

            // The helpers catch their own exceptions, so one failed read does not prevent the
            // later ones from running.
            try
            {
                // Attach idle event handler
                Application.Idle += new EventHandler(Application_Idle);

                // Update the product information values
                this.UpdateProductSerial();
                this.UpdateProductType();
                this.UpdateComHardwareType();
                this.UpdateI2CAddress();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Deinitialize the control.
        /// </summary>
        public override void Deinitialize()
        {
            // Detach idle event handler
            Application.Idle -= new EventHandler(Application_Idle);
            // A new delegate with the same target and method removes the one added in Initialize.
            // DoEvents then processes the messages already queued.
            Application.DoEvents();
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Resizes the control.
        /// </summary>
        private void ResizeControl()
        {
            // Update all child controls sizes and locations
            // on parent control resize and move event
            this.SuspendLayout();

            // Update the layout
            this.ResumeLayout(true);
        }


        private void UpdateProductSerial()
        {
            ShowProductSerial(_LblSerialVal);
        }

        /// <summary>
        /// Updates the _LblSensorVal control.
        /// </summary>
        private void UpdateProductType()
        {
            // Update product type
            try
            {
                // On failure the label keeps its previous text, whereas the interface and address
                // helpers reset theirs to "-".
                _LblSensorVal.Text = EnumHelper.GetDescription(
                    SensorViewerControl.AppLayerManager.ProductType);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Updates the _LblInterfaceVal control.
        /// </summary>
        private void UpdateComHardwareType()
        {
            // Update COM hardware type
            try
            {
                _LblInterfaceVal.Text = EnumHelper.GetDescription(
                    SensorViewerControl.AppLayerManager.ComHwType);
            }
            catch (Exception ex)
            {
                // Resetting to "-" keeps a stale interface name from staying visible after a
                // failed lookup.
                _LblInterfaceVal.Text = "-";
                MessageBox.Show(ex.Message, "Error",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Fills the I2C configuration information.
        /// </summary>
        private void UpdateI2CAddress()
        {
            // Update I2C address
            try
            {
                
                // The exact runtime type is compared, so a subclass of ComProtocolConfigI2c fails
                // the check. A null configuration throws NullReferenceException. Both cases end in
                // the catch below, which shows "-" and a message box.
                if(SensorViewerControl.AppLayerManager.ComProtocolConfig.GetType() != typeof(ComProtocolConfigI2c))
                {
                    throw new Exception("ElaraProductControl.UpdateI2CAddress: I2C COM protocol configuration expected.");
                }

                // The address uses its default ToString, with no hex formatting.
                _LblI2CAdrVal.Text = ((ComProtocolConfigI2c)SensorViewerControl.AppLayerManager.ComProtocolConfig).I2cAddress.ToString();
            }
            catch (Exception ex)
            {
                _LblI2CAdrVal.Text = "-";
                MessageBox.Show(ex.Message, "Error",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        #endregion

        #region Event handlers

        /// <summary>
        /// Handles the Resize and Move event of the control.
        /// </summary>
        /// <param name="sender">Object that triggers the event.</param>
        /// <param name="e">Extended event arguments.</param>
        private void ElaraProductControl_Resize(object sender, EventArgs e)
        {
            // Update all child controls sizes and locations.
            ResizeControl();
        }

        /// <summary>
        /// Handles the Application.Idle event of the control.
        /// </summary>
        /// <param name="sender">Object that triggers the event.</param>
        /// <param name="e">Extended event arguments.</param>
        private void Application_Idle(object sender, EventArgs e)
        {
            // Idle fires each time the message queue empties, possibly before the manager exists,
            // so this null check guards the access below.
            if (SensorViewerControl.AppLayerManager == null)
            {
                return;
            }

            if (SensorViewerControl.AppLayerManager.SensorProduct != null)
            {
            }
        }

        #endregion
    }
}
