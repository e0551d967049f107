/*
 * Holds the assembly's version strings as constants and has no behavior.
 */
namespace Mivoza.Pdf.Render.Pcl
{
    internal class AssemblyProvider
    {
        private const string buildPublicApiVersion = @"6.3.1";
        internal const string fullVersion = @"6.3.1.1";
        internal const string publicApiVersion = @"6.3.1";
    }
}
