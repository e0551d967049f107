using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model.Portfolio
{
	/// <summary>
	/// Stored portfolio item row.
	/// </summary>
	[ExcludeFromCodeCoverage]
	public class PortfolioItem
	{
		public int Id { get; set; }
		public int PortfolioId { get; set; }
		public string Content { get; set; }
		public string CID { get; set; }
		public string DravevioDocumentPartId { get; set; }
		/// <summary>
		/// Nullable, so unordered items are allowed.
		/// </summary>
		public int? SortOrder { get; set; }

		/// <summary>
		/// 0 - direct link
		/// 1-5000 PIS documents
		/// </summary>
		public int ContentTypeId { get; set; }

		/// <summary>
		/// Int level; how its values map is set outside this type.
		/// </summary>
		public int AccessLevel { get; set; }

		public string Url { get; set; }
		public string UrlName { get; set; }
		public string ParentGid { get; set; }

		/// <summary>
		/// If this item is showing also in 'favorites' for non logged users on website.
		/// </summary>
		public bool IsVisibleInFavoritesForNonLogged { get; set; }
	}
}
