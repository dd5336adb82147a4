/*
 * Runs the gateway's "IGEA" actions and the COM class inside xUnit tests. Each test gets its own
 * temp folder, which the registry value "Path Archivi Base" points at, and a local HTTP service
 * whose address is registered in Context.Services under "PersonnelService". The constructor sets
 * up the folder, the registry value and the service in that order, and Dispose undoes them in
 * reverse, so no test sees another's licence, cache or data. The tests cover licence checks on
 * invoices, reading data with and without the service, matching invoice arguments against stored
 * data, and the exceptions thrown for malformed calls.
 */
using System;
using System.IO;
using System.Threading;
using Microsoft.Win32;
using valvivex.it.AIS.Connector.Common;
using valvivex.it.AIS.Services;
using Xunit;

namespace Backend.Tests.AIS
{
    /// <summary>
    /// The IGEA actions as the practice program calls them (GatewayServices.Execute, IgeaServiceCOM),
    /// with the personnel service stand-in running and named in the settings, and the local cache
    /// in a folder of its own (Profim2000's "Path Archivi Base").
    /// </summary>
    public class IgeaTests : IDisposable
    {
        const string User = "11111111-2222-3333-4444-555555555555";
        const string Patient = "22222222-2222-3333-4444-555555555555";
        const string Archive = "33333333-2222-3333-4444-555555555555";
        const string FiscalCode = "RSSMRA60A01H501U";
        static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// The "N" format gives 32 hex digits without hyphens, so every test instance gets a folder
        /// name no other run uses.
        /// </summary>
        readonly string folder = Path.Combine(Path.GetTempPath(), "igea" + Guid.NewGuid().ToString("N"));
        readonly ServicesStandIn service;
        readonly GatewayServices gateway = new GatewayServices();

        public IgeaTests()
        {
            Directory.CreateDirectory(folder);
            using (var key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Melredex\Profim2000"))
                key.SetValue("Path Archivi Base", folder);
            // The service keeps its own files in a "service" subfolder, which the recursive delete
            // in Dispose also removes.
            service = new ServicesStandIn(Path.Combine(folder, "service"));
            // The port is known only once the service is running, so the URL is built after it
            // starts.
            Context.Services["PersonnelService"] = "http://127.0.0.1:" + service.Port + "/PersonnelService";
        }

        public void Dispose()
        {
            Context.Services.Remove("PersonnelService");
            service.Dispose();
            // Only the value the constructor wrote is deleted; the key itself stays.
            using (var key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Melredex\Profim2000"))
                key.DeleteValue("Path Archivi Base");
            Directory.Delete(folder, true);
        }

        object Execute(string action, string param)
        {
            // Blocks on the task's Result so each action has finished before the next assertion
            // looks at its returned object.
            return gateway.Execute("IGEA", action, param).Result;
        }

        [Fact]
        public void InvoiceStartsIgeaWithAnEncryptedArgumentOnlyWithAValidLicence()
        {
            string igea = Path.Combine(folder, "Igea.exe");
            // The executable is copied into the test folder; the test later waits for Igea.txt in
            // that same folder.
            File.Copy(Path.Combine(Bin, "Igea.exe"), igea);
            // Action parameters are comma-separated key=value pairs.
            string user = "userUID=" + User + ",userFiscalCode=" + FiscalCode;
            string invoice = user + ",patientUID=" + Patient + ",dbUID=" + Archive;
            Assert.Equal(true, Execute("SetSetup", "igeaFile=" + igea));
            // Before any licence is set, both checks refuse. An Expired state still refuses, and
            // only Valid lets CanNewInvoice and CreateInvoice return true.
            Assert.Equal(false, Execute("CanNewInvoice", user));
            Assert.Equal(false, Execute("CreateInvoice", invoice));
            Assert.Equal(true, Execute("SetLicence", user + ",IgeaLicenceState=Expired"));
            Assert.Equal(false, Execute("CreateInvoice", invoice));
            Assert.Equal(true, Execute("SetLicence", user + ",IgeaLicenceState=Valid"));
            Assert.Equal(true, Execute("CanNewInvoice", user));
            Assert.Equal(true, Execute("CreateInvoice", invoice));

            string started = Path.Combine(folder, "Igea.txt");
            // Polls at most 200 times at 50 ms, about 10 s, for the started program's output file.
            for (int i = 0; i < 200 && !File.Exists(started); i++) Thread.Sleep(50);
            string[] lines = File.ReadAllLines(started);
            Assert.Single(lines);
            // The argument must decode to a whole number of 16-byte blocks: 32 or 48 bytes pass,
            // 40 would fail.
            Assert.Equal(0, Convert.FromBase64String(lines[0]).Length % 16);
        }

        [Fact]
        public void DataIsReadBackFromTheServiceAndWithoutItFromTheCache()
        {
            var igea = new IgeaServiceCOM();
            Assert.True(igea.WriteData(User, FiscalCode, "Branca", "Pediatria"));
            // The cache file is deleted after the write, so the read that follows can only succeed
            // through the service.
            File.Delete(Path.Combine(folder, "IgeaLocalData.cache"));
            Assert.Equal("Pediatria", igea.ReadData(User, FiscalCode, "Branca"));

            // With the service entry gone, the write and both reads must go through the local
            // cache alone.
            Context.Services.Remove("PersonnelService");
            Assert.True(igea.WriteData(User, FiscalCode, "Branca", "Chirurgia"));
            Assert.Equal("Chirurgia", Execute("ReadData", "userUID=" + User + ",userFiscalCode=" + FiscalCode + ",keyParam=Branca"));
            // A trailing comma in the parameters returns the same value as without it.
            Assert.Equal("Chirurgia", Execute("ReadData", "userUID=" + User + ",userFiscalCode=" + FiscalCode + ",keyParam=Branca,"));
        }

        [Fact]
        public void InvoiceArgumentsMustAllHoldTheirValues()
        {
            var igea = new IgeaServiceCOM();
            // The licence is made Valid first, so only the argument matching decides the results
            // below.
            Execute("SetLicence", "userUID=" + User + ",userFiscalCode=" + FiscalCode + ",IgeaLicenceState=Valid");
            igea.WriteData(User, FiscalCode, "Branca", "Pediatria");
            igea.WriteData(User, FiscalCode, "Sede", "Roma");

            Assert.True(igea.CanCreateInvoice(User, FiscalCode, "Branca=Pediatria,Sede=Roma"));
            // A mismatching value fails the check whether it comes first or last in the list.
            Assert.False(igea.CanCreateInvoice(User, FiscalCode, "Sede=Milano,Branca=Pediatria"));
            Assert.False(igea.CanCreateInvoice(User, FiscalCode, "Branca=Pediatria,Sede=Milano"));
            // The value of "args" itself contains '='; it is passed on as the key=value pair
            // "Sede=Roma".
            Assert.Equal(true, Execute("CanNewInvoice", "userUID=" + User + ",userFiscalCode=" + FiscalCode + ",args=Sede=Roma"));
        }

        [Fact]
        public void WrongCallsGiveTheCodesOwnErrors()
        {
            // A missing keyParam, a non-GUID userUID, a key with no '=' and a key with no value
            // all give ArgumentException.
            Assert.Throws<ArgumentException>(() => Execute("ReadData", "userUID=" + User + ",userFiscalCode=" + FiscalCode));
            Assert.Throws<ArgumentException>(() => Execute("ReadData", "userUID=nonguid,userFiscalCode=" + FiscalCode + ",keyParam=Branca"));
            Assert.Throws<ArgumentException>(() => Execute("ReadData", "userUID"));
            Assert.Throws<ArgumentException>(() => Execute("ReadData", "userUID=" + User + ",userFiscalCode=" + FiscalCode + ",keyParam"));
            // An unknown action gives NotImplementedException with "Wrong action " followed by the
            // action name.
            Assert.Equal("Wrong action Fattura", Assert.Throws<NotImplementedException>(() => Execute("Fattura", "userUID=" + User)).Message);
            // Called on the gateway directly because the Execute helper always passes "IGEA"; any
            // other service name gives a plain Exception.
            Assert.Equal("Wrong service name for GSR", Assert.Throws<Exception>(() => gateway.Execute("GSR", "ReadData", "userUID=" + User)).Message);
        }
    }
}
