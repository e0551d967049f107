// Stand-in for NGraphics (not served): only the graphics platform that 004's GraphicsHelper creates and hands out.
// Nothing calls a member of it, so it holds none.
namespace NGraphics.Interfaces
{
    public interface IPlatform
    {
    }
}

namespace NGraphics.Android
{
    public class AndroidPlatform : NGraphics.Interfaces.IPlatform
    {
    }
}
