using System.IO;
using BrandingNS;
using Logging.Misc;

namespace Common.Store
{
    /// <summary>
    /// Writes or reads content to one file.
    /// </summary>
    public class StoreInTextFile
    {
        private readonly ProductPathSymbolicName productPathSymbolicName;
        /// <summary>
        /// Not readonly: it is resolved from the symbolic name on first use and then cached.
        /// </summary>
        private string filePath;

        /// <summary>
        /// StoreInTextFile: we will use ProductPathSymbolicName to find file at.
        /// </summary>
        public StoreInTextFile(ProductPathSymbolicName productPathSymbolicName)
        {
            this.productPathSymbolicName = productPathSymbolicName;
        }

        /// <summary>
        /// StoreInTextFile: we will use given filePath as file to store into.
        /// </summary>
        public StoreInTextFile(string filePath)
        {
            this.filePath = filePath;
        }

        /// <summary>
        /// Unlike StoreInDataDir.WriteString, this does not turn empty content into a delete. It
        /// creates the directory first.
        /// </summary>
        public bool Write(string content)
        {
            string filePath = this.GetFilePath();
            string directory = Path.GetDirectoryName(filePath);
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            return new SafeFileAllTextWriter(filePath).WriteAllText(content);
        }
        
        public string Read()
        {
            string filePath = this.GetFilePath();
            // A missing file reads as empty text.
            if (!File.Exists(filePath))
            {
                return string.Empty;
            }

            return new SafeFileAllTextWriter(filePath).ReadAllText();
        }

        public string GetFilePath()
        {
            // A path given to the constructor wins. Otherwise the symbolic name is resolved once.
            if (!string.IsNullOrEmpty(this.filePath))
            {
                return this.filePath;
            }

            this.filePath = new ProductPaths().GetFilePath(this.productPathSymbolicName);
            return this.filePath;
        }
    }
}
