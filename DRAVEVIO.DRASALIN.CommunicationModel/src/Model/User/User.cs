/*
 * Holds a user's email address alongside an email hash string.
 */
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model.User
{
	[ExcludeFromCodeCoverage]
	public class User
	{
		public string UserEmail { get; set; }
		public string UserEmailHash { get; set; }
	}
}
