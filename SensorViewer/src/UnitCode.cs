using System;

namespace SensorViewer
{
    /// <summary>
    /// Unit code of a measurement: prefix, unit and time base, e.g. milli + liter + per second
    /// gives "ml/s".
    /// </summary>
    public class UnitCode : ICloneable
    {
        #region Members

        private Prefix _Prefix = new Prefix();
        private Unit _Unit = new Unit();
        private TimeBase _TimeBase = new TimeBase();

        #endregion


        #region Constructor / Destructor

        public UnitCode()
        {
        }

        public UnitCode(UnitCode aUnitCode)
            : this(aUnitCode.Prefix, aUnitCode.Unit, aUnitCode.TimeBase)
        {
        }

        public UnitCode(Prefix.PrefixEnum aPrefix, Unit.UnitEnum aUnit, TimeBase.TimeBaseEnum aTimeBase)
        {
            _Prefix = new Prefix(aPrefix);
            _Unit = new Unit(aUnit);
            _TimeBase = new TimeBase(aTimeBase);
        }

        /// <summary>
        /// The parts are copied, so the caller may reuse its objects for another unit code.
        /// </summary>
        public UnitCode(Prefix aPrefix, Unit aUnit, TimeBase aTimeBase)
        {
            _Prefix = (Prefix)aPrefix.Clone();
            _Unit = (Unit)aUnit.Clone();
            _TimeBase = (TimeBase)aTimeBase.Clone();
        }

        /// <summary>
        /// Unit word according to Titan (SF04) NPD: bits 0..3 prefix, bits 4..7 time base, bits
        /// 8..12 unit, e.g. 0x0835 gives ml/s.
        /// </summary>
        public UnitCode(ushort aTitanUnitEncoding)
        {
            _Prefix = new Prefix((ushort)(aTitanUnitEncoding & 0x000F));
            _TimeBase = new TimeBase((ushort)((aTitanUnitEncoding >> 4) & 0x000F));
            _Unit = new Unit((ushort)((aTitanUnitEncoding >> 8) & 0x001F));
        }

        #endregion


        #region ICloneable Members

        public object Clone()
        {
            return new UnitCode(this);
        }

        #endregion


        #region Methodes / Properties

        public override bool Equals(object obj)
        {
            UnitCode lUnitCode = obj as UnitCode;
            if ((object)lUnitCode == null)
                return false;

            return Prefix.Equals(lUnitCode.Prefix) && Unit.Equals(lUnitCode.Unit) && TimeBase.Equals(lUnitCode.TimeBase);
        }

        public override int GetHashCode()
        {
            return Prefix.GetHashCode() ^ (Unit.GetHashCode() << 4) ^ (TimeBase.GetHashCode() << 10);
        }

        /// <summary>
        /// Unit string for log headers, e.g. "ml/s", "ls/min" or "deg C".
        /// </summary>
        public string ToUnitStringLog()
        {
            return Prefix.ToPrefixString() + Unit.ToShortStringLog() + TimeBase.ToShortString();
        }

        public override string ToString()
        {
            return Prefix.ToPrefixString() + Unit.ToShortString() + TimeBase.ToShortString();
        }

        #endregion


        #region Getter / Setter

        public Prefix Prefix
        {
            get { return _Prefix; }
            set { _Prefix = value; }
        }

        public Unit Unit
        {
            get { return _Unit; }
            set { _Unit = value; }
        }

        public TimeBase TimeBase
        {
            get { return _TimeBase; }
            set { _TimeBase = value; }
        }

        #endregion
    }
}
