/*
 * Specialises the filter container for webinars: it sets the list's cells and header, the
 * localized picker hints and title, and fills three pickers from the view model's segments, dates
 * and languages. It watches WebinarViewItems and swaps the list source whenever that property
 * changes.
 */
using VelbeVik.Controls.Dashboard;
using VelbeVik.SubViews.WebinarsAndCaseStudy;
using VelbeVik.Utilities.Image;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System.Linq;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Services.Language;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;

namespace VelbeVik.Controls.WebinarsAndCaseStudy
{
    public class WebinarContainer : Container
    {
        /// <summary>
        /// Separate from the base class's private context; both are set from the same
        /// BindingContext.
        /// </summary>
        private WebinarViewModel _context;        

        public WebinarContainer() : base()
        {
            // The base constructor has already created the list and the pickers, so they can be
            // configured here.
            ListView.ItemTemplate = new DataTemplate(typeof(WebinarCell));
            ListView.Header = new WebinarListHeader();
            FirstPicker.HintText = "Webinar_Segment_Filter".Localize();
            SecondPicker.HintText = "Webinar_Date_Filter".Localize();
            ThirdPicker.HintText = "Webinar_Language_Filter".Localize();
            Header.Text = "Webinar_Title".Localize();
        }
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Without this, an earlier view model's WebinarViewItems changes would keep resetting
            // this list.
            if (_context != null) _context.PropertyChanged -= OnPropertyChanged;
            _context = BindingContext as WebinarViewModel;
            if (_context == null)
                return;

            FirstPicker.ItemsSource = _context.WebinarPresentation.Segments.ToList();
            SecondPicker.ItemsSource = _context.WebinarPresentation.Dates.ToList();
            ThirdPicker.ItemsSource = _context.WebinarPresentation.Languages.ToList();
            ListView.ItemsSource = _context.WebinarViewItems;
            // Only three pickers receive items, so the fourth is hidden.
            FourthPicker.IsVisible = false;

            // The handler is removed from an earlier context before being added to the new one.
            _context.PropertyChanged += OnPropertyChanged;
        }

        private void OnPropertyChanged(object context, System.ComponentModel.PropertyChangedEventArgs args)
        {
            // Other property changes are ignored; a new WebinarViewItems value replaces the list
            // source and forces a layout.
            if (args.PropertyName != nameof(_context.WebinarViewItems))
                return;

            ListView.ItemsSource = _context.WebinarViewItems;
            ForceLayout();
        }
    }
}
