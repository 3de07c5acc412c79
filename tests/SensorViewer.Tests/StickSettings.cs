namespace SensorViewer.Tests
{
    // What LoadSystem gets per product on the USB stick: the sensor's datasheet I2C address, its
    // family's CRC calculator and a 1000 ms hold timeout (ComHwIoWarrior's floor). SHT1x/7x talks
    // Sensibus at address 0; the ADS1100 fixes its own address 0x48 and uses no CRC.
    public static class StickSettings
    {
        public static ComHwConfigIoWarrior HwConfig(AppProductType aProduct)
        {
            return new ComHwConfigIoWarrior(aProduct == AppProductType.Sht1x7x
                ? ComHwConfigIoWarrior.IoWarriorInterfaceType.Sensibus
                : ComHwConfigIoWarrior.IoWarriorInterfaceType.I2C);
        }

        public static ComProtocolConfig Protocol(AppProductType aProduct)
        {
            switch (aProduct)
            {
                case AppProductType.Sdp600Series: return new ComProtocolConfigI2c(new CrcCalculatorTitan(), true, 0x40, 1000);
                case AppProductType.Sfm4100Series: return new ComProtocolConfigI2c(new CrcCalculatorTitan(), true, 0x01, 1000);
                case AppProductType.LiquidFlowSensor_SF04: return new ComProtocolConfigI2c(new CrcCalculatorTitan(), true, 0x40, 1000);
                case AppProductType.Atlas: return new ComProtocolConfigI2c(new CrcCalculatorAtlas(), true, 0x40, 1000);
                case AppProductType.Sht2x: return new ComProtocolConfigI2c(new CrcCalculatorElara(), true, 0x40, 1000);
                case AppProductType.Sts21: return new ComProtocolConfigI2c(new CrcCalculatorElara(), true, 0x4A, 1000);
                case AppProductType.Sht1x7x: return new ComProtocolConfigSensibus(new CrcCalculatorPluto(), false, 0, 0x00, 1000);
                case AppProductType.Sht3x: return new ComProtocolConfigI2c(new CrcCalculatorTaifun(), true, 0x44, 1000);
                case AppProductType.Sts3x: return new ComProtocolConfigI2c(new CrcCalculatorTaifun(), true, 0x4A, 1000);
                case AppProductType.Shtc1: return new ComProtocolConfigI2c(new CrcCalculatorTaifun(), true, 0x70, 1000);
                case AppProductType.Stsc1: return new ComProtocolConfigI2c(new CrcCalculatorTaifun(), true, 0x70, 1000);
                case AppProductType.AdcAds1100: return new ComProtocolConfigI2c(null, false, 0x48, 1000);
                case AppProductType.CO2SensorModule: return new ComProtocolConfigI2c(new CrcCalculatorZimbaCO2Module(), true, 0x61, 1000);
                default: return null;
            }
        }

        // ArielProduct has no AppProductType; it is built over an I2C stick connection directly.
        public static ComProtocolConfigI2c Ariel()
        {
            return new ComProtocolConfigI2c(new CrcCalculatorAriel(), true, 0x40, 1000);
        }
    }
}
