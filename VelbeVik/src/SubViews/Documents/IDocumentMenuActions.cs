/*
 * Exposes the commands a document menu binds to, plus a MenuActionsChanged event. Only
 * GoToBookmarksCommand has a setter, so it can be replaced after construction.
 */
using System;
using VelbeVik.Utilities;
using VelbeVik.Services.Utilities;

namespace VelbeVik.SubViews.Documents
{
    public interface IDocumentMenuActions
    {
        DelegateCommand AddCommand { get; }
        DelegateCommand EditCommand { get; }
        DelegateCommand SendEmailCommand { get; }
        DelegateCommand OpenInExternalCommand { get; }
        DelegateCommand ShareCommand { get; }
        DelegateCommand RenameCommand { get; }
        DelegateCommand GoToBookmarksCommand { get; set; }
        DelegateCommand MakePersistentCommand { get; }
        event EventHandler MenuActionsChanged;
    }
}
