/*
 * Base of the measurement panels: they get the status line, tooltips, colours and the shared
 * AppLayerManager from SensorViewerControl; each runs its own measurement settings and thread.
 */

namespace SensorViewerGUI
{
    public abstract class MeasureControl : SensorViewerControl
    {
        protected MeasureControl()
            : base()
        {
        }

        public abstract override void Initialize();

        public abstract override void Deinitialize();
    }
}
