/*
 * Turns portfolio content DTOs into business objects for the current user. Each DTO is handed to a
 * converter strategy picked by its LinkedItemType. Afterwards, document items get their offline
 * flag from the local document service, and when no internal user is logged in, internal documents
 * are marked and internal items are then dropped from the result. The authentication manager is
 * read on each call, so the same input can give different lists depending on who is logged in.
 */
using PortfolioContentType = DRAVEVIO.DRASALIN.CommunicationModel.Enum.ContentType;
using System;
using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.DRASALIN.CommunicationModel.Enum;
using DRAVEVIO.DRASALIN.CommunicationModel.Model.Portfolio;
using VelbeVik.Services.Authentication;
using VelbeVik.Services.Document;
using VelbeVik.Services.Portfolio.Factories;
using VelbeVik.Services.Portfolio.Strategies;
using VelbeVik.Services.Update.Helpers;
using PortfolioContentDTO = DRAVEVIO.DRASALIN.CommunicationModel.Model.Portfolio.PortfolioContent;

namespace VelbeVik.Services.Portfolio
{
    public class PortfolioConverter : IPortfolioConverter
    {
        private readonly IAuthenticationManager _authenticationManager;
        private readonly IPortfolioContentConverterStrategyFactory _portfolioContentConverterFactory;
        private readonly ILocalDocumentService _localDocumentService;

        public PortfolioConverter(
            IAuthenticationManager authenticationManager,
            IPortfolioContentConverterStrategyFactory portfolioContentConverterFactory,
            ILocalDocumentService localDocumentService)
        {
            _authenticationManager = authenticationManager;
            _portfolioContentConverterFactory = portfolioContentConverterFactory;
            _localDocumentService = localDocumentService;
        }
        
        public IList<PortfolioContentBO> ConvertPortfolioDTOsToBOs(IList<PortfolioContentDTO> portfolioContents, bool isParentPredefined)
        {
            var portfolioContentBOs = new List<PortfolioContentBO>();

            if (portfolioContents == null)
            {
                return portfolioContentBOs;
            }

            // Null entries are skipped; so is any item whose type has no strategy or whose
            // strategy returns null.
            foreach (var portfolioContentDto in portfolioContents.Where(x => x != null))
            {
                var strategy = _portfolioContentConverterFactory.GetStrategy(portfolioContentDto.LinkedItemType);

                try
                {
                    var portfolioContentBo = strategy?.ConvertToBo(portfolioContentDto, isParentPredefined);
                    
                    if (portfolioContentBo != null)
                    {
                        // Dates are copied from the DTO after conversion, overriding whatever the
                        // strategy set.
                        portfolioContentBo.CreateDate = portfolioContentDto.CreateDate;
                        portfolioContentBo.ModifyDate = portfolioContentDto.ModifyDate;
                        
                        portfolioContentBOs.Add(portfolioContentBo);
                    }
                }
                catch (NotSupportedException)
                {
                    // Only NotSupportedException is caught and logged, leaving that item out; any
                    // other exception from a strategy ends the whole conversion.
                    LogHelper.UpdateSimpleLog($"{portfolioContentDto.ContentKey} is not supported!");
                }
            }

            foreach (var documentContent in portfolioContentBOs.Where(x => x.ContentType == PortfolioContentType.Document))
            {
                // DRAVEVIO_DOCUMENT items always count as offline; others are checked locally only when
                // they have a key.
                documentContent.IsOfflineAvailable = documentContent.Type == LinkedItemType.DRAVEVIO_DOCUMENT 
                                                     || (documentContent.ContentKey != null && _localDocumentService.IsOfflineAvailable(
                                                         documentContent.ContentKey, documentContent.DravevioDocumentPartId));
                // Internal documents get access level 1 for users who are not internal.
                if (!_authenticationManager.IsInternalUserLoggedIn && documentContent.IsInternal)
                {
                    documentContent.AccessLevel = 1;
                }
            }

            // Filtering runs last, after the document loop, and removes items that are internal by
            // either flag.
            if (!_authenticationManager.IsInternalUserLoggedIn)
            {
                portfolioContentBOs = portfolioContentBOs.Where(p => !p.AccessLevelIsInternal && !p.IsInternal).ToList();
            }

            return portfolioContentBOs;
        }
    }
}
