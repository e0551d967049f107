/*
 * Builds a static "about" block from three localized labels and lays them out vertically with its
 * own measuring pass. The constructor fills and styles the labels. OnGoodLayout then stacks them
 * inside a margin and returns the height they need.
 */
using System;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Services.Language;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using Xamarin.Forms;
using SetResource = VelbeVik.LocalLowResources.AppResources;

namespace VelbeVik.SubViews.Contact
{
    public class ContactAboutControlContent : BaseStackItem
    {

        private readonly ExtendedLabel _content1;
        private readonly ExtendedLabel _header2;
        private readonly ExtendedLabel _content2;

        public ContactAboutControlContent()
        {
            ClearAllViews();

            _content1 = new ExtendedLabel();
            _header2 = new ExtendedLabel();
            _content2 = new ExtendedLabel();

            // Resource keys are passed by name through nameof and localized per business stream.
            // Two newlines put a blank line between the about text and the further-questions text.
            _content1.Text = nameof(SetResource.Settings_About_Text).LocalizePerBusinessStream() + Environment.NewLine + Environment.NewLine + nameof(SetResource.Settings_About_FurtherQuestions_Text).LocalizePerBusinessStream();
            _content1.FontStyle = FontStyleProvider.FSStandard;

            _header2.Text = nameof(SetResource.Settings_About_CEO_Title).LocalizePerBusinessStream() + " " + nameof(SetResource.Settings_About_CEO_Text).LocalizePerBusinessStream();
            _header2.FontStyle = FontStyleProvider.FSStandardBold;

            // The address sits on its own line. The phone title and number follow it, joined by a
            // single space.
            _content2.Text = nameof(SetResource.Settings_About_Address_Text).LocalizePerBusinessStream() + "\n" + nameof(SetResource.Settings_About_Phone_Title).LocalizePerBusinessStream() + " " + nameof(SetResource.Settings_About_Phone_Text).LocalizePerBusinessStream();
            _content2.FontStyle = FontStyleProvider.FSStandard;

            // The order in Children does not set the on-screen order, because OnGoodLayout
            // positions each label itself and draws _content1 above _header2.
            Children.Add(_header2);
            Children.Add(_content1);
            Children.Add(_content2);
        }

        protected override Size OnGoodLayout(double width, double height, bool shouldLayout, MeasureConstraint measureConstraint)
        {
            // If StandardSpace were 8, space would be 16 and margin 32. A 400-wide area would then
            // leave 336 for the labels.
            var space = 2 * AppConstants.StandardSpace;
            double margin = 4 * AppConstants.StandardSpace;
            var x = margin;
            var y = margin;

            // The labels are measured against the width left after removing the margin on both
            // sides.
            width = width - 2 * x;

            var measuredContent1 = _content1.Measure(width, height).Request;
            _content1.Layout(GetBounds(x, y, measuredContent1.Width, measuredContent1.Height));
            y += measuredContent1.Height + space;

            var measuredHeader2 = _header2.Measure(width, height).Request;
            _header2.Layout(GetBounds(x, y, measuredHeader2.Width, measuredHeader2.Height));
            // No gap is added here, so _content2 sits directly under _header2.
            y += measuredHeader2.Height;

            var measuredContent2 = _content2.Measure(width, height).Request;
            _content2.Layout(GetBounds(x, y, measuredContent2.Width, measuredContent2.Height));
            y += measuredContent2.Height + margin;

            // The returned width is the reduced width, not the width passed in. The height covers
            // the top margin, all labels, the gaps and the bottom margin.
            return new Size(width, y);
        }

    }
}
