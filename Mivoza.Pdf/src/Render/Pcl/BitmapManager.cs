/*
 * A plain holder of internal fields (double arrays plus double, int and uint scalars) with an
 * empty constructor, so every array starts null and every number starts at zero until other code
 * assigns them.
 */
namespace Mivoza.Pdf.Render.Pcl
{
    internal class BitmapManager
    {
        internal double[] timerList;
        internal double[] lineID;
        internal double[] lockID;
        internal double[] filterLength;
        internal double logAvailable;
        internal int logMap;
        internal int currentCancel;
        internal int filter;
        internal int childUri;
        internal double[] valuesCollection;
        internal double[] fontEnabled;
        internal double valuesHandle;
        internal double nameInstance;
        internal int captionToken;
        internal int nextAddress;
        internal double parentAddress;
        internal int keywordsDisposed;
        internal uint rootSyncObject;
        internal int parentOptions;
        internal int queryCount;

        internal BitmapManager()
        {
        }
    }
}
