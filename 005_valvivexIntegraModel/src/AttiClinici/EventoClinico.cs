/*
 * Models a dated clinical event as an AttoClinico with a free-text description, a type string and
 * a document status, all exposed as data members.
 */
using valvivex.Integra.Model.Entita;
using valvivex.Integra.Model.Liste;
using System;
using System.Runtime.Serialization;

namespace valvivex.Integra.Model.AttiClinici
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
    public class EventoClinico : AttoClinico
    {
        [DataMember]
        public DateTime DataEvento { get; set; }

        [DataMember]
        public string Descrizione { get; set; }

        [DataMember]
        public string Tipo { get; set; }

        /// <summary>
        /// Keeps the enum's zero value until it is set.
        /// </summary>
        private StatoDocumento stato;

        [DataMember]
        public StatoDocumento Stato
        {
            get { return stato; }
            set { stato = value; }
        }
    }
}
