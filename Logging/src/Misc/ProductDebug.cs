using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using BrandingNS;
using Logging.Api;

namespace Logging.Misc
{
    /// <summary>
    /// Switches for testing builds, read from productdebug.xml in the install directory; without
    /// the file every switch is off.
    /// </summary>
    public class ProductDebug
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// True when the file has an element of this name whose text is true.
        /// </summary>
        public bool GetBool(string name)
        {
            string filePath = Path.Combine(new ProductPaths().GetDirectoryPath(ProductPathSymbolicName.INSTALLDIR), ProductFileName.ProductdebugXml);
            if (!File.Exists(filePath))
            {
                return false;
            }

            try
            {
                return XDocument.Load(filePath).Descendants(name)
                    .Any(element => bool.TryParse(element.Value.Trim(), out bool value) && value);
            }
            catch (Exception exc)
            {
                Logger.Error($"Could not read '{filePath}'.", exc);
                return false;
            }
        }

        public bool GetIsInstallerPublicRelease()
        {
            return !GetBool("petinstallernotpublicrelease");
        }
    }
}
