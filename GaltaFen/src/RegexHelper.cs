/*
 * Tests whether a regular expression matches anywhere in a string.
 */
using System.Text.RegularExpressions;

namespace GaltaFen
{
    public class RegexHelper
    {

        public static bool Check(string str, string reg)
        {
            return Regex.Match(str, reg).Success;
        }
    }
}
