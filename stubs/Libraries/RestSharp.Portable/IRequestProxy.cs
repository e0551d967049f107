// Stand-in for RestSharp.Portable (not served): the IRequestProxy contract that 005's WebProxyToRequestProxyAdapter implements.
using System;
using System.Net;

namespace RestSharp.Portable
{
    public interface IRequestProxy
    {
        ICredentials Credentials { get; set; }

        Uri GetProxy(Uri destination);

        bool IsBypassed(Uri host);
    }
}
