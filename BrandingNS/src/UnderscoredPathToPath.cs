/*
 * Appends each underscore-separated segment of remaining to directory as a nested folder and
 * returns the result with a trailing separator.
 */
using System;
using System.IO;

namespace BrandingNS
{
    internal class UnderscoredPathToPath
    {
        public string ConvertUnderscoredPathToPath(string directory, string remaining)
        {
            var result = directory;
            foreach (var item in remaining.Split('_'))
            {
                result = Path.Combine(result, item);
            }

            return $@"{result}{Path.DirectorySeparatorChar}";
        }
    }
}
