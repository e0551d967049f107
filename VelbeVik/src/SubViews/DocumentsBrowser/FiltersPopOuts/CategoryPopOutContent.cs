/*
 * Fills the shared pop-out frame with a category filter section. After the base class has passed
 * along the context and close command, it gives the section the categories plus the search and
 * reset commands.
 */
using VelbeVik.Services.Utilities;
using VelbeVik.SubViews.DocumentationSection;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Controls.DocumentationSection;

namespace VelbeVik.SubViews.DocumentsBrowser.FiltersPopOuts {
    public class CategoryPopOutContent: BaseDocumentsBrowserPopOutContent {

        /// <summary>
        /// Assigned in CreateContent, which the base constructor calls, so it is already set before
        /// any binding change.
        /// </summary>
        private CategoryFilterSection _content;

        protected override EmptyTileButton CreateContent() {
            _content = new CategoryFilterSection();
            return _content;
        }

        protected override void OnBindingContextChanged() {
            base.OnBindingContextChanged();

            if (BindingContext is CategoryFilterContext context) {
                
                _content.SetCategoriesSource(context.DocumentationTreeItems);
                _content.SearchCommand = context.ExecuteSearch;
                _content.ResetFilterCommand = context.ResetSelectedCategories;
            }
        }
    }
}
