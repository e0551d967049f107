namespace VelbeVik.Services.ClientSettings
{
    using VelbeVik.Services.Base;
    using SQLite;

    /// <summary>
    /// Contains details for application settings.
    /// </summary>
    [Table("Settings")]
    public class ClientSetting : IModel<ClientSettingType>
    {
        /// <summary>
        /// Gets or sets the setting type.
        /// </summary>
        [PrimaryKey]
        public ClientSettingType Id { get; set; }

        /// <summary>
        /// Gets or sets the setting value.
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ClientSetting" /> class.
        /// </summary>
        public ClientSetting()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ClientSetting" /> class.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="value">The value.</param>
        public ClientSetting(ClientSettingType id, string value)
        {
            Id = id;
            Value = value;
        }
    }
}
