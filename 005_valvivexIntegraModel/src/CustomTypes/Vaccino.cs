/*
 * Extends Farmaco with type and category ID collections, a lot string and an expiry date. The
 * constructor creates both collections empty. The parameterless Farmaco constructor runs
 * implicitly, so no AIC or ATC ID is added here. A data contract serializer writes the Farmaco
 * members before these.
 */
using System;
using System.Runtime.Serialization;

using valvivex.Integra.Model.Entita;

namespace valvivex.Integra.Model.CustomTypes
{
  [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
  public class Vaccino : Farmaco
  {
    IDCollection tipo;
    IDCollection tipologia;
    string lotto;
    DateTime? scadenza;

    public Vaccino()
    {
      tipo = new IDCollection();
      tipologia = new IDCollection();
    }

    /// <summary>
    /// Order values 1 to 4 fix the serialized sequence Tipo, Lotto, Tipologia, Scadenza instead of
    /// alphabetical order. Changing these numbers changes the wire format.
    /// </summary>
    [DataMember(IsRequired = false, Order = 1)]
    public IDCollection Tipo
    {
      get { return tipo; }
      set { tipo = value; }
    }

   

    [DataMember(IsRequired = false, Order = 2)]
    public string Lotto
    {
      get { return lotto; }
      set { lotto = value; }
    }

    [DataMember(IsRequired = false, Order = 3)]
    public IDCollection Tipologia
    {
      get { return tipologia; }
      set { tipologia = value; }
    }


    [DataMember(IsRequired = false, Order = 4)]
    public DateTime? Scadenza
    {
      get { return scadenza; }
      set { scadenza = value; }
    }
  }
}
