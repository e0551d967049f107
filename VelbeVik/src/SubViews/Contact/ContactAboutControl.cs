/*
 * Shows a bold localized "about" header above a ContactAboutControlContent block, and on layout
 * stacks the two vertically, reporting a whole-number height.
 */
using VelbeVik.Controls.BasicControls;
using VelbeVik.Services.Language;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using DRAVEVIO.DRASALIN.Common.Helper;
using System;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Contact
{
    public class ContactAboutControl : TileButton2
    {
        private readonly ExtendedLabel _header;
        private readonly ContactAboutControlContent _contactAboutControlContent;

        public ContactAboutControl()
        {
            _header = new ExtendedLabel
            {
                Text = "Settings_About_Title".LocalizePerBusinessStream()
            };
            Children.Add(_header);

            _header.FontAttributes = FontAttributes.Bold;
            _header.FontStyle = FontStyleProvider.FSHeader;

            _contactAboutControlContent = new ContactAboutControlContent();
            Children.Add(_contactAboutControlContent);

        }

        /// <summary>
        /// The base layout runs first, then the header and content are positioned here. For
        /// example, a header height of 20.6 and a StandardSpace of 8 put the header at y=32 and the
        /// content at 32+20+8 = 60. A content height of 100.4 then gives y = 160.4, and the method
        /// returns 161.
        /// </summary>
        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            base.OnGoodLayout(width, height, shouldLayout, measureConstraint);

            var y = 0.0;

            // When the localized title is empty, both the header and its top padding are skipped,
            // so the content starts at y=0.
            if (!String.IsNullOrEmpty(_header.Text))
            {
                var headerSize = _header.MeasureText(width, height);

                y += 4 * AppConstants.StandardSpace; //Padding
                _header.Layout(GetBounds(0, y, width, headerSize.Height));
                // Both terms are cast to int, so their fractions are dropped before adding.
                y += (int)headerSize.Height + (int)AppConstants.StandardSpace;
            }

            var aboutControlContentSize = _contactAboutControlContent.GoodMeasure(width, height, measureConstraint);
            _contactAboutControlContent.Layout(GetBounds(0, y, aboutControlContentSize.Width,
                                                             aboutControlContentSize.Height));
            y += aboutControlContentSize.Height;

            // Truncating and then adding 1 always adds a pixel, even to a whole value: 160 becomes
            // 161.
            return new Size(width, Math.Truncate(y) + 1);
        }
    }
}
