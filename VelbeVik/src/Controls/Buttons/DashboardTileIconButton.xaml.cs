/*
 * Defines two named modes, Dashboard and BirdsEyeView, as an enum.
 */
namespace VelbeVik.Controls.Buttons
{
    public enum DashboardTileIconButtonMode
    {
        Dashboard,
        BirdsEyeView
    }
}
