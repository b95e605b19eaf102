/*
 * Static settings for the scanner app: the product name and codes, the registry value name and
 * limit of 7 used for the trial, and a language number, all kept as writable static fields.
 */
namespace PDF_Scanner
{
    public static class Constants
    {
        public static string ProductName = "PDF Scanner";
        public static string ProductCode = "250050";
        public static string PartnerCode = "00";

        public static string TrialKey = "ThirdBootKey";
        public static int TrialMaxCount = 7;

        public static int Lang = 1;

    }
}
