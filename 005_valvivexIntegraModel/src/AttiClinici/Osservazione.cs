/*
 * Models an observation as an AttoClinico holding a list of arbitrary Identifiable items.
 * DatiCollection is a plain List of them with no added behavior.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Entita = valvivex.Integra.Model.Entita;

namespace valvivex.Integra.Model.AttiClinici
{
    /// <summary>
    /// Collezione di dati
    /// </summary>
    public class DatiCollection : List<Entita.Identifiable>
    {
        /// <summary>
        /// Costruttore.
        /// </summary>
        public DatiCollection()
        {

        }
    }


    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
    public class Osservazione : AttoClinico
    {
        DatiCollection _dati;

        /// <summary>
        /// Costruttore.
        /// </summary>
        public Osservazione()
        {
            // The list starts empty for code that builds an observation. Deserialization bypasses
            // this constructor and sets Dati from the payload.
            _dati = new DatiCollection();
        }

        /// <summary>
        /// Dati relativi all'osservazione
        /// </summary>
        [DataMember]
        public DatiCollection Dati
        {
            get { return _dati; }
            set { _dati = value; }
        }
    }
}
