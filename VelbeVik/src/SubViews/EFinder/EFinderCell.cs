/*
 * Row cell for the EFinder list that shows an EFinderRowButton created with false, while the list
 * header passes true.
 */
using VelbeVik.Base.GenericCell;

namespace VelbeVik.SubViews.EFinder
{
    internal class EFinderCell : ViewCellBase
    {
        public EFinderCell()
        {
            // ReSharper disable once VirtualMemberCallInConstructor
            viewButton = new EFinderRowButton(false);
            View = viewButton;
        }
    }
}
