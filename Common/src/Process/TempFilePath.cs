/*
 * Makes a unique path in the temp directory from a new GUID plus the extension; no file is
 * created.
 */
using System;
using System.IO;

namespace Common.Process
{
    internal class TempFilePath
    {
        public string CreateTempFilePath(string extension)
        {
            return Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid()}{extension}");
        }
    }
}
