/*
 * Lists customer challenges as label pairs stacked vertically at full width: a title-styled
 * challenge text followed by a justified benefit text. On each new CustomerChallenge sequence, the
 * old labels are removed and new pairs are created inside a batch. Layout then measures every pair
 * in order and sums their heights.
 */
using System;
using System.Collections.Generic;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Services;
using VelbeVik.Services.ContentItem;
using VelbeVik.Services.Language;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Products
{
    public class ChallengeSolutionSection : ReusableTileButton
    {
        /// <summary>
        /// Challenge and benefit labels for each item, in binding order; layout walks this list,
        /// and the next rebind removes its labels from Children.
        /// </summary>
        private readonly IList<Tuple<ExtendedLabel, ExtendedLabel>> _challenges; 
        private bool _layoutPerformed;

        public ChallengeSolutionSection()
        {
            ClearAllViews();
            _challenges = new List<Tuple<ExtendedLabel, ExtendedLabel>>();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            var context = BindingContext as IEnumerable<CustomerChallenge>;
            if (context == null)
            {
                // Any other kind of context leaves the current labels in place.
                return;
            }

            BatchBegin();

            foreach (var item in _challenges)
            {
                Children.Remove(item.Item1);
                Children.Remove(item.Item2);
            }
            _challenges.Clear();
            foreach (var item in context)
            {
                var challengeLabel = CreateChallengeLabel(item.CCText);
                var benefitLabel = CreateBenefitLabel(item.Benefit);

                Children.Add(challengeLabel);
                Children.Add(benefitLabel);

                var labels = new Tuple<ExtendedLabel, ExtendedLabel>(challengeLabel, benefitLabel);
                _challenges.Add(labels);
            }

            BatchCommit();

            MakeDirty();
            // A forced layout is requested only after OnGoodLayout has run at least once, which
            // _layoutPerformed tracks.
            if (_layoutPerformed)
            {
                ForceLayout();
            }
        }

        private ExtendedLabel CreateBenefitLabel(string benefit)
        {
            return new ExtendedLabel
            {
                Text = benefit,
                FontStyle = FontStyleProvider.FSStandard,
                Justify = true
            };
        }

        private ExtendedLabel CreateChallengeLabel(string challenge)
        {
            return new ExtendedLabel
            {
                Text = challenge,
                FontStyle = FontStyleProvider.FSTileTitle,
            };
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout,
            MeasureConstraint measureConstraint)
        {
            _layoutPerformed = true;
            double y = 0;
            // Both labels are measured even on measure-only passes, so the returned height matches
            // the laid-out one. Each pair takes the challenge height, one StandardSpace, the
            // benefit height and two StandardSpace. For example, heights of 20 and 40 with a space
            // of 8 give 20 + 8 + 40 + 16 = 84 per pair, and an empty list gives 0.
            foreach (var item in _challenges)
            {
                var challengeSize = item.Item1.MeasureText(width, double.PositiveInfinity);
                var benefitSize = item.Item2.MeasureText(width, double.PositiveInfinity);

                if (shouldLayout)
                {
                    item.Item1.Layout(GetBounds(new Point(0, y), challengeSize));
                }
                y += challengeSize.Height + AppConstants.StandardSpace;

                if (shouldLayout)
                {
                    item.Item2.Layout(GetBounds(new Point(0, y), benefitSize));
                }
                y += benefitSize.Height + AppConstants.StandardSpace * 2;
            }

            return new Size(width, y);
        }
    }
}
