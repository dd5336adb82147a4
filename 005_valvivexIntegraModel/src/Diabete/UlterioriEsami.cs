/*
 * Holds further diabetes exam findings as free-text strings: glucose self-monitoring, foot
 * inspection, cardiovascular and neurological exams, blood count, eye fundus, ECG and urinalysis,
 * plus inherited identifiers. SchedaDiabetica.UlterioriEsami is a list of OsservazioneDiabetica,
 * not of this type.
 */
using System;
using System.Runtime.Serialization;

using valvivex.Integra.Model.Entita;
using valvivex.Integra.Model.AttiClinici;

namespace valvivex.Integra.Model.Diabete
{
  [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
  public class UlterioriEsami : Identifiable
  {
    [DataMember]
    public String AutocontrolloGlicemico
    {
      get;
      set;
    }

    [DataMember]
    public String IspezionePiede
    {
      get;
      set;
    }

    [DataMember]
    public String EOCardiovascolare
    {
      get;
      set;
    }

    [DataMember]
    public String EONeurologico
    {
      get;
      set;
    }

    [DataMember]
    public String Emocromo
    {
      get;
      set;
    }

    [DataMember]
    public String FondoOculare
    {
      get;
      set;
    }

    [DataMember]
    public String ECG
    {
      get;
      set;
    }

    [DataMember]
    public String EsameUrine
    {
      get;
      set;
    }
  }
}
