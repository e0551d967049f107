/*
 * Declares a presentation contract: loading items, moving left or right, pausing, resuming and
 * stopping as awaitable tasks, plus reading and setting a float scroll position.
 */
using System;
using System.Threading.Tasks;

namespace VelbeVik.VmServices.Portfolio
{
    public interface IPresentationService
    {
        Task LoadItems();

        Task GoRight();

        Task GoLeft();

        Task Pause();

        Task Resume();

        Task Stop();

        /// <summary>
        /// These checks return synchronously, so a caller can test one before awaiting the matching
        /// move or resume task.
        /// </summary>
        bool CanGoRight();

        bool CanGoLeft();

        bool CanResume();

        float GetScrollPosition();

        void SetScrollPosition(float scroll);

        Action OnPresentationPaused { get; set; }

        bool Paused { get; }
    }
}
