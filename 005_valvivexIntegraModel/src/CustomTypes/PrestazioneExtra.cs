/*
 * Holds an extra service: its problems, creation date, type, service code, participants and
 * free-text diagnosis. The constructor creates empty problem and participant collections, so code
 * that builds an instance can add to them without null checks. A deserialized instance gets
 * whatever the data holds, because the constructor does not run.
 */
using System;
using System.Runtime.Serialization;

using valvivex.Integra.Model.Entita;
using valvivex.Integra.Model.AttiClinici;
using valvivex.Integra.Model.Liste;

namespace valvivex.Integra.Model.CustomTypes
{
  [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
  /// <summary>
  /// Classe polimorfa delle prestazioni extra.
  /// </summary>
  public class PrestazioneExtra : Identifiable
  {
    private ProblemiCollection problemi;
    private DateTime dataCreazione;
    private TipoPrestazioneExtra tipo;
    private String codPrestaz;
    private PartecipantiCollection partecipanti;
    private String diagnosi;

    public PrestazioneExtra()
    {
      problemi = new ProblemiCollection();
      partecipanti = new PartecipantiCollection();
    }

    /// <summary>
    /// IsRequired=false is also the default for the plain [DataMember] members below, so none of
    /// these members is required when deserializing.
    /// </summary>
    [DataMember(IsRequired = false)]
    public ProblemiCollection Problemi
    {
      get { return this.problemi; }
      set { this.problemi = value; }
    }

    [DataMember]
    public String Diagnosi
    {
      get { return this.diagnosi; }
      set { this.diagnosi = value; }
    }


    /// <summary>
    /// Not nullable, so an unset creation date reads as DateTime.MinValue.
    /// </summary>
    [DataMember]
    public DateTime DataCreazione
    {
      get { return this.dataCreazione; }
      set { this.dataCreazione = value; }
    }

    [DataMember]
    public TipoPrestazioneExtra Tipo
    {
      get { return this.tipo; }
      set { this.tipo = value; }
    }

    [DataMember]
    public String CodicePrestazione
    {
      get { return this.codPrestaz; }
      set { this.codPrestaz = value; }
    }

    [DataMember]
    public PartecipantiCollection Partecipanti
    {
      get { return this.partecipanti; }
      set { this.partecipanti = value; }
    }
  }
}
