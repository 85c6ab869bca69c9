/*
 * Reads and writes an INI file through the Windows private-profile API, and ties WinForms text
 * boxes to values in it. IniHelper holds one shared IniHelperInner and forwards every static call
 * to it. Setting ConfigFileName or ConfigFilePath replaces that instance with one bound to the new
 * file. The inner constructor fixes the target file, creating it if it is absent, and every later
 * call passes that full path to the API. Values are stored with CRLF escaped as [rn], and a read
 * whose result equals its default writes that default back into the file.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace GaltaFen
{
    internal class IniHelperInner
    {
        /// <summary>
        /// Full path set once by the constructor and passed as the file argument of every API call.
        /// </summary>
        public string FileName; //INI文件名
        /// <summary>
        /// Executable's file name without extension, used as the section name for every bound text
        /// box.
        /// </summary>
        private string fileNameWithoutExtension;

        //声明读写INI文件的API函数
        [DllImport("kernel32")]
        private static extern bool WritePrivateProfileString(string section, string key, string val, string filePath);

        /// <summary>
        /// Takes a byte buffer so the raw ANSI bytes come back intact, including the \0 separators
        /// of list results; returns the count of characters copied, not counting the final
        /// terminator.
        /// </summary>
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string def, byte[] retVal, int size, string filePath);

        /// <summary>
        /// 类的构造函数，传递INI文件名
        /// </summary>
        ///
        internal IniHelperInner(string valFileName = "", string valFilePath = "")
        {
            // 判断文件是否存在
            var filePath = Environment.CurrentDirectory + "\\config.ini";
            // A non-empty file name wins and is taken relative to the current directory; otherwise
            // a non-empty path is used as given; otherwise config.ini in the current directory.
            // Example: ("a.ini", "other.ini") resolves to the current directory plus \a.ini.
            if (valFileName != "")
            {
                filePath = Environment.CurrentDirectory + "\\" + valFileName;
            }
            else if (valFilePath != "")
            {
                filePath = valFilePath;
            }
            // FullName is computed from the path alone, so it stays valid after the file is
            // created below.
            var fileInfo = new FileInfo(filePath);
            if (!fileInfo.Exists)
            {
                // A missing file is created with one comment line in the system default encoding.
                // Only a failing Write is turned into ApplicationException; an exception from
                // opening the StreamWriter is outside the try and propagates unchanged.
                StreamWriter sw = new StreamWriter(filePath, false, Encoding.Default);
                try
                {
                    sw.Write("#配置文件 by sam");
                    sw.Close();
                }
                catch
                {
                    throw new ApplicationException("Ini文件不存在");
                }
            }

            //必须是完全路径，不能是相对路径
            FileName = fileInfo.FullName;
            // Taken from the executable, not the INI file, so bound text boxes use the same
            // section whichever file is configured.
            fileNameWithoutExtension = Path.GetFileNameWithoutExtension(Application.ExecutablePath);
        }

        //将缓冲区中以\0分隔的字符串添加到列表中
        private void GetStringsFromBuffer(byte[] Buffer, int bufLen, StringCollection Strings)
        {
            // The output list is always cleared first, so bufLen 0 leaves it empty. Each \0 that
            // ends a non-empty run adds the bytes since start as one string. Example:
            // 'A','\0','B','C','\0' with bufLen 5 gives "A" and "BC".
            Strings.Clear();
            if (bufLen != 0)
            {
                int start = 0;
                for (int i = 0; i < bufLen; i++)
                {
                    if ((Buffer[i] == 0) && ((i - start) > 0))
                    {
                        var s = Encoding.GetEncoding(0).GetString(Buffer, start, i - start);
                        Strings.Add(s);
                        start = i + 1;
                    }
                }
            }
        }

        //写INI文件
        internal void WriteString(string Section, string Ident, string Value)
        {
            // A profile value is one line, so CRLF is stored as the [rn] token that ReadString
            // turns back; a lone \r or \n is passed unchanged. A null Value throws here, before
            // the API is called.
            Value = Value.Replace("\r\n", "[rn]");
            if (!WritePrivateProfileString(Section, Ident, Value, FileName))
            {
                throw (new ApplicationException("写Ini文件出错"));
            }
        }

        //读Ini文件
        internal string ReadString(string Section, string Ident, string Default)
        {
            // The API is told the buffer holds 65534 bytes (GetUpperBound(0) is the last index),
            // so the final byte stays zero. The whole buffer is decoded and then cut to bufLen
            // characters. In a double-byte code page two bytes decode to one character, so the
            // first bufLen characters can reach into the zero padding, which the \0 trim removes.
            var Buffer = new Byte[65535];
            var bufLen = GetPrivateProfileString(Section, Ident, Default, Buffer, Buffer.GetUpperBound(0), FileName);
            //必须设定0（系统默认的代码页）的编码方式，否则无法支持中文
            var s = Encoding.GetEncoding(0).GetString(Buffer);
            s = s.Substring(0, bufLen).Trim().Trim(new[] { '\0' });
            // A missing key makes the API return Default, so this writes the default into the
            // file. A stored value equal to Default is rewritten as well. The comparison runs
            // before [rn] is unescaped.
            if (s == Default)
            {
                WriteString(Section, Ident, Default);
            }
            s = s.Replace("[rn]", "\r\n");
            return s;
        }

        internal int ReadInteger(string Section, string Ident, int Default)
        {
            // Goes through ReadString, so a missing key also writes the default's decimal text
            // into the file. Text such as "12a" or "" makes Convert throw; the message goes to the
            // console and Default is returned.
            var intStr = ReadString(Section, Ident, Convert.ToString(Default));
            try
            {
                return Convert.ToInt32(intStr);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return Default;
            }
        }

        internal void WriteInteger(string Section, string Ident, int Value)
        {
            WriteString(Section, Ident, Value.ToString());
        }

        internal bool ReadBool(string Section, string Ident, bool Default)
        {
            try
            {
                // Convert.ToBoolean accepts only "True" or "False" in any letter case, with
                // surrounding whitespace. "1" or "yes" throw and yield Default. A missing key
                // writes "True" or "False".
                return Convert.ToBoolean(ReadString(Section, Ident, Convert.ToString(Default)));
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return Default;
            }
        }

        internal void WriteBool(string Section, string Ident, bool Value)
        {
            WriteString(Section, Ident, Convert.ToString(Value));
        }

        //从Ini文件中，将指定的Section名称中的所有Ident添加到列表中
        internal void ReadSection(string Section, StringCollection Idents)
        {
            var Buffer = new Byte[16384];

            // A null key makes the API return every key name in the section, each ended by \0,
            // into a buffer declared as 16383 bytes.
            var bufLen = GetPrivateProfileString(Section, null, null, Buffer,
                                                 Buffer.GetUpperBound(0), FileName);
            //对Section进行解析
            GetStringsFromBuffer(Buffer, bufLen, Idents);
        }

        internal void ReadSections(StringCollection SectionList)
        {
            //Note:必须得用Bytes来实现，StringBuilder只能取到第一个Section
            var Buffer = new byte[65535];
            // A null section asks the API for the names of all sections.
            var bufLen = GetPrivateProfileString(null, null, null, Buffer, Buffer.GetUpperBound(0), FileName);
            GetStringsFromBuffer(Buffer, bufLen, SectionList);
        }

        //读取指定的Section的所有Value到列表中
        internal void ReadSectionValues(string Section, NameValueCollection Values)
        {
            var KeyList = new StringCollection();
            ReadSection(Section, KeyList);
            Values.Clear();
            foreach (var key in KeyList)
            {
                // Each key is read with an empty default, so a key stored with an empty value is
                // written back as empty by ReadString.
                Values.Add(key, ReadString(Section, key, ""));
            }
        }

        //清除某个Section
        internal void EraseSection(string Section)
        {
            // A null key deletes the whole section together with all its keys.
            if (!WritePrivateProfileString(Section, null, null, FileName))
            {
                throw (new ApplicationException("无法清除Ini文件中的Section"));
            }
        }

        //删除某个Section下的键
        internal void DeleteKey(string Section, string Ident)
        {
            // A null value deletes only this key. The return value is not checked here, so a
            // failure raises no exception.
            WritePrivateProfileString(Section, Ident, null, FileName);
        }

        //检查某个Section下的某个键值是否存在
        internal bool ValueExists(string Section, string Ident)
        {
            var Idents = new StringCollection();
            ReadSection(Section, Idents);
            // Checks the key list, not the value. StringCollection.IndexOf compares exactly, so
            // "Port" does not match a stored "port".
            return Idents.IndexOf(Ident) > -1;
        }

        internal void BindAllTextBoxText(Control valParent, EBindEventMode valBindMode)
        {
            // Recurses depth-first into every child, so text boxes nested in panels or group boxes
            // are bound too.
            foreach (Control c in valParent.Controls)
            {
                BindAllTextBoxText(c, valBindMode);
            }

            if (valParent is TextBox)
            {
                BindText(valParent, valBindMode);
            }
        }

        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode != Keys.Return)
                return;

            // Writes only on Enter. The key is the control's Name, so two text boxes with the same
            // Name share one entry.
            WriteString(fileNameWithoutExtension,
                        ((Control)sender).Name,
                        ((Control)sender).Text);
        }

        private void TextBox_TextChanged(object sender, EventArgs e)
        {
            // Writes the file on every text change, which means once per keystroke.
            WriteString(fileNameWithoutExtension,
                        ((Control)sender).Name,
                        ((Control)sender).Text);
        }

        internal void BindText(Control valControl, EBindEventMode valBindMode)
        {
            switch (valBindMode)
            {
                case EBindEventMode.Enter:
                    // Binding the same control twice adds this handler twice. A missing key reads
                    // as "", and ReadString then writes an empty entry, so the first binding
                    // creates one key per text box.
                    valControl.KeyDown += TextBox_KeyDown;
                    valControl.Text = ReadString(fileNameWithoutExtension, valControl.Name, "");
                    break;
                case EBindEventMode.TextChanged:
                    // The handler is attached before Text is loaded. If the loaded text differs,
                    // the assignment raises TextChanged and writes that value straight back.
                    valControl.TextChanged += TextBox_TextChanged;
                    valControl.Text = ReadString(fileNameWithoutExtension, valControl.Name, "");
                    break;
            }
        }
    }

    /// <summary>
    /// Static front for one shared IniHelperInner. Every public member forwards to whichever
    /// instance is current.
    /// </summary>
    public class IniHelper
    {
        private static string configFileName;

        public static string ConfigFileName
        {
            get { return configFileName; }
            set
            {
                configFileName = value;
                // Rebuilds the instance at once, creating the named file in the current directory
                // if it is absent. All later static calls use that file.
                instance = new IniHelperInner(configFileName);
            }
        }

        private static string configFilePath;

        public static string ConfigFilePath
        {
            get { return configFilePath; }
            set
            {
                configFilePath = value;
                // The empty name makes the inner constructor use this path as given. Setting it to
                // "" falls back to config.ini in the current directory.
                instance = new IniHelperInner("", configFilePath);
            }

        }

        /// <summary>
        /// Runs before any static field is touched, so config.ini in the current directory is
        /// created even when the program sets ConfigFileName first.
        /// </summary>
        private static IniHelperInner instance = new IniHelperInner();

        public static void BindAllTextBoxText(Control valParent, EBindEventMode valBindMode = EBindEventMode.Enter)
        {
            instance.BindAllTextBoxText(valParent, valBindMode);
        }

        public static void BindText(Control valControl, EBindEventMode valBindMode = EBindEventMode.Enter)
        {
            instance.BindText(valControl, valBindMode);
        }

        public static void WriteString(string Section, string Ident, string Value)
        {
            instance.WriteString(Section, Ident, Value);
        }

        //读Ini文件
        public static string ReadString(string Section, string Ident, string Default)
        {
            return instance.ReadString(Section, Ident, Default).Trim(new[] { '\0' });
        }

        public static int ReadInteger(string Section, string Ident, int Default)
        {
            return instance.ReadInteger(Section, Ident, Default);
        }

        public static void WriteInteger(string Section, string Ident, int Value)
        {
            instance.WriteInteger(Section, Ident, Value);
        }

        public static bool ReadBool(string Section, string Ident, bool Default)
        {
            return instance.ReadBool(Section, Ident, Default);
        }

        public static void WriteBool(string Section, string Ident, bool Value)
        {
            instance.WriteBool(Section, Ident, Value);
        }

        //从Ini文件中，将指定的Section名称中的所有Ident添加到列表中
        public static void ReadSection(string Section, StringCollection Idents)
        {
            instance.ReadSection(Section, Idents);
        }

        //从Ini文件中，读取所有的Sections的名称
        public static void ReadSections(StringCollection SectionList)
        {
            instance.ReadSections(SectionList);
        }

        //读取指定的Section的所有Value到列表中
        public static void ReadSectionValues(string Section, NameValueCollection Values)
        {
            instance.ReadSectionValues(Section, Values);
        }

        //清除某个Section
        public static void EraseSection(string Section)
        {
            instance.EraseSection(Section);
        }

        //删除某个Section下的键
        public static void DeleteKey(string Section, string Ident)
        {
            instance.DeleteKey(Section, Ident);
        }

        //检查某个Section下的某个键值是否存在
        public static bool ValueExists(string Section, string Ident)
        {
            return instance.ValueExists(Section, Ident);
        }
    }
}
