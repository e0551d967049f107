/*
 * Holds the details of one recognised gesture: its type and direction, horizontal and vertical
 * distances and length, two origin points, the view it started on and a sequence of views.
 */
using System.Collections.Generic;
using Xamarin.Forms;
namespace VelbeVik.Utilities.Gestures
{
    public class Gesture
    {
        public Directionality Direction { get; set;}
        public GestureType GestureType { get; set; }

        public double HorizontalDistance { get; set; }
        public double Length { get; set; }
        public Point Origin { get; set;}
        public Point Origin2 { get; set;}
        public View StartView { get; set; }
        public double VerticalDistance { get; set; }

        public IEnumerable<View> ViewStack { get; set;}
    }
}
