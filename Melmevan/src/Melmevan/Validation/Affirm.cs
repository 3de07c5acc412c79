/*
 * Guard checks that throw AffirmException when a condition fails: null and blank checks, ordering
 * and range checks through IComparable, boolean, regex, equality, file existence, single-element
 * and XML schema checks. Most checks take a message delegate and call it only on the failing path,
 * so building the text costs nothing when the check passes. The XML checks form a chain. The
 * file-path overloads compile the XSD into an XmlSchemaSet and load the XML, then hand both to the
 * XDocument overload, which checks the root namespace against the set's schemas and then
 * validates, collecting every reported issue before throwing once. CreateAffirmException is where
 * every XML failure becomes an AffirmException, so all XML messages pass through the caller's
 * formatting function.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;

using JetBrains.Annotations;

namespace Melmevan.Validation
{
  /// <summary>
  /// Provides assertions that do nothing if the assertion is true
  /// and throws a <see cref="AffirmException"/> if it's false.
  /// Just what an opposite of <see cref="Ensure"/> would do.
  /// </summary>
  /// <remarks>
  /// Most methods in this class mirror methods in <see cref="Ensure"/> partly
  /// because the phrases 'is' + 'null' + 'affirm' just don't sound fluent.
  /// </remarks>
  public static class Affirm
  {
    /// <summary>
    /// Fails only when the reference is null; the message delegate is not invoked on success, so it
    /// may capture costly formatting.
    /// </summary>
    public static void AffirmIsNotNull<TParam>([CanBeNull] TParam parameter, Func<string> customMessage)
    where TParam: class
    {
      if (parameter == null) throw new AffirmException(customMessage());
    }

    /// <summary>
    /// Works on a Nullable&lt;TParam&gt;: an int? set to null fails, while an int? holding 0
    /// passes.
    /// </summary>
    public static void AffirmHasValue<TParam>(TParam? parameter, Func<string> customMessage)
    where TParam: struct
    {
      if (!parameter.HasValue) throw new AffirmException(customMessage());
    }    

    /// <summary>
    /// Null and the empty string fail; a string of only spaces passes, unlike
    /// AffirmIsNotNullOrWhiteSpace below.
    /// </summary>
    public static void AffirmIsNotNullOrEmpty([CanBeNull] string parameter, Func<string> customMessage)
    {
      if (String.IsNullOrEmpty(parameter)) throw new AffirmException(customMessage());;
    }

    /// <summary>
    /// Fails for null, for empty, and for text made only of white-space characters such as a tab or
    /// spaces.
    /// </summary>
    public static void AffirmIsNotNullOrWhiteSpace([CanBeNull] string parameter, Func<string> customMessage)
    {
      if (String.IsNullOrWhiteSpace(parameter)) throw new AffirmException(customMessage());
    }

    /// <summary>
    /// This is a strict lower bound: any CompareTo result of zero or less fails, so 5 with minimum
    /// 5 throws while 6 passes.
    /// </summary>
    public static void AffirmIsGreaterThan<TParam>(TParam parameter, TParam minimum, Func<string> customMessage)
    where TParam: struct, IComparable<TParam>
    {
      var compareResult = parameter.CompareTo(minimum);
      if (compareResult <= 0) throw new AffirmException(customMessage());
    }

    /// <summary>
    /// Only a negative CompareTo result fails, so 5 with minimum 5 is accepted.
    /// </summary>
    public static void AffirmIsGreaterThanOrEqualsTo<TParam>(TParam parameter, TParam minimum, Func<string> customMessage)
    where TParam: struct, IComparable<TParam>
    {
      var compareResult = parameter.CompareTo(minimum);
      if (compareResult < 0) throw new AffirmException(customMessage());
    }

    /// <summary>
    /// This is a strict upper bound: a CompareTo result of zero or more fails, so 10 with maximum
    /// 10 throws.
    /// </summary>
    public static void AffirmIsLessThan<TParam>(TParam parameter, TParam maximum, Func<string> customMessage)
    where TParam: struct, IComparable<TParam>
    {
      var compareResult = parameter.CompareTo(maximum);
      if (compareResult >= 0) throw new AffirmException(customMessage());
    }

    /// <summary>
    /// Only a positive CompareTo result fails, so 10 with maximum 10 passes and 11 throws.
    /// </summary>
    public static void AffirmIsLessThanOrEqualsTo<TParam>(TParam parameter, TParam maximum, Func<string> customMessage)
    where TParam: struct, IComparable<TParam>
    {
      var compareResult = parameter.CompareTo(maximum);
      if (compareResult > 0) throw new AffirmException(customMessage());
    }

    /// <summary>
    /// Inclusive at both ends. The arguments come in the order lowerBound, value, upperBound,
    /// unlike the single-bound methods, which take the value first.
    /// </summary>
    public static void AffirmInRangeIncludeLowerIncludeUpper<TParam>(TParam lowerBound,
                                                                     TParam value,
                                                                     TParam upperBound,
                                                                     Func<string> customMessage)
    where TParam: struct, IComparable<TParam>
    {
      // A true result from ValidationHelper.CheckForNaN marks the value out of range at once and
      // skips the bound comparisons.
      var valueOutOfRange = ValidationHelper.CheckForNaN(value);
      
      if (!valueOutOfRange)
      {
        var outsideLowerBoundComparison = value.CompareTo(lowerBound);
        var outsideUpperBoundComparison = value.CompareTo(upperBound);

        // The value is out of range when it lies below both bounds or above both. With bounds 1
        // and 10, value 0 gives -1 and -1 and fails, value 10 gives 1 and 0 and passes, and value
        // 1 gives 0 and -1 and passes.
        if (outsideLowerBoundComparison < 0 && outsideUpperBoundComparison < 0 ||
            outsideLowerBoundComparison > 0 && outsideUpperBoundComparison > 0)
        {
          valueOutOfRange = true;
        }
      }

      if (valueOutOfRange)
      {
        throw new AffirmException(customMessage());
      }
    }

    /// <summary>
    /// Lower bound inclusive and upper bound exclusive, with the same lower, value, upper argument
    /// order.
    /// </summary>
    public static void AffirmInRangeIncludeLowerExcludeUpper<TParam>(TParam lowerBound,
                                                                     TParam value,
                                                                     TParam upperBound,
                                                                     Func<string> customMessage)
    where TParam: struct, IComparable<TParam>
    {
      var valueOutOfRange = ValidationHelper.CheckForNaN(value);
      
      if (!valueOutOfRange)
      {
        var outsideLowerBoundComparison = value.CompareTo(lowerBound);
        var outsideUpperBoundComparison = value.CompareTo(upperBound);

        // The first clause rejects a value above the lower bound that reaches or passes the upper;
        // the second rejects one below both. With bounds 1 and 10, value 10 gives 1 and 0 and
        // fails, value 1 gives 0 and -1 and passes, and value 0 fails.
        if (outsideLowerBoundComparison > 0 && outsideUpperBoundComparison >= 0 ||
            outsideLowerBoundComparison < 0 && outsideUpperBoundComparison < 0)
        {
          valueOutOfRange = true;
        }
      }

      if (valueOutOfRange)
      {
        throw new AffirmException(customMessage());
      }
    }

    /// <summary>
    /// Lower bound exclusive and upper bound inclusive, with the same argument order as the other
    /// range checks.
    /// </summary>
    public static void AffirmInRangeExcludeLowerIncludeUpper<TParam>(TParam lowerBound,
                                                                     TParam value,
                                                                     TParam upperBound,
                                                                     Func<string> customMessage)
    where TParam: struct, IComparable<TParam>
    {
      var valueOutOfRange = ValidationHelper.CheckForNaN(value);
      
      if (!valueOutOfRange)
      {
        var outsideLowerBoundComparison = value.CompareTo(lowerBound);
        var outsideUpperBoundComparison = value.CompareTo(upperBound);

        // With bounds 1 and 10, value 1 gives 0 and -1, which meets the first clause, so it fails.
        // Value 10 gives 1 and 0 and passes, because the second clause needs a strictly positive
        // upper comparison. Value 11 gives 1 and 1 and fails.
        if (outsideLowerBoundComparison <= 0 && outsideUpperBoundComparison < 0 ||
            outsideLowerBoundComparison > 0 && outsideUpperBoundComparison > 0)
        {
          valueOutOfRange = true;
        }
      }

      if (valueOutOfRange)
      {
        throw new AffirmException(customMessage());
      }
    }

    public static void AffirmInRangeExcludeLowerExcludeUpper<TParam>(TParam lowerBound,
                                                                     TParam value,
                                                                     TParam upperBound,
                                                                     Func<string> customMessage)
    where TParam: struct, IComparable<TParam>
    {
      var valueOutOfRange = ValidationHelper.CheckForNaN(value);
      
      if (!valueOutOfRange)
      {
        var outsideLowerBoundComparison = value.CompareTo(lowerBound);
        var outsideUpperBoundComparison = value.CompareTo(upperBound);

        // With both ends exclusive, a single OR is enough, since touching either bound fails. With
        // bounds 1 and 10, values 1 and 10 throw while 2 through 9 pass.
        if (outsideLowerBoundComparison <= 0 || outsideUpperBoundComparison >= 0)
        {
          valueOutOfRange = true;
        }
      }

      if (valueOutOfRange)
      {
        throw new AffirmException(customMessage());
      }
    }

    /// <summary>
    /// Fails when the condition is false; AffirmIsFalse below is its mirror.
    /// </summary>
    public static void AffirmIsTrue(bool parameter, Func<string> customMessage)
    {
      if (!parameter) throw new AffirmException(customMessage());
    }

    public static void AffirmIsFalse(bool parameter, Func<string> customMessage)
    {
      if (parameter) throw new AffirmException(customMessage());
    }

    /// <summary>
    /// IsMatch finds a match anywhere in the string unless the pattern is anchored. A null
    /// parameter makes Regex throw ArgumentNullException rather than AffirmException.
    /// </summary>
    public static void AffirmMatches(String parameter, Regex regex, Func<string> customMessage)
    {
      if (!regex.IsMatch(parameter)) throw new AffirmException(customMessage());
    }

    /// <summary>
    /// Fails as soon as the regex matches any part of the parameter.
    /// </summary>
    public static void AffirmDoesNotMatch(String parameter, Regex regex, Func<string> customMessage)
    {
      if (regex.IsMatch(parameter)) throw new AffirmException(customMessage());
    }

    public static void AffirmAreEqual<TCompare>([CanBeNull] IEquatable<TCompare> leftParameterValue,
                                                [CanBeNull] IEquatable<TCompare> rightParameterValue,
                                                Func<string> customMessage)
    {
      /* it is almost always a mistake to overload == and != over
       *  object.Equals(object) and object.ReferenceEquals(object, object). */
      
      bool equals;
      // ReferenceEquals tests for null without going through any == overload the compared type may
      // define.
      var leftParameterValueIsNull = ReferenceEquals(null, leftParameterValue);
      var rightParameterValueIsNull = ReferenceEquals(null, rightParameterValue);
      
      // Two nulls count as equal, and one null against a non-null counts as unequal. Equals is
      // reached only when both exist, so it is never called on a null receiver.
      if (leftParameterValueIsNull && rightParameterValueIsNull)
      {
        equals = true;
      }
      else if (leftParameterValueIsNull || rightParameterValueIsNull)
      {
        equals = false;
      }
      else
      {
        // This resolves to object.Equals(object), because the argument's static type is
        // IEquatable<TCompare> and not TCompare, so the result depends on the type's
        // Equals(object) override.
        equals = leftParameterValue.Equals(rightParameterValue);
      }

      if (!(equals)) throw new AffirmException(customMessage());
    }

    public static void AffirmAreNotEqual<TCompare>([CanBeNull] IEquatable<TCompare> leftParameterValue,
                                                   [CanBeNull] IEquatable<TCompare> rightParameterValue,
                                                   Func<string> customMessage)
    {
      /* it is almost always a mistake to overload == and != over
       *  object.Equals(object) and object.ReferenceEquals(object, object). */
      
      bool notEquals;
      var leftParameterValueIsNull = ReferenceEquals(null, leftParameterValue);
      var rightParameterValueIsNull = ReferenceEquals(null, rightParameterValue);
      
      // The exact inverse of AffirmAreEqual: two nulls are equal here, so this check fails for
      // them.
      if (leftParameterValueIsNull && rightParameterValueIsNull)
      {
        notEquals = false;
      }
      else if (leftParameterValueIsNull || rightParameterValueIsNull)
      {
        notEquals = true;
      }
      else
      {
        notEquals = !leftParameterValue.Equals(rightParameterValue);
      }

      if (!(notEquals)) throw new AffirmException(customMessage());
    }
    

    /// <summary>
    /// File.Exists returns false rather than throwing for null, empty or invalid paths, and for
    /// files the caller cannot access, so all of those fail here.
    /// </summary>
    public static void AffirmFileExists(string filePath, Func<string> customMessage)
    {
      if (!(File.Exists(filePath)))
      {
        throw new AffirmException(customMessage());
      }
    }

    /// <summary>
    /// Unlike the other checks, the delegate supplies only a description of the element kind, and
    /// the message itself is composed here.
    /// </summary>
    public static void AffirmExactlyOneElement<T>(IEnumerable<T> elements, Func<string> elementDescription)
    {
      // Count() may enumerate the whole sequence, so a lazy query is run by this call; a null
      // sequence makes Count throw ArgumentNullException.
      var elementCount = elements.Count();
      if (elementCount == 1) return;

      string message;
      if (elementCount == 0)
      {
        message = String.Format("No {0} found.", ValidationHelper.NotBlankElementTypeName(elementDescription));
      }
      else
      {
        // With three elements this gives "More than one (3) ... found.", where the dots are the
        // text returned by ValidationHelper.NotBlankElementTypeName.
        message = String.Format("More than one ({0}) {1} found.",
          elementCount,
          ValidationHelper.NotBlankElementTypeName(elementDescription));
      }

      throw new AffirmException(message);
    }
    
     public static void AffirmXmlIsValid([NotNull] XDocument aXDocument,
                                         [NotNull] XmlSchemaSet aXmlSchemaSet)
     {
        // Passes the identity function, so validation messages reach AffirmException unchanged.
        AffirmXmlIsValid(aXDocument,
                         aXmlSchemaSet,
                         message => message);
     }

     public static void AffirmXmlIsValid([NotNull] XDocument aXDocument,
                                         [NotNull] XmlSchemaSet aXmlSchemaSet,
                                         [NotNull] Func<string, string> aCustomErrorMessage)
     {
        // The namespace check runs first, so a mismatch between the root namespace and the schema
        // set is reported on its own before any schema validation starts.
        ValidateNamespace(Ensure.EnsureIsNotNull(aXDocument, "aXDocument"),
                          Ensure.EnsureIsNotNull(aXmlSchemaSet, "aXmlSchemaSet"),
                          Ensure.EnsureIsNotNull(aCustomErrorMessage, "aCustomErrorMessage"));

        // Collects every issue the validator reports through the handler, whatever its severity,
        // so warnings also lead to the final throw.
        var validationExceptions = new List<AffirmException>();

        // ReSharper disable once ImplicitlyCapturedClosure
        ValidationEventHandler eventHandler = (sender, args) => validationExceptions.Add(
           CreateAffirmException(args.Severity, args.Exception, aCustomErrorMessage));

        try
        {
           // When given a handler, Validate reports problems to it rather than throwing; the catch
           // covers an XmlSchemaValidationException that still escapes.
           aXDocument.Validate(aXmlSchemaSet, eventHandler);
        }
        catch (XmlSchemaValidationException exc)
        {
           throw CreateAffirmException(XmlSeverityType.Error, exc, aCustomErrorMessage);
        }
      
        // The collected exceptions, each already formatted by CreateAffirmException, are wrapped
        // together in one AggregateException that becomes the inner exception.
        if (validationExceptions.Count  > 0)
        {
          throw new AffirmException("Schema validation caused at least one validation error",
                                    new AggregateException(validationExceptions));
        }
     }

     public static void AffirmXmlIsValid([NotNull] String aXmlFilePath,
                                         [NotNull] String aXsdFilePath,
                                         [CanBeNull] String aTargetNameSpace = null)
     {
        // The target namespace is optional; passing null lets XmlSchemaSet take the namespace from
        // the XSD itself.
        AffirmXmlIsValid(aXmlFilePath,
                         aXsdFilePath,
                         message => message,
                         aTargetNameSpace);
     }

     public static void AffirmXmlIsValid([NotNull] String aXmlFilePath,
                                         [NotNull] String aXsdFilePath,
                                         [NotNull] Func<string, string> aCustomErrorMessage,
                                         [CanBeNull] String aTargetNameSpace = null)
     {
        // The set is filled from a single XSD file, and the XML is loaded only after that schema
        // has been added without error.
        var schemas = new XmlSchemaSet();

        try
        {
           schemas.Add(aTargetNameSpace, Ensure.EnsureIsNotNullOrWhiteSpace(aXsdFilePath, "aXsdFilePath"));
        }
        catch (XmlException exc)
        {
           // seems that XmlSchemaSet.Add() does not validate the document (if the document contains something that is not
           // validly described in the XSD file), it just reports schema compile errors
           throw CreateAffirmException(XmlSeverityType.Error, exc, aCustomErrorMessage);
        }
        catch (XmlSchemaException exc)
        {
           // XmlSchemaException for Xsd to schema set compiling errors
           throw CreateAffirmException(XmlSeverityType.Error, exc, aCustomErrorMessage);
        }

        // Exceptions from XDocument.Load, such as a missing XML file or malformed XML, are not
        // caught here and propagate unwrapped.
        AffirmXmlIsValid(XDocument.Load(Ensure.EnsureIsNotNullOrWhiteSpace(aXmlFilePath, "aXmlFilePath")),
                         schemas,
                         aCustomErrorMessage);
     }

     /// <summary>
     /// Builds text such as "XML validation Error: " followed by the inner message, runs it through
     /// the caller's formatter, and keeps the original exception as the inner exception.
     /// </summary>
     private static AffirmException CreateAffirmException(XmlSeverityType aSeverityType, 
                                                          Exception aSchemaException,
                                                          Func<string, string> aCustomErrorMessage)
     {
        var fullMessage = String.Format("XML validation {0}: {1}", aSeverityType, aSchemaException.Message);
        return new AffirmException(aCustomErrorMessage(fullMessage), aSchemaException);
     }

     private static void ValidateNamespace(XDocument aXDocument,
                                           XmlSchemaSet aXmlSchemaSet,
                                           Func<string, string> aCustomErrorMessage)
     {
        // A document without a root element cannot be matched to any schema, so it fails before
        // the namespace lookup.
        var element = aXDocument.Root;
        if (element == null)
        {
          throw CreateAffirmException(XmlSeverityType.Error, 
                                      new XmlException("The Xml document has no root element"),
                                      aCustomErrorMessage);
        }       

        var xmlNamespace = element.Name.NamespaceName;
        
        // A root with no namespace requires that no schema in the set declare a target namespace.
        // The first schema that does declare one causes the throw, and an empty set passes.
        if (String.IsNullOrWhiteSpace(xmlNamespace))
        {
          // for now we stick to "Schemas contain at least one Schema that no namespace"
          foreach (XmlSchema schema in aXmlSchemaSet.Schemas())
          {
            if (!String.IsNullOrWhiteSpace(schema.TargetNamespace))
              throw CreateAffirmException(XmlSeverityType.Error,
                                          new XmlSchemaValidationException(String.Format(
                                            "Found schema with target namespace '{0}', but expected no namespace",
                                            schema.TargetNamespace)),
                                          aCustomErrorMessage);
          }
        }
        else
        {
          // Schema set must contain a schema of the expected namespace to validate against
          var namespaceNotFound = true;
          foreach (XmlSchema schema in aXmlSchemaSet.Schemas())
          {
            // Compares by ordinal string equality with each schema's TargetNamespace. One match is
            // enough, so the loop stops there, while an empty set leaves namespaceNotFound true
            // and throws.
            if (xmlNamespace != schema.TargetNamespace) continue;

            namespaceNotFound = false;
            break;
          }

          if (namespaceNotFound)
          {
            throw CreateAffirmException(XmlSeverityType.Error,
                                        new XmlSchemaValidationException(String.Format(
                                          "No schema with expected target namespace '{0}' was found",
                                          xmlNamespace)),
                                        aCustomErrorMessage);
          }
        }
     }
  }
}
