using VelbeVik.Services.Navigation;

namespace VelbeVik.Base.GenericView
{
    /// <summary>
    /// NavigationPageView should implement this interface to save the state of the view in which the text value was entered.
    /// </summary>
    public interface IPreserveStateOfView
    {
        /// <summary>
        /// Key naming which navigation type the preserved view state belongs to.
        /// </summary>
        NavigationTypeKey ViewNavigationTypeKey { get; }
    }
}
