/*
 * Reports that no media type has in-app support on Android: CheckSupportForFile always returns
 * SupportFileInfo.No.
 */
using VelbeVik.Services.Browser;
using VelbeVik.Services.Browser.Model;
using DRAVEVIO.DRASALIN.CommunicationModel;
using DRAVEVIO.DRASALIN.CommunicationModel.Enum;

namespace VelbeVik.IoCImplementations
{
    public class FileSupportInfoService : IFileSupportInfoService
    {
        public SupportFileInfo CheckSupportForFile(MediaType mediaType)
        {
            return SupportFileInfo.No;
        }
    }
}
