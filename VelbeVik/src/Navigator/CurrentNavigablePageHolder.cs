/*
 * Holds the page currently treated as navigable and lets callers run its cleanup.
 */
using VelbeVik.Base.GenericViewModel;
using VelbeVik.Pages.Base;

namespace VelbeVik.Navigator
{
    public class CurrentNavigablePageHolder : ICurrentNavigablePageHolder
    {
        private NavigablePage currentNavigablePage;

        public NavigablePage CurrentNavigablePage => currentNavigablePage;

        public void ChangeCurrentNavigablePage(NavigablePage newNavigablePage)
            => currentNavigablePage = newNavigablePage;

        public void CleanCurrentNavigablePage()
        {
            // Cleanup runs only when the page implements ICleanup; the reference itself is kept,
            // so the page stays current.
            if (currentNavigablePage is ICleanup cleanable)
            {
                cleanable.Cleanup();
            }
        }
    }
}
