/*
 * Carries the category list and the search, close and reset commands that CategoryPopOutContent
 * hands to its category section when this object becomes its binding context. They are copied only
 * when the binding context changes, so later assignments to the settable properties are not copied
 * again.
 */
using System.Collections.Generic;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.Messaging;
using VelbeVik.SubViews.DocumentationSection;

namespace VelbeVik.SubViews.DocumentsBrowser.FiltersPopOuts {
    public class CategoryFilterContext : IPopOutContext {

        public CategoryFilterContext(
            List<CategoryListItemContext> items,
            DelegateCommand searchCommand,
            DelegateCommand closeCommand, 
            DelegateCommand resetSelectedCategories) {
            DocumentationTreeItems = items;
            ExecuteSearch = searchCommand;
            CloseCommand = closeCommand;
            ResetSelectedCategories = resetSelectedCategories;
        }

        public List<CategoryListItemContext> DocumentationTreeItems { get; set; }

        public DelegateCommand ExecuteSearch { get; set; }

        public DelegateCommand CloseCommand { get; }

        public DelegateCommand ResetSelectedCategories { get; }

    }
}
