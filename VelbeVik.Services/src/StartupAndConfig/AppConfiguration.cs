/*
 * Maps one row of the Config table: an AppConfigKey enum value as primary key and a string value.
 */
using System;
using DRAVEVIO.DRASALIN.Common.Enums;
using SQLite;
using VelbeVik.Services.Base;

namespace VelbeVik.Services.StartupAndConfig
{
    [Table("Config")]
    public class AppConfiguration : IModel<AppConfigKey>
    {
        [PrimaryKey]
        public AppConfigKey Id { get; set; }

        /// <summary>
        /// Not stored in a column. Reading gives the enum name. Setting parses case-insensitively,
        /// and an unrecognised name leaves Id unchanged.
        /// </summary>
        [Ignore]
        public string Key
        {
            get
            {
                return Id.ToString();
            }
            set
            {
                if (Enum.TryParse<AppConfigKey>(value, true, out var result))
                {
                    Id = result;
                }
            }
        }

        public string Value { get; set; }
    }
}
