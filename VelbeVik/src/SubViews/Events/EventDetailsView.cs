/*
 * Builds an event's detail page by adding an add-to-calendar button (except on UWP) and a header
 * to the base class's scrolling stack. Binding a view model that has an item then gives the button
 * the view model's command and stores the item's name for Path.
 */
using VelbeVik.Base.GenericView;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.Headers;
using VelbeVik.Services.Language;
using VelbeVik.Utilities;
using DRAVEVIO.DRASALIN.Common.Resources;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Events
{
    public class EventDetailsView : BindableContextBase<EventDetailsViewModel>
    {
        private EventDetailsHeader _header;
        private TileButton2 _addToCalendarButton;

        private string _path;

        /// <summary>
        /// Until an item is bound, this yields one null entry, because _path starts unset.
        /// </summary>
        public override System.Collections.Generic.IEnumerable<string> Path => new[] { _path };

        protected override void AddContent()
        {
            this._addToCalendarButton = new TileButton2
            {
                Text = "Event_AddToCalendarLabel".Localize(),
                BackgroundColor = Colors.AddToCalendarButtonColor(),
                TextColor = Colors.BaseTextColor(),
                HeightRequest = 10f * AppConstants.StandardSpace,
            };

            // The calendar button is left out on UWP, though its command is still set on binding.
            if (Device.RuntimePlatform != Device.UWP)
            {
                this.ScrollerStackBase.Children.Add(this._addToCalendarButton);
            }

            this._header = new EventDetailsHeader();
            // The header is added after the button, so it follows the button in the stack.
            this.ScrollerStackBase.Children.Add(this._header);
        }

        /// <summary>
        /// A context without an item leaves the command and path unchanged.
        /// </summary>
        protected override void OnBindingChanged(EventDetailsViewModel context)
        {
            if (context?.Item == null)
                return;

            this._addToCalendarButton.Command = context.AddToCalendarCommand;
            // A later binding with a new item replaces the path.
            this._path = context.Item.Name;
        }
    }
}
