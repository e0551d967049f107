using System.Collections.Generic;
using VelbeVik.Utilities.Gestures;
using Xamarin.Forms;

namespace VelbeVik.Pages
{
    /// <summary>
    /// Hosts content and runs the gesture commands that are registered for its views: a swipe
    /// on a registered view runs the command of the model with that swipe's direction.
    /// </summary>
    public class GestureControl : ContentView
    {
        /// <summary>
        /// Set by the callers; the recognizers sit on the registered views, whose children pass
        /// their swipes on to them.
        /// </summary>
        public bool ExcludeChildren { get; set; }

        public void RegisterInterests(View view, IEnumerable<GestureModel> gestureModels)
        {
            foreach (var model in gestureModels)
            {
                if (model.GestureType != GestureType.Swipe)
                    continue;

                var recognizer = new SwipeGestureRecognizer { Direction = ToSwipeDirection(model.Direction) };
                recognizer.Swiped += (sender, e) =>
                {
                    var gesture = new Gesture
                    {
                        GestureType = GestureType.Swipe,
                        Direction = model.Direction,
                        StartView = view,
                        ViewStack = new[] { view }
                    };
                    // The command is read when the swipe happens: it may be set after registering.
                    var command = model.GestureCommand;
                    if (command != null && command.CanExecuteGesture(gesture, model.GestureParameter))
                        command.ExecuteGesture(gesture, model.GestureParameter);
                };
                view.GestureRecognizers.Add(recognizer);
            }
        }

        private static SwipeDirection ToSwipeDirection(Directionality direction)
        {
            switch (direction)
            {
                case Directionality.Left: return SwipeDirection.Left;
                case Directionality.Up: return SwipeDirection.Up;
                case Directionality.Down: return SwipeDirection.Down;
                default: return SwipeDirection.Right;
            }
        }
    }
}
