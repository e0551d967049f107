using VelbeVik.Base.GenericView;
using VelbeVik.SubViews.StickyHeader;

namespace VelbeVik.Base.StickyHeaderBase
{
	public abstract partial class StickyHeaderBase<T> : BindableContextBaseCustom<T>, IStickyHeaderContainer where T: StickyHeaderViewModelBase
	{
	}
}
