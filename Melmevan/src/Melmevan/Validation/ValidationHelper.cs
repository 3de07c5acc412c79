/*
 * Supplies internal helpers for argument checks: spotting NaN in generic numeric values and
 * building error messages lazily. The message builders replace a blank parameter name with
 * placeholder text. They let a caller-supplied delegate override the default text, and fall back
 * to the default when that delegate is absent or returns null or whitespace.
 */
using System;

namespace Melmevan.Validation
{
  internal static class ValidationHelper
  {
    /// <summary>
    /// Only double and float can hold NaN, so any other struct, such as an int of 5, returns false
    /// without being converted.
    /// </summary>
    internal static bool CheckForNaN<TParam>(TParam value)
      where TParam : struct, IComparable<TParam>
    {
      var returnValue = false;

      if (typeof (TParam) == typeof (double) ||
        typeof (TParam) == typeof (float))
      {
        // Widening a float NaN to double keeps it NaN, so one IsNaN test covers both types.
        var doubleValue = Convert.ToDouble(value);
        returnValue = double.IsNaN(doubleValue);
      }

      return returnValue;
    }

    internal static string NotBlankParameterName(string parameterName)
    {
      return string.IsNullOrWhiteSpace(parameterName)
        ? "<UnknownParameterName>"
        : parameterName;
    }

    internal static string NotBlankElementTypeName(Func<string> queriedEntity)
    {
      var elementTypeName = queriedEntity?.Invoke();
      return string.IsNullOrWhiteSpace(elementTypeName)
        ? "<UnknownElementType>"
        : elementTypeName;
    }

    internal static string FormatMessage(string parameterName, Func<string> customMessage)
    {
      string formattedParameterName = NotBlankParameterName(parameterName);
      // For parameterName "count" this gives "Parameter 'count' is null."; a blank name gives
      // "Parameter '<UnknownParameterName>' is null.".
      var defaultMessage = $"Parameter '{formattedParameterName}' is null.";

      if (customMessage == null)
      {
        return defaultMessage;
      }

      var customizedMessage = customMessage();
      return string.IsNullOrWhiteSpace(customizedMessage)
        ? defaultMessage
        : customizedMessage;
    }

    internal static string FormatMessage(string defaultMessage, Func<string, string> customMessage)
    {
      if (customMessage == null)
      {
        return defaultMessage;
      }

      var customizedMessage = customMessage(defaultMessage);
      return string.IsNullOrWhiteSpace(customizedMessage)
        ? defaultMessage
        : customizedMessage;
    }

    internal static Func<string> CreateMessageGenerator(string parameterName, Func<string> customMessage)
    {
      // Nothing is formatted here; the message delegates run only when the returned delegate is
      // invoked.
      return () => FormatMessage(parameterName, customMessage);
    }

    internal static Func<string> CreateMessageGenerator(
      string parameterName,
      Func<string, string> defaultMessage,
      Func<string, string> customMessage)
    {
      return () =>
      {
        var formattedParameterName = NotBlankParameterName(parameterName);
        // The default-message delegate always receives the non-blank form of the name, never null
        // or whitespace.
        var message = defaultMessage(formattedParameterName);
        return FormatMessage(message, customMessage);
      };
    }

    /// <summary>
    /// Adapts a plain message delegate to the shape that takes the default text, which it discards.
    /// </summary>
    internal static Func<string, string> IgnoreDefaultMessage(Func<string> customMessage)
    {
      return (ignoreDefaultMessage) => customMessage();
    }

    /// <summary>
    /// If this is passed as the custom message, its null result makes FormatMessage fall back to
    /// the default text.
    /// </summary>
    internal static string NoOp()
    {
      return null;
    }
  }
}
