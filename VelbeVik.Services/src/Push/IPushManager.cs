/*
 * Push setup with an awaitable Initialize and a readable Initialized flag.
 */
using System.Threading.Tasks;

namespace VelbeVik.Services.Push
{
    public interface IPushManager
    {
        bool Initialized { get; }

        Task Initialize();
    }
}
