/*
 * Adapts a .NET IWebProxy to RestSharp.Portable's IRequestProxy. With a null proxy, every host
 * counts as bypassed, GetProxy and Credentials return null, and setting Credentials does nothing.
 */
namespace VelbeVik.Services.Utilities.Http
{
    using System;
    using System.Net;
    using RestSharp.Portable;

    public class WebProxyToRequestProxyAdapter : IRequestProxy
    {
        private readonly IWebProxy _proxy;
        public ICredentials Credentials { get => _proxy?.Credentials; set { if (_proxy != null) _proxy.Credentials = value; } }

        public WebProxyToRequestProxyAdapter(IWebProxy proxy) => _proxy = proxy;
        public Uri GetProxy(Uri destination) => _proxy?.GetProxy(destination);
        public bool IsBypassed(Uri host) => _proxy == null ? true : _proxy.IsBypassed(host);
    }
}
