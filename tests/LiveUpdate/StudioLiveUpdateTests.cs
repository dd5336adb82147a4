using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.CSharp;
using Microsoft.Win32;
using StudioLiveUpdate;
using Xunit;

namespace Backend.Tests.LiveUpdate
{
    /// <summary>
    /// The live-update service stand-in on a free port, and an AppDomain for the program whose
    /// configuration is the program's own pointed at that port; Infantia and Profim are installed in
    /// the data folder with an executable of file version 3.4.5.0.
    /// </summary>
    public sealed class LiveUpdateService : IDisposable
    {
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "liveupdate-" + Guid.NewGuid().ToString("N"));
        public readonly ProgramDomain Program;
        private readonly ServicesStandIn service;

        public LiveUpdateService()
        {
            service = new ServicesStandIn(Folder);
            string root = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../");
            string config = Path.Combine(Folder, "StudioLiveUpdate.exe.config");
            File.WriteAllText(config, File.ReadAllText(root + "006_StudioLiveUpdate/bin/Debug/StudioLiveUpdate.exe.config").Replace("127.0.0.1:8731", "127.0.0.1:" + service.Port));
            Program = Start(config);

            foreach (string product in new[] { "Infantia", "Profim2000" })
            {
                new CSharpCodeProvider().CompileAssemblyFromSource(new CompilerParameters { GenerateExecutable = true, OutputAssembly = Path.Combine(Folder, product + ".exe") },
                    "[assembly: System.Reflection.AssemblyFileVersion(\"3.4.5.0\")] class P { static void Main() { } }");
                Program.Set(@"SOFTWARE\Melredex\" + product, "Path Applicativo", Folder);
            }
        }

        /// <summary>
        /// The program in an AppDomain of its own with the given configuration file.
        /// </summary>
        public ProgramDomain Start(string config)
        {
            AppDomain domain = AppDomain.CreateDomain("StudioLiveUpdate", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config });
            return (ProgramDomain)domain.CreateInstanceAndUnwrap(typeof(ProgramDomain).Assembly.FullName, typeof(ProgramDomain).FullName);
        }

        public void Catalogue(params string[] lines) => File.WriteAllLines(Path.Combine(Folder, "catalogue.txt"), lines);

        public void Dispose()
        {
            // The domain is not unloaded: Mono 6.8 keeps the delegates it marshalled (the splash's
            // WinForms) and later aborts the process when another domain starts WinForms.
            service.Dispose();
            Directory.Delete(Folder, true);
        }
    }

    /// <summary>
    /// The program's jobs in its AppDomain, and the HKLM values they read and write (Mono's
    /// registry is cached per AppDomain).
    /// </summary>
    public class ProgramDomain : MarshalByRefObject
    {
        /// <summary>
        /// Waits for the splash screen's worker to end, as the process would: Mono's WinForms
        /// crashes when two threads drive it at once. The program's error box is closed when it
        /// shows, so a failure gives false.
        /// </summary>
        public bool LiveUpdate(params string[] args)
        {
            var function = new Function();
            bool result;
            using (var timer = new System.Windows.Forms.Timer { Interval = 1000, Enabled = true })
            {
                timer.Tick += (s, e) => { foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList()) box.Close(); };
                result = function.LiveUpdate(args);
            }
            var worker = (BackgroundWorker)typeof(Function).GetField("bgw", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(function);
            while (worker != null && worker.IsBusy)
                Thread.Sleep(10);
            return result;
        }

        public bool CheckUpdate(string productCode)
        {
            AISUser user = null;
            return new Studio().CheckUpdate(productCode, null, ref user);
        }

        public object Get(string key, string name) => Registry.LocalMachine.OpenSubKey(key)?.GetValue(name);

        public void Set(string key, string name, string value, bool currentUser = false)
        {
            using (RegistryKey rk = (currentUser ? Registry.CurrentUser : Registry.LocalMachine).CreateSubKey(key))
                rk.SetValue(name, value);
        }

        public void Delete(string key, string name = null, bool currentUser = false)
        {
            if (name == null)
                Registry.LocalMachine.DeleteSubKeyTree(key, false);
            else
                using (RegistryKey rk = (currentUser ? Registry.CurrentUser : Registry.LocalMachine).CreateSubKey(key))
                    rk.DeleteValue(name, false);
        }
    }

    public partial class StudioLiveUpdateTests : IClassFixture<LiveUpdateService>
    {
        private const string Infantia = @"SOFTWARE\Melredex\SetupData\Infantia";
        private readonly LiveUpdateService service;
        private readonly ProgramDomain program;

        public StudioLiveUpdateTests(LiveUpdateService service)
        {
            this.service = service;
            program = service.Program;
        }

        [Fact]
        public void AgreementIsRecordedOnlyWhenAccepted()
        {
            program.Delete(Infantia);
            Assert.True(program.LiveUpdate("-a:2.1,INF,false"));
            Assert.Null(program.Get(Infantia, "VersionAgree"));

            Assert.True(program.LiveUpdate("-a:2.1,INF"));
            Assert.Equal("2.1", program.Get(Infantia, "VersionAgree"));
            Assert.True(DateTime.Now - DateTime.Parse((string)program.Get(Infantia, "AcceptanceDate"), new CultureInfo("en-US")) < TimeSpan.FromMinutes(1));
        }

        [Fact]
        public void ProductCheckIsAnsweredFromTheCatalogue()
        {
            // The installed version is the file's major.minor.private plus its write date.
            string exe = Path.Combine(service.Folder, "Profim2000.exe");
            service.Catalogue("PROFIM 3.4.0.240315 http://127.0.0.1/Profim.exe");
            program.Delete(@"SOFTWARE\VALVIVEX", "DeviceID");

            File.SetLastWriteTime(exe, new DateTime(2024, 3, 14));
            Assert.True(program.CheckUpdate("PRO"));
            object deviceId = program.Get(@"SOFTWARE\VALVIVEX", "DeviceID");
            Assert.NotNull(deviceId);

            File.SetLastWriteTime(exe, new DateTime(2024, 3, 15));
            Assert.False(program.CheckUpdate("PRO"));
            Assert.Equal(deviceId, program.Get(@"SOFTWARE\VALVIVEX", "DeviceID"));
        }

        [Fact]
        public void ACheckIsAnsweredWhenTheLogCannotBeOpened()
        {
            // The log's path, the setting named as its listener, is in a folder that does not exist.
            string config = Path.Combine(service.Folder, "StudioLiveUpdate.exe.config");
            string missingLog = Path.Combine(service.Folder, "StudioLiveUpdate.missinglog.config");
            File.WriteAllText(missingLog, File.ReadAllText(config).Replace("<appSettings>",
                "<appSettings><add key=\"LiveUpdatesLog\" value=\"" + Path.Combine(service.Folder, "missing", "StudioLiveUpdate.log") + "\" />"));
            service.Catalogue("PROFIM 3.4.0.240315 http://127.0.0.1/Profim.exe");
            File.SetLastWriteTime(Path.Combine(service.Folder, "Profim2000.exe"), new DateTime(2024, 3, 14));

            Assert.True(service.Start(missingLog).CheckUpdate("PRO"));
        }

        [Fact]
        public void ComponentCheckTriesEachCandidateAndRecordsTheStatus()
        {
            service.Catalogue("INFANTIA_BDPF 2026.1.1 http://127.0.0.1/BDPF.zip", "INFANTIA_BDPA 2026.2.1 http://127.0.0.1/BDPA.zip");
            program.Delete(Infantia);

            Assert.True(program.LiveUpdate("-c:INF,BDTB=2026.1.1,BDPF=2026.1.1|BDPA=2026.1.1"));
            Assert.Equal("Found", program.Get(Infantia, "LiveUpdateStatus"));

            // The list may be the only parameter (Venere, with no splash screen).
            Forget();
            Assert.True(program.LiveUpdate("-c:VEN,BDPF=2026.1.1|BDPA=2026.1.1"));
            Assert.Contains("\"ProductCode\":\"VENERE_BDPA\"", Sent("checks.txt").Last());
        }
    }
}
