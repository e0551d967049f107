/*
 * A page hosting swappable ContentView content. The alias pins ContentView to the app's own type
 * rather than the Xamarin.Forms one that the other import also brings in.
 */
using VelbeVik.Base.GenericView;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using ContentView = VelbeVik.Base.GenericView.ContentView;

namespace VelbeVik.Pages.Base
{
    public interface INavigablePage
    {
        INavigation Navigation { get; }
        void RefreshView(ContentView newView);
        void SetStartView(ContentView newView);
        Task SwitchView(ContentView newView, bool forward, Func<Task> beforeViewAction = null);
    }
}
