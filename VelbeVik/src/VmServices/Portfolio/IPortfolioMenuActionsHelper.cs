/*
 * Portfolio menu actions: four Remove overloads, edit, email, open externally, share and copy, all
 * asynchronous, plus a synchronous conversion of filter items into PortfolioContentBO.
 */
using DRAVEVIO.DRASALIN.CommunicationModel.Interfaces;
using DRAVEVIO.DRASALIN.CommunicationModel.Model.Portfolio;
using VelbeVik.Services.Portfolio;
using VelbeVik.Services.Utilities;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VelbeVik.VmServices.Portfolio
{
    public interface IPortfolioMenuActionsHelper
    {
        /// <summary>
        /// Only this Remove overload also takes the portfolio Guid.
        /// </summary>
        Task Remove(IEnumerable<PortfolioContentBO> itemsToRemove, Guid portfolioGuid);

        Task Remove(IEnumerable<PortfolioContentBO> itemsToRemove);

        Task Remove(IEnumerable<PortfolioContainer> itemsToRemove);

        Task Remove(IEnumerable<IMySelectionFilterItem> items);

        Task Edit(PortfolioContentBO item);

        Task SendEmail(IEnumerable<PortfolioContentBO> items);

        Task OpenInExternal(PortfolioContentBO item);

        Task Share(PortfolioContentBO item);

        /// <summary>
        /// Copy receives the paste DelegateCommand along with the items.
        /// </summary>
        Task Copy(IEnumerable<PortfolioContentBO> items, DelegateCommand pasteCommand);

        IEnumerable<PortfolioContentBO> ConvertMySelectionFilterToPortfolioContentBO(IEnumerable<IMySelectionFilterItem> items);
    }
}
