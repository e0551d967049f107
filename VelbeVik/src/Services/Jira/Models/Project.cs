/*
 * Wraps the numeric project id as a JSON object with one id property.
 */
namespace VelbeVik.Services.Jira.Models
{
    public class Project
    {
        public int id { get; set; }
    }
}
