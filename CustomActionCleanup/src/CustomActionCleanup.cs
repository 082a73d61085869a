/*
 * Runs as an installer custom action during uninstall and removes what an Office add-in leaves
 * behind: its registration keys, its VSTO trust and metadata entries, and its ClickOnce cache
 * files. Uninstall settles on the add-in name, then runs three cleanup stages in order, each
 * writing progress through Log to one text file in the user's Documents folder. Every stage
 * catches its own errors, so one failing key or file is logged and the remaining work still runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Linq;
using Microsoft.Win32;

namespace CustomActionCleanup
{
    /// <summary>
    /// RunInstaller(true) lets installer tooling find this class and call its Uninstall override.
    /// </summary>
    [RunInstaller(true)]
    public class CustomActionCleanup : Installer
    {
        public override void Uninstall(IDictionary savedState)
        {
            // The path is computed before the try block so the fatal-error handler can still log
            // to it; Log appends, so repeated uninstalls add to the same file.
            string logPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "DallatecVSTO_Addin_UninstallLog.txt");
            try
            {
                Log(logPath, "=== VSTO Add-in Cleanup Started ===");

                // Context.Parameters holds the custom action's name=value arguments; a missing or
                // blank addinName falls back to a fixed default name.
                string addinName = Context.Parameters["addinName"];
                if (string.IsNullOrWhiteSpace(addinName))
                    addinName = "DallatecOutlookAddIn"; // fallback

                Log(logPath, $"Using Add-in name: {addinName}");

                // 1. Remove Outlook Add-in registry keys (both hives, both views)
                string[] outlookKeys = new[]
                {
                    $@"Software\Microsoft\Office\Outlook\Addins\{addinName}",
                    $@"Software\Microsoft\Office\Outlook\AddinsData\{addinName}"
                };
                // Each path is tried in both the current-user and local-machine hives; writing to
                // local machine may need elevated rights, and a denied attempt is only logged.
                foreach (var key in outlookKeys)
                {
                    DeleteKeyIfExists(RegistryHive.CurrentUser, key, logPath);
                    DeleteKeyIfExists(RegistryHive.LocalMachine, key, logPath);
                }

                // 2. Remove this add-in's VSTO trust cache entries (both hives, both views)
                string[] trustKeys = new[]
                {
                    @"Software\Microsoft\VSTO\SolutionMetadata",
                    @"Software\Microsoft\VSTO\Security\Inclusion"
                };
                foreach (var key in trustKeys)
                {
                    // The add-in name is passed down so only this add-in's children under the
                    // shared parent keys are matched.
                    DeleteAllSubKeys(RegistryHive.CurrentUser, key, addinName, logPath);
                    DeleteAllSubKeys(RegistryHive.LocalMachine, key, addinName, logPath);
                }

                // 3. Remove this add-in's entries from the ClickOnce deployment cache
                DeleteClickOnceCache(addinName, logPath);

                Log(logPath, "=== VSTO Add-in Cleanup Finished ===");
            }
            catch (Exception ex)
            {
                // Nothing is rethrown, so a cleanup error never propagates out of Uninstall to the
                // installer.
                Log(logPath, $"[FATAL] Unexpected error: {ex.Message}");
            }
        }

        /// <summary>
        /// Returns nothing; a key absent from every tried view produces one summary line on top of
        /// the per-view lines logged by TryDeleteKey.
        /// </summary>
        private void DeleteKeyIfExists(RegistryHive hive, string subKeyPath, string logPath)
        {
            // Try 64-bit view
            bool deleted = TryDeleteKey(hive, RegistryView.Registry64, subKeyPath, logPath);
            // If on 64-bit OS, also try 32-bit view
            if (!deleted && Environment.Is64BitOperatingSystem)
            {
                // The 32-bit view is tried only when the 64-bit attempt returned false.
                deleted = TryDeleteKey(hive, RegistryView.Registry32, subKeyPath, logPath);
            }
            if (!deleted)
            {
                Log(logPath, $"[INFO] Registry key not found for deletion: {hive}\\{subKeyPath}");
            }
        }

        /// <summary>
        /// Returns true only when the key was found and deleted; absence and any exception both
        /// give false, so the caller cannot tell them apart.
        /// </summary>
        private bool TryDeleteKey(RegistryHive hive, RegistryView view, string subKeyPath, string logPath)
        {
            try
            {
                using (var baseKey = RegistryKey.OpenBaseKey(hive, view))
                using (var key = baseKey.OpenSubKey(subKeyPath, true))
                {
                    if (key != null)
                    {
                        baseKey.DeleteSubKeyTree(subKeyPath);
                        Log(logPath, $"[SUCCESS] Deleted key: {hive} ({view})\\{subKeyPath}");
                        return true;
                    }
                    else
                    {
                        Log(logPath, $"[INFO] Key not found: {hive} ({view})\\{subKeyPath}");
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                Log(logPath, $"[ERROR] Failed to delete key: {hive} ({view})\\{subKeyPath}. Error: {ex.Message}");
                return false;
            }
        }

        private void DeleteAllSubKeys(RegistryHive hive, string parentKeyPath, string addinName, string logPath)
        {
            Log(logPath, $"Attempting to delete the add-in's subkeys under: {hive}\\{parentKeyPath}");
            // Unlike DeleteKeyIfExists, both views are always visited, even on a 32-bit OS, and
            // the parent key itself is kept; only the children whose name or one of whose values
            // (such as the manifest Url) holds the add-in name are removed, so other add-ins keep
            // their entries.
            foreach (RegistryView view in new[] { RegistryView.Registry64, RegistryView.Registry32 })
            {
                try
                {
                    using (var baseKey = RegistryKey.OpenBaseKey(hive, view))
                    using (var parentKey = baseKey.OpenSubKey(parentKeyPath, true))
                    {
                        if (parentKey == null)
                        {
                            Log(logPath, $"[INFO] Parent key not found: {hive} ({view})\\{parentKeyPath}");
                            continue;
                        }
                        // Names are read into an array first, so deleting children inside the loop
                        // does not disturb the list being walked.
                        string[] subKeyNames = parentKey.GetSubKeyNames();
                        foreach (var subKeyName in subKeyNames)
                        {
                            try
                            {
                                // The match is a case-insensitive substring test; for example, an
                                // add-in name of "MyAddIn" matches a subkey named
                                // "myaddin.vsto|abc".
                                bool ours = subKeyName.IndexOf(addinName, StringComparison.OrdinalIgnoreCase) >= 0;
                                using (var subKey = parentKey.OpenSubKey(subKeyName))
                                    ours |= subKey.GetValueNames().Any(v => Convert.ToString(subKey.GetValue(v)).IndexOf(addinName, StringComparison.OrdinalIgnoreCase) >= 0);
                                if (!ours) continue;
                                parentKey.DeleteSubKeyTree(subKeyName);
                                Log(logPath, $"[SUCCESS] Deleted subkey: {hive} ({view})\\{parentKeyPath}\\{subKeyName}");
                            }
                            catch (Exception ex)
                            {
                                // This inner catch covers one subkey only, so the remaining
                                // children are still checked.
                                Log(logPath, $"[ERROR] Failed to delete subkey: {hive} ({view})\\{parentKeyPath}\\{subKeyName}. Error: {ex.Message}");
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log(logPath, $"[ERROR] Exception enumerating/deleting subkeys: {hive} ({view})\\{parentKeyPath}. Error: {ex.Message}");
                }
            }
        }

        private void DeleteClickOnceCache(string addinName, string logPath)
        {
            try
            {
                // Only the folders and files in the per-user ClickOnce store whose names hold the
                // add-in name are removed; other ClickOnce apps keep their cached files.
                string clickOncePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), @"AppData\Local\Apps\2.0");
                if (Directory.Exists(clickOncePath))
                {
                    Log(logPath, $"Deleting the add-in's entries from ClickOnce cache folder: {clickOncePath}");
                    // AllDirectories finds matches at any depth; the Exists check skips folders
                    // already removed because an earlier match contained them.
                    foreach (var folder in Directory.GetDirectories(clickOncePath, $"*{addinName}*", SearchOption.AllDirectories))
                        if (Directory.Exists(folder)) Directory.Delete(folder, true);
                    // Files are searched after the folder pass, so only matching files outside the
                    // removed folders are left to delete.
                    foreach (var file in Directory.GetFiles(clickOncePath, $"*{addinName}*", SearchOption.AllDirectories))
                        File.Delete(file);
                    Log(logPath, "[SUCCESS] ClickOnce cache entries deleted.");
                }
                else
                {
                    Log(logPath, $"[INFO] ClickOnce cache folder not found: {clickOncePath}");
                }
            }
            catch (Exception ex)
            {
                // A single failure here stops the rest of this cache pass, but Uninstall carries
                // on.
                Log(logPath, $"[ERROR] Failed to delete ClickOnce cache. Error: {ex.Message}");
            }
        }

        private void Log(string logPath, string message)
        {
            try
            {
                // Each call appends one line: a UTC timestamp in the sortable "u" format, a space,
                // then the message.
                File.AppendAllText(logPath, $"{DateTime.UtcNow:u} {message}{Environment.NewLine}");
            }
            catch { }
        }
    }
}
