/*
 * Pairs a subject with the role it plays in a clinical act. The parameterless constructor leaves
 * both unset, and the other constructor assigns both without checks.
 */
using System.Runtime.Serialization;
using valvivex.Integra.Model.Entita;

namespace valvivex.Integra.Model.AttiClinici.Partecipanti
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
    public class Partecipante
    {
        private Soggetto _soggetto;
        private RuoloPartecipazione _ruolo;


        public Partecipante()
        {
        }

        /// <summary>
        /// Neither argument is checked, so a null subject is stored as it is.
        /// </summary>
        public Partecipante(RuoloPartecipazione ruolo, Soggetto soggetto)
        {
            this._ruolo = ruolo;
            this._soggetto = soggetto;
        }

        [DataMember]
        public Soggetto Soggetto
        {
            get { return _soggetto; }
            set { _soggetto = value;}
        }

        [DataMember]
        public RuoloPartecipazione Ruolo
        {
            get { return _ruolo; }
            set { _ruolo = value; }
        }
    }
}
