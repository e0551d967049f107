/*
 * Stacks a header, a description and a documents section inside a scroll view and fills them from
 * an IndustryViewModel. AddContent creates the three children in that order. Each binding change
 * adds or removes the documents section to match the view model and sets the description text.
 * RefreshView recycles any reusable tile buttons in the stack and forces a new layout.
 */
using VelbeVik.Base.GenericView;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.SubViews.Base;
using VelbeVik.SubViews.Products;
using VelbeVik.SubViews.StickyHeader;
using VelbeVik.Utilities;
using System.Linq;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Industry
{
    [ReusableView]
    public class IndustryView : BindableContextBase<IndustryViewModel>, IStickyHeaderContent
    {
        private DescriptionSection _description;
        private DocumentsSection _documentsSection;
        private IndustryHeader _header;

        public IndustryView()
        {
            // Exposes the base scroller and stack through the sticky-header members.
            Scroller = ScrollerBase;
            ScrollerStack = ScrollerStackBase;
        }

        protected override void AddContent()
        {
            base.AddContent();

            _header = new IndustryHeader();
            ScrollerStackBase.Children.Add(_header);

            _description = new DescriptionSection();
            ScrollerStackBase.Children.Add(_description);

            _documentsSection = new DocumentsSection();
            ScrollerStackBase.Children.Add(_documentsSection);
        }

        protected override void OnBindingChanged(IndustryViewModel context)
        {
            // A context without an element leaves the previous content unchanged.
            if (context?.Element == null)
            {
                return;
            }

            // The documents section is removed when hidden and re-added when a later binding shows it.
            if (!context.IsDocumentsSectionVisible &&
                _documentsSection != null &&
                ScrollerStack.Children.Contains(_documentsSection))
            {
                ScrollerStack.Children.Remove(_documentsSection);
            }
            else if (context.IsDocumentsSectionVisible &&
                _documentsSection != null &&
                !ScrollerStack.Children.Contains(_documentsSection))
            {
                // Inserted directly after the description so the order stays header, description,
                // documents.
                ScrollerStack.Children.Insert(ScrollerStack.Children.IndexOf(_description) + 1, _documentsSection);
            }

            // Whitespace-only descriptions also fall back to the fixed text.
            _description.Text = string.IsNullOrWhiteSpace(context.Element.Description) ? "Placeholder text" : context.Element.Description;
        }

        public ScrollView Scroller { get; }

        public BasicDynamicLayout ScrollerStack { get; set; }

        public void RefreshView()
        {
            // Each tile button's RecycleControl runs before the stack is marked dirty, so the
            // forced layout that follows sees the recycled buttons.
            foreach (var button in ScrollerStack.Children.OfType<IReusableTileButton>())
            {
                button.RecycleControl();
            }

            ScrollerStack.MakeDirty();
            ForceLayout();
        }
    }
}
