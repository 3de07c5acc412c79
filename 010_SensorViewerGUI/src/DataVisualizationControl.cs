/*
 * Provides a visualization panel derived from SensorViewerControl whose Initialize and
 * Deinitialize overrides do nothing. The designer routes both Resize and Move to ResizeControl,
 * which suspends layout and then resumes it with an immediate layout pass.
 */
using System;
using System.Windows.Forms;


namespace SensorViewerGUI
{
    public partial class DataVisualizationControl : SensorViewerControl
    {
        public enum SamplingTimeResType
        {
            SecondsInt,
            SecondsFloat,
            MillisecondsInt,
        }

        public DataVisualizationControl()
        {
            InitializeComponent();
        }

        public override void Initialize()
        {
        }

        public override void Deinitialize()
        {
        }

        private void ResizeControl()
        {
            this.SuspendLayout();
            // Passing true runs any pending layout at once, so children are laid out again on
            // every size or position change.
            this.ResumeLayout(true);
        }

        private void DataVisualizationControl_Resize(object sender, EventArgs e)
        {
            ResizeControl();
        }
    }
}
