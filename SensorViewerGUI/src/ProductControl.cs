/*
 * Base of the product panels: they get the status line, tooltips, colours and the shared
 * AppLayerManager from SensorViewerControl, and each fills its own labels in Initialize.
 */
using System;
using System.Windows.Forms;
using SensorViewer;

namespace SensorViewerGUI
{
    public abstract class ProductControl : SensorViewerControl
    {
        protected ProductControl()
            : base()
        {
        }

        public abstract override void Initialize();

        public abstract override void Deinitialize();

        /// <summary>
        /// Shows the product's serial, zero-padded to ten digits, in aLabel; on an error "-" and
        /// the error in the status line.
        /// </summary>
        protected void ShowProductSerial(Label aLabel)
        {
            try
            {
                AppLayerError.Type err;
                ulong serial;
                err = SensorViewerControl.AppLayerManager.SensorProduct.GetProductSerial(out serial);
                if (err == AppLayerError.Type.NoError)
                {
                    aLabel.Text = serial.ToString().PadLeft(10, '0');
                    WriteToolStripStatusLable("OK", false);
                }
                else
                {
                    aLabel.Text = "-";
                    WriteToolStripStatusLable("Error: " + AppLayerError.Translate(err), true);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
