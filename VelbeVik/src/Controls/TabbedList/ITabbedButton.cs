
/*
 * Contract for a control that switches to the tab with a given number.
 */
namespace VelbeVik.Controls.TabbedList
{
    public interface ITabbedButton
    {
        void SwitchTab(int number);
    }
}
