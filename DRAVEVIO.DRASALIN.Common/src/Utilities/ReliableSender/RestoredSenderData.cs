/*
 * Pairs a restored item with the path of its file.
 */
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.DRASALIN.Common.Utilities.ReliableSender
{
    [ExcludeFromCodeCoverage]
    public class RestoredSenderData<T>
    {
        public T RestoredData { get; set; }
        public string Filename { get; set; }
    }
}
