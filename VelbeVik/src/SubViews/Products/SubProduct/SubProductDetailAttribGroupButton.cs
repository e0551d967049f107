/*
 * A tile that shows a group title over a stack of attribute rows, one SubProductDetailAttribButton
 * per attribute item. Each binding context change sets the title, removes the rows created earlier
 * and builds new ones from the group's AttribItems. The group Code decides whether the rows act as
 * document links. _attribButtons records which children are rows, so OnGoodLayout can stack them
 * under the title and the next rebinding can remove them again.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using VelbeVik.Controls.BasicControls;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Products.SubProduct
{
    public class SubProductDetailAttribGroupButton : TileButton2
    {
        private readonly ExtendedLabel _groupTitle;

        private readonly IList<SubProductDetailAttribButton> _attribButtons;

        public SubProductDetailAttribGroupButton()
        {
            _groupTitle = new ExtendedLabel
            {
                FontStyle = Utilities.FontStyleProvider.FSSubTitle,
            };

            Children.Add(_groupTitle);

            _attribButtons = new List<SubProductDetailAttribButton>();

        }

        protected override void OnBindingContextChanged()
        {
            // Contexts of other types keep the previous title and rows.
            if (!(BindingContext is SubProductDetailGroupViewItem item))
            {
                return;
            }

            _groupTitle.Text = item.GroupName;

          
            // Rows from an earlier context are removed before the new ones are appended.
            foreach (var oldButton in _attribButtons)
            {
                Children.Remove(oldButton);
            }
            _attribButtons.Clear();

            foreach (var viewItem in item.AttribItems)
            {
                AddAttrib(viewItem, item.Code);
            }
        }

        /// <summary>
        /// Add a new Attribute kvp.
        /// </summary>
        /// <param name="attribViewItem"></param>
        /// <param name="code"></param>
        private void AddAttrib(SubProductDetailAttribViewItem attribViewItem, string code)
        {
            var detailAttrib = new SubProductDetailAttribButton
            {
                Label = StripXmlTags(attribViewItem.Description),
                Value = attribViewItem.Value,
                IsLinkToDocument = string.Equals(code,"CerDec") || string.Equals(code, "PopularDownloads") ? true : false,
            };
            
            _attribButtons.Add(detailAttrib);

            Children.Add(detailAttrib);
        }

        /// <summary>
        /// Strip XML tags from Labels.
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        private string StripXmlTags(string content)
        {
            // The lazy pattern removes each tag on its own, so "Size <b>mm</b>" becomes "Size mm";
            // a null description makes Regex.Replace throw ArgumentNullException.
            return Regex.Replace(content, "<.*?>", string.Empty);
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, Utilities.Layout.MeasureConstraint measureConstraint)
        {
            double space = AppConstants.StandardSpace;

            double top = space;
            var left = space;
            
            Size size = _groupTitle.MeasureText(width - space, double.PositiveInfinity);
            _groupTitle.Layout(GetBounds(left + space, top, size.Width, size.Height));
            top = top + size.Height;
            top += space;

            foreach (var attribButton in _attribButtons)
            {
                // Each row is measured at width minus a space on both sides and placed at x =
                // space.
                Size size2 = attribButton.Measure(width - 2 * space, double.PositiveInfinity).Request;
                attribButton.Layout(GetBounds(space, top, size2.Width, size2.Height));
                top += size2.Height;
            }

            // For example, with space 8, a title 24 high and rows 40 and 56 high, top goes 8, 32,
            // 40, 80, 136 and ends at 144.
            top += space;

            return new Size(width, top);
        }
    }
}
