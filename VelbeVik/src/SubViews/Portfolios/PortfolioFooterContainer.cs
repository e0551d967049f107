/*
 * Full-screen layout with an optional footer and a floating bottom button. The first child that is
 * neither the footer nor the button is the stretched child, and the button is kept in Children
 * just before the footer. LayoutChildren places the button at the bottom center and then lets the
 * base layout arrange the rest.
 */
using System.Collections.Generic;
using System.Linq;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.SubViews.Base;
using VelbeVik.Utilities;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Portfolios
{
    public class PortfolioFooterContainer : FullLayoutWithFooter
    {
        private TileButtonBase2 _bottomButton;
        private bool _hideBottomButton;

        public PortfolioFooterContainer()
        {
            BackgroundColor = Colors.BackgroundColor();
        }

        /// <summary>
        /// The stretched child is the first child that is neither the footer nor the bottom button.
        /// </summary>
        protected override View StretchedChild => Children.FirstOrDefault(x => (Footer == null || x != Footer) && (BottomButton == null || x != BottomButton));

        /// <summary>
        /// These are the children after the first, skipping the bottom button, which LayoutChildren
        /// positions itself.
        /// </summary>
        protected override IEnumerable<View> LayoutableChildren => Children.Where(x => x != BottomButton).Skip(1);

        /// <summary>
        /// Example: a 100-high footer request with a 60-high button gives 40, and with no button it
        /// gives the full 100.
        /// </summary>
        protected override double DeltaHeight => FooterRequestHeight - (BottomButton?.Height ?? 0);

        protected override double BottomSectionCurrentHeight
        {
            get
            {
                // An enabled footer takes precedence over the button, and a hidden or absent
                // button leaves zero.
                if (Footer != null && FooterEnabled)
                {
                    return FooterRequestHeight;
                }

                if (BottomButton != null && BottomButton.IsVisible)
                {
                    return BottomButton.Height;
                }

                return 0;
            }
        }

        public bool HideBottomButton
        {
            get { return _hideBottomButton; }
            set
            {
                _hideBottomButton = value;

                if (_bottomButton != null)
                {
                    _bottomButton.IsVisible = !_hideBottomButton;
                }
            }
        }

        public TileButtonBase2 BottomButton
        {
            get { return _bottomButton; }
            set
            {
                if (_bottomButton != null)
                {
                    Children.Remove(_bottomButton);
                }

                // Before the base has a stretched child, the setter only removes the old button
                // and keeps the field unchanged.
                if (base.StretchedChild == null)
                {
                    return;
                }

                _bottomButton = value;

                if (_bottomButton == null)
                {
                    return;
                }

                // Inserting at the footer's index puts the button just before the footer in
                // Children.
                if (Footer != null)
                {
                    var index = Children.IndexOf(Footer);
                    Children.Insert(index, _bottomButton);
                }
                else
                {
                    Children.Add(_bottomButton);
                }
            }
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            if (BottomButton == null)
            {
                base.LayoutChildren(x, y, width, height);
                return;
            }

            var buttonSize = BottomButton.Measure(width, double.PositiveInfinity).Request;
            // The button is centered horizontally and sits on its bottom margin. Example: width
            // 400, height 800, and a 200x60 button with bottom margin 10 land at (100, 730).
            BottomButton.Layout(new Rectangle((width - buttonSize.Width) / 2, height - buttonSize.Height - BottomButton.Margin.Bottom, buttonSize.Width, buttonSize.Height));

            base.LayoutChildren(x, y, width, height);
        }
    }
}
