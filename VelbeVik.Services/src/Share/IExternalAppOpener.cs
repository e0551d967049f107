/*
 * Opens files or URIs in other apps, and checks a scheme first with CanOpenUri; ActionType selects
 * open or share for a file.
 */
using System.Threading.Tasks;

namespace VelbeVik.Services.Share
{
    public enum ActionType
    {
        Open,
        Share,
        /// <summary>
        /// Send and ACTIONSEND share Share's value 1, so all three compare equal, and a switch can
        /// use only one of them as a case label.
        /// </summary>
        Send = Share,
        ACTIONSEND = Share
    }

    public interface IExternalAppOpener
    {
        Task OpenFile(string filePath, string contentType = null, ActionType actionType = ActionType.Open);

        Task OpenUri(string uri);

        Task<bool> CanOpenUri(string scheme);
    }
}
