/*
 * A dashboard training tile with two modes. When any trainings exist and the user is logged in, it
 * shows a TrainingsStack that carries its own title. Otherwise it shows its own title above an
 * info view linked to the profile command. OnBindingContextChanged swaps the children between
 * these modes. Layout reads the current children and records where the border starts, and Draw
 * paints that border only in the info mode.
 */
using System;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Services.Language;
using VelbeVik.SubViews.Trainings;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using SkiaSharp.Views.Forms;
using System.Linq;
using Xamarin.Forms;

namespace VelbeVik.Controls.Dashboard
{
    public class TrainingView : TileButtonBase2
    {
        private readonly MoreElementsInfoView _moreElementsInfoView;
        private readonly TrainingsStack _trainingStack;
        /// <summary>
        /// Chooses whether Draw paints the border. It is set only when a TrainingViewContext is
        /// bound.
        /// </summary>
        private bool _anyTrainings;
        /// <summary>
        /// Written during layout and read in Draw, so the border uses the most recent layout.
        /// </summary>
        private double _borderTop;

        public TrainingView()
        {
            // The stack shows at most 6 trainings.
            _trainingStack = new TrainingsStack("Dashboard_Trainings_Title".Localize())
            {
                DisplayElements = 6,
            };

            _moreElementsInfoView = new MoreElementsInfoView();

            TitleLabel.Text = "Dashboard_Trainings_Title".Localize();
            TitleLabel.FontStyle = FontStyleProvider.FSHeader;

        }

        protected override bool IsDrawable => true;

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (BindingContext is TrainingViewContext viewContext)
            {
                // Both conditions are required. A logged-out user with trainings still gets the
                // info mode.
                if (viewContext.Trainings.Any() && viewContext.AuthenticationManager.IsUserLoggedIn)
                {
                    _anyTrainings = true;
                    _trainingStack.BindingContext = viewContext.Trainings;
                    // The membership checks keep repeated bindings from adding a child twice or
                    // removing a missing one.
                    if (Children.Any(c => c == _moreElementsInfoView))
                        Children.Remove(_moreElementsInfoView);
                    if (Children.All(c => c != _trainingStack))
                        Children.Add(_trainingStack);

                    // The stack shows the same localized title itself, so the tile's own label
                    // would duplicate it.
                    if (Children.Any(c => c == TitleLabel))
                        Children.Remove(TitleLabel);
                    _trainingStack.ClickCommand = viewContext.ShowTrainingsCommand;
                }
                else
                {
                    _anyTrainings = false;
                    if (!Children.Any(c => c is MoreElementsInfoView))
                        Children.Add(_moreElementsInfoView);
                    _moreElementsInfoView.Label = "Dashboard_MoreTrainingsInfo".Localize();
                    // The info view receives the login state, so it can differ between logged-out
                    // users and logged-in users with no trainings.
                    _moreElementsInfoView.UserLogged = viewContext.AuthenticationManager.IsUserLoggedIn;
                    _moreElementsInfoView.SetCommand(viewContext.GoToMyProfileCommand);

                    if (Children.Any(c => c == _trainingStack))
                        Children.Remove(_trainingStack);
                    if (Children.All(c => c != TitleLabel))
                        Children.Add(TitleLabel);
                }
            }
        }


        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            double top = 0;
            // The mode is read from the current children, not from _anyTrainings.
            if (Children.Any(c => c == _moreElementsInfoView))
            {
                var titleSize = TitleLabel.MeasureText(width, Double.PositiveInfinity);
                TitleLabel.Layout(GetBounds(0, AppConstants.StandardSpace , titleSize.Width, titleSize.Height));
                top += titleSize.Height + AppConstants.StandardSpace;
                _borderTop = top;
                // The info view is a plain Xamarin.Forms view, so it uses Measure instead of
                // GoodMeasure.
                var viewSize = _moreElementsInfoView.Measure(width, Double.PositiveInfinity).Request;
                _moreElementsInfoView.Layout(GetBounds(0, top, viewSize.Width, viewSize.Height));
                top += viewSize.Height;
            }
            else
            {
                var viewSize = _trainingStack.GoodMeasure(width, height, MeasureConstraint.Width);
                _trainingStack.Layout(GetBounds(0, top, viewSize.Width, viewSize.Height));
                top += viewSize.Height;
            }
            
            // The height is the sum of the laid-out parts. In the info mode that includes the
            // StandardSpace above the title.
            return new Size(width, top);
        }

        public override void Draw(object sender, SKPaintSurfaceEventArgs e)
        {
            // In the trainings mode nothing is painted here, so the stack draws itself.
            if (_anyTrainings)
                return;
            var canvas = e.Surface.Canvas;
            // The rectangle runs from the scaled border top to the full surface size. It is filled
            // with the border colour, and the inner rectangle from RectBorder(1) is then painted
            // in the background colour over it.
            var borderRect = new SkiaSharp.SKRect(0, ScaleDimension(_borderTop), e.Info.Width, e.Info.Height);
            var rect = borderRect.RectBorder(1);
            
            canvas.DrawRect(borderRect, Colors.BorderColor().ToSKColor().ToPaint());
            canvas.DrawRect(rect, Colors.BackgroundColor().ToSKColor().ToPaint());
        }

    }
}
