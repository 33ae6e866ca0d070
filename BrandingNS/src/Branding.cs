/*
 * Holds compile-time string constants for the product's display names, installer identifiers,
 * installer file names and support contact, which other classes read directly; for example, the
 * data and install directory builders compose paths from CompanyName and
 * ProductName_WithoutCompany.
 */
namespace BrandingNS
{
    public class Branding
    {
        public const string CompanyName = "QuadaVia";
        public const string CompanyName_Long = "QuadaVia, Inc.";
        public const string ProductName_WithoutCompany = "Password Exposure Test";
        public const string ProductName_Normal = "QuadaVia Password Exposure Test";
        /// <summary>
        /// Used as a file name prefix, as when ExoticFiles places it before ProductOverride.ini.
        /// </summary>
        public const string ProductName_TwoLetterShort = "pet";
        public const string ProductName_WithoutCompany_WithoutSpaces = "PasswordExposureTest";
        public const string MessageBoxTitle = "QuadaVia Password Exposure Test";
        public const string MsiProductId = "B3F042D7-6EEE-4902-8218-762E975E6F48";
        public const string MsiUpgradeCode = "DF13A4EB-CA95-40A1-874F-26372E56FC70";
        public const string InstallerExeShortFileName = "PasswordExposureTestSetup.exe";
        public const string InstallerMsiShortFileName = "PasswordExposureTestSetup.msi";
        public const string EmailAddress = "support@vendor.example";
        public const string SetupBootstrapper_ComponentID_MainInstaller = "MainInstaller";
        public const string ProductOfPreviousGeneration_WixBundleUpgradeCode = "FB54302B-598B-4E82-BABC-A5E25C467837";
    }
}
