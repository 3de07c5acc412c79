/*
 * Wraps one ZimbaCO2SensorProdMeasureID, kept in this class's own field, and maps it to a display
 * name, axis label, log header, tooltip and number of decimals. Each mapping is a switch on the ID
 * that throws for any ID without a case. There are two equality paths: Equals accepts this type
 * through an as cast, and IsEqual checks the runtime type of a ProdMeasType before comparing IDs;
 * GetHashCode hashes the ID, matching both.
 */
using System;

namespace SensorViewer
{
    /// <summary>
    /// Specific production measurement types for the Zimba CO2 Sensor.
    /// </summary>
    public class ZimbaCO2SensorProdMeasType : ProdMeasType
    {

        /// <summary>
        /// Within this class only the constructors write it, and ID exposes it read-only, so an
        /// instance keeps its measurement after construction.
        /// </summary>
        private ZimbaCO2SensorProdMeasureID _ID;

        /// <summary>
        /// Private so that callers from outside must supply an ID or an instance to copy.
        /// </summary>
        private ZimbaCO2SensorProdMeasType()
        {
        }

        public ZimbaCO2SensorProdMeasType(ZimbaCO2SensorProdMeasureID aMeasureID)
        {
            _ID = aMeasureID;
        }

        public ZimbaCO2SensorProdMeasType(ZimbaCO2SensorProdMeasType aShdlcGasMeterRefDesignProdMeasType)
        {
            // Reads the private field of the other instance directly, which C# allows within the
            // same class.
            _ID = aShdlcGasMeterRefDesignProdMeasType._ID;
        }

        public ZimbaCO2SensorProdMeasureID ID
        {
            get { return _ID; }
        }

        /// <summary>
        /// Creates a reference-type copy of this object.
        /// </summary>
        /// <returns>Object of exact same type.</returns>
        public override object Clone()
        {
            // The copy has the same ID, so Equals and IsEqual both report it equal to the
            // original.
            return new ZimbaCO2SensorProdMeasType(this);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            // Any object of another type, including other ProdMeasType subclasses, becomes null
            // here and compares unequal.
            ZimbaCO2SensorProdMeasType shdlcGasMeterRefDesignProdMeasType = obj as ZimbaCO2SensorProdMeasType;

            if (shdlcGasMeterRefDesignProdMeasType == null)
            {
                return false;
            }

            return this.ID.Equals(shdlcGasMeterRefDesignProdMeasType.ID);
        }

        public override int GetHashCode()
        {
            // Uses the numeric value of the ID, the only field that Equals looks at.
            return Convert.ToInt32(this._ID);
        }

        public override string ToString()
        {
            string returnValue;

            switch (ID)
            {
                case ZimbaCO2SensorProdMeasureID.PressurePa:
                    returnValue = "Absolute Pressure";
                    break;
                case ZimbaCO2SensorProdMeasureID.TemperatureC:
                    returnValue = "Temperature";
                    break;
                case ZimbaCO2SensorProdMeasureID.HumidityPercent:
                    returnValue = "Relative Humidity";
                    break;
                case ZimbaCO2SensorProdMeasureID.CO2ConcentrationPpm:
                    returnValue = "CO2 Concentration";
                    break;
                case ZimbaCO2SensorProdMeasureID.PeakCo2:
                    returnValue = "Peak CO2";
                    break;
                case ZimbaCO2SensorProdMeasureID.PeakRef:
                    returnValue = "Peak Reference";
                    break;
                default:
                    throw new Exception("ZimbaCO2SensorProdMeasType.ToString: unknown enum value.");
            }

            return returnValue;
        }

        public override string AxisLable()
        {
            string returnValue;

            // Gives the same string as ToString and LogHeader for each ID, so each of the three
            // lists has to be edited on its own when a label changes.
            switch (ID)
            {
                case ZimbaCO2SensorProdMeasureID.PressurePa:
                    returnValue = "Absolute Pressure";
                    break;
                case ZimbaCO2SensorProdMeasureID.TemperatureC:
                    returnValue = "Temperature";
                    break;
                case ZimbaCO2SensorProdMeasureID.HumidityPercent:
                    returnValue = "Relative Humidity";
                    break;
                case ZimbaCO2SensorProdMeasureID.CO2ConcentrationPpm:
                    returnValue = "CO2 Concentration";
                    break;
                case ZimbaCO2SensorProdMeasureID.PeakCo2:
                    returnValue = "Peak CO2";
                    break;
                case ZimbaCO2SensorProdMeasureID.PeakRef:
                    returnValue = "Peak Reference";
                    break;
                default:
                    throw new Exception("ZimbaCO2SensorProdMeasType.AxisLable: unknown enum value.");
            }

            return returnValue;
        }

        public override string LogHeader()
        {
            string returnValue;

            switch (ID)
            {
                case ZimbaCO2SensorProdMeasureID.PressurePa:
                    returnValue = "Absolute Pressure";
                    break;
                case ZimbaCO2SensorProdMeasureID.TemperatureC:
                    returnValue = "Temperature";
                    break;
                case ZimbaCO2SensorProdMeasureID.HumidityPercent:
                    returnValue = "Relative Humidity";
                    break;
                case ZimbaCO2SensorProdMeasureID.CO2ConcentrationPpm:
                    returnValue = "CO2 Concentration";
                    break;
                case ZimbaCO2SensorProdMeasureID.PeakCo2:
                    returnValue = "Peak CO2";
                    break;
                case ZimbaCO2SensorProdMeasureID.PeakRef:
                    returnValue = "Peak Reference";
                    break;
                default:
                    throw new Exception("ZimbaCO2SensorProdMeasType.LogHeader: unknown enum value.");
            }

            return returnValue;
        }

        public override bool IsEqual(ProdMeasType aProdMeasType)
        {
            // Accepts this exact type or any subclass of it, the same set an as cast would let
            // through; a sibling ProdMeasType subclass is rejected here, so the cast below cannot
            // fail.
            if ((aProdMeasType.GetType() != typeof(ZimbaCO2SensorProdMeasType)) && (aProdMeasType.GetType().IsSubclassOf(typeof(ZimbaCO2SensorProdMeasType)) != true))
            {
                return false;
            }

            // With the type settled, equality comes down to the ID alone.
            if (((ZimbaCO2SensorProdMeasType)aProdMeasType).ID != this.ID)
            {
                return false;
            }

            return true;
        }

        public override int GetNbrOfDecimals()
        {
            int returnValue;

            // Pressure, temperature, humidity and CO2 concentration show 2 decimals, while the two
            // peak values, which the tooltips mark as ticks, show 0.
            switch (ID)
            {
                case ZimbaCO2SensorProdMeasureID.PressurePa:
                    returnValue = 2;
                    break;
                case ZimbaCO2SensorProdMeasureID.TemperatureC:
                    returnValue = 2;
                    break;
                case ZimbaCO2SensorProdMeasureID.HumidityPercent:
                    returnValue = 2;
                    break;
                case ZimbaCO2SensorProdMeasureID.CO2ConcentrationPpm:
                    returnValue = 2;
                    break;
                case ZimbaCO2SensorProdMeasureID.PeakCo2:
                    returnValue = 0;
                    break;
                case ZimbaCO2SensorProdMeasureID.PeakRef:
                    returnValue = 0;
                    break;
                default:
                    throw new Exception("ZimbaCO2SensorProdMeasType.GetNbrOfDecimals: unknown enum value.");
            }

            return returnValue;
        }

        public override string GetToolTipString()
        {
            string returnValue;

            // Tooltips add a unit in parentheses where the other labels leave it out, e.g.
            // CO2ConcentrationPpm gives "CO2 Concentration (ppm)", while pressure and humidity get
            // no unit.
            switch (ID)
            {
                case ZimbaCO2SensorProdMeasureID.PressurePa:
                    returnValue = "Absolute Pressure";
                    break;
                case ZimbaCO2SensorProdMeasureID.TemperatureC:
                    returnValue = "Temperature (Celsius)";
                    break;
                case ZimbaCO2SensorProdMeasureID.HumidityPercent:
                    returnValue = "Relative Humidity";
                    break;
                case ZimbaCO2SensorProdMeasureID.CO2ConcentrationPpm:
                    returnValue = "CO2 Concentration (ppm)";
                    break;
                case ZimbaCO2SensorProdMeasureID.PeakCo2:
                    returnValue = "Peak CO2 (Ticks)";
                    break;
                case ZimbaCO2SensorProdMeasureID.PeakRef:
                    returnValue = "Peak Reference (Ticks)";
                    break;
                default:
                    throw new Exception("ZimbaCO2SensorProdMeasType.GetToolTipString: unknown enum value.");
            }

            return returnValue;
        }
    }
}
