/*
 * Draws a row of five star images that reflect a numeric rating. The rating arrives through the
 * Rating setter, either directly or from a ProductComment bound as the context. Each accepted
 * change reruns SetImageKind, which sets the stars to filled, half filled or empty. The stars are
 * built once in the constructor with the given size, and OnGoodLayout places them left to right at
 * a fixed step.
 */
using VelbeVik.Controls.BasicControls;
using VelbeVik.Services.ProductComments;
using VelbeVik.Utilities.Layout;
using System;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Products.SubProduct
{
    public class SubProductDetailCommentStarsBox : TileButton2
    {
        /// <summary>
        /// The five stars from left to right. Whenever SetImageKind matches a range, it assigns all
        /// five together, so no star keeps a state from an earlier rating.
        /// </summary>
        private readonly StarImage _starImage1;
        private readonly StarImage _starImage2;
        private readonly StarImage _starImage3;
        private readonly StarImage _starImage4;
        private readonly StarImage _starImage5;

        /// <summary>
        /// Starts at 0, so a first rating within 0.2 of zero is not stored and leaves the stars in
        /// their initial state.
        /// </summary>
        private double _rating;

        public int StarSize { get; set; }

        public double Rating
        {
            get
            {
                return _rating;
            }

            set
            {
                // A change of 0.2 or less is ignored, so the stored value stays and the stars are
                // not reset. For example, going from 3.5 to 3.6 keeps 3.5, while going from 3.5 to
                // 4 stores 4 and refreshes the stars.
                if (Math.Abs(_rating - value) > 0.2)
                {
                    _rating = value;
                    SetImageKind();
                }
            }
        }

        /// <summary>
        /// StarSize is set first because each StarImage is constructed with it. A later change to
        /// StarSize moves the layout bounds, but the images were built with this first value.
        /// </summary>
        public SubProductDetailCommentStarsBox(int starSize)
        {
            StarSize = starSize;

            _starImage1 = new StarImage(StarSize);
            _starImage2 = new StarImage(StarSize);
            _starImage3 = new StarImage(StarSize);
            _starImage4 = new StarImage(StarSize);
            _starImage5 = new StarImage(StarSize);

            Children.Add(_starImage1);
            Children.Add(_starImage2);
            Children.Add(_starImage3);
            Children.Add(_starImage4);
            Children.Add(_starImage5);
        }

        /// <summary>
        /// Places every star whether or not shouldLayout is set, each as a StarSize square on the
        /// top edge. The step is the star size plus two standard spaces. With StarSize 20 and a
        /// space of 4, the step is 28, stars start at 0, 28, 56, 84 and 112, and the returned size
        /// is 140 by 20, which includes the gap after the last star.
        /// </summary>
        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            float stepSpace = StarSize + AppConstants.StandardSpace * 2;

            _starImage1.Layout(GetBounds(0, 0, StarSize, StarSize));
            _starImage2.Layout(GetBounds(1 * stepSpace, 0, StarSize, StarSize));
            _starImage3.Layout(GetBounds(2 * stepSpace, 0, StarSize, StarSize));
            _starImage4.Layout(GetBounds(3 * stepSpace, 0, StarSize, StarSize));
            _starImage5.Layout(GetBounds(4 * stepSpace, 0, StarSize, StarSize));

            return new Size(5 * stepSpace, StarSize);
        }

        /// <summary>
        /// Only a ProductComment context updates the rating. Any other context, including null,
        /// leaves the stars as they are.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            if (BindingContext is ProductComment context)
            {
                Rating = context.Rating;
            }
        }

        /// <summary>
        /// A value exactly equal to a whole number n from 1 to 5 fills the first n stars. A value
        /// strictly between n-1 and n fills n-1 stars and half-fills star n, so 3.4 gives three
        /// filled, one half and one empty. Values of 0 or below, or above 5, match no branch and
        /// change no star.
        /// </summary>
        protected void SetImageKind()
        {
            if (Rating > 0 && Rating < 1)
            {
                _starImage1.StarImageKind = StarImageKind.HalfFilled;
                _starImage2.StarImageKind = StarImageKind.Empty;
                _starImage3.StarImageKind = StarImageKind.Empty;
                _starImage4.StarImageKind = StarImageKind.Empty;
                _starImage5.StarImageKind = StarImageKind.Empty;
                return;
            }

            if (Rating == 1)
            {
                _starImage1.StarImageKind = StarImageKind.Filled;
                _starImage2.StarImageKind = StarImageKind.Empty;
                _starImage3.StarImageKind = StarImageKind.Empty;
                _starImage4.StarImageKind = StarImageKind.Empty;
                _starImage5.StarImageKind = StarImageKind.Empty;
                return;
            }
            if (Rating > 1 && Rating < 2)
            {
                _starImage1.StarImageKind = StarImageKind.Filled;
                _starImage2.StarImageKind = StarImageKind.HalfFilled;
                _starImage3.StarImageKind = StarImageKind.Empty;
                _starImage4.StarImageKind = StarImageKind.Empty;
                _starImage5.StarImageKind = StarImageKind.Empty;
                return;
            }
            if (Rating == 2)
            {
                _starImage1.StarImageKind = StarImageKind.Filled;
                _starImage2.StarImageKind = StarImageKind.Filled;
                _starImage3.StarImageKind = StarImageKind.Empty;
                _starImage4.StarImageKind = StarImageKind.Empty;
                _starImage5.StarImageKind = StarImageKind.Empty;
                return;
            }
            if (Rating > 2 && Rating < 3)
            {
                _starImage1.StarImageKind = StarImageKind.Filled;
                _starImage2.StarImageKind = StarImageKind.Filled;
                _starImage3.StarImageKind = StarImageKind.HalfFilled;
                _starImage4.StarImageKind = StarImageKind.Empty;
                _starImage5.StarImageKind = StarImageKind.Empty;
                return;
            }
            if (Rating == 3)
            {
                _starImage1.StarImageKind = StarImageKind.Filled;
                _starImage2.StarImageKind = StarImageKind.Filled;
                _starImage3.StarImageKind = StarImageKind.Filled;
                _starImage4.StarImageKind = StarImageKind.Empty;
                _starImage5.StarImageKind = StarImageKind.Empty;
                return;
            }
            if (Rating > 3 && Rating < 4)
            {
                _starImage1.StarImageKind = StarImageKind.Filled;
                _starImage2.StarImageKind = StarImageKind.Filled;
                _starImage3.StarImageKind = StarImageKind.Filled;
                _starImage4.StarImageKind = StarImageKind.HalfFilled;
                _starImage5.StarImageKind = StarImageKind.Empty;
                return;
            }
            if (Rating == 4)
            {
                _starImage1.StarImageKind = StarImageKind.Filled;
                _starImage2.StarImageKind = StarImageKind.Filled;
                _starImage3.StarImageKind = StarImageKind.Filled;
                _starImage4.StarImageKind = StarImageKind.Filled;
                _starImage5.StarImageKind = StarImageKind.Empty;
                return;
            }
            if (Rating > 4 && Rating < 5)
            {
                _starImage1.StarImageKind = StarImageKind.Filled;
                _starImage2.StarImageKind = StarImageKind.Filled;
                _starImage3.StarImageKind = StarImageKind.Filled;
                _starImage4.StarImageKind = StarImageKind.Filled;
                _starImage5.StarImageKind = StarImageKind.HalfFilled;
                return;
            }
            if (Rating == 5)
            {
                _starImage1.StarImageKind = StarImageKind.Filled;
                _starImage2.StarImageKind = StarImageKind.Filled;
                _starImage3.StarImageKind = StarImageKind.Filled;
                _starImage4.StarImageKind = StarImageKind.Filled;
                _starImage5.StarImageKind = StarImageKind.Filled;
                return;
            }
        }
    }
}
