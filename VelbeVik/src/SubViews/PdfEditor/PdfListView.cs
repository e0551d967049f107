/*
 * Shows the user's local PDFs as a single grouped list whose first entry creates a new PDF, with
 * an explanatory label in the footer. Prefill builds the layout and list control. Binding to a
 * PdfListViewModel sets the cell templates and then listens for changes to its Documents property.
 * UpdateContent rebuilds the whole list source from the current documents. Each document is
 * wrapped in a tuple with the background colour its cell uses. Going back needs no extra work here
 * and always reports true.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using VelbeVik.Base.GenericView;
using VelbeVik.Controls;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.Headers;
using VelbeVik.Controls.PdfEditor;
using VelbeVik.SubViews.Base;
using VelbeVik.Utilities;
using VelbeVik.Services.Language;
using Xamarin.Forms;

namespace VelbeVik.SubViews.PdfEditor
{
    public class PdfListView : BindableContextBaseCustom<PdfListViewModel>, IBackable
    {
        private ExtendedLabel _infoLabel;
        private FullLayout _mainLayout;
        private ListView _pdfList;

        public override IEnumerable<string> Path => new[] {"Local_Pdfs_Label".Localize()};

        public Task OnBackAsync()
        {
            return Task.FromResult(true);
        }

        protected override void OnBindingChanged(PdfListViewModel context)
        {
            base.OnBindingChanged(context);
            
            // Each cell gets the view model, so its taps can reach commands such as
            // SelectPdfCommand.
            _pdfList.ItemTemplate = new DataTemplate(() => new PdfViewCell(context));
            _pdfList.GroupHeaderTemplate = new DataTemplate(typeof(PdfListViewCellHeader));

            // The view model raises a Documents change after every reload, and that triggers a
            // full rebuild here.
            context.PropertyChanged += ContextOnPropertyChanged;
            UpdateContent();
        }

        private void ContextOnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == nameof(PdfListViewModel.Documents))
                UpdateContent();
        }

        private void UpdateContent()
        {
            // Nothing is shown until a PdfListViewModel is bound.
            if (!(BindingContext is PdfListViewModel context)) return;

            var popularGroup = new PdfItemGroup<object>(context.Documents.Select((d, i) => new Tuple<Services.Document.LocalDocumentBO, Color>(d, Colors.ControlsBackgroundColor()))) 
                { Name = "MySelection_Section_Documents_Title".Localize() };

            var item = new AddNewDocumentItem
            {
                Title = "Create_New_PDF".Localize(),
                AddNewDocumentCommand = context.AddNewPdfCommand
            };
            // The create-new entry is inserted at index 0, so it always comes before the documents
            // in the same group.
            popularGroup.Insert(0, item);

            var groups = new ObservableCollection<PdfItemGroup<object>>();
            // A new groups collection replaces the source on every update, so the list is rebuilt
            // rather than changed in place.
            _pdfList.ItemsSource = groups;
            groups.Add(popularGroup);
        }

        protected override void Prefill()
        {
            _mainLayout = new FullLayout();

            var footer = new StackLayout
            {
                Padding = AppConstants.StandardSpace,
                BackgroundColor = Colors.BackgroundColor()
            };
            _infoLabel = new ExtendedLabel
            {
                HorizontalTextAlignment = TextAlignment.Center,
                FontStyle = FontStyleProvider.FSStandard,
                TextColor = Colors.GrayTextColor(),
                Text = "CreatePdf_Description_Text".Localize()
            };
            footer.Children.Add(_infoLabel);

            // Grouping is enabled because ItemsSource is a collection of groups, each rendered
            // with PdfListViewCellHeader. Uneven rows let the create-new item and document cells
            // have different heights.
            _pdfList = new PositionListView(ListViewCachingStrategy.RecycleElement)
            {
                Header = new DummyHeader(),
                SeparatorColor = Color.Transparent,
                SeparatorVisibility = SeparatorVisibility.None,
                Footer = footer,
                HasUnevenRows = true,
                IsGroupingEnabled = true
            };

            _mainLayout.Children.Add(_pdfList);
            Content = _mainLayout;
        }
    }
}
