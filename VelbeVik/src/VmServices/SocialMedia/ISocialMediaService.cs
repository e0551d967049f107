/*
 * Declares asynchronous operations for opening social media and online service destinations and
 * for sharing the app by mail, each returning a Task to await.
 */
using System.Threading.Tasks;

namespace VelbeVik.VmServices.SocialMedia
{
    public interface ISocialMediaService
    {
        Task LaunchFacebookAsync();

        Task LaunchLinkedInAsync();

        Task LaunchYoutubeAsync();

        Task LaunchTwitterAsync();

        Task LaunchWeChatAsync();

        Task ShareAppMailAsync();

        Task LaunchOnlineServiceAsync();

        /// <summary>
        /// Takes both a link and a fallback address as strings.
        /// </summary>
        Task OpenApplicationAsync(string link, string fallbackAddress);
    }
}
