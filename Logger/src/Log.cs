using System;
using System.IO;

namespace Logger
{
    public class Log
    {
        private static string path = GetBaseFolder() + "/log.txt";
        public static string GetBaseFolder()
        {
            string ddir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "UniSign");
            if (!Directory.Exists(ddir))
            {
                Directory.CreateDirectory(ddir);
                // Subfolders are created only when the base folder itself is missing, so if it
                // already exists without some of them they are never recreated here.
                Directory.CreateDirectory(Path.Combine(ddir, "upload"));
                Directory.CreateDirectory(Path.Combine(ddir, "update"));
                Directory.CreateDirectory(Path.Combine(ddir, "split"));
                Directory.CreateDirectory(Path.Combine(ddir, "download"));
            }
            return ddir;
        }

        public static void println(String mess)
        {
            // Locks on the static path string, so concurrent println calls append one at a time.
            lock(path)
            {
                // Any write failure is swallowed, so a log call never throws.
                try
                {
                    File.AppendAllText(path, DateTime.Now.ToString() + ":" + mess + "\r\n");
                }catch(Exception)
                {
                }
            }
        }
    }
}
