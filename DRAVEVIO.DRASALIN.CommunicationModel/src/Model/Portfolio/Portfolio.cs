/*
 * Holds one portfolio's identity, locale, owner, version, headline, access level and business
 * stream; a copy constructor duplicates all ten stored values from another instance.
 */
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model.Portfolio
{
	[ExcludeFromCodeCoverage]
	public class Portfolio
	{
		public Portfolio() { }

		/// <summary>
		/// Dereferences dto without a check, so a null argument throws NullReferenceException.
		/// </summary>
		public Portfolio(Portfolio dto)
		{
			Id = dto.Id;
			Name = dto.Name;
			CountryCode = dto.CountryCode;
			LanguageCode = dto.LanguageCode;
			PortfolioUserId = dto.PortfolioUserId;
			Gid = dto.Gid;
			VersionNumber = dto.VersionNumber;
			Headline = dto.Headline;
			AccessLevel = dto.AccessLevel;
			BusinessStream = dto.BusinessStream;
		}

		public int Id { get; set; }
		public string Name { get; set; }
		public string CountryCode { get; set; }
		public string LanguageCode { get; set; }
		public int? PortfolioUserId { get; set; }
		public string Gid { get; set; }
		public int VersionNumber { get; set; }
		public string Headline { get; set; }
		public int AccessLevel { get; set; }
		public int BusinessStream { get; set; }
		/// <summary>
		/// Joins the codes with a hyphen, so de and en give de-en; a null part becomes empty,
		/// giving -en.
		/// </summary>
		public string CountryAndLanguage => $"{CountryCode}-{LanguageCode}";
	}
}
