/*
 * Runs each GaltaFen helper once in turn and prints one line per result: INI settings, a dated log
 * file, SQL statements on a file database, a random number and a regex check. IniHelper, LogHelper
 * and OracleHelper are set up through static properties, so each block sets its file, root or
 * connection string before its first call.
 */
using System;
using System.Data.OracleClient;
using System.IO;
using GaltaFen;

namespace GaltaFenExample
{
    /// <summary>
    /// Calls the GaltaFen library once for each kind of job and prints what came back. Its files
    /// (example.ini, example.db, log\) go to the current directory.
    /// </summary>
    internal class Program
    {
        private static void Main()
        {
            IniHelper.ConfigFileName = "example.ini";
            IniHelper.WriteInteger("Window", "Width", 800);
            var width = IniHelper.ReadInteger("Window", "Width", 0);
            // Title was never written, so this returns the default "Untitled"; as the tests show
            // for missing keys, the read also writes that default into example.ini.
            var title = IniHelper.ReadString("Window", "Title", "Untitled");
            Console.WriteLine("INI " + IniHelper.ConfigFileName + ": Width=" + width + ", Title=" + title);

            LogHelper.SetRoot(Environment.CurrentDirectory);
            LogHelper.WriteLog("example started");
            // The path has to match LogHelper's own naming, log\yyyy-MM-dd.log under the root set
            // above, and the file's last line is the entry just written.
            var logFile = Path.Combine("log", DateTime.Now.ToString("yyyy-MM-dd") + ".log");
            var logLines = File.ReadAllLines(logFile);
            Console.WriteLine("Log " + logFile + ": " + logLines[logLines.Length - 1]);

            // File.Delete does nothing when the file is absent, and removing an old copy first
            // keeps CREATE TABLE from failing on a second run.
            File.Delete("example.db");
            OracleHelper.ConnString = "Data Source=example.db";
            OracleHelper.ExecuteNonQuery("CREATE TABLE script (id INTEGER, title TEXT)");
            OracleHelper.ExecuteNonQuery("INSERT INTO script VALUES (:id, :title)",
                new[] { new OracleParameter(":id", 1), new OracleParameter(":title", "Opening") });
            OracleHelper.ExecuteNonQuery("INSERT INTO script VALUES (:id, :title)",
                new[] { new OracleParameter(":id", 2), new OracleParameter(":title", "Closing") });
            var count = OracleHelper.ExecuteScalar("SELECT COUNT(*) FROM script");
            var second = OracleHelper.ExecuteScalar("SELECT title FROM script WHERE id = :id",
                new[] { new OracleParameter(":id", 2) });
            Console.WriteLine("SQL: " + count + " rows, id 2 is " + second);

            // The upper bound is exclusive, as the tests show with (3, 6) giving only 3 to 5, so
            // (1, 7) gives a die roll from 1 to 6.
            Console.WriteLine("Random 1-6: " + RandomHelper.GenRandomByRNG(1, 7));

            var mail = "someone@example.com";
            Console.WriteLine("Regex: " + mail + " is an address: " + RegexHelper.Check(mail, @"^\S+@\S+\.\w+$"));
        }
    }
}
