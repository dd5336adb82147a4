using valvivex.Integra.Model.Entita;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace valvivex.Integra.Model.Liste
{
	/// <summary>
	/// Lista di item di un referto.
	/// </summary>
	[DataContract (Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
	public class ItemRefertoCollection : List<AttiClinici.Referti.ItemReferto>
	{
	}
}
