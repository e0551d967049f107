
namespace VelbeVik.Services.Utilities.Messaging
{
    /// <summary>
    /// Immutable popup content. The text of the OK button defaults to "OK" when the caller does not
    /// pass one.
    /// </summary>
    public class PopupMessage
    {
        /// <summary>
        /// Message to show user in dialog popup
        /// </summary>
        /// <param name="title">actual error dialog title</param>
        /// <param name="body">error message from server</param>
        /// <param name="okButtonText">ok button content text</param>
        public PopupMessage(string title, string body, string okButtonText = "OK")
        {
            Title = title;
            Body = body;
            OkButtonText = okButtonText;
        }

        public string Title { get; }
        public string Body { get; }
        public string OkButtonText { get; }
    }

    /// <summary>
    /// One entry in the "show more" context menu. The command runs with CommandParameter when the
    /// entry is chosen.
    /// </summary>
    public class ShowMoreContextMenuItem
    {
        public string Name { get; set; }
        public DelegateCommand Command { get; set; }
        public object CommandParameter { get; set; }
    }
}
