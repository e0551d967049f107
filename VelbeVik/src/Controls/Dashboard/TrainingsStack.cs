/*
 * An event stack for trainings with a "show more" GoToButton appended as a child. Assigning
 * ClickCommand sends both that button and taps on the stack's title to the same command.
 */
using VelbeVik.Services.Utilities;
using VelbeVik.SubViews.Products;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Image;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;

namespace VelbeVik.Controls.Dashboard
{
    public class TrainingsStack : GenericEventStack
    {
        private DelegateCommand _clickCommand;
        private TapGestureRecognizer _titleTap;

        /// <summary>
        /// The title uses a single tap recognizer whose command is replaced on each assignment.
        /// </summary>
        public DelegateCommand ClickCommand
        {
            get => _clickCommand;
            set
            {
                _clickCommand = value;
                // Replaces the button's command on each assignment, matching the title tap, so
                // both always trigger the same command.
                MoreElements.Command = _clickCommand;
                if (_titleTap == null)
                {
                    _titleTap = new TapGestureRecognizer();
                    TitleLabel.GestureRecognizers.Add(_titleTap);
                }
                _titleTap.Command = _clickCommand;
            }
        }

        public TrainingsStack(string title) : base(title)
        {

            // MoreElements is created here, so ClickCommand can be assigned only after
            // construction.
            MoreElements = new GoToButton
            {
                TextColor = Colors.GrayTextColor(),
                Icon = SvgImageProvider.ShowMoreIconSource
            };
            
            Children.Add(MoreElements);
        }
    }
}
