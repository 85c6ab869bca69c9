/*
 * Loads a translation table from a dash-separated text file and serves UI captions in the chosen
 * language. InitLanguageInfo fills the shared static table, SelectLanguage picks a column by
 * language name, and every caption property calls GetLanguageText, which finds its key among the
 * first-column texts and returns the selected column's text. Until a file has loaded and a known
 * language is selected, each property returns its own key, so the UI still has some text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace XPromterLite.Tools
{
    public class LanguageHelper
    {
        /// <summary>
        /// 语言文件路径
        /// </summary>
        public static string FileName = Environment.CurrentDirectory + "\\Language.setting";
        /// <summary>
        /// 语言列索引
        /// </summary>
        public static int LanguageIndex = -1;
        /// <summary>
        /// 语言名称列表
        /// </summary>
        public static List<string> LstLanguageName = null;
        /// <summary>
        /// 语言数据
        /// </summary>
        static string[,] arrayLanguageData = null;
        /// <summary>
        /// 名称列表
        /// </summary>
        static List<string> lstDefLanguageText = null;

        /// <summary>
        /// Each property looks up its key on every read, so a change of LanguageIndex shows the
        /// next time the caption is read. The string passed must match a first-column text in the
        /// file.
        /// </summary>
        public static string FileText { get { return GetLanguageText("File"); } }
        public static string SettingText { get { return GetLanguageText("Setting"); } }
        public static string HelpText { get { return GetLanguageText("Help"); } }

        public static string NewText { get { return GetLanguageText("New"); } }
        public static string OpenText { get { return GetLanguageText("Open"); } }
        public static string SaveAsText { get { return GetLanguageText("Save As"); } }

        public static string RedoText { get { return GetLanguageText("Redo"); } }
        public static string UndoText { get { return GetLanguageText("Undo"); } }

        public static string FontFamilyText { get { return GetLanguageText("FontFamily"); } }
        public static string FontSizeText { get { return GetLanguageText("FontSize"); } }
        public static string BoldText { get { return GetLanguageText("Bold"); } }
        public static string UnderLineText { get { return GetLanguageText("Underline"); } }
        public static string ItalicText { get { return GetLanguageText("Italic"); } }
        public static string LeftText { get { return GetLanguageText("Left"); } }
        public static string CenterText { get { return GetLanguageText("Center"); } }
        public static string RightText { get { return GetLanguageText("Right"); } }
        public static string FindReplaceText { get { return GetLanguageText("FindReplace"); } }
        public static string AddMarkerText { get { return GetLanguageText("AddMarker"); } }
        public static string MarkerMgrText { get { return GetLanguageText("MarkerMgr"); } }

        public static string StartText { get { return GetLanguageText("Start"); } }
        public static string PauseText { get { return GetLanguageText("Pause"); } }
        public static string PrevChapterText { get { return GetLanguageText("PrevChapter"); } }
        public static string NextChapterText { get { return GetLanguageText("NextChapter"); } }
        public static string SyncText { get { return GetLanguageText("Sync"); } }

        public static string NewStoryText { get { return GetLanguageText("NewStory"); } }
        public static string DeleteStoryText { get { return GetLanguageText("DeleteStory"); } }
        public static string ClosePanelText { get { return GetLanguageText("ClosePanel"); } }

        public static string CommentText { get { return GetLanguageText("Comment"); } }

        public static string ShortcutText { get { return GetLanguageText("Shortcut"); } }

        public static string OKText { get { return GetLanguageText("OK"); } }
        public static string CancelText { get { return GetLanguageText("Cancel"); } }
        public static string NoText { get { return GetLanguageText("No"); } }

        public static string MarkerWindowText { get { return GetLanguageText("MarkerWindow"); } }

        public static string MirrorText { get { return GetLanguageText("Mirror"); } }
        public static string PageUpText { get { return GetLanguageText("PageUp"); } }
        public static string PageDownText { get { return GetLanguageText("PageDown"); } }
        public static string ToTopText { get { return GetLanguageText("ToTop"); } }

        public static string FindText { get { return GetLanguageText("Find"); } }
        public static string ReplaceText { get { return GetLanguageText("Replace"); } }
        public static string FindNextText { get { return GetLanguageText("FindNext"); } }
        public static string NotFoundText { get { return GetLanguageText("Not found"); } }

        public static string SettingWindowText { get { return GetLanguageText("SettingWindow"); } }
        public static string PreviewText { get { return GetLanguageText("Preview"); } }
        public static string ControllerText { get { return GetLanguageText("Controller"); } }
        public static string ChapterText { get { return GetLanguageText("Chatpter"); } }
        public static string AboutText { get { return GetLanguageText("About");} }

        public static string LineHeightText { get { return GetLanguageText("LineHeight"); } }
        public static string SpaceLineText { get { return GetLanguageText("SpaceLine"); } }
        public static string LanguageText { get { return GetLanguageText("Language"); } }
        /// <summary>
        /// 初始化消息
        /// </summary>
        public static void InitLanguageInfo()
        {
            try
            {
                List<string> lstText = new List<string>();
                if (!File.Exists(FileName))
                {
                    return;
                }
                // Read with Encoding.Default, so the file must be saved in the encoding that
                // resolves to on this platform for non-ASCII captions to read correctly.
                using (StreamReader sr = new StreamReader(FileName, Encoding.Default))
                {
                    while (sr.Peek() > 0)
                    {
                        string info = sr.ReadLine();
                        lstText.Add(info);
                    }
                }

                // Blank lines are dropped before counting. With fewer than two remaining lines (a
                // header plus one entry), all fields keep their previous values.
                lstText.RemoveAll(it => string.IsNullOrEmpty(it));
                if (lstText.Count < 2)
                {
                    return;
                }
                // The header line names the languages, e.g. "English-French" gives two columns.
                // Empty pieces from doubled or trailing dashes are dropped.
                LstLanguageName = lstText[0].Split(new char[] { '-' }).ToList();
                LstLanguageName.RemoveAll(it => string.IsNullOrEmpty(it));

                // The second dimension is sized for every line, so rows left over by skipped lines
                // stay null.
                arrayLanguageData = new string[LstLanguageName.Count, lstText.Count];
                lstDefLanguageText = new List<string>();
                // The loop starts at 0, so the header itself becomes row 0 with its first language
                // name as a key. Example: header "English-French" and line "File-Fichier" give
                // keys ["English","File"], and with LanguageIndex 1, GetLanguageText("File")
                // returns "Fichier".
                for (int i = 0; i < lstText.Count; i++)
                {
                    List<string> lstInfo = lstText[i].Split(new char[] { '-' }).ToList();
                    lstInfo.RemoveAll(it => string.IsNullOrEmpty(it));
                    // A line whose field count differs from the number of languages is skipped, so
                    // a caption that itself contains a dash cannot be stored.
                    if (lstInfo.Count != LstLanguageName.Count)
                        continue;
                    // Rows are packed: the next free row is the number of keys accepted so far.
                    int rowIndex = lstDefLanguageText.Count;
                    for (int j = 0; j < lstInfo.Count; j++)
                    {
                        arrayLanguageData[j, rowIndex] = lstInfo[j];
                    }
                    lstDefLanguageText.Add(lstInfo[0]);
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Falls back to the key itself when no language is selected, no table is loaded, the index
        /// is past the last column, or the key is absent. Selecting column 0 also yields the key,
        /// since that column holds the keys.
        /// </summary>
        private static string GetLanguageText(string valName)
        {
            if (LanguageIndex < 0 || arrayLanguageData == null || lstDefLanguageText == null || arrayLanguageData.GetLength(0) <= LanguageIndex)
                return valName;
            int valIndex = lstDefLanguageText.IndexOf(valName);
            if (valIndex < 0)
                return valName;
            return arrayLanguageData[LanguageIndex, valIndex];
        }

        public static void SelectLanguage(string valName)
        {
            // Needs a successful InitLanguageInfo first, because LstLanguageName is null before
            // that. An unknown name stores -1, and the captions revert to their keys.
            LanguageIndex = LstLanguageName.IndexOf(valName);
        }
    }
}
