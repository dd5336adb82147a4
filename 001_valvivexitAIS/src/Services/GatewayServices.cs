/*
 * COM entry point that routes a call by service name. Execute looks the name up in a fixed map and
 * creates a new instance of the mapped type. It then parses the comma-separated param string into
 * a StringDictionary and passes it, with the action, to that instance. Only "IGEA" is registered,
 * mapped to IgeaService.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using valvivex.it.AIS.Services.Clients;
using System.Collections.Specialized;

namespace valvivex.it.AIS.Services
{
    [ComVisible(true)]
    [Guid("4FA71FC2-976D-4236-8A57-ADF9AB98BB09")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class GatewayServices
    { 
        /// <summary>
        /// Maps names to types, not to instances, so every Execute gets a new service object.
        /// </summary>
        private Dictionary<string, Type> _components;

        public GatewayServices()
        {
            _components = new Dictionary<string, Type>();
            _components.Add(ServicesName.Igea, typeof(IgeaService));
        }

        public ServiceResponse Execute(string serviceName, string action, string param)
        {
            IService service = GetService(serviceName);
            StringDictionary dParams = HelperServices.ParseParam(param);          
            return  service.Execute(action, dParams);            
        }

        private IService GetService(string serviceComponentName)
        {
            // The lookup is case-sensitive, so "igea" does not match. Any unknown name throws.
            if (_components.ContainsKey(serviceComponentName))
            {
                return (IService)Activator.CreateInstance(_components[serviceComponentName]);
            }
            throw new Exception("Wrong service name for " + serviceComponentName);
        }

        [ComVisible(false)]
        public class ServicesName
        {
            public static readonly string Igea = "IGEA";
        }
    }

    internal static class HelperServices
    {
        /// <summary>
        /// Expects key=value pairs separated by commas. Example: "a=1,b=x=y" gives a→1 and b→x=y,
        /// because only the first '=' splits a pair. Null or empty input gives an empty dictionary,
        /// and empty segments from doubled commas are dropped. A segment without '=' throws, and so
        /// does a repeated key, because StringDictionary.Add rejects duplicates. Spaces are not
        /// trimmed, so "a=1, b=2" stores the key " b". StringDictionary lowercases keys, so later
        /// lookups ignore case.
        /// </summary>
        public static StringDictionary ParseParam(string param)
        {
            StringDictionary dictParams = new StringDictionary();

            if (!String.IsNullOrEmpty(param))
            {
                // Rejects input with no '=' at all up front. The per-segment check below catches
                // the remaining cases.
                if (param.Contains("=") == false)
                {
                    throw new ArgumentException("param not valid");
                }
                string[] par = param.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var item in par)
                {
                    var i = item.Split(new char[] { '=' }, 2);
                    if (i.Length < 2)
                    {
                        throw new ArgumentException("param not valid");
                    }
                    dictParams.Add(i[0], i[1]);
                }
            }
            return dictParams;
        }
    }

    /// <summary>
    /// Action names that IgeaService.Execute compares with case-sensitive ==.
    /// </summary>
    [ComVisible(false)]
    public class IgeaServiceActions
    {
        public static readonly string IgeaNewInvoice = "CreateInvoice";
        public static readonly string IgeaCanNewInvoice = "CanNewInvoice";
        public static readonly string IgeaSetLicence = "SetLicence";
        public static readonly string IgeaSetSetup = "SetSetup";
        public static readonly string IgeaWriteData = "WriteData";
        public static readonly string IgeaReadData = "ReadData";
    }
}
