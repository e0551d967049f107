namespace VelbeVik.Services.ClientSettings
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Threading.Tasks;
    using VelbeVik.Services.Authentication;
    using VelbeVik.Services.Base.Repository;
    using VelbeVik.Services.Base.UnitOfWork;
    using VelbeVik.Services.Utilities.DataAccess;
    using SQLite;

    public class ClientSettingsRepository : DisposableRepository<ClientSetting>, IClientSettingsRepository
    {
        public ClientSettingsRepository(IUnitOfWorkFactory unitOfWorkFactory)
            : base(unitOfWorkFactory)
        {
        }

        public ClientSettingsRepository(IUnitOfWork unitOfWork)
            : base(unitOfWork)
        {
        }

        /// <summary>
        /// Retrieves the value of the application setting that corresponds to the given key.
        /// </summary>
        /// <param name="id">The <see cref="ClientSettingType"/> of the <see cref="ClientSetting"/> to retrieve.</param>
        /// <returns>The <see cref="ClientSetting"/> if one exists, otherwise null.</returns>
        public ClientSetting Get(ClientSettingType id)
        {
            // The enum is written into the SQL as its integer, matching how the primary key is
            // stored.
            var keyValue = (int)id;
            var query = $"SELECT * FROM {TableInfoRetriever.GetTableName(typeof(ClientSetting))} WHERE Id = {keyValue}";
            // SingleOrDefault gives null when the setting is missing; the primary key rules out
            // duplicates.
            return Connection.Query<ClientSetting>(query).SingleOrDefault();
        }

        /// <summary>
        /// Retrieves the integer value of the application setting that corresponds to the given key.
        /// </summary>
        /// <param name="key">The <see cref="ClientSettingType"/> of the <see cref="ClientSetting"/> to retrieve.</param>
        /// <param name="defaultValue">The default value to be returned when the setting is not found.</param>
        /// <returns>The <see cref="ClientSetting"/> if one exists, otherwise the <paramref name="defaultValue"/>.</returns>
        public int Get(ClientSettingType key, int defaultValue)
        {
            var setting = this.Get(key);
            if (setting?.Value == null)
            {
                return defaultValue;
            }

            // int.Parse throws on text that is not a number; only a missing or null value falls
            // back to the default.
            return int.Parse(setting.Value);
        }

        /// <summary>
        /// Retrieves the boolean value of the application setting that corresponds to the given key.
        /// </summary>
        /// <param name="key">The <see cref="ClientSettingType"/> of the <see cref="ClientSetting"/> to retrieve.</param>
        /// <param name="defaultValue">The default value to be returned when the setting is not found.</param>
        /// <returns>The <see cref="ClientSetting"/> if one exists and can be successfully parsed, otherwise the <paramref name="defaultValue"/>.</returns>
        public bool Get(ClientSettingType key, bool defaultValue)
        {
            var result = defaultValue;
            var setting = this.Get(key);
            if (setting?.Value == null)
            {
                return result;
            }

            // On a failed parse TryParse sets the result to false, not to the default.
            bool.TryParse(setting.Value, out result);
            return result;
        }

        /// <summary>
        /// Retrieves the <see cref="DateTime"/> value of the application setting that corresponds to the given key.
        /// </summary>
        /// <param name="key">The <see cref="ClientSettingType"/> of the <see cref="ClientSetting"/> to retrieve.</param>
        /// <param name="defaultValue">The default value to be returned when the setting is not found.</param>
        /// <returns>The <see cref="ClientSetting"/> if one exists and can be successfully parsed, otherwise the <paramref name="defaultValue"/>.</returns>
        public DateTime Get(ClientSettingType key, DateTime defaultValue)
        {
            var setting = this.Get(key);
            if (setting?.Value == null)
            {
                return defaultValue;
            }

            // Invariant culture is tried first because token dates are written that way; the
            // current culture is the fallback.
            if (!DateTime.TryParse(setting.Value, CultureInfo.InvariantCulture, DateTimeStyles.None, out var result))
            {
                if (!DateTime.TryParse(setting.Value, out result))
                {
                    return defaultValue;
                }
            }

            return result;
        }

        /// <summary>
        /// Retrieves the string value of the application setting that corresponds to the given key.
        /// </summary>
        /// <param name="key">The <see cref="ClientSettingType"/> of the <see cref="ClientSetting"/> to retrieve.</param>
        /// <param name="defaultValue">The default value to be returned when the setting is not found.</param>
        /// <returns>The <see cref="ClientSetting"/> if one exists, otherwise the <paramref name="defaultValue"/>.</returns>
        public string GetString(ClientSettingType key, string defaultValue = null)
        {
            var setting = this.Get(key);
            if (setting?.Value == null)
            {
                return defaultValue;
            }

            return setting.Value;
        }

        /// <summary>
        /// Overwrites the Authentication data used for Internal authentication
        /// </summary>
        /// <param name="loginResult">The parameters to assign</param>
        /// <returns>The task required to perform the operation</returns>
        public async Task OverwriteAuthenticationData(LoginResult loginResult)
        {
            // A null login result clears the user fields and stores DateTime.MinValue as the token
            // date.
            var clientTokenDate = loginResult != null ? DateTime.UtcNow.ToString(CultureInfo.InvariantCulture)
                : DateTime.MinValue.ToString(CultureInfo.InvariantCulture);

            await InsertOrReplace(new ClientSetting(ClientSettingType.ClientAuthenticationToken, loginResult?.ClientAuthenticationToken));
            await InsertOrReplace(new ClientSetting(ClientSettingType.Username, loginResult?.Username));
            await InsertOrReplace(new ClientSetting(ClientSettingType.FullUsername, loginResult?.FullUsername));
            await InsertOrReplace(new ClientSetting(ClientSettingType.ClientTokenDate, clientTokenDate));
            // Each setting is written separately, so a failure partway leaves a mix of old and new
            // values.
            await InsertOrReplace(new ClientSetting(ClientSettingType.UserId, loginResult?.UserId?.ToString()));
        }
    }
}
