/*
 * Groups a ContactInfo value with its ContactAction sequence and an ImageProxy icon; it has
 * settable properties only and no behavior.
 */
using System.Collections.Generic;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Services.Contact;

namespace VelbeVik.SubViews.Settings
{
    public class ContactInformationItem
    {
        public ContactInfo ContactInfo { get; set; }
        public IEnumerable<ContactAction> ContactActions { get; set; }
        public ImageProxy Icon { get; set; }
    }
}
