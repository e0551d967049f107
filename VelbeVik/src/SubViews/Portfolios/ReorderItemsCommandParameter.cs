/*
 * Carries the old and new list indexes of one reorder; both are set only by the constructor.
 */
namespace VelbeVik.SubViews.Portfolios
{
	public class ReorderItemsCommandParameter
	{
		public int OldIndex { get; private set; }
		public int NewIndex { get; private set; }

		public ReorderItemsCommandParameter(int oldIndex, int newIndex)
		{
			OldIndex = oldIndex;
			NewIndex = newIndex;
		}
	}
}
