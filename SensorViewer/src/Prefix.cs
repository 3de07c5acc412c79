/*
 * Represents a decimal unit prefix from nano to giga as an enum value that defaults to one. A
 * Prefix can be built from the enum, from another Prefix or from a numeric encoding, and it turns
 * into a one-letter symbol, a full name or a float factor. Equality and hash depend only on that
 * value. Val has a public setter, so unlike the measurement kinds an instance can change after
 * construction. Each conversion switch throws for a value outside the eleven named members.
 */
using System;

namespace SensorViewer
{
    public class Prefix : ICloneable
    {
        #region Types

        /// <summary>
        /// Values run from 0 for nano to 10 for giga in rising size. GetHashCode returns this
        /// number, for example 8 for kilo, so reordering members changes hashes.
        /// </summary>
        public enum PrefixEnum
        {
            nano = 0,
            micro,
            milli,
            centi,
            dezi,
            one,
            deca,
            hecto,
            kilo,
            mega,
            giga
        }

        #endregion


        #region Members

        /// <summary>
        /// The default is the neutral prefix, with an empty symbol and name and a factor of 1, so a
        /// Prefix built without arguments leaves values unscaled.
        /// </summary>
        private PrefixEnum _Val = PrefixEnum.one;

        #endregion


        #region Constructor / Destructor

        public Prefix()
        {
        }

        public Prefix(Prefix aPrefix)
        {
            Val = aPrefix.Val;
        }

        public Prefix(PrefixEnum aPrefix)
        {
            Val = aPrefix;
        }

        // Prefix encoding according to Titan (SF04) NPD
        public Prefix(ushort aTitanPrefixEncoding)
        {
            // Codes 3 to 13 map in order onto nano to giga, so a code equals the enum value plus
            // 3; for example, 11 gives kilo (8). Codes 0 to 2 and anything above 13 throw.
            switch (aTitanPrefixEncoding)
            {
                case 3:
                    this.Val = PrefixEnum.nano;
                    break;

                case 4:
                    this.Val = PrefixEnum.micro;
                    break;

                case 5:
                    this.Val = PrefixEnum.milli;
                    break;

                case 6:
                    this.Val = PrefixEnum.centi;
                    break;

                case 7:
                    this.Val = PrefixEnum.dezi;
                    break;

                case 8:
                    this.Val = PrefixEnum.one;
                    break;

                case 9:
                    this.Val = PrefixEnum.deca;
                    break;

                case 10:
                    this.Val = PrefixEnum.hecto;
                    break;

                case 11:
                    this.Val = PrefixEnum.kilo;
                    break;

                case 12:
                    this.Val = PrefixEnum.mega;
                    break;

                case 13:
                    this.Val = PrefixEnum.giga;
                    break;

                default:
                    throw new Exception("Prefix.Prefix: unknown prefix encoding (" + aTitanPrefixEncoding.ToString() + "), which is not defined in Titan (SF04) NPD.");
            }
        }

        #endregion


        #region ICloneable Members

        /// <summary>
        /// The copy constructor copies Val, an enum value, so the clone is independent of the
        /// source.
        /// </summary>
        public object Clone()
        {
            return new Prefix(this);
        }

        #endregion


        #region Methodes / Properties

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            // Only a Prefix or a subclass can be equal; any other type or null yields false.
            Prefix lPrefix = obj as Prefix;
            if ((object)lPrefix == null)
                return false;

            return (Val.Equals(lPrefix.Val));   // Return true if the fields match
        }


        public override int GetHashCode()
        {
            return Convert.ToInt32(_Val);
        }


        /// <summary>
        /// The symbol goes in front of a unit, so kilo before Pa yields "kPa". Micro uses the ASCII
        /// "u", deca uses "D", and one yields the empty string so the unit appears bare.
        /// </summary>
        public string ToPrefixString()
        {
            string lStr;
            switch (Val)
            {
                case PrefixEnum.nano:
                    lStr = "n";
                    break;

                case PrefixEnum.micro:
                    lStr = "u";
                    break;

                case PrefixEnum.milli:
                    lStr = "m";
                    break;

                case PrefixEnum.centi:
                    lStr = "c";
                    break;

                case PrefixEnum.dezi:
                    lStr = "d";
                    break;

                case PrefixEnum.one:
                    lStr = "";
                    break;

                case PrefixEnum.deca:
                    lStr = "D";
                    break;

                case PrefixEnum.hecto:
                    lStr = "h";
                    break;

                case PrefixEnum.kilo:
                    lStr = "k";
                    break;

                case PrefixEnum.mega:
                    lStr = "M";
                    break;

                case PrefixEnum.giga:
                    lStr = "G";
                    break;

                default:
                    throw new Exception("Prefix.ToPrefixString: unknown prefix enum.");
            }
            return lStr;
        }


        /// <summary>
        /// Full prefix name; one again maps to the empty string, matching ToPrefixString.
        /// </summary>
        public override string ToString()
        {
            string lStr;
            switch (Val)
            {
                case PrefixEnum.nano:
                    lStr = "nano";
                    break;

                case PrefixEnum.micro:
                    lStr = "micro";
                    break;

                case PrefixEnum.milli:
                    lStr = "milli";
                    break;

                case PrefixEnum.centi:
                    lStr = "centi";
                    break;

                case PrefixEnum.dezi:
                    lStr = "dezi";
                    break;

                case PrefixEnum.one:
                    lStr = "";
                    break;

                case PrefixEnum.deca:
                    lStr = "deca";
                    break;

                case PrefixEnum.hecto:
                    lStr = "hecto";
                    break;

                case PrefixEnum.kilo:
                    lStr = "kilo";
                    break;

                case PrefixEnum.mega:
                    lStr = "mega";
                    break;

                case PrefixEnum.giga:
                    lStr = "giga";
                    break;

                default:
                    throw new Exception("Prefix.ToPrefixString: unknown prefix enum.");
            }
            return lStr;
        }


        /// <summary>
        /// The factor is the power of ten for the prefix, for example 1E+03f for kilo. Negative
        /// powers are not exact in float: 1E-03f is about 0.0010000000475.
        /// </summary>
        public float ToFloat()
        {
            float lFloat;

            switch (Val)
            {
                case PrefixEnum.nano:
                    lFloat = 1E-09f;
                    break;

                case PrefixEnum.micro:
                    lFloat = 1E-06f;
                    break;

                case PrefixEnum.milli:
                    lFloat = 1E-03f;
                    break;

                case PrefixEnum.centi:
                    lFloat = 1E-02f;
                    break;

                case PrefixEnum.dezi:
                    lFloat = 1E-01f;
                    break;

                case PrefixEnum.one:
                    lFloat = 1E+00f;
                    break;

                case PrefixEnum.deca:
                    lFloat = 1E+01f;
                    break;

                case PrefixEnum.hecto:
                    lFloat = 1E+02f;
                    break;

                case PrefixEnum.kilo:
                    lFloat = 1E+03f;
                    break;

                case PrefixEnum.mega:
                    lFloat = 1E+06f;
                    break;

                case PrefixEnum.giga:
                    lFloat = 1E+09f;
                    break;

                default:
                    throw new Exception("Prefix.ToPrefixString: unknown prefix enum.");
            }
            return lFloat;
        }

        #endregion


        #region Getter / Setter

        /// <summary>
        /// Setting Val changes both Equals and GetHashCode, so a Prefix must not be changed while
        /// it serves as a key in a hashed collection.
        /// </summary>
        public PrefixEnum Val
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

        #endregion
    }
}
