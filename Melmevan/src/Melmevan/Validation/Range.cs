/*
 * Obsolete range guards return value when it lies between the bounds and otherwise throw
 * ArgumentOutOfRangeException named paramName, or "value" when no name is given.
 */
using System;
using System.Globalization;
using JetBrains.Annotations;

namespace Melmevan.Validation {
	[Obsolete("Use the static class 'Ensure' instead.")]
    public static class Range {
        /// <summary>
        /// Captured once when the type is initialized, so messages use the culture that was current
        /// then, not at the time of the throw.
        /// </summary>
        private static readonly CultureInfo CULTURE = CultureInfo.CurrentCulture;
        /// <summary>
        /// Unlike the Ensure versions, TCheck may be a reference type, and the message has no
        /// quotes: bounds 0 and 10 with 11 give 11 is not in range [0, 10].
        /// </summary>
        public static TCheck Inclusive<TCheck>(TCheck lowerBound, TCheck value, TCheck upperBound, [InvokerParameterName] string paramName = null) where TCheck : IComparable<TCheck> {
            if (lowerBound.CompareTo(value) <= 0
                && value.CompareTo(upperBound) <= 0) {
                return value;
            }
            var name = paramName ?? "value";
            var message = String.Format(CULTURE, "{1} is not in range [{0}, {2}]", lowerBound, value, upperBound);
            throw new ArgumentOutOfRangeException(name, message);
        }

        /// <summary>
        /// Both ends are open, so with bounds 0 and 10 the values 0 and 10 are each rejected.
        /// </summary>
        public static TCheck Exclusive<TCheck>(TCheck lowerBound, TCheck value, TCheck upperBound,
            [InvokerParameterName] string paramName = null) where TCheck : IComparable<TCheck> {
            if (lowerBound.CompareTo(value) < 0
                && value.CompareTo(upperBound) < 0) {
                return value;
            }
            var name = paramName ?? "value";
            var message = String.Format(CULTURE, "{1} is not in range ]{0}, {2}[", lowerBound, value, upperBound);
            throw new ArgumentOutOfRangeException(name, message);
        }
    }
}
