/*
 * Adds an RCV string to the inherited Pressione members. SchedaDiabetica lists this type as a
 * KnownType, so it can be serialized inside that card.
 */
using System;
using System.Runtime.Serialization;
using valvivex.Integra.Model.AttiClinici;
using valvivex.Integra.Model.AttiClinici.PatientSummary;

namespace valvivex.Integra.Model.Diabete
{
  [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
  public class ValoriCardiaci : Pressione
  {
    [DataMember]
    public String RCV
    {
      get;
      set;
    }
  }
}
