/*
 * Contract for a view model that drives a selection-based context menu. It reports the selected
 * item count and raises SelectionChanged, raises ActionStarted and ActionFinished events with a
 * string argument around actions, and offers select-all support. It receives show, refresh and
 * hide commands from the menu host, and exposes one command per menu action plus one for the
 * extended menu.
 */
using VelbeVik.Services.Utilities;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace VelbeVik.Base.ContextMenu
{
    public interface IContextMenuViewModel
    {
        event EventHandler SelectionChanged;
        int SelectedItemsCount { get; }
        bool IsAnySelected { get; }
        void UnselectAllItems();
        bool IsPerformingAction { get; }
        event EventHandler<string> ActionStarted;
        event EventHandler<string> ActionFinished;
        /// <summary>
        /// These commands are setter-only: the menu side assigns them, so the view model can ask to
        /// show or refresh the menu with a given set of MenuAction values.
        /// </summary>
        DelegateCommand<IEnumerable<MenuAction>> ShowMenuCommand { set; }
        DelegateCommand<IEnumerable<MenuAction>> RefreshMenuCommand { set; }
        DelegateCommand HideMenuCommand { set; }

        #region Select all

        bool SelectedAllItems { get; }
        bool ShowSelectAllItemsButton();
        DelegateCommand SelectAllItemsCommand { get; }

        #endregion

        #region Context menu

        /// <summary>
        /// Commands for extended actions
        /// </summary>
        DelegateCommand<VisualElement> ShowMoreContextMenuCommand { get; }

        #region Actions

        DelegateCommand AddCommand { get; }

        DelegateCommand RemoveCommand { get; }

        DelegateCommand EditCommand { get; }

        DelegateCommand SendEmailCommand { get; }

        DelegateCommand ShareCommand { get; }

        DelegateCommand OpenInExternalCommand { get; }

        DelegateCommand RenameCommand { get; }

        DelegateCommand DownloadCommand { get; }

        DelegateCommand CopyCommand { get; }

        #endregion

        #endregion
    }
}
