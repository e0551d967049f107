/*
 * An internal class with no members besides an empty constructor.
 */
namespace VelbeVik.Controls.AZView
{
    class AZExpanderHeader
    {
        public AZExpanderHeader()
        {
        }
    }
}
