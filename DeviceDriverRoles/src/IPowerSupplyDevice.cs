namespace DeviceDriverRoles
{
    /// <summary>
    /// Powersupply with output on off
    /// </summary>
    public interface IPowerSupplyDevice : ISetVoltage, IDeviceRole, ISetCurrentLimit, IGetVoltageAndCurrent, IGetVoltage, IGetCurrent, System.IDisposable
    {
        /// <summary>
        /// Turns the power supply output on or off.
        /// </summary>
        void OutputOn();
        void OutputOff();
        void Reset();
    }
}
