/*
 * Describes the physical unit of a measured value as one UnitEnum value plus a standard-condition
 * temperature and pressure used by the gas-volume units. The Val setter fills in those conditions
 * for normLiter and the three fixed standard liter units, while StandardLiterUserDefined keeps
 * whatever temperature and pressure were set separately. Instances come from an enum value, a
 * copy, or a numeric unit code, and four string methods turn the value into texts of different
 * length for display and logging. Equality compares all three fields, whereas the hash uses only
 * the enum value.
 */
using System;

namespace SensorViewer
{
    /// <summary>
    /// Concrete class for a unit (e.g. normLiter, Celcius, ...).
    /// </summary>
    public class Unit : ICloneable
    {
        /// <summary>
        /// Enum of different units.
        /// </summary>
        /// <remarks>
        /// If you add a new unit, please make sure to update also the conversion functions in TitanAdfAdsAdsProductMeasurementTypes.cs.
        /// </remarks>
        public enum UnitEnum
        {
            /// <summary>
            /// No unit.
            /// </summary>
            none
            /// <summary>
            /// Undefined unit.
            /// </summary>
            , undefined
            /// <summary>
            /// Tick unit.
            /// </summary>
            , tick
            /// <summary>
            /// Norm liter standard condition (NL), temperature: 0 deg C, pressure: 1013.25 mbar.
            /// </summary>
            , normLiter
            /// <summary>
            /// Standard liter standard condition (Air-Lit), temperature: 20 deg C, pressure: 1013.25 mbar.
            /// </summary>
            , StandardLiterT20P1013
            /// <summary>
            /// Standard liter standard condition (SCLice), temperature: 15 deg C, pressure: 1013.25 mbar.
            /// </summary>
            , StandardLiterT15P1013
            /// <summary>
            /// Standard liter standard condition (SCLice), temperature: 25 deg C, pressure: 1013.25 mbar.
            /// </summary>
            , StandardLiterT25P1013
            /// <summary>
            /// Standard liter standard condition (SCLice), temperature: user defined, pressure: user defined.
            /// </summary>
            , StandardLiterUserDefined
            /// <summary>
            /// Liquid liter.
            /// </summary>
            , liter
            /// <summary>
            /// Gram unit.
            /// </summary>
            , gram
            /// <summary>
            /// Pascal unit.
            /// </summary>
            , pascal
            /// <summary>
            /// Bar unit.
            /// </summary>
            , bar
            /// <summary>
            /// Meter H2O unit.
            /// </summary>
            , meterH2O
            /// <summary>
            /// Inch H2O unit.
            /// </summary>
            , inchH2O
            /// <summary>
            /// Percent relative humidity unit.
            /// </summary>
            , percentRH
            /// <summary>
            /// Degree celsius unit.
            /// </summary>
            , degreeC
            /// <summary>
            /// Degree fahrenheit unit.
            /// </summary>
            , degreeF
            /// <summary>
            /// Degree kelvin unit.
            /// </summary>
            , degreeK
            /// <summary>
            /// Voltage unit.
            /// </summary>
            , volt
            /// <summary>
            /// Parts per million (1 ppm)
            /// </summary>
            , ppm
        }

        /// <summary>
        /// Starts at 0, and the field initializers here do not run the Val setter, so a new Unit()
        /// holds tick with 0 °C and 1013.25 hPa.
        /// </summary>
        private float _StdCondTempC;
        /// <summary>
        /// A Unit built with the parameterless constructor reports tick until Val is set.
        /// </summary>
        private UnitEnum _Val = UnitEnum.tick;
        /// <summary>
        /// Kept in hPa, so 1013.25 here equals the 1013.25 mbar of the norm and standard liter
        /// conditions, since 1 hPa is 1 mbar.
        /// </summary>
        private float _StdCondPressureHpa = 1013.25F;

        /// <summary>
        /// Standard constructor.
        /// </summary>
        public Unit()
        {
        }

        public Unit(Unit aUnit)
        {
            // Val has to be assigned before the two condition fields: the Val setter overwrites
            // them for the fixed liter units, and the two copies that follow then restore the
            // source's actual values. With the order reversed, a source holding normLiter with
            // edited conditions would be copied with 0 °C and 1013.25 hPa instead.
            this.Val = aUnit.Val;
            this.StdCondTempC = aUnit.StdCondTempC;
            this.StdCondPressureHpa = aUnit.StdCondPressureHpa;
        }
        
        /// <summary>
        /// Constructor that set unit enum to given value.
        /// </summary>
        /// <param name="aUnit">Value to which unit enum is set.</param>
        public Unit(UnitEnum aUnit)
        {
            // Goes through the Val setter, so e.g. StandardLiterT20P1013 also sets 20 °C and
            // 1013.25 hPa, while other units keep the current condition values.
            this.Val = aUnit;
        }

        /// <summary>
        /// Constructor required to convert a titan unit value to this object.
        /// </summary>
        public Unit(ushort aTitanUnitEncoding)
        {
            // Codes map as the cases list them, e.g. 1 to StandardLiterT20P1013 and 16 to pascal;
            // any code without a case, such as 4 or 20, throws. No code maps to tick, temperature,
            // humidity, volt or ppm units, so those come only from the enum constructor or the
            // setter.
            switch (aTitanUnitEncoding)
            {
                case 0:  
                    // Assigned through the Val setter, so the matching standard conditions are
                    // filled in as well.
                    Val = UnitEnum.normLiter;
                    break;
                case 1:
                    Val = UnitEnum.StandardLiterT20P1013;
                    break;
                case 2:
                    Val = UnitEnum.StandardLiterT15P1013;
                    break;
                case 3:
                    Val = UnitEnum.StandardLiterT25P1013;
                    break;
                case 8: 
                    Val = UnitEnum.liter;
                    break;
                case 9: 
                    Val = UnitEnum.gram;      
                    break;
                case 16:
                    Val = UnitEnum.pascal;
                    break;
                case 17:
                    Val = UnitEnum.bar;
                    break;
                case 18:
                    Val = UnitEnum.meterH2O;
                    break;
                case 19:
                    Val = UnitEnum.inchH2O;
                    break;
                default: 
                    throw new Exception("Unit.Unit: unknown unit encoding (" + aTitanUnitEncoding.ToString() + "), which is not defined in Titan (SF04) NPD.");
            }
        }

        /// <summary>
        /// Creates a reference-type copy of this object.
        /// </summary>
        /// <returns>Object of exact same type.</returns>
        public Object Clone()
        {
            // Goes through the copy constructor, so the clone carries the standard conditions too,
            // not just the enum value.
            return new Unit(this);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            Unit unitObj = obj as Unit;
            if (unitObj == null)
            {
                return false;
            }

            // All three fields must match, and the floats are compared exactly, so two
            // StandardLiterUserDefined units at 20.0 and 20.01 °C differ, while float.Equals
            // treats two NaN values as equal.
            if (this.Val.Equals(unitObj.Val))
            {
                if (this.StdCondTempC.Equals(unitObj.StdCondTempC))
                {
                    if (this.StdCondPressureHpa.Equals(unitObj.StdCondPressureHpa))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public override int GetHashCode()
        {
            // Only the enum value is hashed; this agrees with Equals because equal objects share
            // Val, but units differing only in their conditions get the same hash code.
            return Convert.ToInt32(this._Val);
        }

        public override string ToString()
        {
            string returnValue;

            // All four standard liter units give "standard liter", so this text does not show the
            // reference conditions; none gives "1" and undefined gives an empty string.
            switch (Val)
            {
                case UnitEnum.none: returnValue = "1"; break;
                case UnitEnum.undefined: returnValue = ""; break;
                case UnitEnum.tick: returnValue = "tick"; break;
                case UnitEnum.normLiter: returnValue = "norm liter"; break;
                case UnitEnum.StandardLiterT20P1013: returnValue = "standard liter"; break;
                case UnitEnum.StandardLiterT15P1013: returnValue = "standard liter"; break;
                case UnitEnum.StandardLiterT25P1013: returnValue = "standard liter"; break;
                case UnitEnum.StandardLiterUserDefined: returnValue = "standard liter"; break;
                case UnitEnum.liter: returnValue = "liter"; break;
                case UnitEnum.gram: returnValue = "gram"; break;
                case UnitEnum.pascal: returnValue = "pascal"; break;
                case UnitEnum.bar: returnValue = "bar"; break;
                case UnitEnum.meterH2O: returnValue = "meter H2O"; break;
                case UnitEnum.inchH2O: returnValue = "inch H2O"; break;
                case UnitEnum.percentRH: returnValue = "%RH"; break;
                case UnitEnum.degreeC: returnValue = "°C"; break;
                case UnitEnum.degreeF: returnValue = "°F"; break;
                case UnitEnum.degreeK: returnValue = "°K"; break;
                case UnitEnum.volt: returnValue = "V"; break;
                case UnitEnum.ppm: returnValue = "ppm"; break;
                default: throw new Exception("Unit.ToString: unknown unit string.");
            }

            return returnValue;
        }

        
        public string ToDescriptionString()
        {
            string returnValue;

            // Only this method names the reference conditions, so it is the one whose text tells
            // the standard liter variants apart.
            switch (Val)
            {
                case UnitEnum.none: returnValue = "no unit"; break;
                case UnitEnum.undefined: returnValue = "unit not defined"; break;
                case UnitEnum.tick: returnValue = "A sensor tick is the smallest possible step in the sensor signal and depends on the selected resolution"; break;
                case UnitEnum.normLiter: returnValue = "Norm liter (0°C, 1013hPa)"; break;
                case UnitEnum.StandardLiterT20P1013: returnValue = "Standard liter (20°C, 1013hPa)"; break;
                case UnitEnum.StandardLiterT15P1013: returnValue = "Standard liter (15°C, 1013hPa)"; break;
                case UnitEnum.StandardLiterT25P1013: returnValue = "Standard liter (25°C, 1013hPa)"; break;
                // Formats with one and two decimals in the current culture, e.g. 21.5 °C and 1000
                // hPa give "Standard liter (21.5°C, 1000.00hPa)".
                case UnitEnum.StandardLiterUserDefined: returnValue = "Standard liter (" + this.StdCondTempC.ToString("F1") + "°C, " + this.StdCondPressureHpa.ToString("F2") + "hPa)"; break;
                case UnitEnum.liter: returnValue = "Liter (liquid)"; break;
                case UnitEnum.gram: returnValue = "Gram"; break;
                case UnitEnum.pascal: returnValue = "Pascal"; break;
                case UnitEnum.bar: returnValue = "Bar"; break;
                case UnitEnum.meterH2O: returnValue = "Meter H2O"; break;
                case UnitEnum.inchH2O: returnValue = "Inch H2O"; break;
                case UnitEnum.percentRH: returnValue = "Percent relative humidity"; break;
                case UnitEnum.degreeC: returnValue = "Degree celsius"; break;
                case UnitEnum.degreeF: returnValue = "Degree fahrenheit"; break;
                case UnitEnum.degreeK: returnValue = "Degree kelvin"; break;
                case UnitEnum.volt: returnValue = "Volt"; break;
                case UnitEnum.ppm: returnValue = "parts-per-million"; break;
                default: throw new Exception("Unit.ToDescriptionString: unknown unit string.");
            }

            return returnValue;
        }


        public string ToShortString()
        {
            string returnValue;

            // Every liter unit, whether norm, standard or liquid, shortens to "l", and tick
            // becomes "Ticks" where ToString gives "tick".
            switch (Val)
            {
                case UnitEnum.none: returnValue = "1"; break;
                case UnitEnum.undefined: returnValue = ""; break;
                case UnitEnum.tick: returnValue = "Ticks"; break;
                case UnitEnum.normLiter: returnValue = "l"; break;
                case UnitEnum.StandardLiterT20P1013: returnValue = "l"; break;
                case UnitEnum.StandardLiterT15P1013: returnValue = "l"; break;
                case UnitEnum.StandardLiterT25P1013: returnValue = "l"; break;
                case UnitEnum.StandardLiterUserDefined: returnValue = "l"; break;
                case UnitEnum.liter: returnValue = "l"; break;
                case UnitEnum.gram: returnValue = "g"; break;
                case UnitEnum.pascal: returnValue = "Pa"; break;
                case UnitEnum.bar: returnValue = "bar"; break;
                case UnitEnum.meterH2O: returnValue = "meter H2O"; break;
                case UnitEnum.inchH2O: returnValue = "inch H2O"; break;
                case UnitEnum.percentRH: returnValue = "%RH"; break;
                case UnitEnum.degreeC: returnValue = "°C"; break;
                case UnitEnum.degreeF: returnValue = "°F"; break;
                case UnitEnum.degreeK: returnValue = "°K"; break;
                case UnitEnum.volt: returnValue = "V"; break;
                case UnitEnum.ppm: returnValue = "ppm"; break;
                default: throw new Exception("Unit.ToShortString: unknown unit string.");
            }

            return returnValue;
        }

        public string ToShortStringLog()
        {
            string returnValue;

            // Differs from ToShortString in two ways: standard liters become "ls" while norm and
            // liquid liters stay "l", and temperatures use "deg C", "deg F" and "deg K" instead of
            // the degree sign.
            switch (Val)
            {
                case UnitEnum.none: returnValue = "1"; break;
                case UnitEnum.undefined: returnValue = ""; break;
                case UnitEnum.tick: returnValue = "Ticks"; break;
                case UnitEnum.normLiter: returnValue = "l"; break;
                case UnitEnum.StandardLiterT20P1013: returnValue = "ls"; break;
                case UnitEnum.StandardLiterT15P1013: returnValue = "ls"; break;
                case UnitEnum.StandardLiterT25P1013: returnValue = "ls"; break;
                case UnitEnum.StandardLiterUserDefined: returnValue = "ls"; break;
                case UnitEnum.liter: returnValue = "l"; break;
                case UnitEnum.gram: returnValue = "g"; break;
                case UnitEnum.pascal: returnValue = "Pa"; break;
                case UnitEnum.bar: returnValue = "bar"; break;
                case UnitEnum.meterH2O: returnValue = "meter H2O"; break;
                case UnitEnum.inchH2O: returnValue = "inch H2O"; break;
                case UnitEnum.percentRH: returnValue = "%RH"; break;
                case UnitEnum.degreeC: returnValue = "deg C"; break;
                case UnitEnum.degreeF: returnValue = "deg F"; break;
                case UnitEnum.degreeK: returnValue = "deg K"; break;
                case UnitEnum.volt: returnValue = "V"; break;
                case UnitEnum.ppm: returnValue = "ppm"; break;
                default: throw new Exception("Unit.ToShortStringLog: unknown unit string.");
            }

            return returnValue;
        }

        /// <summary>
        /// Gets and sets unit value. If unit is set to normLiter, then the norm liter standard conditions are set (0 deg C, 1013.25 mbar).
        /// </summary>
        public UnitEnum Val
        {
            get
            {
                return _Val;
            }
            set
            {
                _Val = value; 

                // Only normLiter and the three fixed standard liters force conditions;
                // StandardLiterUserDefined or any other unit leaves the previous temperature and
                // pressure in place, e.g. switching from StandardLiterT25P1013 to
                // StandardLiterUserDefined keeps 25 °C until StdCondTempC is set.
                if (_Val == UnitEnum.normLiter) 
                {
                    this.StdCondTempC = 0;
                    this.StdCondPressureHpa = 1013.25F;
                }

                else if (_Val == UnitEnum.StandardLiterT15P1013) 
                {
                    this.StdCondTempC = 15;
                    this.StdCondPressureHpa = 1013.25F;
                }

                else if (_Val == UnitEnum.StandardLiterT20P1013) 
                {
                    this.StdCondTempC = 20;
                    this.StdCondPressureHpa = 1013.25F;
                }

                else if (_Val == UnitEnum.StandardLiterT25P1013) 
                {
                    this.StdCondTempC = 25;
                    this.StdCondPressureHpa = 1013.25F;
                }

            }
        }

        /// <summary>
        /// Gets and sets temperature value (standard condition).
        /// </summary>
        public float StdCondTempC
        {
            get
            {
                return _StdCondTempC;
            }
            set
            {
                // No range check is done, so any float, including a negative temperature or NaN,
                // is stored as given, and a later Val assignment to a fixed liter unit overwrites
                // it.
                _StdCondTempC = value;
            }
        }

        /// <summary>
        /// Gets and sets pressure value (standard condition). Unit hPa.
        /// </summary>
        public float StdCondPressureHpa
        {
            get
            {
                return _StdCondPressureHpa;
            }
            set
            {
                // Stored in hPa without a check, and reset to 1013.25 whenever Val becomes one of
                // the fixed liter units.
                _StdCondPressureHpa = value;
            }
        }
    }
}
