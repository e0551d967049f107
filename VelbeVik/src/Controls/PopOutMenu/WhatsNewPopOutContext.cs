/*
 * Context for the what's-new pop-out. It builds a fixed list of three NewFeature entries from
 * localized keys and icons, plus a close command. That command dismisses the pop-out on the
 * current navigable page.
 */
using System.Collections.Generic;
using VelbeVik.Controls.PopoutMenu;
using VelbeVik.Navigator;
using VelbeVik.Services.Language;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.Messaging;
using VelbeVik.Utilities.Image;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;

namespace VelbeVik.Controls.PopOutMenu
{
	public class WhatsNewPopOutContext : IPopOutContext
	{
		public WhatsNewPopOutContext()
		{
			// The holder is resolved once, at construction. The current page is read from it only
			// when the close command runs.
			var navigablePageHolder = Resolver.Resolve<ICurrentNavigablePageHolder>();
			var newFeatures = new List<NewFeature>
			{
				new NewFeature
				{
					Title = "WhatsNew_19_1_Title".Localize(),
					Description = "WhatsNew_19_1_Description".Localize(),
					Icon = SvgImageProvider.WhatsNew191IconSource
				},
				new NewFeature
				{
					Title = "WhatsNew_19_2_Title".Localize(),
					Description = "WhatsNew_19_2_Description".Localize(),
					Icon = SvgImageProvider.WhatsNew192IconSource
				},
				new NewFeature
				{
					Title = "WhatsNew_19_4_Title".Localize(),
					Description = "WhatsNew_19_4_Description".Localize(),
					Icon = SvgImageProvider.WhatsNew194IconSource
				}
			};
			NewFeatures = newFeatures;
			CloseCommand = new DelegateCommand(() => { navigablePageHolder.CurrentNavigablePage.DismissPopOut(); });
		}
		public IEnumerable<NewFeature> NewFeatures { get; set; }
		public DelegateCommand CloseCommand { get; set; }
	}
}
