/*
 * Contract behind AuthenticationManagerGateway, supplied through its Initialize method.
 */
namespace DRAVEVIO.DRASALIN.Common.Gateways.Interfaces
{
    public interface IAuthGatewayService
    {
        bool IsLoggedIn();

        string AuthenticatedUserId();

        bool IsLoggedInternal();
    }
}
