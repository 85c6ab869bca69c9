/*
 * Tests ConfigHelper, which edits a .NET configuration file chosen through its static FilePath.
 * The constructor writes a minimal file with appSettings Speed=3 before each test. Reads of a
 * missing key or section give empty results, and writes to a missing file return false.
 */
using System;
using System.IO;
using Xunit;
using XPromterLite.Tools;

namespace Tests.XPromterLite
{
    public class ConfigHelperTests
    {
        private readonly string file = Path.Combine(Path.GetTempPath(), "config-" + Guid.NewGuid() + ".config");

        public ConfigHelperTests()
        {
            File.WriteAllText(file, "<configuration><appSettings><add key=\"Speed\" value=\"3\" /></appSettings></configuration>");
            ConfigHelper.FilePath = file;
        }

        [Fact]
        public void KeysAndSectionsAreAddedChangedReadAndDeleted()
        {
            Assert.Equal("3", ConfigHelper.GetValue("Speed"));
            // AddValue overwrites an existing key and adds a new one, returning true both times.
            Assert.True(ConfigHelper.AddValue("Speed", "5"));
            Assert.True(ConfigHelper.AddValue("Language", "English"));
            Assert.Equal("5", ConfigHelper.GetValue("Speed"));
            Assert.Equal("English", ConfigHelper.GetValue("Language"));

            // AddSectionValue creates the promter section, which is then listed after appSettings.
            Assert.True(ConfigHelper.AddSectionValue("promter", "Mirror", "True"));
            Assert.Equal(new[] { "appSettings", "promter" }, ConfigHelper.GetSectionNames());
            Assert.Equal("True", ConfigHelper.GetSection("promter")["Mirror"]);

            Assert.True(ConfigHelper.DeleteValue("Speed"));
            Assert.Equal("", ConfigHelper.GetValue("Speed"));
            Assert.True(ConfigHelper.DeleteSection("promter"));
            Assert.Equal(new[] { "appSettings" }, ConfigHelper.GetSectionNames());
        }

        [Fact]
        public void MissingFileGivesFalseAndMissingSectionGivesEmpty()
        {
            Assert.Empty(ConfigHelper.GetSection("promter"));
            Assert.Equal("", ConfigHelper.GetSectionValue("promter", "Mirror"));

            ConfigHelper.FilePath = file + ".missing";
            Assert.False(ConfigHelper.AddValue("Speed", "5"));
            Assert.False(ConfigHelper.AddSection("promter"));
            Assert.False(ConfigHelper.DeleteSection("appSettings"));
            Assert.False(ConfigHelper.DeleteValue("Speed"));
            // The failed writes must not create the missing file.
            Assert.False(File.Exists(ConfigHelper.FilePath));
        }

        [Fact]
        public void ShippedConfigHoldsThePrompterPositionAsWholeNumbers()
        {
            // Reads the XPromterLite.exe.config copied next to the test assembly, whose PromterX
            // and PromterY must parse as integers.
            ConfigHelper.FilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "XPromterLite.exe.config");
            int value;
            Assert.True(int.TryParse(ConfigHelper.GetValue("PromterX"), out value));
            Assert.True(int.TryParse(ConfigHelper.GetValue("PromterY"), out value));
        }
    }
}
