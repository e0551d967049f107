/*
 * Binds a cell to a ContextMenuViewItem<TItem> and forwards check-button events and
 * appear/disappear events to a shared ContextMenuCellBaseImpl, which does the actual work. The
 * cell itself only filters the binding context and decides when the core subscribes.
 */
using System;
using Xamarin.Forms;

namespace VelbeVik.Base.ContextMenu
{
  public abstract class ContextMenuCellBase<TItem> : GenericCell.ViewCellBase
    where TItem : class
  {
    private readonly ContextMenuCellBaseImpl<TItem> _core;

    protected ContextMenuCellBase()
    {
      // The lambda defers reading the abstract CheckButton until the core asks for it, so a
      // subclass need not have created its button during this base constructor.
      _core = new ContextMenuCellBaseImpl<TItem>(() => CheckButton);
    }

    protected abstract ICheckButton CheckButton { get; }

    protected override void OnBindingContextChanged()
    {
      base.OnBindingContextChanged();
      // A null binding context, or one of any other type, is ignored and the core is not called.
      if (!(BindingContext is ContextMenuViewItem<TItem> item)) return;
      _core.BindToContext(item);
    }

    public void BindToContextExpandableCell(ContextMenuViewItem<TItem> context)
    {
      _core.BindToContextExpandableCell(context);
    }

    protected virtual void OnSelectButtonEnabledChanged(object sender, bool isEnabled)
    {
      // Goes to the same core handler as OnCheckButtonEnabledChanged.
      _core.OnCheckButtonEnabledChanged(sender, isEnabled);
    }

    protected virtual void OnCheckingChanged(object sender, bool isChecked)
    {
      _core.OnCheckingChanged(sender, isChecked);
    }

    protected virtual void OnCheckButtonEnabledChanged(object sender, bool isEnabled)
    {
      _core.OnCheckButtonEnabledChanged(sender, isEnabled);
    }

    protected override void OnAppearing()
    {
      base.OnAppearing();
      // On UWP no subscription is made here. On other platforms, Subscribe here is paired with
      // Unsubscribe in OnDisappearing for the current item.
      if (Device.RuntimePlatform == Device.UWP) return;
      if (BindingContext is ContextMenuViewItem<TItem> item) _core.Subscribe(item);
    }

    protected override void OnDisappearing()
    {
      base.OnDisappearing();
      if (Device.RuntimePlatform == Device.UWP) return;
      if (BindingContext is ContextMenuViewItem<TItem> item) _core.Unsubscribe(item);
    }
  }
}
