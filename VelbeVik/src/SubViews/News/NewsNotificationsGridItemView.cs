/*
 * Lays out news items as a grid of tile buttons, one column for a single item and two otherwise.
 * Binding a List<NewsContentPO> removes the previous tiles, creates a tile per non-null item keyed
 * by NewsId, and forces a new layout. Each tile listens to its item's NewsHasBeenRead to refresh
 * its "new" badge. OnGoodLayout places the tiles row by row and returns the height they use.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using VelbeVik.Utilities.Layout;
using VelbeVik.Controls.Dashboard;
using VelbeVik.Controls.ControlsBase;
using System;
using VelbeVik.Services.Language;

namespace VelbeVik.SubViews.News
{
    public class NewsNotificationsGridItemView : EmptyTileButton
    {
        #region Fields

        private readonly Dictionary<string, NewsNotificationsTileButton> _buttons;
        /// <summary>
        /// Fixed height of every tile row.
        /// </summary>
        private const int TitleHeight = 120;

        #endregion

        public NewsNotificationsGridItemView()
        {
            this._buttons = new Dictionary<string, NewsNotificationsTileButton>();
        }

        #region Properties

        private static double TileMargin
        {
            get
            {
                // Gap between tiles, four standard spaces.
                return 4f * AppConstants.StandardSpace;
            }
        }

        public bool Center { get; set; }

        #endregion

        protected override void OnBindingContextChanged()
        {
            // Contexts of another type are ignored and leave the current tiles in place.
            if (!(this.BindingContext is List<NewsContentPO> collection))
            {
                return;
            }

            this.Cleanup();
            foreach (var singleBind in collection)
            {
                this.AddNewsButton(singleBind);
            }

            this.MakeDirty();
            this.ForceLayout();
         }

        private void Cleanup()
        {
            // Tiles are removed from Children by reference before the dictionary is cleared, so
            // only tiles this view added are taken out.
            foreach (var button in this._buttons.Values)
            {
                this.Children.Remove(button);
            }

            this._buttons.Clear();
        }

        private void AddNewsButton(NewsContentPO newsContentPoItem)
        {

            if (newsContentPoItem == null)
            {
                return;
            }

            var tile = new NewsNotificationsTileButton
            {
                Text = newsContentPoItem.Item.Title.RemoveSoftHyphens(),
                PublishDate = newsContentPoItem.PublishDate,
                IsVideo = newsContentPoItem.Item.IsVideo,
                IsInternal = newsContentPoItem.Item.IsInternal,
                IsNew = newsContentPoItem.Item.IsNew,
                BackgroundColor = Color.Transparent,
                CommandParameter = newsContentPoItem.Item,
                Command = newsContentPoItem.Command
            };


            // Re-reads IsNew from the item and redraws the tile once the item reports it has been
            // read.
            EventHandler handler = (sender, args) =>
            {
                tile.IsNew = newsContentPoItem.Item.IsNew;
                tile.Invalidate();
            };

            newsContentPoItem.NewsHasBeenRead += handler;


            try
            {
                // An item without a NewsId gets a fresh GUID key and is always added; a repeated
                // NewsId makes Add throw before Children.Add, so that tile is never shown.
                this._buttons.Add(newsContentPoItem.Item.NewsId ?? Guid.NewGuid().ToString(), tile);
                this.Children.Add(tile);
            }
            catch (ArgumentException)
            {
                // if the same id exists, do not add it to the view context
            }
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            var x = this.Center ? 0.5 * TileMargin : 0.0;
            var y = this.Center ? TileMargin : 0.0;
            var numColumns = this._buttons.Count == 1 ? 1 : 2;
            width -= (2.0 * x);
            // For example, with a TileMargin of 16 and width 400 (not centred), two columns give a
            // tileWidth of 200 - 8 = 192. The second tile starts at 208, then x reaches 416, which
            // is at least 400, so the next tile wraps to a new row at y 128.
            var tileWidth = Math.Round(width / numColumns);
            if (numColumns > 1)
            {
                // margins != cell creation, as we'll have less margins than tiles
                tileWidth -= Math.Round(TileMargin / numColumns);
            }

            foreach (var tile in this._buttons.Values)
            {
                if (shouldLayout)
                {
                    tile.Layout(this.GetBounds(x, y, tileWidth, TitleHeight));
                }

                x += tileWidth + TileMargin;
                // A single tile spans the full width, so x passes width after it and y ends at
                // 120, with no row gap because the count is 1.
                if (x >= width)
                {
                    x = this.Center ? 0.5 * TileMargin : 0;
                    y += TitleHeight + (this._buttons.Count > 1 ? (TileMargin / 2.0) : 0.0);
                }
            }

            // With an odd count above one the last row never wrapped, so its height is added here.
            // For example, three tiles end at 128 + 128 = 256; zero tiles return a height of 0.
            if (this._buttons.Count > 1 && this._buttons.Count % 2 != 0)
            {
                y += TitleHeight + TileMargin / 2;
            }

            return new Size(width + TileMargin, y);
        }
    }
}
