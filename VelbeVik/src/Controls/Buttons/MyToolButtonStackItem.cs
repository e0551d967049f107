/*
 * Stack item that wraps a ToolItem. Title, subtitle, image path and URL read straight through to
 * it, so ToolItem must be set before any of them is read.
 */
using VelbeVik.Services.Tools;
using VelbeVik.Services.Utilities;
using VelbeVik.Controls.Dashboard;
using Xamarin.Forms;

namespace VelbeVik.Controls.Buttons
{
  public class MyToolButtonStackItem : BaseStackButtonItem
  {
    public ToolItem ToolItem { get; set; }

    public string Title => ToolItem.Title;

    public string Subtitle => ToolItem.Subtitle;

    public string ImagePath => ToolItem.ImageUrl;

    public string Url => ToolItem.Url;

    public string ContentName { get; set; }

    /// <summary>
    /// Joins the tool's content type and id with a hyphen.
    /// </summary>
    public string ContentKey => $"{ToolItem.ContentType}-{ToolItem.Id}";

    public DelegateCommand RunToolCommand { get; set; }
  }
}
