/*
 * A platform picker whose title, text and background colours are taken from the app's colour
 * scheme at construction.
 */
using Xamarin.Forms;

namespace VelbeVik.Controls
{
    public class Picker : Xamarin.Forms.Picker
    {
        public Picker() : base()
        {
            TitleColor = Colors.BaseTextColor();
            TextColor = Colors.BaseTextColor();
            BackgroundColor = Colors.CustomConnectPickerBackgroundColor();
        }
    }
}
