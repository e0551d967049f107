/*
 * Builds a full-size scroll view that holds a dynamic layout. Each binding then adds one inner
 * view to that layout, chosen by the view model's automatic-update setting. Layout passes inset
 * the content by the safe area.
 */
using VelbeVik.Base.GenericView;
using VelbeVik.Controls;
using VelbeVik.Controls.UpdateContent;
using VelbeVik.Services.ClientSettings;
using VelbeVik.Services.Language;
using VelbeVik.Services.Utilities;
using VelbeVik.SubViews.Base;
using System.Collections.Generic;
using Xamarin.Forms;

namespace VelbeVik.SubViews.NewContent
{
    public class ContentAvailableView : BindableContextBaseCustom<ContentAvailableViewModel>
    {
        /// <summary>
        /// The breadcrumb path is a single entry, the localized title.
        /// </summary>
        public override IEnumerable<string> Path => new[] { $"Content_Available_Title".Localize() };
        private BasicDynamicLayout _content;

        protected override void Prefill()
        {
            AutomationId = "ContentAvailableView";

            var scrollview = new PositionScrollView
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                BackgroundColor = Colors.BackgroundColor()
            };

            // The chained assignment keeps the layout in _content and also makes it the scroll
            // view's content, so that OnBindingChanged can add children to it later.
            scrollview.Content =
                _content = new BasicDynamicLayout
                {
                    BackgroundColor = Colors.BackgroundColor()
                };

            Content = scrollview;
        }

        /// <summary>
        /// OnBindingChanged dereferences _content, so it depends on Prefill having built the tree
        /// first.
        /// </summary>
        protected override void OnBindingChanged(ContentAvailableViewModel context)
        {
            base.OnBindingChanged(context);

            // The inner view is picked once per binding from the automatic update setting.
            if (context.IsAutomaticUpdateEnabled)
            {
                var availableView = new ContentAvailableAutomaticUpdateInnerView();
                _content.Children.Add(availableView);
            }
            else
            {
                // Only the manual-update view is centered horizontally; the automatic one keeps
                // its default layout options.
                var availableView = new ContentAvailableInnerView
                {
                    HorizontalOptions = LayoutOptions.Center
                };
                
                _content.Children.Add(availableView);
            }
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // Children are inset by the safe area at the left, sides and bottom; the top edge is
            // left unchanged.
            base.LayoutChildren(x + SafeArea.Left, y, width - SafeArea.HorizontalMargins, height - SafeArea.Bottom);
        }
    }
}
