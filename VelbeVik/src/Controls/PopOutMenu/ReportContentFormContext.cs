/*
 * Inherits every member of FeedbackFormContext unchanged; its distinct type sends PopOutFactory to
 * the ReportContentFormPopOutContent branch.
 */
using VelbeVik.Services.Language;

namespace VelbeVik.Controls.PopOutMenu
{
	public class ReportContentFormContext : FeedbackFormContext
	{
		public ReportContentFormContext()
		{
		}
	}
}
