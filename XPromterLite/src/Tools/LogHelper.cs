/*
 * Appends timestamped lines to one log file per day, rootPath\log\yyyy-MM-dd.log, where rootPath
 * is the current directory unless SetRoot has changed it. When a write fails and the log folder is
 * missing, the folder is created and the write is tried once more.
 */
using System;
using System.IO;

namespace XPromterLite.Tools
{
    public class LogHelper
    {
        static string rootPath = Directory.GetCurrentDirectory();

        static string filePath;
        readonly static LogHelper instance = new LogHelper();
        /// <summary>
        /// 写日志
        /// </summary>
        /// <param name="content"></param>
        public static void WriteLog(string content)
        {

            try
            {
                filePath = rootPath + "\\log\\" + DateTime.Now.ToString("yyyy-MM-dd") + ".log";
                // FFF drops trailing zeros, so 12:00:01.500 is written 12:00:01.5, and a whole
                // second is written 12:00:01 with no dot.
                content = DateTime.Now.ToString("HH:mm:ss.FFF") + "  " + content;
                using (StreamWriter sw = new StreamWriter(filePath, true))
                {
                    sw.WriteLine(content);
                }
            }
            catch (Exception)
            {

                string path = rootPath + "\\log\\";
                // Only a missing folder earns the retry. Any other failure drops the entry, and an
                // error during the retry propagates.
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                    using (StreamWriter sw = new StreamWriter(filePath, true))
                    {
                        sw.WriteLine(content);
                    }
                }
            }

        }


        /// <summary>
        /// 设置目录
        /// </summary>
        /// <param name="root"></param>
        public static void SetRoot(string root)
        {

            // Later writes go under root, and its log folder is made now.
            rootPath = root;

            string path = rootPath + "\\log\\";
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }
    }
}
