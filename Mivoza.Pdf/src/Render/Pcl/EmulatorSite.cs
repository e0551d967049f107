/*
 * Holds two classes that share the same nine member names: EmulatorSite as fixed integer, double
 * and float constants, and DeploymentLoader as mutable int fields that each start at zero.
 */
namespace Mivoza.Pdf.Render.Pcl
{
    internal class EmulatorSite
    {
        /// <summary>
        /// timerList and lineID are negatives of each other, -(2^20) and 2^20, that is -1048576 and
        /// 1048576.
        /// </summary>
        internal const int timerList = -(1 << 20);
        internal const int lineID = 1 << 20;

        internal const double lockID = 2.220446049250313e-16;

        internal const double filterLength = 1.4142135623730951;

        internal const int logAvailable = 1 << 5;
        internal const float logMap = 3.14159274f;
        /// <summary>
        /// These bit expressions work out to 17 for currentCancel, 15 for filter and 256 for
        /// childUri.
        /// </summary>
        internal const int currentCancel = 1 << 4 | 1;
        internal const int filter = 1 << 3 | 1 << 2 | 1 << 1 | 1;
        internal const int childUri = 1 << 8;
    }

    internal class DeploymentLoader
    {
        /// <summary>
        /// Every field here is an int, including lockID, filterLength and logMap, whose namesakes
        /// in EmulatorSite are double or float.
        /// </summary>
        internal int timerList = 0;
        internal int lineID = 0;
        internal int lockID = 0;
        internal int filterLength = 0;
        internal int logAvailable = 0;
        internal int logMap = 0;
        internal int currentCancel = 0;
        internal int filter = 0;
        internal int childUri = 0;
    }
}
