/*
 * Fills a case-study Container from a CaseStudyViewModel binding context. It gives the four filter
 * pickers and the header localized text, and gives the list view its cell template and header. A
 * new context supplies the picker sources and the list items. A PropertyChanged subscription
 * rebinds the list whenever CaseStudyViewItems is replaced.
 */
using System.Linq;
using VelbeVik.Services.Language;
using VelbeVik.SubViews.WebinarsAndCaseStudy;
using Xamarin.Forms;

namespace VelbeVik.Controls.WebinarsAndCaseStudy
{
    public class CaseStudyContainer : Container
    {
        private CaseStudyViewModel _context;

        public CaseStudyContainer()
        {
            ListView.ItemTemplate = new DataTemplate(typeof(CaseStudyCell));
            ListView.Header = new CaseStudyListHeader();

            FirstPicker.HintText = "CaseStudy_Industry_Filter".Localize();
            SecondPicker.HintText = "CaseStudy_DigitalSolution_Filter".Localize();
            ThirdPicker.HintText = "CaseStudy_Country_Filter".Localize();
            FourthPicker.HintText = "CaseStudy_Year_Filter".Localize();
            Header.Text = "CaseStudy_Title".Localize();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Detaching the old view model stops it from resetting this list after the context is
            // replaced.
            if (_context != null) _context.PropertyChanged -= OnPropertyChanged;
            _context = BindingContext as CaseStudyViewModel;

            // A context of any other type leaves the pickers and the list on their previous
            // sources and subscribes to nothing.
            if (_context == null) return;

            // ToList takes snapshots, so later changes to these collections do not reach the
            // pickers; SecondPicker gets IsDigitalSolutionItems as it is.
            FirstPicker.ItemsSource = _context.CaseStudyPresentation.Industries.ToList();
            SecondPicker.ItemsSource = _context.CaseStudyPresentation.IsDigitalSolutionItems;
            ThirdPicker.ItemsSource = _context.CaseStudyPresentation.Countries.ToList();
            FourthPicker.ItemsSource = _context.CaseStudyPresentation.Years.ToList();
            ListView.ItemsSource = _context.CaseStudyViewItems;

            // The handler is removed from an earlier context before being added to the new one.
            _context.PropertyChanged += OnPropertyChanged;
        }

        private void OnPropertyChanged(object context, System.ComponentModel.PropertyChangedEventArgs args)
        {
            if (args.PropertyName == nameof(CaseStudyViewModel.CaseStudyViewItems))
            {
                ListView.ItemsSource = _context.CaseStudyViewItems;
                // Forces a new layout so the container adapts to the new item count.
                ForceLayout();
            }
        }
    }
}
