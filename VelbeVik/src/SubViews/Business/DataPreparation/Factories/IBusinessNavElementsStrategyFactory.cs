/*
 * Returns an IBusinessNavElementsStrategy chosen by ContentType, so each content type can supply
 * its own source of navigation elements.
 */
using DRAVEVIO.DRASALIN.CommunicationModel.Enum;
using VelbeVik.SubViews.Business.DataPreparation.Strategies;

namespace VelbeVik.SubViews.Business.DataPreparation.Factories
{
    public interface IBusinessNavElementsStrategyFactory
    {
        IBusinessNavElementsStrategy GetStrategy(ContentType contentType);
    }
}
