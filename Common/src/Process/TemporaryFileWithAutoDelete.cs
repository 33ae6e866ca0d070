using System;
using System.IO;

namespace Common.Process
{
    internal class TemporaryFileWithAutoDelete : IDisposable 
    {
        private bool disposedValue;
        private readonly string extension;

        public TemporaryFileWithAutoDelete(string extension)
        {
            // Needs a dot and at least one more char: ".bat" passes, while "." and "bat" throw.
            if (extension == null || extension.Length < 2 || !extension.StartsWith("."))
            {
                throw new ArgumentException($"Extension must start with '.'. Given extension '{extension}'.", nameof(extension));
            }

            this.extension = extension;
            // This is only a path. The caller creates the file.
            this.FilePath = new TempFilePath().CreateTempFilePath(this.extension);
        }

        public string FilePath { get; }

        /// <summary>
        /// Deletes the file if Dispose was never called.
        /// </summary>
        ~TemporaryFileWithAutoDelete() 
        {
           // Do not change this code.Put cleanup code in Dispose(bool disposing) below.
           this.Dispose(false);
        }

        private void DeleteFile()
        {
            if (this.FilePath != null && File.Exists(this.FilePath))
            {
                File.Delete(this.FilePath);
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                try
                {
                    this.DeleteFile();
                }
                catch
                {
                    // Swallow it, because we do not want to fail in the middle of something and not use the rest of the code.
                }

                // Set even when the delete failed, so that file is not tried again.
                disposedValue = true;
            }
        }

        // Do not change this code.Put cleanup code in Dispose(bool disposing) above.
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
