/*
 * Identifies a user by numeric id and email with the integer ids of their roles.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model.User
{
	[ExcludeFromCodeCoverage]
	public class UserInfo
	{
		public int Id { get; set; }
		public string Email { get; set; }
		public ICollection<int> RoleIds { get; set; }
	}
}
