/*
 * Holds one translation entry: key, language code, English text, translated value and a release
 * number string.
 */
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model.Translations
{
	[ExcludeFromCodeCoverage]
	public class TranslationLabel
	{
		public string Key { get; set; }

		public string LanguageCode { get; set; }

		public string ValueEn { get; set; }

		public string Value { get; set; }

		public string ReleaseNumber { get; set; }
	}
}
