/*
 * Lets the user pick a sensor product and a communication hardware type, then on OK checks that
 * the hardware answers before the dialog closes with DialogResult.OK. Changing the hardware combo
 * reloads the product list from the AppLayerManager, keeps the previous product by its displayed
 * text, and adds or removes an SHDLC connection panel beside the combos, resizing the form to fit.
 * The product combo's Format handler shows different text while its drop-down is open or closed,
 * so DropDown and DropDownClosed set flags and force a reformat. After an SHDLC scan the caller
 * reads the resulting settings from the ComHwConfigShdlc and ComProtocolConfigShdlc properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace SensorViewerGUI
{
    public partial class AppLoadForm : Form
    {
        /// <summary>
        /// Supplies both the hardware list and the per-hardware sensor product list; set only in
        /// the public constructor.
        /// </summary>
        private SensorViewer.AppLayerManager _AppLayerManager;
        /// <summary>
        /// Holds a ShdlcConnectionControl while SHDLC hardware is selected and is null otherwise;
        /// the OK and drop-down-closed handlers cast it to that type.
        /// </summary>
        private UserControl _ComHwConfigControl;
        /// <summary>
        /// True between DropDown and DropDownClosed; Format indents product entries while it is
        /// set.
        /// </summary>
        private bool _IsSensorProductDropDownOpen;
        /// <summary>
        /// Assigned only in the SHDLC branch of the OK handler, after every scan whether a device
        /// was found or not; stays null on the USB stick path.
        /// </summary>
        private SensorViewer.ComHwConfigShdlc _ComHwConfigShdlc = null;
        private SensorViewer.ComProtocolConfigShdlc _ComProtocolConfigShdlc = null;
        /// <summary>
        /// False until the product drop-down has been closed once; until then the closed combo
        /// shows "Select Sensor" instead of a product name.
        /// </summary>
        private bool _IsSensorSelected = false;

        /// <summary>
        /// Private, so the form can only be created with an AppLayerManager.
        /// </summary>
        private AppLoadForm()
        {
        }

        public AppLoadForm(SensorViewer.AppLayerManager aAppLayerManager)
        {
            // Must run first, because it creates the combo boxes used below.
            InitializeComponent();

            _AppLayerManager = aAppLayerManager;

            // add available hardware types to ComboBox for hardware selection
            _ComboBoxComHardware.DataSource = _AppLayerManager.GetAvailableComHardware();
            // Assigning DataSource selects an item and raises SelectedIndexChanged, as does this
            // selection if it differs; that handler is the only place that fills the sensor
            // product list.
            _ComboBoxComHardware.SelectedItem = SensorViewer.AppComHwType.IoWarrior;

            //handle change of sensor list items highlight event
            _ComboBoxSensorProducts.MouseWheel += new MouseEventHandler(_ComboBoxSensorProducts_MouseWheel);
        }

        public SensorViewer.AppComHwType ComHardware
        {
            // Returns the enum value bound to the selected hardware item; read by the caller after
            // the dialog returns.
            get { return (SensorViewer.AppComHwType)_ComboBoxComHardware.SelectedItem; }
        }

        public SensorViewer.AppProductType SensorProduct
        {
            // The product list also holds group-name strings, but OK is accepted only when the
            // selected item is an AppProductType.
            get { return (SensorViewer.AppProductType)_ComboBoxSensorProducts.SelectedItem; }
        }

        public SensorViewer.ComHwConfigShdlc ComHwConfigShdlc
        {
            get { return _ComHwConfigShdlc; }
        }

        public SensorViewer.ComProtocolConfigShdlc ComProtocolConfigShdlc
        {
            get { return _ComProtocolConfigShdlc; }
        }

        /// <summary>
        /// Appends the reported state to the title and pumps pending messages so the title repaints
        /// while the scan keeps the click handler busy.
        /// </summary>
        private void ScanProgressEventHandler(object sender, string state)
        {
            this.Text = "Product Selection " + state;
            Application.DoEvents();
        }

        /// <summary>
        /// The form stays open whenever SelectionSuccess ends false; setting DialogResult to OK is
        /// what the caller reads, and Close at the end runs only when no branch cleared the flag.
        /// </summary>
        private void _BtnOK_Click(object sender, EventArgs e)
        {
            bool SelectionSuccess = true;

            // A group-name string selected in the product list fails this type test and leads to
            // the hint message in the else branch.
            if ((_ComboBoxSensorProducts.SelectedItem.GetType() == typeof(SensorViewer.AppProductType)) && (_ComboBoxComHardware.SelectedItem.GetType() == typeof(SensorViewer.AppComHwType)))
            {
                switch ((SensorViewer.AppComHwType)_ComboBoxComHardware.SelectedItem)
                {
                    case SensorViewer.AppComHwType.IoWarrior:
                    {
                        SensorViewer.ComHwConfigIoWarrior comHwConfig = new SensorViewer.ComHwConfigIoWarrior(SensorViewer.ComHwConfigIoWarrior.IoWarriorInterfaceType.I2C); // default connection configuration for IO-Warriors are valid
                        SensorViewer.ComHwIoWarrior comHw = new SensorViewer.ComHwIoWarrior(comHwConfig);

                        try
                        {
                            ((SensorViewer.IComHw)comHw).OpenConnection();
                            // Reached only if OpenConnection did not throw; the connection only
                            // tests reachability and is closed in finally either way.
                            DialogResult = DialogResult.OK;
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message, "USB Sensor Stick not found", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            SelectionSuccess = false; // to show form continued
                        }
                        finally
                        {
                            ((SensorViewer.IComHw)comHw).CloseConnection();
                            comHw = null;
                        }
                        break;
                    }
                    case SensorViewer.AppComHwType.SensorCable:
                    {
                        // SelectedIndexChanged creates this control whenever SHDLC is chosen, so
                        // the cast relies on that handler having run.
                        ShdlcConnectionControl lShdlcConnectionControl = ((ShdlcConnectionControl)_ComHwConfigControl);

                        Enabled = false; // disable this form while scan for SHDLC device
                        // Subscribed only for the scan so progress goes to the title; the matching
                        // removal below works with a new delegate instance because delegates
                        // compare by target and method.
                        lShdlcConnectionControl.ScanProgressEvent += new ShdlcConnectionControl.DeviceScanProgressEventHandler(ScanProgressEventHandler);

                        bool DeviceFound = lShdlcConnectionControl.ScanForShdlcDevice();

                        lShdlcConnectionControl.ScanProgressEvent -= new ShdlcConnectionControl.DeviceScanProgressEventHandler(ScanProgressEventHandler);

                        // Copied even when no device was found, so the properties always reflect
                        // the last scan.
                        _ComProtocolConfigShdlc = lShdlcConnectionControl.ComProtocolConfig;
                        _ComHwConfigShdlc = lShdlcConnectionControl.ComHwConfig;

                        if (!DeviceFound)
                            SelectionSuccess = false;
                        else
                            DialogResult = DialogResult.OK; // to go back to caller
                        // Re-enabled in both outcomes so the user can retry or cancel.
                        Enabled = true;
                        break;
                    }
                    default:
                        throw new Exception("AppLoadForm._BtnOK_Click: Unknown COM hardware type.");
                };
            }
            else
            {
                MessageBox.Show("Please select a sensor from the drop-down menu.", "No sensor selected", MessageBoxButtons.OK, MessageBoxIcon.Information);
                SelectionSuccess = false; // to show form continued
            }

            // Example: a failed USB stick open shows its message, sets SelectionSuccess to false,
            // and the form stays open for another try.
            if (SelectionSuccess) Close();
        }

        private void _BtnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void _ComboBoxSensorProducts_Format(object sender, ListControlConvertEventArgs e)
        {
            try
            {
                // Group headers are strings padded with dashes; products are indented by four
                // spaces while the list is open, so headers stand out.
                if (e.ListItem.GetType() == typeof(string))
                {
                    e.Value = (string)e.ListItem + " -----------------------------------------------------------";
                }
                else if (e.ListItem.GetType() == typeof(SensorViewer.AppProductType))
                {
                    if (_IsSensorProductDropDownOpen)
                        e.Value = "    " + SensorViewer.EnumHelper.GetDescription((SensorViewer.AppProductType)e.ListItem);
                    else
                    {
                        // Once a choice has been made the closed combo shows the plain
                        // description; before that it shows a prompt.
                        if (_IsSensorSelected)
                            e.Value = SensorViewer.EnumHelper.GetDescription((SensorViewer.AppProductType)e.ListItem);
                        else
                            e.Value = "Select Sensor";
                    }
                }
                else
                    throw new Exception("AppLoadForm._ComboBoxSensorProducts_Format: combobox items are not of type AppProductType.");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void _ComboBoxSensorProducts_MouseWheel(object sender, MouseEventArgs e)
        {
            // avoid accidental changes of selected Sensor by mouse-scroll
            ((HandledMouseEventArgs)e).Handled = true;
        }

        private void _ComboBoxSensorProducts_DropDown(object sender, EventArgs e)
        {
            // Set before the reformat so Format produces indented text for every entry.
            _IsSensorProductDropDownOpen = true;

            int SelectedIndex = _ComboBoxSensorProducts.SelectedIndex;
            // hack to update all content
            _ComboBoxSensorProducts.FormattingEnabled = false;
            // Turning FormattingEnabled off and on makes the combo re-run Format for all items;
            // the index is saved and restored around it so the selection is kept.
            _ComboBoxSensorProducts.FormattingEnabled = true;
            _ComboBoxSensorProducts.SelectedIndex = SelectedIndex;
        }

        private void _ComboBoxSensorProducts_DropDownClosed(object sender, EventArgs e)
        {
            _IsSensorProductDropDownOpen = false;
            // Any close of the drop-down, even without a new pick, counts as a selection from now
            // on.
            _IsSensorSelected = true;

            int SelectedIndex = _ComboBoxSensorProducts.SelectedIndex;
            _ComboBoxSensorProducts.FormattingEnabled = false;
            _ComboBoxSensorProducts.FormattingEnabled = true;
            _ComboBoxSensorProducts.SelectedIndex = SelectedIndex;

            // ensure to jump over list group names
            if (_ComboBoxSensorProducts.SelectedItem.GetType() != typeof(SensorViewer.AppProductType))
                _ComboBoxSensorProducts.SelectedIndex = _ComboBoxSensorProducts.SelectedIndex + 1;

            // Only the SHDLC panel has a baud rate; for the one product tested below it is set to
            // 9600, otherwise the current value is left unchanged.
            if (_ComHwConfigControl != null)
            {
                if (_ComHwConfigControl.GetType() == typeof(ShdlcConnectionControl))
                {
                    // use 9600 baud only for SDP610 now. Other SHDLC sensors will work, too, but with slower communication.
                    if ((SensorViewer.AppProductType)_ComboBoxSensorProducts.SelectedItem == SensorViewer.AppProductType.Sdp600Series)
                        ((ShdlcConnectionControl)_ComHwConfigControl).PreferedBaudrate = 9600;
                }
            }
        }

        private void _ComboBoxComHardware_Format(object sender, ListControlConvertEventArgs e)
        {
            try
            {
                if (e.ListItem.GetType() == typeof(SensorViewer.AppComHwType))
                {
                    // Shows the enum description instead of the enum name.
                    e.Value = SensorViewer.EnumHelper.GetDescription((SensorViewer.AppComHwType)e.ListItem);
                }
                else
                    throw new Exception("AppLoadForm._ComboBoxComHardware_Format: combobox items are not of type AppComHwType.");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Also runs for the initial selection made in the constructor.
        /// </summary>
        private void _ComboBoxComHardware_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                string SelectedSensorProductText;
                // Format adds four spaces while the drop-down is open, so the same prefix is added
                // here for FindStringExact to match the displayed text.
                if (_IsSensorProductDropDownOpen)
                {
                    SelectedSensorProductText = "    " + _ComboBoxSensorProducts.Text;
                } else
                {
                    SelectedSensorProductText = _ComboBoxSensorProducts.Text;
                }

                // update list
                _ComboBoxSensorProducts.DataSource = _AppLayerManager.GetAvailableSensorProducts((SensorViewer.AppComHwType)_ComboBoxComHardware.SelectedItem);

                // remember selected item
                int SelectedSensorProductIndex = _ComboBoxSensorProducts.FindStringExact(SelectedSensorProductText);
                // A result of -1 means the product is not offered for this hardware; the selection
                // then stays where the new DataSource put it, and the next step moves it past a
                // group name.
                if (SelectedSensorProductIndex >= 0) _ComboBoxSensorProducts.SelectedIndex = SelectedSensorProductIndex;

                // ensure to jump over list group names
                if (_ComboBoxSensorProducts.SelectedItem.GetType() != typeof(SensorViewer.AppProductType))
                    _ComboBoxSensorProducts.SelectedIndex = _ComboBoxSensorProducts.SelectedIndex + 1;

                // update connection configuration control
                switch ((SensorViewer.AppComHwType)_ComboBoxComHardware.SelectedItem)
                {
                    case SensorViewer.AppComHwType.IoWarrior:
                    {
                        if (_ComHwConfigControl != null)
                        {
                            Controls.Remove(_ComHwConfigControl);
                            _ComHwConfigControl.Dispose();
                            _ComHwConfigControl = null;
                            // Shrinks the form to 110% of the hardware combo's width, for example
                            // 209 px becomes (int)229.9 = 229.
                            this.Size = new System.Drawing.Size((int)(_ComboBoxComHardware.Width * 1.10), this.Size.Height);
                        }
                        break;
                    }
                    case SensorViewer.AppComHwType.SensorCable:
                    {
                        if (_ComHwConfigControl == null)
                        {
                            // Created once and kept while SHDLC stays selected; it receives the
                            // product selected at this moment.
                            _ComHwConfigControl = new ShdlcConnectionControl(SensorViewer.AppComHwType.SensorCable, (SensorViewer.AppProductType)_ComboBoxSensorProducts.SelectedItem);

                            // default setting: use 115200 to ensure Riolink supports it
                            ((ShdlcConnectionControl)_ComHwConfigControl).PreferedBaudrate = 115200;
                            // Placed to the right of the combos at 110% of the combo width, x =
                            // 229 for a 209 px combo, and the form is widened to 110% of combo
                            // plus panel width.
                            _ComHwConfigControl.Location = new System.Drawing.Point((int)(_ComboBoxComHardware.Width * 1.10), 6);
                            this.Size = new System.Drawing.Size((int)((_ComboBoxComHardware.Width + _ComHwConfigControl.Width) * 1.10), this.Size.Height);

                            Controls.Add(_ComHwConfigControl);
                        }
                        break;
                    }
                    default:
                        throw new Exception("AppLoadForm._ComboBoxComHardware_SelectedIndexChanged: unknown communication hardware type.");
                }
            }
            catch (Exception ex)
            {
                // Errors, including an unknown hardware type, are shown in a message box rather
                // than leaving the event handler.
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
