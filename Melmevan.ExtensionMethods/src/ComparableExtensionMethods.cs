using System;

namespace Melmevan.ExtensionMethods
{
    /// <summary>
    ///     This class contains extension methods for all types that implement IComparable.
    /// </summary>
    public static class ComparableExtensionMethods
    {
        /// <summary>
        ///     Clamps <paramref name="val" /> to be between <paramref name="min" /> and <paramref name="max" />.
        ///     Returns the modified <paramref name="val" />, and an <paramref name="inRange" /> value that indicates whether
        ///     <paramref name="val" /> was already within the given range or not.
        /// </summary>
        /// <typeparam name="T">The type of the given value. Must already implement <see cref="IComparable" />.</typeparam>
        /// <param name="val">The value to clamp into the given min/max range.</param>
        /// <param name="min">The minimum valid value.</param>
        /// <param name="max">The maximum valid value.</param>
        /// <param name="inRange">
        ///     Specifices if the value was already in range or not. This value is set to false if the value was
        ///     clamped and was not already in range.
        /// </param>
        /// <returns></returns>
        public static T Clamp<T>(
            this T val,
            T min,
            T max,
            out bool inRange) where T : IComparable<T>
        {
            // The min check runs first, so if min exceeds max a value below min returns min
            // without ever comparing to max.
            if (val.CompareTo(min) < 0)
            {
                inRange = false;
                return min;
            }
            // Bounds are inclusive: a value equal to min or max counts as in range and is returned
            // unchanged.
            if (val.CompareTo(max) > 0)
            {
                inRange = false;
                return max;
            }
            inRange = true;
            return val;
        }
    }
}
