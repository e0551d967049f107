/*
 * Gives the sender gateways the IReliableSender they forward items to.
 */
using DRAVEVIO.DRASALIN.Common.Utilities.ReliableSender;

namespace DRAVEVIO.DRASALIN.Common.Gateways.Interfaces
{
    public interface IReliableSenderFactory<T>
    {
        IReliableSender<T> GetInstance();
    }
}
