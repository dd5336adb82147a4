/*
 * Prebuilds a patient refresh request, giving each new instance a fresh GUID as its reference ID.
 */
using System;
using valvivex.it.AIS.Connector.Model;

namespace valvivex.it.AIS.Connector.Model
{
    [Obsolete("Da eliminare", true)]
    public class PatientRefreshRequest : AISrequest
    {
        public PatientRefreshRequest()
        {
            Action = AISactions.PatientRefresh;
            ReferenceID = Guid.NewGuid().ToString();
        }
    }
}
