using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Render.Pcl
{
    /// <summary>
    /// Holds two 16-bit values, a PackageSettings reference and a fourth 16-bit value; the
    /// parameterless constructor leaves all of them zero or null.
    /// </summary>
    internal class SymbolContext
    {
        private ushort x;
        private ushort y;
        private PackageSettings tileX;
        private ushort tileY;

        internal SymbolContext() { }

        internal SymbolContext(ushort x, ushort y, PackageSettings tileX, ushort tileY)
        {
            this.x = x;
            this.y = y;
            this.tileX = tileX;
            this.tileY = tileY;
        }

        internal ushort C
        {
            get { return x; }
            set { x = value; }
        }

        internal ushort M
        {
            get { return y; }
            set { y = value; }
        }

        /// <summary>
        /// Sum of C and M, cut back to 16 bits, so 65535 + 1 wraps to 0.
        /// </summary>
        internal ushort K
        {
            get { return (ushort)(x + y); }
        }

        internal PackageSettings Y
        {
            get { return tileX; }
            set { tileX = value; }
        }

        internal ushort Tx
        {
            get { return tileY; }
            set { tileY = value; }
        }

        /// <summary>
        /// Orders by C alone; ushort operands widen to int, so the subtraction cannot overflow and
        /// the sign gives the order.
        /// </summary>
        internal static int Compare(SymbolContext x, SymbolContext y)
        {
            return x.C - y.C;
        }
    }
}
