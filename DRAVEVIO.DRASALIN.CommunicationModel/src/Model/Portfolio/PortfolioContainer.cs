/*
 * Describes one portfolio node for selection filtering through IMySelectionFilterItem: dates,
 * headline, nesting depth, portfolio and own GIDs, a document flag, content key, link and content
 * types, offline and predefined flags.
 */
using DRAVEVIO.DRASALIN.CommunicationModel.Enum;
using DRAVEVIO.DRASALIN.CommunicationModel.Interfaces;
using Newtonsoft.Json;
using System;
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model.Portfolio
{
	[ExcludeFromCodeCoverage]
	public class PortfolioContainer : IMySelectionFilterItem
	{

		/// <summary>
		/// Sets ModelType to this class, so code holding only the interface can read the concrete
		/// type.
		/// </summary>
		public PortfolioContainer()
		{
			ModelType = typeof(PortfolioContainer);
		}
		public DateTime CreateDate { get; set; }
		public DateTime? ModifyDate { get; set; }

		public string Headline { get; set; }

		public int Depth { get; set; }

		public bool IsInternal { get; set; }

		public Guid PortfolioGid { get; set; }

		public bool IsDocument { get; set; }
		/// <summary>
		/// Definition for UI, the document the application loads e.g. datasheet, techbook
		/// </summary>
		public string ContentKey { get; set; }

		public string DravevioDocumentPartId { get; set; }

		public LinkedItemType LinkedItemType { get; set; }

		public ContentType ContentType { get; set; }

		public bool IsOfflineAvailable { get; set; }
		public Guid Gid { get; set; }
		public string Name { get; set; }
		public PortfolioContainerType Type { get; set; }

		/// <summary>
		/// JsonIgnore leaves it out of serialized JSON, and with no setter it keeps the value the
		/// constructor gave it.
		/// </summary>
		[JsonIgnore]
		public Type ModelType { get; }

		public bool IsPredefined { get; set; }
	}
}
