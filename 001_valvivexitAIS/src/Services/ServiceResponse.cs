/*
 * Result of GatewayServices.Execute. Action echoes the requested action, and Result holds the
 * called method's return value: a string for ReadData, a bool for every other action.
 */
using System;
using System.Runtime.InteropServices;

namespace valvivex.it.AIS.Services
{
    [ComVisible(false)]
    public class ServiceResponse
    {
        public string Action { get; set; }
        public object Result { get; set; }
    }
}
