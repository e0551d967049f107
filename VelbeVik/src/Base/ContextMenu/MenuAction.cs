/*
 * Enumerates the context menu actions; OpenExternal is an alias with the same value as
 * OpenInExternalApp, not a separate action.
 */
namespace VelbeVik.Base.ContextMenu
{
    public enum MenuAction
    {
        AddToPortfolio,
        Remove,
        Edit,
        SendEmail,
        Share,
        OpenInExternalApp,
        Rename,
        Download,
        Copy,
        OpenProductBrowser,
        OpenProductPage,
        CopyDocumentUrl,
        OpenExternal = OpenInExternalApp
    }
}
