/*
 * A strategy whose single parameterless Prepare call yields a BusinessModel.
 */
namespace VelbeVik.SubViews.Business.DataPreparation.Strategies
{
    public interface IBusinessDataPreparationStrategy
    {
        BusinessModel Prepare();
    }
}
