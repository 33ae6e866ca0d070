using System.IO;
using Common.FileSystem;
using Logging.Misc;
using BrandingNS;

namespace Common.Store
{
    /// <summary>
    /// Writes content to one file into the product's data (application data) directory.
    /// </summary>
    public class StoreInDataDir
    {
        private readonly string filePath;

        /// <summary>
        /// StoreInDataDir
        /// </summary>
        /// <param name="directoryPath">If null, default application data directory is used. If set, we use given directoryPath to store into, but ignore the directory part of the product path.</param>
        public StoreInDataDir(string directoryPath, ProductPathSymbolicName productPathSymbolicName)
        {
            string existingProductFilePath = new ProductPaths().GetFilePath(productPathSymbolicName);
            if (!string.IsNullOrEmpty(directoryPath))
            {
                // A given directory replaces only the directory part. The file keeps the file name
                // from the product path.
                this.filePath = Path.Combine(directoryPath, Path.GetFileName(existingProductFilePath));
            }
            else
            {
                this.filePath = existingProductFilePath;
            }
        }

        /// <summary>
        /// StoreInDataDir
        /// </summary>
        public StoreInDataDir(ProductPathSymbolicName productPathSymbolicName): this(null, productPathSymbolicName)
        {
        }

        public string ReadString()
        {
            // A missing file reads as empty text, which is the same as an erased setting.
            if (!File.Exists(this.filePath))
            {
                return string.Empty;
            }

            return new SafeFileAllTextWriter(this.filePath).ReadAllText();
        }

        /// <summary>
        /// Write text into file. If the text is empty or null, we erase the file.
        /// </summary>
        public bool WriteString(string text)
        {
            bool ret = false;
            if (string.IsNullOrEmpty(text))
            {
                // Returns true whatever the delete attempt did.
                new BestEffortFileManagement().TryDeleteFile(this.filePath);
                ret = true;
            }
            else
            {
                // Creates the directory first so the write does not fail on a fresh data
                // directory.
                string directory = Path.GetDirectoryName(this.filePath);
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                ret = new SafeFileAllTextWriter(this.filePath).WriteAllText(text);
            }

            return ret;
        }
    }
}
