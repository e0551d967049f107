/*
 * Maps a LinkedItemType to the converter that turns a portfolio content DTO into a
 * PortfolioContentBO. Each factory instance builds one instance of each of the five strategies up
 * front, so their constructors run then. Every call to GetStrategy reuses those instances.
 */
using DRAVEVIO.DRASALIN.CommunicationModel.Enum;
using VelbeVik.Services.Portfolio.Strategies;
using System.Collections.Generic;
using System.Linq;

namespace VelbeVik.Services.Portfolio.Factories
{
    public class PortfolioContentConverterStrategyFactory : IPortfolioContentConverterStrategyFactory
    {
        private readonly IEnumerable<IPortfolioContentConverterStrategy> _strategies;

        public PortfolioContentConverterStrategyFactory()
        {
            _strategies = new List<IPortfolioContentConverterStrategy>()
            {
                new PortfolioContentItemTypeConverterStrategy(),
                new PortfolioFolderTypeConverterStrategy(),
                new PortfolioSubProductTypeConverterStrategy(),
                new PortfolioLocalDocumentTypeConverterStrategy(),
                new PortfolioUrlTypeConverterStrategy()
            };
        }

        public IPortfolioContentConverterStrategy GetStrategy(LinkedItemType key)
        {
            // Scans the strategies in list order and returns null for a key no strategy handles.
            // The five ItemType values shown are distinct, so each key matches at most one
            // strategy.
            return _strategies.FirstOrDefault(s => s.ItemType == key);
        }
    }
}
