/*
 * Holds Jira connection settings, which are a username, an encoded token and a URL, plus numeric
 * project and issue type ids.
 */
namespace DRAVEVIO.DRASALIN.CommunicationModel
{
    public class JiraConfigurationDto
    {
        public string JiraUsername { get; set; }
        public string JiraEncodedToken { get; set; }
        public int ProjectId { get; set; }
        public int IssueType { get; set; }
        public string JiraUrl { get; set; }
    }
}
