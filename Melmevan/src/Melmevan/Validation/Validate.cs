namespace Melmevan.Validation
{
    using System;
    using System.IO;
    using System.Text.RegularExpressions;

    using JetBrains.Annotations;

    /// <summary>
    /// Entry point for argument checks. Each check has up to four overloads that all end in one
    /// core overload taking a Func&lt;string, string&gt; message builder. The core overload runs
    /// the matching Affirm check and turns an AffirmException into a standard argument exception.
    /// Exceptions of any other type are not caught here and reach the caller unchanged.
    /// </summary>
    public static class Validate
    {
        /// <summary>
        /// Validates that given parameter is NOT NULL. Throws exception if condition is NOT SATISFIED.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">If Reference in parameter is NULL.</exception>
        public static void ValidateIsNotNull<TParam>(
            [CanBeNull] TParam parameter)
            where TParam : class
        {
            // A null name is passed down, and the core overload normalises it through
            // NotBlankParameterName before building the exception.
            ValidateIsNotNull(
                parameter,
                parameterName: null,
                customMessage: ValidationHelper.NoOp);
        }

        /// <summary>
        /// Validates that given parameter is NOT NULL. Throws exception if condition is NOT SATISFIED.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">If Reference in parameter is NULL.</exception>
        public static void ValidateIsNotNull<TParam>(
            [CanBeNull] TParam parameter,
            [InvokerParameterName] string parameterName)
            where TParam : class
        {
            ValidateIsNotNull(
                parameter,
                parameterName,
                customMessage: ValidationHelper.NoOp);
        }

        /// <summary>
        /// Validates that given parameter is NOT NULL. Throws exception if condition is NOT SATISFIED.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">If Reference in parameter is NULL.</exception>
        public static void ValidateIsNotNull<TParam>(
            [CanBeNull] TParam parameter,
            [InvokerParameterName] string parameterName,
            [NotNull] Func<string> customMessage)
            where TParam : class 
        {
            // The parameterless message builder is adapted to the Func<string, string> form that
            // the core overload takes.
            ValidateIsNotNull(
                parameter,
                parameterName,
                ValidationHelper.IgnoreDefaultMessage(customMessage));
        }

        /// <summary>
        /// Validates that given parameter is NOT NULL. Throws exception if condition is NOT SATISFIED.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">If Reference in parameter is NULL.</exception>
        public static void ValidateIsNotNull<TParam>(
            [CanBeNull] TParam parameter,
            [InvokerParameterName] string parameterName,
            [NotNull] Func<string, string> customMessage)
            where TParam : class
        {
            // The paramName passed in comes from the message generator. Whether a blank name is
            // replaced there depends on CreateMessageGenerator.
            Func<string, string> defaultMessage = paramName => $"Parameter '{paramName}' is null.";

            // The lambda maps to ArgumentNullException(paramName, message). Its BCL constructor
            // puts the name first.
            ValidateCondition(parameter, Affirm.AffirmIsNotNull,
                parameterName, defaultMessage, customMessage,
                (paramName, ex) => new ArgumentNullException(paramName, ex.Message));
        }



        /// <summary>
        /// Validates that given parameter is NOT NULL or an EMPTY string. Throws exception if condition is NOT SATISFIED.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">If String in parameter is NULL.</exception>
        /// <exception cref="System.ArgumentOutOfRangeException">If String in parameter is EMPTY.</exception>
        public static void ValidateIsNotNullOrEmpty(
            [CanBeNull] string parameter)
        {
            ValidateIsNotNullOrEmpty(
                parameter,
                parameterName: null,
                customMessage: ValidationHelper.NoOp);
        }

        /// <summary>
        /// Validates that given parameter is NOT NULL or an EMPTY string. Throws exception if condition is NOT SATISFIED.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">If String in parameter is NULL.</exception>
        /// <exception cref="System.ArgumentOutOfRangeException">If String in parameter is EMPTY.</exception>
        public static void ValidateIsNotNullOrEmpty(
            [CanBeNull] string parameter,
            [InvokerParameterName] string parameterName)
        {
            ValidateIsNotNullOrEmpty(
                parameter,
                parameterName,
                customMessage: ValidationHelper.NoOp);
        }

        /// <summary>
        /// Validates that given parameter is NOT NULL or an EMPTY string. Throws exception if condition is NOT SATISFIED.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">If String in parameter is NULL.</exception>
        /// <exception cref="System.ArgumentOutOfRangeException">If String in parameter is EMPTY.</exception>
        public static void ValidateIsNotNullOrEmpty(
            [CanBeNull] string parameter,
            [InvokerParameterName] string parameterName,
            [NotNull] Func<string> customMessage)
        {
            // The no-argument message is adapted here, so only the core overload handles the
            // null-versus-empty split.
            ValidateIsNotNullOrEmpty(
                parameter,
                parameterName,
                ValidationHelper.IgnoreDefaultMessage(customMessage));
        }

        /// <summary>
        /// Validates that given parameter is NOT NULL or an EMPTY string. Throws exception if condition is NOT SATISFIED.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">If String in parameter is NULL.</exception>
        /// <exception cref="System.ArgumentOutOfRangeException">If String in parameter is EMPTY.</exception>
        public static void ValidateIsNotNullOrEmpty(
            [CanBeNull] string parameter,
            [InvokerParameterName] string parameterName,
            [NotNull] Func<string, string> customMessage)
        {
            // The text says "null or empty", but whitespace-only strings pass this check. Use
            // ValidateIsNotNullOrWhiteSpace to reject them.
            Func<string, string> defaultMessage = paramName => $"The String '{paramName}' may not be null or empty.";

            // This path does not use ValidateCondition, because the exception type depends on
            // whether the value was null or merely empty.
            try
            {
                // CreateMessageGenerator is called inside the try block here, unlike in
                // ValidateCondition. An AffirmException raised while building it would also be
                // translated.
                Affirm.AffirmIsNotNullOrEmpty(
                    parameter,
                    ValidationHelper.CreateMessageGenerator(parameterName, defaultMessage, customMessage));
            }
            catch (AffirmException ex)
            {
                var paramName = ValidationHelper.NotBlankParameterName(parameterName);

                // The decision is made from the original argument, not from the caught exception.
                // Null gives ArgumentNullException; "" gives ArgumentOutOfRangeException.
                if (parameter == null)
                {
                    // ArgumentNullException takes (paramName, message) in that order.
                    throw new ArgumentNullException(paramName, ex.Message);
                }
                else
                {
                    // A non-null but empty string is reported as out of range, not as null, so
                    // callers catching ArgumentNullException will not see it.
                    throw new ArgumentOutOfRangeException(paramName, ex.Message);
                }
            }
        }



        /// <summary>
        /// Validates that given parameter is NOT NULL or an WHITE SPACE string. Throws exception if condition is NOT SATISFIED.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">If String in parameter is NULL.</exception>
        /// <exception cref="System.ArgumentOutOfRangeException">If String in parameter is WHITE SPACE.</exception>
        public static void ValidateIsNotNullOrWhiteSpace(
            [CanBeNull] string parameter)
        {
            ValidateIsNotNullOrWhiteSpace(
                parameter,
                parameterName: null,
                customMessage: ValidationHelper.NoOp);
        }

        /// <summary>
        /// Validates that given parameter is NOT NULL or an WHITE SPACE string. Throws exception if condition is NOT SATISFIED.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">If String in parameter is NULL.</exception>
        /// <exception cref="System.ArgumentOutOfRangeException">If String in parameter is WHITE SPACE.</exception>
        public static void ValidateIsNotNullOrWhiteSpace(
            [CanBeNull] string parameter,
            [InvokerParameterName] string parameterName)
        {
            ValidateIsNotNullOrWhiteSpace(
                parameter,
                parameterName,
                customMessage: ValidationHelper.NoOp);
        }

        /// <summary>
        /// Validates that given parameter is NOT NULL or an WHITE SPACE string. Throws exception if condition is NOT SATISFIED.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">If String in parameter is NULL.</exception>
        /// <exception cref="System.ArgumentOutOfRangeException">If String in parameter is WHITE SPACE.</exception>
        public static void ValidateIsNotNullOrWhiteSpace(
            [CanBeNull] string parameter,
            [InvokerParameterName] string parameterName,
            [NotNull] Func<string> customMessage)
        {
            // This is the same adaptation as for the empty-string check.
            ValidateIsNotNullOrWhiteSpace(
                parameter,
                parameterName,
                ValidationHelper.IgnoreDefaultMessage(customMessage));
        }

        /// <summary>
        /// Validates that given parameter is NOT NULL or an WHITE SPACE string. Throws exception if condition is NOT SATISFIED.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">If String in parameter is NULL.</exception>
        /// <exception cref="System.ArgumentOutOfRangeException">If String in parameter is WHITE SPACE.</exception>
        public static void ValidateIsNotNullOrWhiteSpace(
            [CanBeNull] string parameter,
            [InvokerParameterName] string parameterName,
            [NotNull] Func<string, string> customMessage)
        {
            // string.Format is used here while the neighbouring checks use interpolation. Either
            // way the text is produced only when the lambda is invoked.
            Func<string, string> defaultMessage = paramName => string.Format("The String '{0}' may not be null, empty or consist entirely of whitespace.", paramName);

            // This has the same structure as the empty-string check, because the exception type
            // again depends on the argument being null.
            try
            {
                Affirm.AffirmIsNotNullOrWhiteSpace(
                    parameter,
                    ValidationHelper.CreateMessageGenerator(parameterName, defaultMessage, customMessage));
            }
            catch (AffirmException ex)
            {
                var paramName = ValidationHelper.NotBlankParameterName(parameterName);

                // Only a null reference gives ArgumentNullException. Both "" and "   " give
                // ArgumentOutOfRangeException.
                if (parameter == null)
                {
                    throw new ArgumentNullException(paramName, ex.Message);
                }
                else
                {
                    // Whitespace-only and empty strings share this branch and therefore the same
                    // exception type.
                    throw new ArgumentOutOfRangeException(paramName, ex.Message);
                }
            }
        }



        /// <summary>
        /// Validates that given parameter has a VALUE. Throws exception if condition is NOT SATISFIED.
        /// </summary>
        /// <exception cref="System.ArgumentException">If Nullable in parameter does not have a value.</exception>
        public static void ValidateHasValue<TParam>(
            TParam? parameter)
            where TParam : struct 
        {
            ValidateHasValue(
                parameter,
                parameterName: null,
                customMessage: ValidationHelper.NoOp);
        }

        /// <summary>
        /// Validates that given parameter has a VALUE. Throws exception if condition is NOT SATISFIED.
        /// </summary>
        /// <exception cref="System.ArgumentException">If Nullable in parameter does not have a value.</exception>
        public static void ValidateHasValue<TParam>(
            TParam? parameter,
            [InvokerParameterName] string parameterName)
            where TParam : struct 
        {
            ValidateHasValue(
                parameter,
                parameterName,
                customMessage: ValidationHelper.NoOp);
        }

        /// <summary>
        /// Validates that given parameter has a VALUE. Throws exception if condition is NOT SATISFIED.
        /// </summary>
        /// <exception cref="System.ArgumentException">If Nullable in parameter does not have a value.</exception>
        public static void ValidateHasValue<TParam>(
            TParam? parameter,
            [InvokerParameterName] string parameterName,
            [NotNull] Func<string> customMessage)
            where TParam : struct 
        {
            // This overload only adapts the message. The exception type is fixed in the core
            // overload.
            ValidateHasValue(
                parameter,
                parameterName,
                ValidationHelper.IgnoreDefaultMessage(customMessage));
        }

        /// <summary>
        /// Validates that given parameter has a VALUE. Throws exception if condition is NOT SATISFIED.
        /// </summary>
        /// <exception cref="System.ArgumentException">If Nullable in parameter does not have a value.</exception>
        public static void ValidateHasValue<TParam>(
            TParam? parameter,
            [InvokerParameterName] string parameterName,
            [NotNull] Func<string, string> customMessage)
            where TParam : struct
        {
            // The value type TParam is not part of the message, because a Nullable with no value
            // has nothing to show.
            Func<string, string> defaultMessage = paramName => string.Format("Nullable parameter '{0}' has no value.", paramName);

            // ArgumentException takes (message, paramName), the reverse of ArgumentNullException.
            // That is why the lambda swaps the argument order compared with the null check.
            ValidateCondition(parameter, Affirm.AffirmHasValue,
                parameterName, defaultMessage, customMessage,
                (paramName, ex) => new ArgumentException(ex.Message, paramName));
        }



        /// <summary>
        /// Validates that given parameter is GREATER THAN given minimum. Throws exception if condition is NOT SATISFIED.
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException">If parameter is NOT GREATER THAN given minimum.</exception>
        public static void ValidateIsGreaterThan<TParam>(
            TParam parameter,
            TParam minimum)
            where TParam : struct, IComparable<TParam>
        {
            ValidateIsGreaterThan(
                parameter,
                minimum,
                parameterName: null,
                customMessage: ValidationHelper.NoOp);
        }

        /// <summary>
        /// Validates that given parameter is GREATER THAN given minimum. Throws exception if condition is NOT SATISFIED.
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException">If parameter is NOT GREATER THAN given minimum.</exception>
        public static void ValidateIsGreaterThan<TParam>(
            TParam parameter,
            TParam minimum,
            [InvokerParameterName] string parameterName)
            where TParam : struct, IComparable<TParam>
        {
            ValidateIsGreaterThan(
                parameter,
                minimum,
                parameterName,
                customMessage: ValidationHelper.NoOp);
        }

        /// <summary>
        /// Validates that given parameter is GREATER THAN given minimum. Throws exception if condition is NOT SATISFIED.
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException">If parameter is NOT GREATER THAN given minimum.</exception>
        public static void ValidateIsGreaterThan<TParam>(
            TParam parameter,
            TParam minimum,
            [InvokerParameterName] string parameterName,
            [NotNull] Func<string> customMessage)
            where TParam : struct, IComparable<TParam>
        {
            // A Func<string> custom message is adapted before reaching the core overload, as in
            // every check.
            ValidateIsGreaterThan(
                parameter,
                minimum,
                parameterName,
                ValidationHelper.IgnoreDefaultMessage(customMessage));
        }

        /// <summary>
        /// Validates that given parameter is GREATER THAN given minimum. Throws exception if condition is NOT SATISFIED.
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException">If parameter is NOT GREATER THAN given minimum.</exception>
        public static void ValidateIsGreaterThan<TParam>(
            TParam parameter,
            TParam minimum,
            [InvokerParameterName] string parameterName,
            [NotNull] Func<string, string> customMessage)
            where TParam : struct, IComparable<TParam>
        {
            // parameter and minimum are captured by the closure, so the message shows the values
            // given to this call. For example, (3, 5) yields "must be greater than '5' but is
            // '3'".
            Func<string, string> defaultMessage = paramName => string.Format(
                "Parameter '{0}' must be greater than '{1}' but is '{2}'.", paramName, minimum, parameter);

            // The two-value core is used with the checked value first and the bound second,
            // matching the order of the Affirm comparison.
            ValidateCondition(parameter, minimum, Affirm.AffirmIsGreaterThan,
                parameterName, defaultMessage, customMessage,
                (paramName, ex) => new ArgumentOutOfRangeException(paramName, ex.Message));
        }



        /// <summary>
        /// Validates that given parameter is GREATER THAN OR EQUALS TO given minimum. Throws exception if condition is NOT SATISFIED.
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException">If parameter is NOT GREATER THAN OR EQUALS TO given minimum.</exception>
        public static void ValidateIsGreaterThanOrEqualsTo<TParam>(
            TParam parameter,
            TParam minimum)
            where TParam : struct, IComparable<TParam>
        {
            ValidateIsGreaterThanOrEqualsTo(
                parameter,
                minimum,
                parameterName: null,
                customMessage: ValidationHelper.NoOp);
        }

        /// <summary>
        /// Validates that given parameter is GREATER THAN OR EQUALS TO given minimum. Throws exception if condition is NOT SATISFIED.
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException">If parameter is NOT GREATER THAN OR EQUALS TO given minimum.</exception>
        public static void ValidateIsGreaterThanOrEqualsTo<TParam>(
            TParam parameter,
            TParam minimum,
            [InvokerParameterName] string parameterName)
            where TParam : struct, IComparable<TParam>
        {
            ValidateIsGreaterThanOrEqualsTo(
                parameter,
                minimum,
                parameterName,
                customMessage: ValidationHelper.NoOp);
        }

        /// <summary>
        /// Validates that given parameter is GREATER THAN OR EQUALS TO given minimum. Throws exception if condition is NOT SATISFIED.
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException">If parameter is NOT GREATER THAN OR EQUALS TO given minimum.</exception>
        public static void ValidateIsGreaterThanOrEqualsTo<TParam>(
            TParam parameter,
            TParam minimum,
            [InvokerParameterName] string parameterName,
            [NotNull] Func<string> customMessage)
            where TParam : struct, IComparable<TParam>
        {
            ValidateIsGreaterThanOrEqualsTo(
                parameter,
                minimum,
                parameterName,
                ValidationHelper.IgnoreDefaultMessage(customMessage));
        }

        /// <summary>
        /// Validates that given parameter is GREATER THAN OR EQUALS TO given minimum. Throws exception if condition is NOT SATISFIED.
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException">If parameter is NOT GREATER THAN OR EQUALS TO given minimum.</exception>
        public static void ValidateIsGreaterThanOrEqualsTo<TParam>(
            TParam parameter,
            TParam minimum,
            [InvokerParameterName] string parameterName,
            [NotNull] Func<string, string> customMessage)
            where TParam : struct, IComparable<TParam>
        {
            // Same capture as the strict form. Only the wording and the Affirm method differ.
            Func<string, string> defaultMessage = paramName => string.Format(
                "Parameter '{0}' must be greater than or equals to '{1}' but is '{2}'.", paramName, minimum, parameter);

            // The Affirm method is the only thing that separates inclusive from strict comparison.
            // The exception mapping is shared.
            ValidateCondition(parameter, minimum, Affirm.AffirmIsGreaterThanOrEqualsTo,
                parameterName, defaultMessage, customMessage,
                (paramName, ex) => new ArgumentOutOfRangeException(paramName, ex.Message));
        }



        /// <summary>
        /// Validates that given parameter is LESS THAN given maximum. Throws exception if condition is NOT SATISFIED.
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException">If parameter is NOT LESS THAN given maximum.</exception>
        public static void ValidateIsLessThan<TParam>(
            TParam parameter,
            TParam maximum)
            where TParam : struct, IComparable<TParam>
        {
            ValidateIsLessThan(
                parameter,
                maximum,
                parameterName: null,
                customMessage: ValidationHelper.NoOp);
        }

        /// <summary>
        /// Validates that given parameter is LESS THAN given maximum. Throws exception if condition is NOT SATISFIED.
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException">If parameter is NOT LESS THAN given maximum.</exception>
        public static void ValidateIsLessThan<TParam>(
            TParam parameter,
            TParam maximum,
            [InvokerParameterName] string parameterName)
            where TParam : struct, IComparable<TParam>
        {
            ValidateIsLessThan(
                parameter,
                maximum,
                parameterName,
                customMessage: ValidationHelper.NoOp);
        }

        /// <summary>
        /// Validates that given parameter is LESS THAN given maximum. Throws exception if condition is NOT SATISFIED.
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException">If parameter is NOT LESS THAN given maximum.</exception>
        public static void ValidateIsLessThan<TParam>(
            TParam parameter,
            TParam maximum,
            [InvokerParameterName] string parameterName,
            [NotNull] Func<string> customMessage)
            where TParam : struct, IComparable<TParam>
        {
            ValidateIsLessThan(
                parameter,
                maximum,
                parameterName,
                ValidationHelper.IgnoreDefaultMessage(customMessage));
        }

        /// <summary>
        /// Validates that given parameter is LESS THAN given maximum. Throws exception if condition is NOT SATISFIED.
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException">If parameter is NOT LESS THAN given maximum.</exception>
        public static void ValidateIsLessThan<TParam>(
            TParam parameter,
            TParam maximum,
            [InvokerParameterName] string parameterName,
            [NotNull] Func<string, string> customMessage)
            where TParam : struct, IComparable<TParam>
        {
            // maximum is reported in the message in the same position that minimum takes in the
            // greater-than checks.
            Func<string, string> defaultMessage = paramName => string.Format(
                "Parameter '{0}' must be less than '{1}' but is '{2}'.", paramName, maximum, parameter);

            // The order is value first, then maximum. Reversing it would turn this into a
            // greater-than check.
            ValidateCondition(parameter, maximum, Affirm.AffirmIsLessThan,
                parameterName, defaultMessage, customMessage,
                (paramName, ex) => new ArgumentOutOfRangeException(paramName, ex.Message));
        }



        /// <summary>
        /// Validates that given parameter is LESS THAN OR EQUALS TO given maximum. Throws exception if condition is NOT SATISFIED.
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException">If parameter is NOT LESS THAN OR EQUALS TO given maximum.</exception>
        public static void ValidateIsLessThanOrEqualsTo<TParam>(
            TParam parameter,
            TParam maximum)
            where TParam : struct, IComparable<TParam>
        {
            ValidateIsLessThanOrEqualsTo(
                parameter,
                maximum,
                parameterName: null,
                customMessage: ValidationHelper.NoOp);
        }

        /// <summary>
        /// Validates that given parameter is LESS THAN OR EQUALS TO given maximum. Throws exception if condition is NOT SATISFIED.
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException">If parameter is NOT LESS THAN OR EQUALS TO given maximum.</exception>
        public static void ValidateIsLessThanOrEqualsTo<TParam>(
            TParam parameter,
            TParam maximum,
            [InvokerParameterName] string parameterName)
            where TParam : struct, IComparable<TParam>
        {
            ValidateIsLessThanOrEqualsTo(
                parameter,
                maximum,
                parameterName,
                customMessage: ValidationHelper.NoOp);
        }

        /// <summary>
        /// Validates that given parameter is LESS THAN OR EQUALS TO given maximum. Throws exception if condition is NOT SATISFIED.
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException">If parameter is NOT LESS THAN OR EQUALS TO given maximum.</exception>
        public static void ValidateIsLessThanOrEqualsTo<TParam>(
            TParam parameter,
            TParam maximum,
            [InvokerParameterName] string parameterName,
            [NotNull] Func<string> customMessage)
            where TParam : struct, IComparable<TParam>
        {
            ValidateIsLessThanOrEqualsTo(
                parameter,
                maximum,
                parameterName,
                ValidationHelper.IgnoreDefaultMessage(customMessage));
        }

        /// <summary>
        /// Validates that given parameter is LESS THAN OR EQUALS TO given maximum. Throws exception if condition is NOT SATISFIED.
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException">If parameter is NOT LESS THAN OR EQUALS TO given maximum.</exception>
        public static void ValidateIsLessThanOrEqualsTo<TParam>(
            TParam parameter,
            TParam maximum,
            [InvokerParameterName] string parameterName,
            [NotNull] Func<string, string> customMessage)
            where TParam : struct, IComparable<TParam>
        {
            // Wording for the inclusive upper bound. Only the Affirm method passed below differs
            // from the strict form.
            Func<string, string> defaultMessage = paramName => string.Format(
                "Parameter '{0}' must be less than or equals to '{1}' but is '{2}'.", paramName, maximum, parameter);

            // The exception type is ArgumentOutOfRangeException for every comparison and range
            // check.
            ValidateCondition(parameter, maximum, Affirm.AffirmIsLessThanOrEqualsTo,
                parameterName, defaultMessage, customMessage,
                (paramName, ex) => new ArgumentOutOfRangeException(paramName, ex.Message));
        }



        /// <summary>
        /// Validates that given parameter is IN RANGE. Throws exception if condition is NOT SATISFIED.
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException">If parameter is NOT IN RANGE.</exception>
        public static void ValidateInRangeIncludeLowerIncludeUpper<TParam>(
            TParam lowerBound,
            TParam value,
            TParam upperBound)
            where TParam : struct, IComparable<TParam>
        {
            // The value is the middle argument, not the first as in the comparison checks. Both
            // bounds are included in the range.
            ValidateInRangeIncludeLowerIncludeUpper(
                lowerBound,
                value,
                upperBound,
                parameterName: null,
                customMessage: ValidationHelper.NoOp);
        }

        /// <summary>
        /// Validates that given parameter is IN RANGE. Throws exception if condition is NOT SATISFIED.
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException">If parameter is NOT IN RANGE.</exception>
        public static void ValidateInRangeIncludeLowerIncludeUpper<TParam>(
            TParam lowerBound,
            TParam value,
            TParam upperBound,
            [InvokerParameterName] string parameterName)
            where TParam : struct, IComparable<TParam>
        {
            ValidateInRangeIncludeLowerIncludeUpper(
                lowerBound,
                value,
                upperBound,
                parameterName,
                customMessage: ValidationHelper.NoOp);
        }

        /// <summary>
        /// Validates that given parameter is IN RANGE. Throws exception if condition is NOT SATISFIED.
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException">If parameter is NOT IN RANGE.</exception>
        public static void ValidateInRangeIncludeLowerIncludeUpper<TParam>(
            TParam lowerBound,
            TParam value,
            TParam upperBound,
            [InvokerParameterName] string parameterName,
            [NotNull] Func<string> customMessage)
            where TParam : struct, IComparable<TParam>
        {
            ValidateInRangeIncludeLowerIncludeUpper(
                lowerBound,
                value,
                upperBound,
                parameterName,
                ValidationHelper.IgnoreDefaultMessage(customMessage));
        }

        /// <summary>
        /// Validates that given parameter is IN RANGE. Throws exception if condition is NOT SATISFIED.
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException">If parameter is NOT IN RANGE.</exception>
        public static void ValidateInRangeIncludeLowerIncludeUpper<TParam>(
            TParam lowerBound,
            TParam value,
            TParam upperBound,
            [InvokerParameterName] string parameterName,
            [NotNull] Func<string, string> customMessage)
            where TParam : struct, IComparable<TParam>
        {
            // Bracket notation: "[0,10]" means both 0 and 10 are allowed. value is printed before
            // the bounds, unlike the argument order.
            Func<string, string> defaultMessage = paramName => string.Format(
                "Parameter '{0}' with value '{1}' must be In Range '[{2},{3}]'.", paramName, value, lowerBound, upperBound);

            // The three-value core keeps the lowerBound, value, upperBound order all the way into
            // the Affirm method.
            ValidateCondition(lowerBound, value, upperBound, Affirm.AffirmInRangeIncludeLowerIncludeUpper,
                parameterName, defaultMessage, customMessage,
                (paramName, ex) => new ArgumentOutOfRangeException(paramName, ex.Message));
        }



        /// <summary>
        /// Validates that given parameter is IN RANGE. Throws exception if condition is NOT SATISFIED.
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException">If parameter is NOT IN RANGE.</exception>
        public static void ValidateInRangeIncludeLowerExcludeUpper<TParam>(
            TParam lowerBound,
            TParam value,
            TParam upperBound)
            where TParam : struct, IComparable<TParam>
        {
            // Includes the lower bound and excludes the upper. With bounds 0 and 10, the range in
            // the message reads "[0,10[".
            ValidateInRangeIncludeLowerExcludeUpper(
                lowerBound,
                value,
                upperBound,
                parameterName: null,
                customMessage: ValidationHelper.NoOp);
        }

        /// <summary>
        /// Validates that given parameter is IN RANGE. Throws exception if condition is NOT SATISFIED.
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException">If parameter is NOT IN RANGE.</exception>
        public static void ValidateInRangeIncludeLowerExcludeUpper<TParam>(
            TParam lowerBound,
            TParam value,
            TParam upperBound,
            [InvokerParameterName] string parameterName)
            where TParam : struct, IComparable<TParam>
        {
            ValidateInRangeIncludeLowerExcludeUpper(
                lowerBound,
                value,
                upperBound,
                parameterName,
                customMessage: ValidationHelper.NoOp);
        }

        /// <summary>
        /// Validates that given parameter is IN RANGE. Throws exception if condition is NOT SATISFIED.
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException">If parameter is NOT IN RANGE.</exception>
        public static void ValidateInRangeIncludeLowerExcludeUpper<TParam>(
            TParam lowerBound,
            TParam value,
            TParam upperBound,
            [InvokerParameterName] string parameterName,
            [NotNull] Func<string> customMessage)
            where TParam : struct, IComparable<TParam>
        {
            ValidateInRangeIncludeLowerExcludeUpper(
                lowerBound,
                value,
                upperBound,
                parameterName,
                ValidationHelper.IgnoreDefaultMessage(customMessage));
        }

        /// <summary>
        /// Validates that given parameter is IN RANGE. Throws exception if condition is NOT SATISFIED.
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException">If parameter is NOT IN RANGE.</exception>
        public static void ValidateInRangeIncludeLowerExcludeUpper<TParam>(
            TParam lowerBound,
            TParam value,
            TParam upperBound,
            [InvokerParameterName] string parameterName,
            [NotNull] Func<string, string> customMessage)
            where TParam : struct, IComparable<TParam>
        {
            // A reversed bracket marks an open end, so "[0,10[" means 10 itself is outside the
            // range.
            Func<string, string> defaultMessage = paramName => string.Format(
                "Parameter '{0}' with value '{1}' must be In Range '[{2},{3}['.", paramName, value, lowerBound, upperBound);

            // Only the Affirm method selects which ends are open. The message text and the
            // exception mapping change with it.
            ValidateCondition(lowerBound, value, upperBound, Affirm.AffirmInRangeIncludeLowerExcludeUpper,
                parameterName, defaultMessage, customMessage,
                (paramName, ex) => new ArgumentOutOfRangeException(paramName, ex.Message));
        }



        /// <summary>
        /// Validates that given parameter is IN RANGE. Throws exception if condition is NOT SATISFIED.
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException">If parameter is NOT IN RANGE.</exception>
        public static void ValidateInRangeExcludeLowerIncludeUpper<TParam>(
            TParam lowerBound,
            TParam value,
            TParam upperBound)
            where TParam : struct, IComparable<TParam>
        {
            // Excludes the lower bound and includes the upper. With bounds 0 and 10, the message
            // shows "]0,10]".
            ValidateInRangeExcludeLowerIncludeUpper(
                lowerBound,
                value,
                upperBound,
                parameterName: null,
                customMessage: ValidationHelper.NoOp);
        }

        /// <summary>
        /// Validates that given parameter is IN RANGE. Throws exception if condition is NOT SATISFIED.
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException">If parameter is NOT IN RANGE.</exception>
        public static void ValidateInRangeExcludeLowerIncludeUpper<TParam>(
            TParam lowerBound,
            TParam value,
            TParam upperBound,
            [InvokerParameterName] string parameterName)
            where TParam : struct, IComparable<TParam>
        {
            ValidateInRangeExcludeLowerIncludeUpper(
                lowerBound,
                value,
                upperBound,
                parameterName,
                customMessage: ValidationHelper.NoOp);
        }

        /// <summary>
        /// Validates that given parameter is IN RANGE. Throws exception if condition is NOT SATISFIED.
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException">If parameter is NOT IN RANGE.</exception>
        public static void ValidateInRangeExcludeLowerIncludeUpper<TParam>(
            TParam lowerBound,
            TParam value,
            TParam upperBound,
            [InvokerParameterName] string parameterName,
            [NotNull] Func<string> customMessage)
            where TParam : struct, IComparable<TParam>
        {
            ValidateInRangeExcludeLowerIncludeUpper(
                lowerBound,
                value,
                upperBound,
                parameterName,
                ValidationHelper.IgnoreDefaultMessage(customMessage));
        }

        /// <summary>
        /// Validates that given parameter is IN RANGE. Throws exception if condition is NOT SATISFIED.
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException">If parameter is NOT IN RANGE.</exception>
        public static void ValidateInRangeExcludeLowerIncludeUpper<TParam>(
            TParam lowerBound,
            TParam value,
            TParam upperBound,
            [InvokerParameterName] string parameterName,
            [NotNull] Func<string, string> customMessage)
            where TParam : struct, IComparable<TParam>
        {
            // "]0,10]" means 0 is outside the range and 10 is inside.
            Func<string, string> defaultMessage = paramName => string.Format(
                "Parameter '{0}' with value '{1}' must be In Range ']{2},{3}]'.", paramName, value, lowerBound, upperBound);

            // Same mapping as the other range checks. The Affirm method decides which ends are
            // open.
            ValidateCondition(lowerBound, value, upperBound, Affirm.AffirmInRangeExcludeLowerIncludeUpper,
                parameterName, defaultMessage, customMessage,
                (paramName, ex) => new ArgumentOutOfRangeException(paramName, ex.Message));
        }



        /// <summary>
        /// Validates that given parameter is IN RANGE. Throws exception if condition is NOT SATISFIED.
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException">If parameter is NOT IN RANGE.</exception>
        public static void ValidateInRangeExcludeLowerExcludeUpper<TParam>(
            TParam lowerBound,
            TParam value,
            TParam upperBound)
            where TParam : struct, IComparable<TParam>
        {
            // Both ends are open. With bounds 0 and 10, the message shows "]0,10[".
            ValidateInRangeExcludeLowerExcludeUpper(
                lowerBound,
                value,
                upperBound,
                parameterName: null,
                customMessage: ValidationHelper.NoOp);
        }

        /// <summary>
        /// Validates that given parameter is IN RANGE. Throws exception if condition is NOT SATISFIED.
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException">If parameter is NOT IN RANGE.</exception>
        public static void ValidateInRangeExcludeLowerExcludeUpper<TParam>(
            TParam lowerBound,
            TParam value,
            TParam upperBound,
            [InvokerParameterName] string parameterName)
            where TParam : struct, IComparable<TParam>
        {
            ValidateInRangeExcludeLowerExcludeUpper(
                lowerBound,
                value,
                upperBound,
                parameterName,
                customMessage: ValidationHelper.NoOp);
        }

        /// <summary>
        /// Validates that given parameter is IN RANGE. Throws exception if condition is NOT SATISFIED.
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException">If parameter is NOT IN RANGE.</exception>
        public static void ValidateInRangeExcludeLowerExcludeUpper<TParam>(
            TParam lowerBound,
            TParam value,
            TParam upperBound,
            [InvokerParameterName] string parameterName,
            [NotNull] Func<string> customMessage)
            where TParam : struct, IComparable<TParam>
        {
            ValidateInRangeExcludeLowerExcludeUpper(
                lowerBound,
                value,
                upperBound,
                parameterName,
                ValidationHelper.IgnoreDefaultMessage(customMessage));
        }

        /// <summary>
        /// Validates that given parameter is IN RANGE. Throws exception if condition is NOT SATISFIED.
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException">If parameter is NOT IN RANGE.</exception>
        public static void ValidateInRangeExcludeLowerExcludeUpper<TParam>(
            TParam lowerBound,
            TParam value,
            TParam upperBound,
            [InvokerParameterName] string parameterName,
            [NotNull] Func<string, string> customMessage)
            where TParam : struct, IComparable<TParam>
        {
            // "]0,10[" excludes both 0 and 10.
            Func<string, string> defaultMessage = paramName => string.Format(
                "Parameter '{0}' with value '{1}' must be In Range ']{2},{3}['.", paramName, value, lowerBound, upperBound);

            // The value stays the middle argument here as in every range check.
            ValidateCondition(lowerBound, value, upperBound, Affirm.AffirmInRangeExcludeLowerExcludeUpper,
                parameterName, defaultMessage, customMessage,
                (paramName, ex) => new ArgumentOutOfRangeException(paramName, ex.Message));
        }



        /// <summary>
        /// Validates that given parameter is TRUE. Throws exception if condition is NOT SATISFIED.
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException">If parameter is NOT TRUE.</exception>
        public static void ValidateIsTrue(
            bool parameter)
        {
            ValidateIsTrue(
                parameter,
                parameterName: null,
                customMessage: ValidationHelper.NoOp);
        }

        /// <summary>
        /// Validates that given parameter is TRUE. Throws exception if condition is NOT SATISFIED.
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException">If parameter is NOT TRUE.</exception>
        public static void ValidateIsTrue(
            bool parameter,
            [InvokerParameterName] string parameterName)
        {
            ValidateIsTrue(
                parameter,
                parameterName,
                customMessage: ValidationHelper.NoOp);
        }

        /// <summary>
        /// Validates that given parameter is TRUE. Throws exception if condition is NOT SATISFIED.
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException">If parameter is NOT TRUE.</exception>
        public static void ValidateIsTrue(
            bool parameter,
            [InvokerParameterName] string parameterName,
            [NotNull] Func<string> customMessage)
        {
            // Adapted in the same way as the other checks. The core overload picks the exception
            // type.
            ValidateIsTrue(
                parameter,
                parameterName,
                ValidationHelper.IgnoreDefaultMessage(customMessage));
        }

        /// <summary>
        /// Validates that given parameter is TRUE. Throws exception if condition is NOT SATISFIED.
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException">If parameter is NOT TRUE.</exception>
        public static void ValidateIsTrue(
            bool parameter,
            [InvokerParameterName] string parameterName,
            [NotNull] Func<string, string> customMessage)
        {
            // A failed flag is reported as ArgumentOutOfRangeException, not plain
            // ArgumentException.
            Func<string, string> defaultMessage = paramName => string.Format(
                "Parameter '{0}' is false and is expected to be true.", paramName);

            // The single-value core is used, with the bool as the checked value.
            ValidateCondition(parameter, Affirm.AffirmIsTrue,
                parameterName, defaultMessage, customMessage,
                (paramName, ex) => new ArgumentOutOfRangeException(paramName, ex.Message));
        }



        /// <summary>
        /// Validates that given parameter is FALSE. Throws exception if condition is NOT SATISFIED.
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException">If parameter is NOT FALSE.</exception>
        public static void ValidateIsFalse(
            bool parameter)
        {
            ValidateIsFalse(
                parameter,
                parameterName: null,
                customMessage: ValidationHelper.NoOp);
        }

        /// <summary>
        /// Validates that given parameter is FALSE. Throws exception if condition is NOT SATISFIED.
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException">If parameter is NOT FALSE.</exception>
        public static void ValidateIsFalse(
            bool parameter,
            [InvokerParameterName] string parameterName)
        {
            ValidateIsFalse(
                parameter,
                parameterName,
                customMessage: ValidationHelper.NoOp);
        }

        /// <summary>
        /// Validates that given parameter is FALSE. Throws exception if condition is NOT SATISFIED.
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException">If parameter is NOT FALSE.</exception>
        public static void ValidateIsFalse(
            bool parameter,
            [InvokerParameterName] string parameterName,
            [NotNull] Func<string> customMessage)
        {
            ValidateIsFalse(
                parameter,
                parameterName,
                ValidationHelper.IgnoreDefaultMessage(customMessage));
        }

        /// <summary>
        /// Validates that given parameter is FALSE. Throws exception if condition is NOT SATISFIED.
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException">If parameter is NOT FALSE.</exception>
        public static void ValidateIsFalse(
            bool parameter,
            [InvokerParameterName] string parameterName,
            [NotNull] Func<string, string> customMessage)
        {
            // Mirror of the true check. The same exception type is used when the flag is set.
            Func<string, string> defaultMessage = paramName => string.Format(
                "Parameter '{0}' is true and is expected to be false.", paramName);

            // The mapping matches ValidateIsTrue, so callers can catch one type for both flag
            // checks.
            ValidateCondition(parameter, Affirm.AffirmIsFalse,
                parameterName, defaultMessage, customMessage,
                (paramName, ex) => new ArgumentOutOfRangeException(paramName, ex.Message));
        }



        /// <summary>
        /// Validates that given parameter MATCHES given regular expression. Throws exception if condition is NOT SATISFIED.
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException">If parameter is NOT MATCHED given regular expression.</exception>
        public static void ValidateMatches(
            string parameter,
            Regex regex)
        {
            ValidateMatches(
                parameter,
                regex,
                parameterName: null,
                customMessage: ValidationHelper.NoOp);
        }

        /// <summary>
        /// Validates that given parameter MATCHES given regular expression. Throws exception if condition is NOT SATISFIED.
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException">If parameter is NOT MATCHED given regular expression.</exception>
        public static void ValidateMatches(
            string parameter,
            Regex regex,
            [InvokerParameterName] string parameterName)
        {
            ValidateMatches(
                parameter,
                regex,
                parameterName,
                customMessage: ValidationHelper.NoOp);
        }

        /// <summary>
        /// Validates that given parameter MATCHES given regular expression. Throws exception if condition is NOT SATISFIED.
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException">If parameter is NOT MATCHED given regular expression.</exception>
        public static void ValidateMatches(
            string parameter,
            Regex regex,
            [InvokerParameterName] string parameterName,
            [NotNull] Func<string> customMessage)
        {
            // The regex is forwarded unchanged. The core overload puts it in the default message.
            ValidateMatches(
                parameter,
                regex,
                parameterName,
                ValidationHelper.IgnoreDefaultMessage(customMessage));
        }

        /// <summary>
        /// Validates that given parameter MATCHES given regular expression. Throws exception if condition is NOT SATISFIED.
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException">If parameter is NOT MATCHED given regular expression.</exception>
        public static void ValidateMatches(
            string parameter,
            Regex regex,
            [InvokerParameterName] string parameterName,
            [NotNull] Func<string, string> customMessage)
        {
            // The regex is formatted through its ToString, so the message shows the pattern text
            // as well as the failing value.
            Func<string, string> defaultMessage = paramName => string.Format(
                "Parameter '{0}' with value '{1}' does not match with regex '{2}'.", paramName, parameter, regex);

            // The order is value first, then regex, matching the two-value core.
            ValidateCondition(parameter, regex, Affirm.AffirmMatches,
                parameterName, defaultMessage, customMessage,
                (paramName, ex) => new ArgumentOutOfRangeException(paramName, ex.Message));
        }



        /// <summary>
        /// Validates that given parameter does NOT MATCH given regular expression. Throws exception if condition is NOT SATISFIED.
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException">If parameter does MATCH given regular expression.</exception>
        public static void ValidateDoesNotMatch(
            string parameter,
            Regex regex)
        {
            ValidateDoesNotMatch(
                parameter,
                regex,
                parameterName: null,
                customMessage: ValidationHelper.NoOp);
        }

        /// <summary>
        /// Validates that given parameter does NOT MATCH given regular expression. Throws exception if condition is NOT SATISFIED.
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException">If parameter does MATCH given regular expression.</exception>
        public static void ValidateDoesNotMatch(
            string parameter,
            Regex regex,
            [InvokerParameterName] string parameterName)
        {
            ValidateDoesNotMatch(
                parameter,
                regex,
                parameterName,
                customMessage: ValidationHelper.NoOp);
        }

        /// <summary>
        /// Validates that given parameter does NOT MATCH given regular expression. Throws exception if condition is NOT SATISFIED.
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException">If parameter does MATCH given regular expression.</exception>
        public static void ValidateDoesNotMatch(
            string parameter,
            Regex regex,
            [InvokerParameterName] string parameterName,
            [NotNull] Func<string> customMessage)
        {
            ValidateDoesNotMatch(
                parameter,
                regex,
                parameterName,
                ValidationHelper.IgnoreDefaultMessage(customMessage));
        }

        /// <summary>
        /// Validates that given parameter does NOT MATCH given regular expression. Throws exception if condition is NOT SATISFIED.
        /// </summary>
        /// <exception cref="System.ArgumentOutOfRangeException">If parameter does MATCH given regular expression.</exception>
        public static void ValidateDoesNotMatch(
            string parameter,
            Regex regex,
            [InvokerParameterName] string parameterName,
            [NotNull] Func<string, string> customMessage)
        {
            // The same message shape as the match check with the wording inverted. The captured
            // value is shown as given.
            Func<string, string> defaultMessage = paramName => string.Format(
                "Parameter '{0}' with value '{1}' matches with regex '{2}'.", paramName, parameter, regex);

            // A match here is the failure case. The exception type is shared with ValidateMatches.
            ValidateCondition(parameter, regex, Affirm.AffirmDoesNotMatch,
                parameterName, defaultMessage, customMessage,
                (paramName, ex) => new ArgumentOutOfRangeException(paramName, ex.Message));
        }



        /// <summary>
        /// Validates that given parameters are equal. Throws exception if condition is NOT SATISFIED.
        /// </summary>
        /// <exception cref="System.ArgumentException">If parameters are NOT EQUAL.</exception>
        public static void ValidateAreEqual<TCompare>(
            [CanBeNull] IEquatable<TCompare> leftParameterValue,
            [CanBeNull] IEquatable<TCompare> rightParameterValue)
        {
            ValidateAreEqual(
                leftParameterValue,
                rightParameterValue,
                leftParameterName: null,
                rightParameterName: null,
                customMessage: ValidationHelper.NoOp);
        }

        /// <summary>
        /// Validates that given parameters are equal. Throws exception if condition is NOT SATISFIED.
        /// </summary>
        /// <exception cref="System.ArgumentException">If parameters are NOT EQUAL.</exception>
        public static void ValidateAreEqual<TCompare>(
            [CanBeNull] IEquatable<TCompare> leftParameterValue,
            [CanBeNull] IEquatable<TCompare> rightParameterValue,
            [InvokerParameterName] string leftParameterName,
            [InvokerParameterName] string rightParameterName)
        {
            ValidateAreEqual(
                leftParameterValue,
                rightParameterValue,
                leftParameterName,
                rightParameterName,
                customMessage: ValidationHelper.NoOp);
        }

        /// <summary>
        /// Validates that given parameters are equal. Throws exception if condition is NOT SATISFIED.
        /// </summary>
        /// <exception cref="System.ArgumentException">If parameters are NOT EQUAL.</exception>
        public static void ValidateAreEqual<TCompare>(
            [CanBeNull] IEquatable<TCompare> leftParameterValue,
            [CanBeNull] IEquatable<TCompare> rightParameterValue,
            [InvokerParameterName] string leftParameterName,
            [InvokerParameterName] string rightParameterName,
            [NotNull] Func<string> customMessage)
        {
            // The two names are kept separate all the way down, because the equality message
            // reports both.
            ValidateAreEqual(
                leftParameterValue,
                rightParameterValue,
                leftParameterName,
                rightParameterName,
                ValidationHelper.IgnoreDefaultMessage(customMessage));
        }

        /// <summary>
        /// Validates that given parameters are equal. Throws exception if condition is NOT SATISFIED.
        /// </summary>
        /// <exception cref="System.ArgumentException">If parameters are NOT EQUAL.</exception>
        public static void ValidateAreEqual<TCompare>(
            [CanBeNull] IEquatable<TCompare> leftParameterValue,
            [CanBeNull] IEquatable<TCompare> rightParameterValue,
            [InvokerParameterName] string leftParameterName,
            [InvokerParameterName] string rightParameterName,
            [NotNull] Func<string, string> customMessage)
        {
            // Unlike the other checks, this builds a parameterless generator and applies
            // customMessage itself through FormatMessage. It does not go through
            // CreateMessageGenerator, because there are two parameter names to report.
            Func<string> defaultMessage = () =>
            {
                // Both names are normalised separately, so a blank name on one side does not
                // affect the other.
                var lpName = ValidationHelper.NotBlankParameterName(leftParameterName);
                var rpName = ValidationHelper.NotBlankParameterName(rightParameterName);

                var message = string.Format(
                    "Left Parameter '{0}' with value '{1}' and Right Parameter '{2}' with value '{3}' are not equal.",
                    lpName, leftParameterValue, rpName, rightParameterValue);

                // The custom message is applied here, inside the closure. Passing customMessage
                // anywhere else as well would apply it twice.
                return ValidationHelper.FormatMessage(message, customMessage);
            };

            try
            {
                // AffirmAreEqual is given the closure, so the value text is formatted only if the
                // check invokes the generator.
                Affirm.AffirmAreEqual(leftParameterValue, rightParameterValue, defaultMessage);
            }
            catch (AffirmException ex)
            {
                // The exception carries only the message and no ParamName, because two parameters
                // are involved. The names appear only inside the message text.
                throw new ArgumentException(ex.Message);
            }
        }



        /// <summary>
        /// Validates that given parameters are NOT EQUALS. Throws exception if condition is NOT SATISFIED.
        /// </summary>
        /// <exception cref="System.ArgumentException">If parameters are equal.</exception>
        public static void ValidateAreNotEqual<TCompare>(
            [CanBeNull] IEquatable<TCompare> leftParameterValue,
            [CanBeNull] IEquatable<TCompare> rightParameterValue)
        {
            ValidateAreNotEqual(
                leftParameterValue,
                rightParameterValue,
                leftParameterName: null,
                rightParameterName: null,
                customMessage: ValidationHelper.NoOp);
        }

        /// <summary>
        /// Validates that given parameters are NOT EQUALS. Throws exception if condition is NOT SATISFIED.
        /// </summary>
        /// <exception cref="System.ArgumentException">If parameters are equal.</exception>
        public static void ValidateAreNotEqual<TCompare>(
            [CanBeNull] IEquatable<TCompare> leftParameterValue,
            [CanBeNull] IEquatable<TCompare> rightParameterValue,
            [InvokerParameterName] string leftParameterName,
            [InvokerParameterName] string rightParameterName)
        {
            ValidateAreNotEqual(
                leftParameterValue,
                rightParameterValue,
                leftParameterName,
                rightParameterName,
                customMessage: ValidationHelper.NoOp);
        }

        /// <summary>
        /// Validates that given parameters are NOT EQUALS. Throws exception if condition is NOT SATISFIED.
        /// </summary>
        /// <exception cref="System.ArgumentException">If parameters are equal.</exception>
        public static void ValidateAreNotEqual<TCompare>(
            [CanBeNull] IEquatable<TCompare> leftParameterValue,
            [CanBeNull] IEquatable<TCompare> rightParameterValue,
            [InvokerParameterName] string leftParameterName,
            [InvokerParameterName] string rightParameterName,
            [NotNull] Func<string> customMessage)
        {
            ValidateAreNotEqual(
                leftParameterValue,
                rightParameterValue,
                leftParameterName,
                rightParameterName,
                ValidationHelper.IgnoreDefaultMessage(customMessage));
        }

        /// <summary>
        /// Validates that given parameters are NOT EQUALS. Throws exception if condition is NOT SATISFIED.
        /// </summary>
        /// <exception cref="System.ArgumentException">If parameters are equal.</exception>
        public static void ValidateAreNotEqual<TCompare>(
            [CanBeNull] IEquatable<TCompare> leftParameterValue,
            [CanBeNull] IEquatable<TCompare> rightParameterValue,
            [InvokerParameterName] string leftParameterName,
            [InvokerParameterName] string rightParameterName,
            [NotNull] Func<string, string> customMessage)
        {
            // Mirror of the equality check with the condition inverted. Keep the two closures in
            // step if the message format changes.
            Func<string> defaultMessage = () =>
            {
                var lpName = ValidationHelper.NotBlankParameterName(leftParameterName);
                var rpName = ValidationHelper.NotBlankParameterName(rightParameterName);

                var message = string.Format(
                    "Left Parameter '{0}' with value '{1}' and Right Parameter '{2}' with value '{3}' are equal.",
                    lpName, leftParameterValue, rpName, rightParameterValue);

                // The custom message is applied inside the closure, just as in ValidateAreEqual.
                return ValidationHelper.FormatMessage(message, customMessage);
            };

            try
            {
                Affirm.AffirmAreNotEqual(leftParameterValue, rightParameterValue, defaultMessage);
            }
            catch (AffirmException ex)
            {
                // No ParamName is set, as with the equality check. Callers that read ParamName get
                // null here.
                throw new ArgumentException(ex.Message);
            }
        }



        /// <summary>
        /// Validates that file exists. Throws exception if condition is NOT SATISFIED.
        /// </summary>
        /// <exception cref="System.ArgumentException">If File does NOT exist.</exception>
        public static void ValidateFileExists(
            [NotNull] string filePath)
        {
            // The path itself is not null-checked here. It is handed to the core overload
            // unchanged.
            ValidateFileExists(
                filePath,
                customMessage: ValidationHelper.NoOp);
        }

        /// <summary>
        /// Validates that file exists. Throws exception if condition is NOT SATISFIED.
        /// </summary>
        /// <exception cref="System.ArgumentException">If File does NOT exist.</exception>
        public static void ValidateFileExists(
            [NotNull] string filePath,
            [NotNull] Func<string> customMessage)
        {
            // This adapts the message and then continues to the overload that supplies a null
            // parameterName.
            ValidateFileExists(
                filePath,
                ValidationHelper.IgnoreDefaultMessage(customMessage));
        }

        /// <summary>
        /// Validates that file exists. Throws exception if condition is NOT SATISFIED.
        /// </summary>
        /// <exception cref="System.ArgumentException">If File does NOT exist.</exception>
        public static void ValidateFileExists(
            [NotNull] string filePath,
            [NotNull] Func<string, string> customMessage)
        {
            // The file-path overloads have no name-only form. The path stands in for the name in
            // the default message, so null is passed.
            ValidateFileExists(
                filePath,
                parameterName: null,
                customMessage: customMessage);
        }

        /// <summary>
        /// Validates that file exists. Throws exception if condition is NOT SATISFIED.
        /// </summary>
        /// <exception cref="System.ArgumentException">If File does NOT exist.</exception>
        public static void ValidateFileExists(
            [NotNull] string filePath, 
            [InvokerParameterName] string parameterName,
            [NotNull] Func<string, string> customMessage)
        {
            // The default ignores paramName and reports the path instead. With parameterName left
            // null, a message that includes the name would be less useful than the path.
            Func<string, string> defaultMessage = paramName => $"File does not exist: '{filePath}'.";

            ValidateCondition(
                filePath,
                Affirm.AffirmFileExists,
                parameterName,
                defaultMessage,
                customMessage,
                (_, ex) => new ArgumentException(ex.Message));
        }

        /// <summary>
        /// Shared core for single-value checks. Only AffirmException is translated, and
        /// errorGenerator decides the exception type and how the parameter name is passed. Anything
        /// else thrown by the condition escapes as is.
        /// </summary>
        private static void ValidateCondition<TParam>(
            TParam parameter,
            Action<TParam, Func<string>> condition,
            string parameterName,
            Func<string, string> defaultMessage,
            [NotNull] Func<string, string> customMessage,
            Func<string, AffirmException, Exception> errorGenerator)
        {
            // The message generator is built outside the try block, so an exception raised while
            // building it is never turned into an argument exception.
            var messageGenerator = ValidationHelper.CreateMessageGenerator(parameterName, defaultMessage, customMessage);

            try
            {
                // The condition receives the generator, not a finished string, so it decides
                // whether and when the message text is produced.
                condition(parameter, messageGenerator);
            }
            catch (AffirmException ex)
            {
                // The name is normalised by NotBlankParameterName before it reaches
                // errorGenerator. A null or blank parameterName therefore does not go into the
                // exception unchanged.
                throw errorGenerator(ValidationHelper.NotBlankParameterName(parameterName), ex);
            }
        }

        /// <summary>
        /// Same as the single-value core, but the condition gets two values, a value and its bound
        /// or pattern. Keep the translation logic in step with the other two overloads.
        /// </summary>
        private static void ValidateCondition<TParam1, TParam2>(
            TParam1 param1,
            TParam2 param2,
            Action<TParam1, TParam2, Func<string>> condition,
            string parameterName,
            Func<string, string> defaultMessage,
            [NotNull] Func<string, string> customMessage,
            Func<string, AffirmException, Exception> errorGenerator)
        {
            var messageGenerator = ValidationHelper.CreateMessageGenerator(parameterName, defaultMessage, customMessage);

            try
            {
                // param1 is the checked value and param2 is the comparison operand, in the order
                // the Affirm method expects.
                condition(param1, param2, messageGenerator);
            }
            catch (AffirmException ex)
            {
                // Translation is identical to the single-value form, so every check reports its
                // parameter name the same way.
                throw errorGenerator(ValidationHelper.NotBlankParameterName(parameterName), ex);
            }
        }

        /// <summary>
        /// Three-value core used only by the range checks. The order is lowerBound, value,
        /// upperBound, with the checked value in the middle.
        /// </summary>
        private static void ValidateCondition<TParam1, TParam2, TParam3>(
            TParam1 param1,
            TParam2 param2,
            TParam3 param3,
            Action<TParam1, TParam2, TParam3, Func<string>> condition,
            string parameterName,
            Func<string, string> defaultMessage,
            [NotNull] Func<string, string> customMessage,
            Func<string, AffirmException, Exception> errorGenerator)
        {
            var messageGenerator = ValidationHelper.CreateMessageGenerator(parameterName, defaultMessage, customMessage);

            try
            {
                // The middle argument is the one being validated. Swapping it with a bound would
                // check the wrong number without any compile error, because all three share
                // TParam.
                condition(param1, param2, param3, messageGenerator);
            }
            catch (AffirmException ex)
            {
                throw errorGenerator(ValidationHelper.NotBlankParameterName(parameterName), ex);
            }
        }

        /// <summary>
        /// The legacy overloads check directly and never go through Affirm or custom messages. When
        /// parameterName is omitted, the literal "parameter" is used as the name.
        /// </summary>
        [Obsolete("Please use methods that starts with ValidateXXX")]
        public static void IsNotNull<TParam>(
            [CanBeNull] TParam parameter,
            [InvokerParameterName] string parameterName = null) where TParam : class
        {
            // Only null is rejected. Any non-null reference passes.
            if (parameter == null) throw new ArgumentNullException(parameterName ?? "parameter");
        }

        [Obsolete("Please use methods that starts with ValidateXXX")]
        public static void IsNotNullOrEmpty(
            [CanBeNull] string parameter,
            [InvokerParameterName] string parameterName = null)
        {
            // string.IsNullOrEmpty is true for both cases, so the inner test picks the exception
            // type.
            if (string.IsNullOrEmpty(parameter))
            {
                if (parameter == null)
                {
                    // For null, the name falls back to "parameter" and the fixed text does not
                    // name the argument.
                    throw new ArgumentNullException(parameterName ?? "parameter", "The String may not be null or empty.");
                }
                else
                {
                    // An empty string gives ArgumentOutOfRangeException, the same split as the
                    // newer check.
                    throw new ArgumentOutOfRangeException(parameterName ?? "parameter", "The String may not be null or empty.");
                }
            }
        }

        [Obsolete("Please use methods that starts with ValidateXXX")]
        public static void IsNotNullOrWhiteSpace(
            [CanBeNull] string parameter,
            [InvokerParameterName] string parameterName = null)
        {
            // Null, "" and whitespace-only strings all enter this block.
            if (string.IsNullOrWhiteSpace(parameter))
            {
                if (parameter == null)
                {
                    // Only a null reference reaches this branch.
                    throw new ArgumentNullException(parameterName ?? "parameter", "The String may not be null, empty or consist entirely of whitespace.");
                }
                else
                {
                    // Both "" and "   " are reported as out of range.
                    throw new ArgumentOutOfRangeException(parameterName ?? "parameter", "The String may not be null, empty or consist entirely of whitespace.");
                }
            }
        }

        [Obsolete("Please use methods that starts with ValidateXXX")]
        public static void IsGreaterThan<TParam>(
            TParam parameter,
            TParam minimum,
            [InvokerParameterName] string parameterName = null)
            where TParam : struct, IComparable<TParam>
        {
            // CompareTo returns a negative value, zero or a positive value, so only its sign
            // matters here.
            var result = parameter.CompareTo(minimum);
            // Zero counts as a failure, because equal is not greater. IsGreaterThan(5, 5) throws,
            // while IsGreaterThan(6, 5) passes.
            if (result <= 0)
            {
                // The message uses the capitalised "Parameter" as a fallback, while the
                // exception's ParamName falls back to lowercase "parameter".
                var message = string.Format("{0} must be greater than '{1}' but is '{2}'.",
                    parameterName ?? "Parameter", minimum, parameter);

                throw new ArgumentOutOfRangeException(parameterName ?? "parameter", message);
            }
        }

        [Obsolete("Please use methods that starts with ValidateXXX")]
        public static void IsGreaterThanOrEqualsTo<TParam>(
            TParam parameter,
            TParam minimum,
            [InvokerParameterName] string parameterName = null)
            where TParam : struct, IComparable<TParam>
        {
            // Same comparison as the strict form. Only the threshold below differs.
            var result = parameter.CompareTo(minimum);

            // Only a negative result fails, so equality passes. IsGreaterThanOrEqualsTo(5, 5)
            // passes, while IsGreaterThanOrEqualsTo(4, 5) throws.
            if (result < 0)
            {
                // The fallback casing matches IsGreaterThan: "Parameter" in the text and
                // "parameter" as ParamName.
                var message = string.Format("{0} must be greater than or equals to '{1}' but is '{2}'.",
                    parameterName ?? "Parameter", minimum, parameter);

                throw new ArgumentOutOfRangeException(parameterName ?? "parameter", message);
            }
        }
    }

}
