using System;
using System.ComponentModel;
using System.Reflection;

namespace SensorViewer
{
    public static class EnumHelper
    {
        /// <summary>
        /// Returns the text of the member's [Description] attribute, or the member name if it has
        /// none.
        /// </summary>
        public static string GetDescription(this Enum aValue)
        {
            FieldInfo lField = aValue.GetType().GetField(aValue.ToString());
            if (lField != null)
            {
                DescriptionAttribute[] lAttributes = (DescriptionAttribute[])lField.GetCustomAttributes(typeof(DescriptionAttribute), false);
                if (lAttributes.Length > 0)
                    return lAttributes[0].Description;
            }
            return aValue.ToString();
        }
    }
}
