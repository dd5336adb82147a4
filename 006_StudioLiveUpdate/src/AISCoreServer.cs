/*
 * Declares what a provider supplies: product version, user lookup and licensing, setup agreement
 * storage, update-status reporting and component versions; two enums give user roles and update
 * scan outcomes.
 */
using System;
using System.Collections.Generic;

namespace StudioLiveUpdate
{
  internal interface IAISProvider
  {

    System.Version GetProductVersion();
    AISUser RetreiveUser(string userID);
    void SetUserLicense(AISUser user);
    void SetSetupAgreement(AgreementInfo info);
    AgreementInfo GetSetupAgreement();
    string ProductFullCode { get; }
    void UpdateAvailable(UpdateStatus state);
    Dictionary<string, Version> GetComponents();
  }

  enum UserType
  {
    Physician,
    Secretary,
    Substitute
  }

  public enum UpdateStatus
  {
    /// <summary>
    /// As the first member, Undefined is the default of an unset UpdateStatus.
    /// </summary>
    Undefined,
    
    /// <summary>
    /// No Updates Found
    /// </summary>
    NotFound,
    
    /// <summary>
    /// Updates Found
    /// </summary>
    Found,

    /// <summary>
    /// Error during scanning
    /// </summary>
    Error
  }
}
