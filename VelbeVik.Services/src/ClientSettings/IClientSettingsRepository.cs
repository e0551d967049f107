namespace VelbeVik.Services.ClientSettings
{
    using System.Threading.Tasks;
    using Authentication;
    using Base.Repository;

    /// <summary>
    /// Typed reads of client settings keyed by ClientSettingType. The Get overloads that take a
    /// default return it when the setting is absent, while the single-argument Get throws.
    /// </summary>
    public interface IClientSettingsRepository : IRepository<ClientSetting>, System.IDisposable
    {
        /// <summary>
        ///     Gets a required setting. Throws if a setting does not found.
        /// </summary>
        ClientSetting Get(ClientSettingType id);

        /// <summary>
        /// These overloads return defaultValue when the key is missing, unlike Get(id), which
        /// throws.
        /// </summary>
        int Get(ClientSettingType key, int defaultValue);
        bool Get(ClientSettingType key, bool defaultValue);
        System.DateTime Get(ClientSettingType key, System.DateTime defaultValue);

        /// <summary>
        ///     Gets the setting as a string.
        /// </summary>
        string GetString(ClientSettingType key, string defaultValue = null);
 
        /// <summary>
        /// This method will use for override user data for exact userId, use very carefully: for example on switch portfolio
        /// </summary>
        Task OverwriteAuthenticationData(LoginResult loginResult);
    }
}
