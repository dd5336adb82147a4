/*
 * Abstract base for Paziente and Medico. It holds Cognome, Nome, DataNascita, DataDecesso, Sesso,
 * StatoCivile, three Comune places with addresses, a Cittadinanza ID and a RecapitiCollection.
 * CodiceFiscale is derived from the inherited IDs rather than stored. AddRecapito fills Recapiti
 * with one entry per type. The KnownType entries let the serializer accept Paziente and Medico
 * wherever a Persona is declared.
 */
using System;
using System.Runtime.Serialization;
using valvivex.Integra.Model.CustomTypes;
using valvivex.Integra.Model.Entita;
using valvivex.Integra.Model.Liste;

namespace valvivex.Integra.Model.Soggetti
{
    //classe astratta, componente in logica  XDS medical summary
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
    [KnownType(typeof(Paziente))]
    [KnownType(typeof(Medico))]
    public abstract class Persona : Soggetto
    {
        /// <summary>
        /// Fills the Comune, ID and Recapiti members so code can use them at once. Deserialization
        /// skips constructors, so objects read from XML may still hold null in these members.
        /// </summary>
        public Persona()
        {
            //1.100707.1 inizializzazioni dell'oggetto
            comuneNascita = new Comune();
            comuneResidenza = new Comune();
            comuneDomicilio = new Comune();
            cittadinanza = new ID();
            recapiti = new RecapitiCollection();
        }

        /// <summary>
        /// Not a data member, so it is computed on each read and never serialized.
        /// </summary>
        public string CodiceFiscale
        {
            get
            {
                // Takes the MEFCF code when present and non-empty, otherwise the STP code,
                // uppercased in both cases. For example, an empty MEFCF code with STP code abc123
                // yields ABC123, and when neither code is usable the result is null.
                string retVal = null;
                // Any exception, for instance from a null IDs, is swallowed, and the result is
                // then null.
                try
                {
                    if (this.IDs.GetIDbyCodeSystem(CodeSystemName.MEFCF) != null  &&
                        !string.IsNullOrEmpty(this.IDs.GetIDbyCodeSystem(CodeSystemName.MEFCF).Code)) 
                        retVal = this.IDs.GetIDbyCodeSystem(CodeSystemName.MEFCF).Code.ToUpper();

                    if (retVal == null && this.IDs.GetIDbyCodeSystem(CodeSystemName.STP) != null  &&
                        !string.IsNullOrEmpty(this.IDs.GetIDbyCodeSystem(CodeSystemName.STP).Code)) 
                        retVal = this.IDs.GetIDbyCodeSystem(CodeSystemName.STP).Code.ToUpper();
                }
                catch
                {
                }
                return retVal;
            }
        }


        /// <summary>
        /// Recreates Recapiti if it is null, then adds through RecapitiCollection.Add, which drops
        /// an earlier entry with the same typeName. Calling this twice with type X therefore keeps
        /// only the second value.
        /// </summary>
        public void AddRecapito(string value, string typeName)
        {
            if (this.recapiti == null)
                this.recapiti = new RecapitiCollection();

            Recapito r = new Recapito();
            r.Value = value;
            r.TypeName = typeName;

            this.recapiti.Add(r);
        }




        [DataMember]
        public string Cognome
        {
            get { return cognome; }
            set { cognome = value; }
        }
        [DataMember]
        public string Nome
        {
            get { return nome; }
            set { nome = value; }
        }
        /// <summary>
        /// DataNascita is a plain DateTime, so an unset value is DateTime.MinValue and is still
        /// written. DataDecesso is nullable.
        /// </summary>
        [DataMember(IsRequired = false)]
        public DateTime DataNascita
        {
            get { return dataNascita; }
            set { dataNascita = value; }
        }
        [DataMember(IsRequired = false)]
        public DateTime? DataDecesso
        {
            get { return dataDecesso; }
            set { dataDecesso = value; }
        }
        [DataMember]
        public string Sesso
        {
            get { return sesso; }
            set { sesso = value; }
        }

        [DataMember(IsRequired = false)]
        public StatoCivile StatoCivile
        {
            get { return statoCivile; }
            set { statoCivile = value; }
        }
        [DataMember(IsRequired = false)]
        public Comune ComuneNascita
        {
            get { return comuneNascita; }
            set { comuneNascita = value; }
        }
        [DataMember(IsRequired = false)]
        public Comune ComuneResidenza
        {
            get { return comuneResidenza; }
            set { comuneResidenza = value; }
        }
        [DataMember(IsRequired = false)]
        public string IndirizzoResidenza
        {
            get { return indirizzoResidenza; }
            set { indirizzoResidenza = value; }
        }
        [DataMember(IsRequired = false)]
        public Comune ComuneDomicilio
        {
            get { return comuneDomicilio; }
            set { comuneDomicilio = value; }
        }
        [DataMember(IsRequired = false)]
        public string IndirizzoDomicilio
        {
            get { return indirizzoDomicilio; }
            set { indirizzoDomicilio = value; }
        }
        [DataMember(IsRequired = false)]
        public Entita.ID Cittadinanza
        {
            get { return cittadinanza; }
            set { cittadinanza = value; }
        }

        /// <summary>
        /// The obsolete single address still serializes alongside Recapiti, and nothing here copies
        /// one into the other.
        /// </summary>
        [DataMember(IsRequired = false)]
        [Obsolete("Usare la collection dei recapiti")]
        public string eMail
        {
            get { return email; }
            set { email = value; }
        }

        /// <summary>
        /// With no Order setting, the serializer writes these members alphabetically after the
        /// Soggetto members, not in declaration order.
        /// </summary>
        [DataMember]
        public RecapitiCollection Recapiti
        {
            get { return recapiti; }
            set { recapiti = value; }
        }

        //1.100707.1 inserito set/get ed inizializzato tramite il costruttore
        private Comune comuneNascita;
        //1.100707.1 inserito set/get ed inizializzato tramite il costruttore
        private Comune comuneResidenza;
        //1.100707.1 inserito set/get ed inizializzato tramite il costruttore
        private Comune comuneDomicilio;
        //1.100707.1 inserito set/get ed inizializzato tramite il costruttore
        private valvivex.Integra.Model.Entita.ID cittadinanza;
        //1.100707.1 inserito set/get ed inizializzato tramite il costruttore
        private valvivex.Integra.Model.Liste.RecapitiCollection recapiti;
        //1.100608.1 inserito set/get
        private string cognome;
        //1.100608.1 inserito set/get
        private string nome;
        //1.100616.3 modificato tipo
        private DateTime dataNascita;
        //1.100616.3 modificato tipo
        private DateTime? dataDecesso;
        //1.100608.1 nuovo campo per indicare il sesso obbligatorio
        private string sesso;
        //1.100607.2 Questo valore non appartiene alla classe ma e necessario il wsdl lo prevede
        private StatoCivile statoCivile;
        //1.100708.1 inserito set/get
        private string indirizzoResidenza;
        //1.100708.1 inserito set/get
        private string indirizzoDomicilio;
        //1.100708.1 inserito set/get
        private string email;
    }
}
