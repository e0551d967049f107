/*
 * Shows install base content as a scrolling stack of a header, a description and a documents
 * section. These are filled from an InstallBaseContentViewModel whenever the binding changes.
 * RefreshView recycles the reusable tile buttons in the stack and forces a fresh layout.
 */
using System.Linq;
using VelbeVik.Base.GenericView;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.SubViews.StickyHeader;
using VelbeVik.Utilities;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Products
{
    [ReusableView]
    public class InstallBaseContentView : BindableContextBase<InstallBaseContentViewModel>, IStickyHeaderContent
    {
        private DescriptionSection _description;
        private MyServicesHeader _header;
        private DocumentsSection _documentSection;

        public InstallBaseContentView()
        {
            // Exposes the base scroller and stack through the IStickyHeaderContent properties.
            Scroller = ScrollerBase;
            ScrollerStack = ScrollerStackBase;
        }

        public ScrollView Scroller { get; }

        public Base.BasicDynamicLayout ScrollerStack { get; set; }

        public void RefreshView()
        {
            foreach (var reusableTileButton in ScrollerStack.Children.OfType<IReusableTileButton>())
            {
                // Buttons are recycled first; the stack is then marked dirty and layout forced, so
                // the recycled controls are measured again.
                reusableTileButton.RecycleControl();
            }

            ScrollerStack.MakeDirty();
            ForceLayout();
        }

        protected override void AddContent()
        {
            base.AddContent();

            _header = new MyServicesHeader();
            _documentSection = new DocumentsSection();

            // Children appear on screen in the order header, description, documents.
            ScrollerStackBase.Children.Add(_header);
            _description = new DescriptionSection();

            ScrollerStackBase.Children.Add(_description);
            ScrollerStackBase.Children.Add(_documentSection);
        }

        protected override void OnBindingChanged(InstallBaseContentViewModel context)
        {
            // A null context leaves the previous values in place.
            if (context == null)
            {
                return;
            }

            _description.Text = context.Description;
            _header.ImageFileName = context.ImagePath;
            _header.Title = context.Title;
            // The documents section binds to the whole view model rather than to single values.
            _documentSection.BindingContext = context;
        }
    }
}
