using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Input;

namespace VelbeVik.Services.Utilities
{
    /// <summary>
    /// Implements ICommand for relaying a strongly-typed parameter.
    /// </summary>
    /// <typeparam name="T">The type of the command parameter.</typeparam>
    [DebuggerStepThrough]
    public sealed class DelegateCommand<T> : DelegateCommand
    {
        /// <summary>
        /// A parameter of the wrong type makes Execute do nothing instead of throwing on the cast.
        /// </summary>
        public DelegateCommand(Action<T> execute)
            : base(o =>
            {
                if (!IsValidParameter(o))
                    return;
                execute((T)o);
            })
        {
            if (execute == null)
            {
                throw new ArgumentNullException(nameof(execute));
            }
        }

        public DelegateCommand(Action<T> execute, Func<T, bool> canExecute)
            : base(o =>
                {
                    if (!IsValidParameter(o))
                        return;
                    execute((T)o);
                },
                o => IsValidParameter(o) && canExecute((T)o))
        {
            if (execute == null)
            {
                throw new ArgumentNullException(nameof(execute));
            }

            if (canExecute == null)
            {
                throw new ArgumentNullException(nameof(canExecute));
            }
        }

        private static bool IsValidParameter(object o)
        {
            if (o == null)
            {
                // allows command with Nullable type or reference type parameters to execute if value is not passed in to the command 
                var type = typeof(T);
                var nullableUnderlyingType = Nullable.GetUnderlyingType(type);
                if (nullableUnderlyingType != null)
                    return true;
                // A null for a non-nullable value type is invalid, since the cast to T would fail.
                return !type.GetTypeInfo().IsValueType;
            }
            // Exact type test: a boxed int does not pass for a long T.
            return o is T;
        }
    }
}
