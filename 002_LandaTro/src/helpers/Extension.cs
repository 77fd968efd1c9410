/*
 * String extension helpers for best-effort deletion and link rewriting; each one wraps its work in
 * a catch-all, so failures are silently ignored.
 */
using System;
using System.IO;
using System.Linq;

namespace LandaTro.helpers
{
    public static class Extension
    {
        public static void DeleteDirectory(this string directory)
        {
            try
            {
                // Deletes only when the folder holds no files. Directory.Delete is non-recursive,
                // so a folder with subfolders throws and the catch leaves it in place.
                if (Directory.GetFiles(directory).Count() <= 0)
                {
                    Directory.Delete(directory);
                }
            }
            catch { }
        }

        public static void DeleteFile(this string filePath)
        {
            try
            {
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
            }
            catch { }
        }
        public static string RemoveFilePrefix(this string link)
        {
            try
            {
                // A null link throws from ToLower, and the catch then returns it unchanged.
                // Replace is case-sensitive even though this test lowercases the link.
                if (link.ToLower().Contains(AppConstants.LocalHost))
                {
                    return link.Replace(AppConstants.FileWithSlashes, AppConstants.Empty);
                }
                else
                {
                    return link;
                }
            }
            catch { }
            return link;
        }
    }
}
