using System;
using System.Runtime.Serialization;


namespace valvivex.Integra.Model.CustomTypes
{
  /// <summary>
  /// DataMember is placed on the private fields, so the fields themselves are the wire contract,
  /// not the properties.
  /// </summary>
  [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model")]
  /// <summary>
  /// Rappresenta un periodo di tempo.
  /// </summary>
  public class Periodo
  {

    [DataMember]
    private DateTime daData;
    [DataMember]
    private DateTime aData;

    /// <summary>
    /// There is no parameterless constructor and no check that daData precedes aData.
    /// </summary>
    public Periodo(DateTime daData, DateTime aData)
    {
      this.DaData = daData;
      this.AData = aData;
    }

    /// <summary>
    /// Inizio del periodo.
    /// </summary>
    public DateTime DaData
    {
      get { return daData; }
      set { daData = value; }
    }

    /// <summary>
    /// Fine del periodo.
    /// </summary>
    public DateTime AData
    {
      get { return aData; }
      set { aData = value; }
    }
  }
}
