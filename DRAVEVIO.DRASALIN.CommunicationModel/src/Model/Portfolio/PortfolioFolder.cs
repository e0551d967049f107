/*
 * Names a folder within the portfolio identified by PortfolioId.
 */
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model.Portfolio
{
	[ExcludeFromCodeCoverage]
	public class PortfolioFolder
	{
		public string FolderName { get; set; }
		public int PortfolioId { get; set; }
	}
}
