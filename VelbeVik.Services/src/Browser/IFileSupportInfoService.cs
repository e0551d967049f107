/*
 * Maps a MediaType to a SupportFileInfo answer: supported, not supported or no information.
 */
namespace VelbeVik.Services.Browser
{
    using Model;

    using DRAVEVIO.DRASALIN.CommunicationModel.Enum;

    public interface IFileSupportInfoService
    {
        SupportFileInfo CheckSupportForFile(MediaType mediaType);
    }
}
