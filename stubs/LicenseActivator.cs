// Stand-in for the maker's licence service client: every licence check and activation is refused, and the shop links point at the address in PDFSCANNER_SERVICE_URL (default http://localhost:8080/).
using System;
using Draridex.Mobile.Activation.Forms;

namespace Draridex.Mobile.Activation
{
    public static class LicenseActivator
    {
        public static string BuyOnlineUrl = string.Empty;
        public static string CheckForUpdateUrl = string.Empty;
        public static string MoreAppsUrl = string.Empty;

        private static string ServiceUrl
        {
            get
            {
                string url = Environment.GetEnvironmentVariable("PDFSCANNER_SERVICE_URL");
                if (string.IsNullOrEmpty(url))
                {
                    url = "http://localhost:8080/";
                }
                return url.EndsWith("/") ? url : url + "/";
            }
        }

        /// <summary>
        /// No licence is ever found valid here.
        /// </summary>
        public static bool VerifyLicense(string ProductCode, int Lang, Version ProductVersion, string PartnerCode, string SerialNumber)
        {
            return false;
        }

        /// <summary>
        /// Builds the three shop links for this product and device. The statistics file's text
        /// goes along with them.
        /// </summary>
        public static void InitialiazeUrls(string ProductCode, string ProductName, int Lang, string PartnerCode, Version ProductVersion, string SerialNumber, string StatisticsFilename, bool SupportsBuy)
        {
            string query = string.Format("?product={0}&name={1}&partner={2}&lang={3}&version={4}&serial={5}&buy={6}&stats={7}",
                Uri.EscapeDataString(ProductCode), Uri.EscapeDataString(ProductName), Uri.EscapeDataString(PartnerCode),
                Lang, ProductVersion, Uri.EscapeDataString(SerialNumber ?? string.Empty), SupportsBuy ? 1 : 0,
                Uri.EscapeDataString(HelperMethods.Files.ReadTextFile(StatisticsFilename)));
            BuyOnlineUrl = ServiceUrl + "buy" + query;
            CheckForUpdateUrl = ServiceUrl + "update" + query;
            MoreAppsUrl = ServiceUrl + "moreapps" + query;
        }

        /// <summary>
        /// The activation call of the licence dialog. The licence service always refuses.
        /// </summary>
        public static LicenseActivatorResultArgs Activate(ActivationArgs args)
        {
            InitialiazeUrls(args.ProductCode, args.ProductName, args.ProductLang, args.PartnerCode, args.ProductVersion, args.DeviceSerialNumber, args.StatisticsFilename, args.SupportsBuy);
            return new LicenseActivatorResultArgs(ErrorCode.LicenseRefused, false,
                "The licence service refused to activate this device.", string.Empty, BuyOnlineUrl);
        }
    }
}
