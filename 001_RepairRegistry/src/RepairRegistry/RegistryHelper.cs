/*
 * Wraps reads, writes, deletes and existence checks on the current-user, local-machine and
 * classes-root hives, choosing the hive from DiRegistries and a path string. Each method opens its
 * own key, closes it before returning and turns every exception into a neutral result, false or
 * the default value, so no registry error reaches the caller. Writes and deletes open through
 * CreateSubKey and so build any missing path, while reads and checks use OpenSubKey and create
 * nothing.
 */
using Microsoft.Win32;
using System;

namespace RepairRegistry
{
    public static class RegistryHelper
    {
        /// <summary>
        /// Write a value in the windows registry
        /// </summary>
        /// <param name="diSysRegToLook">Windows registry part where to look</param>
        /// <param name="strRegistryPath">Registry path</param>
        /// <param name="strElementToWrite">Registry element to write</param>
        /// <param name="strValueToWrite">Registry value to write</param>
        public static bool SetRegistryValue(DiRegistries diSysRegToLook, string strRegistryPath, string strElementToWrite, string strValueToWrite, RegistryValueKind kind = RegistryValueKind.String)
        {
            RegistryKey rk = null;

            bool bResult = false;

            try
            {
                // An empty path or value name returns false without touching the registry.
                if (!string.IsNullOrEmpty(strRegistryPath) && !string.IsNullOrEmpty(strElementToWrite))
                {
                    // CreateSubKey opens the path writable, creating any missing part; a
                    // DiRegistries value other than these three leaves rk null, which also yields
                    // false.
                    if (diSysRegToLook == DiRegistries.CurrentUser)
                        rk = Registry.CurrentUser.CreateSubKey(strRegistryPath, true);
                    else if (diSysRegToLook == DiRegistries.LocalMachine)
                        rk = Registry.LocalMachine.CreateSubKey(strRegistryPath, true);
                    else if (diSysRegToLook == DiRegistries.Classes)
                        rk = Registry.ClassesRoot.CreateSubKey(strRegistryPath, true);

                    if (rk != null)
                    {
                        // For DWord and similar kinds SetValue converts the string, so "1" is
                        // stored as the number 1; text that cannot convert throws and ends in the
                        // catch, returning false.
                        rk.SetValue(strElementToWrite, strValueToWrite, kind);
                        rk.Close();

                        bResult = true;
                    }
                }
            }
            catch
            {
                // Any exception, such as denied access, lands here; the key is closed if it was
                // opened and false is returned.
                if (rk != null)
                    rk.Close();

                bResult = false;
            }

            return bResult;
        }

        /// <Summary>
        /// Read a value from the windows registry
        /// </Summary>       
        /// <param name="diSysRegToLook">Windows registry part where to look</param>
        /// <param name="strRegistryPath">Registry path</param>
        /// <param name="strElementToRead">Registry element to read</param>
        /// <Returns>Returns registry value</Returns>
        public static object GetRegistryValue(DiRegistries diSysRegToLook, string strRegistryPath, string strElementToRead, object defaultValue)
        {
            // The default is what comes back for empty input, a missing key, an unlisted hive or
            // an exception.
            object objValue = defaultValue;

            RegistryKey rk = null;

            try
            {
                if (!string.IsNullOrEmpty(strRegistryPath) && !string.IsNullOrEmpty(strElementToRead))
                {
                    if (diSysRegToLook == DiRegistries.CurrentUser)
                        rk = Registry.CurrentUser.OpenSubKey(strRegistryPath);
                    else if (diSysRegToLook == DiRegistries.LocalMachine)
                        rk = Registry.LocalMachine.OpenSubKey(strRegistryPath);
                    else if (diSysRegToLook == DiRegistries.Classes)
                        rk = Registry.ClassesRoot.OpenSubKey(strRegistryPath);

                    if (rk != null)
                    {
                        // With a non-null default, an absent value and a value whose text is empty
                        // both become the default; e.g. a stored empty string with default "x"
                        // returns "x", while a stored DWord 1 returns the boxed int 1.
                        if (defaultValue != null)
                        {
                            objValue = rk.GetValue(strElementToRead, defaultValue);

                            if (objValue == null)
                                objValue = defaultValue;
                            else if (string.IsNullOrEmpty(objValue.ToString()))
                                objValue = defaultValue;
                        }
                        else
                        {
                            // With a null default the raw value is returned, which is null when
                            // the value is absent.
                            objValue = rk.GetValue(strElementToRead);
                        }

                        rk.Close();
                    }
                }
            }
            catch
            {
                if (rk != null)
                    rk.Close();
            }

            return objValue;
        }

        /// <Summary>
        /// Delete registry value
        /// </Summary>
        /// <param name="diSysRegToLook">Windows registry part where to look</param>
        /// <param name="strRegistryPath">Registry path</param>
        /// <param name="strElementToDelete">Registry element to delete</param>
        /// <Returns>Returns true on success</Returns>
        public static bool DeleteRegistryValue(DiRegistries diSysRegToLook, string strRegistryPath, string strElementToDelete)
        {
            RegistryKey rk = null;

            bool bResult = false;

            try
            {
                if (!string.IsNullOrEmpty(strRegistryPath) && !string.IsNullOrEmpty(strElementToDelete))
                {
                    // Opening through CreateSubKey means a missing path is created before the
                    // delete runs.
                    if (diSysRegToLook == DiRegistries.CurrentUser)
                        rk = Registry.CurrentUser.CreateSubKey(strRegistryPath, true);
                    else if (diSysRegToLook == DiRegistries.LocalMachine)
                        rk = Registry.LocalMachine.CreateSubKey(strRegistryPath, true);
                    else if (diSysRegToLook == DiRegistries.Classes)
                        rk = Registry.ClassesRoot.CreateSubKey(strRegistryPath, true);

                    if (rk != null)
                    {
                        // Passing false makes an absent value a no-op, so the method still returns
                        // true.
                        rk.DeleteValue(strElementToDelete, false);
                        rk.Close();

                        bResult = true;
                    }
                }
            }
            catch
            {
                if (rk != null)
                    rk.Close();

                bResult = false;
            }

            return bResult;
        }


        /// <Summary>
        /// Check if a registry key exists
        /// </Summary>
        /// <param name="diSysRegToLook">Windows registry part where to look</param>
        /// <param name="strRegistryPath">Registry path</param>
        /// <Returns>Returns true if the key exists</Returns>
        public static bool CheckRegistryExist(DiRegistries diSysRegToLook, string strRegistryPath)
        {
            bool blnResult = false;

            RegistryKey rk = null;

            try
            {
                // True only when the key opens for reading; a missing key, empty path, unlisted
                // hive or an opening error all give false.
                if (!string.IsNullOrEmpty(strRegistryPath))
                {
                    if (diSysRegToLook == DiRegistries.CurrentUser)
                        rk = Registry.CurrentUser.OpenSubKey(strRegistryPath);
                    else if (diSysRegToLook == DiRegistries.LocalMachine)
                        rk = Registry.LocalMachine.OpenSubKey(strRegistryPath);
                    else if (diSysRegToLook == DiRegistries.Classes)
                        rk = Registry.ClassesRoot.OpenSubKey(strRegistryPath);

                    if (rk != null)
                    {
                        blnResult = true;

                        rk.Close();
                    }
                }
            }
            catch
            {
                if (rk != null)
                    rk.Close();
            }

            return blnResult;
        }

        /// <summary>
        /// Reports whether the named value exists under the key: any stored value counts, an empty
        /// string included, and a missing key, empty input or an error gives false.
        /// </summary>
        public static bool CheckRegistryKeyExist(DiRegistries diSysRegToLook, string strRegistryPath, string strElementToRead)
        {
            bool blnResult = false;

            RegistryKey rk = null;

            try
            {
                if (!string.IsNullOrEmpty(strRegistryPath) && !string.IsNullOrEmpty(strElementToRead))
                {
                    if (diSysRegToLook == DiRegistries.CurrentUser)
                        rk = Registry.CurrentUser.OpenSubKey(strRegistryPath);
                    else if (diSysRegToLook == DiRegistries.LocalMachine)
                        rk = Registry.LocalMachine.OpenSubKey(strRegistryPath);
                    else if (diSysRegToLook == DiRegistries.Classes)
                        rk = Registry.ClassesRoot.OpenSubKey(strRegistryPath);

                    if (rk != null)
                    {
                        // GetValue returns null only for an absent value, so this test ignores
                        // what the value holds.
                        object objValue = rk.GetValue(strElementToRead);

                        if (objValue != null)
                        {
                            blnResult = true;
                        }

                        rk.Close();
                    }
                }
            }
            catch
            {
                if (rk != null)
                    rk.Close();
            }

            return blnResult;
        }
    }
}
