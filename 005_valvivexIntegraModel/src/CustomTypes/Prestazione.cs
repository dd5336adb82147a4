/*
 * A service identified through inherited IDs that also lists its branches. The constructor starts
 * Branche as an empty BrancheCollection. Deserialization skips the constructor and sets Branche
 * from the data.
 */
using System.Runtime.Serialization;

using valvivex.Integra.Model.Entita;
using valvivex.Integra.Model.Liste;

namespace valvivex.Integra.Model.CustomTypes
{
  [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
  public class Prestazione : Identifiable
  {
    BrancheCollection branche;

    public Prestazione()
      :base()
    {
      branche = new BrancheCollection();
    }

    [DataMember]
    public BrancheCollection Branche
    {
      get { return branche; }
      set { branche = value; }
    }

  }
}
