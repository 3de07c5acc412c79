/*
 * Prober height control: recipe, current and configured overdrive in micrometers, setters to zero,
 * to the configured value or to a given value, a nullable read-back, and a clearance height.
 */
namespace DeviceDriverRoles
{
    public interface IProberHeight
    {
        int RecipeOverdriveMicrometers { get; }
        int CurrentOverdriveMicrometers { get; }
        int ConfiguredOverdriveMicrometers { get; set; }
        /// <summary>
        /// Measure Z height and store the value
        /// </summary>
        void StoreCurrentZPosition();
        bool SetOverdriveToZero();
        bool SetOverdriveToConfigValue();
        bool SetOverdriveToValue(int overdriveValue);
        bool ReadOverdrive(out int? proberOverdrive);
        int ResetOverdriveToConfiguredValue();
        bool SetClearanceHeight(int clearanceHeight);                
    }
}
