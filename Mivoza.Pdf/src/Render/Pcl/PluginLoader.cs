/*
 * ReduceConfig returns lockID at the given index when that index is at most filterLength, and 0
 * otherwise.
 */
namespace Mivoza.Pdf.Render.Pcl
{
    internal class PluginLoader
    {
        internal uint timerList = 0;
        internal ushort[] lineID = null;
        internal ushort[] lockID = null;
        internal uint filterLength = 0;

        /// <summary>
        /// The parameter timerList and the local lineID hide the fields of the same names.
        /// </summary>
        internal ushort ReduceConfig(ushort timerList)
        {
            ushort lineID = 0;

            if(timerList <= filterLength)
            {
                lineID = lockID[timerList];
            }

            return lineID;
        }
    }
}
