using System;
using System.Collections.Generic;
using System.Management;

namespace LandaTro.helpers
{
    /// <summary>
    /// Machine details shown on the settings dialog's info tab.
    /// </summary>
    public static class SystemInfo
    {
        /// <summary>
        /// Windows version text, e.g. "Microsoft Windows NT 10.0.19045.0".
        /// </summary>
        public static string OperatingSystemVersionString
        {
            get { return Environment.OSVersion.VersionString; }
        }

        /// <summary>
        /// Names of the video controllers reported by WMI, comma separated. Empty when WMI cannot
        /// be queried; the failure is logged.
        /// </summary>
        public static string GraphicCards
        {
            get
            {
                var names = new List<string>();
                try
                {
                    using (var searcher = new ManagementObjectSearcher("SELECT Name FROM Win32_VideoController"))
                    {
                        foreach (ManagementBaseObject card in searcher.Get())
                        {
                            names.Add(Convert.ToString(card["Name"]));
                        }
                    }
                }
                catch (Exception ex)
                {
                    Utils.logError("SystemInfo GraphicCards: " + ex.Message);
                }
                return string.Join(", ", names);
            }
        }
    }
}
