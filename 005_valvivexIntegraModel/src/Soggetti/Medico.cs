/*
 * A Persona subtype adding CodiceASL, ComuneStudio with IndirizzoStudio, two flags, and an
 * optional MedicoTitolare that is itself a Medico.
 */
using System;
using System.Runtime.Serialization;
using valvivex.Integra.Model.Entita;
using valvivex.Integra.Model.CustomTypes;

namespace valvivex.Integra.Model.Soggetti
{
    //componetne in logica  XDS medical summary
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
    public class Medico : Persona
    {
        /// <summary>
        /// Gives objects built in code an empty Comune. Deserialization skips constructors, so
        /// objects read from XML hold only what the XML supplies.
        /// </summary>
        public Medico()
        {
            //1.100707.1 inizializzazioni dell'oggetto
            ComuneStudio = new Comune();
        }

        [DataMember(IsRequired = false)]
        public string CodiceASL { get; set; }
        [DataMember(IsRequired = false)]
        public Comune ComuneStudio { get; set; }
        [DataMember(IsRequired = false)]
        public string IndirizzoStudio { get; set; }
        /// <summary>
        /// Serialized under the element name Collaboratore, so the wire form keeps that name while
        /// code uses IsCollaboratore. The obsolete property below only forwards to it and is not a
        /// data member.
        /// </summary>
        [DataMember(IsRequired = false, Name = "Collaboratore")]
        public bool IsCollaboratore { get; set; }
        // Left for backwards compatibility
        [Obsolete("Usare 'IsCollaboratore'")]
        public bool Collaboratore 
        {
            get
            {
                return this.IsCollaboratore;
            }
            set
            {
                this.IsCollaboratore = value;
            }
        }
        [DataMember (IsRequired= false)]
        public bool Sostituto { get; set; }
        [DataMember (IsRequired = false )]
        public Medico MedicoTitolare { get; set; }
    }
}
