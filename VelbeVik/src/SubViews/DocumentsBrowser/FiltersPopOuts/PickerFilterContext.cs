/*
 * Holds immutable data for a pop-out with one picker. Title and HintText are keys that
 * PickerPopOutContent localizes, Source fills the picker and SelectedIndex is its initial
 * selection. ExecuteSearch receives an ExecuteSearchArgs built from Type and the picked index.
 * Changing any value means binding a new instance.
 */
using System.Collections.Generic;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.Messaging;
using VelbeVik.SubViews.DocumentationSection;

namespace VelbeVik.SubViews.DocumentsBrowser.FiltersPopOuts {
    public class PickerFilterContext : IPopOutContext {
        
        public PickerFilterContext(
            string title,
            string hintText,
            string automationId,
            SearchFilterType type,
            IList<string> pickerSource,
            int selectedIndex,
            DelegateCommand<object> executeSearch,
            DelegateCommand closeCommand) {
            
            Title = title;
            HintText = hintText;
            AutomationId = automationId;
            Type = type;
            Source = pickerSource;
            SelectedIndex = selectedIndex;
            ExecuteSearch = executeSearch;
            CloseCommand = closeCommand;
        }
        
        public string Title { get; }
        
        public string HintText { get; }
        
        public string AutomationId { get; }
        
        public SearchFilterType Type { get; }
        
        public IList<string> Source { get; }
        
        /// <summary>
        /// An index into Source; it is applied after Source, so it refers to that list.
        /// </summary>
        public int SelectedIndex { get; }
        
        public DelegateCommand<object> ExecuteSearch { get; }
        
        public DelegateCommand CloseCommand { get; }
    }
}
