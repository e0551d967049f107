/*
 * Where a request parameter goes: query string, URL segment, header, body or JSON body.
 */
namespace VelbeVik.Services.Utilities.Http
{
    public enum ParameterType
    {
        Querystring,

        UrlSegment,

        HttpHeader,

        RequestBody,

        JsonBody
    }
}
