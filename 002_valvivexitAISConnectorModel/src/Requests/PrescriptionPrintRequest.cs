/*
 * Prebuilds a prescription print request, giving each new instance a fresh GUID as its reference
 * ID.
 */
using System;

namespace valvivex.it.AIS.Connector.Model.Requests
{
    [Obsolete("Da eliminare", true)]
    public class PrescriptionPrintRequest : AISrequest
    {
        
        public PrescriptionPrintRequest()
        {
            Action = AISactions.PrescriptionPrint;
            ReferenceID = Guid.NewGuid().ToString();
        }
    }
}
