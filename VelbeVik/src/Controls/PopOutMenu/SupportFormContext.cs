/*
 * Holds the two commands a support form pop-out binds to: one to close, one receiving the filled
 * ContactFormData.
 */
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.Messaging;
using VelbeVik.SubViews.Settings;

namespace VelbeVik.Controls.PopOutMenu
{
	public class SupportFormContext : IPopOutContext
	{
		public DelegateCommand CloseCommand { get; set; }
		public DelegateCommand<ContactFormData> FormFilledCommand { get; set; }
	}
}
