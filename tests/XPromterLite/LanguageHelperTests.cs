/*
 * Tests LanguageHelper, whose static FileName points at a table of lines split on '-'. The first
 * line names the languages, and each later line gives a key followed by its captions.
 * InitLanguageInfo loads the table and SelectLanguage picks a column; a caption that cannot be
 * found comes back as its key.
 */
using System;
using System.IO;
using Xunit;
using XPromterLite.Tools;

namespace Tests.XPromterLite
{
    public class LanguageHelperTests
    {
        [Fact]
        public void ShippedFileListsEnglishAndGivesCaptions()
        {
            LanguageHelper.FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Language.setting");
            LanguageHelper.InitLanguageInfo();
            Assert.Equal(new[] { "English", "中文" }, LanguageHelper.LstLanguageName);

            LanguageHelper.SelectLanguage("English");
            Assert.Equal("Save As", LanguageHelper.SaveAsText);
            LanguageHelper.SelectLanguage("中文");
            Assert.Equal("另存为", LanguageHelper.SaveAsText);
            Assert.Equal("未找到", LanguageHelper.NotFoundText);
        }

        [Fact]
        public void BadRowsUnknownKeysAndIndexesGiveTheKey()
        {
            LanguageHelper.FileName = Path.Combine(Path.GetTempPath(), "language-" + Guid.NewGuid() + ".setting");
            // The header names two languages, so "Open-Öffnen-Extra", with three fields, is
            // ignored and OpenText stays "Open"; "Save As" has no row at all.
            File.WriteAllText(LanguageHelper.FileName, "English-Deutsch\r\nFile-Datei\r\nOpen-Öffnen-Extra\r\n");
            LanguageHelper.InitLanguageInfo();

            LanguageHelper.SelectLanguage("Deutsch");
            Assert.Equal("Datei", LanguageHelper.FileText);
            Assert.Equal("Open", LanguageHelper.OpenText);
            Assert.Equal("Save As", LanguageHelper.SaveAsText);

            // Index 2 is past the two columns and "Français" is not listed, so neither gives a
            // column and FileText falls back to the key "File".
            LanguageHelper.LanguageIndex = 2;
            Assert.Equal("File", LanguageHelper.FileText);
            LanguageHelper.SelectLanguage("Français");
            Assert.Equal("File", LanguageHelper.FileText);
        }
    }
}
