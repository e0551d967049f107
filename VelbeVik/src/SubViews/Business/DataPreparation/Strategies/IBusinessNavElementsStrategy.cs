/*
 * A strategy whose parameterless Get returns a sequence of NavigationElement items.
 */
using VelbeVik.Services.Navigation;
using System.Collections.Generic;

namespace VelbeVik.SubViews.Business.DataPreparation.Strategies
{
    public interface IBusinessNavElementsStrategy
    {
        IEnumerable<NavigationElement> Get();
    }
}
