/*
 * Text truncation modes: none, or clipping or ellipsis, each in a single-line or multi-line form.
 */
namespace VelbeVik.Controls.Other
{
    public enum EllipsisMode
    {
        None,
        MultiLineClip,
        SingleLineEllipsis,
        MultiLineEllipsis,
        SingleLineClip
    }
}
