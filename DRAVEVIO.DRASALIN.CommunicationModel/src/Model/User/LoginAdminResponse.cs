/*
 * Returns the logged-in admin's user info together with a token string.
 */
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model.User
{
	[ExcludeFromCodeCoverage]
	public class LoginAdminResponse
	{
		public UserInfo User { get; set; }
		public string Token { get; set; }
	}
}
