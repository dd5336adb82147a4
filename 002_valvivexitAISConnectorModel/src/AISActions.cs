/*
 * Holds the action names as public static string fields and lists them through reflection. Any new
 * string field added here therefore also shows up in GetActions without further changes.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace valvivex.it.AIS.Connector.Model
{
    [Obsolete("Da eliminare")]
    public static class AISactions
    {

        //AIS Actions

        public static readonly string PrescriptionOpen = "PrescriptionOpen";
        public static readonly string PrescriptionPrint = "PrescriptionPrint";
        public static readonly string PatientRefresh = "PatientRefresh";
        public static readonly string PatientOpen = "PatientOpen";

        public static readonly string QueuePrescriptionDelete = "QueuePrescriptionDelete";


        public static List<string> GetActions()
        {
            var res = new List<string>();
            // Only public static fields are read, and the value is taken with a null instance
            // because the fields are static. Fields of any other type are skipped by the string
            // check below.
            var fields = typeof(AISactions).GetFields(BindingFlags.Public | BindingFlags.Static);
            foreach (var f in fields)
            {
                if (f.FieldType == typeof(string))
                {
                    res.Add((string)f.GetValue(null));
                }
            }
            return res;
        }

    }
}
