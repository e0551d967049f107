using DRAVEVIO.DRASALIN.CommunicationModel.Enum;
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model.Portfolio
{
	/// <summary>
	/// One entry inside a portfolio, ordered by SortOrder.
	/// </summary>
	[ExcludeFromCodeCoverage]
	[DebuggerDisplay("DTO {PortfolioGid}:{ContentKey} @ {SortOrder}")]
	public class PortfolioContent
	{
		public int Id { get; set; }

		public DateTime CreateDate { get; set; }
		
		public DateTime? ModifyDate { get; set; }

		/// <summary>
		/// Connect Product Information System Document CID
		/// </summary>
		public string ContentKey { get; set; }

		/// <summary>
		/// Definition for UI, the document the application loads e.g. datasheet, techbook
		/// </summary>
		public string DravevioDocumentPartId { get; set; }
		public ContentType ContentType { get; set; }
		public LinkedItemType LinkedItemType { get; set; }
		/// <summary>
		/// Held as a string here, though PortfolioContainer uses Guid.
		/// </summary>
		public string PortfolioGid { get; set; }
		public string Url { get; set; }
		public string UrlName { get; set; }
		/// <summary>
		/// Lower values come first within a parent.
		/// </summary>
		public int SortOrder { get; set; }
		public bool IsInternal { get; set; }
		public int AccessLevel { get; set; }
		/// <summary>
		/// Null or empty means the entry sits at the top level.
		/// </summary>
		public string ParentGid { get; set; }
		public string FolderName { get; set; }

		/// <summary>
		/// If this item is showing also in 'favorites' for non logged users on website.
		/// </summary>
		public bool IsVisibleInFavoritesForNonLogged { get; set; }
	}
}
