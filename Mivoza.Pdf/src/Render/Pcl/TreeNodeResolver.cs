using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Render.Pcl
{
    /// <summary>
    /// Holds three unsigned 16-bit values, exposed as C, M and Y; the setters allow each to change
    /// after construction.
    /// </summary>
    internal class TreeNodeResolver
    {
        private ushort x;
        private ushort y;
        private ushort tileX;

        internal TreeNodeResolver(ushort x, ushort y, ushort tileX)
        {
            this.x = x;
            this.y = y;
            this.tileX = tileX;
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

        internal ushort Y
        {
            get { return tileX; }
            set { tileX = value; }
        }
    }
}
