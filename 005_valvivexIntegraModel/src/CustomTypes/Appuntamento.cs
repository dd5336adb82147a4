/*
 * An appointment sent as a data contract, with participants, start and optional end, type, notes
 * for the patient and for the doctor, and a state, plus the identifiers inherited from
 * Identifiable.
 */
using System;
using System.Runtime.Serialization;

using valvivex.Integra.Model.Entita;

using valvivex.Integra.Model.Liste;

namespace valvivex.Integra.Model.CustomTypes
{
  [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
  public class Appuntamento : Identifiable
  {

    [DataMember]
    public PartecipantiCollection Partecipanti
    {
      get;
      set;
    }

    /// <summary>
    /// IsRequired=true makes deserialization fail when the incoming data has no Inizio. The members
    /// marked IsRequired=false may be missing.
    /// </summary>
    [DataMember(IsRequired=true)]
    public DateTime Inizio
    {
      get;
      set;
    }


    /// <summary>
    /// Fine is nullable, so null stands for an appointment with no end time.
    /// </summary>
    [DataMember(IsRequired = false)]
    public DateTime? Fine
    {
      get;
      set;
    }

    [DataMember(IsRequired = false)]
    public string Tipo
    {
      get;
      set;
    }

    [DataMember(IsRequired = false)]
    public string NotaPaziente
    {
      get;
      set;
    }

    [DataMember(IsRequired = false)]
    public string NotaMedico
    {
      get;
      set;
    }


    [DataMember]
    public string Stato
    {
      get;
      set;
    }
  }
}
