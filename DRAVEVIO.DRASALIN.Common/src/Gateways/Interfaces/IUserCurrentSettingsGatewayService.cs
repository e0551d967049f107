/*
 * Supplies the user id and the two flags that gate analytics tracking.
 */
namespace DRAVEVIO.DRASALIN.Common.Gateways.Interfaces
{
    public interface IUserCurrentSettingsGatewayService
    {
        string GetUserId();

        bool IsOnProdServer();

        bool IsTestTrackingModeEnabled();
    }
}
