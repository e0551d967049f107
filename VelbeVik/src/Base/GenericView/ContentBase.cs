using System.Collections.Generic;
using Xamarin.Forms;
namespace VelbeVik.Base.GenericView
{
    /// <summary>
    /// Base content view - created for preventing layout refreshes.
    /// </summary>
    public abstract class ContentBase
        : ContentView
    {
        /// <summary>
        /// Child measure invalidations are swallowed so that children changing size do not trigger
        /// a relayout of this view.
        /// </summary>
        protected sealed override void OnChildMeasureInvalidated()
        {
            return;
        }

        /// <summary>
        /// Navigation path format
        /// Ex: ["Platform", "name of platform", "Material", "Document overview", "Document", {guid}, "Details"];
        /// </summary>
        public virtual IEnumerable<string> Path
        {
            get
            {
                // Placeholder path returned unless a subclass overrides it.
                return new[] { "XXX" };
            }
        }
    }
}
