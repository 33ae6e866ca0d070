/*
 * Turns one line read from a redirected standard stream back into readable text when it looks like
 * UTF-16 data that arrived as one byte per character, with a zero in every odd position. Null,
 * empty and single-zero input gives an empty string, and other one-character input is returned as
 * given. Otherwise the first ten characters or fewer decide whether the line is decoded.
 */
using System.Collections.Generic;
using System.Text;

namespace Common.Process
{
    internal class StandardStreamStyleStringToStringConversion
    {
        public string StandardStreamStyleStringToString(string textAsStandardStreamStyleString)
        {
            if (string.IsNullOrEmpty(textAsStandardStreamStyleString))
            {
                return string.Empty;
            }
            
            if (textAsStandardStreamStyleString == "\0") // This may be false if string does not contain only "\0".
            {
                return string.Empty;
            }

            if (textAsStandardStreamStyleString.Length == 1)
            {
                // In some cases, we are getting first character as null (textAsStandardStreamStyleString[0] == 0) on event from out and error streams (only one event).
                return textAsStandardStreamStyleString;
            }

            bool areOnlyEvenCharsBackslashZero = this.AreOnlyEvenCharsBackslashZero(textAsStandardStreamStyleString);
            if (!areOnlyEvenCharsBackslashZero)
            {
                return textAsStandardStreamStyleString;
            }

            // Only even lengths are decoded, since each UTF-16 unit needs two bytes. For example,
            // "A\0B\0" (length 4) gives bytes 41 00 42 00 and decodes to "AB", while an odd length
            // is returned as given.
            if (textAsStandardStreamStyleString.Length % 2 == 0)
            {
                List<byte> bytes = new List<byte>(textAsStandardStreamStyleString.Length - 2);
                // The cast to byte keeps only the low 8 bits of each char.
                foreach (byte currentChar in textAsStandardStreamStyleString)
                {
                    bytes.Add(currentChar);
                }

                return Encoding.Unicode.GetString(bytes.ToArray());
            }

            return textAsStandardStreamStyleString;
        }

        private bool AreOnlyEvenCharsBackslashZero(string textAsStandardStreamStyleString)
        {
            if (textAsStandardStreamStyleString.Length < 2)
            {
                return false;
            }

            bool areOnlyEvenCharsBackslashZero = true;
            // Only the first ten characters are tested, so a long line passes when just its start
            // alternates non-zero and zero characters.
            int countToCheck = textAsStandardStreamStyleString.Length > 10 ? 10 : textAsStandardStreamStyleString.Length;
            for (int i = 0; i < countToCheck; ++i)
            {
                if (i % 2 == 0 && textAsStandardStreamStyleString[i] == '\0')
                {
                    areOnlyEvenCharsBackslashZero = false;
                    break;
                }

                if (i % 2 == 1 && textAsStandardStreamStyleString[i] != '\0')
                {
                    areOnlyEvenCharsBackslashZero = false;
                    break;
                }
            }

            return areOnlyEvenCharsBackslashZero;
        }
    }
}
