/*
 * Lets the user read and write the registers and the EEPROM words of the loaded Titan product.
 * Each result goes to the shared status label, and the edited text box turns green or red.
 * Initialize must run once the system is loaded: it binds the product, fills the register list and
 * selects the first entry, and that selection reads the first register at once. The hex check
 * boxes convert the address and data text between hex and decimal in place, and an idle handler
 * keeps the panel disabled while the product's measurement thread runs.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SensorViewer;


namespace SensorViewerGUI
{
    public partial class TitanProductControlAdvAdv : ProductControl
    {
        /// <summary>
        /// Set only by Initialize, and only when the loaded product's type is exactly TitanProduct,
        /// not a subclass of it.
        /// </summary>
        private SensorViewer.TitanProduct _TitanProduct;
        /// <summary>
        /// Kept in the same order as the combo box items, so one combo box index selects both the
        /// name shown and the register ID and access rights used.
        /// </summary>
        private List<KeyValuePair<SensorViewer.TitanSensor.TitanRegID, RegInfo>> _TitanRegisters;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// If changed TextBoxes changes their background color on text chages 
        /// </summary>
        private bool _EepromDataTbxBackColorChangeWhenTextChanges = true;
        


        public TitanProductControlAdvAdv()
        {
            InitializeComponent();


        }

        /// <summary>
        /// Returns silently until an AppLayerManager exists and reports the system loaded. Any
        /// failure, including an incompatible product, ends in a message box instead of
        /// propagating.
        /// </summary>
        public override void Initialize()
        {
            if (AppLayerManager == null) return;
            if (AppLayerManager.SystemLoaded == false) return;

            try
            {
                // Subscribed before the product check, so the idle-time enabling runs even if the
                // check below throws; Deinitialize removes it.
                Application.Idle += new EventHandler(Application_Idle);
                //
                // Initialize the register access
                //
                if (AppLayerManager.SensorProduct is SensorViewer.TitanProduct)
                    _TitanProduct = (SensorViewer.TitanProduct)AppLayerManager.SensorProduct;
                else
                    throw new Exception("TitanProductControlAdv.Initialize: The loaded product (" 
                        + AppLayerManager.SensorProduct.GetType().ToString() + ") is not compatible with the TitanProductControlAdv.");

                _TitanRegisters = _TitanProduct.GetAllAccessibleRegisters();

                // Clearing first keeps the combo box items aligned index for index with the new
                // register list.
                _CBoxRegister.Items.Clear();
                
                for (int i = 0; i < _TitanRegisters.Count; i++)
                    _CBoxRegister.Items.Add(_TitanRegisters[i].Value.RegisterName);

                // Setting the index raises SelectedIndexChanged, which reads the first register
                // right away; with no registers the box stays unselected.
                if (_CBoxRegister.Items.Count != 0)
                    _CBoxRegister.SelectedIndex = 0;
                
               

            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        public override void Deinitialize()
        {
            // A new delegate removes the handler because delegates for the same method and
            // instance compare equal. Without this, the static Application.Idle event would keep
            // this panel referenced and keep toggling it.
            Application.Idle -= new EventHandler(Application_Idle);
            Application.DoEvents();
        }

        private void ResizeControl()
        {
            SuspendLayout();

            ResumeLayout(true);
        }

        /// <summary>
        /// Index -1 means no selection, so the content box is cleared and writing is disabled.
        /// Otherwise write access follows the register's rights, the current value is read from the
        /// device and shown in hex, and the box is coloured to match.
        /// </summary>
        private void SelectRegister(int aRegisterIndex)
        {
            try
            {
                if (aRegisterIndex < 0)
                {
                    _TbxRegisterContent.Text = "";
                    _BtnRegWrite.Enabled = false;
                }
                else
                {
                    //
                    // Update the Window
                    //
                    if (_TitanRegisters[aRegisterIndex].Value.AccessRights == RegInfo.AccRight.Read)
                    {
                        _TbxRegisterContent.ReadOnly = true;
                        _BtnRegWrite.Enabled = false;
                    }
                    else
                    {
                        _TbxRegisterContent.ReadOnly = false;
                        _BtnRegWrite.Enabled = true;
                    }

                   
                    AppLayerError.Type err;
                    ushort registerValue;
                    err = _TitanProduct.ReadRegister(_TitanRegisters[aRegisterIndex].Key, out registerValue);
                    if (err == AppLayerError.Type.NoError)
                    {
                        // The cast is only for formatting; any ushort, 0 to 65535, fits in an int.
                        _TbxRegisterContent.Text = ConversionHelper.IntToHexStr((int)registerValue, 4);
                        WriteToolStripStatusLable("OK", false);
                        _TbxRegisterContent.BackColor = _ColorOk;
                    }
                    else
                    {
                        _TbxRegisterContent.Text = "";
                        WriteToolStripStatusLable("Error: " + AppLayerError.Translate(err), true);
                        _TbxRegisterContent.BackColor = _ColorError;
                    }
                 

                }

            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void TitanProductControlAdv_Resize(object sender, EventArgs e)
        {
            ResizeControl();
        }

        private void _CBoxRegister_SelectedIndexChanged(object sender, EventArgs e)
        {
            SelectRegister(_CBoxRegister.SelectedIndex);
        }

        /// <summary>
        /// Parses the box as hex and writes the value to the register selected in the combo box. A
        /// parsed value above 65535 or below zero makes Convert.ToUInt16 throw OverflowException,
        /// which ends in the message box before the device is called.
        /// </summary>
        private void _BtnWrite_Click(object sender, EventArgs e)
        {
            try
            {
                ushort registerValue = Convert.ToUInt16(ConversionHelper.HexStrToInt(_TbxRegisterContent.Text));

                AppLayerError.Type err = _TitanProduct.WriteRegister(_TitanRegisters[_CBoxRegister.SelectedIndex].Key, registerValue);

                if (err == AppLayerError.Type.NoError)
                {
                    WriteToolStripStatusLable("OK", false);
                    _TbxRegisterContent.BackColor = _ColorOk;
                }
                else
                {
                    WriteToolStripStatusLable("Error: " + AppLayerError.Translate(err), true);
                    _TbxRegisterContent.BackColor = _ColorError;
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            
        }

        /// <summary>
        /// Any text change resets the colour, including text set by a read. The read paths
        /// therefore set the colour after the text, or the result colour would be wiped at once.
        /// </summary>
        private void _TbxRegisterContent_TextChanged(object sender, EventArgs e)
        {
            _TbxRegisterContent.BackColor = System.Drawing.Color.White;
        }

        private void _CbxAddressHex_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // While the flag is lowered, rewriting the text in another base does not reset the
                // data box's colour; the finally block restores the flag even when parsing throws.
                _EepromDataTbxBackColorChangeWhenTextChanges = false;

                // The check box has already flipped. Checked means the text was decimal and
                // becomes hex; unchecked means it was hex and becomes decimal.
                if (_CbxAddressHex.Checked)
                {
                    _TbxAddress.Text = ConversionHelper.IntToHexStr(Convert.ToInt32(_TbxAddress.Text), 4);
                }
                else
                {
                    _TbxAddress.Text = ConversionHelper.HexStrToInt(_TbxAddress.Text).ToString();
                }
                Application.DoEvents();
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                _EepromDataTbxBackColorChangeWhenTextChanges = true;
            }
          
        }

        /// <summary>
        /// Same base switch for the data text. A failed parse leaves the old text and shows a
        /// message box, while the check box keeps its new state.
        /// </summary>
        private void _CbxDataHex_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                _EepromDataTbxBackColorChangeWhenTextChanges = false;
                
                if (_CbxDataHex.Checked)
                {
                    _TbxData.Text = ConversionHelper.IntToHexStr(Convert.ToInt32(_TbxData.Text), 4);
                }
                else
                {
                    _TbxData.Text = ConversionHelper.HexStrToInt(_TbxData.Text).ToString();
                }
                Application.DoEvents();
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                _EepromDataTbxBackColorChangeWhenTextChanges = true;
            }
        }

        /// <summary>
        /// Reads the address in the base chosen by the address check box, fetches one 16-bit word
        /// and shows it in the base chosen by the data check box. Text that fails to parse throws
        /// before the device is called.
        /// </summary>
        private void _BtnEepromRead_Click(object sender, EventArgs e)
        {
            try
            {
             

                int address;

                if (_CbxAddressHex.Checked)
                    address = ConversionHelper.HexStrToInt(_TbxAddress.Text);
                else
                    address = Convert.ToInt32(_TbxAddress.Text);


                ushort data;
                AppLayerError.Type err = _TitanProduct.ReadEeprom(address, out data);

                if (err == AppLayerError.Type.NoError)
                {
                    if (_CbxDataHex.Checked)
                        _TbxData.Text = ConversionHelper.IntToHexStr((int)data, 4);
                    else
                        _TbxData.Text = data.ToString();

                    _TbxData.BackColor = _ColorOk;
                    WriteToolStripStatusLable("OK", false);
                }
                else
                { 
                    _TbxData.Text = "";
                    _TbxData.BackColor = _ColorError;
                    WriteToolStripStatusLable("Error: " + AppLayerError.Translate(err), true);
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Writes the data word, in the base chosen by the data check box, to the address in the
        /// base chosen by the address check box. A value outside 0 to 65535 throws before the
        /// device is called.
        /// </summary>
        private void _BtnEepromWrite_Click(object sender, EventArgs e)
        {
            try
            {
                int address = _CbxAddressHex.Checked ? ConversionHelper.HexStrToInt(_TbxAddress.Text) : Convert.ToInt32(_TbxAddress.Text);
                ushort data = Convert.ToUInt16(_CbxDataHex.Checked ? ConversionHelper.HexStrToInt(_TbxData.Text) : Convert.ToInt32(_TbxData.Text));

                AppLayerError.Type err = _TitanProduct.WriteEeprom(address, data);

                _TbxData.BackColor = err == AppLayerError.Type.NoError ? _ColorOk : _ColorError;
                if (err == AppLayerError.Type.NoError)
                    WriteToolStripStatusLable("OK", false);
                else
                    WriteToolStripStatusLable("Error: " + AppLayerError.Translate(err), true);
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Editing the address resets the data box's colour, not the address box's, so a green or
        /// red result clears once its address is edited.
        /// </summary>
        private void _TbxAddress_TextChanged(object sender, EventArgs e)
        {
            if (_EepromDataTbxBackColorChangeWhenTextChanges)
            {
                _TbxData.BackColor = System.Drawing.Color.White;
            }
        }

        private void _TbxData_TextChanged(object sender, EventArgs e)
        {
            if (_EepromDataTbxBackColorChangeWhenTextChanges)
            {
                _TbxData.BackColor = System.Drawing.Color.White;
            }
        }


        /// <summary>
        /// Runs whenever the message queue empties, so the panel follows the measurement thread
        /// without an event from the product; disabling the panel also disables all its child
        /// controls.
        /// </summary>
        private void Application_Idle(object sender, EventArgs e)
        {
            if (AppLayerManager == null) return;
            if (AppLayerManager.SensorProduct == null) return;

            Enabled = !AppLayerManager.SensorProduct.MeasureThreadRunning;
           
        }

       

        /// <summary>
        /// Disposes the designer container only on an explicit dispose, then lets the base class
        /// dispose the control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
