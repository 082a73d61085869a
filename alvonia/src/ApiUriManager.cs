/*
 * Builds each service endpoint at every read by resolving a relative path against the apiBaseUrl
 * setting.
 */
using System;
using alvonia.Properties;

namespace alvonia
{
    /// <summary>The booking service's endpoints, under the apiBaseUrl setting.</summary>
    public static class ApiUriManager
    {
        public static string Login => Combine("api/login");
        public static string UpdateUserLanguage => Combine("api/user/language");
        public static string TimeZone => Combine("api/timezones");
        public static string ScheduleMeeting => Combine("api/meetings");
        public static string ResetPassword => Combine("api/user/password");

        /// <summary>
        /// Relative resolution drops the base's last path segment unless the base ends in a slash.
        /// </summary>
        private static string Combine(string path) => new Uri(new Uri(Settings.Default.apiBaseUrl), path).ToString();
    }
}
