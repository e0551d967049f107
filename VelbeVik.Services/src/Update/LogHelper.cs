/*
 * Exposes one shared SimpleLogger, created when this class is initialized, and writes each given
 * value to it at debug level.
 */
using VelbeVik.Services.Utilities;
using DRAVEVIO.DRASALIN.Common.Interfaces.Managers;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;

namespace VelbeVik.Services.Update
{
    public static class LogHelper
    {
        public static SimpleLogger SimpleLogger = new SimpleLogger();

        public static void UpdateSimpleLog(object o)
        {
           SimpleLogger.Debug(o.ToString());
        }

        public static void UpdateSimpleLog(string str, params object[] parr)
        {
            SimpleLogger.Debug(str.ToString());
        }
    }
}
