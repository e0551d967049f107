/*
 * Looks up an IBusinessDataPreparationStrategy by a string key.
 */
using VelbeVik.SubViews.Business.DataPreparation.Strategies;

namespace VelbeVik.SubViews.Business.DataPreparation
{
    public interface IBusinessDataPreparationStrategyFactory
    {
        IBusinessDataPreparationStrategy GetStrategy(string key);
    }
}
