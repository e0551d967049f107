/*
 * Sender used by the gateways. It is contravariant in T, so a sender of a base type can take
 * derived items.
 */
namespace DRAVEVIO.DRASALIN.Common.Utilities.ReliableSender
{
    public interface IReliableSender<in T>
    {
        void Send(T item);

        void StartWorkerAsync();

        void StopWorker();
    }
}
