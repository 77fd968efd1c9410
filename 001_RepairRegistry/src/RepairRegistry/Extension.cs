/*
 * Adds RegistryKey extensions that read or write one value under each of the five add-in names on
 * an already open key, closing that key afterwards unless closed is false.
 */
using Microsoft.Win32;

namespace RepairRegistry
{
    public static class Extension
    {
        /// <summary>
        /// Each line is three spaces, the name and then the value with no separator; an absent
        /// value adds just the name, since ?.ToString() gives null and null concatenates as empty.
        /// A key closed here must not be reused.
        /// </summary>
        public static string GetValueForAll(this RegistryKey registryKey, bool closed = true)
        {
            string availableregistryValues = string.Empty;
            availableregistryValues += $"   { AppConstants.ZalnoFenOutlookAddOnOld}" + registryKey.GetValue(AppConstants.ZalnoFenOutlookAddOnOld)?.ToString() + System.Environment.NewLine;
            availableregistryValues += $"   { AppConstants.ZalnoFenOutlookAddOnNew}" + registryKey.GetValue(AppConstants.ZalnoFenOutlookAddOnNew)?.ToString() + System.Environment.NewLine;
            availableregistryValues += $"   { AppConstants.ZalnoFenOutlookAppContainerPlus}" + registryKey.GetValue(AppConstants.ZalnoFenOutlookAppContainerPlus)?.ToString() + System.Environment.NewLine;
            availableregistryValues += $"   { AppConstants.ZalnoFenOutlookAppContainerLite}" + registryKey.GetValue(AppConstants.ZalnoFenOutlookAppContainerLite)?.ToString() + System.Environment.NewLine;
            availableregistryValues += $"   { AppConstants.ZalnoFenOutlookAppContainerSage300}" + registryKey.GetValue(AppConstants.ZalnoFenOutlookAppContainerSage300)?.ToString() + System.Environment.NewLine;
            if (closed)
                registryKey.Close();

            return availableregistryValues;
        }

        /// <summary>
        /// The first name comes from the parameter and the other four are fixed; all five get the
        /// same value and kind, and a write that throws skips the close.
        /// </summary>
        public static void SetValueForAll(this RegistryKey registryKey, string zalnoFenOutlookAddOnOld, object value, RegistryValueKind kind, bool closed = true)
        {
            registryKey.SetValue(zalnoFenOutlookAddOnOld, value, kind);
            registryKey.SetValue(AppConstants.ZalnoFenOutlookAddOnNew, value, kind);
            registryKey.SetValue(AppConstants.ZalnoFenOutlookAppContainerPlus, value, kind);
            registryKey.SetValue(AppConstants.ZalnoFenOutlookAppContainerLite, value, kind);
            registryKey.SetValue(AppConstants.ZalnoFenOutlookAppContainerSage300, value, kind);

            if (closed)
                registryKey.Close();
        }
    }
}
