/*
 * Sends one request per MakeRequest call to the stored endpoint and returns the whole response
 * body as text; endpoint and verb are fixed per instance.
 */
using System.IO;
using System.Net;

namespace valvivex.it.AIS.Services.Clients
{
    /// <summary>
    /// Client REST: richiede endpoint + percorso e restituisce il corpo della risposta.
    /// </summary>
    internal class RestClient
    {
        string _endpoint;
        HttpVerb _method;

        public RestClient(string endpoint, HttpVerb method)
        {
            _endpoint = endpoint;
            _method = method;
        }

        public string MakeRequest(string parameters)
        {
            // The parameters are appended as they are, with no escaping or separator, so they must
            // carry any leading slash or question mark the address needs.
            var request = (HttpWebRequest)WebRequest.Create(_endpoint + parameters);
            request.Method = _method.ToString();
            // GetResponse throws a WebException for an error status, so the caller gets no body in
            // that case.
            using (var response = (HttpWebResponse)request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
