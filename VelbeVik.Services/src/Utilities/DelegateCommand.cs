using System;
using System.Windows.Input;
using System.Diagnostics;
using System.Reflection;
using DRAVEVIO.DRASALIN.Common.Utilities;

namespace VelbeVik.Services.Utilities
{
    /// <summary>
    /// A command that runs a delegate and can optionally be gated by a predicate, which is checked
    /// on every CanExecute call.
    /// </summary>
    [DebuggerStepThrough]
    public class DelegateCommand : ICommand
    {
        private readonly Func<object, bool> _canExecute;
        private readonly Action<object> _execute;
        /// <summary>
        /// CanExecuteChanged subscribers are held through a weak event manager, so a subscribed
        /// view does not keep the command's owners alive.
        /// </summary>
        private readonly WeakEventManager _eventManager = new WeakEventManager();

        public event EventHandler CanExecuteChanged
        {
            add => _eventManager.WeakSubscribe(value);
            // Removing a handler passes only its target, so every handler registered by that same
            // object is removed together.
            remove => _eventManager.Unsubscribe(value.Target);
        }

        public DelegateCommand(Action<object> execute)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
        }

        /// <summary>
        /// The null check runs after the chained constructor, but the lambda only calls execute
        /// later, so a null argument is still rejected before the command can be used.
        /// </summary>
        public DelegateCommand(Action execute)
            : this(o => execute())
        {
            if (execute == null)
                throw new ArgumentNullException(nameof(execute));
        }

        public DelegateCommand(Action<object> execute, Func<object, bool> canExecute)
            : this(execute)
        {
            // The chained constructor has already assigned this field; it is assigned again here
            // so that it can stay readonly alongside _canExecute.
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public DelegateCommand(Action execute, Func<bool> canExecute)
            : this(o => execute(), o => canExecute())
        {
            if (execute == null)
                throw new ArgumentNullException(nameof(execute));
            if (canExecute == null)
                throw new ArgumentNullException(nameof(canExecute));
        }

        /// <summary>
        /// When no predicate was supplied, the command can always execute.
        /// </summary>
        public bool CanExecute(object parameter) => _canExecute == null || _canExecute(parameter);

        public void Execute(object parameter) => _execute(parameter);

        /// <summary>
        /// Raises CanExecuteChanged with this command as the sender, so bound controls check
        /// CanExecute again.
        /// </summary>
        public void ChangeCanExecute() => _eventManager.InvokeHandlers(nameof(CanExecuteChanged), this);
    }

#if DUPLICATE_OF_GENERICIZED
    // This typed variant repeats DelegateCommand<T> in DelegateCommand.Genericized.cs, which is the one built.
    /// <summary>
    /// Typed variant. A parameter of the wrong type is ignored instead of throwing an invalid cast.
    /// </summary>
    [DebuggerStepThrough]
    public sealed class DelegateCommand<T> : DelegateCommand
    {
        public DelegateCommand(Action<T> execute)
            : base(o =>
            {
                // Execute with an unusable parameter returns silently instead of running the
                // action.
                if (!IsValidParameter(o))
                    return;
                execute((T)o);
            })
        {
            if (execute == null)
                throw new ArgumentNullException(nameof(execute));
        }

        public DelegateCommand(Action<T> execute, Func<T, bool> canExecute)
            : base(o =>
            {
                if (!IsValidParameter(o))
                    return;
                execute((T)o);
            }, o => IsValidParameter(o) && canExecute((T)o))
        {
            if (execute == null)
                throw new ArgumentNullException(nameof(execute));
            if (canExecute == null)
                throw new ArgumentNullException(nameof(canExecute));
        }

        /// <summary>
        /// Null is accepted only when T can hold null; for example, null is valid for string or
        /// int?, but not for int.
        /// </summary>
        private static bool IsValidParameter(object o)
        {
            if (o != null)
                return o is T;
            var type = typeof(T);
            if (Nullable.GetUnderlyingType(type) != null)
                return true;
            return !type.GetTypeInfo().IsValueType;
        }
    }
#endif
}
