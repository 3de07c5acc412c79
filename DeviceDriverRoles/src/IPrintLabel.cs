/*
 * Device role that prints a label from a template name and placeholder values.
 */
using System;

using System.Collections.Generic;

namespace DeviceDriverRoles
{
    public interface IPrintLabel : IDeviceRole
    {
        void PrintLabel(String templateName, Dictionary<String, String> placeholderData);
    }
}
