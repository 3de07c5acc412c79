using System;

namespace SensorViewer
{
    /// <summary>
    /// Concrete class for a time base (e.g. per second, per minute, ...).
    /// </summary>
    public class TimeBase : ICloneable
    {
        /// <summary>
        /// Different time bases.
        /// </summary>
        /// <remarks>
        /// If you add a new time base, please make sure to update also the conversion functions in TitanAdfAdsAdsProductMeasurementTypes.cs.
        /// </remarks>
        public enum TimeBaseEnum
        {
            /// <summary>
            /// No time base.
            /// </summary>
            none
            /// <summary>
            /// Per microsecond time base.
            /// </summary>
            ,perMicrosecond
            /// <summary>
            /// Per millisecond time base.
            /// </summary>
            ,perMillisecond
            /// <summary>
            /// Per second time base.
            /// </summary>
            ,perSecond
            /// <summary>
            /// Per minute time base.
            /// </summary>
            ,perMinute
            /// <summary>
            /// Per hour time base.
            /// </summary>
            ,perHour
            /// <summary>
            /// Per day time base.
            /// </summary>
            ,perDay
        }

        /// <summary>
        /// Defaults to none, the first enum value, when the parameterless constructor is used.
        /// </summary>
        TimeBaseEnum _Val;

        /// <summary>
        /// Standard constructor. 
        /// </summary>
        public TimeBase()
        { 
        }

        public TimeBase(TimeBase aTimeBase)
        {
            this.Val = aTimeBase.Val;
        }

        /// <summary>
        /// Constructor that set time base enum to given value.
        /// </summary>
        /// <param name="aTimeBase">Value to which time base enum is set.</param>
        public TimeBase(TimeBaseEnum aTimeBase)
        {
            this.Val = aTimeBase;
        }

        /// <summary>
        /// Constructor required to convert a titan time base value to this object.
        /// </summary>
        public TimeBase(ushort aTitanTimeBaseEncoding)
        {
            switch (aTitanTimeBaseEncoding)
            {
                case 0:  
                    Val = TimeBaseEnum.none;
                    break;
                case 1:  
                    Val = TimeBaseEnum.perMicrosecond;
                    break;
                case 2:  
                    Val = TimeBaseEnum.perMillisecond;
                    break;
                case 3:  
                    Val = TimeBaseEnum.perSecond;
                    break;
                case 4:
                    Val = TimeBaseEnum.perMinute;
                    break;
                case 5:
                    Val = TimeBaseEnum.perHour;
                    break;
                case 6:
                    Val = TimeBaseEnum.perDay;
                    break;
                default: 
                    throw new Exception("TimeBase.TimeBase: unknown timebase encoding (" + aTitanTimeBaseEncoding.ToString() + "), which is not defined in Titan (SF04) NPD.");
            }
        }

        /// <summary>
        /// Creates a reference-type copy of this object.
        /// </summary>
        /// <returns>Object of exact same type.</returns>
        public Object Clone()
        {
            return new TimeBase(this);
        }

        /// <summary>
        /// Equal when Val matches, including derived types that pass the "as" cast.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            TimeBase timeBaseObj = obj as TimeBase;
            if (timeBaseObj == null)
            {
                return false;
            }

            return this.Val.Equals(timeBaseObj.Val);
        }

        public override int GetHashCode()
        {
            return Convert.ToInt32(this._Val);
        }
        
        public override string  ToString()
        {
            string returnValue;

            switch (Val)
            {
                // "none" gives an empty suffix, so the time base just disappears from the label;
                // e.g. "l" + "" stays "l".
                case TimeBaseEnum.none: returnValue = ""; break;
                case TimeBaseEnum.perMicrosecond: returnValue = "per microsecond"; break;
                case TimeBaseEnum.perMillisecond: returnValue = "per millisecond"; break;
                case TimeBaseEnum.perSecond: returnValue = "per second"; break;
                case TimeBaseEnum.perMinute: returnValue = "per minute"; break;
                case TimeBaseEnum.perHour: returnValue = "per hour"; break;
                case TimeBaseEnum.perDay: returnValue = "per day"; break;
                default: throw new Exception("TimeBase.ToString: unknown timebase string.");
            }

            return returnValue;
        }

        public string ToShortString()
        {
            string returnValue;

            switch (Val)
            {
                case TimeBaseEnum.none: returnValue = ""; break;
                case TimeBaseEnum.perMicrosecond: returnValue = "/us"; break;
                case TimeBaseEnum.perMillisecond: returnValue = "/ms"; break;
                case TimeBaseEnum.perSecond: returnValue = "/s"; break;
                case TimeBaseEnum.perMinute: returnValue = "/min"; break;
                case TimeBaseEnum.perHour: returnValue = "/h"; break;
                case TimeBaseEnum.perDay: returnValue = "/d"; break;
                default: throw new Exception("TimeBase.ToShortString: unknown timebase string.");
            }

            return returnValue;
        }

        /// <summary>
        /// Returns the length of one time-base period in seconds, e.g. perMinute gives 60.0, so 6
        /// l/min corresponds to 0.1 l/s.
        /// </summary>
        public double ToSeconds()
        {
            switch (Val)
            {
                case TimeBaseEnum.perMicrosecond:
                    return 0.000001;
                case TimeBaseEnum.perMillisecond:
                    return 0.001;
                case TimeBaseEnum.perSecond:
                    return 1.0;
                case TimeBaseEnum.perMinute:
                    return 60.0;
                case TimeBaseEnum.perHour:
                    return 3600.0;
                case TimeBaseEnum.perDay:
                    return 86400.0;
                // "none" has no period, so it throws instead of returning 0 or 1 and silently
                // giving a wrong scale.
                case TimeBaseEnum.none:
                    throw new Exception("TimeBase.ToSeconds: Cannot convert to seconds if time base is 'none'.");
                default: 
                    throw new Exception("TimeBase.ToSeconds: unknown timebase enum value.");
            }
        }

        /// <summary>
        /// Gets and sets time base.
        /// </summary>
        public TimeBaseEnum Val
        {
            get
            {
                return _Val;
            }
            set 
            {
                _Val = value; 
            }
        }        
    }
}
