/*
 * Holds the serials and the agreement recorded for one user's license.
 */
namespace StudioLiveUpdate
{
    class UserLicense
    {
        /// <summary>
        /// The defaults are empty serials, a fresh AgreementInfo and services enabled, so the
        /// serials and Agreement are not null until reassigned.
        /// </summary>
        public UserLicense()
        {
            UserSerialNumber = string.Empty;
            ProductSerialNumber = string.Empty;
            Agreement = new AgreementInfo();
            ServicesEnabled = true;
        }
        public string ProductSerialNumber { get; set; }

        public string UserSerialNumber { get; set; }

        public AgreementInfo Agreement { get; set; }

        /// <summary>
        /// Servizi di aggiornamento enabled per l'utente corrente
        /// </summary>
        public bool ServicesEnabled { get; set; }
    }
}
