/*
 * Starts or stops periodic event refresh, or runs one update on demand.
 */
using System.Threading.Tasks;

namespace VelbeVik.Services.AhEvents
{
    public interface IAhEventUpdater
    {
        Task UpdateEvent();
        void Start();
        void Stop();
    }
}
