// Stand-in for the licence dongle's class. The dongle is a device that is not here: every call
// answers that no dongle is present, so TalveFenCheckTool's check stays in force.
namespace XPromterLite.Tools
{
    public class SoftKeyPWD
    {
        /// <summary>
        /// What every call returns: no dongle is present (0 would mean success).
        /// </summary>
        private const int NoDongle = -1;

        public int ReadStringEx(int address, out string value)
        {
            value = "";
            return NoDongle;
        }

        public int WriteStringEx(string value, int address)
        {
            return NoDongle;
        }
    }
}
