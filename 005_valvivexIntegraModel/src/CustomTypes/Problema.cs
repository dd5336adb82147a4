/*
 * A clinical problem keyed by an ICD9CM code. The two-argument constructor stores the code and its
 * description as an ID, and GetICD9CM finds that entry again through IDs.GetIDbyCodeSystem.
 */
using System;
using System.Runtime.Serialization;

using valvivex.Integra.Model.Entita;


namespace valvivex.Integra.Model.CustomTypes
{
  [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
  public class Problema : Identifiable
  {
    public Problema()
      : base()
    { }

    public Problema(String ICD9CMCode, String Description)
    {
      AddID(ICD9CMCode, CodeSystemName.ICD9CM, Description); 
    }

    public ID GetICD9CM()
    {
      return IDs.GetIDbyCodeSystem(CodeSystemName.ICD9CM);
    }
  }
}
