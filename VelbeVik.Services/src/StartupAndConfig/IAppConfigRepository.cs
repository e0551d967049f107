/*
 * Looks up one AppConfiguration by its AppConfigKey.
 */
using DRAVEVIO.DRASALIN.Common.Enums;

namespace VelbeVik.Services.StartupAndConfig
{
    public interface IAppConfigRepository
    {
        AppConfiguration GetByKey(AppConfigKey key);
    }
}
