/*
 * Forwards the button's hover changes to an enclosing FullTextSearchCellButton in inverted form:
 * gaining hover calls PointerExited on that parent, and losing hover calls PointerEntered.
 */
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.Buttons;
using VelbeVik.SubViews.FullTextSearch;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace VelbeVik.Controls.DocumentationSection
{
    public class DocumentationButtonWithTextUnderneath : ButtonWithTextUnderneath
    {
        protected override void OnHoverChanged(bool isHover)
        {
            // With any other parent or no parent, only the base hover handling runs.
            if (Parent is FullTextSearchCellButton parent)
            {
                if (isHover)
                {
                    parent.PointerExited();
                }
                else
                {
                    parent.PointerEntered();
                }
            }

            base.OnHoverChanged(isHover);
        }
    }
}
