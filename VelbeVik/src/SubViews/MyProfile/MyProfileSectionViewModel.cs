/*
 * Holds one profile section's state: the full item list as string pairs and a mutable list of
 * selected keys. ToggleIndustrySelectionCommand, bound to the section's picker, flips a key in or
 * out of the selection. It then awaits the save callback supplied by the owner.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VelbeVik.Base.GenericViewModel;
using VelbeVik.Services.Utilities;

namespace VelbeVik.SubViews.MyProfile
{
    public class MyProfileSectionViewModel : ViewModelBase
    {
        private Func<Task> _saveAction;

        public MyProfileSectionViewModel(IEnumerable<Tuple<string, string>> sectionItems, IEnumerable<string> selectedItems, Func<Task> saveAction)
        {
            SectionItems = sectionItems;
            // A new list is built so toggles never change the caller's sequence; null becomes an
            // empty selection.
            SelectedItems = selectedItems == null ? new List<string>() : new List<string>(selectedItems);
            _saveAction = saveAction;
            ToggleIndustrySelectionCommand = new DelegateCommand<string>(ToggleSelectionAction);
        }

        public IEnumerable<Tuple<string, string>> SectionItems { get; private set; }

        public List<string> SelectedItems { get; set; }

        public DelegateCommand<string> ToggleIndustrySelectionCommand { get; }

        /// <summary>
        /// Example: with selection [a], toggling "a" gives [] and then toggling "b" gives [b]. The
        /// save callback is awaited after every toggle.
        /// </summary>
        private async void ToggleSelectionAction(string key)
        {
            if (SelectedItems.Contains(key))
            {
                SelectedItems.Remove(key);
            }
            else
            {
                SelectedItems.Add(key);
            }
            await _saveAction.Invoke();
        }
    }
}
