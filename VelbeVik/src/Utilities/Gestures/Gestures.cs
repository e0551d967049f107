/*
 * Observable collection of GestureModel entries that adds no behaviour of its own.
 */
using System.Collections.ObjectModel;
namespace VelbeVik.Utilities.Gestures
{
    public class Gestures : ObservableCollection<GestureModel>
    {
        public Gestures ()
        {
        }
    }
}
