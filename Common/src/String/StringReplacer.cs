/*
 * Replaces text by position or between two markers while keeping the markers themselves. Matching
 * is ordinal and uses the first start marker and the first end marker after it.
 */
using System;

namespace Common.String
{
    public class StringReplacer
    {
        public string ReplaceStringBetween(string text, string start, string end, string to, bool allowEndToNotExistInText = true)
        {
            string result = text;
            int startIndex = text.IndexOf(start, StringComparison.Ordinal);
            if (startIndex >= 0)
            {
                int endIndex = text.IndexOf(end, startIndex + start.Length, StringComparison.Ordinal);
                if (endIndex >= 0)
                {
                    // For example, with text "a=1;b", start "=", end ";" and to "9": startIndex is
                    // 1 and endIndex is 3, so the single character at index 2 is replaced, giving
                    // "a=9;b".
                    result = ReplaceAt(text, startIndex + start.Length, endIndex - (startIndex + start.Length), to);
                }
                else if (endIndex == -1 && allowEndToNotExistInText)
                {
                    result = ReplaceAt(text, startIndex + start.Length, to);
                }
            }

            return result;
        }

        public string ReplaceAt(string text, int index, int length, string to)
        {
            // Math.Min caps the removed length at the end of the text, so a length running past it
            // is cut short instead of throwing.
            return text.Remove(index, Math.Min(length, text.Length - index)).Insert(index, to);
        }

        public string ReplaceAt(string text, int index, string to)
        {
            return text.Remove(index).Insert(index, to);
        }
    }
}
