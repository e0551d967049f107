/*
 * Holds the current NavigablePage and lets callers replace it with a new page or clear it.
 */
using VelbeVik.Pages.Base;

namespace VelbeVik.Navigator
{
    public interface ICurrentNavigablePageHolder
    {
        NavigablePage CurrentNavigablePage { get; }
        void ChangeCurrentNavigablePage(NavigablePage newModeNavigablePage);
        void CleanCurrentNavigablePage();
    }
}
