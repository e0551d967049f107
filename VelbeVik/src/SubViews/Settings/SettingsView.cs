/*
 * Settings page that hosts one SettingsGrid in its scroller stack. When the grid raises
 * ContentSizeChanged, for example after its debug section appears, the stack is marked dirty and
 * the page is laid out again.
 */
using System.Collections.Generic;
using VelbeVik.Base.GenericView;
using VelbeVik.Services.Language;

namespace VelbeVik.SubViews.Settings {
    public class SettingsView : BindableContextBase<SettingsViewModel> {
        public override IEnumerable<string> Path => new[] { "Settings_Title".Localize() };

        protected override void AddContent() {
            AutomationId = "SettingsView";

            var innerContent = new SettingsGrid();
            innerContent.ContentSizeChanged += (sender, args) => {
                ScrollerStackBase.MakeDirty();
                ForceLayout();
            };
            ScrollerStackBase.Children.Add(innerContent);
        }
    }
}
