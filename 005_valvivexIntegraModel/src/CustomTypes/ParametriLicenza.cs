/*
 * Groups the product name, product GUID and package code as plain strings. It has no data contract
 * attributes, and the GUID is not parsed or checked.
 */
using System;

namespace valvivex.Integra.Model.CustomTypes
{
  public class ParametriLicenza
  {
    public String ProductName
    {
      get;
      set;
    }

    public String ProductGuid
    {
      get;
      set;
    }

    public String PackageCode
    {
      get;
      set;
    }
  }
}
