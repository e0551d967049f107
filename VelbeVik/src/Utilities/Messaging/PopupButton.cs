using VelbeVik.Services.Utilities.Messaging;
using System;
using System.Threading.Tasks;

namespace VelbeVik.Utilities.Messaging
{
    /// <summary>
    /// Holds a button label and the asynchronous action to run when that label is chosen in an
    /// action sheet.
    /// </summary>
    public class PopupButton : IPopupButton
    {
        public PopupButton(string name, Func<Task> onClickAction)
        {
            Name = name;
            OnClickAction = onClickAction;
        }

        public Func<Task> OnClickAction { get; private set; }
        public string Name { get; private set; }
    }
}
