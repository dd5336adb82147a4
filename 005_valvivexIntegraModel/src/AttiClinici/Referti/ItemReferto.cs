using valvivex.Integra.Model.CustomTypes;
using valvivex.Integra.Model.Liste;
using System.Runtime.Serialization;

namespace valvivex.Integra.Model.AttiClinici.Referti
{
	/// <summary>
	/// Singolo item riferimento ad un referto.
	/// </summary>
	[DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
	public class ItemReferto
	{
		/// <summary>
		/// One requested service and the results it produced.
		/// </summary>
		private Prestazione prestazione;
		private EsitiCollection esiti;

		public ItemReferto()
		{
			// Both members start as empty instances so a new item can be filled without null
			// checks.
			prestazione = new Prestazione ();
			esiti = new EsitiCollection ();
		}

		#region DataProperty

			/// <summary>
			/// Prestazione richiesta.
			/// </summary>
			[DataMember]
			public Prestazione Prestazione { get => prestazione; set => prestazione = value; }

			/// <summary>
			/// Lista degli esiti risultanti dalla visita.
			/// </summary>
			[DataMember]
			public EsitiCollection Esiti { get => esiti; set => esiti = value; }
        #endregion

	}
}
