/*
 * Loads news asynchronously, exposes it as a NewsCategoryContext, and raises NewsListChanged. Two
 * read-only flags report whether new news and new notifications are available.
 */
using System;
using System.Threading.Tasks;
using DRAVEVIO.DRASALIN.CommunicationModel.Model;
using VelbeVik.Services.Tracking;

namespace VelbeVik.VmServices.News
{
    public interface INewsService
    {
        /// <summary>
        /// reloadNewNewsContentSettings defaults to false.
        /// </summary>
        Task LoadNews(bool reloadNewNewsContentSettings = false);
        NewsCategoryContext GetNewsInfo();
        event EventHandler NewsListChanged;
        bool IsNewNewsAvailable { get; }
        bool IsNewNewsNotificationsAvailable { get; }
    }
}
