/*
 * Shows one news item. AddContent puts a NewsItemContainer inside the scroller. When a
 * NewsItemViewModel is bound, its title, links, video links, cover image and content are copied
 * into that container. OnBindingContextChanged uses _header without a null check, so AddContent
 * has to have run before a context is bound. Path reports the item title as a one-element
 * sequence. A width change of at least one unit refreshes the scroll position.
 */
using System;
using VelbeVik.Base.GenericView;

namespace VelbeVik.SubViews.News
{
    public class NewsItemView : BindableContextBase<NewsItemViewModel>
    {
        #region Members

        private NewsItemContainer _header;
        private string _path;
        /// <summary>
        /// Last width that triggered a scroll refresh; it starts at 0, so the first non-zero
        /// allocation always refreshes.
        /// </summary>
        private double _previousWidth;

        #endregion

        #region Properties

        public override System.Collections.Generic.IEnumerable<string> Path
        {
            get
            {
                // Holds the title captured on binding; before any binding this is a one-element
                // array containing null.
                return new string[] {_path};
            }
        }

        #endregion

        #region Protected

        protected override void AddContent()
        {
            this.AutomationId = "NewsItemView";

            this._header = new NewsItemContainer
            {
                ScalingMode = ScalingMode.StickToDisplaySize
            };

            ScrollerBase.Content = this._header;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Sub-unit changes such as 375.0 to 375.4 are ignored, so repeated layout passes at
            // the same width do not refresh again, while a rotation from 375 to 812 does.
            if (Math.Abs((this._previousWidth - width)) < 1)
            {
                return;
            }

            this._previousWidth = width;
            this.RefreshScrollAfterRotation();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            NewsItemViewModel context = this.BindingContext as NewsItemViewModel;
            if (context == null)
            {
                return;
            }

            this._path = context.Title;
            this._header.Title = context.Title;
            this._header.VideoLinksSource = context.VideoLinks;
            this._header.Links = context.Links;

            // The cover image is skipped for notifications shown in China, per the view model's
            // HideCoverImage rule.
            if (!context.HideCoverImage)
            {
                this._header.SetImageFileName(context.ImageUrl);                
            }

            this._header.SetContent(context);
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            if (this._header != null)
            {
                // The safe area is handed to the header before the base layout runs, so the header
                // measures with the current insets.
                this._header.SafeArea = this.SafeArea;
            }

            base.LayoutChildren(x, y, width, height);
        }

        #endregion
    }
}
