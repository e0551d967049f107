/*
 * Base for pages driven by the navigator: view switching is left abstract to subclasses, while
 * this class fires the view model's page-ready hook when the binding context changes, shows and
 * dismisses pop-outs through a PopOutLayout root, and turns the back button into closing a modal.
 * The _popOutVisible flag links InflatePopOut, DismissPopOut and CloseCurrentPopup.
 */
using System;
using System.Threading.Tasks;
using VelbeVik.Base.GenericView;
using VelbeVik.Base.GenericViewModel;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Controls.PopOutMenu;
using VelbeVik.Controls.PopOutMenu.Views;
using VelbeVik.Navigator;
using VelbeVik.Services.Utilities.Messaging;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using Xamarin.Forms;
using ContentView = VelbeVik.Base.GenericView.ContentView;

namespace VelbeVik.Pages.Base;

public abstract class NavigablePage : PageBase, INavigablePage
{
    /// <summary>
    /// Once SuppressOnViewReady sets it, nothing here clears it, so every later binding-context
    /// change also skips TriggerPageReady.
    /// </summary>
    private bool _suppressViewReady;
    private bool _popOutVisible;

    public abstract void RefreshView(ContentView newView);

    public abstract void SetStartView(ContentView newView);

    public abstract Task SwitchView(ContentView newView, bool forward, Func<Task> beforeViewAction = null);
    
    
    public void SuppressOnViewReady()
    {
        this._suppressViewReady = true;
    }

    protected override void OnBindingContextChanged()
    {
        base.OnBindingContextChanged();
        if (!this._suppressViewReady)
        {
            (BindingContext as ViewModelBase)?.TriggerPageReady();
        }
    }

    public async Task InflatePopOut<TPopOutContext, TStrategy>(TPopOutContext context, Point hintPoint)
        where TPopOutContext : IPopOutContext
        where TStrategy : IPopOutInflationStrategy, new()
    {
        PopOutLayout refPopOutLayout;
        // Pop-outs need the page Content itself to be a PopOutLayout; any other content throws.
        if ((refPopOutLayout = GetPopOutLayout()) == null)
        {
            throw new InvalidOperationException("Root layout has to of type PopOutLayout in order to use inflate");
        }

        var popOutView = PopOutFactory.CreatePopOutView<TPopOutContext>(new TStrategy());
        popOutView.BindingContext = context;

        refPopOutLayout.PopOutView = popOutView;
        await refPopOutLayout.InflatePopup(Bounds, hintPoint);

        // Set only after inflation completes, so a failed InflatePopup leaves the page marked as
        // having no pop-out.
        _popOutVisible = true;
    }

    public async Task InflatePopOut<TPopOutContext, TStrategy>(TPopOutContext context)
        where TPopOutContext : IPopOutContext
        where TStrategy : IPopOutInflationStrategy, new()
    {
        // Hints at the page centre; for example, a 400 by 800 page gives the point (200, 400).
        await InflatePopOut<TPopOutContext, TStrategy>(context, new Point(Width / 2, Height / 2));
    }

    private PopOutLayout GetPopOutLayout()
    {
        return Content as PopOutLayout;
    }

    public void DismissPopOut()
    {
        GetPopOutLayout()?.DismissPopOut();
        _popOutVisible = false;
    }

    public virtual Task<bool> CloseCurrentPopup()
    {
        // The result reports whether a pop-out was open and has now been dismissed; false means
        // nothing was closed.
        var dismissPopOut = _popOutVisible;
        if (dismissPopOut)
        {
            DismissPopOut();
        }

        return Task.FromResult(dismissPopOut);
    }

    protected override bool OnBackButtonPressed()
    {
        var navigator = Resolver.Resolve<INavigator>();
        navigator.CloseModal();
        navigator.IsBackButtonPressHandled = true;
        // Returning true stops Xamarin.Forms from running its default back behaviour, and the
        // navigator's flag records that the press was consumed.
        return true;
    }

    Xamarin.Forms.INavigation INavigablePage.Navigation => this.Navigation;
}
