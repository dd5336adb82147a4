/*
 * Client for a personnel REST endpoint. Each call builds a query string under the base address,
 * sends it as a GET through RestClient, and for reads takes the text from the XML reply. The base
 * address comes from Context.Services["PersonnelService"] unless the caller passes one.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml;

namespace valvivex.it.AIS.Services.Clients
{
    class PersonnelServiceClient
    {
        /// <summary>
        /// Both constructors overwrite this initial value.
        /// </summary>
        string _ep = "https://services.example/AIS/PersonnelService.svc"; 
        
        public PersonnelServiceClient()
        {
            _ep = valvivex.it.AIS.Connector.Common.Context.Services["PersonnelService"];
        }

        public PersonnelServiceClient(string endpoint)
        {
            _ep = endpoint;
        }

        public string GetInfo(Guid userUID, string fiscalCode, string keyData)
        {
            var wrq = new RestClient(_ep, HttpVerb.GET);
            
            StringBuilder param = new StringBuilder();
            param.Append("/getUserDetail?");
            param.Append("userID=" + userUID.ToString());
            // Key and tax code are URL-encoded. The GUID is not, because its string form has only
            // hex digits and hyphens.
            param.Append("&key=" + System.Net.WebUtility.UrlEncode(keyData));
            param.Append("&taxCode=" + System.Net.WebUtility.UrlEncode(fiscalCode));
            
            string result = wrq.MakeRequest(param.ToString());
            XmlDocument doc = new XmlDocument();
            // With no resolver, the reply cannot load external DTDs or entities.
            doc.XmlResolver = null;
            doc.LoadXml(result);
            XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
            ns.AddNamespace("a", "http://valvivex.it/AIS/Services/");
            // Expects a GetUserDetailResponse root with a GetUserDetailResult child, both in the
            // given namespace. If either is missing, n is null and InnerText throws; IgeaService's
            // callers catch that.
            XmlNode n = doc.SelectSingleNode("a:GetUserDetailResponse/a:GetUserDetailResult", ns);
            
            return n.InnerText;
        }

        T CreateFromXml<T>(string s)
        {
            XmlReader xr = XmlReader.Create(new StringReader(s));
            return CreateFromXmlReader<T>(xr);
        }

        T CreateFromXmlReader<T>(XmlReader xmlReader)
        {
            System.Runtime.Serialization.DataContractSerializer ser = new System.Runtime.Serialization.DataContractSerializer(typeof(T));

            return (T)ser.ReadObject(xmlReader);
        }

        /// <summary>
        /// Also sent as a GET, with the value in the query string. The reply is ignored, so only
        /// transport errors surface.
        /// </summary>
        internal void SetInfo(Guid userUID, string fiscalCode, string keyInfo, string valueInfo)
        {
            var wrq = new RestClient(_ep, HttpVerb.GET);

            StringBuilder param = new StringBuilder();
            param.Append("/setUserDetail?");
            param.Append("userID=" + userUID.ToString());
            param.Append("&taxCode=" + System.Net.WebUtility.UrlEncode(fiscalCode));
            param.Append("&key=" + System.Net.WebUtility.UrlEncode(keyInfo));
            param.Append("&value=" + System.Net.WebUtility.UrlEncode(valueInfo));

            wrq.MakeRequest(param.ToString());
        }
    }
}
