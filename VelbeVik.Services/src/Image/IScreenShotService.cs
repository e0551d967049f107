/*
 * Captures a screenshot asynchronously and returns it as a Stream.
 */
namespace VelbeVik.Services.Image
{
    using System.IO;
    using System.Threading.Tasks;

    public interface IScreenShotService
    {
        Task<Stream> Capture();
    }
}
