/*
 * Turns exceptions into text and runs queries over their InnerException chains. RecursiveDump
 * writes a dashed header, type name, message and stack trace for an exception and each exception
 * in its inner chain. For an AggregateException it flattens the aggregate and dumps each leaf in
 * turn. GetAllExceptions walks the single inner chain, and GetAllMessages and
 * ContainsAnyInstanceOfType build on it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Melmevan.ExtensionMethods
{
    public static class ExceptionExtensionMethods
    {
        public static string RecursiveDump(this Exception ex)
        {
            var sb = new StringBuilder();
            var aggregateExceptionToProcess = ex as AggregateException;
            if (aggregateExceptionToProcess != null)
            {
                // The count is read before flattening, so a nested aggregate counts as one item
                // here even though all of its leaves are dumped.
                sb.AppendLine("-------------------- Aggregate Exception with " + aggregateExceptionToProcess.InnerExceptions.Count + " items.");
                aggregateExceptionToProcess = aggregateExceptionToProcess.Flatten();
                foreach (var e in aggregateExceptionToProcess.InnerExceptions)
                {
                    // Only the leaves are written; the aggregate's own message and stack trace do
                    // not appear.
                    sb.Append(RecursiveDump(e));
                }
            }
            else
            {
                sb.AppendLine("-------------------- Top-Level Exception");
                sb.AppendLine(ex.GetType().Name);
                sb.AppendLine(ex.Message);
                sb.AppendLine(ex.StackTrace);
                var inner = ex.InnerException;
                var innerCounter = 1;
                while (inner != null)
                {
                    sb.AppendLine("-------------------- Inner Exception (depth = " + innerCounter + ")");
                    sb.AppendLine(inner.GetType().Name);
                    sb.AppendLine(inner.Message);
                    sb.AppendLine(inner.StackTrace);
                    inner = inner.InnerException;
                    innerCounter++;
                }
            }

            return sb.ToString();
        }

        public static IEnumerable<Exception> GetAllExceptions(this Exception e)
        {
            // Only the single InnerException link is followed, starting with e itself, so the
            // inner exceptions of an AggregateException are not visited.
            for (var ex = e; ex != null; ex = ex.InnerException)
                yield return ex;
        }

        public static string GetAllMessages(this Exception e)
        {
            // For example, an outer "A" wrapping "B" gives "A", then a new line, then "--> B".
            var separator = Environment.NewLine + "--> ";
            return string.Join(separator, e.GetAllExceptions().Select(ex => ex.Message));
        }

        /// <summary>
        /// Returns true if the exception, or any inner exception, matches the given type.
        /// </summary>
        /// <param name="e">this exception to query</param>
        /// <param name="toFind">the exception type to search for</param>
        /// <returns>true if this exception, or an inner exception, has the given type</returns>
        public static bool ContainsAnyInstanceOfType(this Exception e, Type toFind)
        {
            // IsInstanceOfType also matches subclasses of toFind, not only the exact type.
            return e.GetAllExceptions().Any(toFind.IsInstanceOfType);
        }
    }
}
