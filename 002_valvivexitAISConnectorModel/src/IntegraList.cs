/*
 * Provides a generic list that can be turned into XML and back with DataContractSerializer.
 * SlotCollection builds on it to hold the slots of requests and responses.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;
using System.IO;
using System.Xml;

namespace valvivex.it.AIS.Connector.Model
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
    public class IntegraList<T> : List<T>
    {
        /// <summary>
        /// crea un'istanza della classe da un xml
        /// </summary>
        public static IntegraList<T> CreateFromXml(string xml)
        {
            XmlReader reader;
            reader = XmlReader.Create(new StringReader(xml));
            // The serializer is built for the closed type IntegraList<T>, so the root element read
            // must match that contract.
            System.Runtime.Serialization.DataContractSerializer serializer = new System.Runtime.Serialization.DataContractSerializer(typeof(IntegraList<T>));
            return (IntegraList<T>)serializer.ReadObject(reader);
        }

        public string ToXmlString()
        {
            MemoryStream ms = new MemoryStream();
            // Uses the runtime type, so a subclass such as SlotCollection is written under its own
            // contract. UTF-8 decoding below matches what the serializer writes to a stream.
            var serializer = new System.Runtime.Serialization.DataContractSerializer(this.GetType());
            serializer.WriteObject(ms, this);
            ms.Position = 0;
            return Encoding.UTF8.GetString(ms.ToArray());
        }
    }
}
