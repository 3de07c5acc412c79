using System;

using SensorViewer;

namespace SensorViewer
{
    /// <summary>Abstract base class for measurement base information.</summary>
    //##ModelId=4800673C0399
    public abstract class MeasureInfo : ICloneable
    {
        /// <summary>Dimension and unit code.</summary>
        /// <remarks>Gives the unit code for the channel's maximum (which is also the unit of all channel values).</remarks>
        //##ModelId=4A2693AD038A
        private UnitCode _UnitCode = new UnitCode();
        /// <summary>Product measure type (physical quantity and data type of the measurement).</summary>
        //##ModelId=49BFE53400FD
        private ProdMeasType _ProdMeasType;

        //##ModelId=48EFC276031F
        /// <summary>Virtual equal function.</summary>
        /// <param name="obj">MeasureInfo object that has to be compared with this.</param>
        /// <returns>True if both objects are equal, false if not.</returns>
        public abstract override bool Equals(object obj);

        //##ModelId=48EFC2800109
        /// <summary>Dummy function that returns the HashCode.</summary>
        /// <remarks>Since two equal objects shall also yield to two equal hash codes, Equals() must always be implemented parallel to GetHashCode().</remarks>
        /// <returns>Dummy value.</returns>
        public abstract override int GetHashCode();

        //##ModelId=49728E960169
        /// <summary>Creates a copy of a MeatureInfo object.</summary>
        /// <returns>Copy of a MeasureInfo object.</returns>
        public abstract object Clone();

        //##ModelId=4954365602D5
        /// <summary>Returns the minimum value as a double.</summary>
        /// <returns>Minimum value as a double.</returns>
        public abstract double MinValToDouble();

        //##ModelId=49543667018E
        /// <summary>Returns the maximum value as a double.</summary>
        /// <returns>Maximum value as a double.</returns>
        public abstract double MaxValToDouble();

        //##ModelId=4A2693AD0395
        /// <summary>Dimension and unit code.</summary>
        /// <value>Gives the unit code for the channel's maximum (which is also the unit of all channel values).</value>
        public UnitCode UnitCode
        {
            //##ModelId=4A2693AD0396
            get { return (_UnitCode); }
            //##ModelId=4A2693AD0397
            set { _UnitCode = value; }
        }

        //##ModelId=49BFE5340120
        /// <summary>Product measure type (physical quantity and data type of the measurement).</summary>
        public ProdMeasType ProdMeasType
        {
            //##ModelId=49BFE53400DE
            get { return ((ProdMeasType)_ProdMeasType.Clone()); }
            //##ModelId=49BFE534013C
            set { _ProdMeasType = (ProdMeasType)value.Clone(); }
        }
    }
}
