namespace VelbeVik.Base.GenericView
{
    /// <summary>
    /// A view model that shows one element; a view rebinds when the element changes.
    /// </summary>
    public interface IViewModelBase
    {
        object Element { get; }
    }
}
