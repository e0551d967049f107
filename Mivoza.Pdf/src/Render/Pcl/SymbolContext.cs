using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Render.Pcl
{
    /// <summary>
    /// Holds one mapping record of a character map: its start code, its length past the start,
    /// its kind and its offset; the parameterless constructor leaves all of them zero.
    /// </summary>
    internal class SymbolContext
    {
        private ushort start;
        private ushort length;
        private PackageSettings kind;
        private ushort offset;

        internal SymbolContext() { }

        internal SymbolContext(ushort start, ushort length, PackageSettings kind, ushort offset)
        {
            this.start = start;
            this.length = length;
            this.kind = kind;
            this.offset = offset;
        }

        internal ushort Start
        {
            get { return start; }
            set { start = value; }
        }

        internal ushort Length
        {
            get { return length; }
            set { length = value; }
        }

        /// <summary>
        /// Sum of Start and Length, cut back to 16 bits, so 65535 + 1 wraps to 0.
        /// </summary>
        internal ushort End
        {
            get { return (ushort)(start + length); }
        }

        internal PackageSettings Kind
        {
            get { return kind; }
            set { kind = value; }
        }

        internal ushort Offset
        {
            get { return offset; }
            set { offset = value; }
        }

        /// <summary>
        /// Orders by Start alone; ushort operands widen to int, so the subtraction cannot overflow
        /// and the sign gives the order.
        /// </summary>
        internal static int Compare(SymbolContext x, SymbolContext y)
        {
            return x.Start - y.Start;
        }
    }
}
