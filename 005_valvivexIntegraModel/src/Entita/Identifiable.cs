/*
 * Identifiable is the abstract base of the serializable entities: it owns an IDCollection and
 * offers helpers to add IDs and to move instances into and out of XML with DataContractSerializer.
 * The KnownType list lets a member typed as Identifiable carry any listed subclass; other
 * subclasses in that position must be made known to the serializer some other way.
 * IdentifiableExtensions.ToXmlString gives the string form that CreateFromXml reads back.
 */
using System.Runtime.Serialization;
using valvivex.Integra.Model.Liste;
using valvivex.Integra.Model.AttiClinici;
using System.IO;
using System.Xml;
using System.Text;
using valvivex.Integra.Model.AttiClinici.PatientSummary;
using valvivex.Integra.Model.CustomTypes;
using valvivex.Integra.Model.AttiClinici.BilanciDiSalute;

namespace valvivex.Integra.Model.Entita
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
    [KnownType(typeof(Accertamento))]
    [KnownType(typeof(Allergia))]
    [KnownType(typeof(Antropometria))]
    [KnownType(typeof(AttoClinico))]
    [KnownType(typeof(Branca))]
    [KnownType(typeof(CartellaClinica.CartellaClinica))]
    [KnownType(typeof(Comune))]
    [KnownType(typeof(IstanzaProblema))]
    [KnownType(typeof(Esenzione))]
    [KnownType(typeof(Farmaco))]
    [KnownType(typeof(Osservazione))]
    [KnownType(typeof(Pressione))]
    [KnownType(typeof(Prestazione))]
    [KnownType(typeof(Problema))]
    [KnownType(typeof(Soggetto))]
    [KnownType(typeof(Sostanza))]
    [KnownType(typeof(TerapiaFarmacologica))]
    [KnownType(typeof(AttiClinici.BilanciDiSalute.BilancioDiSalute))]
    public abstract class Identifiable
    {
        /// <summary>
        /// Deserialization skips constructors, so after reading XML ids holds only what the XML
        /// supplied and is null if the IDs element is absent.
        /// </summary>
        public Identifiable()
        {
            ids = new IDCollection();
        }

        public void AddID(string code, string codeSystemName, string displayName)
        {
            ID i = new ID();
            i.Code = code;
            i.CodeSystemName = codeSystemName;
            i.DisplayName = displayName;
            // ids.Add is IDCollection's replacing Add, so an earlier ID with the same
            // CodeSystemName is dropped; if deserialization left ids null this call throws.
            ids.Add(i);
        }

        public void AddID(string code, string codeSystemName)
        {
            AddID(code, codeSystemName, "");
        }

        public static T CreateFromStream<T>(Stream s) where T : Identifiable
        {
            // Rewinds first, so a stream just written can be read from the start; a non-seekable
            // stream throws here.
            s.Position = 0;
            var dct = new DataContractSerializer(typeof(T));
            return (T)dct.ReadObject(s);
        }

        public static T CreateFromXml<T>(string s) where T : Identifiable
        {
            var xr = XmlReader.Create(new StringReader(s));
            var dct = new DataContractSerializer(typeof(T));
            return (T)dct.ReadObject(xr);
        }

        /// <summary>
        /// Each GetReader call replaces this stream; the returned reader reads from it, and nothing
        /// here disposes it.
        /// </summary>
        MemoryStream ms;
        public XmlReader GetReader()
        {
            ms = new MemoryStream();
            DataContractSerializer ser = new DataContractSerializer(this.GetType());
            ser.WriteObject(ms, this);
            ms.Position = 0;
            return XmlReader.Create(ms);
        }

        private IDCollection ids;
        [DataMember]
        public IDCollection IDs
        {
            get { return ids; }
            set { ids = value; }
        }
    }

    /// <summary>
    /// An extension, so that a missing record (null) gives null rather than an exception.
    /// </summary>
    public static class IdentifiableExtensions
    {
        public static string ToXmlString(this Identifiable identifiable)
        {
            if (identifiable == null) return null;
            MemoryStream ms = new MemoryStream();
            DataContractSerializer ser = new DataContractSerializer(identifiable.GetType());
            ser.WriteObject(ms, identifiable);
            return Encoding.UTF8.GetString(ms.ToArray());
        }
    }
}
