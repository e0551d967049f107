/*
 * Registers an Android renderer for LongPressButton that adds nothing of its own, so all its
 * behaviour comes from TileButtonBase2Renderer.
 */
using Android.Content;
using VelbeVik.Controls;
using App1.Renderers;

[assembly: Xamarin.Forms.ExportRenderer(typeof(VelbeVik.Controls.LongPressButton), typeof(VelbeVik.Android.Renderers.LongPressButtonRenderer))]
namespace VelbeVik.Android.Renderers
{
    public class LongPressButtonRenderer : TileButtonBase2Renderer
    {
        public LongPressButtonRenderer(Context context) : base(context)
        {
        }
    }
}
