using System;
using System.Collections.Generic;
using System.IO;

namespace Common.String
{
    public class ExtractorFromString
    {
        /// <summary>
        /// Uses the first start and the first end after it. For example, "x[ab]y[cd]" with "[" and
        /// "]" gives "ab". If end is missing, this returns the rest after start, or empty when
        /// allowEndToNotExistInText is false. If start is missing, it returns empty.
        /// </summary>
        public string GetStringBetween(string text, string start, string end, bool allowEndToNotExistInText = true)
        {
            string result = string.Empty;
            int startIndex = text.IndexOf(start, StringComparison.Ordinal);
            if (startIndex >= 0)
            {
                int endIndex = text.IndexOf(end, startIndex + start.Length, StringComparison.Ordinal);
                if (endIndex >= 0)
                {
                    result = text.Substring(startIndex + start.Length, endIndex - (startIndex + start.Length));
                }
                else if (endIndex == -1 && allowEndToNotExistInText)
                {
                    result = text.Substring(startIndex + start.Length);
                }
            }

            return result;
        }

        /// <summary>
        /// "k=v=w" with "=" gives "v=w". Without the separator it gives empty.
        /// </summary>
        public string GetStringAfter(string text, string separator)
        {
            string result = string.Empty;
            int startIndex = text.IndexOf(separator, StringComparison.Ordinal);
            if (startIndex >= 0)
            {
                result = text.Substring(startIndex + separator.Length);
            }

            return result;
        }

        /// <summary>
        /// If the separator is not within string, the method extracts nothing: Returns tuple of empty strings, or tuple of text and empty string if allowSeparatorToNotExistInText is set.
        /// </summary>
        public Tuple<string, string> SplitFirst_RestBeginsWithSeparator(string text, string separator, bool allowSeparatorToNotExistInText = false)
        {
            int startIndex = text.IndexOf(separator, StringComparison.Ordinal);
            if (startIndex >= 0)
            {
                // The second item keeps the separator: "k=v=w" with "=" gives ("k", "=v=w").
                return new Tuple<string, string>(text.Substring(0, startIndex), text.Substring(startIndex));
            }
            else
            {
                if (allowSeparatorToNotExistInText)
                {
                    return new Tuple<string, string>(text, string.Empty);
                }

                return new Tuple<string, string>(string.Empty, string.Empty);
            }
        }

        /// <summary>
        /// If the separator is not within string, the method extracts nothing: Returns tuple of empty strings.
        /// </summary>
        /// <param name="text">Text to act upon.</param>
        /// <param name="separator">Separator which will split the text</param>
        /// <returns>string: characters before the separator; string: characters after the separator.</returns>
        public Tuple<string, string> SplitFirst_RestStartsAfterSeparator(string text, string separator)
        {
            int startIndex = text.IndexOf(separator, StringComparison.Ordinal);
            if (startIndex >= 0)
            {
                // "k=v=w" with "=" gives ("k", "v=w").
                return new Tuple<string, string>(text.Substring(0, startIndex), text.Substring(startIndex + separator.Length));
            }
            else
            {
                return new Tuple<string, string>(string.Empty, string.Empty);
            }
        }

        /// <summary>
        /// If the separator is not within string, the method extracts nothing: Returns tuple of empty strings.
        /// </summary>
        /// <param name="text">Text to act upon.</param>
        /// <param name="separator">Separator which will split the text</param>
        /// <returns>string: characters before the last separator; string: characters after the last separator.</returns>
        public Tuple<string, string> SplitRest_LastStartsAfterSeparator(string text, string separator)
        {
            // Splits at the last occurrence: "k=v=w" with "=" gives ("k=v", "w").
            int startIndex = text.LastIndexOf(separator, StringComparison.Ordinal);
            if (startIndex >= 0)
            {
                return new Tuple<string, string>(text.Substring(0, startIndex), text.Substring(startIndex + separator.Length));
            }
            else
            {
                return new Tuple<string, string>(string.Empty, string.Empty);
            }
        }

        /// <summary>
        /// Get beginning of a text.
        /// This method does not throw exception if countOfChars exceeds length of text.
        /// </summary>
        /// <param name="text">Text to act upon.</param>
        /// <param name="countOfChars">How many chars to include from the begining.</param>
        public string GetBeginning_Nothrow(string text, int countOfChars)
        {
            // Null text gives null. A negative count throws.
            return text?.Substring(0, countOfChars < text.Length ? countOfChars : text.Length);
        }

        /// <summary>
        /// Get end of a text.
        /// This method does not throw exception if countOfChars exceeds length of text.
        /// </summary>
        /// <param name="text">Text to act upon.</param>
        /// <param name="countOfChars">How many chars to include from the end.</param>
        public string GetEnd_Nothrow(string text, int countOfChars)
        {
            // "abcdef" with 2 gives "ef". Null text gives null. A negative count throws in
            // Substring.
            if (text != null && countOfChars > text.Length)
            {
                return text;
            }

            return text?.Substring(text.Length - countOfChars, countOfChars);
        }

        /// <summary>
        /// Convert text into chunks that are lines. Line breaks are excluded from the returned strings.
        /// </summary>
        public List<string> GetLines(string text)
        {
            // ReadLine splits on "\r\n", "\n" and "\r". A trailing line break adds no empty item,
            // and empty text gives an empty list.
            List<string> lines = new List<string>();
            using (StringReader stringReader = new StringReader(text))
            {
                while (true)
                {
                    string oneLine = stringReader.ReadLine();
                    if (oneLine == null)
                    {
                        break;
                    }

                    lines.Add(oneLine);
                }
            }

            return lines;
        }
    }
}
