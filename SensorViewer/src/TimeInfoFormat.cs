/*
 * Two-way choice of time information; Absolute is 0 and so is the default value.
 */
namespace SensorViewer
{
    public enum TimeInfoFormat { 
    	Absolute,
    	Relative
    };
}
