/*
 * Free-text prescription for data-contract serialization, holding creation date, diagnosis, linked
 * problem, deferrability, prescription text and notes. With no constructor, each member keeps its
 * default until set: null for strings and references, DateTime.MinValue for DataCreazione.
 */
using valvivex.Integra.Model.CustomTypes;
using valvivex.Integra.Model.Entita;
using System;
using System.Runtime.Serialization;

namespace LansaRen.Models
{
    [KnownType(typeof(PrescrizioneLibera))]
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
    class PrescrizioneLibera : Identifiable
    {
        /// <summary>
        /// The serializer reads the DataMember properties; the private backing fields carry no
        /// attribute.
        /// </summary>
        private DateTime dataCreazione;
        [DataMember]
        public DateTime DataCreazione { get => dataCreazione; set => dataCreazione = value; }


        private string diagnosi;
        [DataMember]
        public string Diagnosi { get => diagnosi; set => diagnosi = value; }


        private Problema problema;
        [DataMember]
        public Problema Problema { get => problema; set => problema = value; }

        private Differibilita differibilita;
        [DataMember]
        public Differibilita Differibilita { get => differibilita; set => differibilita = value; }


        private string testoRicetta;
        [DataMember]
        public string TestoRicetta { get => testoRicetta; set => testoRicetta = value; }


        private string note;
        [DataMember]
        public string Note { get => note; set => note = value; }
    }
}
