/*
 * Shows the dashboard news as a grid of NewsTileButtons in one or two columns. Each time the
 * binding context becomes a list of NewsContentPO, the old tiles are removed and one tile is built
 * per item. Each tile subscribes to its item's read event so the "new" marker clears. Layout pairs
 * tiles into rows, and each row takes the height of its taller tile.
 */
using VelbeVik.Controls.ControlsBase;
using System;
using System.Collections.Generic;
using System.Linq;
using VelbeVik.Controls.NewsAndEvents;
using VelbeVik.Services.Language;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;

namespace VelbeVik.Controls.Dashboard
{
    public class NewsGridItemView : EmptyTileButton
    {
        /// <summary>
        /// Keyed by NewsId, so a second item with the same id is dropped. The same dictionary
        /// drives Cleanup and layout.
        /// </summary>
        private readonly Dictionary<string, NewsTileButton> _buttons;
        private bool _isSingleGridItem;

        public NewsGridItemView()
        {
            _buttons = new Dictionary<string, NewsTileButton>();
        }

        public bool Center { get; set; }

        /// <summary>
        /// Gap between tiles and rows, and also the source of the outer margins when Center is set.
        /// </summary>
        private static double TileMargin => 4 * AppConstants.StandardSpace;

        protected override void OnBindingContextChanged()
        {
            // Any other binding context is ignored and the current tiles stay.
            var items = BindingContext as List<NewsContentPO>;
            if (items != null)
            {
                Cleanup();

                // Must be set before the tiles are built, because AddNewsButton copies it into
                // FillBackground.
                _isSingleGridItem = items.Count == 1;

                // Numbering starts at 1, giving automation ids news_1, news_2 and so on. Null
                // items still use up a number.
                var count = 1;
                foreach (var newsContentPoItem in items)
                {
                    AddNewsButton(newsContentPoItem, count++);
                }

                MakeDirty();
                ForceLayout();
            }
        }

        private void Cleanup()
        {
            foreach (var button in _buttons.Values)
            {
                Children.Remove(button);
            }
            _buttons.Clear();
        }

        private void AddNewsButton(NewsContentPO newsContentPoItem, int count)
        {
            if (newsContentPoItem == null)
            {
                return;
            }

            var tile = new NewsTileButton
            {
                Text = newsContentPoItem.Item.Title.RemoveSoftHyphens(),
                PublishDate = newsContentPoItem.PublishDate,
                IsVideo = newsContentPoItem.Item.IsVideo,
                IsInternal = newsContentPoItem.Item.IsInternal,
                IsNew = newsContentPoItem.Item.IsNew,
                BackgroundColor = Color.Transparent,
                ImagePath = newsContentPoItem.Item.ImageLocalPath,
                CommandParameter = newsContentPoItem.Item,
                Command = newsContentPoItem.Command,
                FillBackground = _isSingleGridItem,
                AutomationId = $"news_{count}"
            };
            // The handler refreshes only this tile. It copies the cleared IsNew flag and
            // invalidates so the tile redraws.
            newsContentPoItem.NewsHasBeenRead += (sender, args) =>
            {
                tile.IsNew = newsContentPoItem.Item.IsNew;
                tile.Invalidate();
            };

            try
            {
                // A missing NewsId gets a random GUID, so such items are never treated as
                // duplicates. A repeated id throws before Children.Add, so that tile is never
                // shown, although its read handler is already attached.
                _buttons.Add(newsContentPoItem.Item.NewsId ?? Guid.NewGuid().ToString(), tile);
                Children.Add(tile);
            }
            catch (ArgumentException)
            {
                //Already contains key...skip
            }
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout,
            MeasureConstraint measureConstraint)
        {
            double left = Center ? 0.5 * TileMargin : 0,
                top = Center ? TileMargin : 0;

            // Columns depend on the deduplicated tile count, so two items with the same id still
            // lay out as a single column.
            var columns = _buttons.Count == 1 ? 1 : 2;

            width -= 2 * left;
            // For a 400-wide area and a TileMargin of 16, two columns give round(200) - round(8) =
            // 192 each, and 192 + 16 + 192 = 400.
            var tileWidth = Math.Round(width / columns);
            if (columns > 1) tileWidth -= Math.Round(TileMargin / columns);

            // Pairs the tiles in enumeration order: indices 0 and 1 form row 0, 2 and 3 form row
            // 1, and an odd last tile gets a null partner.
            var tileRows= from item in _buttons.Values.Select((value, index) => new { index, value })
                let row = item.index / columns 
                group item by row
                into g
                select new Tuple<NewsTileButton, NewsTileButton>(g.ElementAt(0)?.value, g.Count() > 1 ? g.ElementAt(1)?.value : null);

            foreach (var (tile1, tile2) in tileRows)
            {
                var tile1Size = tile1.GoodMeasure(tileWidth, double.PositiveInfinity, MeasureConstraint.Width);
                // A missing second tile counts as zero size, so the row height comes from the
                // first tile alone.
                var tile2Size = tile2?.GoodMeasure(tileWidth, double.PositiveInfinity, MeasureConstraint.Width) ?? Size.Zero;

                var maxHeight = Math.Max(tile1Size.Height, tile2Size.Height);

                // When only measuring, the loop still sums row heights but places nothing.
                if (shouldLayout)
                {
                    tile1.Layout(GetBounds(left, top, tileWidth, maxHeight));
                    left += tileWidth + TileMargin;
                    tile2?.Layout(GetBounds(left, top, tileWidth, maxHeight));
                }
                // Resets to the starting left edge before the next row.
                left = Center ? 0.5 * TileMargin : 0;
                top += maxHeight + TileMargin;
            }


            // The returned height includes a trailing TileMargin after the last row.
            return new Size(width + TileMargin, top);
        }
    }
}
