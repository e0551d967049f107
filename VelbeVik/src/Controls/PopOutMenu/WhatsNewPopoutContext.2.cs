/*
 * Builds the fixed list of four new-feature entries for the context type that PopoutFactory pairs
 * with WhatsNewPopout. It also builds a close command that dismisses the popout from the page that
 * is current when the command runs.
 */
using System.Collections.Generic;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using VelbeVik.Navigator;
using VelbeVik.Services.Language;
using VelbeVik.Utilities;

namespace VelbeVik.Controls.PopoutMenu
{
    public class WhatsNewPopoutContext : IPopoutContext
    {
        public WhatsNewPopoutContext()
        {
            // The page holder is resolved once, at construction. The page itself is read only when
            // close runs, so it follows any navigation that happens in between.
            var currentNavigablePageHolder = Resolver.Resolve<ICurrentNavigablePageHolder>();

            // Titles and descriptions are localized here, once, so they keep the language in
            // effect when the context was created.
            var newFeatures = new List<NewFeature>
            {
                new NewFeature
                {
                    Title = "WhatsNew_16_1_Title".Localize(),
                    Description = "WhatsNew_16_1_Description".Localize(),
                    Icon = SvgImageProvider.WhatsNew161IconSource
                },
                new NewFeature
                {
                    Title = "WhatsNew_16_2_Title".Localize(),
                    Description = "WhatsNew_16_2_Description".Localize(),
                    Icon = SvgImageProvider.WhatsNew162IconSource
                },
                new NewFeature
                {
                    Title = "WhatsNew_16_3_Title".Localize(),
                    Description = "WhatsNew_16_3_Description".Localize(),
                    Icon = SvgImageProvider.WhatsNew163IconSource
                },
                new NewFeature
                {
                    Title = "WhatsNew_16_4_Title".Localize(),
                    Description = "WhatsNew_16_4_Description".Localize(),
                    Icon = SvgImageProvider.WhatsNew164IconSource
                },
            };

            NewFeatures = newFeatures;
            CloseCommand = new DelegateCommand(() =>
            {
                currentNavigablePageHolder.CurrentNavigablePage.DismissPopout();
            });
        }

        public IEnumerable<NewFeature> NewFeatures { get; set; }
        public DelegateCommand CloseCommand { get; set; }
    }
}
