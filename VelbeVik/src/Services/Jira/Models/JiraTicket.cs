/*
 * Top-level ticket body, which serializes to an object holding only fields.
 */
namespace VelbeVik.Services.Jira.Models
{
    public class JiraTicket
    {
        public Fields fields { get; set; }
    }
}
