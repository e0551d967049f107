using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model.User
{
	/// <summary>
	/// Each flag is separate, and a user may hold several at once.
	/// </summary>
	[ExcludeFromCodeCoverage]
	public class UserPermissions
	{
		/// <summary>
		/// Useless just for printing
		/// </summary>
		public string Email { get; set; }
		/// <summary>
		/// User is marked as a general business
		/// </summary>
		public bool Business { get; set; }
		/// <summary>
		/// User is marked as a developer
		/// </summary>
		public bool Developer { get; set; }
		/// <summary>
		/// User is marked as a manager
		/// </summary>
		public bool BusinessManager { get; set; }
		/// <summary>
		/// User can provide a notification
		/// </summary>
		public bool Notification { get; set; }
		/// <summary>
		/// User is marked as general business internal
		/// </summary>
		public bool IABusiness { get; set; }
	}
}
