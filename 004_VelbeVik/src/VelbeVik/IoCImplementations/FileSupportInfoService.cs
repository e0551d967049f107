using VelbeVik.Services.Browser;
using VelbeVik.Services.Model;
using DRAVEVIO.DRASALIN.CommunicationModel;

namespace VelbeVik.IoCImplementations
{
    public class FileSupportInfoService : IFileSupportInfoService
    {
        public SupportFileInfo CheckSupportForFile(MediaType mediaType)
        {
            // Every media type is reported as unsupported on Android.
            return SupportFileInfo.No;
        }
    }
}
