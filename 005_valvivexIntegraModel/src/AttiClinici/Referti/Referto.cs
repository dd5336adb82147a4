using valvivex.Integra.Model.Liste;
using System.Runtime.Serialization;

namespace valvivex.Integra.Model.AttiClinici.Referti
{
	/// <summary>
	/// Referto prodotto da un servizio di diagnostica.
	/// </summary>
	[DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
	public class Referto : DocumentoClinico
	{
		/// <summary>
		/// Diagnostic report made of items, each pairing a service with its results.
		/// </summary>
		private ItemRefertoCollection listaItemReferto;

		public Referto()
		{
			// Starts as an empty list; the setter may still replace it with null.
			listaItemReferto = new ItemRefertoCollection();
		}

		#region DataProperty

			/// <summary>
			/// Lista degli item presenti.
			/// </summary>
			[DataMember]
			public ItemRefertoCollection ListaItemReferto { get => listaItemReferto; set => listaItemReferto = value; }
        #endregion

	}
}
