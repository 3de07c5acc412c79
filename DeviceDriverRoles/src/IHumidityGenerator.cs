/*
 * Combines the roles a humidity generator offers: start and stop, initialization, set and read
 * access to temperature, flow, absolute pressure and relative humidity, and selectors for which
 * humidity and temperature kind is set and read. It adds setpoint properties, setpoint getters, a
 * port string and a running query. Each of the four selector interfaces below extends IDeviceRole,
 * so a driver can also offer them on their own.
 */
using System;

namespace DeviceDriverRoles
{
    public interface IHumidityGenerator
        : IOperationControl,
            IDeviceRole,
            ISetTemperatureSetpoint,
            IGetTemperature,
            ISetFlow,
            IGetFlow,
            ISetAbsolutePressureSetpoint,
            IGetAbsolutePressure,
            ISetRelativeHumiditySetpoint,
            IGetRelativeHumidity,
            IInitializeable,
            IHumidityGeneratorRelativeHumiditySetType,
            IHumidityGeneratorTemperatureSetType,
            IHumidityGeneratorRelativeHumidityGetType,
            IHumidityGeneratorTemperatureGetType,
            IDisposable
    {
        /// <summary>
        /// Selects saturation or chamber pressure through HumidityGeneratorPressureType.
        /// </summary>
        HumidityGeneratorPressureType PressureType { get; set; }

        double RelativeHumiditySetpoint { get; set; }

        double FlowSetpoint { get; set; }

        double SaturationTemperatureSetpoint { get; set; }

        string Port { get; set; }

        double? GetFlowSetpoint();

        double? GetRelativeHumiditySetpoint();

        double? GetAbsolutePressureSetpoint();

        double? GetTemperatureSetpoint();

        /// <returns>
        /// TRUE, if humgen is running (e.g. purge mode),
        /// FALSE, if humgen has stopped (e.g. end of purge mode)
        /// NULL, if no information about state can be retrieved.
        /// </returns>
        bool? IsRunning();
    }

    public interface IHumidityGeneratorRelativeHumiditySetType : IDeviceRole
    {
        /// <summary>
        /// Set and get kinds are separate properties, so the humidity kind written may differ from
        /// the kind read back; the same holds for temperature.
        /// </summary>
        HumidityGeneratorRelativeHumidityType RelativeHumiditySetType { get; set; }
    }

    public interface IHumidityGeneratorTemperatureSetType : IDeviceRole
    {
        HumidityGeneratorTemperatureType TemperatureSetType { get; set; }
    }

    public interface IHumidityGeneratorRelativeHumidityGetType : IDeviceRole
    {
        HumidityGeneratorRelativeHumidityType RelativeHumidityGetType { get; set; }
    }

    public interface IHumidityGeneratorTemperatureGetType : IDeviceRole
    {
        HumidityGeneratorTemperatureType TemperatureGetType { get; set; }
    }
}
