/*
 * Holds the per-device I2C settings that ComHwIoWarrior reads for each transfer: address, CRC
 * calculator and flag, and master-hold timeout.
 */
using System;

namespace SensorViewer
{
    public class ComProtocolConfigI2c : ComProtocolConfig
    {
        public ComProtocolConfigI2c(CrcCalculator aCrcCalculator, bool aUseCrc, int aI2cAddress, int aMasterholdTimeoutMs)
        {
            this.CrcCalculator = aCrcCalculator;
            this.CrcUsed = aUseCrc;
            this.I2cAddress = aI2cAddress;
            this.MasterholdTimeoutMs = aMasterholdTimeoutMs;
        }

        /// <summary>
        /// Clone also clones the calculator, so it throws a NullReferenceException when
        /// CrcCalculator is null.
        /// </summary>
        public override Object Clone()
        {
            return new ComProtocolConfigI2c((CrcCalculator)this.CrcCalculator.Clone(), this.CrcUsed, this.I2cAddress, this.MasterholdTimeoutMs);
        }

        public override string ToLogString()
        {
            return "I2C Address: " + this.I2cAddress.ToString() + ", Master Hold Timeout [ms]: " + this.MasterholdTimeoutMs.ToString() + ", CRC Used: " + this.CrcUsed.ToString();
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
        /// ComHwIoWarrior shifts it left by one and sets bit 0 for reads, so values above 127 make
        /// its Convert.ToByte throw.
        /// </summary>
        public int I2cAddress
        {
            get;
            set;
        }

        /// <summary>
        /// Applied as a read timeout of at least 1000 ms; negative values make the Convert.ToUInt32
        /// in ComHwIoWarrior throw.
        /// </summary>
        public int MasterholdTimeoutMs
        {
            get;
            set;
        }
    }
}
