/*
 * Holds a flat record of counters, flags, doubles, a matrix, a point and an array, with no
 * behaviour of its own; other code in the assembly reads and writes the fields directly. The
 * constructor gives a fixed set of fields their starting values, and any field without an
 * initializer or constructor assignment keeps its type's default of zero, false or null.
 */
using Mivoza.Pdf.Graphics;

namespace Mivoza.Pdf.Render.Pcl
{
    class CommandStack
    {
        internal uint timerList;

        internal uint lineID;

        internal uint lockID;

        internal uint filterLength;

        internal uint logAvailable;

        internal uint logMap;

        internal bool currentCancel;

        internal double filter;

        internal double childUri;

        internal double valuesCollection;

        internal int fontEnabled;

        internal int valuesHandle;

        internal PdfMatrix nameInstance;

        internal bool captionToken;

        internal PdfPoint parentAddress;

        internal uint keywordsDisposed;

        /// <summary>
        /// The array is never allocated here, so it stays null until assigned elsewhere.
        /// </summary>
        internal double[] rootSyncObject;

        internal double parentOptions;

        internal uint queryCount;

        internal uint lastLog;

        internal uint childValues;

        internal uint childTimer;

        internal uint generatorAvailable;

        internal int propStoreCount;

        internal uint firstHandler;

        internal uint propStoreHeader;

        internal uint messageToken;

        internal int variableList;

        internal int currentContainer;

        internal int nextMessage;
        
        /// <summary>
        /// Field initializers run before this body, so a new instance also has nextAddress already
        /// set to 1.
        /// </summary>
        internal CommandStack()
        {
            nameInstance = null;
            valuesHandle = 2;
            sessionToken = 8720u;
            // These uint fields start at ushort.MaxValue, which is 65535, not uint.MaxValue, which
            // is 4294967295.
            timerList = ushort.MaxValue;
            lineID = ushort.MaxValue;
            lockID = ushort.MaxValue;
            filterLength = ushort.MaxValue;
            logAvailable = ushort.MaxValue;
            logMap = ushort.MaxValue;
            firstHandler = ushort.MaxValue;
            propStoreHeader = ushort.MaxValue;
            messageToken = ushort.MaxValue;
            optionsEnabled = ushort.MaxValue;
        }

        internal int propStoreInstance;

        internal uint sessionToken;

        internal uint versionDisposed;

        internal uint dataHandle;

        internal uint valuesDisposed;

        internal uint optionsEnabled;

        internal uint nextAddress = 1u;
    }
}
