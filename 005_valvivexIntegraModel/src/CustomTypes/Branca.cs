/*
 * A specialty branch stored only as an identifier. The three-argument constructor passes the code,
 * the code system name and the description to the inherited AddID.
 */
using System;
using System.Runtime.Serialization;

using valvivex.Integra.Model.Entita;

namespace valvivex.Integra.Model.CustomTypes
{
  [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
  public class Branca : Identifiable
  {
    public Branca()
      :base()
    {}

    public Branca(String codiceBranca, String codeSystemName, String descrizioneBranca)
    {
      AddID(codiceBranca, codeSystemName, descrizioneBranca);
    }
  }
}
