/*
 * Read-only version and update texts for the settings section, plus an UpdateStateChanged event
 * that carries plain EventArgs.
 */
namespace VelbeVik.SubViews.Settings
{
    public interface IUpdateSectionViewModel
    {
        string AppVersion { get; }
        string ContentVersionText { get; }
        string ContentLastUpdatedText { get; }
        string LastUpdateText { get; }
        string LastUpdateSizeText { get; }
        event System.EventHandler UpdateStateChanged;
    }
}
