/*
 * Shape of the ticket's fields object. The property names, including the custom field names, are
 * serialized exactly as written.
 */
namespace VelbeVik.Services.Jira.Models
{
    public class Fields
    {
        public Project  project { get; set; }
        public string   summary { get; set; }
        public string   description { get; set; }
        public Issuetype issuetype { get; set; }
        public string   customfield_11409 { get; set; }
        public string   customfield_11407 { get; set; }
        public string   customfield_11408 { get; set; }
    }
}
