/*
 * Links one portfolio user to one role, with the link's own id and a description.
 */
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model.User
{
	[ExcludeFromCodeCoverage]
	public class UserRole
	{
		public int PortfolioRoleId { get; set; }
		public int PortfolioUserId { get; set; }
		public int RoleId { get; set; }
		public string Description { get; set; }
	}
}
