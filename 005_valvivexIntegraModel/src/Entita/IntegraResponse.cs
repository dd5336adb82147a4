/*
 * IntegraResponse is a data contract with a Result string and two SlotCollections for messages and
 * errors, plus the same XML helpers as Identifiable. The file also defines RecapitoTypeName,
 * string constants for a contact type, and Recapito, a value-and-type pair whose TypeName is a
 * plain string that nothing ties to those constants.
 */
using System.Linq;
using System.Runtime.Serialization;
using System.IO;
using System.Text;
using System.Xml;
using valvivex.Integra.Model.Liste;

namespace valvivex.Integra.Model.Entita
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
    public class IntegraResponse
    {
        public IntegraResponse()
        {
            // Constructors do not run on deserialization, so Messages and Errors come back null
            // when their elements are absent from the XML.
            messages = new SlotCollection();
            errors = new SlotCollection();
        }

        [DataMember]
        public string Result { get; set; }

        private SlotCollection messages;
        [DataMember(IsRequired = false)]
        public SlotCollection Messages
        {
            get { return messages; }
            set { messages = value; }
        }

        private SlotCollection errors;
        [DataMember(IsRequired = false)]
        public SlotCollection Errors
        {
            get { return errors; }
            set { errors = value; }
        }

        private MemoryStream ms;

        /// <summary>
        /// The constraint admits derived response types; the XML root must match typeof(T)'s
        /// contract or ReadObject throws.
        /// </summary>
        public static T CreateFromStream<T>(Stream s) where T : valvivex.Integra.Model.Entita.IntegraResponse
        {
            s.Position = 0;
            var dct = new DataContractSerializer(typeof(T));
            return (T)dct.ReadObject(s);
        }

        public static T CreateFromXml<T>(string s) where T : valvivex.Integra.Model.Entita.IntegraResponse
        {
            var xr = XmlReader.Create(new StringReader(s));
            var dct = new DataContractSerializer(typeof(T));
            return (T)dct.ReadObject(xr);
        }

        public XmlReader GetReader()
        {
            ms = new MemoryStream();
            DataContractSerializer ser = new DataContractSerializer(this.GetType());
            ser.WriteObject(ms, this);
            ms.Position = 0;
            return XmlReader.Create(ms);
        }

        /// <summary>
        /// Reuses the ms field, overwriting the reference GetReader stored, though an earlier
        /// reader keeps its own stream; the serializer's UTF-8 bytes are decoded to a string.
        /// </summary>
        public string ToXmlString()
        {
            ms = new MemoryStream();
            DataContractSerializer ser = new DataContractSerializer(this.GetType());
            ser.WriteObject(ms, this);
            ms.Position = 0;
            return Encoding.UTF8.GetString(ms.ToArray());
        }
    }
    /// <summary>
    /// Definizione del possibile tipo di recapito per un soggetto sanitario.
    /// </summary>
    public static class RecapitoTypeName
    {
        public static readonly string NONSPECIFICATO = "NONSPECIFICATO";
        public static readonly string EMAIL = "EMAIL";
        public static readonly string TELEFONORESIDENZA = "TELEFONORESIDENZA";
        public static readonly string TELEFONODOMICILIO = "TELEFONODOMICILIO";
        public static readonly string TELEFONOUFFICIO = "TELEFONOUFFICIO";
        public static readonly string TELEFONOCELLULARE = "TELEFONOCELLULARE";
        public static readonly string FAX = "FAX";
        public static readonly string PEC = "PEC";
    }

    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
    public class Recapito
    {
        public Recapito() { }

        /// <summary>
        /// Argument order is value first, then type name; both are stored as given.
        /// </summary>
        public Recapito(string value, string type)
        {
            _value = value;
            _typeName = type;
        }

        private string _value;
        [DataMember(IsRequired = false)]
        public string Value
        {
            get { return _value; }
            set { _value = value; }
        }

        private string _typeName;
        [DataMember]
        public string TypeName
        {
            get { return _typeName; }
            set { _typeName = value; }
        }
    }

}
