/*
 * Holds an agreement version, its acceptance date and a product version.
 */
using System;

namespace StudioLiveUpdate
{
    class AgreementInfo
    {
        public DateTime AcceptanceDate { get; set; }
        public Version Version { get; set; }
        public Version ProductVersion { get; set; }
    }
}
