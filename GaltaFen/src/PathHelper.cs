/*
 * Static shortcuts for the running executable's path, the current working directory and
 * System.IO.Path operations. Each Path wrapper passes its argument straight through.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace GaltaFen
{
    public class PathHelper
    {
        public static string ExePath
        {
            // Queries the current process on every access and returns the full file path of its
            // main module.
            get { return Process.GetCurrentProcess().MainModule.FileName; }
        }

        public static string WorkDir
        {
            // Reads the current directory when called, so the result follows any change of
            // directory made at run time.
            get { return Environment.CurrentDirectory; }
        }

        public static string WorkDirWithBackslash
        {
            // Always appends one backslash. A root directory that already ends in one comes out
            // with two.
            get { return WorkDir + "\\"; }
        }

        public static string ChangeExtension(string valPath, string valExtension)
        {
            return Path.ChangeExtension(valPath, valExtension);
        }

        public static string GetDirectoryName(string valPath)
        {
            return Path.GetDirectoryName(valPath);
        }

        public static string GetExtension(string valPath)
        {
            return Path.GetExtension(valPath);
        }

        public static string GetFileName(string valPath)
        {
            return Path.GetFileName(valPath);
        }

        public static string GetFileNameWithoutExtension(string valPath)
        {
            return Path.GetFileNameWithoutExtension(valPath);
        }

        public static string GetFullPath(string valPath)
        {
            return Path.GetFullPath(valPath);
        }

        public static string GetPathRoot(string valPath)
        {
            return Path.GetPathRoot(valPath);
        }
    }
}
