using System;

namespace SensorViewer
{
    /// <summary>Contains information about a single measurement (sample, i.e. is contained as single item in a ChannelInfo object).</summary>
    //##ModelId=48B48A4E02B6
    public class MeasSample : ICloneable
    {
        /// <summary>Error information for the respective sample.</summary>
        //##ModelId=48EA4DF5015A
        private AppLayerError.Type _Error;
        /// <summary>Sample.</summary>
        //##ModelId=48B48B260290
        private MeasValue _MeasVal;

        //##ModelId=48EA5D4301D6
        /// <summary>Creates a measure sample object.</summary>
        /// <param name="aError">Error information for the measurement</param>
        /// <param name="aMeasVal">Measured value</param>
        public MeasSample(AppLayerError.Type aError, MeasValue aMeasVal)
        {
            this.Error = aError;
            // The setter stores a clone, so the caller's MeasValue stays separate from this
            // sample.
            this.MeasVal = aMeasVal;
        }

        //##ModelId=48EA5D5501B1
        /// <summary>Copy constructor.</summary>
        /// <param name="aMeasSample">Measure sample object that will be copied.</param>
        public MeasSample(MeasSample aMeasSample)
        {
            this.Error = aMeasSample.Error;
            // The MeasVal getter and setter each clone, so this copy shares no MeasValue with the
            // source.
            this.MeasVal = aMeasSample.MeasVal;
        }

        //##ModelId=48EA16D803DE
        /// <summary>Creates a deep copy of the object.</summary>
        /// <returns>New, deep copy of the MeasSample object.</returns>
        public object Clone()
        {
            return new MeasSample(this);
        }

        //##ModelId=49371CBE0399
        /// <summary>Gets a no conversion double value.</summary>
        /// <returns>Value.</returns>
        public double GetDoubleValue()
        {
            if (this.Error == AppLayerError.Type.NoError)
            {
                // Samples with an error return NaN, so they cannot be mistaken for a real value.
                return (this.MeasVal.GetDoubleValue());
            }
            return (double.NaN);
        }

        //##ModelId=48EA4E0700D6
        /// <summary>Error information for the measurement sample.</summary>
        public AppLayerError.Type Error
        {
            ////##ModelId=48EA4E10016D
            get { return (_Error); }
            ////##ModelId=48EA4E15002C
            set { _Error = value; }
        }

        //##ModelId=48EA4EA603B5
        /// <summary>Measurement sample.</summary>
        //##ModelId=48EA4EA503AC
        public MeasValue MeasVal
        {
            //##ModelId=48EA4EA503B3
            get { return ((MeasValue)_MeasVal.Clone()); }
            //##ModelId=48EA4EA503AF
            set { _MeasVal = (MeasValue)value.Clone(); }
        }
    }
}
