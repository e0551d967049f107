/*
 * Read-only group data: name, automation id, first letter and total count.
 */
namespace VelbeVik.ViewModels.Interfaces
{
    public interface IItemsGroup
    {
        string Name { get; }
        string AutomationId { get; }
        string FirstLetter { get; }
        int TotalCount { get; }
    }
}
