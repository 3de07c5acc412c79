using System;

namespace SensorViewer
{
    public abstract class ComProtocolConfig : ICloneable
    {
        /// <summary>
        /// Each concrete config must return a copy of its own type.
        /// </summary>
        public abstract Object Clone(); // force explicit implementation of that method in derived classes and that return object cannot be casted into a compatible object.

        public abstract string ToLogString();
    }
}
