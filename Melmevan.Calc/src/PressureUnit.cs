/*
 * Describes a pressure unit as a decimal prefix (Dimension) on one of four base units: Pa, bar,
 * MeterH2O and InchH2O. Parse reads either text such as "kPa" or "mbar" or a packed 16-bit code,
 * and ToString and ToBinaryFormat produce those forms again. GetConversionFactor gives the number
 * of pascals in one of this unit by multiplying the base unit's pascal value by the prefix's power
 * of ten. The TryParse overloads wrap Parse and return null on failure.
 */
using System;
using System.Linq;

namespace Melmevan.Calc
{
    public class PressureUnit : IEquatable<PressureUnit>, IPhysicalUnit
    {
        public Dimension Dimension { get; set; }
        public BasePressureUnit Unit { get; set; }

        /// <summary>
        /// A new instance stands for plain pascal, with no prefix.
        /// </summary>
        public PressureUnit()
        {
            this.Dimension = Dimension.unity;
            this.Unit = BasePressureUnit.Pa;
        }

        public static PressureUnit Parse(string unitString)
        {
            // The unit is the first entry the string ends with, and what comes before it must be a
            // Dimension name. For example, "mbar" gives prefix "m" and unit "bar", and "Pa" alone
            // gets the prefix unity.
            string[] allowedUnits = new string[] { "Pa", "bar", "MeterH2O", "InchH2O" };

            if (!allowedUnits.Any(unitString.EndsWith))
                throw new ArgumentException(String.Format("unknown pressure unit string: {0}", unitString), unitString);

            string unitPart = allowedUnits.First(unitString.EndsWith);
            // String.Replace removes every occurrence of the unit name, not only the trailing one.
            string dimensionPart = unitString.Replace(unitPart, String.Empty);
            if (String.IsNullOrEmpty(dimensionPart))
                dimensionPart = "unity";

            // Enum.Parse matches names case-sensitively, which matters because m/M and d/D are
            // different prefixes here; an unknown prefix throws ArgumentException.
            PressureUnit pressureUnit = new PressureUnit 
            { 
                Dimension = (Dimension)Enum.Parse(typeof(Dimension), dimensionPart),
                Unit = (BasePressureUnit)Enum.Parse(typeof(BasePressureUnit), unitPart),
            };

            return pressureUnit;
        }

        public static PressureUnit Parse(ushort binaryUnit)
        {
            PressureUnit pressureUnit = new PressureUnit();
            // The low four bits carry the prefix code: 3 to 13 run from n to G, with 8 for no
            // prefix; bits 4–7 are not read.
            byte dimension = (byte)(binaryUnit & (ushort)15);  // 0x000F
            switch(dimension)
            {
                case 3:
                    pressureUnit.Dimension = Melmevan.Calc.Dimension.n;
                    break;
                case 4:
                    pressureUnit.Dimension = Melmevan.Calc.Dimension.u;
                    break;
                case 5:
                    pressureUnit.Dimension = Melmevan.Calc.Dimension.m;
                    break;
                case 6:
                    pressureUnit.Dimension = Melmevan.Calc.Dimension.c;
                    break;
                case 7:
                    pressureUnit.Dimension = Melmevan.Calc.Dimension.d;
                    break;
                case 8:
                    pressureUnit.Dimension = Melmevan.Calc.Dimension.unity;
                    break;
                case 9:
                    pressureUnit.Dimension = Melmevan.Calc.Dimension.D;
                    break;
                case 10:
                    pressureUnit.Dimension = Melmevan.Calc.Dimension.h;
                    break;
                case 11:
                    pressureUnit.Dimension = Melmevan.Calc.Dimension.k;
                    break;
                case 12:
                    pressureUnit.Dimension = Melmevan.Calc.Dimension.M;
                    break;
                case 13:
                    pressureUnit.Dimension = Melmevan.Calc.Dimension.G;
                    break;
                default:
                    throw new Exception("unknown dimension");
            }

            // Bits 8–12 carry the base unit as 16 to 19, and bits 13–15 are not read. Example:
            // 0x110B is prefix 11 (k) and unit 17 (bar), i.e. kbar.
            byte unitCode = (byte)((binaryUnit & (ushort)0x1F00) >> 8);
            switch (unitCode)
            {
                case 16:
                    pressureUnit.Unit = BasePressureUnit.Pa;
                    break;
                case 17:
                    pressureUnit.Unit = BasePressureUnit.bar;
                    break;
                case 18:
                    pressureUnit.Unit = BasePressureUnit.MeterH2O;
                    break;
                case 19:
                    pressureUnit.Unit = BasePressureUnit.InchH2O;
                    break;
                default:
                    throw new Exception("unknown pressure unit");
            }

            return pressureUnit;
        }

        /// <summary>
        /// Any exception from Parse, including the ArgumentException for unknown text, gives false
        /// and null.
        /// </summary>
        public static bool TryParse(string unitString, out PressureUnit pressureUnit)
        {
            try
            {
                pressureUnit = PressureUnit.Parse(unitString);
                return true;
            }
            catch
            {
                pressureUnit = null;
                return false;
            }
        }

        /// <summary>
        /// Returns false and null for a prefix or unit code outside the tables in Parse(ushort).
        /// </summary>
        public static bool TryParse(ushort binaryUnit, out PressureUnit pressureUnit)
        {
            try
            {
                pressureUnit = PressureUnit.Parse(binaryUnit);
                return true;
            }
            catch
            {
                pressureUnit = null;
                return false;
            }
        }

        /// <summary>
        /// Returns the pascals in one of this unit: the base unit's pascal value times the prefix.
        /// Example: mbar gives 100000 × 1e-3 = 100, and kPa gives 1000.
        /// </summary>
        public double GetConversionFactor()
        {
            double con;
            switch (this.Unit)
            {
                case BasePressureUnit.Pa:
                    con = 1d;
                    break;
                case BasePressureUnit.bar:
                    con = 100000d;
                    break;
                case BasePressureUnit.MeterH2O:
                    con = 9806.38d;
                    break;
                case BasePressureUnit.InchH2O:
                    con = 249.082d;
                    break;
                default:
                    throw new Exception("unknown pressure unit");
            }

            switch (this.Dimension)
            {
                case Dimension.n:
                    con *= 1e-9d; //nano
                    break;
                case Dimension.u:
                    con *= 1e-6d; //micro
                    break;
                case Dimension.m:
                    con *= 1e-3d; //milli
                    break;
                case Dimension.c:
                    con *= 1e-2d; //centi
                    break;
                case Dimension.d:
                    con *= 1e-1d; //deci
                    break;
                case Dimension.unity:
                    break; //no dimension
                case Dimension.D:
                    con *= 1e1d; //deca
                    break;
                case Dimension.h:
                    con *= 1e2d; //hecto
                    break;
                case Dimension.k:
                    con *= 1e3d; //kilo
                    break;
                case Dimension.M:
                    con *= 1e6d; //Mega
                    break;
                case Dimension.G:
                    con *= 1e9d; //Giga
                    break;
                default:
                    throw new Exception("unknown dimension");
            }

            return con;
        }

        /// <summary>
        /// Instances are equal when both the base unit and the prefix match, regardless of
        /// reference.
        /// </summary>
        public bool Equals(PressureUnit other)
        {
            return (this.Unit == other.Unit) && (this.Dimension == other.Dimension);
        }

        public override string ToString()
        {
            // Plain pascal prints as "Pa", the short form that Parse maps back to unity.
            string dimension = this.Dimension == Dimension.unity ? "" : this.Dimension.ToString();
            return dimension + this.Unit;
        }

        /// <summary>
        /// Inverse of Parse(ushort): the prefix code goes in the low byte and the unit code in bits
        /// 8–12, with bits 4–7 and 13–15 left zero. For example, kbar gives 11 + (17 &lt;&lt; 8) =
        /// 0x110B.
        /// </summary>
        public ushort ToBinaryFormat()
        {
            ushort dimension;
            switch (this.Dimension)
            {
                case Dimension.n:
                    dimension = 3;
                    break;
                case Dimension.u:
                    dimension = 4;
                    break;
                case Dimension.m:
                    dimension = 5;
                    break;
                case Dimension.c:
                    dimension = 6;
                    break;
                case Dimension.d:
                    dimension = 7;
                    break;
                case Dimension.unity:
                    dimension = 8;
                    break;
                case Dimension.D:
                    dimension = 9;
                    break;
                case Dimension.h:
                    dimension = 10;
                    break;
                case Dimension.k:
                    dimension = 11;
                    break;
                case Dimension.M:
                    dimension = 12;
                    break;
                case Dimension.G:
                    dimension = 13;
                    break;
                default:
                    throw new Exception("unknown dimension");
            }

            ushort unit;
            switch (this.Unit)
            {
                case BasePressureUnit.Pa:
                    unit = 16;
                    break;
                case BasePressureUnit.bar:
                    unit = 17;
                    break;
                case BasePressureUnit.MeterH2O:
                    unit = 18;
                    break;
                case BasePressureUnit.InchH2O:
                    unit = 19;
                    break;
                default:
                    throw new Exception("Pressure unit cannot be represented in binary format.");
            }

            return (ushort)(dimension + (unit << 8));
        }
    }
}
