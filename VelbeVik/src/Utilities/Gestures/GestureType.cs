/*
 * Nine gesture kinds. Unknown is 0, so an unset value reads as Unknown.
 */
namespace VelbeVik.Utilities.Gestures
{
    public enum GestureType
    {
        Unknown,
        SingleTap,
        DoubleTap,
        LongPress,
        Swipe,
        Pinch,
        Move,
        Up,
        Down
    }
}
