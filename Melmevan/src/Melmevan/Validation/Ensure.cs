/*
 * Guards method arguments: each public Ensure... method checks one condition and hands the
 * argument back, so a check can wrap an assignment or a call in one expression. Each check comes
 * as four overloads that funnel into one another. The shortest passes a null name and
 * ValidationHelper.NoOp. The name-only one adds the name. The Func<string> one adapts its message
 * through ValidationHelper.IgnoreDefaultMessage. The Func<string, string> one picks a Validate
 * method and runs it through EnsureCondition or EnsureRange, which return the argument unchanged,
 * so any failure comes from Validate. Below these sit obsolete checks that throw on their own.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using JetBrains.Annotations;

namespace Melmevan.Validation {
    /// <summary>
    /// Holds no state of its own apart from the read-only CULTURE field used by the obsolete range
    /// checks.
    /// </summary>
    public static class Ensure {

		/// <summary>
		/// Shortest null check: the validator receives null for the name and ValidationHelper.NoOp
		/// as the message callback, so whatever it reports has no caller-supplied name or text to
		/// draw on.
		/// </summary>
		[NotNull]
	    [Pure]
        public static TParam EnsureIsNotNull<TParam>([CanBeNull] TParam parameter) where TParam : class {
            return EnsureIsNotNull(parameter, null, ValidationHelper.NoOp);
        }

		/// <summary>
		/// Forwards the caller's name but still uses ValidationHelper.NoOp for the message, giving
		/// the same path as the shortest overload apart from the name.
		/// </summary>
		[NotNull]
		[Pure]
		public static TParam EnsureIsNotNull<TParam>([CanBeNull] TParam parameter, [InvokerParameterName] string parameterName) where TParam : class {
			return EnsureIsNotNull(parameter, parameterName, ValidationHelper.NoOp);
		}

		/// <summary>
		/// Adapts a message factory that takes no input to the Func&lt;string, string&gt; shape the
		/// validators expect, through ValidationHelper.IgnoreDefaultMessage; the factory is handed
		/// on as a delegate rather than evaluated in this method.
		/// </summary>
		[NotNull]
		[Pure]
		public static TParam EnsureIsNotNull<TParam>([CanBeNull] TParam parameter, [InvokerParameterName] string parameterName, Func<string> customMessage) where TParam : class {
			return EnsureIsNotNull(parameter, parameterName, ValidationHelper.IgnoreDefaultMessage(customMessage));
		}

		/// <summary>
		/// Terminal overload: runs Validate.ValidateIsNotNull with the name and message callback,
		/// then returns the same reference, so the [NotNull] mark on the result rests on that
		/// validator rejecting null.
		/// </summary>
		[NotNull]
		[Pure]
		public static TParam EnsureIsNotNull<TParam>([CanBeNull] TParam parameter, [InvokerParameterName] string parameterName, Func<string, string> customMessage) where TParam : class {
			return EnsureCondition(parameter, Validate.ValidateIsNotNull, parameterName, customMessage);
		}

		/// <summary>
		/// Same four-step chain as EnsureIsNotNull, restricted to strings.
		/// </summary>
		[NotNull]
		[Pure]
		public static string EnsureIsNotNullOrEmpty([CanBeNull] string parameter) {
			return EnsureIsNotNullOrEmpty(parameter, null, ValidationHelper.NoOp);
		}

		[NotNull]
		[Pure]
		public static string EnsureIsNotNullOrEmpty([CanBeNull] string parameter, [InvokerParameterName] string parameterName) {
			return EnsureIsNotNullOrEmpty(parameter, parameterName, ValidationHelper.NoOp);
		}

		[NotNull]
		[Pure]
		public static string EnsureIsNotNullOrEmpty([CanBeNull] string parameter, [InvokerParameterName] string parameterName, Func<string> customMessage) {
			return EnsureIsNotNullOrEmpty(parameter, parameterName, ValidationHelper.IgnoreDefaultMessage(customMessage));
		}

		/// <summary>
		/// Ends in Validate.ValidateIsNotNullOrEmpty; the string comes back exactly as passed,
		/// neither trimmed nor copied into a new value.
		/// </summary>
		[NotNull]
		[Pure]
		public static string EnsureIsNotNullOrEmpty([CanBeNull] string parameter, [InvokerParameterName] string parameterName, Func<string, string> customMessage) {
			return EnsureCondition(parameter, Validate.ValidateIsNotNullOrEmpty, parameterName, customMessage);
		}

        /// <summary>
        /// Same chain again, ending in the whitespace variant of the string validator.
        /// </summary>
        [NotNull]
        [Pure]
        public static string EnsureIsNotNullOrWhiteSpace([CanBeNull] string parameter) {
            return EnsureIsNotNullOrWhiteSpace(parameter, null, ValidationHelper.NoOp);
        }

		[NotNull]
		[Pure]
		public static string EnsureIsNotNullOrWhiteSpace([CanBeNull] string parameter, [InvokerParameterName] string parameterName) {
			return EnsureIsNotNullOrWhiteSpace(parameter, parameterName, ValidationHelper.NoOp);
		}

		[NotNull]
		[Pure]
		public static string EnsureIsNotNullOrWhiteSpace([CanBeNull] string parameter, [InvokerParameterName] string parameterName, Func<string> customMessage) {
			return EnsureIsNotNullOrWhiteSpace(parameter, parameterName, ValidationHelper.IgnoreDefaultMessage(customMessage));
		}

		/// <summary>
		/// A string that passes is returned as given, so surrounding whitespace such as in " a "
		/// survives the check.
		/// </summary>
		[NotNull]
		[Pure]
		public static string EnsureIsNotNullOrWhiteSpace([CanBeNull] string parameter, [InvokerParameterName] string parameterName, Func<string, string> customMessage) {
			return EnsureCondition(parameter, Validate.ValidateIsNotNullOrWhiteSpace, parameterName, customMessage);
		}

		/// <summary>
		/// Returns the Nullable&lt;TParam&gt; itself, not the unwrapped TParam, so callers still
		/// read .Value after the check; the struct constraint keeps reference types out and leaves
		/// them to EnsureIsNotNull.
		/// </summary>
		public static TParam? EnsureHasValue<TParam>(TParam? parameter) where TParam : struct {
			return EnsureHasValue(parameter, null, ValidationHelper.NoOp);
		}

		public static TParam? EnsureHasValue<TParam>(TParam? parameter, [InvokerParameterName] string parameterName) where TParam : struct {
			return EnsureHasValue(parameter, parameterName, ValidationHelper.NoOp);
		}

		public static TParam? EnsureHasValue<TParam>(TParam? parameter, [InvokerParameterName] string parameterName, Func<string> customMessage) where TParam : struct {
			return EnsureHasValue(parameter, parameterName, ValidationHelper.IgnoreDefaultMessage(customMessage));
		}

		/// <summary>
		/// Terminal overload for nullable structs, running Validate.ValidateHasValue before
		/// returning the nullable unchanged.
		/// </summary>
		public static TParam? EnsureHasValue<TParam>(TParam? parameter, [InvokerParameterName] string parameterName, Func<string, string> customMessage) where TParam : struct {
			return EnsureCondition(parameter, Validate.ValidateHasValue, parameterName, customMessage);
		}

		/// <summary>
		/// Comparison checks take the bound as a second argument and go through the two-value
		/// EnsureCondition, which hands parameter and bound to the Validate method and returns the
		/// parameter, never the bound: EnsureIsGreaterThan(5, 3) yields 5 whenever the validator
		/// lets it through.
		/// </summary>
		public static TParam EnsureIsGreaterThan<TParam>(TParam parameter, TParam minimum) where TParam : struct, IComparable<TParam> {
			return EnsureIsGreaterThan<TParam>(parameter, minimum, null, ValidationHelper.NoOp);
		}

		public static TParam EnsureIsGreaterThan<TParam>(TParam parameter, TParam minimum, [InvokerParameterName] string parameterName) where TParam : struct, IComparable<TParam> {
			return EnsureIsGreaterThan(parameter, minimum, parameterName, ValidationHelper.NoOp);
		}

		public static TParam EnsureIsGreaterThan<TParam>(TParam parameter, TParam minimum, [InvokerParameterName] string parameterName, Func<string> customMessage) where TParam : struct, IComparable<TParam> {
			return EnsureIsGreaterThan(parameter, minimum, parameterName, ValidationHelper.IgnoreDefaultMessage(customMessage));
		}

		/// <summary>
		/// Whether an equal value passes is settled by Validate.ValidateIsGreaterThan; this method
		/// adds no comparison of its own.
		/// </summary>
		public static TParam EnsureIsGreaterThan<TParam>(TParam parameter, TParam minimum, [InvokerParameterName] string parameterName, Func<string, string> customMessage) where TParam : struct, IComparable<TParam> {
			return EnsureCondition(parameter, minimum, Validate.ValidateIsGreaterThan, parameterName, customMessage);
		}

		/// <summary>
		/// Same shape as EnsureIsGreaterThan, with the bound again named minimum.
		/// </summary>
		public static TParam EnsureIsGreaterThanOrEqualsTo<TParam>(TParam parameter, TParam minimum) where TParam : struct, IComparable<TParam> {
			return EnsureIsGreaterThanOrEqualsTo(parameter, minimum, null, ValidationHelper.NoOp);
		}

		public static TParam EnsureIsGreaterThanOrEqualsTo<TParam>(TParam parameter, TParam minimum, [InvokerParameterName] string parameterName) where TParam : struct, IComparable<TParam> {
			return EnsureIsGreaterThanOrEqualsTo(parameter, minimum, parameterName, ValidationHelper.NoOp);
		}

		public static TParam EnsureIsGreaterThanOrEqualsTo<TParam>(TParam parameter, TParam minimum, [InvokerParameterName] string parameterName, Func<string> customMessage) where TParam : struct, IComparable<TParam> {
			return EnsureIsGreaterThanOrEqualsTo(parameter, minimum, parameterName, ValidationHelper.IgnoreDefaultMessage(customMessage));
		}

		/// <summary>
		/// The boundary rule for an equal value lives in Validate.ValidateIsGreaterThanOrEqualsTo.
		/// </summary>
		public static TParam EnsureIsGreaterThanOrEqualsTo<TParam>(TParam parameter, TParam minimum, [InvokerParameterName] string parameterName, Func<string, string> customMessage) where TParam : struct, IComparable<TParam> {
			return EnsureCondition(parameter, minimum, Validate.ValidateIsGreaterThanOrEqualsTo, parameterName, customMessage);
		}

		/// <summary>
		/// Upper-bound counterpart of the greater-than checks; the bound is named maximum and the
		/// parameter is returned.
		/// </summary>
		public static TParam EnsureIsLessThan<TParam>(TParam parameter, TParam maximum) where TParam : struct, IComparable<TParam> {
			return EnsureIsLessThan<TParam>(parameter, maximum, null, ValidationHelper.NoOp);
		}

		public static TParam EnsureIsLessThan<TParam>(TParam parameter, TParam maximum, [InvokerParameterName] string parameterName) where TParam : struct, IComparable<TParam> {
			return EnsureIsLessThan(parameter, maximum, parameterName, ValidationHelper.NoOp);
		}

		public static TParam EnsureIsLessThan<TParam>(TParam parameter, TParam maximum, [InvokerParameterName] string parameterName, Func<string> customMessage) where TParam : struct, IComparable<TParam> {
			return EnsureIsLessThan(parameter, maximum, parameterName, ValidationHelper.IgnoreDefaultMessage(customMessage));
		}

		public static TParam EnsureIsLessThan<TParam>(TParam parameter, TParam maximum, [InvokerParameterName] string parameterName, Func<string, string> customMessage) where TParam : struct, IComparable<TParam> {
			return EnsureCondition(parameter, maximum, Validate.ValidateIsLessThan, parameterName, customMessage);
		}

		/// <summary>
		/// Same chain as EnsureIsLessThan, differing only in the Validate method reached at the
		/// end.
		/// </summary>
		public static TParam EnsureIsLessThanOrEqualsTo<TParam>(TParam parameter, TParam maximum) where TParam : struct, IComparable<TParam> {
			return EnsureIsLessThanOrEqualsTo(parameter, maximum, null, ValidationHelper.NoOp);
		}

		public static TParam EnsureIsLessThanOrEqualsTo<TParam>(TParam parameter, TParam maximum, [InvokerParameterName] string parameterName) where TParam : struct, IComparable<TParam> {
			return EnsureIsLessThanOrEqualsTo(parameter, maximum, parameterName, ValidationHelper.NoOp);
		}

		public static TParam EnsureIsLessThanOrEqualsTo<TParam>(TParam parameter, TParam maximum, [InvokerParameterName] string parameterName, Func<string> customMessage) where TParam : struct, IComparable<TParam> {
			return EnsureIsLessThanOrEqualsTo(parameter, maximum, parameterName, ValidationHelper.IgnoreDefaultMessage(customMessage));
		}

		public static TParam EnsureIsLessThanOrEqualsTo<TParam>(TParam parameter, TParam maximum, [InvokerParameterName] string parameterName, Func<string, string> customMessage) where TParam : struct, IComparable<TParam> {
			return EnsureCondition(parameter, maximum, Validate.ValidateIsLessThanOrEqualsTo, parameterName, customMessage);
		}

		/// <summary>
		/// Range checks take their arguments in reading order (lower bound, value, upper bound) to
		/// match the interval they describe. Swapping the value and a bound still compiles because
		/// all three share TParam, so argument order must be kept by hand. The four range variants
		/// differ only in which Validate method EnsureRange runs.
		/// </summary>
		public static TParam EnsureInRangeIncludeLowerIncludeUpper<TParam>(TParam lowerBound, TParam value, TParam upperBound) where TParam : struct, IComparable<TParam> {
			return EnsureInRangeIncludeLowerIncludeUpper(lowerBound, value, upperBound, null, ValidationHelper.NoOp);
		}

		public static TParam EnsureInRangeIncludeLowerIncludeUpper<TParam>(TParam lowerBound, TParam value, TParam upperBound, [InvokerParameterName] string parameterName) where TParam : struct, IComparable<TParam> {
			return EnsureInRangeIncludeLowerIncludeUpper(lowerBound, value, upperBound, parameterName, ValidationHelper.NoOp);
		}

		public static TParam EnsureInRangeIncludeLowerIncludeUpper<TParam>(TParam lowerBound, TParam value, TParam upperBound, [InvokerParameterName] string parameterName, Func<string> customMessage) where TParam : struct, IComparable<TParam> {
			return EnsureInRangeIncludeLowerIncludeUpper(lowerBound, value, upperBound, parameterName, ValidationHelper.IgnoreDefaultMessage(customMessage));
		}

		/// <summary>
		/// EnsureRange returns the middle argument, so EnsureInRangeIncludeLowerIncludeUpper(1, 5,
		/// 10) yields 5 once the validator accepts it, never one of the bounds.
		/// </summary>
		public static TParam EnsureInRangeIncludeLowerIncludeUpper<TParam>(TParam lowerBound, TParam value, TParam upperBound, [InvokerParameterName] string parameterName, Func<string, string> customMessage) where TParam : struct, IComparable<TParam> {
			return EnsureRange(lowerBound, value, upperBound, Validate.ValidateInRangeIncludeLowerIncludeUpper, parameterName, customMessage);
		}

		/// <summary>
		/// Variant whose Validate method is named for a closed lower end and an open upper end.
		/// </summary>
		public static TParam EnsureInRangeIncludeLowerExcludeUpper<TParam>(TParam lowerBound, TParam value, TParam upperBound) where TParam : struct, IComparable<TParam> {
			return EnsureInRangeIncludeLowerExcludeUpper(lowerBound, value, upperBound, null, ValidationHelper.NoOp);
		}

		public static TParam EnsureInRangeIncludeLowerExcludeUpper<TParam>(TParam lowerBound, TParam value, TParam upperBound, [InvokerParameterName] string parameterName) where TParam : struct, IComparable<TParam> {
			return EnsureInRangeIncludeLowerExcludeUpper(lowerBound, value, upperBound, parameterName, ValidationHelper.NoOp);
		}

		public static TParam EnsureInRangeIncludeLowerExcludeUpper<TParam>(TParam lowerBound, TParam value, TParam upperBound, [InvokerParameterName] string parameterName, Func<string> customMessage) where TParam : struct, IComparable<TParam> {
			return EnsureInRangeIncludeLowerExcludeUpper(lowerBound, value, upperBound, parameterName, ValidationHelper.IgnoreDefaultMessage(customMessage));
		}

		public static TParam EnsureInRangeIncludeLowerExcludeUpper<TParam>(TParam lowerBound, TParam value, TParam upperBound, [InvokerParameterName] string parameterName, Func<string, string> customMessage) where TParam : struct, IComparable<TParam> {
			return EnsureRange(lowerBound, value, upperBound, Validate.ValidateInRangeIncludeLowerExcludeUpper, parameterName, customMessage);
		}

		/// <summary>
		/// Variant whose Validate method is named for an open lower end and a closed upper end.
		/// </summary>
		public static TParam EnsureInRangeExcludeLowerIncludeUpper<TParam>(TParam lowerBound, TParam value, TParam upperBound) where TParam : struct, IComparable<TParam> {
			return EnsureInRangeExcludeLowerIncludeUpper(lowerBound, value, upperBound, null,  ValidationHelper.NoOp);
		}

		public static TParam EnsureInRangeExcludeLowerIncludeUpper<TParam>(TParam lowerBound, TParam value, TParam upperBound, [InvokerParameterName] string parameterName) where TParam : struct, IComparable<TParam> {
			return EnsureInRangeExcludeLowerIncludeUpper(lowerBound, value, upperBound, parameterName, ValidationHelper.NoOp);
		}

		public static TParam EnsureInRangeExcludeLowerIncludeUpper<TParam>(TParam lowerBound, TParam value, TParam upperBound, [InvokerParameterName] string parameterName, Func<string> customMessage) where TParam : struct, IComparable<TParam> {
			return EnsureInRangeExcludeLowerIncludeUpper(lowerBound, value, upperBound, parameterName, ValidationHelper.IgnoreDefaultMessage(customMessage));
		}

		public static TParam EnsureInRangeExcludeLowerIncludeUpper<TParam>(TParam lowerBound, TParam value, TParam upperBound, [InvokerParameterName] string parameterName, Func<string, string> customMessage) where TParam : struct, IComparable<TParam> {
			return EnsureRange(lowerBound, value, upperBound, Validate.ValidateInRangeExcludeLowerIncludeUpper, parameterName, customMessage);
		}

		/// <summary>
		/// Variant whose Validate method is named for open ends on both sides.
		/// </summary>
		public static TParam EnsureInRangeExcludeLowerExcludeUpper<TParam>(TParam lowerBound, TParam value, TParam upperBound) where TParam : struct, IComparable<TParam> {
			return EnsureInRangeExcludeLowerExcludeUpper(lowerBound, value, upperBound, null, ValidationHelper.NoOp);
		}

		public static TParam EnsureInRangeExcludeLowerExcludeUpper<TParam>(TParam lowerBound, TParam value, TParam upperBound, [InvokerParameterName] string parameterName) where TParam : struct, IComparable<TParam> {
			return EnsureInRangeExcludeLowerExcludeUpper(lowerBound, value, upperBound, parameterName, ValidationHelper.NoOp);
		}

		public static TParam EnsureInRangeExcludeLowerExcludeUpper<TParam>(TParam lowerBound, TParam value, TParam upperBound, [InvokerParameterName] string parameterName, Func<string> customMessage) where TParam : struct, IComparable<TParam> {
			return EnsureInRangeExcludeLowerExcludeUpper(lowerBound, value, upperBound, parameterName, ValidationHelper.IgnoreDefaultMessage(customMessage));
		}

		public static TParam EnsureInRangeExcludeLowerExcludeUpper<TParam>(TParam lowerBound, TParam value, TParam upperBound, [InvokerParameterName] string parameterName, Func<string, string> customMessage) where TParam : struct, IComparable<TParam> {
			return EnsureRange(lowerBound, value, upperBound, Validate.ValidateInRangeExcludeLowerExcludeUpper, parameterName, customMessage);
		}

		/// <summary>
		/// Returns the bool it was given, so the value the validator accepted flows straight back
		/// to the caller.
		/// </summary>
		public static bool EnsureIsTrue(bool parameter) {
			return EnsureIsTrue(parameter, null, ValidationHelper.NoOp);
		}

		public static bool EnsureIsTrue(bool parameter, [InvokerParameterName] string parameterName) {
			return EnsureIsTrue(parameter, parameterName, ValidationHelper.NoOp);
		}

		public static bool EnsureIsTrue(bool parameter, [InvokerParameterName] string parameterName, Func<string> customMessage) {
			return EnsureIsTrue(parameter, parameterName, ValidationHelper.IgnoreDefaultMessage(customMessage));
		}

		public static bool EnsureIsTrue(bool parameter, [InvokerParameterName] string parameterName, Func<string, string> customMessage) {
			return EnsureCondition(parameter, Validate.ValidateIsTrue, parameterName, customMessage);
		}

		/// <summary>
		/// Mirror of EnsureIsTrue, ending in Validate.ValidateIsFalse.
		/// </summary>
		public static bool EnsureIsFalse(bool parameter) {
			return EnsureIsFalse(parameter, null, ValidationHelper.NoOp);
		}

		public static bool EnsureIsFalse(bool parameter, [InvokerParameterName] string parameterName) {
			return EnsureIsFalse(parameter, parameterName, ValidationHelper.NoOp);
		}

		public static bool EnsureIsFalse(bool parameter, [InvokerParameterName] string parameterName, Func<string> customMessage) {
			return EnsureIsFalse(parameter, parameterName, ValidationHelper.IgnoreDefaultMessage(customMessage));
		}

		public static bool EnsureIsFalse(bool parameter, [InvokerParameterName] string parameterName, Func<string, string> customMessage) {
			return EnsureCondition(parameter, Validate.ValidateIsFalse, parameterName, customMessage);
		}

		/// <summary>
		/// Regex checks pass the Regex as the second value into the two-value EnsureCondition. The
		/// string is returned, not a Match, so a caller needing groups must run the regex again.
		/// </summary>
		public static string EnsureMatches(string parameter, Regex regex) {
			return EnsureMatches(parameter, regex, null, ValidationHelper.NoOp);
		}

		public static string EnsureMatches(string parameter, Regex regex, [InvokerParameterName] string parameterName) {
			return EnsureMatches(parameter, regex, parameterName, ValidationHelper.NoOp);
		}

		public static string EnsureMatches(string parameter, Regex regex, [InvokerParameterName] string parameterName, Func<string> customMessage) {
			return EnsureMatches(parameter, regex, parameterName, ValidationHelper.IgnoreDefaultMessage(customMessage));
		}

		public static string EnsureMatches(string parameter, Regex regex, [InvokerParameterName] string parameterName, Func<string, string> customMessage) {
			return EnsureCondition(parameter, regex, Validate.ValidateMatches, parameterName, customMessage);
		}

		/// <summary>
		/// Negative counterpart of EnsureMatches, ending in Validate.ValidateDoesNotMatch and
		/// likewise returning the string.
		/// </summary>
		public static string EnsureDoesNotMatch(string parameter, Regex regex) {
			return EnsureDoesNotMatch(parameter, regex, null, ValidationHelper.NoOp);
		}

		public static string EnsureDoesNotMatch(string parameter, Regex regex, [InvokerParameterName] string parameterName) {
			return EnsureDoesNotMatch(parameter, regex, parameterName, ValidationHelper.NoOp);
		}

		public static string EnsureDoesNotMatch(string parameter, Regex regex, [InvokerParameterName] string parameterName, Func<string> customMessage) {
			return EnsureDoesNotMatch(parameter, regex, parameterName, ValidationHelper.IgnoreDefaultMessage(customMessage));
		}

		public static string EnsureDoesNotMatch(string parameter, Regex regex, [InvokerParameterName] string parameterName, Func<string, string> customMessage) {
			return EnsureCondition(parameter, regex, Validate.ValidateDoesNotMatch, parameterName, customMessage);
		}

		/// <summary>
		/// Core of the single-value checks: the validator is an Action and cannot hand back a
		/// verdict, so a failed check can only stop the return by throwing. Taking the validator as
		/// a parameter lets one helper serve every Validate method of this shape.
		/// </summary>
		private static TParam EnsureCondition<TParam>(TParam param, Action<TParam, string, Func<string, string>> condition, string parameterName, Func<string, string> customMessage) {
			condition(param, parameterName, customMessage);
			return param;
		}

		/// <summary>
		/// Two-value variant: the extra value, a bound or a Regex, goes only to the validator, and
		/// param alone is returned.
		/// </summary>
		private static TParam EnsureCondition<TParam, TValue>(TParam param, TValue value, Action<TParam, TValue, string, Func<string, string>> condition, string parameterName, Func<string, string> customMessage) {
			condition(param, value, parameterName, customMessage);
			return param;
		}

		/// <summary>
		/// Range variant: the parameters named leftBound and rightBound hold the lower and upper
		/// bound passed by callers. They go only to the validator, and the middle argument is
		/// returned.
		/// </summary>
		private static TParam EnsureRange<TParam>(TParam leftBound, TParam value, TParam rightBound, Action<TParam, TParam, TParam, string, Func<string, string>> rangeCheck, string parameterName, Func<string, string> customMessage) {
			rangeCheck(leftBound, value, rightBound, parameterName, customMessage);
			return value;
		}

		/* LEGACY: Do not use */


	    private static readonly CultureInfo CULTURE = CultureInfo.InvariantCulture;

		/// <summary>
		/// The obsolete checks below throw on their own instead of going through Validate.
		/// IsNotNull throws ArgumentNullException named by parameterName, or by "parameter" when no
		/// name is given, and returns a non-null reference unchanged.
		/// </summary>
		[NotNull]
		[Obsolete("Use Ensure.EnsureIsNotNull() instead")]
		[Pure]
		public static TParam IsNotNull<TParam>([CanBeNull] TParam parameter, [InvokerParameterName] string parameterName = null) where TParam : class {
			if (parameter != null) {
				return parameter;
			}
			throw new ArgumentNullException(parameterName ?? "parameter");
		}

		/// <summary>
		/// Splits failure by cause: null gives ArgumentNullException, while an empty string gives
		/// ArgumentOutOfRangeException. Both carry the same message and the fallback name
		/// "parameter".
		/// </summary>
		[Pure]
		[Obsolete("Use Ensure.EnsureIsNotNullOrEmpty() instead")]
		[NotNull]
	    public static string IsNotNullOrEmpty([CanBeNull] string parameter, [InvokerParameterName] string parameterName = null) {
	        if (string.IsNullOrEmpty(parameter)) {
	            if (parameter == null) {
	                throw new ArgumentNullException(parameterName ?? "parameter", "The string may not be null or empty.");
	            }
	            throw new ArgumentOutOfRangeException(parameterName ?? "parameter", "The string may not be null or empty.");
	        }
	        return parameter;
	    }

		/// <summary>
		/// Same split as IsNotNullOrEmpty: null throws ArgumentNullException, while an empty string
		/// or one made only of spaces or tabs throws ArgumentOutOfRangeException.
		/// </summary>
		[Pure]
		[Obsolete("Use Ensure.EnsureIsNotNullOrWhiteSpace() instead")]
		[NotNull]
		public static string IsNotNullOrWhiteSpace([CanBeNull] string parameter, [InvokerParameterName] string parameterName = null) {
			if (string.IsNullOrWhiteSpace(parameter)) {
				if (parameter == null) {
					throw new ArgumentNullException(parameterName ?? "parameter", "The string may not be null, empty or consist entirely of whitespace.");
				}
				throw new ArgumentOutOfRangeException(parameterName ?? "parameter", "The string may not be null, empty or consist entirely of whitespace.");
			}
			return parameter;
		}

	    /// <summary>
	    /// Passes when lowerBound &lt;= value &lt;= upperBound by CompareTo. With bounds 1 and 5,
	    /// both ends pass, and 6 fails with '6' is not in range [1, 5]. The message uses the
	    /// invariant culture held in CULTURE, so a double bound reads 1.5 on every machine. If
	    /// lowerBound exceeds upperBound, no value passes. The fallback name is "value", unlike the
	    /// null checks.
	    /// </summary>
	    [Obsolete("Use Ensure.EnsureInRange...() instead")]
	    public static TCheck InRangeInclusive<TCheck>(TCheck lowerBound, TCheck value, TCheck upperBound, [InvokerParameterName] string parameterName = null) where TCheck : struct, IComparable<TCheck> {
	        if (lowerBound.CompareTo(value) <= 0 && value.CompareTo(upperBound) <= 0) {
	            return value;
	        }
	        var message = string.Format(CULTURE, "'{1}' is not in range [{0}, {2}]", lowerBound, value, upperBound);
	        throw new ArgumentOutOfRangeException(parameterName ?? "value", message);
	    }

	    /// <summary>
	    /// Strict on both sides: with bounds 1 and 5, the value 5 fails with '5' is not in range
	    /// ]1, 5[, where the outward brackets mark the open ends.
	    /// </summary>
	    [Obsolete("Use Ensure.EnsureInRange...() instead")]
	    public static TCheck InRangeExclusive<TCheck>(TCheck lowerBound, TCheck value, TCheck upperBound, [InvokerParameterName] string parameterName = null) where TCheck : struct, IComparable<TCheck> {
	        if (lowerBound.CompareTo(value) < 0 && value.CompareTo(upperBound) < 0) {
	            return value;
	        }
	        var message = string.Format(CULTURE, "'{1}' is not in range ]{0}, {2}[", lowerBound, value, upperBound);
	        throw new ArgumentOutOfRangeException(parameterName ?? "value", message);
	    }

		/// <summary>
		/// Formats the message only when the check fails. string.Format is called with no provider,
		/// so the current culture applies, and the thrown ArgumentException carries no parameter
		/// name. A format with more placeholders than messageParams supplies makes string.Format
		/// throw FormatException instead.
		/// </summary>
		[Obsolete("Use Validate.ValidateIsTrue() instead")]
		public static void Argument(bool expectedToBeTrue, string messageFormat = "Bad Argument", params object[] messageParams) {
			if (!expectedToBeTrue) {
				throw new ArgumentException(string.Format(messageFormat, messageParams));
			}
		}

		/// <summary>
		/// A blank or whitespace messageFormat switches to the built-in text, with filepath as its
		/// only argument. A custom format receives messageParams only, so the caller must pass the
		/// path among them to show it. File.Exists returns false rather than throwing for a null or
		/// malformed path, or for a directory, so those cases end in the same ArgumentException.
		/// </summary>
		[Obsolete("Use Validate.ValidateFileExists() instead")]
		public static void FileExists(string filepath, string messageFormat = "", params object[] messageParams) {
			if (string.IsNullOrWhiteSpace(messageFormat)) {
				Ensure.Argument(File.Exists(filepath), "File does not exist: '{0}'", filepath);
			} else {
				Ensure.Argument(File.Exists(filepath), messageFormat, messageParams);
			}
		}
    }
}
