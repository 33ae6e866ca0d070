/*
 * Holds, as compile-time constants, the web addresses of the product's online services and its
 * manual; the base URIs end without a trailing slash.
 */
namespace BrandingNS
{
    public class Urls
    {
        public const string Autoupdate_BaseUri = "https://api.updates.vendor.example";
        public const string Bpt_BaseUri = "https://bpt.vendor.example";
        public const string Eec_BaseUri = "https://eecpro.vendor.example";
        public const string QuadaviaDotCom = "https://www.vendor.example";
        public const string Auth_BaseUri = "https://auth.vendor.example";
        public const string Piq_KmsatUS_BaseUri = "https://piq.vendor.example";
        public const string ProductManual = "https://support.vendor.example/hc/en-us/articles/product-manual";
    }
}
