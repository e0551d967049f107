/*
 * Event service surface: a synchronous existence check, section readers that give null or an empty
 * result when no event is stored, and remove and update operations.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VelbeVik.Services.AhEvents
{
    public interface IAhEventService
    {
        bool CheckIfEventExists();
        Task<TabsTextsDto> GetTabsTexts();
        Task<EventIntroDto> GetEventIntro();
        Task<OverviewDto> GetOverview();
        Task<ProductSectionDto> GetProductSection();
        Task<IEnumerable<HighlightCategoryDto>> GetHighlights();
        Task<IEnumerable<ProductDto>> GetProductsAsync();
        Task RemoveCurrentEventAsync();
        Task UpdateCurrentEventAsync();
    }
}
