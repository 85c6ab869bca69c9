/*
 * Static helpers for file work in a WPF app. They cover open and save dialogs that return the
 * chosen paths, directory listing into caller-owned lists, text and byte reading and writing, and
 * guessing a text file's encoding from its bytes. The Dlg variants first get a path from
 * SelectFile or GetSaveFile, return early on cancel, then pass the path to the matching plain
 * method. Most methods report failures in a MessageBox and return an empty string, null or false
 * instead of throwing, so they must run where a message box can be shown. GetFileString relies on
 * GetType, which in turn relies on IsUTF8Bytes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows;

namespace XPromterLite.Tools
{
    public class FileHelper
    {
        #region 文件或路径的选择操作
        /// <summary>
        /// 选择单个或多个文件到列表，如果不选择则返回null
        /// </summary>
        /// <param name="valTitle"></param>
        /// <param name="valFilter"></param>
        /// <returns></returns>
        public static string[] SelectFiles(string valTitle = "请选择文件", string valFilter = "所有文件(*.*)|*.*")
        {
            Microsoft.Win32.OpenFileDialog ofd = new Microsoft.Win32.OpenFileDialog();
            ofd.Multiselect = true;
            ofd.Title = valTitle;//设置此对话框的标题
            ofd.Filter = valFilter;

            // ShowDialog returns a nullable bool; both false (cancel) and null count as no choice,
            // and the method then returns null rather than an empty array.
            bool? result = ofd.ShowDialog();
            if (result != true)
            {
                return null;
            }
            return ofd.FileNames;
        }

        /// <summary>
        /// 选择单个文件，如果不选择则返回null
        /// </summary>
        /// <param name="valTitle"></param>
        /// <param name="valFilter"></param>
        /// <returns></returns>
        public static string SelectFile(string valTitle = "请选择文件", string valFilter = "所有文件(*.*)|*.*")
        {
            Microsoft.Win32.OpenFileDialog ofd = new Microsoft.Win32.OpenFileDialog();
            ofd.Multiselect = false;
            ofd.Title = valTitle;//设置此对话框的标题
            ofd.Filter = valFilter;

            bool? result = ofd.ShowDialog();
            if (result != true)
            {
                return null;
            }
            return ofd.FileName;
        }

        /// <summary>
        /// 单路径选择器，返回路径
        /// </summary>
        /// <param name="valDesc"></param>
        /// <returns></returns>
        public static string SelectFolder(string valDesc = "请选择文件夹")
        {
            return "";
        }

        /// <summary>
        /// 返回文件夹路径
        /// </summary>
        /// <param name="valDefPath">初始打开路径</param>
        /// <param name="valDesc">窗体描述</param>
        /// <returns>空为没有选择</returns>
        public static string SelectFolder(string valDefPath, string valDesc = "请选择文件夹")
        {
            return "";
        }
        #endregion

        /// <summary>
        /// 保存文件并显示对话框
        /// </summary>
        /// <param name="valDefName">默认名称</param>
        /// <param name="valFilter">默认保存格式</param>
        /// <returns>空字符串为没有选择</returns>
        public static string GetSaveFile(string valDefName, string valFilter = "日志文件（*.log）|*.log|文本文件（*.txt）|*.txt")
        {
            Microsoft.Win32.SaveFileDialog sfd = new Microsoft.Win32.SaveFileDialog();
            sfd.Filter = valFilter;
            // FilterIndex is 1-based, so the first description|pattern pair of valFilter is
            // preselected. RestoreDirectory puts the process's current directory back after the
            // dialog closes.
            sfd.FilterIndex = 1;
            sfd.RestoreDirectory = true;
            sfd.FileName = valDefName;

            bool? result = sfd.ShowDialog();
            if (result != true)
            {
                // Cancel gives an empty string here, whereas SelectFile gives null; the Dlg
                // callers test IsNullOrEmpty, so both cases work.
                return "";
            }
            return sfd.FileName;
        }
        #region 获取当前文件下的文件列表 递归与非递归

        /// <summary>
        /// 获取rootpath目录下的所有文件名 成功返回true
        /// 递归函数，遍历当前目录及子目录
        /// </summary>
        /// <param name="valRootPath"></param>
        public static bool GetFolderFile(string valRootPath, List<string> valLstFilePath, bool valRecursive = false)
        {
            try
            {
                DirectoryInfo dir = new DirectoryInfo(valRootPath);
                // A folder's files are added before recursing into its subfolders, and results are
                // appended to whatever valLstFilePath already holds.
                FileInfo[] files = dir.GetFiles();
                foreach (FileInfo fi in files)
                    valLstFilePath.Add(fi.FullName);
                if (!valRecursive)
                    return true;
                DirectoryInfo[] dirs = dir.GetDirectories();
                foreach (DirectoryInfo d in dirs)
                {
                    // Recursion stops at the first subfolder that fails, for example one the
                    // process cannot read. Paths gathered before the failure stay in the list even
                    // though false is returned.
                    if (!GetFolderFile(d.FullName, valLstFilePath, valRecursive))
                        return false;
                }
            }
            catch (Exception e)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 获取当前目录下的所有文件夹 成功返回true
        /// </summary>
        /// <param name="valRootPath"></param>
        /// <returns></returns>
        public static bool GetPathFolder(string valRootPath, List<string> valLstFolder, bool valRecursive = false)
        {
            try
            {
                DirectoryInfo dir = new DirectoryInfo(valRootPath);
                DirectoryInfo[] dirs = dir.GetDirectories();
                foreach (DirectoryInfo d in dirs)
                    valLstFolder.Add(d.FullName);
                if (!valRecursive)
                    return true;
                // All subfolders of one level are added before recursing into any of them. For a
                // root with A and B, where A holds A1, the list becomes A, B, A1.
                foreach (DirectoryInfo d in dirs)
                {
                    if (!GetPathFolder(d.FullName, valLstFolder, valRecursive))
                        return false;
                }
            }
            catch (Exception e)
            {
                return false;
            }
            return true;
        }
        #endregion

        #region 写文件 追加 和 重写
        /// <summary>
        /// 追加写文件 使用wirte(string ，append=true)同样的功能
        /// </summary>
        /// <param name="valFilePath"></param>
        /// <param name="valContent"></param>
        public static void AppendFileString(string valFilePath, string valContent)
        {
            try
            {
                // The true argument opens the file for appending and creates it if it does not
                // exist; WriteLine adds a line break after valContent.
                using (StreamWriter sw = new StreamWriter(valFilePath, true))
                {
                    sw.WriteLine(valContent);
                }
            }
            catch (Exception e)
            {
                // Errors are shown to the user and swallowed, so callers cannot tell whether the
                // write happened.
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// 追加写文本参数，并选择文件
        /// </summary>
        /// <param name="valContent">写入内容</param>
        /// <param name="valDefName">文件名</param>
        /// <param name="valType">写入类型</param>
        public static void AppendFileStringDlg(string valContent, string valDefName = "", string valType = "文本文件（*.txt）|*.txt")
        {
            // A cancelled dialog returns an empty path, and then nothing is written.
            string valFilePath = GetSaveFile(valDefName, valType);
            if (string.IsNullOrEmpty(valFilePath))
            {
                return;
            }
            AppendFileString(valFilePath, valContent);
        }

        /// <summary>
        /// 重写 写入文件，会覆盖之前的文档内容
        /// </summary>
        /// <param name="valFilePath">文件路径</param>
        /// <param name="valContent">重写入的参数</param>
        public static void WriteFileString(string valFilePath, string valContent)
        {
            try
            {
                // The false argument truncates an existing file; the content still ends with a
                // line break from WriteLine.
                using (StreamWriter sw = new StreamWriter(valFilePath, false))
                {
                    sw.WriteLine(valContent);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// 覆盖写文本参数，并选择文件
        /// </summary>
        /// <param name="valContent">写入内容</param>
        /// <param name="valDefName">文件名</param>
        /// <param name="valType">写入类型</param>
        public static void WriteFileStringDlg(string valContent, string valDefName = "", string valType = "文本文件（*.txt）|*.txt")
        {
            string valPath = GetSaveFile(valDefName, valType);
            if (string.IsNullOrEmpty(valPath))
            {
                return;
            }
            WriteFileString(valPath, valContent);
        }

        /// <summary>
        /// 字符数组写入文件
        /// </summary>
        /// <param name="valFilePath"></param>
        /// <param name="valContent"></param>
        /// <param name="valAppend"></param>
        public static void WriteFileByte(string valFilePath, byte[] valContent, bool valAppend = false)
        {
            try
            {
                // Append adds to the end of an existing file and Create replaces it.
                // BinaryWriter.Write on a byte array writes the raw bytes with no length prefix,
                // so the file receives exactly valContent.
                using (BinaryWriter bw = new BinaryWriter(new FileStream(valFilePath, valAppend ? FileMode.Append : FileMode.Create)))
                {
                    bw.Write(valContent);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// 覆盖写文本参数，并选择文件
        /// </summary>
        /// <param name="valContent">写入内容</param>
        /// <param name="valDefName">文件名</param>
        /// <param name="valType">写入类型</param>
        public static void WriteFileByteDlg(byte[] valContent, string valDefName = "", string valType = "文本文件（*.txt）|*.txt")
        {
            string valPath = GetSaveFile(valDefName, valType);
            if (string.IsNullOrEmpty(valPath))
            {
                return;
            }
            // Always overwrites, because valAppend is passed as false.
            WriteFileByte(valPath, valContent, false);
        }
        #endregion

        /// <summary>
        /// 读取文本文件
        /// </summary>
        /// <param name="valFilePath"></param>
        /// <returns></returns>
        public static string GetFileString(string valFilePath)
        {
            try
            {
                if (File.Exists(valFilePath))
                {
                    // GetType opens the file separately and guesses the encoding from its bytes.
                    // Text without a BOM that is not valid UTF-8 is therefore read with
                    // Encoding.Default.
                    Encoding type = GetType(valFilePath);
                    return File.ReadAllText(valFilePath, type);
                }
                // A missing file and a read error both give an empty string, each after a message
                // box.
                MessageBox.Show("默认工程文件不存在");
                return "";
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                return "";
            }
        }

        /// <summary>
        /// 输入文件选择参数
        /// </summary>
        /// <returns></returns>
        public static string GetFileStringDlg()
        {
            try
            {
                string valPath = SelectFile("请选择文件", "所有文件(*.*)|*.*");
                if (string.IsNullOrEmpty(valPath))
                {
                    return "";
                }
                if (File.Exists(valPath))
                {
                    // Reads with ReadAllText's own default encoding handling instead of GetType.
                    return File.ReadAllText(valPath);
                }
                MessageBox.Show("文件不存在");
                return "";
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                return "";
            }
        }

        /// <summary>
        /// 读取指定文件的所有byte到byte[]中
        /// </summary>
        /// <param name="valFilePath"></param>
        /// <returns></returns>
        public static Byte[] GetFileByte(string valFilePath)
        {
            try
            {
                if (File.Exists(valFilePath))
                {
                    FileStream fileByte = new FileStream(valFilePath, FileMode.Open, FileAccess.Read);
                    BinaryReader oBReader = new BinaryReader(fileByte);
                    // The whole file is read into one array; a missing file or an error gives null
                    // after a message box.
                    Byte[] array = oBReader.ReadBytes((int)fileByte.Length);
                    oBReader.Close();
                    fileByte.Close();
                    return array;
                }
                MessageBox.Show("文件不存在");
                return null;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                return null;
            }
        }

        /// <summary>
        /// 读取指定文件的指定长度并输出
        /// </summary>
        /// <param name="valFilePath"></param>
        /// <param name="valStartPos"></param>
        /// <param name="valLen"></param>
        /// <returns></returns>
        public static Byte[] GetFileByte(string valFilePath, long valStartPos, int valLen)
        {
            try
            {
                if (File.Exists(valFilePath))
                {
                    FileStream fileByte = new FileStream(valFilePath, FileMode.Open, FileAccess.Read);
                    // Seek is relative to the start of the file, and ReadBytes returns fewer than
                    // valLen bytes at end of file. For a 100-byte file, start 90 and length 20
                    // give 10 bytes, and a start past the end gives an empty array.
                    fileByte.Seek(valStartPos, SeekOrigin.Begin);
                    BinaryReader oBReader = new BinaryReader(fileByte);
                    Byte[] array = oBReader.ReadBytes(valLen);
                    oBReader.Close();
                    fileByte.Close();
                    return array;
                }
                MessageBox.Show("文件不存在");
                return null;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                return null;
            }
        }

        /// <summary>
        /// 提供单窗体，输出byte[]
        /// </summary>
        /// <returns></returns>
        public static Byte[] GetFileByteDlg()
        {
            try
            {
                string valPath = SelectFile("请选择文件", "所有文件(*.*)|*.*");
                if (string.IsNullOrEmpty(valPath))
                {
                    return null;
                }
                return GetFileByte(valPath);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
                return null;
            }
        }

        #region 判断文件的编码格式
        /// <summary>
        /// 根据filepath获取文件编码
        /// </summary>
        /// <param name="FILE_NAME"></param>
        /// <returns></returns>
        public static Encoding GetType(string FILE_NAME)
        {
            // Opens the file read-only and disposes it once GetType(FileStream) has inspected it.
            using (FileStream fs = new FileStream(FILE_NAME, FileMode.Open, FileAccess.Read))
            {
                return GetType(fs);
            }
        }

        /// <summary>
        /// 根据filestream获取文件编码
        /// </summary>
        /// <param name="fs"></param>
        /// <returns></returns>
        public static Encoding GetType(FileStream fs)
        {
            Encoding reVal = Encoding.Default;

            // Encoding.Default here only affects the reader's character reads; ReadBytes below
            // returns raw bytes, so detection does not depend on it.
            BinaryReader r = new BinaryReader(fs, System.Text.Encoding.Default);
            int i;
            // Reads from the current position for up to the stream's full length; a length that
            // does not fit in int makes TryParse leave i at 0, so no bytes are read.
            int.TryParse(fs.Length.ToString(), out i);
            byte[] ss = r.ReadBytes(i);

            // Order matters: the UTF-8 test runs first and also accepts pure ASCII and empty
            // content, so those report UTF-8. The UTF-16 BOMs FE FF and FF FE reach their branches
            // because their first byte has too many leading 1 bits to pass IsUTF8Bytes. Anything
            // else falls back to Encoding.Default.
            if (IsUTF8Bytes(ss) || (ss.Length >= 3 && ss[0] == 0xEF && ss[1] == 0xBB && ss[2] == 0xBF))
            {
                reVal = Encoding.UTF8;
            }
            else if (ss.Length >= 2 && ss[0] == 0xFE && ss[1] == 0xFF)
            {
                reVal = Encoding.BigEndianUnicode;
            }
            else if (ss.Length >= 2 && ss[0] == 0xFF && ss[1] == 0xFE)
            {
                reVal = Encoding.Unicode;
            }
            // Closing the reader also closes fs, so the stream cannot be reused after this call.
            r.Close();
            return reVal;



        }

        /// <summary>
        /// 判断是否是不带 BOM 的 UTF8 格式
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private static bool IsUTF8Bytes(byte[] data)
        {
            // charByteCounter is 1 between characters. After a lead byte it holds the character's
            // total byte count, and each continuation byte decrements it until it is back at 1.
            int charByteCounter = 1;　 //计算当前正分析的字符应还有的字节数 
            byte curByte; //当前分析的字节. 
            for (int i = 0; i < data.Length; i++)
            {
                curByte = data[i];
                if (charByteCounter == 1)
                {
                    // A lead byte's count comes from shifting left and counting further 1 bits: E4
                    // (11100100) gives 3, so two continuation bytes must follow. A byte from 80 to
                    // BF gives 1 and one with seven or eight leading 1 bits gives more than 6;
                    // both are rejected.
                    if (curByte >= 0x80)
                    {
                        //判断当前 
                        while (((curByte <<= 1) & 0x80) != 0)
                        {
                            charByteCounter++;
                        }
                        //标记位首位若为非0 则至少以2个1开始 如:110XXXXX...........1111110X　
                        if (charByteCounter == 1 || charByteCounter > 6)
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    //若是UTF-8 此时第一位必须为1
                    if ((curByte & 0xC0) != 0x80)
                    {
                        return false;
                    }
                    // Continuation bytes must match 10xxxxxx; for E4 B8 AD, the bytes B8 and AD
                    // take the counter from 3 down to 1.
                    charByteCounter--;
                }
            }
            // Input that ends part-way through a multi-byte character, such as E4 B8 alone, leaves
            // the counter above 1 and fails.
            if (charByteCounter > 1)
            {
                return false;
            }
            return true;
        }
        #endregion
    }
}
