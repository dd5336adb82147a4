/*
 * One queued document: a DocumentoClinico with its stream, XML, HTML, title and id, a Type that
 * travels as its assembly-qualified name, and string metadata. Unlike the other contracts here it
 * uses the default contract namespace, and the KnownType list lets Documento carry the listed
 * document subclasses and Stream carry a MemoryStream.
 */
using System;
using System.Runtime.Serialization;
using valvivex.Integra.Model.Liste;
using valvivex.Integra.Model.AttiClinici;
using System.Collections.Generic;
using valvivex.Integra.Model.AttiClinici.CertificatiINAIL;
using System.IO;
using valvivex.Integra.Model.AttiClinici.CertificatiINPS;
using valvivex.Integra.Model.AttiClinici.Prescrizione;
using valvivex.Integra.Model.CartellaClinica;

namespace valvivex.Integra.Model.Entita
{

    [DataContract]
    [KnownType(typeof(Prescrizione))]
    [KnownType(typeof(CertificatoINAIL))]
    [KnownType(typeof(CertificatoINPS))]
    [KnownType(typeof(PatientSummary))]
    [KnownType(typeof(DocumentoClinico))]
    [KnownType(typeof(System.IO.MemoryStream))]
    public class ItemCodaDocumenti
    {
        [DataMember]
        public DocumentoClinico Documento { get; set; }

        [DataMember]
        public Stream Stream { get; set; }

        [DataMember]
        public string Xml { get; set; }

        [DataMember]
        public string Html { get; set; }

        [DataMember]
        public string Titolo { get; set; }

        [DataMember]
        public string IdDocumento { get; set; }

        /// <summary>
        /// The serializer cannot write a Type, so it travels as its assembly-qualified name.
        /// </summary>
        [IgnoreDataMember]
        public Type DocumentType { get; set; }

        [DataMember(Name = "DocumentType")]
        private string DocumentTypeName
        {
            get { return DocumentType?.AssemblyQualifiedName; }
            // Type.GetType returns null when the name cannot be resolved in the reading process,
            // so an unknown assembly gives a null DocumentType rather than an error.
            set { DocumentType = value == null ? null : Type.GetType(value); }
        }

        private IDictionary<string, string> _metadata;
        [DataMember(IsRequired = false)]
        public IDictionary<string, string> Metadata
        {
            // Created on first read, so this getter never returns null, even after deserialization
            // left the field empty.
            get { return _metadata ?? (_metadata = new Dictionary<string, string>()); }
            set { _metadata = value; }
        }
    }
}
