/*
 * Generic list base for the model's collections, adding XML round-tripping through the data
 * contract serializer. ToXmlString serializes the runtime type, so a subclass is written under its
 * own contract. CreateFromXml reads XML back as the generic base type.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;

using System.IO;
using valvivex.Integra.Model.CustomTypes;
using valvivex.Integra.Model.AttiClinici.Partecipanti;

namespace valvivex.Integra.Model.Liste
{
    [CollectionDataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
    public class IntegraList<T> : List<T>
    {
        /// <summary>
        /// Always reads as IntegraList&lt;T&gt;, whatever the root's name, so XML written by a
        /// subclass through ToXmlString loads here too.
        /// </summary>
        public static IntegraList<T> CreateFromXml(string xml)
        {
            XmlReader r = XmlReader.Create(new System.IO.StringReader(xml));
            DataContractSerializer serializer = new DataContractSerializer(typeof(IntegraList<T>));
            // The object returned is a plain IntegraList<T> even when the XML came from a
            // subclass, so casting it to AttoClinicoCollection, for example, throws
            // InvalidCastException.
            IntegraList<T> newObj = (IntegraList<T>)serializer.ReadObject(r, false);
            return newObj;
        }

        public string ToXmlString()
        {
            MemoryStream ms = new MemoryStream();
            DataContractSerializer serializer = new DataContractSerializer(this.GetType());
            serializer.WriteObject(ms, this);
            ms.Position = 0;
            // ToArray returns the whole buffer whatever the stream position, and the bytes are the
            // serializer's default UTF-8 output.
            return System.Text.Encoding.UTF8.GetString(ms.ToArray());
        }
    }
}
