using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Render.Pcl
{
    /// <summary>
    /// Holds one code range of a character map: the number of bytes in a code and the lowest and
    /// highest code; the setters allow each to change after construction.
    /// </summary>
    internal class TreeNodeResolver
    {
        private ushort byteCount;
        private ushort low;
        private ushort high;

        internal TreeNodeResolver(ushort byteCount, ushort low, ushort high)
        {
            this.byteCount = byteCount;
            this.low = low;
            this.high = high;
        }

        internal ushort ByteCount
        {
            get { return byteCount; }
            set { byteCount = value; }
        }

        internal ushort Low
        {
            get { return low; }
            set { low = value; }
        }

        internal ushort High
        {
            get { return high; }
            set { high = value; }
        }
    }
}
