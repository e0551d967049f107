/*
 * Attribute that carries one name string, fixed when the attribute is applied.
 */
using System;

namespace VelbeVik.Services.Network
{
    public class EnumDescriptionAttribute : Attribute
    {
        /// <summary>
        /// Read-only; the constructor stores its argument unchanged, null included.
        /// </summary>
        public string Name { get; }

        public EnumDescriptionAttribute(string name)
        {
            Name = name;
        }
    }
}
