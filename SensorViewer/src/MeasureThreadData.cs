/*
 * Carries no state; Clone simply returns a new, empty instance.
 */
using System;

namespace SensorViewer
{
    public class MeasureThreadData : ICloneable
    {
        #region ICloneable Members

        public object Clone()
        {
            return new MeasureThreadData();
        }

        #endregion
    }
}
