/*
 * Static helpers for paths and directory listings. Most members forward to System.IO.Path.
 * GetUpLevelPath, GetFolderFile and GetPathFolder wrap DirectoryInfo calls and turn exceptions
 * into a fallback result instead of throwing. The listing methods append to a list the caller owns
 * and walk subfolders depth-first when recursion is requested.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace XPromterLite.Tools
{
    public class PathHelper
    {
        /// <summary>
        /// 获取当前启动的文件全路径
        /// </summary>
        public static string ExePath
        {
            // Full path of the process's main module, the executable that started it.
            get { return Process.GetCurrentProcess().MainModule.FileName; }
        }

        /// <summary>
        /// 获取启动文件所在的目录
        /// </summary>
        public static string WorkDir
        {
            // Returns the process's current directory. It follows any later change of that
            // directory rather than staying at the executable's folder.
            get { return Environment.CurrentDirectory; }
        }


        /// <summary>
        /// 获取启动文件所在的目录以反斜杠结尾
        /// </summary>
        public static string WorkDirWithBackslash
        {
            // Plain concatenation of a backslash, for building paths by string joining.
            get { return WorkDir + @"\"; }
        }

        /// <summary>
        /// 更改指定路径字符串的扩展名。
        /// </summary>
        /// <param name="valPath"></param>
        /// <param name="valExtension"></param>
        /// <returns></returns>
        public static string ChangeExtension(string valPath, string valExtension)
        {
            // This wrapper and the ones below add no handling of their own, so their results and
            // exceptions are exactly those of the Path methods.
            return Path.ChangeExtension(valPath, valExtension);
        }

        /// <summary>
        /// 获取指定路径字符串的目录信息。
        /// </summary>
        /// <param name="valPath"></param>
        /// <returns></returns>
        public static string GetDirectoryName(string valPath)
        {
            return Path.GetDirectoryName(valPath);
        }

        /// <summary>
        /// 返回指定路径字符串的扩展名。
        /// </summary>
        /// <param name="valPath"></param>
        /// <returns></returns>
        public static string GetExtension(string valPath)
        {
            return Path.GetExtension(valPath);
        }

        /// <summary>
        /// 返回指定路径字符串的文件名和扩展名。
        /// </summary>
        /// <param name="valPath"></param>
        /// <returns></returns>
        public static string GetFileName(string valPath)
        {
            return Path.GetFileName(valPath);
        }

        /// <summary>
        /// 返回不具有扩展名的指定路径字符串的文件名。
        /// </summary>
        /// <param name="valPath"></param>
        /// <returns></returns>
        public static string GetFileNameWithoutExtension(string valPath)
        {
            return Path.GetFileNameWithoutExtension(valPath);
        }

        /// <summary>
        /// 返回指定路径字符串的绝对路径。
        /// </summary>
        /// <returns></returns>
        public static string GetFullPath(string valPath)
        {
            return Path.GetFullPath(valPath);
        }

        /// <summary>
        /// 获取指定路径的根目录。
        /// </summary>
        /// <param name="valPath"></param>
        /// <returns></returns>
        public static string GetPathRoot(string valPath)
        {
            return Path.GetPathRoot(valPath);
        }
        /// <summary>
        /// 获取指定目录的上一级目录
        /// </summary>
        /// <param name="valPath"></param>
        /// <returns></returns>
        public static string GetUpLevelPath(string valPath)
        {
            try
            {
                // A root directory has no parent, so Parent is null. The resulting exception, like
                // one from an invalid path, returns the input unchanged. For example,
                // "C:\data\logs" gives "C:\data", and "C:\" gives "C:\".
                DirectoryInfo di = new DirectoryInfo(valPath);
                return di.Parent.FullName;
            }
            catch (Exception)
            {

                return valPath;
            }
        }
        /// <summary>
        /// 获取指定目录文件
        /// </summary>
        /// <param name="valRootPath"></param>
        /// <param name="valLstFilePath"></param>
        /// <param name="valRecursive"></param>
        /// <returns></returns>
        public static bool GetFolderFile(string valRootPath, List<string> valLstFilePath, bool valRecursive = false)
        {
            try
            {
                // Appends to the caller's list without clearing it. The root's own files come
                // first, then each subfolder's files, depth-first.
                DirectoryInfo dir = new DirectoryInfo(valRootPath);
                FileInfo[] myFiles = dir.GetFiles();
                foreach (FileInfo fi in myFiles)
                {
                    valLstFilePath.Add(fi.FullName);
                }
                // A non-recursive call stops after the files directly in the root.
                if (valRecursive == false)
                    return true;
                DirectoryInfo[] myDirs = dir.GetDirectories();
                foreach (DirectoryInfo di in myDirs)
                {
                    // A failure in any subfolder, such as denied access, stops the walk and
                    // returns false. Entries already added stay in the list.
                    if (!GetFolderFile(di.FullName, valLstFilePath, valRecursive))
                        return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// 获取指定目录的文件夹名称
        /// </summary>
        /// <param name="valRootPath"></param>
        /// <param name="valLstFolder"></param>
        /// <param name="valRecursive"></param>
        /// <returns></returns>
        public static bool GetPathFolder(string valRootPath, List<string> valLstFolder, bool valRecursive = false)
        {
            try
            {
                // Adds every direct subfolder before descending. For a root with A and B, where A
                // holds A1, the list becomes A, B, A1.
                DirectoryInfo dir = new DirectoryInfo(valRootPath);
                DirectoryInfo[] myDirs = dir.GetDirectories();
                foreach (DirectoryInfo di in myDirs)
                {
                    valLstFolder.Add(di.FullName);
                }
                if (valRecursive == false)
                    return true;
                foreach (DirectoryInfo di in myDirs)
                {
                    if (!GetPathFolder(di.FullName, valLstFolder, valRecursive))
                        return false;
                }
            }
            catch (Exception)
            {
                // On an error, returns false and leaves any folders already found in the list.
                return false;
            }
            return true;
        }
    }
}
