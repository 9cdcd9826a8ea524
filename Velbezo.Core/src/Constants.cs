/*
 * Static app-wide constants and colours used across the core, including the colours that
 * Common.GetProgressColor returns.
 */
using System.Drawing;

namespace Velbezo.Core
{
    public class Constants
    {
        public static readonly string CONTACT_MAIL = "contact@mail.example";
        /// <summary>
        /// A static field, not const or readonly, so any code can change it at run time; it starts
        /// false.
        /// </summary>
        public static bool SHOW_SETTINGS = false;
     
        public static Color COLOR_PRIMARY = Color.FromArgb(213, 0, 0);
        public static Color COLOR_SHARK = Color.FromArgb(27, 30, 33);
        /// <summary>
        /// GetProgressColor returns red for values over the limit, orange for values above half of
        /// it, and green for values at or below half.
        /// </summary>
        public static Color COLOR_LIGHT_RED = Color.FromArgb(255, 71, 71);
        public static Color COLOR_LIGHT_ORANGE = Color.FromArgb(255, 139, 71);
        public static Color COLOR_LIGHT_GREEN = Color.FromArgb(97, 255, 97);

        public const string PRIVACY_POLICY_URL = "https://www.app-site.example/apps/velbezo/privacy-policy-en.html";
        public const string PRIVACY_POLICY_URL_DARK = "https://www.app-site.example/apps/velbezo/privacy-policy-en-dark.html";
        public const string ADMOB_PUBLISHER_ID = "pub-0000000000000000";
        public const string ADMOB_INTERSTITIAL_ID = "ca-app-pub-0000000000000000/0000000000";
        public const string ADMOB_BANNER_ID = "ca-app-pub-0000000000000000/0000000001";
    }
}
