/*
 * Adapts delegates to IGestureCommand, much like a relay command. ExecuteGesture passes the
 * gesture and an extra object to the action. CanExecuteGesture consults the optional predicate and
 * allows execution when none was supplied.
 */
using System;
namespace VelbeVik.Utilities.Gestures
{
    public class GestureCommand : IGestureCommand
    {
        readonly Action<Gesture, object> _execute;
        readonly Func<Gesture, object, bool> _canexecute;

        public GestureCommand(Action<Gesture, object> execute, Func<Gesture, object, bool> predicate = null)
        {
            _execute = execute;
            _canexecute = predicate;
        }

        public void ExecuteGesture(Gesture result, object annoyingbaseobjectthing)
        {
            // A null action makes execution a silent no-op.
            if (_execute != null) _execute(result, annoyingbaseobjectthing);
        }

        public bool CanExecuteGesture(Gesture result, object annoyingbaseobjectthing)
        {
            // Without a predicate, every gesture and parameter is accepted.
            return _canexecute == null || _canexecute(result, annoyingbaseobjectthing);
        }
    }
}
