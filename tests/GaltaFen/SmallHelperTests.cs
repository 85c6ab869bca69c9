/*
 * Tests LogHelper, RandomHelper, RegexHelper, LicenseHelper and PathHelper with one check for each
 * behaviour their callers depend on.
 */
using System;
using System.IO;
using System.Linq;
using GaltaFen;
using Xunit;

namespace Tests.GaltaFen
{
    public class SmallHelperTests
    {
        [Fact]
        public void LogWritesOneFilePerDayWithTimePrefixAndMakesItsFolder()
        {
            var root = Path.Combine(Path.GetTempPath(), "log-" + Guid.NewGuid());
            LogHelper.SetRoot(root);
            // SetRoot is expected to create log under the root, or this delete would throw.
            // Removing the folder checks that WriteLog creates it again.
            Directory.Delete(Path.Combine(root, "log"));

            LogHelper.WriteLog("first");
            LogHelper.WriteLog("second");
            var lines = File.ReadAllLines(Path.Combine(root, "log", DateTime.Now.ToString("yyyy-MM-dd") + ".log"));
            Assert.Equal(2, lines.Length);
            // Each line is the time to the millisecond, two spaces, then the message.
            Assert.Matches(@"^\d\d:\d\d:\d\d\.\d\d\d  first$", lines[0]);
            Assert.EndsWith("  second", lines[1]);
        }

        [Fact]
        public void RandomNumbersStayInRange()
        {
            var calls = new Func<int>[]
            {
                () => RandomHelper.GetRandomBySleep(3, 6),
                () => RandomHelper.GenRandomByRNG(3, 6),
                () => RandomHelper.GenRandomByGuid(3, 6),
            };
            var fills = new Action<int[]>[]
            {
                a => RandomHelper.GetRandomBySleep(a, 3, 6),
                a => RandomHelper.GenRandomByRNG(a, 3, 6),
                a => RandomHelper.GenRandomByGuid(a, 3, 6),
            };
            foreach (var call in calls)
            {
                // The minimum is included and the maximum is not, so (3, 6) yields 3, 4 or 5.
                Assert.InRange(call(), 3, 5);
            }
            foreach (var fill in fills)
            {
                var array = new int[50];
                fill(array);
                Assert.All(array, n => Assert.InRange(n, 3, 5));
                // More than one distinct value among 50 shows that a fill does not repeat a single
                // number.
                Assert.True(array.Distinct().Count() > 1);
            }
        }

        [Fact]
        public void RegexDateAndPathChecks()
        {
            // Check finds a match anywhere in the text, so only the anchored pattern requires the
            // whole string to be digits.
            Assert.True(RegexHelper.Check("id=42;", @"\d+"));
            Assert.False(RegexHelper.Check("id=42;", @"^\d+$"));
            // CheckDate is true only while the given date is still in the future.
            Assert.True(LicenseHelper.CheckDate(DateTime.Now.AddMinutes(1)));
            Assert.False(LicenseHelper.CheckDate(DateTime.Now.AddMinutes(-1)));
            Assert.Equal(Environment.CurrentDirectory + "\\", PathHelper.WorkDirWithBackslash);
            Assert.True(File.Exists(PathHelper.ExePath));
        }
    }
}
