/*
 * Driver state flags: four single bits plus None, with alias names such as Busy and Measuring
 * equal to Pending.
 */
using System;

namespace DeviceDriverRoles
{
    [FlagsAttribute]
    public enum DevDriverState 
    {        
	    None = 0,        
	    Pending = 1,        
	    Complete = 2,        
	    Error = 4,        
	    Canceled = 8,
	    Initial = None,
	    Busy = Pending,
	    Measuring = Pending,
	    Ready = Complete,
	    Operational = Complete
    }
}
