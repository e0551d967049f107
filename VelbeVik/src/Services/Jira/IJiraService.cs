/*
 * Sends a product problem report built from five strings and answers asynchronously with a bool.
 */
using System.Threading.Tasks;

namespace VelbeVik.Services.Jira
{
    public interface IJiraService
    {
        Task<bool> SendReportContentToJira(string productName, string productId, string problemDescription, string country, string language);
    }
}
