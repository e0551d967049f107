/*
 * Forwards Android touch events on a TileButtonBase2 to its Xamarin.Forms element as touch and
 * release notifications, without consuming the events.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Views;
using VelbeVik.Controls.ControlsBase;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace App1.Renderers
{
    [Preserve(AllMembers = true)]
    public class TileButtonBase2Renderer : VisualElementRenderer<TileButtonBase2>
    {
        public TileButtonBase2Renderer(Context context) : base(context)
        {
        }

        public TileButtonBase2Renderer(IntPtr javaReference, JniHandleOwnership transfer)
        {
        }

        public override bool OnTouchEvent(MotionEvent motionEvent)
        {
            // A press calls TriggerTouch, while a cancel, a lift or a first-pointer-up calls
            // TriggerRelease, so an interrupted gesture still ends with a release; Element is
            // null-checked.
            if (motionEvent.Action == MotionEventActions.Down)
                Element?.TriggerTouch();
            else if (motionEvent.Action == MotionEventActions.Cancel || motionEvent.Action == MotionEventActions.Up || motionEvent.Action == MotionEventActions.Pointer1Up)
                Element?.TriggerRelease();

            // The base result is returned, so default touch handling still runs.
            return base.OnTouchEvent(motionEvent);
        }
    }
}
