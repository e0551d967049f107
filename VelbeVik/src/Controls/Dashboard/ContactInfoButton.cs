/*
 * Shows a contact card on the dashboard: an outer tile hosts one inner content tile, which draws
 * an icon, a bold header, wrapped body text and one wireframe button per contact action. When the
 * outer tile's binding context becomes a ContactInformationItem, it copies the text, actions and
 * icon into the inner tile. The inner tile lays its action buttons out either in a column beside
 * the text or stacked below it, depending on how wide the text measures. The inner tile hides
 * itself and reports zero size while it has no action buttons, so SetContactActions must run
 * before the card takes any space.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Controls.Other;
using VelbeVik.Services.Contact;
using VelbeVik.SubViews.Settings;
using VelbeVik.Utilities;
using VelbeVik.Utilities.Layout;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;
using VelbeVik.Services.Utilities;

namespace VelbeVik.Controls.Dashboard
{
    /// <summary>
    /// Outer tile that forwards its icon, command and bound data to the single
    /// ContactInfoButtonContent child created in the constructor.
    /// </summary>
    public class ContactInfoButton : TileButton2
    {
        private readonly ContactInfoButtonContent _contactInfoButtonContent;

        public ContactInfoButton()
        {
            _contactInfoButtonContent = new ContactInfoButtonContent();
            Children.Add(_contactInfoButtonContent);
        }

        public ImageProxy Icon
        {
            get => _contactInfoButtonContent.Icon;
            set => _contactInfoButtonContent.Icon = value;
        }

        /// <summary>
        /// Hides the base Command so that one assignment reaches both this tile and the inner
        /// content; a tap on either then runs the same command.
        /// </summary>
        public new VelbeVik.Services.Utilities.DelegateCommand Command
        {
            get => base.Command;
            set
            {
                base.Command = value;
                _contactInfoButtonContent.Command = value;
            }
        }

        /// <summary>
        /// Any other binding context type leaves the previous contact text, actions and icon in
        /// place.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (!(BindingContext is ContactInformationItem item))
                return;
            SetContactInfo(item.ContactInfo);
            _contactInfoButtonContent.SetContactActions(item.ContactActions);
            Icon = item.Icon;
        }

        /// <summary>
        /// The first line becomes the header; the body is the remaining lines, then the email, then
        /// the phone. For example, Lines ["A","B","C"] with email "e" and phone "p" give header "A"
        /// and body "B\nC\ne\np". With no email, the phone follows the last line directly
        /// ("B\nC\np"), because each line already ends in "\n".
        /// </summary>
        private void SetContactInfo(ContactInfo contactInfo)
        {
            if (contactInfo == null)
                return;
            var body = string.Empty;
            if (contactInfo.Lines != null)
            {
                _contactInfoButtonContent.TextHeader = contactInfo.Lines.FirstOrDefault();
                for (var index = 1; index < contactInfo.Lines.Count(); ++index)
                {
                    body += contactInfo.Lines.ElementAt(index);
                    body += "\n";
                }
            }

            var hasEmail = false;
            if (!string.IsNullOrWhiteSpace(contactInfo.EmailAddress))
            {
                body += contactInfo.EmailAddress;
                hasEmail = true;
            }

            if (!string.IsNullOrWhiteSpace(contactInfo.PhoneNumber))
            {
                // The separator goes in only after an email, since each address line already ends
                // with its own newline.
                if (hasEmail)
                    body += "\n";
                body += contactInfo.PhoneNumber;
            }

            _contactInfoButtonContent.Text = body;
        }

        /// <summary>
        /// The outer height is the inner tile's measured height, truncated and then raised by one:
        /// 57.4 becomes 58 and 57.0 also becomes 58.
        /// </summary>
        protected override Size OnGoodLayout(
            double width,
            double height,
            bool shouldLayout,
            MeasureConstraint measureConstraint)
        {
            base.OnGoodLayout(width, height, shouldLayout, measureConstraint);
            var top = 0.0;
            var contactInfoMeasureSize =
                _contactInfoButtonContent.GoodMeasure(width, height, measureConstraint);
            if (shouldLayout)
                _contactInfoButtonContent.Layout(GetBounds(0.0, top, contactInfoMeasureSize.Width,
                    contactInfoMeasureSize.Height));
            top += contactInfoMeasureSize.Height;

            return new Size(width, Math.Truncate(top) + 1.0);
        }
    }

    /// <summary>
    /// Inner tile that draws the contact icon in Draw, not through the DrawIcon hook, and owns the
    /// action buttons rebuilt by SetContactActions.
    /// </summary>
    public class ContactInfoButtonContent : TileButton2
    {
        private readonly IList<TileButtonBase2> _contactActionButtons;
        private readonly ExtendedLabel _header;
        /// <summary>
        /// The fixed height of every action button, used both for measuring and for placing the
        /// buttons.
        /// </summary>
        private readonly double _buttonHeight = AppConstants.PushButtonHeight;
        private readonly ExtendedLabel _text;

        public ContactInfoButtonContent()
        {
            // The base tile's own views are cleared, so the only children are the header, the text
            // and the action buttons added later.
            ClearAllViews();
            Margin = new Thickness(1);
            _header = new ExtendedLabel
            {
                FontAttributes = FontAttributes.Bold,
                FontStyle = FontStyleProvider.FSStandard
            };
            _text = new ExtendedLabel
            {
                FontStyle = FontStyleProvider.FSStandard,
                LineBreakMode = LineBreakMode.WordWrap,
                Ellipsis = EllipsisMode.MultiLineClip
            };
            _contactActionButtons = new List<TileButtonBase2>();
            AddChildren();
        }

        private void AddChildren()
        {
            Children.Add(_header);
            Children.Add(_text);
        }

        /// <summary>
        /// Each text change marks the tile dirty and forces a new layout, because the text decides
        /// both the height and where the buttons go.
        /// </summary>
        public string Text
        {
            get => _text.Text;
            set
            {
                _text.Text = value;
                MakeDirty();
                ForceLayout();
            }
        }

        public string TextHeader
        {
            get => _header.Text;
            set
            {
                _header.Text = value;
                MakeDirty();
                ForceLayout();
            }
        }

        /// <summary>
        /// The icon is drawn and the text measured only while the header or the body has text;
        /// without either, the buttons are centred instead.
        /// </summary>
        private bool ShouldDrawIcon =>
            !string.IsNullOrEmpty(_header?.Text) || !string.IsNullOrEmpty(_text?.Text);

        public IEnumerable<ContactAction> ContactActions { get; private set; }

        protected override Size OnGoodLayout(
            double width,
            double height,
            bool shouldLayout,
            MeasureConstraint measureConstraint)
        {
            // With no action buttons the whole card collapses, even if it has text.
            if ((_contactActionButtons == null) || !_contactActionButtons.Any())
            {
                IsVisible = false;
                return Size.Zero;
            }

            IsVisible = true;
            var x = MarginFromBorder();
            var topMargin = MarginFromBorder();
            // Text starts after the border margin, the icon's image height and a gap of
            // 2×StandardSpace.
            x += Icon.ImageSize.Height + 2f * AppConstants.StandardSpace;
            var buttonWidth = _contactActionButtons.Max(button =>
                button.GoodMeasure(width, _buttonHeight, MeasureConstraint.WidthAndHeightUpTo).Width);
            var widthRequest = width - x - MarginFromBorder();
            var headerSize = ShouldDrawIcon
                ? _header.MeasureText(widthRequest, double.PositiveInfinity)
                : Size.Zero;
            var textSize = ShouldDrawIcon
                ? _text.MeasureText(widthRequest, double.PositiveInfinity)
                : Size.Zero;
            // The buttons move below the text once the wider of header and body no longer leaves
            // room for the widest button plus 4×StandardSpace. For example, with widthRequest 224,
            // buttonWidth 80 and 4×StandardSpace of 16, the threshold is 128, so text 130 wide
            // pushes the buttons below.
            var buttonsBelowText = new[]
            {
                headerSize.Width,
                textSize.Width
            }.Max() >= widthRequest - buttonWidth - 4f * AppConstants.StandardSpace;
            if (shouldLayout)
            {
                // The header and body block, plus any stacked buttons, is centred vertically in
                // the height that was offered.
                var blockHeight = headerSize.Height + textSize.Height + 2f * AppConstants.StandardSpace;
                if (buttonsBelowText)
                    blockHeight += (_buttonHeight * _contactActionButtons.Count) + (2f * AppConstants.StandardSpace * (_contactActionButtons.Count - 1));
                var y = (height - blockHeight) / 2.0;
                _header.Layout(GetBounds(x, y, headerSize.Width, headerSize.Height));
                _text.Layout(GetBounds(x, y + headerSize.Height + 2f * AppConstants.StandardSpace, textSize.Width, textSize.Height));
            }

            // The returned height is counted from the top margin, not from the centred y used just
            // above.
            double bottom = topMargin + headerSize.Height + textSize.Height + 4f * AppConstants.StandardSpace;
            if (buttonsBelowText)
            {
                // Stacked buttons are centred horizontally and spaced 2×StandardSpace apart, with
                // an extra 2×StandardSpace after the last one.
                x = Math.Round((width - buttonWidth) / 2.0);
                foreach (var contactActionButton in _contactActionButtons)
                {
                    if (shouldLayout)
                        contactActionButton.Layout(GetBounds(x, bottom, buttonWidth, _buttonHeight));
                    bottom += _buttonHeight + 2f * AppConstants.StandardSpace;
                }

                bottom += 2f * AppConstants.StandardSpace;
            }
            else
            {
                var buttonNextToText = LayoutButtonNextToText(width, height, buttonWidth, shouldLayout);
                // Beside the text, the card is as tall as whichever is taller: the text block or
                // the button column.
                bottom = Math.Max(bottom, buttonNextToText);
            }

            return new Size(width, Math.Ceiling(bottom));
        }

        public override void Draw(object sender, SKPaintSurfaceEventArgs e)
        {
            base.Draw(sender, e);
            if (!ShouldDrawIcon)
                return;
            // The icon is centred vertically, unless the header starts higher; then it is lifted
            // to the header's top.
            var height = Icon.ImageSize.Height;
            var centeredY = ((float)e.Info.Rect.Height - height) / 2f;
            var y = centeredY < _header.Y
                ? centeredY
                : _header.Y;
            // The icon sits 4×StandardSpace from the leading edge, which is measured from the
            // right in right-to-left layouts.
            var left = IsRightToLeft ? (float)Width - Icon.ImageSize.Width - 4f * AppConstants.StandardSpace : 4f * AppConstants.StandardSpace;

            var canvas = e.Surface.Canvas;
            Icon?.DrawIcon(canvas, true, new SKPoint(left, (float)y), false, false, false);
        }

        /// <summary>
        /// Left empty so that nothing is drawn through this hook; the icon is painted in Draw,
        /// positioned relative to the header.
        /// </summary>
        protected override void DrawIcon(SKCanvas canvas)
        {
        }

        /// <summary>
        /// Places the buttons in one column, centred vertically and spaced StandardSpace apart. It
        /// returns the column height plus 4×StandardSpace: two buttons of height h give 2h +
        /// StandardSpace + 4×StandardSpace.
        /// </summary>
        private double LayoutButtonNextToText(
            double width,
            double height,
            double buttonWidth,
            bool shouldLayout)
        {
            var inlineButtonXposition = CalculateInlineButtonXPosition(width, buttonWidth);
            var columnHeight = (_contactActionButtons.Count * _buttonHeight) + ((_contactActionButtons.Count - 1) * AppConstants.StandardSpace);
            if (shouldLayout)
            {
                var buttonY = (height - columnHeight) / 2.0;
                foreach (var contactActionButton in _contactActionButtons)
                {
                    contactActionButton.Layout(GetBounds(inlineButtonXposition, buttonY, buttonWidth,
                        _buttonHeight));
                    buttonY += _buttonHeight + AppConstants.StandardSpace;
                }
            }

            return columnHeight + (2f * AppConstants.StandardSpace * 2f);
        }

        /// <summary>
        /// With no text, the column is centred horizontally; otherwise it is right-aligned inside
        /// the border margin.
        /// </summary>
        private double CalculateInlineButtonXPosition(double width, double buttonWidth)
        {
            if (!ShouldDrawIcon)
                return (width - buttonWidth) / 2.0;
            return width - MarginFromBorder() - buttonWidth;
        }

        private static double MarginFromBorder()
        {
            return 4f * AppConstants.StandardSpace;
        }

        /// <summary>
        /// The old buttons are taken out of Children before the list is cleared, so no stale button
        /// stays in the visual tree. The batch keeps the removals and additions from each
        /// triggering a layout, and contactActions must not be null because ToList is called on it.
        /// </summary>
        public void SetContactActions(IEnumerable<ContactAction> contactActions)
        {
            BatchBegin();
            foreach (var contactActionButton in _contactActionButtons)
                Children.Remove(contactActionButton);
            _contactActionButtons.Clear();

            var list = contactActions.ToList();
            var index = 0;
            foreach (var contactAction in list)
            {
                var tileButtonBase2 = CreateButton(contactAction, index++);
                Children.Add(tileButtonBase2);
                _contactActionButtons.Add(tileButtonBase2);
            }

            // The stored ContactActions is the list materialised once, so later reads do not
            // enumerate the caller's sequence again.
            ContactActions = list;
            BatchCommit();
            MakeDirty();
        }

        /// <summary>
        /// The index gives each button a stable AutomationId: ContactInfoBtn-0, ContactInfoBtn-1
        /// and so on, in action order.
        /// </summary>
        private static TileButtonBase2 CreateButton(ContactAction contactAction, int index)
        {
            return new TileButton2
            {
                AutomationId = $"ContactInfoBtn-{index}",
                Kind = TileButton2.TileButtonStyle.WireFrame,
                WrapText = false,
                Text = contactAction.Name,
                Command = contactAction.Command,
                CommandParameter = contactAction.CommandParameter
            };
        }
    }
}
