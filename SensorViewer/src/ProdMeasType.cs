using System;

namespace SensorViewer
{
    /// <summary>
    /// Base for one measurement kind per sensor family. Subclasses must keep Equals, GetHashCode
    /// and IsEqual consistent, and each switch-based member throws for an ID it does not list.
    /// </summary>
    public abstract class ProdMeasType : ICloneable
    {
        public abstract object Clone();

        public abstract override bool Equals(object obj);

        public abstract override int GetHashCode();

        public abstract override String ToString();

        public abstract String AxisLable();

        public abstract String LogHeader();

        public abstract bool IsEqual(ProdMeasType aProdMeasType);

        /// <summary>
        /// If some value cannot be displayed in column,
        /// e.g. just because having a 0 behind the decimal
        /// point is already understood by the user,
        /// then put the tool tip on the column.
        /// </summary>
        public virtual String GetToolTipString()
        {
            // Default text for subclasses that do not override; never null.
            return "No additional information";
        }

        public abstract int GetNbrOfDecimals();
    }
}
