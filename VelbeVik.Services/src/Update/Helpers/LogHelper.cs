/*
 * Static logging front whose ISimpleLogger is resolved once in the static constructor. Both
 * UpdateSimpleLog overloads write at Debug level, and the params overload logs str without
 * applying parr.
 */
using DRAVEVIO.DRASALIN.Common.Gateways.Interfaces;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;

namespace VelbeVik.Services.Update.Helpers
{
    public static class LogHelper
    {
        public static ISimpleLogger SimpleLogger { get; }
        static LogHelper()
        {
            SimpleLogger = Resolver.Resolve<ISimpleLogger>();
        }

        public static void UpdateSimpleLog(object o)
        {
            // Calls ToString on o, so o must not be null.
            SimpleLogger.Debug(o.ToString());
        }

        public static void UpdateSimpleLog(string str, params object[] parr)
        {
            SimpleLogger.Debug(str);
        }
    }
}
