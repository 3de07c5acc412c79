/*
 * Renders a data record as one line of comma-separated 'name'='value' pairs in field order, with
 * both a null record and database null values shown as <null>.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;

namespace Melmevan.ExtensionMethods
{
    public static class DbDataRecordExtensionMethods
    {
        public static string ToQuotedString(this DbDataRecord d)
        {
            if (d == null) return "<null>";
            return string.Join(", ", FieldValueStrings(d));
        }

        static IEnumerable<string> FieldValueStrings(DbDataRecord dbDataRecord)
        {
            // A record with zero fields yields no pairs, so the joined result is an empty string.
            for (int i = 0; i < dbDataRecord.FieldCount; i++)
            {
                yield return string.Format("'{0}'='{1}'", dbDataRecord.GetName(i), FieldValueToString(dbDataRecord, i));
            }
        }

        static object FieldValueToString(DbDataRecord dbDataRecord, int i)
        {
            var val = dbDataRecord.GetValue(i);
            // Values that are not database nulls go through composite formatting, which uses the
            // current culture.
            if (val == System.DBNull.Value)
                return "<null>";
            return string.Format("{0}", val);
        }
    }
}
