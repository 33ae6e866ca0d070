/*
 * Calls ProductDebug's public-release check for the installer and discards the result.
 */
using Logging.Misc;

namespace InstallerHelper.NotModuleSpecific
{
    class ChangesIfNotIsPublicRelease
    {
        public void EnableVerboseLog()
        {
            new ProductDebug().GetIsInstallerPublicRelease();
        }
    }
}
