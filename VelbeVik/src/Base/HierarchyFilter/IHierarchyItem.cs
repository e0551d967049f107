/*
 * Minimal hierarchy entry exposing only a read-only title.
 */
namespace VelbeVik.Base.HierarchyFilter
{
    public interface IHierarchyItem
    {
        string Title { get; }
    }
}
