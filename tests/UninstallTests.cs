/*
 * Runs the installer program's uninstall under mono with HOME and the machine registry path
 * pointed at a fresh temporary folder, so the registry keys it deletes are plain folders the test
 * can seed and inspect. Each test writes key folders and values.xml files into both hives and
 * ClickOnce cache folders, runs Uninstall, then checks which folders survive and which lines
 * reached the log. Dispose deletes the whole folder, and xUnit creates a new instance for each
 * test, so no state carries over.
 */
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
        /// <summary>
        /// A new Guid per instance keeps tests that run in parallel from sharing a registry or
        /// cache.
        /// </summary>
        private readonly string home = Path.Combine(Path.GetTempPath(), "uninstall-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Mono keeps the current user's registry under HOME/.mono/registry.
        /// </summary>
        private string UserHive => Path.Combine(home, ".mono/registry/CurrentUser/software/microsoft");
        /// <summary>
        /// This sits under the MONO_REGISTRY_PATH folder set in Uninstall.
        /// </summary>
        private string MachineHive => Path.Combine(home, "machine/LocalMachine/software/microsoft");

        public void Dispose() => Directory.Delete(home, true);

        private string Uninstall(params string[] arguments)
        {
            // UseShellExecute must be false for EnvironmentVariables to apply. Arguments are
            // joined with spaces and not quoted, so an argument containing a space would split in
            // two.
            var start = new ProcessStartInfo("mono", $"\"{typeof(InstallerHost.Program).Assembly.Location}\" {string.Join(" ", arguments)}") { UseShellExecute = false };
            start.EnvironmentVariables["HOME"] = home;
            start.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(home, "machine");
            // Lets Mono resolve the program's backslash and mixed-case paths against these
            // lowercase folders.
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            // Waiting for exit makes sure the log is complete; the exit code is not checked.
            using (var process = Process.Start(start)) process.WaitForExit();
            // Throws if the program wrote no log into HOME.
            return File.ReadAllText(Path.Combine(home, "DallatecVSTO_Addin_UninstallLog.txt"));
        }

        private void Keys(params string[] keys)
        {
            foreach (var hive in new[] { UserHive, MachineHive })
                foreach (var key in keys)
                    Directory.CreateDirectory(Path.Combine(hive, key.ToLowerInvariant()));
        }

        /// <summary>Makes the key in both hives with one string value, as Mono's values.xml holds it.</summary>
        private void Value(string key, string name, string data)
        {
            Keys(key);
            foreach (var hive in new[] { UserHive, MachineHive })
                File.WriteAllText(Path.Combine(hive, key.ToLowerInvariant(), "values.xml"), $"<values><value name=\"{name}\" type=\"string\">{data}</value></values>");
        }

        [Fact]
        public void UninstallRemovesTheAddinsKeysTrustCacheEntriesAndClickOnceFilesAndNoOthers()
        {
            // Inclusion 5678 gets a child subkey, so removing it requires a recursive delete.
            Keys("office/outlook/addins/MeetingsAddin", "office/outlook/addinsdata/MeetingsAddin",
                 "office/outlook/addins/OtherAddin", "vsto/security/inclusion/5678/child");
            // The metadata and inclusion entries tie to an add-in only through their value, not
            // their key name; the 9999 entries belong to OtherAddin and must stay.
            Value("vsto/solutionmetadata/{1234}", "addInName", "MeetingsAddin");
            Value("vsto/solutionmetadata/{9999}", "addInName", "OtherAddin");
            Value("vsto/security/inclusion/5678", "Url", "file:///C:/Program Files/M/MeetingsAddin.vsto");
            Value("vsto/security/inclusion/9999", "Url", "file:///C:/Program Files/O/OtherAddin.vsto");
            string cache = Path.Combine(home, "AppData/Local/Apps/2.0");
            // The abbreviated folders can be told apart only by the dll inside them, while
            // data/other holds no add-in file and must survive.
            foreach (var folder in new[] { "ab/MeetingsAddin.vsto_1", "ab/meet..ddin_1", "ab/othe..ddin_1", "data/other" })
                Directory.CreateDirectory(Path.Combine(cache, folder));
            File.WriteAllText(Path.Combine(cache, "ab/meet..ddin_1/MeetingsAddin.dll"), "");
            File.WriteAllText(Path.Combine(cache, "ab/othe..ddin_1/OtherAddin.dll"), "");

            string log = Uninstall("/addinName=MeetingsAddin");

            foreach (var hive in new[] { UserHive, MachineHive })
            {
                Assert.False(Directory.Exists(Path.Combine(hive, "office/outlook/addins/meetingsaddin")));
                Assert.False(Directory.Exists(Path.Combine(hive, "office/outlook/addinsdata/meetingsaddin")));
                Assert.True(Directory.Exists(Path.Combine(hive, "office/outlook/addins/otheraddin")));
                // Single also proves that {1234} was deleted and nothing else was.
                Assert.Equal("{9999}", Path.GetFileName(Directory.GetDirectories(Path.Combine(hive, "vsto/solutionmetadata")).Single()));
                Assert.Equal("9999", Path.GetFileName(Directory.GetDirectories(Path.Combine(hive, "vsto/security/inclusion")).Single()));
            }
            Assert.False(Directory.Exists(Path.Combine(cache, "ab/MeetingsAddin.vsto_1")));
            // OtherAddin.dll must be the only file left anywhere in the cache.
            Assert.Equal(new[] { "OtherAddin.dll" }, Directory.GetFiles(cache, "*", SearchOption.AllDirectories).Select(Path.GetFileName));
            Assert.True(Directory.Exists(Path.Combine(cache, "data/other")));
            Assert.Contains("Using Add-in name: MeetingsAddin", log);
            // The log names keys in their Windows casing, with the hive and the 64-bit registry
            // view.
            Assert.Contains(@"[SUCCESS] Deleted key: CurrentUser (Registry64)\Software\Microsoft\Office\Outlook\Addins\MeetingsAddin", log);
            Assert.Contains(@"[SUCCESS] Deleted key: LocalMachine (Registry64)\Software\Microsoft\Office\Outlook\AddinsData\MeetingsAddin", log);
            Assert.Contains(@"[SUCCESS] Deleted subkey: LocalMachine (Registry64)\Software\Microsoft\VSTO\Security\Inclusion\5678", log);
            Assert.Contains("[SUCCESS] ClickOnce cache entries deleted.", log);
            Assert.Contains("=== VSTO Add-in Cleanup Finished ===", log);
        }

        [Fact]
        public void ABlankAddinNameFallsBackToTheDefault()
        {
            Keys("office/outlook/addins/DallatecOutlookAddIn");
            // An empty value is handled like a missing name and falls back to the default add-in
            // name.
            string log = Uninstall("/addinName=");
            Assert.Contains("Using Add-in name: DallatecOutlookAddIn", log);
            // Only the user hive is checked here.
            Assert.False(Directory.Exists(Path.Combine(UserHive, "office/outlook/addins/dallatecoutlookaddin")));
        }
    }
}
