/*
 * A WebView that exposes its scroll offset as a bindable float, which binds two-way by default and
 * starts at 0.
 */
using Xamarin.Forms;

namespace VelbeVik.Controls
{
    public class OfflineWebView : Xamarin.Forms.WebView
    {
        public static BindableProperty ScrollPositionProperty = BindableProperty.Create(nameof(ScrollPosition),
            typeof(float), typeof(OfflineWebView), 0f, BindingMode.TwoWay);

        public float ScrollPosition
        {
            get => (float)GetValue(ScrollPositionProperty);
            set => SetValue(ScrollPositionProperty, value);
        }
    }
}
