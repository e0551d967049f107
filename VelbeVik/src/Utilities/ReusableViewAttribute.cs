/*
 * Marker attribute that can be applied only to classes and carries no data.
 */
using System;

namespace VelbeVik.Utilities
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ReusableViewAttribute : Attribute
    {
    }
}
