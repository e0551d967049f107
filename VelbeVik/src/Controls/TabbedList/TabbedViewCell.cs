/*
 * When a cell is attached to a TabbedListView and its view is an ITabbedButton, the button is
 * switched to the list's current tab and then follows every later TabChanging.
 */
using VelbeVik.Base.GenericCell;

namespace VelbeVik.Controls.TabbedList
{
    public class TabbedViewCell : ViewCellBase
    {
        protected override void OnParentSet()
        {
            base.OnParentSet();

            BindToTabChanged();
        }

        private void BindToTabChanged()
        {
            var list = Parent as TabbedListView;
            var button = View as ITabbedButton;

            if (list == null || button == null) return;

            button.SwitchTab(list.CurrentTab);

            list.TabChanging += (sender, tab) =>
            {
                button.SwitchTab(tab);
            };
        }
    }
}
