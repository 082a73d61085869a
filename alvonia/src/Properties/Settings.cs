/*
 * Declares the add-in's settings on ApplicationSettingsBase, each property reading and writing its
 * value through the base indexer under its own name. User-scoped properties can be set at run time
 * and outlive the process only once Save is called; application-scoped ones have only getters and
 * take their value from the host's config file, or from the DefaultSettingValue when the file has
 * none.
 */
using System.Configuration;

namespace alvonia.Properties
{
    /// <summary>
    /// The add-in's settings. User-scoped values hold the signed-in session and the language; the
    /// application-scoped ones (the service and the two connectivity checks) come from the host's
    /// config file.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// One shared instance, wrapped by Synchronized so reads and writes from different threads
        /// are serialized.
        /// </summary>
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        /// <summary>
        /// Default es matches the Spanish fallback of LResources, though LResources reads the UI
        /// culture, not this value.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("es")]
        public string appLanguage { get => (string)this[nameof(appLanguage)]; set => this[nameof(appLanguage)] = value; }

        [UserScopedSetting, DefaultSettingValue("")]
        public string tEmanresu { get => (string)this[nameof(tEmanresu)]; set => this[nameof(tEmanresu)] = value; }

        [UserScopedSetting, DefaultSettingValue("")]
        public string tDwp { get => (string)this[nameof(tDwp)]; set => this[nameof(tDwp)] = value; }

        /// <summary>
        /// Ribbon1 enables scheduling only while this is non-empty, and PasswordResetForm sends it
        /// as the authorization header.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string tToken { get => (string)this[nameof(tToken)]; set => this[nameof(tToken)] = value; }

        [UserScopedSetting, DefaultSettingValue("")]
        public string tContRef { get => (string)this[nameof(tContRef)]; set => this[nameof(tContRef)] = value; }

        /// <summary>
        /// Numeric settings are unboxed with a direct cast, so the stored value must be exactly an
        /// int here (a long for tPMI, a bool for tInternalPlan); the default text is converted to
        /// the property's type when loaded.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("0")]
        public int tTmCustomerId { get => (int)this[nameof(tTmCustomerId)]; set => this[nameof(tTmCustomerId)] = value; }

        [UserScopedSetting, DefaultSettingValue("")]
        public string tZoomEmail { get => (string)this[nameof(tZoomEmail)]; set => this[nameof(tZoomEmail)] = value; }

        [UserScopedSetting, DefaultSettingValue("")]
        public string tTimeZone { get => (string)this[nameof(tTimeZone)]; set => this[nameof(tTimeZone)] = value; }

        [UserScopedSetting, DefaultSettingValue("0")]
        public int tUserTimeZoneOffset { get => (int)this[nameof(tUserTimeZoneOffset)]; set => this[nameof(tUserTimeZoneOffset)] = value; }

        [UserScopedSetting, DefaultSettingValue("")]
        public string tZoomUserId { get => (string)this[nameof(tZoomUserId)]; set => this[nameof(tZoomUserId)] = value; }

        [UserScopedSetting, DefaultSettingValue("")]
        public string tZoomName { get => (string)this[nameof(tZoomName)]; set => this[nameof(tZoomName)] = value; }

        [UserScopedSetting, DefaultSettingValue("")]
        public string tFirstName { get => (string)this[nameof(tFirstName)]; set => this[nameof(tFirstName)] = value; }

        [UserScopedSetting, DefaultSettingValue("")]
        public string tLastName { get => (string)this[nameof(tLastName)]; set => this[nameof(tLastName)] = value; }

        [UserScopedSetting, DefaultSettingValue("0")]
        public long tPMI { get => (long)this[nameof(tPMI)]; set => this[nameof(tPMI)] = value; }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool tInternalPlan { get => (bool)this[nameof(tInternalPlan)]; set => this[nameof(tInternalPlan)] = value; }

        [UserScopedSetting, DefaultSettingValue("")]
        public string tDisplayName { get => (string)this[nameof(tDisplayName)]; set => this[nameof(tDisplayName)] = value; }

        [UserScopedSetting, DefaultSettingValue("")]
        public string tZoomLanguage { get => (string)this[nameof(tZoomLanguage)]; set => this[nameof(tZoomLanguage)] = value; }

        /// <summary>
        /// The default base ends with a slash, which ApiUriManager's relative paths need in order
        /// to be appended rather than replace the last segment.
        /// </summary>
        [ApplicationScopedSetting, DefaultSettingValue("http://127.0.0.1:5080/")]
        public string apiBaseUrl => (string)this[nameof(apiBaseUrl)];

        [ApplicationScopedSetting, DefaultSettingValue("https://dallatec.zoom.us")]
        public string internetCheckUrl => (string)this[nameof(internetCheckUrl)];

        [ApplicationScopedSetting, DefaultSettingValue("8.8.8.8")]
        public string pingHost => (string)this[nameof(pingHost)];
    }
}
