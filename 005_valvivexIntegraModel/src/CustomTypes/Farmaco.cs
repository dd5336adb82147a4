/*
 * A drug as an identifiable entity. The constructors register the AIC code with the drug name and,
 * in the four-argument form, also add the ATC code with its class as a second ID. The narcotic
 * flag and table are separate data members.
 */
using System;
using System.Runtime.Serialization;

using valvivex.Integra.Model.Entita;

namespace valvivex.Integra.Model.CustomTypes
{
  [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
  public class Farmaco : Identifiable
  {
    public Farmaco()
      : base()
    {}

    public Farmaco(String codiceAIC, String farmaco)
    {
      AddID(codiceAIC, CodeSystemName.AIC, farmaco);
    }

    public Farmaco(String codiceAIC, String farmaco, String codiceATC, String classe)
    {
      AddID(codiceAIC, CodeSystemName.AIC, farmaco);
      AddID(codiceATC, CodeSystemName.ATC, classe);
    }

    private bool _stupefacente;

    /// <summary>
    /// EmitDefaultValue=true makes false still appear in the serialized data, so a reader can tell
    /// "not narcotic" from "field missing".
    /// </summary>
    [DataMember(IsRequired=false, EmitDefaultValue=true)]
    public bool Stupefacente
    {
      get { return _stupefacente; }
      set { _stupefacente = value; }
    }

    private String _tabella;

    [DataMember(IsRequired = false)]
    public string TabellaStupefacenti
    {
      get { return _tabella; }
      set { _tabella = value; }
    }

  }
}
