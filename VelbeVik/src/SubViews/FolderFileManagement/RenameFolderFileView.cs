/*
 * Builds a rename form with a text entry, a save button and a cancel button, stacked in a
 * fixed-width column centred inside a scroll view. The entry is prefilled with the bound view
 * model's name and checked by its validation rule. AddContent creates the controls and
 * LayoutChildren positions them by hand. OnBindingContextChanged then wires them to the view model
 * and focuses the entry.
 */
using VelbeVik.Base.GenericView;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Services.Language;
using VelbeVik.Services.Utilities;
using VelbeVik.Utilities;
using DRAVEVIO.DRASALIN.Common.Resources;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace VelbeVik.SubViews.FolderFileManagement
{
    public class RenameFolderFileView : BindableContextBaseCustom<IRenameFolderFileViewModel>
    {
        private ExtendedEntryWithUnderline _entry;
        private TileButton2 _saveButton;
        private TileButton2 _cancelButton;
        private SimpleAbsolute _mainLayout;
        private ScrollView _scrollView;

        public override IEnumerable<string> Path => new[] { "Rename_Folder_Title".Localize() };

        protected override void AddContent()
        {
            _scrollView = new ScrollView();
            _mainLayout = new SimpleAbsolute();

            _scrollView.Content = _mainLayout;

            _entry = new ExtendedEntryWithUnderline
            {
                TranslationKey = nameof(AppStrings.Save_Button_Title),
                HasBorder = false,
                Keyboard = Keyboard.Text,
                FontSize = 20,
                FontAttributes = FontAttributes.Bold,
            };
            _mainLayout.Children.Add(_entry);

            _saveButton = new TileButton2
            {
                TranslationKey = nameof(AppStrings.Save_Button_Title),
                Kind = TileButton2.TileButtonStyle.WireFrame
            };
            _mainLayout.Children.Add(_saveButton);

            _cancelButton = new TileButton2
            {
                FontStyle = FontStyleProvider.FSMenuItem,
                TranslationKey = nameof(AppStrings.Cancel_Button),
                Kind = TileButton2.TileButtonStyle.WireFrame,
                VerticalTextAlignment = TextAlignment.Center,
            };
            _mainLayout.Children.Add(_cancelButton);

            Content = _scrollView;
        }

        /// <summary>
        /// Places three 48-high rows in a 300-wide column, centring a four-row block vertically and
        /// the column horizontally; a width under 300 makes X negative. For example, width 400 and
        /// height 600 give X 50 and Y 204, so the entry sits at 204, save at 276 and cancel at 348,
        /// each step being 72.
        /// </summary>
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            var rowHeight = 48;
            var contentWidth = 300;

            var startPositionY = (height - rowHeight * 4) / 2;
            var startPositionX = (width - contentWidth) / 2;

            _scrollView.Layout(new Rectangle(0, 0, width, height));
            _mainLayout.Layout(new Rectangle(0, 0, width, height));
            _entry.Layout(new Rectangle(startPositionX, startPositionY, contentWidth, rowHeight));
            startPositionY += rowHeight * 1.5f;
            _saveButton.Layout(new Rectangle(startPositionX, startPositionY, contentWidth, rowHeight));
            startPositionY += rowHeight + (rowHeight / 2);
            _cancelButton.Layout(new Rectangle(startPositionX, startPositionY, contentWidth, rowHeight));
        }

        protected override async void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // A null context, or one of any other type, leaves the controls unwired.
            var context = BindingContext as IRenameFolderFileViewModel;

            if (context == null)
                return;

            _entry.Text = context.Name;

            _entry.ValidationRules.Add(context.StringValidationRule);
            _saveButton.Command = new DelegateCommand(() =>
            {
                // Saving is blocked while the entry fails its validation rules, so the view model
                // receives the entry text only when the text passes them.
                if (_entry.HasError)
                    return;

                context.SaveChangesCommand.Execute(_entry.Text);
            });

            // Cancel goes straight to the view model's command without checking the entry.
            _cancelButton.Command = context.NavigateBackCommand;

            // The method is async void, so the caller returns before this short wait and the focus
            // request.
            await Task.Delay(TimeSpan.FromMilliseconds(50));
            _entry.Focus();
        }
    }
}
