/*
 * Names the four HTTP methods available to the service clients.
 */
namespace valvivex.it.AIS.Services.Clients
{
    internal enum HttpVerb
    {
        GET,
        POST,
        PUT,
        DELETE
    }
}
