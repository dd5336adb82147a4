/*
 * Holds one user's names, fiscal code, numeric and GUID ids, type, region and ASL codes and
 * license, as filled by a provider's RetreiveUser.
 */
using System;

namespace StudioLiveUpdate
{
    class AISUser
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string FiscalCode { get; set; }
        public int Id { get; set; }
        public Guid UID { get; set; }
        public UserLicense License { get; set; }
        public UserType Type { get; set; }
        public string CodeRegion { get; set; }
        public string CodeASL { get; set; }
    }
}
