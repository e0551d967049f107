/*
 * Holds a named value with a ParameterType. ToString gives "Name=Value" with no escaping, for
 * example "page=2".
 */
using System;

namespace VelbeVik.Services.Utilities.Http
{
    public class Parameter
    {
        public string Name { get; set; }
        public object Value { get; set; }
        public ParameterType Type { get; set; }

        public override String ToString() => $"{Name}={Value}";
    }
}
