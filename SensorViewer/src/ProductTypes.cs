/*
 * Enumerations naming the selectable communication hardware, the supported product families and,
 * for each family, the measurement channels it can report. The two selection enums pin each member
 * to an explicit integer and carry a DescriptionAttribute holding display text. The channel enums
 * take implicit values from zero in declaration order.
 */
namespace SensorViewer {
    /// <summary>
    /// Explicit values keep each member's integer fixed if members are reordered or added; the
    /// Description text is reflection metadata and changes neither the member name nor its value.
    /// </summary>
    public enum AppComHwType {
        [System.ComponentModel.Description("USB Sensor Stick")]
        IoWarrior = 0,
        [System.ComponentModel.Description("RS485/USB Sensor Cable")]
        SensorCable = 1
    }

    /// <summary>
    /// Values run from 0 to 18 without gaps, so a cast from int gives a named member only in that
    /// range; Enum.IsDefined can check other integers.
    /// </summary>
    public enum AppProductType {
        [System.ComponentModel.Description("SDP 6xx Series")]
        Sdp600Series = 0,
        [System.ComponentModel.Description("SFM4100 Mass Flow Meter")]
        Sfm4100Series = 1,
        [System.ComponentModel.Description("Melmevan Flow Meters (SF05 Chip)")]
        Atlas = 2,
        [System.ComponentModel.Description("Melmevan Flow Meters (SF04 Chip)")]
        Titan = 3,
        [System.ComponentModel.Description("Liquid Flow Sensor (SF04 Chip)")]
        LiquidFlowSensor_SF04 = 4,
        [System.ComponentModel.Description("Liquid Flow Sensor (SF06 Chip)")]
        LiquidFlowSensor_SF06 = 5,
        [System.ComponentModel.Description("SHT2x")]
        Sht2x = 6,
        [System.ComponentModel.Description("SHT1x/7x")] 
        Sht1x7x = 7,
        [System.ComponentModel.Description("SHTC1/SHTW2")]
        Shtc1 = 8,
        [System.ComponentModel.Description("SHT3x")]
        Sht3x = 9,
        [System.ComponentModel.Description("STS21")]
        Sts21 = 10,
        [System.ComponentModel.Description("STSC1")] 
        Stsc1 = 11,
        [System.ComponentModel.Description("STS3x")] 
        Sts3x = 12,
        [System.ComponentModel.Description("Melmevan Flow Meters (SF06 Chip)")] 
        Eris = 13,
        [System.ComponentModel.Description("DP Sensors (SDP3x/SDP8xx)")] 
        DP_Sensors_SDP3x_SDP8x = 14,
        [System.ComponentModel.Description("Gas Flow Sensor (SF06 Chip)")] 
        Gasflow_Sensors_SF06 = 15,
        [System.ComponentModel.Description("Voltmeter with ADS1100")]
        AdcAds1100 = 16,
        [System.ComponentModel.Description("Melmevan Gasmeter EvalKit (SGMxxxx)")]
        GasmeterReferenceDesign = 17,
        [System.ComponentModel.Description("CO2 Sensor Module")]
        CO2SensorModule = 18,
    }

    /// <summary>
    /// These channel enums have no explicit values, so inserting a member shifts the integer of
    /// every member after it, which matters wherever a channel is stored or compared as a number.
    /// </summary>
    public enum ScErisProdMeasureID {
        FlowMeasLin,
        TempMeasLin,
        Custom
    }

    public enum ScDpSensorsSDP3xSDP8xxProdMeasureID {
        FlowMeasLin,
        TempMeasLin,
        Custom
    }

    public enum ScLiquiFlowProdMeasureID {
        FlowMeasLin,
        FlowMeasTickRaw,
        TempMeasLinCelsius,
        TempMeasTickRaw
    }

    public enum ScGasFlowTitanProdMeasureID {
        FlowMeasLin,
        FlowMeasTickRaw,
        TempMeasLinKelvin,
        TempMeasTickRaw,
    }
    
    public enum AtlasProdMeasureID {
        FlowMeasDefaultMA16,
        FlowMeasDefaultMA8,
        FlowMeasDefault,
        FlowMeasRaw,
        FlowMeasLin,
        TempMeasRaw,
        TempMeasLinC,
        TempMeasLinF,
    }    
    
    public enum ArielProdMeasureID {
        PressMeasLinPa,
        PressMeasTickLin,
        PressMeasTickRaw,
        TempMeasLinC,
        TempMeasLinF,
        TempMeasTickRaw,
    }

    public enum TitanProdMeasureID {
        FlowMeasTickRaw,
        TempMeasTickRaw,
        TempMeasLinCelsius,
        TempMeasLinFahrenheit,
        VddMeasTickRaw,
        VddMeasLin,
        FlowMeasLin,
    }

    /// <summary>
    /// Several channel enums share identical member names, yet each is a distinct type, so a value
    /// of one does not convert implicitly to another and mapping between them must go by name or by
    /// cast.
    /// </summary>
    public enum Sts2xProdMeasureID {
        TempMeasCelsius,
        TempMeasFahrenheit,
        TempMeasTickST,
    }

    public enum ElaraProdMeasureID {
        TempMeasCelsius,
        TempMeasFahrenheit,
        TempMeasTickST,
        HumiMeasPercentRH,
        HumiMeasTickSRH
    }

    public enum Sts3xProdMeasureID {
        TempMeasCelsius,
        TempMeasFahrenheit,
        TempMeasTickST,
    }

    public enum TaifunProdMeasureID {
        TempMeasCelsius,
        TempMeasFahrenheit,
        TempMeasTickST,
        HumiMeasPercentRH,
        HumiMeasTickSRH
    }

    public enum MonsunProdMeasureID {
        TempMeasCelsius,
        TempMeasFahrenheit,
        TempMeasTickST,
        HumiMeasPercentRH,
        HumiMeasTicksRH
    }

    public enum PlutoProdMeasureID {
        TempMeasCelsius,
        TempMeasFahrenheit,
        TempMeasTick,
        HumiMeasPercentRH,
        HumiMeasTick,
    }

    /// <summary>
    /// Nine channels numbered 0 to 8; the GasRec_ members sit at 4 through 7, between the volume
    /// entries and UsedGas.
    /// </summary>
    public enum ShdlcGasMeterRefDesignProdMeasureID {
        FlowDevice,
        FlowUser,
        VolumeDevice,
        VolumeUser,
        GasRec_K,
        GasRec_CF,
        GasRec_CFF,
        GasRec_LUT,
        UsedGas
    }

    public enum TitanSdp6xxProdMeasureID {
        DpMeasTickRaw,
        DpMeasLinPa,
        DpMeasLinInchWater
    }

    /// <summary>
    /// Member order matches the out-parameter order of ZimbaCO2Sensor.ReadMeasuredValue, not the
    /// order the values arrive in the reply, where CO2 comes first and pressure fourth.
    /// </summary>
    public enum ZimbaCO2SensorProdMeasureID {
        PressurePa,
        TemperatureC,
        HumidityPercent,
        CO2ConcentrationPpm,
        PeakCo2,
        PeakRef
    }
    
    public enum Ads1100VoltmeterProdMeasID {
         VoltageNormalized,
         VoltagePercent,
         Voltage
    }
}
