/*
 * Holds an exemption identified by a code and a code system, with optional start and expiry dates,
 * an authorization number, its source and a linked Problema. Both constructors create an empty
 * Problema, so an instance built in code never starts with a null problem. A data contract
 * serializer does not run constructors, so a deserialized instance gets whatever the data carries
 * for Problema, which may be null.
 */
using System;
using System.Runtime.Serialization;

using valvivex.Integra.Model.Entita;

namespace valvivex.Integra.Model.CustomTypes
{
  [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
  public class Esenzione : Identifiable
  {
    private Problema problema;
    private DateTime? scadenza;
    private DateTime? inizioValidita;
    private String numeroAutorizzazione;
    private ProvenienzaEsenzione provenienza; 

    public Esenzione()
    {
      problema = new Problema();
    }

    /// <summary>
    /// Calls AddID with only the code and the code system, so no display name is stored.
    /// </summary>
    public Esenzione(String codice, String codeSystem)
    {
      AddID(codice, codeSystem);
      problema = new Problema();
    }

    [DataMember(IsRequired = false)]
    public DateTime? Scadenza
    {
      get { return this.scadenza; }
      set { this.scadenza = value; }
    }

    [DataMember(IsRequired = false)]
    public DateTime? InizioValidita
    {
      get { return this.inizioValidita; }
      set { this.inizioValidita = value; }
    }

    [DataMember(IsRequired = false)]
    public String NumeroAutorizzazione
    {
      get { return this.numeroAutorizzazione; }
      set { this.numeroAutorizzazione = value; }
    }

    [DataMember(IsRequired = false)]
    public ProvenienzaEsenzione Provenienza
    {
      get { return this.provenienza; }
      set { this.provenienza = value; }
    }

    [DataMember(IsRequired = false)]
    public Problema Problema
    {
      get { return this.problema; }
      set { this.problema = value; }
    }
  }
}
