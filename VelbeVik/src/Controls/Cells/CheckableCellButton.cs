/*
 * A cell button that toggles a checked state on each click, swapping its icon, and afterwards
 * raises Checked or UnChecked through a weak event manager keyed by event name. A separate
 * IsSelected flag only switches the background colour. Setting IsChecked from code changes the
 * icon but raises no event; only ClickAction raises events.
 */
using System;
using VelbeVik.Controls.AZView;
using VelbeVik.Controls.BasicControls;
using VelbeVik.Controls.ControlsBase;
using VelbeVik.Services.Utilities;
using VelbeVik.Utilities.Image;
using VelbeVik.Utilities.Layout;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using DRAVEVIO.DRASALIN.Common.Utilities;
using SkiaSharp.Views.Forms;
using VelbeVik.Navigator;
using VelbeVik.Services.Navigation;
using VelbeVik.SubViews.Base;
using Xamarin.Forms;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;

namespace VelbeVik.Controls.Cells
{
    public class CheckableCellButton : AZViewCellButton
    {
        private bool _isChecked;
        private bool _isSelected;
        protected readonly ConnectWeakEventManager EventManager;
        protected readonly ImageProxy CheckedIcon = SvgImageProvider.SelectedMarkImageSource;
        protected readonly ImageProxy UnCheckedIcon = SvgImageProvider.SelectedMarkInactiveImageSource;

        public CheckableCellButton()
        {
            // on cells we don't want any separator indent
            SeparatorMargin = 0;

            // The icon is assigned directly because _isChecked already starts false, so the
            // IsChecked setter would return early and never set it.
            Icon = UnCheckedIcon;
            _isChecked = false;
            EventManager = new ConnectWeakEventManager();

            // Clicks reach ClickAction only through this command. Assigning another Command
            // bypasses both the toggling and the events.
            Command = new DelegateCommand(ClickAction);
        }

        public virtual bool IsChecked
        {
            get => _isChecked;
            set
            {
                if (_isChecked == value)
                {
                    return;
                }

                _isChecked = value;
                Icon = _isChecked ? CheckedIcon : UnCheckedIcon;
            }
        }

        public virtual bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (_isSelected == value)
                {
                    return;
                }

                _isSelected = value;
                BackgroundColor = _isSelected ? Colors.CheckableCellButtonSelectedColor() : Colors.CheckableCellButtonColor();
            }
        }

        public event EventHandler Checked
        {
            add => EventManager.WeakSubscribe(value, "Checked");
            // Removal passes the handler's Target object, not the delegate itself.
            remove => EventManager.Unsubscribe(value.Target, "Checked");
        }

        public event EventHandler UnChecked
        {
            add => EventManager.WeakSubscribe(value, "UnChecked");
            remove => EventManager.Unsubscribe(value.Target, "UnChecked");
        }

        protected virtual void ClickAction()
        {
            IsChecked = !IsChecked;
            // IsChecked is read after toggling, so a click that checks raises Checked and a click
            // that unchecks raises UnChecked, with this button as sender.
            EventManager.InvokeHandlers(IsChecked ? "Checked" : "UnChecked", this);
        }
    }
}
