using valvivex.Integra.Model.CustomTypes;
using System.Runtime.Serialization;

namespace valvivex.Integra.Model.AttiClinici.Referti
{
	/// <summary>
	/// Testo libero dell'esito, preso da RIS (originale).
	/// </summary>
	[DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
	public class EsitoLibero : Esito
	{
		/// <summary>
		/// Free-text result, stored as received with no parsing.
		/// </summary>
		private string testoEsito;

		#region DataProperty

			/// <summary>
			/// Testo dell'esito
			/// </summary>
			[DataMember]
			public string TestoEsito { get => testoEsito; set => testoEsito = value; }

        #endregion
	}
}
