/*
 * Tests IniHelper, which keeps its settings in one INI file chosen through static properties. The
 * constructor points it at a new temp file, and xUnit builds a new instance for each test, so each
 * test starts on its own file. The tests pin down the stored format, including the [rn] marker for
 * line breaks. They also cover reads that fall back to their default and write it, names that
 * match case-sensitively, and TextBox binding. Binding loads a value when it starts and saves
 * edits on each change or only on Return, under a section named after the running executable.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Windows.Forms;
using GaltaFen;
using Xunit;

namespace Tests.GaltaFen
{
    public class IniHelperTests
    {
        private readonly string file = Path.Combine(Path.GetTempPath(), "ini-" + Guid.NewGuid() + ".ini");

        public IniHelperTests()
        {
            IniHelper.ConfigFilePath = file;
        }

        [Fact]
        public void ValuesRoundTripAndMissingKeysGetTheirDefaultWritten()
        {
            // Setting ConfigFilePath alone is expected to create the file, before any value is
            // written.
            Assert.True(File.Exists(file));
            IniHelper.WriteString("Main", "Title", "Prompter");
            IniHelper.WriteInteger("Main", "Speed", 42);
            IniHelper.WriteBool("Main", "Mirror", true);
            Assert.Equal("Prompter", IniHelper.ReadString("Main", "Title", ""));
            Assert.Equal(42, IniHelper.ReadInteger("Main", "Speed", 0));
            Assert.True(IniHelper.ReadBool("Main", "Mirror", false));

            // A missing key returns its default and also writes it, so afterwards the key exists
            // and the file holds Missing=7.
            Assert.Equal(7, IniHelper.ReadInteger("Main", "Missing", 7));
            Assert.True(IniHelper.ValueExists("Main", "Missing"));
            Assert.Contains("Missing=7", File.ReadAllText(file));
        }

        [Fact]
        public void ConfigFileNameIsTakenFromTheCurrentDirectory()
        {
            var previous = Environment.CurrentDirectory;
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ini-" + Guid.NewGuid())).FullName;
            try
            {
                Environment.CurrentDirectory = dir;
                // ConfigFileName is a bare name resolved against the current directory, so the
                // test switches to a new folder and restores the previous directory in finally.
                IniHelper.ConfigFileName = "named.ini";
                IniHelper.WriteString("Main", "Key", "value");
                Assert.Contains("Key=value", File.ReadAllText(Path.Combine(dir, "named.ini")));
            }
            finally
            {
                Environment.CurrentDirectory = previous;
            }
        }

        [Fact]
        public void CrLfIsStoredAsMarkerAndReadBack()
        {
            IniHelper.WriteString("Main", "Text", "line1\r\nline2");
            Assert.Contains("Text=line1[rn]line2", File.ReadAllText(file));
            Assert.Equal("line1\r\nline2", IniHelper.ReadString("Main", "Text", ""));
        }

        [Fact]
        public void TextThatDoesNotParseGivesTheDefault()
        {
            // Text is parsed only when read: "12a" is not an integer and gives the default 5, and
            // "yes" is not a bool and gives false. "TRUE" parses regardless of case and gives
            // true.
            IniHelper.WriteString("Main", "Number", "12a");
            IniHelper.WriteString("Main", "Flag", "yes");
            IniHelper.WriteString("Main", "Upper", "TRUE");
            Assert.Equal(5, IniHelper.ReadInteger("Main", "Number", 5));
            Assert.False(IniHelper.ReadBool("Main", "Flag", false));
            Assert.True(IniHelper.ReadBool("Main", "Upper", false));
        }

        [Fact]
        public void SectionsAndKeysAreListedReadAndRemoved()
        {
            IniHelper.WriteString("A", "One", "1");
            IniHelper.WriteString("A", "Two", "2");
            IniHelper.WriteString("B", "Three", "3");

            var sections = new StringCollection();
            IniHelper.ReadSections(sections);
            Assert.Equal(new[] { "A", "B" }, Names(sections));
            var keys = new StringCollection();
            IniHelper.ReadSection("A", keys);
            Assert.Equal(new[] { "One", "Two" }, Names(keys));
            var values = new NameValueCollection();
            IniHelper.ReadSectionValues("A", values);
            Assert.Equal("2", values["Two"]);

            IniHelper.DeleteKey("A", "One");
            Assert.False(IniHelper.ValueExists("A", "One"));
            Assert.True(IniHelper.ValueExists("A", "Two"));
            IniHelper.EraseSection("A");
            // The same collection is passed again and must then hold only B, so ReadSections is
            // expected to replace its contents, not add to them.
            IniHelper.ReadSections(sections);
            Assert.Equal(new[] { "B" }, Names(sections));
        }

        [Fact]
        public void KeyAndSectionNamesMatchCaseSensitively()
        {
            IniHelper.WriteString("Port", "Name", "COM1");
            Assert.False(IniHelper.ValueExists("Port", "name"));
            // Lower-case names must match nothing, so neither this delete nor the erase below
            // touches Port/Name.
            IniHelper.DeleteKey("Port", "name");
            IniHelper.EraseSection("port");
            Assert.True(IniHelper.ValueExists("Port", "Name"));
        }

        [Fact]
        public void TextChangedModeBindsNestedBoxesAndWritesEachChange()
        {
            var section = Path.GetFileNameWithoutExtension(Application.ExecutablePath);
            IniHelper.WriteString(section, "tbHost", "saved");
            var box = new TextBox { Name = "tbHost" };
            var inner = new Panel();
            inner.Controls.Add(box);
            var form = new Panel();
            form.Controls.Add(inner);

            // The box sits two panels deep, so binding has to walk nested Controls; the value
            // saved earlier under the box's Name is loaded into it.
            IniHelper.BindAllTextBoxText(form, EBindEventMode.TextChanged);
            Assert.Equal("saved", box.Text);
            box.Text = "edited";
            Assert.Equal("edited", IniHelper.ReadString(section, "tbHost", ""));
        }

        [Fact]
        public void EnterModeWritesOnlyOnReturn()
        {
            var section = Path.GetFileNameWithoutExtension(Application.ExecutablePath);
            var box = new KeyTextBox { Name = "tbPort" };
            IniHelper.BindText(box);

            box.Text = "8080";
            box.Press(Keys.Tab);
            // Binding reads tbPort with an empty default, and reading a missing key writes that
            // default, so the key now holds "" rather than being absent. Tab did not save 8080.
            Assert.Equal("", IniHelper.ReadString(section, "tbPort", "none"));
            box.Press(Keys.Return);
            Assert.Equal("8080", IniHelper.ReadString(section, "tbPort", "none"));
        }

        private static string[] Names(StringCollection list)
        {
            var names = new string[list.Count];
            list.CopyTo(names, 0);
            return names;
        }

        /// <summary>
        /// Exposes the protected OnKeyDown so a key press can be simulated without showing a
        /// window.
        /// </summary>
        private class KeyTextBox : TextBox
        {
            public void Press(Keys key)
            {
                OnKeyDown(new KeyEventArgs(key));
            }
        }
    }
}
