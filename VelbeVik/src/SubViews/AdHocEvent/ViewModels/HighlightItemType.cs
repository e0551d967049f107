/*
 * Two kinds of highlight entry. Category is 0 and so the default value.
 */
namespace VelbeVik.SubViews.AdHocEvent.ViewModels
{
    public enum HighlightItemType
    {
        Category,
        Item
    };
}
