/*
 * Contract for services that run a named action with string parameters and return a response.
 */
using System.Collections.Specialized;
using System.Runtime.InteropServices;

namespace valvivex.it.AIS.Services
{
    [ComVisible(false)]
    internal interface IService
    {
        ServiceResponse Execute(string action, StringDictionary param);
    }
}
