/*
 * Turns the rest of a stream into a byte array. It skips three bytes, takes the fourth as a flag
 * and inverts it, then copies the remaining bytes, inverting each one when bit 0x20 of the
 * inverted flag is set.
 */
using System.IO;

namespace Mivoza.Pdf.Render.Pcl
{
    internal class MenuSite
    {
        internal static byte[] SearchAction(long x, Stream y)
        {
            int M;

            for (M = 1; M < 4; M++)
            {
                int C = y.ReadByte();
            }

            ushort K = (ushort)y.ReadByte();
            K = (ushort)~K;
            byte[] Tx = new byte[y.Length - y.Position];
            int tileX = y.Read(Tx, 0, Tx.Length);

            if ((K & 0x20) != 0)
            {
                for (int i = 0; i < Tx.Length; i++)
                    Tx[i] = (byte)~Tx[i];
            }
            return Tx;
        }
    }
}
