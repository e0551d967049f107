/*
 * Shows a centered rename form with a header, a text entry and a save button, all placed
 * absolutely. When an EditPdfNameViewModel is bound, the entry takes the document name. The button
 * copies the entry text back into the view model and runs its save command. After a short pause
 * the entry receives keyboard focus.
 */
using VelbeVik.Base.GenericView;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Controls.Headers;
using VelbeVik.Controls.TopBar;
using VelbeVik.Services.Language;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using System.Threading.Tasks;

namespace VelbeVik.SubViews.PdfEditor
{
    public class EditPdfNameView : BindableContextBaseCustom<EditPdfNameViewModel>
    {
        private SimpleAbsolute _mainLayout;
        private ExtendedEntryWithUnderline _entry;
        private TileButton2 _saveButton;

        protected override void Prefill()
        {
            _mainLayout = new SimpleAbsolute();

            _mainLayout.Children.Add(new StandardViewHeader
            {
                Text = "Edit_Pdf_Title".Localize(),
                BreadcrumbsVisible = false
            });
            
            // The entry starts with a localized placeholder text, which OnBindingContextChanged
            // replaces with the document name once a view model is bound.
            _entry = new ExtendedEntryWithUnderline()
            {
                Text = "Save_Button_Title".Localize(),
                HasBorder = false,
                Keyboard = Keyboard.Text
            };
            _mainLayout.Children.Add(_entry);

            _saveButton = new TileButton2()
            {
                Text = "Save_Button_Title".Localize(),
                Kind = TileButton2.TileButtonStyle.WireFrame
            };
            _mainLayout.Children.Add(_saveButton);

            Content = _mainLayout;
        }


        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            _mainLayout.Layout(new Rectangle(0, 0, width, height));
            // Entry and button are both 300 wide and centered horizontally: for width 800, x = 400
            // - 150 = 250. The entry ends at the vertical middle and the button starts 24 below
            // it.
            _entry.Layout(new Rectangle(width / 2 - 150, height / 2 - 48, 300, 48));
            _saveButton.Layout(new Rectangle(width / 2 - 150, height / 2 + 24, 300, 48));
        }


        /// <summary>
        /// The breadcrumb path has a single element, the localized title.
        /// </summary>
        public override IEnumerable<string> Path
        {
            get
            {
                return new[] {
                    "Edit_Pdf_Title".Localize()
                };
            }
        }

        protected override async void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (BindingContext is EditPdfNameViewModel vm)
            {
                _entry.Text = vm.DocumentName;
                // The handler reads the entry at click time, so the name saved is whatever the
                // user typed last.
                _saveButton.Clicked += (sender, args) =>
                {
                    vm.DocumentName = _entry.Text;
                    vm.SaveCommand.Execute(null);

                };
            }

            // The 50 ms await lets this handler return first; the focus request then runs in the
            // continuation.
            await Task.Delay(TimeSpan.FromMilliseconds(50));
            _entry.Focus();
        }
    }
}
