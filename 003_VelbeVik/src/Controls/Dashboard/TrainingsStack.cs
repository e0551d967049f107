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

        /// <summary>
        /// Each assignment adds another tap recognizer to the title, so setting it repeatedly
        /// stacks commands.
        /// </summary>
        public DelegateCommand ClickCommand
        {
            get => _clickCommand;
            set
            {
                _clickCommand = value;
                MoreElements.Command = _clickCommand;
                TitleLabel.GestureRecognizers.Add(new TapGestureRecognizer(){Command = _clickCommand});
            }
        }

        public TrainingsStack(string title) : base(title)
        {

            MoreElements = new GoToButton
            {
                TextColor = Colors.GrayTextColor(),
                Icon = SvgImageProvider.ShowMoreIconSource
            };
            
            // MoreElements is created here and must exist before ClickCommand is set.
            Children.Add(MoreElements);
        }
    }
}
