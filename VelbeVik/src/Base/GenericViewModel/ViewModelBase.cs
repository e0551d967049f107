/*
 * Base view model giving subclasses property-change notification, shared services and empty
 * lifecycle hooks to override. Services come from Resolver in the parameterless constructor or are
 * passed to the other one. TriggerPageReady is the public entry that forwards to the overridable
 * OnPageReady. Scroll position is kept as a bindable property, and a separate event relays it
 * through the weak event manager.
 */
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.Utilities.Messaging;
using VelbeVik.Utilities;
using DRAVEVIO.DRASALIN.Common.Utilities;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace VelbeVik.Base.GenericViewModel
{
    public class ViewModelBase : INotifyPropertyChanged
    {
        protected readonly IUnitOfWorkFactory UnitOfWorkFactory;
        protected readonly IPopupManager PopupManager;
        protected readonly ConnectWeakEventManager WeakEventManager;

        #region LifeCycle Methods
        public ViewModelBase()
        {
            UnitOfWorkFactory = Resolver.Resolve<IUnitOfWorkFactory>();
            PopupManager = Resolver.Resolve<IPopupManager>();
            WeakEventManager = new ConnectWeakEventManager();
        }

        public ViewModelBase(IUnitOfWorkFactory unitOfWorkFactory, IPopupManager popupManager)
        {
            UnitOfWorkFactory = unitOfWorkFactory;
            PopupManager = popupManager;

            WeakEventManager = new ConnectWeakEventManager();
        }

        public void TriggerPageReady()
        {
            OnPageReady();
        }

        protected virtual void OnPageReady()
        {
        }
        #endregion LifeCycle Methods

        #region Life Cycle Methods
        public Xamarin.Forms.INavigation Navigation
        {
            get;
            set;
        }

        public virtual void OnViewAppearing()
        {
        }
        public virtual void OnViewDisappearing()
        {
        }

        public virtual void OnViewRemoved()
        {
        }

        int _scrollPosition;
        public int ScrollPosition
        {
            get { return _scrollPosition; }
            set
            {
                // This setter raises PropertyChanged on every assignment, even for an unchanged
                // value, unlike Set below.
                _scrollPosition = value;
                RaisePropertyChanged(nameof(ScrollPosition));
            }
        }

        public event EventHandler<int> UpdateScrollPosition
        {
            // Handlers are registered with WeakEventManager under the event name. Removal passes
            // the handler's target object and that name, not the delegate itself.
            add { WeakEventManager.WeakSubscribe(value); }
            remove { WeakEventManager.Unsubscribe(value.Target, nameof(UpdateScrollPosition)); }
        }

        /// <summary>
        /// Setting ScrollPosition does not fire this event, so callers must invoke this method for
        /// subscribers to receive the current value.
        /// </summary>
        public void RaiseUpdateScrollPosition() => WeakEventManager.InvokeHandlers(nameof(UpdateScrollPosition), this, ScrollPosition);
        #endregion Life Cycle Methods
        #region INotifyPropertyChanged Implementation
        public event PropertyChangedEventHandler PropertyChanged;
        public void RaisePropertyChanged(string propertyName)
        {
            // With no subscribers, the null-conditional call does nothing.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public void RaisePropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            PropertyChanged.Raise(propertyExpression);
        }

        /// <summary>
        /// Compares with the default equality comparer. For example, if field is 5 and value is 5,
        /// it returns false and raises nothing. If value is 6, field becomes 6, PropertyChanged
        /// fires for the calling property's name, and it returns true.
        /// </summary>
        protected bool Set<T>(ref T field, T value, [CallerMemberName]string propertyName = "")
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            field = value;
            RaisePropertyChanged(propertyName);

            return true;
        }
        #endregion INotifyPropertyChanged Implementation
    }
}
