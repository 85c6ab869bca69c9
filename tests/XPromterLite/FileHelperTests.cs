/*
 * Checks that FileHelper.GetType returns Encoding.Default, not UTF-8, for a file whose final byte,
 * 0xE9, starts a UTF-8 sequence that is never completed.
 */
using System;
using System.IO;
using System.Text;
using Xunit;
using XPromterLite.Tools;

namespace Tests.XPromterLite
{
    public class FileHelperTests
    {
        private readonly string file = Path.Combine(Path.GetTempPath(), "file-" + Guid.NewGuid() + ".txt");

        [Fact]
        public void SingleByteTextEndingInAnAccentIsNotUtf8()
        {
            File.WriteAllBytes(file, new byte[] { 0x43, 0x61, 0x66, 0xE9 });
            Assert.Same(Encoding.Default, FileHelper.GetType(file));
        }
    }
}
