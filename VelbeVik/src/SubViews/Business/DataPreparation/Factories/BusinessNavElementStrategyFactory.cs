/*
 * Picks a navigation-element strategy by content type. Business content gets the US strategy when
 * the user country is "US" and the global one for every other country. LorviRio content always
 * gets its own strategy, and any other content type gives null. Each call creates a new instance
 * and reads the country at that time, so a changed setting applies from the next call on.
 */
using DRAVEVIO.DRASALIN.CommunicationModel.Enum;
using VelbeVik.Services.Interfaces;
using VelbeVik.SubViews.Business.DataPreparation.Strategies;
using VelbeVik.SubViews.Business.DataPreparation.Strategies.LorviRio;

namespace VelbeVik.SubViews.Business.DataPreparation.Factories
{
    public class BusinessNavElementStrategyFactory : IBusinessNavElementsStrategyFactory
    {
        private readonly IUserCurrentSettings _userCurrentSettings;

        public BusinessNavElementStrategyFactory(IUserCurrentSettings userCurrentSettings)
        {
            _userCurrentSettings = userCurrentSettings;
        }
        public IBusinessNavElementsStrategy? GetStrategy(ContentType contentType)
        {
            switch (contentType)
            {
                case ContentType.Business:
                    return _userCurrentSettings.Country switch
                    {
                        "US" => new BusinessUsNavElementStrategy(),
                        "GP" => new BusinessGobalNavElementStrategy(),
                        _ => new BusinessGobalNavElementStrategy()
                    };
                case ContentType.LorviRio:
                    return new LorviRioNavElementStrategy();
                default:
                    return null;
            }
        }
    }
}
