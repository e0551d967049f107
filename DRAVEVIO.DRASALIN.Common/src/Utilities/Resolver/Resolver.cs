using System;

namespace DRAVEVIO.DRASALIN.Common.Utilities.Resolver
{
    /// <summary>
    /// Static access to the container. SetResolver must run before the first Resolve.
    /// </summary>
    public static class Resolver
    {
        private static IResolver _resolver;

        public static void SetResolver(IResolver resolver)
        {
            _resolver = resolver;
        }

        public static T Resolve<T>() where T : class
        {
            return _resolver.Resolve<T>();
        }

        public static object Resolve(Type type)
        {
            return _resolver.Resolve(type);
        }
    }
}
