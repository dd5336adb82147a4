using valvivex.Integra.Model.CustomTypes;
using System.Runtime.Serialization;
using ModelEntity = valvivex.Integra.Model.Entita;

namespace valvivex.Integra.Model.AttiClinici.Referti
{
	/// <summary>
	/// Item di tipo esito del referto.
	/// </summary>
	[DataContract (Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
	[KnownType (typeof (EsitoStrutturato))]
	[KnownType (typeof (EsitoLibero))]
	public class Esito
	{
		/// <summary>
		/// Base of the result types; EsitoStrutturato and EsitoLibero are listed as KnownType so
		/// the serializer accepts them where an Esito is expected.
		/// </summary>
		private Prestazione prestazione;
		private bool? abnormalFlag;

		public Esito()
		{
			// A new result always starts with an empty Prestazione rather than null.
			prestazione = new Prestazione ();
		}

		#region DataProperty

			/// <summary>
			/// true : dati fuori norma importante
			/// false: dato fuori norma
			/// null : nessuna segnalazione
			/// </summary>
			[DataMember]
			public bool? AbnormalFlag { get => abnormalFlag; set => abnormalFlag = value; }

			/// <summary>
			/// Prestazione a cui era correlato l'esito.
			/// </summary>
			[DataMember]
			public Prestazione Prestazione { get => prestazione; set => prestazione = value; }

        #endregion
	}
}
