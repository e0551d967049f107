/*
 * Row data for one attribute in the filter list, carrying its checked and selected state and
 * raising CheckChanged or SelectChanged through one shared weak event manager. Check and UnCheck
 * always notify, while Select and UnSelect notify only when the selected state actually flips.
 */
namespace VelbeVik.SubViews.Products.SubProduct
{
    using System;
    using DRAVEVIO.DRASALIN.Common.Utilities;
    using VelbeVik.Services.Pis;
    using VelbeVik.Services.Utilities;

    public class SubProductFilterAttribViewItem
    {
        /// <summary>
        /// Backs both events; handlers are invoked by event name, so the two events stay separate
        /// inside one manager.
        /// </summary>
        private readonly ConnectWeakEventManager _eventManager;

        public SubProductFilterAttribViewItem()
        {
            _eventManager = new ConnectWeakEventManager();
            IsSelected = false;
        }

        public bool IsChecked { get; set; }

        public bool IsSelected { get; set; }

        public SubProductAttributeInfo Attribute { get; set; }

        public DelegateCommand SelectAttribCommand { get; set; }

        public event EventHandler<bool> CheckChanged
        {
            add => _eventManager.WeakSubscribe(value);
            // Removal is keyed on the handler's target object rather than on the delegate itself.
            remove => _eventManager.Unsubscribe(value.Target);
        }

        public event EventHandler<bool> SelectChanged
        {
            add => _eventManager.WeakSubscribe(value);
            remove => _eventManager.Unsubscribe(value.Target);
        }

        public void Check()
        {
            IsChecked = true;
            _eventManager.InvokeHandlers(nameof(CheckChanged), this, true);
        }

        public void UnCheck()
        {
            IsChecked = false;
            _eventManager.InvokeHandlers(nameof(CheckChanged), this, false);
        }

        public void Select()
        {
            // Remembering the previous value lets a repeated Select on an already selected item
            // pass without raising SelectChanged.
            var old = IsSelected;
            IsSelected = true;
            if (old != IsSelected)
            {
                _eventManager.InvokeHandlers(nameof(SelectChanged), this, IsSelected);
            }
        }

        public void UnSelect()
        {
            var old = IsSelected;
            IsSelected = false;
            if (old != IsSelected)
            {
                _eventManager.InvokeHandlers(nameof(SelectChanged), this, IsSelected);
            }
        }
    }
}
