/*
 * COM wrapper that takes GUIDs as strings and forwards each call to one IgeaService created on
 * first use. Null or malformed GUID text throws from the Guid constructor before IgeaService is
 * reached. This differs from Execute, where bad GUIDs give ArgumentException.
 */
using System;
using System.Runtime.InteropServices;

namespace valvivex.it.AIS.Services
{
    [ComVisible(true)]
    [Guid("B87D7868-867E-4C4C-A3C8-A9EF749685DB")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class IgeaServiceCOM
    {
        /// <summary>
        /// Created by whichever method is called first, then reused by all later calls.
        /// </summary>
        IgeaService _service;

        public  bool CanCreateInvoice(string userUID, string fiscalCode, string args) 
        {
            if (_service == null)
            {
                _service = new IgeaService();
            }
            return _service.CanCreateInvoice(new Guid(userUID),fiscalCode,args);       
        }

        public bool CreateInvoice(string userUID, string userFiscalCode, string patientUID, string uidArchivio, string args)
        {
            if (_service == null)
            {
                _service = new IgeaService();
            }
            return _service.CreateInvoice(new Guid(userUID), userFiscalCode, new Guid(patientUID), new Guid(uidArchivio), args);
        }

        public bool WriteData(string uidUser, string fiscalCode, string keyParam, string valueParam)
        {
            if (_service == null)
            {
                _service = new IgeaService();
            }
            return _service.WriteData(new Guid(uidUser), fiscalCode, keyParam, valueParam);
        }

        public string ReadData(string uidUser, string fiscalCode, string keyParam)
        {
            if (_service == null)
            {
                _service = new IgeaService();
            }
            return _service.ReadData(new Guid(uidUser), fiscalCode, keyParam);
        }

        
    }
}
