using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.Download;
using VelbeVik.Services.Interfaces;
using VelbeVik.Services.Update.Helpers;
using VelbeVik.Services.Utilities.Url;

namespace VelbeVik.Services.Label
{
    /// <summary>
    /// Brings the translated texts of a language into the Localizations table when it holds none
    /// for that language, downloading them from the labels address of the table settings.
    /// </summary>
    public static class LabelTranslationsLoader
    {
        /// <summary>
        /// Loads the labels of the user's language when the database has none; true when it did.
        /// </summary>
        public static async Task<bool> ReloadTranslationsIfNecessary(IUnitOfWork uow)
        {
            return await LoadIfMissing(uow, Resolver.Resolve<IUserCurrentSettings>().Language);
        }

        public static async Task EnsureLabelsForLanguageAreLoadedIntoDb(IUnitOfWorkFactory unitOfWorkFactory, string language)
        {
            using (var uow = unitOfWorkFactory.Create())
            {
                await LoadIfMissing(uow, language);
            }
        }

        private static async Task<bool> LoadIfMissing(IUnitOfWork uow, string language)
        {
            var repository = new LocalizedLabelRepository(uow);
            if (string.IsNullOrEmpty(language) || repository.CountAllInLanguage(language) > 0)
            {
                return false;
            }

            // Before the first content download there is no labels address; offline the download
            // fails. Either way the start goes on without labels.
            List<LocalizedLabel> labels;
            try
            {
                var url = Resolver.Resolve<IUrlGenerator>().GetUrl(typeof(LocalizedLabel));
                if (!Uri.IsWellFormedUriString(url, UriKind.Absolute))
                {
                    return false;
                }

                labels = await Resolver.Resolve<IDownloadService>().GetAsync<List<LocalizedLabel>>(url, UrlType.Absolute);
            }
            catch (Exception e) when (!(e is OperationCanceledException))
            {
                LogHelper.UpdateSimpleLog("LabelTranslationsLoader: labels not loaded: " + e.Message);
                return false;
            }

            var forLanguage = (labels ?? new List<LocalizedLabel>()).Where(l => l.Language == language).ToList();
            if (!forLanguage.Any())
            {
                return false;
            }

            await repository.InsertAll(forLanguage);
            return true;
        }
    }
}
