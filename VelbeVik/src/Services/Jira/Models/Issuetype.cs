/*
 * Wraps the numeric issue type id as a JSON object with one id property.
 */
namespace VelbeVik.Services.Jira.Models
{
    public class Issuetype
    {
        public int id { get; set; }
    }
}
