/*
 * Supplies named pen definitions for frames, inactive frames, separators, text separators and red
 * drawing.
 */
namespace VelbeVik.Utilities.Image
{
    public interface IPenDefinitionFactory
    {
        PenDefinition FramePen { get; }
        PenDefinition InactiveFramePen { get; }
        PenDefinition SeparatorPen { get; }
        PenDefinition TextSeparatorPen { get; }
        PenDefinition RedPen { get; }
    }
}
