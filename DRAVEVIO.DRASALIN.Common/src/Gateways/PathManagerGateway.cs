/*
 * Forwards path queries to the IPathGatewayService given to _initialize. With no service set, both
 * methods throw NullReferenceException.
 */
using DRAVEVIO.DRASALIN.Common.Gateways.Interfaces;
using Newtonsoft.Json;

namespace DRAVEVIO.DRASALIN.Common.Gateways
{
    public static class PathManagerGateway
    {
        private static IPathGatewayService _pathService;

        public static void _initialize(IPathGatewayService pathService)
        {
            _pathService = pathService;
        }

        public static string GetApplicationPath()
        {
            return _pathService.GetApplicationPath();
        }

        public static string GetLocalApplicationDataPath()
        {
            return _pathService.GetLocalApplicationDataPath();
        }
    }
}
