/*
 * A gesture command with a check call and an execute call. Both receive the Gesture and a
 * parameter.
 */
namespace VelbeVik.Utilities.Gestures
{
    public interface IGestureCommand
    {
        bool CanExecuteGesture(Gesture result, object param);
        void ExecuteGesture(Gesture result, object param);
    }
}
