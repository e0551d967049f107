namespace VelbeVik.Services.Portfolio
{
    /// <summary>
    /// Startup presentation modes; the value chosen decides which screen the app opens first.
    /// </summary>
    public enum PresentationMode
    {
        Dashboard,
        Sales,
        Exception,
        InitialLoad,
        AppUpdated,
        WhatsNew,
        ContentAvailable,
        MessageNotification
    }
}
