/*
 * Declares the contract for the user's current settings. It covers values callers can set, such as
 * language, country, CDN and server sources, image quality, business stream and app theme, plus
 * read-only flags derived from them. An in-memory snapshot is taken with CreateInMemoryBackup and
 * put back with RestoreFromInMemoryBackup. SaveAsync takes a clearBackup argument that defaults to
 * true.
 */
using DRAVEVIO.DRASALIN.Common.Enums;
using VelbeVik.Services.Image;
using System.Globalization;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace VelbeVik.Services.Interfaces
{
    using BusinessStream = DRAVEVIO.DRASALIN.Common.Enums.BusinessStream;

    public interface IUserCurrentSettings
    {
        Task CreateInMemoryBackup();

        void ReloadSettingsCache();

        bool IsApplicationFirstRun { get; set; }

        /// <summary>
        /// Callers that omit the argument get force set to false.
        /// </summary>
        Task RestoreFromInMemoryBackup(bool force = false);

        bool AreDefaultSettingsSet { get; }

        bool IsEFinderEnabled { get; }

        /// <summary>
        /// Gets or sets the language identifier for this user.
        /// </summary>
        string Language { get; set; }

        /// <summary>
        /// Gets or sets the country.
        /// </summary>
        string Country { get; set; }

        string CdnSource { get; set; }
        string ServerSource { get; set; }

        CultureInfo CultureInfo { get; }

        /// <summary>
        /// Callers that omit the argument pass true for clearBackup, so any code that needs to keep
        /// a backup must pass false explicitly.
        /// </summary>
        Task SaveAsync(bool clearBackup = true);

        Task SetFirstRun();

        Task SetTesterTrackingMode();

        ImageQuality ImageQuality { get; set; }

        /// <summary>
        /// Gives an int form of the setting, unlike the ImageQuality property, which uses the enum.
        /// </summary>
        int GetImageQualityValue();

        bool ForceDownloadImagesInSingleZip { get; set; }

        bool IsOnNonProdServer { get; }

        ServerTypeEnum CurrentServer { get; }

        /// <summary>
        /// Unlike the other flags, this one is a Task&lt;bool&gt; and must be awaited.
        /// </summary>
        Task<bool> IsChinaDashboard();

        bool PartnersEnabled { get; }

        bool DocumentsEnabled { get; }

        bool IsOfferingTabVisible { get; }

        bool IsShareButtonOnInternalDocumentsVisible { get; }
        bool IsPardotShortcutVisible { get; }
        /// <summary>
        /// BusinessStream resolves to the DRAVEVIO.DRASALIN.Common.Enums type through the alias at
        /// the top of the namespace.
        /// </summary>
        BusinessStream BusinessStream { get; set; }

        bool IsDuringServerSwitch { get; set; }

        void ReloadUserCurrentSettings();

        bool IsTestTrackingModeEnabled { get; set; }

        string BirdsEyeNavigationRootSectionId { get; }

        bool IsNewEventAvailable { get; }

        /// <summary>
        /// Uses the Xamarin.Forms OSAppTheme type.
        /// </summary>
        OSAppTheme SelectedAppTheme { set; get; }
    }
}
