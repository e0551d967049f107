namespace VelbeVik.Resources
{
    /// <summary>
    /// The same strings under the resources namespace, which the controls import.
    /// </summary>
    public class AppResources : VelbeVik.LocalLowResources.AppResources
    {
    }
}
