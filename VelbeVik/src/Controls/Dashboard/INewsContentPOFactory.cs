/*
 * Factory that creates a NewsContentPO from a NewsContentDto.
 */
using DRAVEVIO.DRASALIN.CommunicationModel.Model.News;

namespace VelbeVik.Controls.Dashboard
{
    public interface INewsContentPOFactory
    {
        NewsContentPO CreateNewsContentPO(NewsContentDto newsContentDto);
    }
}
