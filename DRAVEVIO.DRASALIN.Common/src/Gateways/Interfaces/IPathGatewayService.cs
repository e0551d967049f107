/*
 * Supplies application and local app-data paths for PathManagerGateway.
 */
namespace DRAVEVIO.DRASALIN.Common.Gateways.Interfaces
{
    public interface IPathGatewayService
    {
        string GetApplicationPath();

        string GetLocalApplicationDataPath();
    }
}
