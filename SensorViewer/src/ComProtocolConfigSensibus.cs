/*
 * Holds the Sensibus settings used for each transfer: an address and command that ComHwIoWarrior
 * packs into one byte, the CRC calculator and flag, and a master-hold timeout.
 */
using System;

namespace SensorViewer
{
    public class ComProtocolConfigSensibus : ComProtocolConfig
    {
        public ComProtocolConfigSensibus(CrcCalculator aCrcCalculator, bool aUseCrc, int aSensibusAddress, byte aSensibusCommand, int aMasterholdTimeoutMs)
        {
            this.CrcCalculator = aCrcCalculator;
            this.CrcUsed = aUseCrc;
            this.SensibusAddress = aSensibusAddress;
            this.SensibusCommand = aSensibusCommand;
            this.MasterholdTimeoutMs = aMasterholdTimeoutMs;
        }

        /// <summary>
        /// The calculator is cloned as well, so a null CrcCalculator makes Clone throw a
        /// NullReferenceException.
        /// </summary>
        public override Object Clone()
        {
            return new ComProtocolConfigSensibus((CrcCalculator)this.CrcCalculator.Clone(), this.CrcUsed, this.SensibusAddress, SensibusCommand, this.MasterholdTimeoutMs);
        }

        public override string ToLogString()
        {
            return "Sensibus Address: " + this.SensibusAddress.ToString() + ", Master Hold Timeout [ms]: " + this.MasterholdTimeoutMs.ToString() + ", CRC Used: " + this.CrcUsed.ToString();
        }

        public CrcCalculator CrcCalculator
        {
            get;
            set;
        }

        public bool CrcUsed
        {
            get;
            set;
        }

        /// <summary>
        /// Placed in the top three bits of the command byte: transmit drops any higher bits through
        /// a byte cast, while receive throws for values of 8 or more.
        /// </summary>
        public int SensibusAddress
        {
            get;
            set;
        }

        /// <summary>
        /// Only its low five bits are sent; the top three are masked off to make room for the
        /// address.
        /// </summary>
        public byte SensibusCommand
        {
            get;
            set;
        }

        public int MasterholdTimeoutMs
        {
            get;
            set;
        }
    }
}
