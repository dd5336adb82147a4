/*
 * A list of Appuntamento that converts to and from XML with the data contract serializer.
 * CreateFromXml reads a document whose root matches this collection's contract. ToXmlString writes
 * the runtime type and decodes the bytes as UTF-8.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.IO;
using System.Runtime.Serialization;
using valvivex.Integra.Model.CustomTypes;

namespace valvivex.Integra.Model.Liste 
{
    public class AppuntamentoCollection : List<Appuntamento>
    {
        public static AppuntamentoCollection CreateFromXml(string xml)
        {
            XmlReader r = XmlReader.Create(new System.IO.StringReader(xml));
            DataContractSerializer serializer = new DataContractSerializer(typeof(AppuntamentoCollection));
            // This ReadObject overload checks the root element name, so XML written for another
            // collection type is rejected with an exception.
            AppuntamentoCollection newObj = (AppuntamentoCollection)serializer.ReadObject(r);
            return newObj;
        }

        public string ToXmlString()
        {
            MemoryStream ms = new MemoryStream();
            DataContractSerializer serializer = new DataContractSerializer(this.GetType());
            serializer.WriteObject(ms, this);
            ms.Position = 0;
            return System.Text.Encoding.UTF8.GetString(ms.ToArray());
        }
    }
}
