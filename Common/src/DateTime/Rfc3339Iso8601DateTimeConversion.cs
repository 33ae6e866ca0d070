/*
 * Converts UTC DateTime values to and from one fixed text form that has whole seconds and a
 * literal "Z". The invariant culture is always used, so the text does not vary with the machine's
 * regional settings.
 */
using System;
using System.Globalization;

namespace Common.DateTime
{
    public class Rfc3339Iso8601DateTimeConversion
    {
        /// <summary>
        /// Example: 2016-08-25T09:45:05Z
        /// 
        /// It is important to
        /// - have the format in a single place. 
        /// - force invariant culture in all conversions.
        /// </summary>
        public const string Format = @"yyyy'-'MM'-'dd'T'HH':'mm':'ss'Z'";

        /// <summary>
        /// Local and Unspecified kinds are rejected. The format has no fractional part, so
        /// 09:45:05.789 UTC becomes "2016-08-25T09:45:05Z".
        /// </summary>
        public string ToString(System.DateTime utcDateTime)
        {
            if (utcDateTime.Kind != DateTimeKind.Utc)
            {
                throw new ArgumentException("Given value should be UTC.", nameof(utcDateTime));
            }

            return utcDateTime.ToString(Format, DateTimeFormatInfo.InvariantInfo);
        }

        /// <summary>
        /// Returns false with DateTime.MinValue for null, blank or any text that does not match the
        /// format exactly. Text with fractional seconds or an offset such as "+02:00" is rejected.
        /// </summary>
        public bool TryParse(string value, out System.DateTime resultAsUtcDateTime)
        {
            bool result = false;
            resultAsUtcDateTime = System.DateTime.MinValue;
            if (!string.IsNullOrWhiteSpace(value))
            {
                System.DateTime parsed;
                if (System.DateTime.TryParseExact(value, Format, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.AdjustToUniversal, out parsed))
                {
                    // The kind is set to UTC, so the parsed value is accepted by ToString again.
                    resultAsUtcDateTime = System.DateTime.SpecifyKind(parsed, DateTimeKind.Utc);
                    result = true;
                }
            }
            return result;
        }
    }
}
