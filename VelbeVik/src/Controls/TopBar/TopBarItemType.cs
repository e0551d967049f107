/*
 * Top bar item types; Home is the only value defined.
 */
namespace VelbeVik.Controls.TopBar
{
    public enum TopBarItemType
    {
        Home
    }
}
