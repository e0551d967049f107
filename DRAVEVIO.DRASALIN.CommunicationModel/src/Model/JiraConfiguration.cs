/*
 * Holds the settings for reaching a Jira instance: user name, encoded token, project and issue
 * type ids, and URL.
 */
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model
{
	[ExcludeFromCodeCoverage]
	public class JiraConfiguration
	{
		public string JiraUsername { get; set; }
		public string JiraEncodedToken { get; set; }
		public int ProjectId { get; set; }
		public int IssueType { get; set; }
		public string JiraUrl { get; set; }
	}
}
