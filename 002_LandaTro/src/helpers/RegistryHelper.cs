/*
 * Reads and writes string values in the Windows registry for the add-in's settings and other
 * lookups. SetRegistryValueToSystem and GetRegistryValueFromSystem work on the single key named by
 * AppConstants.HKCU_LandaTroConfig, in the hive chosen by the static diSysRegToLook field. The
 * typed GetValue overloads layer a caller's default over the text read back. GetRegistryValue
 * instead reads any path in a hive the caller names. Errors are caught inside each method, and the
 * settings-key methods log them through log4net.
 */
using log4net;
using System;
using System.Reflection;
using static LandaTro.Interop.Enums.REGISTRY;

namespace LandaTro.helpers
{
    public class RegistryHelper
    {
        /// <summary>
        /// Created on first use, so no log4net lookup happens until something is logged.
        /// </summary>
        private static readonly Lazy<ILog> _logger = new Lazy<ILog>(() => LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType));
        public static ILog logger => _logger.Value;

        /// <summary>
        /// Nothing in this class assigns it again, so the settings key is always opened in the
        /// current-user hive.
        /// </summary>
        private static DiRegistries diSysRegToLook = DiRegistries.CurrentUser;

        /// <summary>
        /// Writes one string value under SOFTWARE\\LandaTro and creates the key when it is
        /// missing; returns false on an empty name or on any error, which is logged rather than
        /// thrown.
        /// </summary>
        public static bool SetRegistryValueToSystem(string strElementToWrite, string strValueToWrite)
        {
            Microsoft.Win32.RegistryKey myregKey = null;
            bool result = false;
            try
            {
                // An empty key path or value name skips the write, logs a warning and returns
                // false.
                if (!String.IsNullOrEmpty(AppConstants.HKCU_LandaTroConfig) && !String.IsNullOrEmpty(strElementToWrite))
                {
                    if (diSysRegToLook == DiRegistries.CurrentUser)
                    {
                        // CreateSubKey with writable true opens the key when it exists and creates
                        // it otherwise, so the first write needs no setup.
                        myregKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(AppConstants.HKCU_LandaTroConfig, true);
                    }
                    else if (diSysRegToLook == DiRegistries.LocalMachine)
                    {
                        myregKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(AppConstants.HKCU_LandaTroConfig, true);
                    }
                    else if (diSysRegToLook == DiRegistries.ClassesRoot)
                    {
                        myregKey = Microsoft.Win32.Registry.ClassesRoot.CreateSubKey(AppConstants.HKCU_LandaTroConfig, true);
                    }

                    if (myregKey != null)
                    {
                        // RegistryKey.SetValue stores a string as a REG_SZ value; a null
                        // strValueToWrite makes it throw, which lands in the catch below.
                        myregKey.SetValue(strElementToWrite, strValueToWrite);
                        myregKey.Close();
                        result = true;
                    }
                }
                else
                {
                    logger.Warn("Parameter values are empty in SetRegistryValueToSystem");
                }
            }
            catch (Exception ex)
            {
                // Closes the key if the failure came after opening it, then reports false.
                if (myregKey != null) myregKey.Close();
                logger.Error("SetRegistryValueToSystem ERROR:" + ex.Message);
                result = false;

            }
            return result;
        }

        internal static string GetValue(string propValue, string key)
        {
            string value = propValue;
            string _tempValue = GetRegistryValueFromSystem(key, blnDefaultValueToBeRead: false);
            // The inequality check does not change the outcome: equal text returns the same string
            // either way. In effect a non-empty stored value wins, and an empty or missing one
            // gives propValue.
            if (!string.IsNullOrEmpty(_tempValue) && value != _tempValue)
            {
                return _tempValue;
            }
            else
            {
                return value;
            }
        }

        internal static bool GetValue(bool propValue, string key)
        {
            bool value = propValue;
            string _tempValue = GetRegistryValueFromSystem(key, blnDefaultValueToBeRead: false);
            // Convert.ToBoolean accepts "True" or "False" in any case, with surrounding spaces;
            // other text such as "1" throws FormatException, which this method does not catch.
            // E.g. default false with stored "True" returns true.
            if (!string.IsNullOrEmpty(_tempValue) && value != Convert.ToBoolean(_tempValue))
            {
                return Convert.ToBoolean(_tempValue);
            }
            else
            {
                return value;
            }
        }

        /// <summary>
        /// A stored value that is not a number, or is outside the int range, throws.
        /// </summary>
        internal static int GetValue(int propValue, string key)
        {
            int value = propValue;
            string _tempValue = GetRegistryValueFromSystem(key, blnDefaultValueToBeRead: false);
            // E.g. default 30 with stored "45" returns 45; with nothing stored it returns 30.
            if (!string.IsNullOrEmpty(_tempValue) && value != Convert.ToInt32(_tempValue))
            {
                return Convert.ToInt32(_tempValue);
            }
            else
            {
                return value;
            }
        }

        /// <summary>
        /// Returns the named value's text from the settings key, or an empty string when the key or
        /// value is missing or any error occurs.
        /// </summary>
        public static string GetRegistryValueFromSystem(string strElementToRead, bool blnDefaultValueToBeRead)
        {
            var _strValueToreturn = string.Empty;
            Microsoft.Win32.RegistryKey myRegKey = null;
            try
            {
                if (!String.IsNullOrEmpty(AppConstants.HKCU_LandaTroConfig) &&
                    !String.IsNullOrEmpty(strElementToRead))
                {
                    if (diSysRegToLook == DiRegistries.CurrentUser)
                    {
                        myRegKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(AppConstants.HKCU_LandaTroConfig);
                    }
                    else if (diSysRegToLook == DiRegistries.LocalMachine)
                    {
                        myRegKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(AppConstants.HKCU_LandaTroConfig);
                    }
                    else if ((diSysRegToLook == DiRegistries.ClassesRoot))
                    {
                        myRegKey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(AppConstants.HKCU_LandaTroConfig);
                    }

                    if (myRegKey != null)
                    {
                        object _tempValue = null;
                        if (blnDefaultValueToBeRead)
                        {
                            // With blnDefaultValueToBeRead, the key's unnamed default value is
                            // read instead and strElementToRead becomes the fallback. The method
                            // then returns that name itself when the key has no default value.
                            _tempValue = myRegKey.GetValue(string.Empty, strElementToRead);
                        }
                        else
                        {
                            _tempValue = myRegKey.GetValue(strElementToRead);
                        }

                        if (_tempValue != null)
                        {
                            // Non-string kinds are turned into text with ToString, e.g. a DWORD 1
                            // becomes "1".
                            _strValueToreturn = _tempValue.ToString();
                        }
                        myRegKey.Close();
                    }
                }
                else
                {
                    logger.Warn("Parameter values are empty in GetRegistryValueFromSystem");
                }
            }
            catch (Exception ex)
            {
                if (myRegKey != null) myRegKey.Close();
                logger.Error("Error in reading the registry GetRegistryValueFromSystem function", ex);
            }
            return _strValueToreturn;
        }

        /// <summary>
        /// Reads a value from the given registry path
        /// </summary>
        /// <returns></returns>
        public static object GetRegistryValue(DiRegistries diSysRegToLook, string strRegistryPath, string strElementToRead, object defaultValue)
        {
            // The diSysRegToLook parameter hides the static field of the same name, so this method
            // reads the hive the caller passes. defaultValue is returned when the path or name is
            // empty, the key is missing or an error is thrown.
            object _value = defaultValue;
            Microsoft.Win32.RegistryKey key = null;

            try
            {
                if (!string.IsNullOrEmpty(strRegistryPath) && !string.IsNullOrEmpty(strElementToRead))
                {
                    if (diSysRegToLook == DiRegistries.CurrentUser)
                    {
                        key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(strRegistryPath);
                    }
                    else if (DiRegistries.LocalMachine == diSysRegToLook)
                    {
                        key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(strRegistryPath);
                    }
                    else if ((DiRegistries.ClassesRoot == diSysRegToLook))
                    {
                        key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(strRegistryPath);
                    }

                    if (key != null)
                    {
                        if (defaultValue != null)
                        {

                            // Returns defaultValue for a missing value; with a null default, the
                            // plain overload returns null instead.
                            _value = key.GetValue(strElementToRead, defaultValue);
                        }
                        else
                        {
                            _value = key.GetValue(strElementToRead);
                        }

                        key.Close();
                    }

                }
            }
            catch
            {
                if (key != null) key.Close();
            }
            return _value;

        }
    }
}
