using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.Interfaces;
using VelbeVik.Services.Label;

namespace VelbeVik.Services.Language
{
    /// <summary>
    /// The label texts of the user's language, read from the Localizations table into memory by
    /// ReloadCache. A key without a text gives the fallback, or else the key itself.
    /// </summary>
    public class LanguageTranslationsService : ILanguageTranslationsService
    {
        private readonly IUnitOfWorkFactory _unitOfWorkFactory;
        private readonly IUserCurrentSettings _userCurrentSettings;
        private Dictionary<string, string> _labels = new Dictionary<string, string>();

        public LanguageTranslationsService(IUnitOfWorkFactory unitOfWorkFactory, IUserCurrentSettings userCurrentSettings)
        {
            _unitOfWorkFactory = unitOfWorkFactory;
            _userCurrentSettings = userCurrentSettings;
        }

        public string LanguageCode { get; private set; }

        public string Translate(string key, string fallBack = null)
        {
            return key != null && _labels.TryGetValue(key, out var value) && !string.IsNullOrEmpty(value) ? value : fallBack ?? key;
        }

        public string TranslatePlural(string key, int n)
        {
            return FormatPlural(Translate(key), n);
        }

        /// <summary>
        /// The pattern is already translated; the counts fill its {0}, {1}… A pattern that does not
        /// take them is given back as it is.
        /// </summary>
        public string FormatPlural(string pattern, params int[] numbers)
        {
            try
            {
                return string.Format(CultureInfo.CurrentCulture, pattern, numbers.Cast<object>().ToArray());
            }
            catch (FormatException)
            {
                return pattern;
            }
        }

        /// <summary>
        /// Reads the labels of the user's language through the given unit of work, or a new one.
        /// The previous texts stay while the database cannot be read.
        /// </summary>
        public Task ReloadCache(IUnitOfWork uow = null)
        {
            var language = _userCurrentSettings.Language;
            try
            {
                var own = uow == null ? _unitOfWorkFactory.Create() : null;
                try
                {
                    _labels = new LocalizedLabelRepository(uow ?? own).GetAllInLanguage(language).Where(l => l.Key != null)
                        .GroupBy(l => l.Key).ToDictionary(g => g.Key, g => g.First().Value);
                    LanguageCode = language;
                }
                finally
                {
                    own?.Dispose();
                }
            }
            catch (SQLite.SQLiteException)
            {
            }
            return Task.CompletedTask;
        }
    }
}
