// Stand-in for Xamarin.CommunityToolkit (not served): the Expander view, XCT.Init, and the namespaces that the code imports.
// A tap on the header toggles IsExpanded, shows or hides Content and raises Tapped.
using System;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.UI.Views
{
    public class Expander : StackLayout
    {
        private View _header;
        private View _content;
        private bool _isExpanded;

        public event EventHandler Tapped;

        public Expander()
        {
            Spacing = 0;
        }

        public View Header
        {
            get => _header;
            set
            {
                if (_header != null)
                    Children.Remove(_header);
                _header = value;
                if (value == null)
                    return;
                var tap = new TapGestureRecognizer();
                tap.Tapped += (s, e) =>
                {
                    IsExpanded = !IsExpanded;
                    Tapped?.Invoke(this, EventArgs.Empty);
                };
                value.GestureRecognizers.Add(tap);
                Children.Insert(0, value);
            }
        }

        public View Content
        {
            get => _content;
            set
            {
                if (_content != null)
                    Children.Remove(_content);
                _content = value;
                if (value != null)
                {
                    value.IsVisible = _isExpanded;
                    Children.Add(value);
                }
            }
        }

        public bool IsExpanded
        {
            get => _isExpanded;
            set
            {
                _isExpanded = value;
                if (_content != null)
                    _content.IsVisible = value;
            }
        }
    }
}

namespace Xamarin.CommunityToolkit.Helpers
{
    public static class XCT
    {
        /// <summary>Nothing to set up: the Expander needs no platform part here.</summary>
        public static void Init()
        {
        }
    }
}

namespace Xamarin.CommunityToolkit.Extensions
{
    internal static class NamespaceMarker { }
}

namespace Xamarin.CommunityToolkit.Effects
{
    internal static class NamespaceMarker { }
}
