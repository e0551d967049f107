/*
 * Holds the name, command and parameter for one contact option, and the fields of a contact form
 * with a check on whether the form is complete.
 */
using VelbeVik.Services.Utilities;

namespace VelbeVik.SubViews.Settings
{
    public class ContactAction
    {
        public string Name { get; set; } = "Tmp name";
        public DelegateCommand Command { get; set; } = new DelegateCommand(() => { });
        public object CommandParameter { get; set; }
    }

    public class ContactFormData
    {
        public string Summary { get; set; }
        public string Details { get; set; }
        public string Email { get; set; }
        public bool AllowForContact { get; set; }

        public bool Validate()
        {
            // Summary and Details must both contain non-blank text, while Email is required only
            // when AllowForContact is true, so an opted-out form with no email still passes.
            return !string.IsNullOrWhiteSpace(Summary)
                   && !string.IsNullOrWhiteSpace(Details)
                   && (!AllowForContact || !string.IsNullOrWhiteSpace(Email));
        }
    }
}
