using valvivex.Integra.Model.CustomTypes;
using System.Runtime.Serialization;

namespace valvivex.Integra.Model.AttiClinici.Referti
{
	/// <summary>
	/// Dettaglio dell'esito strutturato.
	/// </summary>
	[DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
	public class EsitoStrutturato : Esito
	{
		/// <summary>
		/// All values are kept as strings, so ranges and readings are not checked as numbers; a
		/// reading outside the minimum and maximum is flagged only through AbnormalFlag on the
		/// base.
		/// </summary>
		private string unitaMisura;
		private string valoreRiscontrato;
		private string valoreNormaleMinimo;
		private string valoreNormaleMassimo;
		private string metodo;

		#region DataProperty

			/// <summary>
			/// Unità di misura dell'esito.
			/// </summary>
			[DataMember]
			public string UnitaMisura { get => unitaMisura; set => unitaMisura = value; }

			/// <summary>
			/// Valore riscontrato per l'esito.
			/// </summary>
			[DataMember]
			public string ValoreRiscontrato { get => valoreRiscontrato; set => valoreRiscontrato = value; }

			/// <summary>
			/// Valore normale minimo previsto.
			/// </summary>
			[DataMember]
			public string ValoreNormaleMinimo { get => valoreNormaleMinimo; set => valoreNormaleMinimo = value; }

			/// <summary>
			/// Valore normale massimo previsto.
			/// </summary>
			[DataMember]
			public string ValoreNormaleMassimo { get => valoreNormaleMassimo; set => valoreNormaleMassimo = value; }

			/// <summary>
			/// Metodo utilizzato per l'esame in oggetto.
			/// </summary>
			[DataMember]
			public string Metodo { get => metodo; set => metodo = value; }
        #endregion

    }
}
