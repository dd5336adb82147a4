/*
 * A serializable settings record with an optional Scope and a SlotCollection, plus helpers that
 * convert it to and from data contract XML. The static readers are generic over subclasses and
 * build the serializer for T, so the root element must match T's contract. The instance writers
 * use the runtime type, so a subclass round-trips when it is read back as that same subclass.
 */
using System.Linq;
using System.Text;
using System.Runtime.Serialization;
using valvivex.Integra.Model.Liste;
using System.IO;
using System.Xml;
using System.Runtime.Serialization.Json;

namespace valvivex.Integra.Model.Settings
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
    public class SettingsAcc
    {
        //1.100709.1 inserito set/get ed inizializzato tramite il costruttore
        private SlotCollection _slots;
        /// <summary>
        /// Holds the stream from the latest GetReader or ToXmlString call. Each call replaces it,
        /// and a reader returned earlier keeps reading its own stream.
        /// </summary>
        private MemoryStream ms;

        public SettingsAcc()
        {
            //1.100709.1 inizializzazioni dell'oggetto
            _slots = new SlotCollection();
        }

        [DataMember(IsRequired = false)]
        public string Scope { get; set; }

        [DataMember]
        public SlotCollection Slots
        {
            get { return _slots; }
            set { _slots = value; }
        }


        #region Serialize

        public static T CreateFromStream<T>(Stream s) where T : SettingsAcc
        {
            // Rewinds before reading, so the stream must be seekable and is always read from its
            // start, whatever its current position.
            s.Position = 0;
            DataContractSerializer serializer = new DataContractSerializer(typeof(T));
            T widget = (T)serializer.ReadObject(s);
            return widget;
        }

        public static T CreateFromXml<T>(string s) where T : SettingsAcc
        {
            XmlReader r = XmlReader.Create(new StringReader(s));
            DataContractSerializer serializer = new DataContractSerializer(typeof(T));
            T widget = (T)serializer.ReadObject(r);
            return widget;
        }

        public XmlReader GetReader()
        {
            this.ms = new MemoryStream();
            DataContractSerializer serializer = new DataContractSerializer(this.GetType());
            serializer.WriteObject(this.ms, this);
            this.ms.Position = 0;
            return XmlReader.Create(this.ms);
        }

        public string ToXmlString()
        {
            this.ms = new MemoryStream();
            DataContractSerializer serializer = new DataContractSerializer(this.GetType());
            serializer.WriteObject(this.ms, this);
            this.ms.Position = 0;
            return Encoding.UTF8.GetString(this.ms.ToArray());
        }

        #endregion
    }
}
