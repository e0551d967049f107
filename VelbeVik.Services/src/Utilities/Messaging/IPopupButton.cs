/*
 * A named popup button whose click action returns a Task to await.
 */
using System;
using System.Threading.Tasks;

namespace VelbeVik.Services.Utilities.Messaging
{
    public interface IPopupButton
    {
        Func<Task> OnClickAction { get; }

        string Name { get; }
    }
}
