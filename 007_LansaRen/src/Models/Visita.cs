using System;

using System.Runtime.Serialization;

using valvivex.Integra.Model;
using valvivex.Integra.Model.CustomTypes;
using valvivex.Integra.Model.Entita;

using LansaRen.DALVenere;

namespace LansaRen.Models
{
    /// <summary>
    /// Data contract namespace kept apart from the CLR namespace. Changing it breaks
    /// deserialisation of existing XML on the receiving side.
    /// </summary>
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
    [KnownType(typeof(Visita))]
    public class Visita : Identifiable
    {
        /// <summary>
        /// Allowed labels for TipoAccesso. The property is a plain string and does not enforce
        /// them, so values must match these texts exactly.
        /// </summary>
        public const string TipoAccesso01 = "Visita ambulatoriale";
        public const string TipoAccesso02 = "Visita controllo";
        public const string TipoAccesso03 = "Visita domicilio";
        public const string TipoAccesso04 = "Visita dietologica";
        public const string TipoAccesso05 = "Assistenza telefonica";
        public const string TipoAccesso06 = "ADI";
        public const string TipoAccesso07 = "ADP";

        /// <summary>
        /// Restituisce o imposta la data dell'atto clinico.
        /// </summary>
        [DataMember]
        public DateTime DataPrestazione { get; set; }
        /// <summary>
        /// Restituisce o imposta l'ipotesi diagnostica.
        /// </summary>
        [DataMember]
        public string IpotesiDiagnostica { get; set; }
        /// <summary>
        /// Restituisce o imposta il problema.
        /// </summary>
        [DataMember]
        public Problema Problema { get; set; }
        /// <summary>
        /// Restituisce o imposta il tipo di accesso.
        /// </summary>
        [DataMember]
        public string TipoAccesso { get; set; }
    }
}
