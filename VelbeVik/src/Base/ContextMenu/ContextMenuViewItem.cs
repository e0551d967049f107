/*
 * Wraps one non-null item for display in a selectable list, exposing text, icon and flag
 * properties whose setters raise a matching event only when the stored value actually changes. A
 * tap goes through ItemClickCommand, which forwards to the owner's ShowItemCommand while selection
 * mode is off. The check command toggles IsChecked and then runs the owner's AddToSelectedCommand
 * or RemoveFromSelectedCommand. Those three owner commands are assigned from outside after
 * construction, and each is skipped while it is still null. Check, UnCheck and SetSelectionMode
 * change state without calling back to the owner.
 */
using System;
using System.Runtime.CompilerServices;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Services.Utilities;

namespace VelbeVik.Base.ContextMenu
{
    public class ContextMenuViewItem<TItem> where TItem : class
    {
        private bool _isChecked;
        private bool _isCheckButtonEnabled;
        private string _text;
        private string _subText;
        private ImageProxy _icon;
        private bool _isIconEnabled;
        private bool _isAvailableOffline;
        private bool _isUpdated;
        private bool _isInternal;

        public ContextMenuViewItem(TItem item)
        {
            Item = item ?? throw new ArgumentNullException(nameof(item));
            // The check button starts enabled; every other flag starts false, and text, subtext
            // and icon start null.
            _isCheckButtonEnabled = true;
        }

        public TItem Item { get; }

        /// <summary>
        /// A new command is built on every read, so its can-execute predicate reads
        /// IsSelectionModeEnabled at that moment and reports false while selection mode is on.
        /// </summary>
        public DelegateCommand ItemClickCommand => new DelegateCommand(ShowItemAction, () => !IsSelectionModeEnabled);
        public DelegateCommand CheckCommand => new DelegateCommand(CheckAction);
        /// <summary>
        /// The owning list sets this; the getter is protected, so only this class and its
        /// subclasses can invoke it.
        /// </summary>
        public DelegateCommand ShowItemCommand { protected get; set; }
        public DelegateCommand AddToSelectedCommand { protected get; set; }
        public DelegateCommand RemoveFromSelectedCommand { protected get; set; }

        public event EventHandler<bool> CheckingChanged;
        public event EventHandler<bool> CheckButtonEnabledChanged;
        public event EventHandler<bool> SelectionModeChanged;
        public event EventHandler TextChanged;
        public event EventHandler SubTextChanged;
        public event EventHandler IconChanged;
        public event EventHandler IconEnabledChanged;
        public event EventHandler IsAvailableOfflineChanged;
        public event EventHandler IsUpdatedChanged;
        public event EventHandler IsInternalChanged;
        /// <summary>
        /// These change only the check mark and raise CheckingChanged; unlike CheckAction, they do
        /// not run the owner's add or remove command.
        /// </summary>
        public virtual void Check() => IsChecked = true;
        public virtual void UnCheck() => IsChecked = false;

        public void DisableButtons() => IsCheckButtonEnabled = false;
        public void EnableButton() => IsCheckButtonEnabled = true;

        public bool IsChecked
        {
            get => _isChecked;
            protected set
            {
                // Outside code goes through Check and UnCheck; the event fires only on a real
                // change, so checking an already checked item raises nothing.
                var oldValue = _isChecked;
                _isChecked = value;

                if (oldValue != _isChecked)
                {
                    RaiseCheckingChanged();
                }
            }
        }

        public bool IsCheckButtonEnabled
        {
            get => _isCheckButtonEnabled;
            set
            {
                var oldValue = _isCheckButtonEnabled;
                _isCheckButtonEnabled = value;

                if (oldValue != _isCheckButtonEnabled)
                {
                    RaiseCheckButtonEnabledChanged();
                }
            }
        }

        public string Text
        {
            get => _text;
            set
            {
                var oldValue = _text;
                _text = value;

                // String inequality compares contents, so assigning an equal string raises no
                // event.
                if (oldValue != _text)
                {
                    TextChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public string SubText
        {
            get => _subText;
            set
            {
                var oldValue = _subText;
                _subText = value;

                if (oldValue != _subText)
                {
                    SubTextChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public ImageProxy Icon
        {
            get => _icon;
            set
            {
                var oldValue = _icon;
                _icon = value;

                if (oldValue != _icon)
                {
                    IconChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public bool IsIconEnabled
        {
            get => _isIconEnabled;
            set
            {
                var oldValue = _isIconEnabled;
                _isIconEnabled = value;

                if (oldValue != _isIconEnabled)
                {
                    IconEnabledChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public bool IsAvailableOffline
        {
            get => _isAvailableOffline;
            set
            {
                var oldValue = _isAvailableOffline;
                _isAvailableOffline = value;

                if (oldValue != _isAvailableOffline)
                {
                    IsAvailableOfflineChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// This changes only through SetSelectionMode, which also raises SelectionModeChanged.
        /// </summary>
        public bool IsSelectionModeEnabled { get; private set; }

        public bool IsUpdated
        {
            get => _isUpdated;
            set
            {
                var oldValue = _isUpdated;
                _isUpdated = value;

                if (oldValue != _isUpdated)
                {
                    IsUpdatedChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public bool IsInternal
        {
            get => _isInternal;
            set
            {
                var oldValue = _isInternal;
                _isInternal = value;

                if (oldValue != _isInternal)
                {
                    IsInternalChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        protected virtual void RaiseCheckingChanged()
        {
            // Handlers receive the new checked state as the event argument.
            CheckingChanged?.Invoke(this, IsChecked);
        }

        protected virtual void RaiseCheckButtonEnabledChanged()
        {
            CheckButtonEnabledChanged?.Invoke(this, IsCheckButtonEnabled);
        }

        protected virtual void ShowItemAction()
        {
            // This passes the view item itself, not Item, as the command parameter.
            ShowItemCommand?.Execute(this);
        }

        protected virtual void CheckAction()
        {
            // The flag is flipped first, so the owner's command sees the new state; for example,
            // an unchecked item becomes checked and is then passed to AddToSelectedCommand.
            IsChecked = !IsChecked;
            if (IsChecked)
            {
                AddToSelectedCommand?.Execute(this);
            }
            else
            {
                RemoveFromSelectedCommand?.Execute(this);
            }
        }

        public void SetSelectionMode(bool isEnabled)
        {
            // Repeated calls with the same value raise no event.
            if (IsSelectionModeEnabled != isEnabled)
            {
                IsSelectionModeEnabled = isEnabled;
                SelectionModeChanged?.Invoke(this, isEnabled);
            }
        }
    }
}
