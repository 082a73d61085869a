using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace tests
{
    /// <summary>
    /// Runs the uninstall custom action through the installer stand-in, as a separate process whose
    /// home and machine registry are temporary folders (Mono keeps each registry key as a folder).
    /// </summary>
    public class UninstallTests : IDisposable
    {
        private readonly string home = Path.Combine(Path.GetTempPath(), "uninstall-" + Guid.NewGuid().ToString("N"));
        private string UserHive => Path.Combine(home, ".mono/registry/CurrentUser/software/microsoft");
        private string MachineHive => Path.Combine(home, "machine/LocalMachine/software/microsoft");

        public void Dispose() => Directory.Delete(home, true);

        private string Uninstall(params string[] arguments)
        {
            var start = new ProcessStartInfo("mono", $"\"{typeof(InstallerHost.Program).Assembly.Location}\" {string.Join(" ", arguments)}") { UseShellExecute = false };
            start.EnvironmentVariables["HOME"] = home;
            start.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(home, "machine");
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (var process = Process.Start(start)) process.WaitForExit();
            return File.ReadAllText(Path.Combine(home, "DallatecVSTO_Addin_UninstallLog.txt"));
        }

        private void Keys(params string[] keys)
        {
            foreach (var hive in new[] { UserHive, MachineHive })
                foreach (var key in keys)
                    Directory.CreateDirectory(Path.Combine(hive, key.ToLowerInvariant()));
        }

        [Fact]
        public void UninstallRemovesTheAddinsKeysTheTrustCacheChildrenAndTheClickOnceCache()
        {
            Keys("office/outlook/addins/MeetingsAddin", "office/outlook/addinsdata/MeetingsAddin",
                 "office/outlook/addins/OtherAddin", "vsto/solutionmetadata/{1234}", "vsto/security/inclusion/5678/child");
            Directory.CreateDirectory(Path.Combine(home, "AppData/Local/Apps/2.0/data"));

            string log = Uninstall("/addinName=MeetingsAddin");

            foreach (var hive in new[] { UserHive, MachineHive })
            {
                Assert.False(Directory.Exists(Path.Combine(hive, "office/outlook/addins/meetingsaddin")));
                Assert.False(Directory.Exists(Path.Combine(hive, "office/outlook/addinsdata/meetingsaddin")));
                Assert.True(Directory.Exists(Path.Combine(hive, "office/outlook/addins/otheraddin")));
                Assert.Empty(Directory.GetDirectories(Path.Combine(hive, "vsto/solutionmetadata")));
                Assert.Empty(Directory.GetDirectories(Path.Combine(hive, "vsto/security/inclusion")));
            }
            Assert.False(Directory.Exists(Path.Combine(home, "AppData/Local/Apps/2.0")));
            Assert.Contains("Using Add-in name: MeetingsAddin", log);
            Assert.Contains(@"[SUCCESS] Deleted key: CurrentUser (Registry64)\Software\Microsoft\Office\Outlook\Addins\MeetingsAddin", log);
            Assert.Contains(@"[SUCCESS] Deleted key: LocalMachine (Registry64)\Software\Microsoft\Office\Outlook\AddinsData\MeetingsAddin", log);
            Assert.Contains(@"[SUCCESS] Deleted subkey: LocalMachine (Registry64)\Software\Microsoft\VSTO\Security\Inclusion\5678", log);
            Assert.Contains("[SUCCESS] ClickOnce cache deleted.", log);
            Assert.Contains("=== VSTO Add-in Cleanup Finished ===", log);
        }

        [Fact]
        public void ABlankAddinNameFallsBackToTheDefault()
        {
            Keys("office/outlook/addins/DallatecOutlookAddIn");
            string log = Uninstall("/addinName=");
            Assert.Contains("Using Add-in name: DallatecOutlookAddIn", log);
            Assert.False(Directory.Exists(Path.Combine(UserHive, "office/outlook/addins/dallatecoutlookaddin")));
        }
    }
}
