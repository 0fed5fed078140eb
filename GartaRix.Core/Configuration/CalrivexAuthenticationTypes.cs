/*
 * Constant authentication type names for the application, external and two-factor cookies and the
 * external bearer, each value prefixed "GartaRix.".
 */
namespace GartaRix.Configuration
{
    public static class CalrivexAuthenticationTypes
    {
        public const string ApplicationCookie = "GartaRix.ApplicationCookie";

        public const string ExternalCookie = "GartaRix.ExternalCookie";

        public const string ExternalBearer = "GartaRix.ExternalBearer";

        public const string TwoFactorCookie = "GartaRix.TwoFactorCookie";

        /// <summary>
        /// The value ends in "RememberBrowser" and drops the member name's "Cookie" suffix.
        /// </summary>
        public const string TwoFactorRememberBrowserCookie = "GartaRix.TwoFactorRememberBrowser";
    }
}
