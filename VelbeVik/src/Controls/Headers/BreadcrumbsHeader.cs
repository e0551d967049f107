/*
 * Header that shows the navigator's breadcrumb path as tappable text chunks joined by separator
 * icons, wrapping onto more rows when needed. Each tap calls NavigateBackBreadcrumb with the index
 * of the breadcrumb the chunk belongs to. Children are rebuilt from the navigator whenever the
 * binding context changes, and OnGoodLayout flows them left to right.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Controls.Other;
using VelbeVik.Navigator;
using VelbeVik.Services.Utilities;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Image;

namespace VelbeVik.Controls.Headers
{
    public class BreadcrumbsHeader : EmptyTileButton
    {
        /// <summary>
        /// Resolved once in the constructor; supplies both the path shown and the back navigation.
        /// </summary>
        private readonly INavigator _navigator;
        private readonly DelegateCommand _showPageCommand;

        public BreadcrumbsHeader()
        {
            _navigator = DRAVEVIO.DRASALIN.Common.Utilities.Resolver.Resolver.Resolve<INavigator>();
            // The tap parameter is the breadcrumb level, a boxed int set in AddBreadcrumb, so the
            // cast holds for every recognizer built here.
            _showPageCommand = new DelegateCommand(x => { _navigator.NavigateBackBreadcrumb((int) x); });
        }

        /// <summary>
        /// Rebuilds children on every context change, clearing the previous trail first.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            // The trail comes from _navigator.Path, not from the binding context; the context
            // change only triggers the rebuild. A path A (chunks a1, a2), B (chunk b1) gives a1,
            // separator, a2, separator, b1.
            Children.Clear();
            var i = 0;
            var pathCount = _navigator.Path.Count();
            foreach (var breadcrumb in _navigator.Path)
            {
                AddBreadcrumb(breadcrumb, i);
                if (i < pathCount - 1)
                {
                    AddSeparator();
                }

                i++;
            }
        }

        /// <summary>
        /// All chunks of one breadcrumb share its level, so tapping any of them navigates to the
        /// same point; separators go only between chunks.
        /// </summary>
        private void AddBreadcrumb(BreadcrumbPath breadcrumb, int level)
        {
            var i = 0;
            var chunkCount = breadcrumb.Chunks.Count();
            foreach (var chunk in breadcrumb.Chunks)
            {
                Children.Add(
                    new ExtendedLabel
                    {
                        Ellipsis = EllipsisMode.SingleLineEllipsis,
                        FontSize = 13.0,
                        Text = chunk,
                        TextColor = Colors.ColorDisabledButtonText(),
                        HorizontalTextAlignment = TextAlignment.Start,
                        GestureRecognizers =
                        {
                            new TapGestureRecognizer
                            {
                                CommandParameter = level,
                                Command = _showPageCommand
                            }
                        }
                    }
                );

                if (i < chunkCount - 1)
                {
                    AddSeparator();
                }

                i++;
            }
        }

        private void AddSeparator()
        {
            // Requests 32 by 32, but OnGoodLayout places each separator in a 16 by 16 box.
            Children.Add(
                new IconButton
                {
                    Icon = SvgImageProvider.BreadcrumbSource,
                    BackgroundColor = Colors.ControlsBackgroundColor(),
                    WidthRequest = 32,
                    HeightRequest = 32
                }
            );
        }

        protected override Size OnGoodLayout(
            double width,
            double height,
            bool shouldLayout,
            Utilities.Layout.MeasureConstraint measureConstraint)
        {
            // An empty path gives zero height.
            if (_navigator.Path.Count() <= 0)
            {
                return new Size(width, 0);
            }

            var x = 0.0;
            var y = 0.0;
            var line = 0.0;
            foreach (var v in Children)
            {
                Size dims;
                // Labels are measured without real limits and then clipped to the available width,
                // so a long chunk ellipsizes on its own row.
                if (v is Label l)
                {
                    dims = l.Measure(10000, 1000).Request;
                    if (dims.Width > width)
                    {
                        dims.Width = width;
                    }
                }
                else
                {
                    // A separator takes a square as wide and tall as the previous child's height,
                    // used only to advance x and decide wrapping.
                    dims = new Size(line, line);
                }

                // Wrapping restarts at the left and moves down by this child's height; line then
                // holds the last child's height, which is added once to the returned height.
                if (x + dims.Width > width)
                {
                    x = 0;
                    y += dims.Height;
                }

                line = dims.Height;
                if (v is Label)
                {
                    v.Layout(GetBounds(x, y, dims.Width, dims.Height));
                }
                else
                {
                    v.Layout(GetBounds(x, y, 16, 16));
                }

                x += dims.Width;
                // Half a standard space separates neighbours.
                x += AppConstants.StandardSpace / 2;
            }

            return new Size(width, y + line);
        }
    }
}
