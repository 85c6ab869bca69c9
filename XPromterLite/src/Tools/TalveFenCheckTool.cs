/*
 * Reads and writes three strings on a SoftKeyPWD device at fixed offsets: a user name, a password
 * and a date. CheckValid accepts the device only when the first two match the stored fields, then
 * returns the third. WriteDate writes all three in the same order.
 */
namespace XPromterLite.Tools
{
    public class TalveFenCheckTool
    {
        private static string UserName = "<DONGLE_USER_NAME>";
        private static string Pwd = "<DONGLE_PASSWORD>";
        public static bool CheckValid(out string valDate)
        {
            valDate = "";
            SoftKeyPWD softKeyModule = new SoftKeyPWD();
            string strPatameter = "";
            // A nonzero result from a read counts as failure, and valDate stays empty on any
            // failure.
            int i = softKeyModule.ReadStringEx(0x00, out strPatameter);
            if (i != 0 || strPatameter != UserName)
                return false;
            i = softKeyModule.ReadStringEx(0x14, out strPatameter);
            if (i != 0 || strPatameter != Pwd)
                return false;
            i = softKeyModule.ReadStringEx(0x28, out strPatameter);
            if (i != 0)
                return false;
            valDate = strPatameter;
            return true;
        }

        public static bool WriteDate(string valDate)
        {
            SoftKeyPWD softKeyModule = new SoftKeyPWD();
            string strPatameter = "";
            // Stops at the first nonzero write result, so the fields written before it stay on the
            // device.
            int i = softKeyModule.WriteStringEx(UserName, 0x00);
            if (i != 0)
                return false;
            i = softKeyModule.WriteStringEx(Pwd, 0x14);
            if (i != 0)
                return false;
            i = softKeyModule.WriteStringEx(valDate, 0x28);
            if (i != 0)
                return false;
            return true;
        }
    }
}
