/*
 * Appends time-stamped lines to a daily log file in a log folder under the current directory, or
 * under the root given to SetRoot.
 */
using System;
using System.IO;

namespace GaltaFen
{
    public class LogHelper
    {
        private static string rootPath = Directory.GetCurrentDirectory();
        private static string filePath;
        private static readonly LogHelper instance = new LogHelper();

        public static void WriteLog(string content)
        {
            try
            {
                // The path is rebuilt from today's date on every call, so entries after midnight
                // go to a new yyyy-MM-dd.log file.
                filePath = rootPath + "\\log\\" + DateTime.Now.ToString("yyyy-MM-dd") + ".log";
                content = DateTime.Now.ToString("HH:mm:ss.fff") + "  " + content;
                using (var fs = new StreamWriter(filePath, true))
                {
                    fs.WriteLine(content);
                }
            }
            catch (Exception)
            {
                // The write is retried only when the log folder was missing and has just been
                // created. Any other failure drops the entry, and an error during the retry
                // escapes the call.
                var dirPath = rootPath + "\\log\\";
                if (!Directory.Exists(dirPath))
                {
                    Directory.CreateDirectory(dirPath);
                    using (var fs = new StreamWriter(filePath, true))
                    {
                        fs.WriteLine(content);
                    }
                }
            }
        }

        public static void SetRoot(string root)
        {
            // Creates the log folder under the new root at once, so later writes find it.
            rootPath = root;
            var dirPath = rootPath + "\\log\\";
            if (!Directory.Exists(dirPath))
            {
                Directory.CreateDirectory(dirPath);
            }
        }
    }
}
