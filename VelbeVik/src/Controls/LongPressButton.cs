/*
 * An icon button that runs LongPressCommand with its parameter when a long press is reported and
 * the command can execute.
 */
using VelbeVik.Controls.BasicControls;
using VelbeVik.Services.Utilities;

namespace VelbeVik.Controls
{
    public class LongPressButton : IconButton
    {
        public DelegateCommand LongPressCommand { get; set; }

        public object LongPressCommandParameter { get; set; }

        public virtual bool OnLongPress()
        {
            if (LongPressCommand == null || !LongPressCommand.CanExecute(LongPressCommandParameter))
            {
                return false;
            }

            LongPressCommand?.Execute(LongPressCommandParameter);
            // Returns false whether or not the command ran, so callers cannot tell the two apart.
            return false;
        }
    }
}
