/*
 * Compares two values through IEquatable references with explicit null handling. Two nulls count
 * as equal, exactly one null counts as unequal, and otherwise the left value's Equals decides.
 * AreNotEqual mirrors AreEqual's branches with every result inverted.
 */
using System;
using JetBrains.Annotations;

namespace Melmevan.Validation
{
  /// <summary>
  ///   Represents a static helper type ensuring the validity and integrity of arguments passed from
  ///   caller to callee. Using this type, one can ensure that thrown exceptions contain highly specific,
  ///   piped together and well formatted parameter names. Consider this type your primary choice for
  ///   argument validation.
  /// </summary>
  [Obsolete("Use the static class 'Ensure or Validate' instead.")]
  public static class Verify
  {
    /// <summary>
    ///   Determines whether the values within two <see cref="IEquatable{T}" /> parameters are equal.
    /// </summary>
    /// <typeparam name="TCompare">The type to compare.</typeparam>
    /// <param name="left">The first element to compare.</param>
    /// <param name="right">The second element to compare.</param>
    public static bool AreEqual<TCompare>([CanBeNull] IEquatable<TCompare> left, [CanBeNull] IEquatable<TCompare> right)
    {
      // ReferenceEquals bypasses any overloaded == on the implementing type; a value-type argument
      // arrives boxed, so it is never null here.
      var leftIsNull = ReferenceEquals(null, left);
      var rightIsNull = ReferenceEquals(null, right);

      if (leftIsNull && rightIsNull)
        return true;

      if (leftIsNull || rightIsNull)
        return false;

      // Since right is typed as the interface rather than TCompare, this call resolves to
      // Equals(object), so the result rests on the left instance's override of that method.
      return left.Equals(right);
    }

    /// <summary>
    ///   Determines whether the values within two <see cref="IEquatable{T}" /> parameters do not
    ///   equal.
    /// </summary>
    /// <typeparam name="TCompare">The type to compare.</typeparam>
    /// <param name="left">The first element to compare against.</param>
    /// <param name="right">The second element to compare against.</param>
    public static bool AreNotEqual<TCompare>([CanBeNull] IEquatable<TCompare> left, [CanBeNull] IEquatable<TCompare> right)
    {
      var leftIsNull = ReferenceEquals(null, left);
      var rightIsNull = ReferenceEquals(null, right);

      if (leftIsNull && rightIsNull)
        return false;

      if (leftIsNull || rightIsNull)
        return true;

      // For two non-null values this is always the negation of what AreEqual returns.
      return !left.Equals(right);
    }
  }
}
