/*
 * Pairs a user's email data with the collection of their role links.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model.User
{
	[ExcludeFromCodeCoverage]
	public class UserRoles
	{
		public User User { get; set; }
		public ICollection<UserRole> Roles { get; set; }
	}
}
