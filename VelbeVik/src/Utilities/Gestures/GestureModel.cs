/*
 * Bindable entry pairing a gesture type and direction with an IGestureCommand and a parameter
 * object.
 */
using Xamarin.Forms;

namespace VelbeVik.Utilities.Gestures
{
    public class GestureModel : BindableObject
    {
        public GestureType GestureType { get; set; }
        public Directionality Direction { get; set; }
        public IGestureCommand GestureCommand { get; set; }
        public object GestureParameter { get; set; }
    }
}
