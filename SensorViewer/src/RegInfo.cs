using System;

namespace SensorViewer
{
    /// <summary>
    /// Class defines information about a register, e.g. name or read/write access rights.
    /// </summary>
    public class RegInfo : ICloneable
    {
        /// <summary>
        /// Read and Write are single rights; ReadWrite is a separate value, not a combination of
        /// flags.
        /// </summary>
        public enum AccRight {
            Read,
            Write,
            ReadWrite
        }

        private String _RegisterName;
        private AccRight _AccessRights;
        private uint _BitWidth;

        /// <summary>
        /// Private so that a register cannot be created without a name, access right and bit width.
        /// </summary>
        private RegInfo()
        {
        }
        
        /// <summary>
        /// The fields are read-only after construction; there are no setters.
        /// </summary>
        public RegInfo(String aName, AccRight aAccRight, uint aBitWidth)
        {
            _RegisterName = aName;
            _AccessRights = aAccRight;
            _BitWidth = aBitWidth;
        }

        /// <summary>
        /// Copies all three fields; the name is a string and strings are immutable, so sharing the
        /// reference is enough.
        /// </summary>
        public RegInfo(RegInfo aRegInfo)
        {
            _RegisterName = aRegInfo._RegisterName;
            _AccessRights = aRegInfo._AccessRights;
            _BitWidth = aRegInfo._BitWidth;
        }

        /// <summary>
        /// Creates a reference-type copy of this object.
        /// </summary>
        /// <returns>Object of exact same type.</returns>
        public Object Clone()
        {
            return new RegInfo(this);
        }

        public String RegisterName
        {
            get { return _RegisterName;  }
        }

        public AccRight AccessRights
        {
            get { return _AccessRights; }
        }

        public uint BitWidth
        {
            get { return _BitWidth; }
        }
    }
}
