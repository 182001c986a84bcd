/*
 * Holds the installer's version numbers and branding text as constants, so their values compile
 * directly into every assembly that reads them.
 */
namespace DTEngine
{
    public static class DTVersion
    {
        public const string VERSION_MAJOR = "1";
        public const string VERSION_MINOR = "4";
        public const string VERSION_BUILD = "28";
        /// <summary>
        /// This string has a fourth part beyond the separate major, minor and build constants, so
        /// changing the version means updating all of them together.
        /// </summary>
        public const string VERSION_STRING = "1.4.28.0082";
        public const string PRODUCT_NAME = "DAEMON Tools Lite Installer";
        public const string STR_COPYRIGHT = "© 2000-2021 JalraLia Ltd.";
        public const string COMPANY_NAME = "JalraLia Ltd";
        public const string PRODUCT_ID = "DTLite";
    }
}
