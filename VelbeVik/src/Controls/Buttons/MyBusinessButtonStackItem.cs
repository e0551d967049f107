/*
 * Stack item holding a content link and the ContentItem that MyBusinessButton passes to the SVG
 * provider to get its icon.
 */
using VelbeVik.Controls.Dashboard;
using VelbeVik.Services.ContentItem;

namespace VelbeVik.Controls.Buttons
{
  public class MyBusinessButtonStackItem : BaseStackButtonItem
	{
		public string ContentLink { get; set; }

		public ContentItem ContentItem { get; set; }
	}
}
