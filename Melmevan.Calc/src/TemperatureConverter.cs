/*
 * Converts between kelvin and degrees Celsius by subtracting or adding 273.15, so 300 K becomes
 * 26.85 °C.
 */
namespace Melmevan.Calc
{
  public class TemperatureConverter
  {
    private const double TEMP_ZERO = 273.15;

    public static double ConvertKelvinToCelsius(double kelvinValue)
    {
      return kelvinValue - TEMP_ZERO;
    }

    public static double ConvertCelsiusToKelvin(double celsiusValue)
    {
      return celsiusValue + TEMP_ZERO;
    }
  }
}
