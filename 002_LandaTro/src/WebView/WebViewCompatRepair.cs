/*
 * Finds Windows compatibility-layer registry values that apply the HIGHDPIAWARE flag to
 * msedgewebview2.exe or OUTLOOK.EXE. It deletes those under the current user and only records
 * those under the local machine. TryRepairLayers makes one writable pass over HKCU and two
 * read-only passes over the HKLM key and its Wow6432Node mirror, all filling one shared result
 * object. Registry errors are caught and logged per key, so a missing or unreadable key never
 * stops the other passes.
 */
using log4net;
using System.Collections.Generic;
using Microsoft.Win32;

namespace LandaTro.WebView
{
    /// <summary>
    /// Result of cleaning AppCompatFlags\Layers entries that force HighDPI compatibility
    /// for WebView2 child processes or Outlook.
    ///
    /// Machine-level HKLM Layers entries cannot be removed without admin — they are
    /// logged for diagnostics only.
    /// </summary>
    public sealed class WebViewCompatRepairResult
    {
        /// <summary>
        /// Counts only successful HKCU deletions; RemovedEntries holds the same items as "HKCU:
        /// &lt;value name&gt;".
        /// </summary>
        public int RemovedCount { get; set; }
        public List<string> RemovedEntries { get; } = new List<string>();
        public List<string> SkippedMachineEntries { get; } = new List<string>();
    }

    public static class WebViewCompatRepair
    {
        private const string LayersRelativePath =
            @"Software\Microsoft\Windows NT\CurrentVersion\AppCompatFlags\Layers";

        private const string LayersWow6432RelativePath =
            @"Software\Wow6432Node\Microsoft\Windows NT\CurrentVersion\AppCompatFlags\Layers";

        /// <summary>
        /// Matched as a case-insensitive substring of the value data, so data carrying other layer
        /// flags beside it still matches.
        /// </summary>
        private const string HighDpiCompatFlag = "HIGHDPIAWARE";

        /// <summary>
        /// Scan and repair compat flags. Safe to call from a background thread.
        /// This method is idempotent.
        /// </summary>
        public static WebViewCompatRepairResult TryRepairLayers()
        {
            WebViewCompatRepairResult result = new WebViewCompatRepairResult();

            // Only the per-user key is opened writable; both machine-level passes only collect
            // matches.
            RepairLayersKey(Registry.CurrentUser, LayersRelativePath, "HKCU", writable: true, result);
            ScanLayersKey(Registry.LocalMachine, LayersRelativePath, "HKLM", result);
            ScanLayersKey(Registry.LocalMachine, LayersWow6432RelativePath, "HKLM\\Wow6432Node", result);

            if (result.RemovedCount > 0)
            {
                WebView2.logger.Info("WebViewCompatRepair: removed " + result.RemovedCount + " HKCU Layers entries");
            }

            if (result.SkippedMachineEntries.Count > 0)
            {
                WebView2.logger.Info(
                    "WebViewCompatRepair: found " + result.SkippedMachineEntries.Count +
                    " machine-level Layers entries (require admin to remove)");
            }

            return result;
        }

        private static void RepairLayersKey(
            RegistryKey hive,
            string subKeyPath,
            string hiveLabel,
            bool writable,
            WebViewCompatRepairResult result)
        {
            try
            {
                // OpenSubKey returns null for a missing key, which is a quiet no-op. An access
                // failure throws instead and is logged by the catch below.
                using (RegistryKey layers = hive.OpenSubKey(subKeyPath, writable))
                {
                    if (layers == null) return;

                    ProcessLayersKey(layers, hiveLabel, writable, result);
                }
            }
            catch (System.Exception ex)
            {
                WebView2.logger.Info("WebViewCompatRepair: error accessing " + hiveLabel + " Layers: " + ex.Message);
            }
        }

        private static void ScanLayersKey(RegistryKey hive, string subKeyPath, string hiveLabel, WebViewCompatRepairResult result)
        {
            // Opening read-only routes every match into SkippedMachineEntries instead of deleting
            // it.
            RepairLayersKey(hive, subKeyPath, hiveLabel, writable: false, result);
        }

        private static void ProcessLayersKey(
            RegistryKey layers,
            string hiveLabel,
            bool writable,
            WebViewCompatRepairResult result)
        {
            // The names are taken as an array before the loop, so deleting values does not disturb
            // the enumeration.
            string[] valueNames = layers.GetValueNames();
            foreach (string valueName in valueNames)
            {
                if (!IsProblematicLayersEntry(valueName, layers.GetValue(valueName)))
                {
                    continue;
                }

                if (writable)
                {
                    try
                    {
                        // A value already gone by the time of deletion does not throw.
                        layers.DeleteValue(valueName, throwOnMissingValue: false);
                        result.RemovedCount++;
                        result.RemovedEntries.Add(hiveLabel + ": " + valueName);
                        WebView2.logger.Info(
                            "WebViewCompatRepair: removed " + hiveLabel + " entry: " + valueName);
                    }
                    catch (System.Exception ex)
                    {
                        WebView2.logger.Info(
                            "WebViewCompatRepair: failed to remove " + valueName + ": " + ex.Message);
                    }
                }
                else
                {
                    result.SkippedMachineEntries.Add(hiveLabel + ": " + valueName);
                    WebView2.logger.Info(
                        "WebViewCompatRepair: found " + hiveLabel + " entry (admin required): " + valueName);
                }
            }
        }

        private static bool IsProblematicLayersEntry(string valueName, object value)
        {
            // An empty name is the key's default value and is never treated as an entry.
            if (string.IsNullOrEmpty(valueName) || value == null)
            {
                return false;
            }

            // Non-string data such as a DWORD is compared through its text form, which cannot
            // contain the flag.
            string stringValue = value.ToString();
            if (stringValue.IndexOf(HighDpiCompatFlag, System.StringComparison.OrdinalIgnoreCase) < 0)
            {
                return false;
            }

            // Layers value names are executable paths. For example, a name ending in
            // \msedgewebview2.exe with data containing HIGHDPIAWARE matches, while the same data
            // on any other executable does not.
            return valueName.EndsWith(
                    "msedgewebview2.exe",
                    System.StringComparison.OrdinalIgnoreCase)
                || valueName.EndsWith("OUTLOOK.EXE", System.StringComparison.OrdinalIgnoreCase);
        }
    }
}
