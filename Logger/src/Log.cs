/*
 * Appends timestamped lines to a log file in a per-user base folder; computing the static path
 * runs GetBaseFolder once, creating the folder tree before any write.
 */
using System;
using System.IO;

namespace Logger
{
    public class Log
    {
        private static string path = GetBaseFolder() + "/log.txt";
        public static string GetBaseFolder()
        {
            string baseFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "UniSign");
            // Subfolders are created only with a missing base folder, not recreated later.
            if (!Directory.Exists(baseFolder))
            {
                Directory.CreateDirectory(baseFolder);
                Directory.CreateDirectory(Path.Combine(baseFolder, "upload"));
                Directory.CreateDirectory(Path.Combine(baseFolder, "update"));
                Directory.CreateDirectory(Path.Combine(baseFolder, "split"));
                Directory.CreateDirectory(Path.Combine(baseFolder, "download"));
            }
            return baseFolder;
        }

        public static void println(String mess)
        {
            // Every caller locks the same static string, so concurrent appends are serialized.
            lock(path)
            {
                try
                {
                    // Any write failure is swallowed, so logging never throws.
                    File.AppendAllText(path, DateTime.Now.ToString() + ":" + mess + "\r\n");
                }catch(Exception)
                {
                }
            }
        }
    }
}
