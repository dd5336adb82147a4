/*
 * Defines the reply message, serialized as XML by DataContractSerializer under the same contract
 * namespace as the request. A response echoes the action and reference ID, reports a result and a
 * parameter, and carries two slot collections, one for messages and one for errors. Static
 * factories read a response, or a subclass T, from a stream or an XML string. Instance methods
 * write it back as an XML reader or a UTF-8 string.
 */
using System;
using System.Text;
using System.Runtime.Serialization;
using System.IO;
using System.Xml;

namespace valvivex.it.AIS.Connector.Model
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
    public class AISresponse
    {
        public AISresponse()
        {
            messages = new SlotCollection();
            // Both collections start empty, so a new response reports no errors until one is
            // added. After deserialization they hold whatever the XML carried, because
            // constructors are not run.
            errors = new SlotCollection();
        }

        [DataMember]
        public string Action { get; set; }
        [DataMember]
        public string Result { get; set; }
        [DataMember]
        public string ReferenceID { get; set; }
        [DataMember]
        public string Parameter { get; set; }

        private SlotCollection messages;
        [DataMember(IsRequired = false)]
        public SlotCollection Messages { get { return messages; } set { messages = value; } }

        private SlotCollection errors;
        /// <summary>
        /// Collezione di campi di errore restituita al chiamante del webservice.
        /// Contiene la lista dei messaggi di errore restituita da DrareFen.Integra o vuota se non c'è stato nessun errore.
        /// </summary>
        [DataMember(IsRequired = false)]
        public SlotCollection Errors
        {
            get { return errors; }
            set { errors = value; }
        }

        private MemoryStream ms;

        public static T CreateFromStream<T>(Stream s) where T : AISresponse
        {
            // Rewinds before reading, so the stream must support seeking.
            s.Position = 0;
            System.Runtime.Serialization.DataContractSerializer serializer = new System.Runtime.Serialization.DataContractSerializer(typeof(T));
            return (T)serializer.ReadObject(s);
        }

        public static T CreateFromXml<T>(string s) where T : AISresponse
        {
            XmlReader r = XmlReader.Create(new System.IO.StringReader(s));
            System.Runtime.Serialization.DataContractSerializer serializer = new System.Runtime.Serialization.DataContractSerializer(typeof(T));
            return (T)serializer.ReadObject(r);
        }

        public XmlReader GetReader()
        {
            // The stream is kept in a field because the returned reader reads from it after the
            // method returns. A later call to either writer method replaces it.
            ms = new MemoryStream();
            System.Runtime.Serialization.DataContractSerializer serializer = new System.Runtime.Serialization.DataContractSerializer(this.GetType());
            serializer.WriteObject(ms, this);
            ms.Position = 0;
            XmlReader r = XmlReader.Create(ms);
            return r;
        }

        public string ToXmlString()
        {
            ms = new MemoryStream();
            System.Runtime.Serialization.DataContractSerializer serializer = new System.Runtime.Serialization.DataContractSerializer(this.GetType());
            serializer.WriteObject(ms, this);
            ms.Position = 0;
            // The serializer writes UTF-8 to the stream, so the bytes are decoded with that same
            // encoding.
            return Encoding.UTF8.GetString(ms.ToArray());
        }
    }
}
