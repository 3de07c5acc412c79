/*
 * Base of the product panels: they get the status line, tooltips, colours and the shared
 * AppLayerManager from SensorViewerControl, and each fills its own labels in Initialize.
 */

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
    }
}
