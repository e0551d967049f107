/*
 * Builds a form of two underlined text entries above a row of two wireframe buttons, and connects
 * it to a PortfolioDraftViewModel once that becomes the binding context. The constructor only
 * creates and styles the controls. Texts, validation rules and commands are set later in
 * OnBindingContextChanged, so the buttons do nothing until a matching context arrives. Pressing OK
 * packs the current entry texts into a PortfolioDraftItem and hands it to the view model's save
 * command, while Cancel runs the view model's cancel command directly. OnGoodLayout places
 * everything in a column 300 wide, centred horizontally.
 */
using VelbeVik.Base.EntryValidation;
using VelbeVik.Base.GenericView;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Services.Language;
using VelbeVik.Services.Utilities;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Portfolios
{
    public class PortfolioDraftInputSection : TileButton2
    {
        private readonly SimpleAbsolute _mainLayout;

        private readonly ExtendedEntryWithUnderline _titleEntry;
        private readonly ExtendedEntryWithUnderline _subtitleEntry;

        private readonly TileButton2 _okButton;
        private readonly TileButton2 _cancelButton;

        public PortfolioDraftInputSection()
        {
            _mainLayout = new SimpleAbsolute();

            _titleEntry = new ExtendedEntryWithUnderline
            {
                Placeholder = "Title".Localize(),
                TextColor = Colors.BaseTextColor(),
                PlaceholderTextColor = Colors.GrayTextColor(),
                BackgroundColor = Color.Transparent,
                FontSize = 20,
                HasBorder = false,
                FontAttributes = FontAttributes.Bold,
                TranslationKey = "PortfolioInput_Title"
            };
            _mainLayout.Children.Add(_titleEntry);

            _subtitleEntry = new ExtendedEntryWithUnderline
            {
                Placeholder = "Subtitle".Localize(),
                TextColor = Colors.BaseTextColor(),
                BackgroundColor = Color.Transparent,
                PlaceholderTextColor = Colors.GrayTextColor(),
                FontSize = 20,
                HasBorder = false,
                FontAttributes = FontAttributes.Bold,
                TranslationKey = "PortfolioInput_Subtitle"
            };
            _mainLayout.Children.Add(_subtitleEntry);

            _okButton = new TileButton2
            {
                Kind = TileButton2.TileButtonStyle.WireFrame,
                TranslationKey = "OK_Button"
            };
            _mainLayout.Children.Add(_okButton);

            _cancelButton = new TileButton2
            {
                Kind = TileButton2.TileButtonStyle.WireFrame,
                TranslationKey = "Cancel_Button"
            };
            _mainLayout.Children.Add(_cancelButton);

            Children.Add(_mainLayout);
        }

        protected override void OnBindingContextChanged()
        {
            // Any other context, including null, binds nothing and leaves the earlier texts, rules
            // and commands in place.
            if (!(BindingContext is PortfolioDraftViewModel viewModel))
            {
                return;
            }

            _titleEntry.Text = viewModel.Name;
            _subtitleEntry.Text = viewModel.Headline;

            // Rules are appended to each entry's rule list rather than replacing it.
            _titleEntry.ValidationRules.Add(viewModel.TitleValidationRule);
            _subtitleEntry.ValidationRules.Add(viewModel.SubtitleValidationRule);

            _okButton.Command = new DelegateCommand(() =>
            {
                // If either entry is currently showing a validation error, the save is skipped
                // silently.
                if (_titleEntry.HasError || _subtitleEntry.HasError)
                {
                    return;
                }

                // A null entry text falls back to that entry's localized placeholder, so an
                // untouched field still sends a value; an empty string is passed through as it is.
                viewModel.SavePortfolioCommand.Execute(new PortfolioDraftItem
                {
                    Name = _titleEntry.Text ?? _titleEntry.Placeholder,
                    Headline = _subtitleEntry.Text ?? _subtitleEntry.Placeholder
                });
            });

            _cancelButton.Command = viewModel.CancelCommand;
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout,
            MeasureConstraint measureConstraint)
        {
            // With unbounded height, for example when measured inside a ScrollView, the section
            // reports its parent's current height, or 0 when the parent is not a VisualElement.
            if (double.IsInfinity(height))
            {
                var parentHeight = (Parent as VisualElement)?.Height ?? 0;
                return new Size(width, parentHeight);
            }

            double middle = AppConstants.StandardSpace;
            // The entries are 300 wide and centred, so a width of 400 gives left = 50.
            var left = (width - 300) / 2;

            // The block is two entries of 56, each followed by four standard spaces, plus the
            // 48-high button row. With S as StandardSpace this is 160 + 8S.
            var textEntriesHeight = 2 * (56 + AppConstants.StandardSpace * 4) + 48;
            // If the block fits with at least one standard space to spare, a third of the free
            // height plus S becomes the top offset. For example, 300 free units give 100 + S.
            // Otherwise the offset stays at S.
            if (textEntriesHeight < height - AppConstants.StandardSpace)
            {
                middle = ((height - textEntriesHeight) / 3) + AppConstants.StandardSpace;
            }

            _mainLayout.GoodLayout(GetBounds(0, 0, width, height));

            _titleEntry.GoodLayout(GetBounds(left, middle, 300, 56));
            middle += 56 + AppConstants.StandardSpace * 4;
            _subtitleEntry.GoodLayout(GetBounds(left, middle, 300, 56));
            middle += 56 + AppConstants.StandardSpace * 4;

            // If S were 10 and the width 400, OK would start at 55 and Cancel at 215, with S
            // between the two 150-wide buttons.
            left = (width - 300 + AppConstants.StandardSpace) / 2;
            _okButton.GoodLayout(new Rectangle(left, middle, 150, 48));
            left += 150 + AppConstants.StandardSpace;
            _cancelButton.GoodLayout(new Rectangle(left, middle, 150, 48));
            middle += 48;

            // The reported height ends at the bottom of the button row, with no bottom margin.
            return new Size(width, middle);
        }
    }
}
