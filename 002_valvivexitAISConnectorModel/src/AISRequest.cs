/*
 * Defines the request message, which is exchanged as XML through DataContractSerializer under the
 * same contract namespace as the response and slot types. A request carries an action name, a
 * reference ID, a callback and a collection of key/value message slots. Static factories rebuild a
 * request, or a subclass T, from a stream or an XML string. Instance methods write it back out as
 * an XML reader or a UTF-8 string.
 */
using System;
using System.Text;
using System.Runtime.Serialization;
using System.IO;
using System.Xml;

namespace valvivex.it.AIS.Connector.Model
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
    public class AISrequest
    {

        public AISrequest()
        {
            // Starts with an empty collection so Messages is non-null on a new request. A
            // deserialized request holds whatever the XML carried, because DataContractSerializer
            // does not run constructors.
            messages = new SlotCollection();
        }

        [DataMember]
        public string Action { get; set; }

        [DataMember]
        public string ReferenceID { get; set; }

        [DataMember]
        public string Callback { get; set; }

        private SlotCollection messages;
        [DataMember(IsRequired = false)]
        public SlotCollection Messages
        {
            get { return messages; }
            set { messages = value; }
        }

        private MemoryStream ms;
        public static T CreateFromStream<T>(Stream s) where T : AISrequest
        {
            // Rewinds before reading, so the stream must be seekable, and one the caller has just
            // written can be passed without resetting it.
            s.Position = 0;
            System.Runtime.Serialization.DataContractSerializer serializer = new System.Runtime.Serialization.DataContractSerializer(typeof(T));
            return (T)serializer.ReadObject(s);
        }

        public static T CreateFromXml<T>(string s) where T : AISrequest
        {
            XmlReader r = XmlReader.Create(new System.IO.StringReader(s));
            System.Runtime.Serialization.DataContractSerializer serializer = new System.Runtime.Serialization.DataContractSerializer(typeof(T));
            return (T)serializer.ReadObject(r);
        }

        public XmlReader GetReader()
        {
            // The stream is kept in a field because the returned reader keeps reading from it
            // after this method returns. Each call to either writer method replaces the previous
            // stream.
            ms = new MemoryStream();
            // Uses the runtime type, so a subclass is written under its own contract.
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
            return Encoding.UTF8.GetString(ms.ToArray());
        }

        
    }
}
