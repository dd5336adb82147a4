/*
 * Holds only a product name and has no data contract attributes.
 */
using System;


namespace valvivex.Integra.Model.CustomTypes
{
  public class ParametriAppUpdate
  {
    public String ProductName
    {
      get;
      set;
    }
  }
}
