/*
 * Applies the same forwarding to ContextMenuCellBaseImpl as ContextMenuCellBase, but on a
 * drag-and-drop cell base, and has no public method for binding an expandable cell.
 */
using System;
using Xamarin.Forms;

namespace VelbeVik.Base.ContextMenu
{
  public abstract class ContextMenuDraggableCellBase<TItem> : GenericCell.DragAndDropViewCell
    where TItem : class
  {
    private readonly ContextMenuCellBaseImpl<TItem> _core;

    protected ContextMenuDraggableCellBase()
    {
      // Reading CheckButton through a lambda postpones the abstract property call until the core
      // needs the button, rather than during this constructor.
      _core = new ContextMenuCellBaseImpl<TItem>(() => CheckButton);
    }

    protected abstract ICheckButton CheckButton { get; }

    protected override void OnBindingContextChanged()
    {
      base.OnBindingContextChanged();
      // Contexts that are not ContextMenuViewItem<TItem>, including null, never reach the core.
      if (!(BindingContext is ContextMenuViewItem<TItem> item)) return;
      _core.BindToContext(item);
    }

    protected virtual void OnSelectButtonEnabledChanged(object sender, bool isEnabled)
    {
      // Same core handler as OnCheckButtonEnabledChanged below.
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
      if (Device.RuntimePlatform == Device.UWP) return;
      if (BindingContext is ContextMenuViewItem<TItem> item) _core.Subscribe(item);
    }

    protected override void OnDisappearing()
    {
      base.OnDisappearing();
      // Skipped on UWP, matching OnAppearing, so Unsubscribe runs only on platforms where
      // Subscribe ran.
      if (Device.RuntimePlatform == Device.UWP) return;
      if (BindingContext is ContextMenuViewItem<TItem> item) _core.Unsubscribe(item);
    }
  }
}
