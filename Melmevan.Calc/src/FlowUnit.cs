/*
 * Describes a volume flow unit as a volume unit over a time base, plus measurement conditions:
 * norm, standard with a temperature and pressure, or liquid. Text such as "ln/min" or
 * "mlsT20P1013/min" and a packed 16-bit code are both read into the struct, and ToString,
 * ToShortString and ToBinaryFormat write them back. GetConversionFactor combines the time base,
 * the volume prefix and, for standard conditions, a temperature and pressure correction into one
 * multiplier. Equals ignores temperature and pressure for norm units.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Melmevan.Calc
{
    public struct FlowUnit : IEquatable<FlowUnit>, IPhysicalUnit
    {
        /// <summary>
        /// Seconds, milliseconds and microseconds per minute; GetConversionFactor uses them so that
        /// a rate per that time base becomes a rate per minute.
        /// </summary>
        private const double US_TO_MIN = 60000000d;
        private const double MS_TO_MIN = 60000d;
        private const double SEC_TO_MIN = 60d;
        public Conditions Conditions { get; set; }
        /// <summary>
        /// GetConversionFactor uses these only under standard conditions, and Equals ignores them
        /// for norm units.
        /// </summary>
        public double Temperature;
        public double Pressure;
        public VolumeUnit VolumeUnit { get; set; }
        public TimeUnit TimeBase { get; set; }

        public static FlowUnit Parse(string unitString)
        {
            // These defaults apply when the text has no condition part, so "l/min" yields a norm
            // unit at 0 and 1013.
            FlowUnit flowUnit = new FlowUnit();
            flowUnit.Conditions = Conditions.Norm;
            flowUnit.Temperature = 0;
            flowUnit.Pressure = 1013;

            // The lazy volume group takes the shortest prefix that still lets an optional
            // condition and the slash follow. For "ln/min" it stops at "l", leaving "n" as the
            // condition and "min" as the time unit. Conditions are n, s, typical-liquid, tliq, or
            // a T..P.. pair with an optional leading s.
            const string pattern = @"^(?'volumeUnit'.+?)(?'condition'n|s|typical-liquid|tliq|s?T(?'temp'\d+(\.\d*)?)P(?'pressure'\d+(\.\d*)?))?/(?'timeUnit'.+)$";
            var matcher = Regex.Match(unitString, pattern, RegexOptions.IgnoreCase);
            if(!matcher.Success)
            {
                throw new FormatException("Einheiten-Zeichenfolge hat ungültiges Format");
            }

            // Enum.Parse matches names case-sensitively and throws ArgumentException for an
            // unknown name, which TryParse turns into false.
            flowUnit.VolumeUnit = (VolumeUnit)Enum.Parse(typeof(VolumeUnit), matcher.Groups["volumeUnit"].Value);
            flowUnit.TimeBase = (TimeUnit)Enum.Parse(typeof(TimeUnit), matcher.Groups["timeUnit"].Value);
            if(matcher.Groups["condition"].Success)
            {
                if(matcher.Groups["condition"].Value == "n")
                {
                    flowUnit.Conditions = Conditions.Norm;
                }
                else if(matcher.Groups["condition"].Value == "s")
                {
                    flowUnit.Conditions = Conditions.Standard;
                    flowUnit.Temperature = 20;
                    flowUnit.Pressure = 1013;
                }
                else if(matcher.Groups["condition"].Value == "typical-liquid" ||
                    matcher.Groups["condition"].Value == "tliq")
                {
                    flowUnit.Conditions = Conditions.Liquid;
                    flowUnit.Temperature = 0;
                    flowUnit.Pressure = 1013;
                }
                else
                {
                    // An explicit pair such as "sT15P1013" gives standard conditions at
                    // temperature 15 and pressure 1013.
                    flowUnit.Conditions = Conditions.Standard;
                    // Uses the invariant culture, so a decimal point parses the same under
                    // every locale.
                    flowUnit.Temperature = double.Parse(matcher.Groups["temp"].Value, CultureInfo.InvariantCulture);
                    flowUnit.Pressure = double.Parse(matcher.Groups["pressure"].Value, CultureInfo.InvariantCulture);
                }
            }

            return flowUnit;
        }

        /// <summary>
        /// Any exception from Parse, whether a format error or a bad enum name, yields false and a
        /// default struct.
        /// </summary>
        public static bool TryParse(string unitString, out FlowUnit flowUnit)
        {
            try
            {
                flowUnit = FlowUnit.Parse(unitString);
                return true;
            }
            catch
            {
                flowUnit = new FlowUnit();
                return false;
            }
        }

        public static FlowUnit Parse(ushort binaryUnit)
        {
            FlowUnit flowUnit = new FlowUnit();
            // Bits 0–3 hold the volume unit, bits 4–7 the time base and bits 8–12 a condition
            // code; bits 13–15 are not read.
            byte volumeUnit = (byte)(binaryUnit & (ushort)15);//0x000F
            flowUnit.VolumeUnit = (VolumeUnit)volumeUnit;

            byte timeBase = (byte)((binaryUnit & (ushort)240) >> 4);//0x00F0
            flowUnit.TimeBase = (TimeUnit)timeBase;

            // Codes 1 to 3 are standard conditions at 20, 15 and 25 with pressure 1013. For
            // example, 0x0123 gives volume unit 3, time base 2 and standard conditions at 20.
            // Codes other than 0–3 and 8 throw.
            ushort conditions = (ushort)((binaryUnit & (ushort)0x1F00) >> 8);
            switch (conditions)
            {
                case 0:
                    flowUnit.Conditions = Conditions.Norm;
                    flowUnit.Temperature = 0;
                    flowUnit.Pressure = 1013;
                    break;
                case 1:
                    flowUnit.Conditions = Conditions.Standard;
                    flowUnit.Temperature = 20;
                    flowUnit.Pressure = 1013;
                    break;
                case 2:
                    flowUnit.Conditions = Conditions.Standard;
                    flowUnit.Temperature = 15;
                    flowUnit.Pressure = 1013;
                    break;
                case 3:
                    flowUnit.Conditions = Conditions.Standard;
                    flowUnit.Temperature = 25;
                    flowUnit.Pressure = 1013;
                    break;
                case 8:
                    flowUnit.Conditions = Conditions.Liquid;
                    flowUnit.Temperature = 0;
                    flowUnit.Pressure = 1013;
                    break;
                default:
                    throw new Exception("unknown unit / not a flow unit");
            }

            return flowUnit;
        }

        public ushort ToBinaryFormat()
        {
            // Temperature and pressure are not written; bits 8 and up get the numeric value of the
            // Conditions enum. Volume unit and time base must each be below 16, or the sum carries
            // into the next field.
            ushort volumeUnit = (ushort)VolumeUnit;
            ushort timeBase = (ushort)TimeBase;
            ushort conditions = (ushort)Conditions;

            // merge bits
            return (ushort)(volumeUnit + (timeBase << 4) + (conditions << 8));
        }

        /// <summary>
        /// Uses the same catch-all pattern as the string overload: any failure gives false and a
        /// default struct.
        /// </summary>
        public static bool TryParse(ushort binaryUnit, out FlowUnit flowUnit)
        {
           try
            {
                flowUnit = FlowUnit.Parse(binaryUnit);
                return true;
            }
            catch
            {
                flowUnit = new FlowUnit();
                return false;
            }
        }

        /// <summary>
        /// Returns the multiplier that turns a value in this unit into l/min, with
        /// standard-condition values rescaled to the norm reference of 0 and 1013; liquid gets no
        /// correction. Example: ml/s gives 60 × 1e-3 = 0.06. Standard conditions at 20 and 1013
        /// multiply this further by 273.15 / 293.15 ≈ 0.932.
        /// </summary>
        public double GetConversionFactor()
        {
            double con;
            switch (this.TimeBase)
            {
                case TimeUnit.day:
                    con = 1.0d / (24.0d * 60.0d);
                    break;
                case TimeUnit.h:
                    con = 1.0d / 60.0d;
                    break;
                case TimeUnit.min:
                    con = 1.0d;
                    break;
                case TimeUnit.s:
                    con = SEC_TO_MIN;
                    break;
                case TimeUnit.ms:
                    con = MS_TO_MIN;
                    break;
                case TimeUnit.us:
                    con = US_TO_MIN;
                    break;
                default:
                    throw new Exception("unbekannte Zeitbasis");
            }

            switch (this.VolumeUnit)
            {
                case VolumeUnit.Gl:
                    con *= 1e9d; //Giga
                    break;
                case VolumeUnit.Ml:
                    con *= 1e6d; //mega
                    break;
                case VolumeUnit.kl:
                    con *= 1e3d; //kilo
                    break;
                case VolumeUnit.hl:
                    con *= 1e2d; //hecto
                    break;
                case VolumeUnit.l:
                    con *= 1e0d; //basic unit
                    break;
                case VolumeUnit.dl:
                    con *= 1e-1d;//deci
                    break;
                case VolumeUnit.cl:
                    con *= 1e-2d; //centi
                    break;
                case VolumeUnit.ml:
                    con *= 1e-3d; //milli
                    break;
                case VolumeUnit.ul:
                    con *= 1e-6d; //micro
                    break;
                case VolumeUnit.nl:
                    con *= 1e-9d; //nano
                    break;
                default:
                    throw new Exception("unbekannte Volumen-Einheit");
            }

            switch (this.Conditions)
            {
                case Conditions.Standard:
                    con *= (273.15d / (273.15d + this.Temperature)) * (this.Pressure / 1013.0d);
                    break;
                case Conditions.Norm:
                    //no conversion needed, Norm conditions are reference conditions
                    break;
                case Conditions.Liquid:
                    break;
                default:
                    throw new Exception("unbekannte Messbedingungen");
            }

            return con;
        }

        /// <summary>
        /// Norm units are equal when their enums match. Standard and liquid units also need the
        /// same pressure and temperature, and a tolerance of double.Epsilon makes that an exact
        /// comparison in practice.
        /// </summary>
        public bool Equals(FlowUnit other)
        {
            return this.Conditions == other.Conditions && this.TimeBase == other.TimeBase && this.VolumeUnit == other.VolumeUnit &&
                (this.Conditions == Conditions.Norm || Math.Abs(this.Pressure - other.Pressure) < double.Epsilon && Math.Abs(this.Temperature - other.Temperature) < double.Epsilon);
        }

        public override string ToString()
        {
            string condition;
            switch (this.Conditions)
            {
                case Conditions.Norm:
                    condition = "n";
                    break;
                case Conditions.Standard:
                    // Standard units print their temperature and pressure, e.g. "mlsT20P1013/min",
                    // which the T..P.. branch of Parse reads back.
                    condition = "sT" + this.Temperature + "P" + this.Pressure;
                    break;
                case Conditions.Liquid:
                    condition = "typical-liquid";
                    break;
                default:
                    throw new Exception("unbekannte Condition");
            }

            return this.VolumeUnit.ToString() + condition + '/' + this.TimeBase.ToString();
        }

        /// <summary>
        /// Leaves out temperature and pressure. "s" parses back as 20 and 1013 and "tliq" as
        /// liquid, so any other standard temperature is lost.
        /// </summary>
        public string ToShortString()
        {
            string condition;
            switch (this.Conditions)
            {
                case Conditions.Norm:
                    condition = "n";
                    break;
                case Conditions.Standard:
                    condition = "s";
                    break;
                case Conditions.Liquid:
                    condition = "tliq";
                    break;
                default:
                    throw new Exception("unbekannte Condition");
            }

            return this.VolumeUnit.ToString() + condition + '/' + this.TimeBase.ToString();
        }
    }
}
