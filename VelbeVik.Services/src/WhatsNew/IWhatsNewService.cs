/*
 * Tracks seen and hidden flags. Queries are synchronous, while marking and resetting are
 * awaitable.
 */
using System.Threading.Tasks;

namespace VelbeVik.Services.WhatsNew
{
    public interface IWhatsNewService
    {
        bool IsSeen();

        bool IsHidden();

        Task MarkAsSeen();

        Task MarkAsHidden();

        void UpdateValues();

        Task ResetMarkAsHiddenFlag();
    }
}
